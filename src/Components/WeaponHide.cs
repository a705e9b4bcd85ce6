/*
 * In LateUpdate, after the animator has posed the model, scales the right-hand weapon bone to zero
 * while the IsDiving parameter is set, a dive or emote state plays on the FullBody layer, or a
 * throw state plays on the Gesture layer. Layer indices are read once, as soon as the animator
 * reports any layers.
 */
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class WeaponHide : MonoBehaviour
    {
        private Animator animator;
        private Transform weapon;
        private int fullBodyLayer = -1;
        private int gestureLayer = -1;
        private bool layersRead;
        /// <summary>
        /// Holds the gun hidden for the rest of a throw as the gesture layer fades out.
        /// </summary>
        private bool gestureLatch;

        private static readonly int isDivingParam = Animator.StringToHash("IsDiving");

        private void Start()
        {
            animator = GetComponent<Animator>();
            weapon = WeaponModelSwapper.WeaponBone(transform);
        }

        private bool GestureHidesGun()
        {
            // If no Gesture layer was found, the index stays -1 and gestures never hide the gun.
            if (gestureLayer < 0) return false;
            float w = animator.GetLayerWeight(gestureLayer);
            // Hysteresis: a throw seen at a weight of 0.1 or more keeps the gun hidden until the
            // weight drops below 0.05, so it does not flicker near the threshold.
            if (gestureLatch)
            {
                if (w < 0.05f) gestureLatch = false;
                else return true;
            }
            if (w < 0.1f) return false;
            if (PoseStates.Throwing(animator, gestureLayer)) { gestureLatch = true; return true; }
            return false;
        }

        // dive and emote clips on the full-body layer stow the gun
        private bool FullBodyStowClipActive()
        {
            return PoseStates.Diving(animator, fullBodyLayer) || PoseStates.Emoting(animator, fullBodyLayer);
        }

        private void LateUpdate()
        {
            if (!animator || !weapon) return;
            // GetLayerIndex gives -1 for a missing layer, and the PoseStates checks receive that
            // value as it is.
            if (!layersRead && animator.layerCount > 0)
            {
                fullBodyLayer = animator.GetLayerIndex("FullBody");
                gestureLayer = animator.GetLayerIndex("Gesture");
                layersRead = true;
            }

            if (animator.GetBool(isDivingParam) || FullBodyStowClipActive() || GestureHidesGun())
            {
                weapon.localScale = Vector3.zero;
            }
        }
    }
}
