/*
 * Runs a lobby idle: while the Animator's base layer loops "Breath", each completed loop has a
 * chance to cross-fade into "Stretch". Near the end of the stretch it fades back to breathing. The
 * weapon bone is shrunk to zero every frame so no weapon shows.
 */
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components {
    public class LobbyDisplayController : MonoBehaviour {
        private const float stretchChance = 0.1f;
        /// <summary>
        /// A value of 0 or more replaces the default 10% chance; IntroSwap uses 0.05 and 0.
        /// </summary>
        public float stretchChanceOverride = -1f;

        private Animator animator;
        private Transform weapon;
        private int lastBreathCycle;
        private bool stretching;

        private void Start() {
            animator = GetComponent<Animator>();
            weapon = WeaponModelSwapper.WeaponBone(transform);
        }

        private void Update() {
            if (!animator) return;

            AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
            if (stretching) {
                if (state.IsName("Stretch") && state.normalizedTime >= 0.92f) {
                    animator.CrossFadeInFixedTime("Breath", 0.4f);
                    stretching = false;
                    // The new Breath's normalized time restarts near 0, so the loop counter is
                    // reset to match.
                    lastBreathCycle = 0;
                }
                return;
            }

            if (!state.IsName("Breath")) return;

            // The whole part of the normalized time counts completed loops: going from 2.98 to
            // 3.01 is one roll.
            int cycle = (int)state.normalizedTime;
            if (cycle > lastBreathCycle) {
                lastBreathCycle = cycle;
                if (Random.value < (stretchChanceOverride >= 0f ? stretchChanceOverride : stretchChance)) {
                    animator.CrossFadeInFixedTime("Stretch", 0.4f);
                    stretching = true;
                }
            }
        }

        private void LateUpdate() {
            // Applied in LateUpdate so it overrides whatever scale the animation set for the
            // weapon bone that frame.
            if (weapon) weapon.localScale = Vector3.zero;
        }
    }
}
