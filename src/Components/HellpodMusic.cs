/*
 * Plays pod music on a run's first stage: Begin attaches PodMusicDriver to the pod model, its
 * Start picks a track and starts playback with the open value at 0, and HellpodRelease later calls
 * Open to raise it.
 */
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components {
    public static class HellpodMusic {
        private const string PodOpenRtpc = "Pod_Open";
        private const string TrackSwitch = "Pod_Track";

        /// <summary>
        /// Weights total 100, so the run seed mod 100 lands in a band: a remainder of 45 passes
        /// track 1 (30) and falls inside track 2 (30+24).
        /// </summary>
        private static readonly int[] TrackWeights = {
            30, 24, 18, 12, 9, 7
        };

        private static int PickTrack() {
            // Without a run the seed is 0, giving track 1; within one run every pod gets the same
            // track.
            ulong seed = Run.instance != null ? Run.instance.seed : 0;
            int total = 0;
            foreach (int w in TrackWeights) total += w;
            int r = (int)(seed % (ulong)total);
            for (int i = 0; i < TrackWeights.Length; i++) {
                r -= TrackWeights[i];
                if (r < 0) return i + 1;
            }
            return 1;
        }

        public static void Begin(HelldiverPodMarker pod) {
            if (!HelldiversStaticValues.podMusicEnabled) return;
            // stageClearCount 0 restricts the music to the opening drop.
            if (Run.instance == null || Run.instance.stageClearCount != 0) return;

            pod.model.gameObject.AddComponent<PodMusicDriver>();
        }

        public class PodMusicDriver : MonoBehaviour {
            void Start() {
                if (GetComponent<AkGameObj>() == null) gameObject.AddComponent<AkGameObj>();
                AkSoundEngine.RegisterGameObj(gameObject);
                AkSoundEngine.SetSwitch(TrackSwitch, "track_" + PickTrack(), gameObject);
                AkSoundEngine.SetRTPCValue(PodOpenRtpc, 0f, gameObject);
                Util.PlaySound("Play_Pod_Music", gameObject);
            }

            public void Open() {
                // The last argument is a Wwise change duration in milliseconds, so the value ramps
                // from 0 to 100 over 0.4 s instead of jumping.
                AkSoundEngine.SetRTPCValue(PodOpenRtpc, 100f, gameObject, 400);
            }
        }
    }
}
