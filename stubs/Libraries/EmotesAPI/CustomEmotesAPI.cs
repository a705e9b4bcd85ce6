// Stand-in for the CustomEmotesAPI plug-in: importing an emote rig onto a body, and its animation-changed event. Not CustomEmotesAPI's code.
using UnityEngine;

namespace EmotesAPI
{
    public partial class CustomEmotesAPI
    {
        public delegate void AnimationChanged(string newAnimation, BoneMapper mapper);

        /// <summary>Raised when a body's emote animation changes ("none" when it stops).</summary>
        public static event AnimationChanged animChanged;

        internal static void RaiseAnimChanged(string newAnimation, BoneMapper mapper)
        {
            animChanged?.Invoke(newAnimation, mapper);
        }

        /// <summary>Puts a copy of the emote rig under the body prefab and maps it to the body.</summary>
        public static void ImportArmature(GameObject bodyPrefab, GameObject rigToAnimate)
        {
            GameObject rig = Object.Instantiate(rigToAnimate, bodyPrefab.transform);
            rig.name = rigToAnimate.name;
            rig.AddComponent<BoneMapper>();
        }
    }

    /// <summary>Sits on an imported emote rig, under the body it animates.</summary>
    public partial class BoneMapper : MonoBehaviour
    {
        /// <summary>Host-side: the player plays an emote on this rig ("none" ends it); the plug-in tells its listeners.</summary>
        public void PlayEmote(string animation)
        {
            CustomEmotesAPI.RaiseAnimChanged(animation, this);
        }
    }
}
