/*
 * registers five helldiver buffs and hooks them into stat recalculation and server damage events.
 * the stim, supply drop and ems buffs change stats only through the R2API coefficient handlers
 * added at the end of Init, so Init has to run before any body recalculates, and a second call
 * would subscribe each handler twice. the damage handler strips the vanilla cloak from a gated
 * attacker on direct hits.
 */
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using R2API;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver
{
    public static class HelldiversBuffs
    {
        /// <summary>
        /// armor and uplink buffs get no stat handler here; only the stim, supply drop and ems
        /// buffs change stats in this class.
        /// </summary>
        public static BuffDef armorBuff;
        public static BuffDef stratagemUplinkBuff;
        public static BuffDef stimBuff;
        public static BuffDef supplyDropBuff;
        public static BuffDef emsRootBuff;

        public static void Init(AssetBundle assetBundle)
        {
            // each icon is borrowed from a vanilla buff loaded by its legacy resource path, so no
            // sprite comes from the asset bundle.
            armorBuff = Content.CreateAndAddBuff("HelldiversArmorBuff",
                LegacyResourcesAPI.Load<BuffDef>("BuffDefs/HiddenInvincibility").iconSprite,
                Color.white,
                false, false);

            stratagemUplinkBuff = Content.CreateAndAddBuff("HelldiversStratagemUplinkBuff",
                LegacyResourcesAPI.Load<BuffDef>("BuffDefs/ArmorBoost").iconSprite,
                new Color(0.2f, 0.9f, 0.2f),
                false, false);

            stimBuff = Content.CreateAndAddBuff("HelldiversStimBuff",
                LegacyResourcesAPI.Load<BuffDef>("BuffDefs/Warbanner").iconSprite,
                new Color(0.9f, 0.7f, 0.1f),
                false, false);

            supplyDropBuff = Content.CreateAndAddBuff("HelldiversSupplyDropBuff",
                LegacyResourcesAPI.Load<BuffDef>("BuffDefs/WarCryBuff").iconSprite,
                new Color(0.25f, 0.85f, 0.35f),
                false, false);

            emsRootBuff = Content.CreateAndAddBuff("HelldiversEMSRootBuff",
                LegacyResourcesAPI.Load<BuffDef>("BuffDefs/Slow80").iconSprite,
                new Color(0.35f, 0.75f, 1f),
                false, true);

            RecalculateStatsAPI.GetStatCoefficients += ApplyStimStats;
            RecalculateStatsAPI.GetStatCoefficients += ApplySupplyDropStats;
            RecalculateStatsAPI.GetStatCoefficients += ApplyEMSRoot;

            GlobalEventManager.onServerDamageDealt += BreakCloakOnAttack;
        }

        /// <summary>
        /// adds 0.3 to each multiplier once, whatever the stack count; with no other bonuses 1.0
        /// becomes 1.3, so movement and attacks get 30 percent faster.
        /// </summary>
        private static void ApplyStimStats(CharacterBody body, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (body.HasBuff(stimBuff))
            {
                args.moveSpeedMultAdd += 0.3f;
                args.attackSpeedMultAdd += 0.3f;
            }
        }

        /// <summary>
        /// in R2API any positive root count zeroes the body's move speed, so this only needs to
        /// raise the count by one.
        /// </summary>
        private static void ApplyEMSRoot(CharacterBody body, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (body.HasBuff(emsRootBuff))
            {
                args.moveSpeedRootCount++;
            }
        }

        /// <summary>
        /// bonus sizes come from HelldiversStaticValues and, like the stim, apply once per
        /// recalculation no matter how many stacks the body has.
        /// </summary>
        private static void ApplySupplyDropStats(CharacterBody body, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (body.HasBuff(supplyDropBuff))
            {
                args.attackSpeedMultAdd += HelldiversStaticValues.supplyDropAtkSpdBonus;
                args.armorAdd += HelldiversStaticValues.supplyDropArmorBonus;
            }
        }

        // cloak breaks when the player actually fires
        private static void BreakCloakOnAttack(DamageReport report)
        {
            CharacterBody attacker = report.attackerBody;
            if (attacker == null || !attacker.hasCloakBuff)
            {
                return;
            }
            // damage over time doesn't count as firing
            if (report.dotType != DotController.DotIndex.None)
            {
                return;
            }
            // only bodies SkillGate.IsOurs accepts lose their cloak, so other cloaked survivors
            // keep theirs when they hit something.
            if (!SkillGate.IsOurs(attacker))
            {
                return;
            }
            // timed stacks are cleared first, then the loop removes the untimed stacks one at a
            // time, counting down from the number read before the loop starts.
            attacker.ClearTimedBuffs(RoR2Content.Buffs.Cloak);
            for (int i = attacker.GetBuffCount(RoR2Content.Buffs.Cloak); i > 0; i--)
            {
                attacker.RemoveBuff(RoR2Content.Buffs.Cloak);
            }
        }
    }
}
