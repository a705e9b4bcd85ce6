/*
 * Slides a barrel bone back along its own axis on each Kick, then eases it home. The offset is
 * applied in LateUpdate, on top of the pose the animator set that frame. Install attaches the
 * component disabled. Kick restarts the timer and enables it. LateUpdate disables it once the
 * cycle ends, and any disable puts the bone back at rest.
 */
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    //local barrel kick: slides the barrel bone back along its axis, then eases it home
    public class BarrelRecoil : MonoBehaviour
    {
        /// <summary>
        /// The kick distance is this fraction of the barrel length: 0.25 on a barrel whose end sits
        /// 2 units out gives a 0.5 unit slide.
        /// </summary>
        public static float kick = 0.25f;
        public const float kickTime = 0.05f;
        public const float returnTime = 0.22f;

        public Transform bone;

        private Vector3 rest;
        private Vector3 axis;
        private float length;
        private float age;

        public static void Install(Transform model, Transform barrel)
        {
            BarrelRecoil recoil = model.gameObject.AddComponent<BarrelRecoil>();
            recoil.bone = barrel;
            recoil.enabled = false;
        }

        private void Awake()
        {
            // The bone needs a child named Barrel_end. Its offset gives the length, and, rotated
            // by the bone's local rotation, the slide direction in the parent's space.
            Transform barrelEnd = bone.Find("Barrel_end");
            rest = bone.localPosition;
            length = barrelEnd.localPosition.magnitude;
            axis = (bone.localRotation * barrelEnd.localPosition).normalized;
        }

        public void Kick()
        {
            age = 0f;
            enabled = true;
        }

        private void LateUpdate()
        {
            age += Time.deltaTime;
            float s;
            if (age < kickTime) s = age / kickTime;
            else if (age < kickTime + returnTime)
            {
                float t = (age - kickTime) / returnTime;
                // Smoothstep return: 0.16 s in, t is 0.5 and s is 0.5. After 0.27 s in all, the
                // bone snaps to rest.
                s = 1f - t * t * (3f - 2f * t);
            }
            else
            {
                bone.localPosition = rest;
                enabled = false;
                return;
            }
            bone.localPosition = rest - axis * (kick * length * s);
        }

        private void OnDisable()
        {
            // Restores the rest position, so a disable mid-kick never leaves the barrel pushed
            // back.
            bone.localPosition = rest;
        }
    }
}
