/*
 * Plays mission-control voice lines and the extraction music when the first local user's body
 * passes SkillGate.IsHelldiver, driven by stage, teleporter, boss-death and escape-countdown
 * events plus OnBeaconLanded. Each voice line goes through Delayed, which rolls a chance and
 * starts Routine on a persistent host object; Routine drops any line that starts within LineGap of
 * the previous one. Music runs through one MusicTrackOverride that Score switches between the
 * build track, the win sting and silence, stopping the track it replaces. Init must run once
 * before any event fires, since every hook and both tracks are set up there.
 */
using System.Collections;
using EntityStates;
using RoR2;
using RoR2.WwiseUtils;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // Mission control radio chatter and the extraction music for Helldiver players.
    // Everything is client side and cosmetic.
    public static class MissionControlRadio
    {
        /// <summary>
        /// Minimum seconds between two voice lines; OnBeaconLanded also adds it after the strike
        /// delay for the orbital follow-up line.
        /// </summary>
        private const float LineGap = 3.5f;

        /// <summary>
        /// Time.time before which Routine drops new lines; Routine sets it when a line plays.
        /// </summary>
        private static float nextLineTime;

        // --- State shared by every track ---------------------------------------

        private static Host host;
        /// <summary>
        /// Reset on each stage start, so the first countdown call of a stage counts as the shuttle
        /// call.
        /// </summary>
        private static bool shuttleCalled;
        private static bool musicPlaying;
        /// <summary>
        /// Set while the win sting plays, so leaving the run does not cut it short.
        /// </summary>
        private static bool stingActive;

        private const float StingLength = 85f;
        private const int ScorePriority = 1000;

        /// <summary>
        /// Created by Score the first time a non-null track is requested.
        /// </summary>
        private static MusicTrackOverride score;
        private static RadioTrack build;
        private static RadioTrack sting;

        /// <summary>
        /// Each call adds every handler again, so calling it twice doubles every line.
        /// </summary>
        public static void Init()
        {
            Stage.onStageStartGlobal += stage =>
            {
                lastCountdown = -1;
                shuttleCalled = false;
                stingActive = false;
                musicPlaying = false;
                // Silences any music left from the previous stage.
                Score(null);

                // A stageClearCount of zero means the run's first stage, which gets no greeting.
                if (Run.instance && Run.instance.stageClearCount > 0 && LocalIsHelldiver())
                {
                    Delayed("Play_VO_MC_StageStart", 6f, 0.6f);
                }
            };

            // Boss fight (teleporter charging event). 65% random chance.
            TeleporterInteraction.onTeleporterBeginChargingGlobal += tele =>
            {
                if (LocalIsHelldiver())
                {
                    Delayed("Play_VO_MC_BossSpawn", 1.5f, 0.65f);
                }
            };

            TeleporterInteraction.onTeleporterChargedGlobal += tele =>
            {
                if (LocalIsHelldiver())
                {
                    Delayed("Play_VO_MC_TeleCharged", 0.8f, 0.75f);
                }
            };

            GlobalEventManager.onCharacterDeathServer += report =>
            {
                if (report.victimBody == null || !LocalIsHelldiver()) return;
                if (!report.victimBody.isBoss) return;
                var bodyIndex = report.victimBody.bodyIndex;
                // Brother boss kills get no line; any other boss kill has a 60% chance.
                if (bodyIndex == BodyCatalog.FindBodyIndex("BrotherBody") || bodyIndex == BodyCatalog.FindBodyIndex("BrotherHurtBody"))
                    return;
                Delayed("Play_VO_MC_BossKill", 1.2f, 0.6f);
            };
            On.RoR2.EscapeSequenceController.SetCountdownTime += (orig, self, secondsRemaining) =>
            {
                // The original runs first, so the game's countdown updates whatever this handler
                // does.
                orig(self, secondsRemaining);
                if (!LocalIsHelldiver()) return;

                // A rise of more than 5 s counts as a new countdown; for example, going from 40 to
                // 50 re-arms the call and the later thresholds.
                if (!shuttleCalled || secondsRemaining > lastCountdown + 5f)
                {
                    // First call, or the countdown went back up: (re)arm every
                    // call of this run.
                    shuttleCalled = true;
                    lastCountdown = secondsRemaining;

                    // The shuttle call starts the extraction music.
                    if (!musicPlaying)
                    {
                        musicPlaying = true;
                        Score(build);
                    }

                    Delayed("Play_VO_MC_Shuttle", 0.5f, 1f);
                    return;
                }

                // A line plays when the countdown crosses its threshold between two calls, for
                // example 60.2 then 59.9 gives Evac1Min. With a chance of 1 and no delay each line
                // plays at once, so when one call crosses several thresholds the first plays and
                // the gap check drops the rest.
                foreach (var (threshold, evt) in EvacLines)
                {
                    if (lastCountdown > threshold && secondsRemaining <= threshold)
                    {
                        Delayed(evt, 0, 1f);
                    }
                }
                lastCountdown = secondsRemaining;
            };

            // Leaving the run stops the music, unless the sting is still playing.
            Run.onRunDestroyGlobal += _ =>
            {
                musicPlaying = false;
                if (!stingActive) Score(null);
            };

            // A won run ends on the extraction sting; any other ending silences the music.
            Run.onClientGameOverGlobal += (run, report) =>
            {
                // Without extraction music, a game over changes nothing.
                if (!musicPlaying) return;
                musicPlaying = false;

                if (report != null && report.gameEnding != null && report.gameEnding.isWin)
                {
                    stingActive = true;
                    Score(sting);
                    EnsureHost().StartCoroutine(ReleaseAfterSting());
                }
                else
                {
                    Score(null);
                }
            };

            // Only the build track has a stop event; stopping the sting posts nothing.
            build = ScriptableObject.CreateInstance<RadioTrack>();
            build.playEvent = "Play_Extraction_Music";
            build.stopEvent = "Stop_Extraction_Music";
            sting = ScriptableObject.CreateInstance<RadioTrack>();
            sting.playEvent = "Play_Extraction_Sting";
        }

        // --- The score: at most one track at a time ----------------------------

        private static void Score(RadioTrack track)
        {
            if (score == null)
            {
                // Asking for silence before any music has played creates nothing.
                if (track == null) return;
                score = EnsureHost().gameObject.AddComponent<MusicTrackOverride>();
                score.priority = ScorePriority;
            }

            // A track that is not the one playing must not leak its loop into the
            // new one.
            var previous = score.track as RadioTrack;
            // Stopping the outgoing track posts its stop event; reselecting the same track keeps
            // it running.
            if (previous != null && previous != track) previous.Stop();

            score.track = track;
            // An empty score disables the override rather than removing it.
            score.enabled = track != null;
        }

        private static IEnumerator ReleaseAfterSting()
        {
            // After StingLength seconds the sting is released and the score goes silent.
            yield return new WaitForSeconds(StingLength);
            stingActive = false;
            Score(null);
        }

        /// <summary>
        /// The follow-up lines are offset by delayBeforeStrike and roll their chance separately
        /// from the call line; for example, a normal orbital with a 2 s delay can play its call at
        /// 0.3 s and its done line at 5.5 s.
        /// </summary>
        public static void OnBeaconLanded(StratagemType type, float delayBeforeStrike)
        {
            var profile = StratagemCatalog.Get(type);
            // A type with no catalog profile gets no line.
            if (profile == null) return;

            switch (profile.Family)
            {
                case StratagemFamily.Orbital:
                    if (type == StratagemType.OrbitalLaser)
                    {
                        Delayed("Play_VO_MC_Laser", 0.3f, 0.65f);
                    }
                    else if (type == StratagemType.OrbitalEMS)
                    {
                        Delayed("Play_VO_MC_EMSCall", 0.3f, 0.65f);
                    }
                    else
                    {
                        Delayed("Play_VO_MC_OrbitalCall", 0.3f, 0.55f);
                        Delayed("Play_VO_MC_OrbitalDone", delayBeforeStrike + LineGap, 0.55f);
                    }
                    break;
                case StratagemFamily.Sentry:
                    Delayed("Play_VO_MC_SentryCall", 0.3f, 0.5f);
                    Delayed("Play_VO_MC_SentryUp", delayBeforeStrike + 1.6f, 0.55f);
                    break;
                case StratagemFamily.SupportWeapon:
                    Delayed("Play_VO_MC_SupportWeapon", delayBeforeStrike + 1.6f, 0.55f);
                    break;
                case StratagemFamily.Support:
                    Delayed("Play_VO_MC_SupplyShield", delayBeforeStrike + 1.6f, 0.6f);
                    break;
                case StratagemFamily.Eagle:
                    // Eagles have no radio line.
                    break;
            }
        }

        private static bool LocalIsHelldiver()
        {
            return SkillGate.IsHelldiver(LocalBody());
        }

        private static CharacterBody LocalBody()
        {
            // Only the first local user is checked.
            var user = LocalUserManager.GetFirstLocalUser();

            var master = user?.cachedMaster;
            // Null when there is no local user, master or body.
            return master ? master.GetBody() : null;
        }

        // A random chance to play the line, plus a short delay, shared by all radio chatter.
        private static void Delayed(string evt, float delay, float chance)
        {
            // Random.value lies in [0, 1], so a chance of 0.6 plays when the roll is at most 0.6,
            // and a chance of 1 always passes.
            if (Random.value > chance) return;
            EnsureHost().StartCoroutine(Routine(evt, delay));
        }

        private static IEnumerator Routine(string evt, float delay)
        {
            // With no delay the coroutine does not yield, so the line plays inside the
            // StartCoroutine call.
            if (delay > 0f) yield return new WaitForSeconds(delay);
            // The gap is checked after the delay, against the time the line would actually play.
            if (Time.time < nextLineTime) yield break;  // Skip the line if two lines would overlap.

            nextLineTime = Time.time + LineGap;

            var body = LocalBody();
            // The line plays on the local body when it exists, otherwise on the host object.
            RoR2.Util.PlaySound(evt, body ? body.gameObject : EnsureHost().gameObject);
        }

        /// <summary>
        /// RadioTrack posts the music events on this object.
        /// </summary>
        internal static GameObject HostObject => EnsureHost().gameObject;

        /// <summary>
        /// Each threshold is checked on its own, so their order only sets the order in which lines
        /// are queued.
        /// </summary>
        private static readonly (float seconds, string evt)[] EvacLines =
        {
            (120f, "Play_VO_MC_Evac2Min"),
            (60f,  "Play_VO_MC_Evac1Min"),
            (30f,  "Play_VO_MC_Evac30Sec"),
            (20f,  "Play_VO_MC_Evac20Sec"),
            (10f,  "Play_VO_MC_Evac10Sec"),
        };

        /// <summary>
        /// -1 means no countdown has been seen this stage.
        /// </summary>
        private static double lastCountdown = -1;

        private static Host EnsureHost()
        {
            if (host == null)
            {
                var hostObj = new GameObject("HelldiverMissionControl");
                // Kept across scene loads, so coroutines and the music override survive stage
                // changes.
                Object.DontDestroyOnLoad(hostObj);
                host = hostObj.AddComponent<Host>();
            }
            return host;
        }

        /// <summary>
        /// Empty component whose only use is to run coroutines and carry the override.
        /// </summary>
        private class Host : MonoBehaviour { }
    }

    // A score track that posts a custom Wwise event on the radio's host object.
    public class RadioTrack : MusicTrackDef
    {
        public string playEvent;
        public string stopEvent;

        /// <summary>
        /// Lets Stop post the stop event only after a Play.
        /// </summary>
        private bool playing;

        public override void Preload() { }

        public override void Play()
        {
            playing = true;
            // Posts the play event on the radio's shared host, not on a character.
            AkSoundEngine.PostEvent(playEvent, MissionControlRadio.HostObject);
        }

        public override void Stop()
        {
            if (!playing) return;
            playing = false;

            // A null stopEvent, as on the sting, posts nothing.
            if (stopEvent != null) RoR2.Util.PlaySound(stopEvent, MissionControlRadio.HostObject);
        }
    }
}
