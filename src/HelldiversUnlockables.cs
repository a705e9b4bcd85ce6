/*
 * Holds the Helldiver's unlock ids and attaches unlock requirements to skill variants. Lock and
 * LockSlot both go through For, which asks Def for the one cached UnlockableDef per id, creating
 * and registering it on first request. When unlockEverything is set, For hands back null instead
 * of the def, so the def is still registered but the variant is not locked. LockSlot also picks
 * each stratagem slot's default variant from SlotDefaults. TyphoonLoaded separately scans the rule
 * catalog for a difficulty whose name token matches.
 */
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using R2API;
using RoR2;
using RoR2.Skills;
using System.Collections.Generic;
using UnityEngine;
using RoR2.ExpansionManagement;

namespace HelldiversMod.Survivors.Helldiver
{
    public static class HelldiversUnlockables
    {
        /// <summary>
        /// Every id below starts with this prefix, so FireDiscipline becomes
        /// CALDAREX_HELLDIVER_ACH_FIREDISCIPLINE.
        /// </summary>
        const string P = "CALDAREX_HELLDIVER_";

        public const string FireDiscipline     = P + "ACH_FIREDISCIPLINE";
        public const string PointBlank         = P + "ACH_POINTBLANKDIPLOMACY";
        public const string BuckshotBudget     = P + "ACH_BUCKSHOTBUDGET";
        public const string DoYouBleed         = P + "ACH_DOYOUBLEED";
        public const string ReachOut           = P + "ACH_REACHOUT";
        public const string Subdued            = P + "ACH_SUBDUED";
        public const string Hotbox             = P + "ACH_HOTBOX";
        public const string Injury             = P + "ACH_INJURY";
        public const string GravityComplaint   = P + "ACH_GRAVITYCOMPLAINT";
        public const string WholeBattery       = P + "ACH_WHOLEBATTERY";
        public const string TargetRich         = P + "ACH_TARGETRICH";
        public const string Phasers            = P + "ACH_PHASERS";
        public const string PriorityTarget     = P + "ACH_PRIORITYTARGET";
        public const string ToWhom             = P + "ACH_TOWHOM";
        public const string EagleOnStation     = P + "ACH_EAGLEONSTATION";
        public const string AutomatedDemocracy = P + "ACH_AUTOMATEDDEMOCRACY";
        public const string Catch              = P + "ACH_CATCH";
        public const string SmellsLikeVictory  = P + "ACH_SMELLSLIKEVICTORY";
        public const string TeamReload         = P + "ACH_TEAMRELOAD";
        public const string InfiniteAmmo       = P + "ACH_INFINITEAMMO";
        public const string WholeClass         = P + "ACH_WHOLECLASS";
        public const string DivertPower        = P + "ACH_DIVERTPOWER";
        public const string DecoratedVeteran   = P + "ACH_DECORATEDVETERAN";
        public const string HeroOfSuperEarth   = P + "ACH_HEROOFSUPEREARTH";
        public const string FeetFirst          = P + "ACH_FEETFIRST";
        public const string FaceTheWall        = P + "ACH_FACETHEWALL";
        public const string SleevesOptional    = P + "ACH_SLEEVESOPTIONAL";
        public const string BraschTactics      = P + "ACH_BRASCHTACTICS";
        public const string Coyote             = P + "UNLOCK_COYOTE";
        public const string Punisher           = P + "UNLOCK_PUNISHER";
        public const string Breaker            = P + "UNLOCK_BREAKER";
        public const string Dominator          = P + "UNLOCK_DOMINATOR";
        public const string Diligence          = P + "UNLOCK_DILIGENCE";
        public const string StunGrenade        = P + "UNLOCK_STUNGRENADE";
        public const string SmokeGrenade       = P + "UNLOCK_SMOKEGRENADE";
        public const string Stim               = P + "UNLOCK_STIM";
        public const string JumpPack           = P + "UNLOCK_JUMPPACK";
        public const string Orbital120mm       = P + "UNLOCK_ORBITAL120MM";
        public const string OrbitalGatling     = P + "UNLOCK_ORBITALGATLING";
        public const string OrbitalEMS         = P + "UNLOCK_ORBITALEMS";
        public const string OrbitalLaser       = P + "UNLOCK_ORBITALLASER";
        public const string Eagle500kg         = P + "UNLOCK_EAGLE500KG";
        public const string EagleStrafing      = P + "UNLOCK_EAGLESTRAFING";
        public const string ACSentry           = P + "UNLOCK_ACSENTRY";
        public const string MortarSentry       = P + "UNLOCK_MORTARSENTRY";
        public const string FlameSentry        = P + "UNLOCK_FLAMESENTRY";
        public const string Autocannon         = P + "UNLOCK_AUTOCANNON";
        public const string Lexington          = P + "UNLOCK_LEXINGTON";
        public const string SupplyDrop         = P + "UNLOCK_SUPPLYDROP";
        public const string ShieldRelay        = P + "UNLOCK_SHIELDRELAY";
        public const string SkinDP00           = P + "UNLOCK_SKIN_DP00";
        public const string SkinGoldEagle      = P + "UNLOCK_SKIN_GOLDEAGLE";
        public const string SkinHelljumper     = P + "UNLOCK_SKIN_HELLJUMPER";
        public const string SkinInspector      = P + "UNLOCK_SKIN_INSPECTOR";
        public const string SkinPredator       = P + "UNLOCK_SKIN_PREDATOR";
        public const string Brasch             = P + "UNLOCK_BRASCH";

