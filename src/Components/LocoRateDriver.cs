/*
 * Sets the Animator's locomotion, sprint and gun-run rate parameters each frame by scaling its
 * walkSpeed parameter by fixed multipliers. The walk rate blends toward a strafe multiplier as
 * sideways speed takes a larger share of movement.
 */
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components {
    public class LocoRateDriver : MonoBehaviour {
        private static readonly int walkSpeedParam = Animator.StringToHash("walkSpeed");
        private static readonly int forwardSpeedParam = Animator.StringToHash("forwardSpeed");
        private static readonly int rightSpeedParam = Animator.StringToHash("rightSpeed");
        private static readonly int locoRateParam = Animator.StringToHash("locoRate");
        private static readonly int sprintRateParam = Animator.StringToHash("sprintRate");
        private static readonly int gunRunRateParam = Animator.StringToHash("gunRunRate");

        public const float walkMult = 0.30f;
        public const float strafeMult = 0.24f;
        public const float sprintMult = 0.265f;
        public const float gunRunMult = 0.29f;

        private Animator animator;

        private void Start() {
            animator = GetComponent<Animator>();
        }

        private void Update() {
            if (!animator) return;

            float ws = animator.GetFloat(walkSpeedParam);
            float fwd = Mathf.Abs(animator.GetFloat(forwardSpeedParam));
            float right = Mathf.Abs(animator.GetFloat(rightSpeedParam));
            // Rightness is the sideways share of speed: forward 3 and right 1 give 0.25. Below a
            // combined 0.01 it stays 0, so the walk multiplier is used.
            float rightness = (fwd + right) > 0.01f ? right / (fwd + right) : 0f;

            // Continuing that example, 0.30 plus 0.25 of the way to 0.24 gives 0.285, which is
            // then multiplied by walkSpeed.
            float locoMult = Mathf.Lerp(walkMult, strafeMult, rightness);
            animator.SetFloat(locoRateParam, locoMult * ws);
            animator.SetFloat(sprintRateParam, sprintMult * ws);
            animator.SetFloat(gunRunRateParam, gunRunMult * ws);
        }
    }
}
