/*
 * Plays Eagle radio voice lines, but only for the local player's own character. OnBeaconLanded
 * schedules random acknowledgement, approach and post-strike lines, and delays the rearm line.
 * Update polls the stratagem slots twice a second and reacts when an Eagle slot's stock empties or
 * refills. Every line goes through Say, which keeps a three-second gap that all instances share.
 */
using EntityStates;
using HelldiversMod.Survivors.Helldiver.SkillStates;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class EagleRadio : MonoBehaviour
    {
        /// <summary>
        /// Last stock seen for each slot index. A value of -1 means the slot held no Eagle at the
        /// last scan, so the next scan only records a baseline and does not announce anything.
        /// </summary>
        private readonly int[] lastStock = { -1, -1, -1, -1 };
        private const float LineGap = 3f;

        /// <summary>
        /// This is static, so a line from any instance blocks the lines of every other instance
        /// until this time.
        /// </summary>
        private static float nextLineTime;
        private CharacterBody body;
        private StratagemSlots slots;
        private float rearmHoldUntil;
        private float scanTimer;

        private void Start()
        {
            body = GetComponent<CharacterBody>();
            slots = GetComponent<StratagemSlots>();
        }

        private bool IsLocalOwner => body != null && body.hasEffectiveAuthority && body.isPlayerControlled;

        private static bool IsEagle(StratagemType t)
        {
            StratagemProfile p = StratagemCatalog.Get(t);
            return p != null && p.Family == StratagemFamily.Eagle;
        }

        public void OnBeaconLanded(StratagemType type, float delayBeforeStrike)
        {
            if (!IsLocalOwner || !IsEagle(type)) return;

            Cue("Play_VO_Eagle1_Ack", 0.2f, 0.55f);
            // With a 5 s strike delay, the approach line is due at 2.4 s and the post-hit line at
            // 7.2 s, and the rearm hold ends 9.5 s after landing.
            Cue("Play_VO_Eagle1_Approach", delayBeforeStrike - 2.6f, 0.55f);
            Cue("Play_VO_Eagle1_PostHit", delayBeforeStrike + 2.2f, 0.6f);
            rearmHoldUntil = Time.time + delayBeforeStrike + 4.5f;
        }

        private void Cue(string evt, float delay, float chance)
        {
            // The line is skipped entirely with probability 1 - chance. A negative delay, which
            // comes from a short strike delay, is clamped so the line plays at once.
            if (Random.value > chance) return;
            StartCoroutine(CueRoutine(evt, Mathf.Max(0f, delay)));
        }

        private System.Collections.IEnumerator CueRoutine(string evt, float delay)
        {
            yield return new WaitForSeconds(delay);
            Say(evt);
        }

        private System.Collections.IEnumerator RearmRoutine()
        {
            // This polls instead of calling Say right away, because Say drops any line that
            // arrives inside the gap instead of queuing it.
            while (Time.time < rearmHoldUntil || Time.time < nextLineTime)
            {
                yield return new WaitForSeconds(0.3f);
            }

            Say("Play_VO_Eagle1_Rearm");
        }

        private void Say(string evt)
        {
            if (Time.time < nextLineTime) return;
            nextLineTime = Time.time + LineGap;
            Util.PlaySound(evt, gameObject);
        }

        private void Update()
        {
            if (!IsLocalOwner) return;

            scanTimer += Time.deltaTime;
            if (scanTimer < 0.5f) return;
            scanTimer = 0f;
            if (slots == null) return;

            var arr = slots.slots;
            for (int i = 0; i < arr.Length; i++)
            {
                var gs = arr[i];
                if (gs == null || gs.skillDef == null) { lastStock[i] = -1; continue; }
                var prof = StratagemCatalog.FromSkillDef(gs.skillDef);
                if (prof == null || prof.Family != StratagemFamily.Eagle) { lastStock[i] = -1; continue; }

                int now = gs.stock;
                int prev = lastStock[i];
                lastStock[i] = now;
                if (prev < 0) continue;
                // A drop to zero stock means the Eagle has gone to rearm. A rise from zero means
                // it is ready again, and that is announced three times in four.
                if (prev > 0 && now == 0) StartCoroutine(RearmRoutine());
                else if (prev == 0 && now > 0 && Random.value < 0.75f) Say("Play_VO_Eagle1_Ready");
            }
        }
    }
}
