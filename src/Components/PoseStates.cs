using System.Collections.Generic;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // The animator state names that get checked, so they live here once
    // rather than as strings at each site
    internal static class PoseStates
    {
        /// <summary>
        /// Names are hashed once here, so each check is a set lookup against shortNameHash rather
        /// than a string compare.
        /// </summary>
        static readonly HashSet<int> dives = Hashes("Dive_in", "Dive_Loop", "Dive_Out", "Dive_OutToIdle");
        static readonly HashSet<int> emotes = Hashes("Emote1", "Emote1Flourish");
        static readonly HashSet<int> reloads = Hashes(
            "Ovr-Reload-Liberator", "Ovr-Reload-Cayote", "Ovr-Reload-Breaker",
            "Ovr-Reload-Dominator", "Ovr-Reload-Diligence", "Ovr-Reload-Punisher",
            "Ovr-Reload-Punisher-Loop", "Ovr-Reload-Punisher-Out");
        static readonly HashSet<int> throws = Hashes("GrenadeHold", "GrenadeToss", "Calldown");

        public static bool Diving(Animator animator, int fullBodyLayer) => In(animator, fullBodyLayer, dives);
        public static bool Emoting(Animator animator, int fullBodyLayer) => In(animator, fullBodyLayer, emotes);
        public static bool Reloading(Animator animator, int gestureLayer) => In(animator, gestureLayer, reloads);
        public static bool Throwing(Animator animator, int gestureLayer) => In(animator, gestureLayer, throws);

        static bool In(Animator animator, int layer, HashSet<int> states)
        {
            if (layer < 0) return false;
            // A negative layer index means the layer was not found, and it always reads as not in
            // the state.
            if (states.Contains(animator.GetCurrentAnimatorStateInfo(layer).shortNameHash)) return true;
            // a state still blending in counts too, so the pose never drops for
            // a frame at the start of a transition
            return states.Contains(animator.GetNextAnimatorStateInfo(layer).shortNameHash);
        }

        static HashSet<int> Hashes(params string[] names)
        {
            var set = new HashSet<int>();
            foreach (var n in names) set.Add(Animator.StringToHash(n));
            return set;
        }
    }
}
