/*
 * Describes a weapon's recoil as a repeating sequence of per-shot kicks plus a set of tuning
 * values, and provides presets for several weapons. Entry turns a shot index into a kick from the
 * pattern: once the sequence runs out, it replays the tail from loopFrom, and it scales every kick
 * by patternScale. P builds the patterns from flat float lists.
 */
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver
{
    public class RecoilProfile
    {
        public Vector2[] pattern;
        public int loopFrom;
        public float patternScale = 1f;

        /// <summary>
        /// Entry reads none of these values. Each preset overrides some of them and keeps these
        /// defaults for the rest; for example, Liberator keeps jitter 0.15 and riseTime 0.05.
        /// </summary>
        public float jitter = 0.15f;
        public float riseTime = 0.05f;
        public float stiffness = 60f;
        public float damping = 1f;
        public float maxKick = 8f;
        public float barPop = 0.35f;
        public float moveSway = 0.3f;
        public float moveBars = 0.25f;
        public float bodyFollow = 0.6f;
        public float bodyPunch = 1.5f;
        public float shake = 0.05f;

        /// <summary>
        /// A null or empty pattern gives no kick. For Liberator, with 7 entries and loopFrom 5, the
        /// cycle is 2, so shot 7 maps to index 5 and shot 8 to index 6, alternating between the
        /// last two entries. If loopFrom is at or past the end, the cycle is not positive and the
        /// last entry repeats.
        /// </summary>
        public Vector2 Entry(int shot)
        {
            if (pattern == null || pattern.Length == 0) return Vector2.zero;

            Vector2 e;
            if (shot < pattern.Length)
            {
                e = pattern[shot];
            }
            else
            {
                int cycle = pattern.Length - loopFrom;
                e = cycle <= 0 ? pattern[pattern.Length - 1] : pattern[loopFrom + (shot - loopFrom) % cycle];
            }
            return e * patternScale;
        }

        /// <summary>
        /// Pairs consecutive floats into vectors, so P(3.5f, 0.5f) gives one entry. An odd trailing
        /// value is dropped by the integer division.
        /// </summary>
        private static Vector2[] P(params float[] v)
        {
            Vector2[] a = new Vector2[v.Length / 2];
            for (int i = 0; i < a.Length; i++) a[i] = new Vector2(v[i * 2], v[i * 2 + 1]);
            return a;
        }

        public static readonly RecoilProfile Liberator = new RecoilProfile
        {
            pattern = P(0.5f, 0.1f, 0.7f, 0.15f, 0.9f, 0.2f, 1.1f, 0.25f, 1.3f, 0.3f,
                        1.4f, 0.3f, 1.4f, -0.3f),
            loopFrom = 5, stiffness = 30f, damping = 1f, maxKick = 10f, barPop = 0.3f, moveSway = 0.3f, shake = 0.04f,
        };

        public static readonly RecoilProfile Coyote = new RecoilProfile
        {
            pattern = P(0.6f, 0.15f, 0.9f, 0.2f, 1.2f, 0.3f, 1.5f, 0.4f, 1.8f, 0.5f,
                        2f, 0.5f, 2f, -0.5f),
            loopFrom = 5, stiffness = 26f, damping = 1f, maxKick = 12f, barPop = 0.35f, moveSway = 0.3f, shake = 0.06f,
        };

        public static readonly RecoilProfile Breaker = new RecoilProfile
        {
            pattern = P(2f, 0.4f, 2.6f, 0.6f, 3.2f, 0.7f, 3.4f, 0.7f, 3.4f, -0.7f),
            loopFrom = 3, jitter = 0.2f, stiffness = 28f, damping = 0.9f, maxKick = 12f, barPop = 0.5f, moveSway = 0.35f, shake = 0.15f,
        };

        /// <summary>
        /// A single entry with loopFrom 0 makes the cycle 1, so every shot returns the same kick.
        /// </summary>
        public static readonly RecoilProfile Punisher = new RecoilProfile
        {
            pattern = P(3.5f, 0.5f), loopFrom = 0, jitter = 0.2f, stiffness = 22f, damping = 0.85f, maxKick = 7f, barPop = 0.6f, moveSway = 0.35f, shake = 0.2f,
        };

        public static readonly RecoilProfile Dominator = new RecoilProfile
        {
            pattern = P(4f, 0.8f, 4.5f, 0.9f, 5f, 1f, 5f, -1f),
            loopFrom = 2, jitter = 0.1f, stiffness = 20f, damping = 0.7f, maxKick = 14f, barPop = 0.6f, moveSway = 0.4f, shake = 0.25f,
        };

        public static readonly RecoilProfile DiligenceCS = new RecoilProfile
        {
            pattern = P(6f, 1.2f, 6f, -1.2f), loopFrom = 0, jitter = 0.2f, stiffness = 40f, damping = 0.9f, maxKick = 14f, barPop = 0.5f, moveSway = 0.3f, shake = 0.3f,
        };

        /// <summary>
        /// Nine entries with loopFrom 3 give a six-shot cycle, so shots 9 onward replay indices 3
        /// through 8.
        /// </summary>
        public static readonly RecoilProfile Lexington = new RecoilProfile
        {
            pattern = P(1.2f, 0.45f, 1.5f, 0.6f, 1.8f, 0.6f, 1.95f, 0.6f, 1.95f, 0.3f,
                        1.95f, -0.3f, 1.95f, -0.6f, 1.95f, -0.3f, 1.95f, 0.3f),
            loopFrom = 3, stiffness = 16f, damping = 0.8f, maxKick = 18f, barPop = 0.4f, moveSway = 0.5f, shake = 0.08f,
        };

        public static readonly RecoilProfile Autocannon = new RecoilProfile
        {
            pattern = P(6f, 1.5f, 6f, -1.5f), loopFrom = 0, jitter = 0.1f, stiffness = 16f, damping = 0.65f, maxKick = 16f, barPop = 0.8f, moveSway = 0.5f, shake = 0.5f,
        };

        public static readonly RecoilProfile Recoilless = new RecoilProfile { pattern = P(9f, 2f), loopFrom = 0, jitter = 0.1f, stiffness = 20f, damping = 0.6f, maxKick = 20f, barPop = 1f, moveSway = 0.5f, shake = 1f };
    }
}
