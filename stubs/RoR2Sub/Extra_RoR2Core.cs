// Stand-in for the game's RoR2 API: members of ror2-core's types that only ror2-sub's stand-ins (EntityStates, Skills) use. Plain data so the plug-in's code runs. Not the game's code.
using UnityEngine;

namespace RoR2
{
    public partial class CharacterBody
    {
        /// <summary>Crit chance in percent; BaseState copies it into critStat.</summary>
        public float crit;
    }

    public partial class SurvivorPodController : MonoBehaviour
    {
        public bool exitAllowed;
    }

    public static partial class ViewablesCatalog
    {
        public partial class Node
        {
            public string fullName;
        }
    }
}
