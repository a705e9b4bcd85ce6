/*
 * Each physics step, finds the current enemy of the owner's AI, resets the estimate when that
 * target changes, and low-pass filters the per-step change in the target's foot position into
 * EstimatedVelocity.
 */
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // Velocity of the owner's AI target, estimated from successive positions.
    public class TargetVelocityTracker : MonoBehaviour
    {
        private CharacterBody ownerBody;
        private BaseAI ai;
        private Vector3 lastPos;
        private bool hasLast;

        public CharacterBody TrackedBody { get; private set; }
        public Vector3 EstimatedVelocity { get; private set; } // world units/second, low-pass filtered

        void Awake()
        {
            ownerBody = GetComponent<CharacterBody>();
        }

        void FixedUpdate()
        {
            // The AI lookup is retried every step until a master with a BaseAI exists, then
            // cached.
            if (ai == null)
            {
                CharacterMaster master = ownerBody != null ? ownerBody.master : null;
                ai = master != null ? master.GetComponent<BaseAI>() : null;
                if (ai == null) return;
            }

            CharacterBody target = null;
            if (ai.currentEnemy != null && ai.currentEnemy.gameObject != null)
            {
                target = ai.currentEnemy.characterBody;
            }

            // Resetting on a target switch stops the estimate from mixing the motion of two
            // different bodies; the first sample after a reset only records a position.
            if (target != TrackedBody)
            {
                TrackedBody = target;
                EstimatedVelocity = Vector3.zero;
                hasLast = false;
            }
            if (TrackedBody == null) return;

            Vector3 pos = TrackedBody.footPosition;
            if (hasLast)
            {
                Vector3 raw = (pos - lastPos) / Time.fixedDeltaTime;
                // Each step moves 35% of the way toward the raw value. Starting from 0 with a
                // constant raw 10, the estimate goes 3.5, then 5.775.
                EstimatedVelocity = Vector3.Lerp(EstimatedVelocity, raw, 0.35f);
            }
            lastPos = pos;
            hasLast = true;
        }
    }
}
