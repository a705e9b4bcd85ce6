/*
 * Holds the data and behaviour hooks for one stratagem: its identity, dial code, icons, skills,
 * cooldown, stock, and callbacks run around its strike. ActiveCooldown and ActiveStock apply the
 * True Democracy overrides while that mode is active, and fall back to the normal values
 * otherwise.
 */
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2.Skills;
using System;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver
{
    public class StratagemProfile
    {
        public StratagemType Type;
        public StratagemFamily Family;
        public string SkillName;
        public string TokenKey;
        public string IconName;
        public string Code;
        public Func<float> Cooldown;
        // True Democracy overrides. Unset = Cooldown.
        public float TdCooldown;
        public int TdStock; // 0 = MaxStock
        public Func<GameObject> Beacon;
        public bool RedBeam;
        public Func<float, float> IndicatorRadius;
        public Func<float> Cleanup;
        public Action<StratagemOnImpact> LandedFx;
        public Action<StratagemOnImpact> LeadIn;
        public Action<StratagemOnImpact, StrikeArgs> Fire;
        public SkillDef SkillDef;
        public SkillDef ThrowSkillDef;
        public Sprite Icon;
        public int MaxStock = 1;
        public bool IsCombatSkill = true;
        public StratagemHeroController.Direction[] Dial;
        public float ProcCoefficient = 1f;

        public float ActiveCooldown
        {
            get
            {
                // A TdCooldown of 0 or less falls through to the Cooldown delegate even while the
                // mode is active.
                if (TrueDemocracy.Active && TdCooldown > 0f)
                    return TdCooldown;
                return Cooldown();
            }
        }

        public int ActiveStock
        {
            get
            {
                // Example: with the mode active, TdStock 3 gives 3, while TdStock 0 gives
                // MaxStock, which defaults to 1.
                if (TrueDemocracy.Active && TdStock > 0)
                    return TdStock;
                return MaxStock;
            }
        }
    }
}
