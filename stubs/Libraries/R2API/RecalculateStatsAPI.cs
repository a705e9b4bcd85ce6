// Stand-in for R2API's RecalculateStatsAPI: stat-bonus handlers collected for CharacterBody.RecalculateStats. Not R2API's code.
using System;
using RoR2;

namespace R2API
{
    public static partial class RecalculateStatsAPI
    {
        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        /// <summary>Each handler adds its bonuses for the body into args.</summary>
        public static event StatHookEventHandler GetStatCoefficients;

        /// <summary>Bonuses summed over all handlers.</summary>
        public partial class StatHookEventArgs
        {
            public float armorAdd;
            public float moveSpeedMultAdd;
            public float attackSpeedMultAdd;
            /// <summary>Above zero the body cannot move.</summary>
            public int moveSpeedRootCount;
            public SkillSlotBonus primarySkill = new SkillSlotBonus();
        }

        public partial class SkillSlotBonus
        {
            public int bonusStockAdd;
        }

        /// <summary>
        /// For the game stand-in's CharacterBody.RecalculateStats: runs every handler for the body and
        /// returns the summed bonuses. A handler that throws is logged and skipped.
        /// </summary>
        public static StatHookEventArgs CollectStatArgs(CharacterBody body)
        {
            var args = new StatHookEventArgs();
            if (GetStatCoefficients == null) return args;
            foreach (StatHookEventHandler handler in GetStatCoefficients.GetInvocationList())
            {
                try
                {
                    handler(body, args);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[Error: RecalculateStatsAPI] " + ex);
                }
            }
            return args;
        }
    }
}
