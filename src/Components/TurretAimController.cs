/*
 * Each frame, turns a yaw bone and a pitch bone toward the body's aim direction at no more than
 * turnSpeed degrees per second, with pitch clamped. CurrentFireDirection is then rebuilt from
 * where the bones actually point, so it lags behind the requested aim while they turn. If
 * idleSweepSpeed is positive and TurretAimSync reports no tracking, the aim is replaced by a
 * steady horizontal sweep. Start needs an InputBankTest and a pitchBone on this object.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class TurretAimController : MonoBehaviour
    {
        public Transform yawBone;
        public Transform pitchBone;
        public float turnSpeed = 180f;
        public float maxPitchUp = 60f;
        public float maxPitchDown = 30f;
        public float idleSweepSpeed;

        public Vector3 CurrentFireDirection { get; private set; } = Vector3.forward;

        private TurretAimSync sync;
        private InputBankTest inputBank;
        private Quaternion pitchRest;

        void Start()
        {
            inputBank = GetComponent<InputBankTest>();
            // Rest orientation of the pitch bone; the aim pitch is applied on top of it.
            pitchRest = pitchBone.localRotation;
        }

        void LateUpdate()
        {
            Vector3 aim = inputBank.aimDirection;
            // A zero aim skips the frame and leaves both bones where they are.
            if (aim == Vector3.zero) return;

            float dt = Time.deltaTime;

            // The sync component is looked up only when sweeping is enabled, and again each frame
            // while it is missing.
            if (idleSweepSpeed > 0f && sync == null) sync = GetComponent<TurretAimSync>();
            if (idleSweepSpeed > 0f && sync != null && !sync.Tracking)
            {
                float t = Run.instance ? Run.instance.time : Time.time;
                // Uses run time when a run exists. Example: at 30 degrees per second and t = 10
                // the heading is 300 degrees.
                aim = Quaternion.Euler(0f, t * idleSweepSpeed % 360f, 0f) * Vector3.forward;
            }

            Vector3 flat = new Vector3(aim.x, 0, aim.z).normalized;
            if (flat != Vector3.zero)
            {
                Quaternion yawLocal = Quaternion.LookRotation(yawBone.parent.InverseTransformDirection(flat), Vector3.up);
                yawBone.localRotation = Quaternion.RotateTowards(yawBone.localRotation, yawLocal, turnSpeed * dt);
            }

            // Positive aim.y gives a negative angle, which tilts upward. aim.y = 0.5 gives -30
            // degrees, within the 60-degree upward limit; aim.y = -0.866 gives 60 degrees, which
            // is clamped to the 30-degree downward limit.
            float pitch = -Mathf.Asin(Mathf.Clamp(aim.y, -1f, 1f)) * Mathf.Rad2Deg;
            pitch = Mathf.Clamp(pitch, -maxPitchUp, maxPitchDown);
            // pitch is relative to the bone's rest orientation.
            Quaternion pitchTarget = pitchRest * Quaternion.Euler(pitch, 0f, 0f);
            pitchBone.localRotation = Quaternion.RotateTowards(pitchBone.localRotation, pitchTarget, turnSpeed * dt);

            // fire direction: the flat yaw heading, dropped by the pitch bone's angle off its rest orientation.
            Vector3 yawHeading = yawBone.parent.TransformDirection(yawBone.localRotation * Vector3.forward);
            yawHeading.y = 0f;
            // Keeps the heading usable if the yaw bone points almost straight up or down.
            if (yawHeading.sqrMagnitude < 0.0001f) yawHeading = Vector3.forward;
            yawHeading.Normalize();
            float drop = (Quaternion.Inverse(pitchRest) * pitchBone.localRotation).eulerAngles.x;
            // eulerAngles returns 0 to 360, so 350 becomes -10. The sine is then negative and the
            // fire direction rises.
            if (drop > 180f) drop -= 360f;
            float dropRad = drop * Mathf.Deg2Rad;
            CurrentFireDirection = (yawHeading * Mathf.Cos(dropRad) - Vector3.up * Mathf.Sin(dropRad)).normalized;
        }
    }
}
