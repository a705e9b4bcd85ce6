/*
 * Drives the character's Animator from outside its state machine. When UpSpeedOverride is set, it
 * writes the upSpeed parameter each frame. When the animator stays in a jump or air state after
 * the body is grounded, it forces a crossfade to Landing. It also plays reload clips on the
 * "Gesture" layer. DefaultExecutionOrder(10000) runs Update after default-order scripts, and Awake
 * requires an Animator in a child whose ChildLocator holds "HandR".
 */
using UnityEngine;
using RoR2;
using HelldiversMod.Modules;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    [DefaultExecutionOrder(10000)]
    public class HelldiversAnimatorDriver : MonoBehaviour
    {
        private Animator animator;
        private Transform handR;
        private static readonly int isGroundedHash = Animator.StringToHash("isGrounded");
        private static readonly int jumpState = Animator.StringToHash("Jump");
        private static readonly int airState = Animator.StringToHash("AscendDescend");
        private static readonly int landingState = Animator.StringToHash("Landing");
        /// <summary>
        /// Counts consecutive Updates spent in a jump or air state while isGrounded is false.
        /// </summary>
        private int airFrames;

        // Right hand bone from the model's child locator.
        public Transform HandR { get { return handR; } }
        // When set, drives the animator's upSpeed every frame.
        public float? UpSpeedOverride { get; set; }

        private void Awake()
        {
            animator = GetComponentInChildren<Animator>();
            handR = animator.GetComponent<ChildLocator>().FindChild("HandR");
        }

        /// <summary>
        /// Accepts a hash of either the bare state name or the full path, so the callers match both
        /// forms.
        /// </summary>
        private static bool Is(AnimatorStateInfo state, int name)
        {
            return state.shortNameHash == name || state.fullPathHash == name;
        }

        private void Update()
        {
            if (animator == null)
            {
                return;
            }
            if (UpSpeedOverride.HasValue)
            {
                animator.SetFloat("upSpeed", UpSpeedOverride.Value);
            }
            var state = animator.GetCurrentAnimatorStateInfo(0);
            bool inAir = Is(state, jumpState) || Is(state, airState);
            bool grounded = animator.GetBool(isGroundedHash);
            // For example, three airborne frames followed by grounding while still in Jump
            // crossfade to Landing over 0.05s, unless Landing is already the next state. With
            // fewer than three frames none of the branches run, and the counter is kept.
            if (inAir && !grounded)
            {
                airFrames++;
            }
            else if (inAir && grounded && airFrames >= 3 && !Is(animator.GetNextAnimatorStateInfo(0), landingState))
            {
                animator.CrossFadeInFixedTime("Landing", 0.05f, 0);
                airFrames = 0;
            }
            else if (!inAir)
            {
                airFrames = 0;
            }
        }

        internal void PlayReload(float rate)
        {
            if (animator == null)
            {
                return;
            }
            int layer = GestureLayer();
            // The reload state name comes from the gun entry for the animator's current
            // weaponIndex integer.
            string state = WeaponModelSwapper.GunAt(animator.GetInteger("weaponIndex")).reload;
            // reloadRate is set before the crossfade, so the clip starts with the caller's rate.
            animator.SetFloat(reloadRateHash, rate);
            animator.CrossFadeInFixedTime(state, 0.1f, layer);
        }

        internal void PlayShellLoad(float rate)
        {
            if (animator == null)
            {
                return;
            }
            int layer = GestureLayer();
            // GetLayerIndex returns -1 when the animator has no Gesture layer, which makes the
            // call a no-op.
            if (layer < 0)
            {
                return;
            }
            animator.SetFloat(reloadRateHash, rate);
            animator.CrossFadeInFixedTime("Ovr-Reload-Punisher", 0.08f, layer);
        }

        internal void PlayShellLoadEnd()
        {
            if (animator == null)
            {
                return;
            }
            int layer = GestureLayer();
            if (layer < 0)
            {
                return;
            }
            animator.CrossFadeInFixedTime("Ovr-Reload-Punisher-Out", 0.05f, layer);
        }

        internal void StopReload()
        {
            if (animator == null)
            {
                return;
            }
            int layer = GestureLayer();
            if (layer < 0)
            {
                return;
            }
            // Crossfading the gesture layer to "Empty" cancels whatever reload clip is playing
            // there.
            animator.CrossFadeInFixedTime("Empty", 0.05f, layer);
        }

        private int GestureLayer()
        {
            return animator.GetLayerIndex("Gesture");
        }

        private static readonly int reloadRateHash = Animator.StringToHash("reloadRate");
    }
}