        /// <summary>
        /// Indexed by slot number, from OrbitalPrecision in slot 0 to RecoillessRifle in slot 3.
        /// None of these four types is a key in stratagemUnlocks, so LockSlot never gives a slot's
        /// default variant an unlock requirement.
        /// </summary>
        public static readonly StratagemType[] SlotDefaults = {
            StratagemType.OrbitalPrecision, StratagemType.EagleAirstrike, StratagemType.MGTurret, StratagemType.RecoillessRifle
        };

        /// <summary>
        /// For reads this at call time, so it has to be set before the skill families are locked.
        /// Flipping it afterwards does not change unlockableDef values already assigned.
        /// </summary>
        public static bool unlockEverything = false;

        /// <summary>
        /// Always creates or fetches the def, so the id stays registered, then returns null while
        /// unlockEverything is true. A null unlockableDef leaves the variant with no unlock
        /// requirement.
        /// </summary>
        public static UnlockableDef For(string id, string nameToken, Sprite icon, bool claim = false)
        {
            UnlockableDef def = Def(id, nameToken, icon, claim);
            return unlockEverything ? null : def;
        }

        /// <summary>
        /// The defs cache makes repeated ids share one def. Without claim, the first caller's name
        /// token and icon stick: if two skills are locked with the same id, the def keeps the first
        /// skill's name. With claim, a later call overwrites them.
        /// </summary>
        private static UnlockableDef Def(string id, string nameToken, Sprite icon, bool claim)
        {
            if (!defs.TryGetValue(id, out UnlockableDef def))
            {
                def = HelldiversMod.Modules.Content.CreateAndAddUnlockbleDef(id, nameToken, icon);
                defs[id] = def;
            }
            else if (claim)
            {
                def.nameToken = nameToken;
                def.achievementIcon = icon;
            }

            return def;
        }

        /// <summary>
        /// Only the first variant whose skillDef is this exact instance gets the lock; if none
        /// match, the family is left unchanged. The skill's own name token and icon label the def,
        /// with claim left false.
        /// </summary>
        public static void Lock(SkillFamily family, SkillDef skill, string id)
        {
            for (int i = 0; i < family.variants.Length; i++)
            {
                if (family.variants[i].skillDef != skill) continue;

                family.variants[i].unlockableDef = For(id, skill.skillNameToken, skill.icon);
                break;
            }
        }

        /// <summary>
        /// Walks every variant and skips any whose skill has no stratagem profile. Types missing
        /// from stratagemUnlocks stay unlocked. A slot of 4 or more leaves defaultVariantIndex
        /// untouched, and if several variants match the slot's default type, the last one wins.
        /// Example: slot 1 wants EagleAirstrike, so if variant 3 carries it, defaultVariantIndex
        /// becomes 3.
        /// </summary>
        public static void LockSlot(SkillFamily family, int slot)
        {
            for (int i = 0; i < family.variants.Length; i++)
            {
                SkillDef skill = family.variants[i].skillDef;
                var profile = StratagemCatalog.FromSkillDef(skill);
                if (profile != null)
                {
                    if (stratagemUnlocks.TryGetValue(profile.Type, out string id))
                        family.variants[i].unlockableDef = For(id, skill.skillNameToken, skill.icon);

                    if (slot < SlotDefaults.Length && profile.Type == SlotDefaults[slot])
                        family.defaultVariantIndex = (uint)i;
                }
            }
        }

        /// <summary>
        /// Checks every rule choice tied to a valid difficulty. Returns true as soon as that
        /// difficulty's name token contains TYPHOON in any letter case, and false when none does.
        /// </summary>
        public static bool TyphoonLoaded()
        {
            for (int i = 0; i < RuleCatalog.choiceCount; i++)
            {
                var choice = RuleCatalog.GetChoiceDef(i);
                if (choice == null || choice.difficultyIndex == DifficultyIndex.Invalid) continue;
                var diff = DifficultyCatalog.GetDifficultyDef(choice.difficultyIndex);
                if (diff != null && diff.nameToken != null && diff.nameToken.ToUpperInvariant().Contains("TYPHOON")) return true;
            }
            return false;
        }

        public static UnlockableDef characterUnlockableDef = null;

        /// <summary>
        /// Maps each lockable stratagem type to its unlock id. SEAFReinforcements is gated by the
        /// Brasch id, not by one named after the type.
        /// </summary>
        private static readonly Dictionary<StratagemType, string> stratagemUnlocks = new()
        {
            {StratagemType.Orbital120mm,   Orbital120mm},
            {StratagemType.OrbitalGatling, OrbitalGatling},
            {StratagemType.OrbitalEMS,     OrbitalEMS},
            {StratagemType.OrbitalLaser,   OrbitalLaser},
            {StratagemType.Eagle500kg,     Eagle500kg},
            {StratagemType.EagleStrafing,  EagleStrafing},
            {StratagemType.ACTurret,       ACSentry},
            {StratagemType.MortarTurret,   MortarSentry},
            {StratagemType.FlameTurret,    FlameSentry},
            {StratagemType.AutocannonWeapon, Autocannon},
            {StratagemType.LexingtonWeapon,  Lexington},
            {StratagemType.SupplyDrop,     SupplyDrop},
            {StratagemType.ShieldRelay,    ShieldRelay},
            {StratagemType.SEAFReinforcements, Brasch},
        };


        /// <summary>
        /// The cache behind Def, with one entry per unlock id. Entries are only added, so a
        /// repeated id keeps getting the same def object.
        /// </summary>
        private static readonly Dictionary<string, UnlockableDef> defs = new();
    }
}
