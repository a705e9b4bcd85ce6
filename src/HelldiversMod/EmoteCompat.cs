using EmotesAPI;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using UnityEngine;

namespace HelldiversMod
{
    /// <summary>
    /// CustomEmotesAPI support. Only touched when that plug-in is loaded; the calls into it are
    /// kept out of inlining so its types load only when these methods run.
    /// </summary>
    internal static class EmoteCompat
    {
        private static bool hooked;

        /// <summary>
        /// Gives the body the emote skeleton, and keeps each cape simulation told whether its
        /// body is emoting.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        internal static void Init(GameObject bodyPrefab, GameObject emoteRig)
        {
            if (emoteRig != null)
            {
                EmotesAPI.CustomEmotesAPI.ImportArmature(bodyPrefab, emoteRig);
            }

            if (hooked) return;
            hooked = true;
            EmotesAPI.CustomEmotesAPI.animChanged += OnAnimChanged;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        private static void OnAnimChanged(string newAnimation, BoneMapper mapper)
        {
            // The skeleton sits under the body; the cape simulation is on the body's model.
            // "none" is the end of an emote.
            ModelLocator modelLocator = mapper ? mapper.GetComponentInParent<ModelLocator>() : null;
            if (!modelLocator || !modelLocator.modelTransform) return;
            HelldiverCapeSim cape = modelLocator.modelTransform.GetComponent<HelldiverCapeSim>();
            if (cape) cape.emoteActive = newAnimation != "none";
        }
    }
}
