/*
 * Fades a sprint arms overlay and a sprint legs layer in and out on the model's Animator. Layer
 * indices are looked up by name, and the lookup is retried each frame until the overlay layer is
 * found. The legs follow grounded, non-diving sprinting with a gun that has a sprint pose. The
 * arms follow the same condition but also drop out during a reload.
 */
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class SprintArmsOverlay : MonoBehaviour
    {
        private static readonly int isSprintingParam = Animator.StringToHash("isSprinting");
        private static readonly int isGroundedParam = Animator.StringToHash("isGrounded");
        private static readonly int isDivingParam = Animator.StringToHash("IsDiving");
        private static readonly int weaponIndexParam = Animator.StringToHash("weaponIndex");
        private const float fadeTime = 0.15f;

        private Animator animator;
        /// <summary>
        /// Minus one means the named layer has not been found.
        /// </summary>
        private int layer = -1;
        private int legsLayer = -1;
        private int fullBodyLayer = -1;
        private int gestureLayer = -1;
        private float weight;
        private float legsWeight;

        private void Start()
        {
            animator = GetComponent<Animator>();
        }

        private void Update()
        {
            if (!animator) return;
            if (layer < 0)
            {
                for (var i = 0; i < animator.layerCount; i++)
                {
                    if (animator.GetLayerName(i) == "SprintOverlay") layer = i;
                    else if (animator.GetLayerName(i) == "SprintLegs") legsLayer = i;
                    else if (animator.GetLayerName(i) == "FullBody") fullBodyLayer = i;
                    else if (animator.GetLayerName(i) == "Gesture") gestureLayer = i;
                }
                if (layer < 0) return;
            }

            var sprinting = animator.GetBool(isSprintingParam) && animator.GetBool(isGroundedParam)
                && !animator.GetBool(isDivingParam) && !DiveClipActive()
                && HasSprintPose();
            var target = sprinting && !ReloadActive();

            // Moves at 1 / fadeTime per second, so a full fade takes 0.15 s; at 60 fps each frame
            // steps about 0.11.
            weight = Mathf.MoveTowards(weight, target ? 1f : 0f, Time.deltaTime / fadeTime);
            animator.SetLayerWeight(layer, weight);

            if (legsLayer >= 0)
            {
                // The legs ignore reloads, so only the arms drop out while reloading.
                legsWeight = Mathf.MoveTowards(legsWeight, sprinting ? 1f : 0f, Time.deltaTime / fadeTime);
                animator.SetLayerWeight(legsLayer, legsWeight);
            }
        }

        private bool HasSprintPose() => WeaponModelSwapper.GunAt(
            animator.GetInteger(weaponIndexParam)).sprintPose;

        private bool ReloadActive() => PoseStates.Reloading(animator, gestureLayer);

        private bool DiveClipActive() => PoseStates.Diving(animator, fullBodyLayer);
    }
}
