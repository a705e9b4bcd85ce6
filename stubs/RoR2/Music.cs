// Stand-in for the game's RoR2 music system (MusicController and its track overrides): plain behaviour so the plug-in's code runs. Not the game's code.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public partial class MusicTrackOverride
    {
        internal static readonly List<MusicTrackOverride> instances = new List<MusicTrackOverride>();

        protected virtual void OnEnable()
        {
            instances.Add(this);
        }

        protected virtual void OnDisable()
        {
            instances.Remove(this);
        }
    }

    /// <summary>
    /// The game's music player: each frame the enabled override with the highest priority and a
    /// track picks the track; when the pick changes the old track is stopped and the new one played.
    /// With no override, the game's own music (no track here) plays.
    /// </summary>
    public partial class MusicController : MonoBehaviour
    {
        public MusicTrackDef currentTrack;

        protected virtual void Update()
        {
            MusicTrackDef pick = null;
            int best = int.MinValue;
            foreach (MusicTrackOverride o in MusicTrackOverride.instances)
            {
                if (o && o.isActiveAndEnabled && o.track && o.priority > best)
                {
                    best = o.priority;
                    pick = o.track;
                }
            }
            if (pick == currentTrack)
            {
                return;
            }
            if (currentTrack)
            {
                currentTrack.Stop();
            }
            currentTrack = pick;
            if (currentTrack)
            {
                currentTrack.Preload();
                currentTrack.Play();
            }
        }
    }
}
