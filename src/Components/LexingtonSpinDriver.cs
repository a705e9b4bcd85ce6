/*
 * Turns the Lexington's magazine bone a further 30 degrees for each shot, easing toward the target
 * at 720 degrees per second. Update spots shots from the Fire state on the animator's Impact layer
 * and raises the target angle. LateUpdate then rotates the bone, after the Animator has posed it
 * for the frame. Everything resets while the Lexington object is inactive.
 */
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components {
    public class LexingtonSpinDriver : MonoBehaviour {
        private const float stepDegrees = 30f;
        private const float spinSpeed = 720f;

        private Animator animator;
        private GameObject lexington;
        private Transform magBone;

        private int impactLayer = -1;
        private float prevFireTime = -1f;
        private float currentAngle;
        private float targetAngle;

        private void Start() {
            animator = GetComponent<Animator>();
            lexington = transform.Find("Lexington").gameObject;
            magBone = WeaponModelSwapper.WeaponBone(transform).Find("Weapon_Mag_Hold/Weapon_Mag");
        }

        private float FireTime() {
            // The next state is checked first so a transition into Fire counts as soon as it
            // starts.
            AnimatorStateInfo next = animator.GetNextAnimatorStateInfo(impactLayer);
            if (next.IsName("Fire")) return next.normalizedTime;
            AnimatorStateInfo cur = animator.GetCurrentAnimatorStateInfo(impactLayer);
            if (cur.IsName("Fire")) return cur.normalizedTime;
            return -1f;
        }

        private void Update() {
            if (!animator || !lexington || magBone == null) return;
            // The Impact layer is looked up once by name; without it the method returns early and
            // tries again next frame.
            if (impactLayer < 0) {
                for (int i = 0; i < animator.layerCount; i++) {
                    if (animator.GetLayerName(i) == "Impact") {
                        impactLayer = i;
                        break;
                    }
                }

                if (impactLayer < 0) return;
            }

            if (!lexington.activeInHierarchy) {
                prevFireTime = -1f;
                currentAngle = targetAngle = 0f;
                return;
            }

            float t = FireTime();
            // A shot is new when Fire appears after being absent, or when its normalized time
            // falls back: 0.8 followed by 0.05 means Fire restarted.
            bool newShot = t >= 0f && (prevFireTime < 0f || t < prevFireTime);
            prevFireTime = t;
            if (newShot) targetAngle += stepDegrees;
        }

        private void LateUpdate() {
            if (magBone == null || lexington == null || !lexington.activeInHierarchy) return;

            currentAngle = Mathf.MoveTowards(currentAngle, targetAngle, spinSpeed * Time.deltaTime);
            // Both angles drop by 360 together, keeping the remaining turn: 370 and 390 become 10
            // and 30.
            if (currentAngle >= 360f && targetAngle >= 360f) {
                currentAngle -= 360f;
                targetAngle -= 360f;
            }

            // The angle is composed onto the pose the Animator wrote this frame, not onto last
            // frame's rotation.
            magBone.localRotation *= Quaternion.AngleAxis(currentAngle, Vector3.up);
        }
    }
}
