/*
 * Holds the fixed table of stratagem profiles and the lookups that tie them to game skills. The
 * static constructor indexes the table by type and turns each direction code into a dial sequence.
 * BuildSkillDefs loads each icon and creates two skill defs per profile: a dial def that carries
 * charges and cooldown, and a throw def that enters ThrowBeacon. It registers the dial defs for
 * reverse lookup. ApplyCooldowns copies each profile's active cooldown and stock onto its dial def
 * and runs whenever TrueDemocracy.onChanged fires. Lookups by skill def find nothing until
 * BuildSkillDefs has run with the asset bundle.
 */
using EntityStates;
using EntityStates.Toolbot;
 using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using HelldiversMod.Survivors.Helldiver.SkillStates;
using RoR2;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver
{
    // All 18 stratagems and their per-stratagem throw skills: data plus the few hooks that
    // genuinely differ. A strike with its own impl (e.g. Orbital Laser) just names it.
    // New stratagem = one profile entry and its strike impl.
    public static class StratagemCatalog
    {
        /// <summary>
        /// Filled by the static constructor from All. If two profiles shared a Type, only the later
        /// one would be reachable through Get.
        /// </summary>
        static readonly Dictionary<StratagemType, StratagemProfile> byType = new Dictionary<StratagemType, StratagemProfile>();
        /// <summary>
        /// Maps each dial skill def back to its profile. It stays empty until BuildSkillDefs runs,
        /// so before then FromSkillDef returns null and IsStratagem returns false for every def.
        /// </summary>
        static readonly Dictionary<SkillDef, StratagemProfile> bySkill = new Dictionary<SkillDef, StratagemProfile>();
        /// <summary>
        /// The order of entries here sets the order of the array BuildSkillDefs returns. Cooldown,
        /// Beacon and Cleanup are delegates, so static values and asset prefabs are read when they
        /// are invoked, not when this table is built. IndicatorRadius takes a value s that every
        /// entry except 120mm and Gatling ignores; those two add it to their blast radius, e.g. s =
        /// 10 with a blast radius of 8 gives 18. Sentry and weapon-drop entries wrap one shared
        /// strike method with their own prefab and duration, and they ignore the second Fire
        /// argument.
        /// </summary>
        public static readonly StratagemProfile[] All = new[]
        {
            // ---- Orbital -----------------------------------------------------
            new StratagemProfile { Type = StratagemType.OrbitalPrecision, Family = StratagemFamily.Orbital, SkillName = "HelldiversOrbitalPrecision", TokenKey = "ORBITALPRECISION", IconName = "OrbitalPrecisionStrike",
                Code = "RRU", Cooldown = () => HelldiversStaticValues.orbitalPrecisionCooldown, TdCooldown = 80f, Beacon = () => HelldiversAssets.orbitalPrecisionBeaconPrefab, RedBeam = true,
                IndicatorRadius = s => StratagemStrikes.PrecisionBlastRadius, ProcCoefficient = 1f, Cleanup = () => 0.5f, LeadIn = StratagemStrikes.LeadInPrecision, Fire = StratagemStrikes.Precision },
            new StratagemProfile { Type = StratagemType.Orbital120mm, Family = StratagemFamily.Orbital, SkillName = "HelldiversOrbital120mm", TokenKey = "ORBITAL120MM", IconName = "Orbital120mmBarrage",
                Code = "RRDLRD", Cooldown = () => HelldiversStaticValues.orbital120mmCooldown, TdCooldown = 180f, Beacon = () => HelldiversAssets.orbital120mmBeaconPrefab, RedBeam = true,
                IndicatorRadius = s => s + StratagemStrikes.Shell120BlastRadius, ProcCoefficient = 0.5f, Cleanup = StratagemStrikes.Cleanup120mm, LeadIn = StratagemStrikes.LeadIn120mm, Fire = StratagemStrikes.Barrage120mm },
            new StratagemProfile { Type = StratagemType.OrbitalGatling, Family = StratagemFamily.Orbital, SkillName = "HelldiversOrbitalGatling", TokenKey = "ORBITALGATLING", IconName = "OrbitalGatlingBarrage",
                Code = "RDLUU", Cooldown = () => HelldiversStaticValues.orbitalGatlingCooldown, TdCooldown = 70f, Beacon = () => HelldiversAssets.orbitalGatlingBeaconPrefab, RedBeam = true,
                IndicatorRadius = s => s + StratagemStrikes.GatlingBlastRadius, ProcCoefficient = 0.2f, Cleanup = StratagemStrikes.CleanupGatling, Fire = StratagemStrikes.Gatling },
            new StratagemProfile { Type = StratagemType.OrbitalEMS, Family = StratagemFamily.Orbital, SkillName = "HelldiversOrbitalEMS", TokenKey = "ORBITALEMS", IconName = "OrbitalEMSStrike",
                Code = "RRLD", IsCombatSkill = false, Cooldown = () => HelldiversStaticValues.orbitalEMSCooldown, TdCooldown = 75f, Beacon = () => HelldiversAssets.orbitalEMSBeaconPrefab, RedBeam = false,
                IndicatorRadius = s => HelldiversStaticValues.orbitalEMSRadius, Cleanup = () => 0.5f, LandedFx = StratagemStrikes.LandedEMS, LeadIn = StratagemStrikes.LeadInEMS, Fire = StratagemStrikes.EMS },
            new StratagemProfile { Type = StratagemType.OrbitalLaser, Family = StratagemFamily.Orbital, SkillName = "HelldiversOrbitalLaser", TokenKey = "ORBITALLASER", IconName = "OrbitalLaser",
                Code = "RDURD", Cooldown = () => HelldiversStaticValues.orbitalLaserCooldown, TdCooldown = 300f, Beacon = () => HelldiversAssets.orbitalLaserBeaconPrefab, RedBeam = true,
                IndicatorRadius = s => 6f, Cleanup = () => 21f, Fire = StratagemStrikes.Laser },
            // ---- Eagle -------------------------------------------------------
            new StratagemProfile { Type = StratagemType.EagleAirstrike, Family = StratagemFamily.Eagle, SkillName = "HelldiversEagleAirstrike", TokenKey = "EAGLEAIRSTRIKE", IconName = "EagleAirstrike",
                Code = "URDR", MaxStock = 2, Cooldown = () => HelldiversStaticValues.eagleAirstrikeCooldown, TdCooldown = 150f, TdStock = 2, Beacon = () => HelldiversAssets.eagleAirstrikeBeaconPrefab, RedBeam = true,
                IndicatorRadius = s => 30f, ProcCoefficient = 1f, Cleanup = () => 1.5f, LandedFx = StratagemStrikes.LandedAirstrike, LeadIn = StratagemStrikes.LeadInAirstrike, Fire = StratagemStrikes.Airstrike },
            new StratagemProfile { Type = StratagemType.Eagle500kg, Family = StratagemFamily.Eagle, SkillName = "HelldiversEagle500kg", TokenKey = "EAGLE500KG", IconName = "Eagle500kg",
                Code = "URDDD", Cooldown = () => HelldiversStaticValues.eagle500kgCooldown, TdCooldown = 150f, TdStock = 1, Beacon = () => HelldiversAssets.eagle500kgBeaconPrefab, RedBeam = true,
                IndicatorRadius = s => StratagemStrikes.Bomb500kgBlastRadius, ProcCoefficient = 1f, Cleanup = () => 3f, LandedFx = StratagemStrikes.Landed500kg, LeadIn = StratagemStrikes.LeadIn500kg, Fire = StratagemStrikes.Bomb500kg },
            new StratagemProfile { Type = StratagemType.EagleStrafing, Family = StratagemFamily.Eagle, SkillName = "HelldiversEagleStrafing", TokenKey = "EAGLESTRAFING", IconName = "EagleStrafingRun",
                Code = "URR", MaxStock = 3, Cooldown = () => HelldiversStaticValues.eagleStrafingCooldown, TdCooldown = 150f, TdStock = 4, Beacon = () => HelldiversAssets.eagleStrafingBeaconPrefab, RedBeam = true,
                IndicatorRadius = s => 15f, ProcCoefficient = 0.3f, Cleanup = StratagemStrikes.CleanupStrafing, LandedFx = StratagemStrikes.LandedStrafing, LeadIn = StratagemStrikes.LeadInStrafing, Fire = StratagemStrikes.Strafing },
            // ---- Sentry ------------------------------------------------------
            new StratagemProfile { Type = StratagemType.MGTurret, Family = StratagemFamily.Sentry, SkillName = "HelldiversMGTurret", TokenKey = "MGTURRET", IconName = "MachineGunSentry",
                Code = "DURRU", Cooldown = () => HelldiversStaticValues.mgTurretCooldown, TdCooldown = 90f, Beacon = () => HelldiversAssets.mgTurretBeaconPrefab, RedBeam = false,
                IndicatorRadius = s => 0f, Cleanup = () => 0.5f, LeadIn = StratagemStrikes.LeadInHellpod, Fire = (b, a) => StratagemStrikes.Sentry(b, HelldiversAssets.mgTurretMasterPrefab, HelldiversStaticValues.mgTurretDuration) },
            new StratagemProfile { Type = StratagemType.ACTurret, Family = StratagemFamily.Sentry, SkillName = "HelldiversACTurret", TokenKey = "ACTURRET", IconName = "AutocannonSentry",
                Code = "DURULU", Cooldown = () => HelldiversStaticValues.acTurretCooldown, TdCooldown = 150f, Beacon = () => HelldiversAssets.acTurretBeaconPrefab, RedBeam = false,
                IndicatorRadius = s => 0f, Cleanup = () => 0.5f, LeadIn = StratagemStrikes.LeadInHellpod, Fire = (b, a) => StratagemStrikes.Sentry(b, HelldiversAssets.acTurretMasterPrefab, HelldiversStaticValues.acTurretDuration) },
            new StratagemProfile { Type = StratagemType.MortarTurret, Family = StratagemFamily.Sentry, SkillName = "HelldiversMortarTurret", TokenKey = "MORTARTURRET", IconName = "MortarSentry",
                Code = "DURRD", Cooldown = () => HelldiversStaticValues.mortarTurretCooldown, TdCooldown = 180f, Beacon = () => HelldiversAssets.mortarTurretBeaconPrefab, RedBeam = false,
                IndicatorRadius = s => 0f, Cleanup = () => 0.5f, LeadIn = StratagemStrikes.LeadInHellpod, Fire = (b, a) => StratagemStrikes.Sentry(b, HelldiversAssets.mortarTurretMasterPrefab, HelldiversStaticValues.mortarTurretDuration) },
            new StratagemProfile { Type = StratagemType.FlameTurret, Family = StratagemFamily.Sentry, SkillName = "HelldiversFlameTurret", TokenKey = "FLAMETURRET", IconName = "FlameSentry",
                Code = "DURDUU", Cooldown = () => HelldiversStaticValues.flameTurretCooldown, TdCooldown = 100f, Beacon = () => HelldiversAssets.flameTurretBeaconPrefab, RedBeam = false,
                IndicatorRadius = s => 0f, Cleanup = () => 0.5f, LeadIn = StratagemStrikes.LeadInHellpod, Fire = (b, a) => StratagemStrikes.Sentry(b, HelldiversAssets.flameTurretMasterPrefab, HelldiversStaticValues.flameTurretDuration) },
            // ---- SupportWeapon -----------------------------------------------
            new StratagemProfile { Type = StratagemType.RecoillessRifle, Family = StratagemFamily.SupportWeapon, SkillName = "HelldiversRecoillessCalldown", TokenKey = "RECOILLESS", IconName = "RecoillessRifle",
                Code = "DLRRL", Cooldown = () => HelldiversStaticValues.recoillessCooldown, TdCooldown = 480f, Beacon = () => HelldiversAssets.recoillessBeaconPrefab, RedBeam = false,
                IndicatorRadius = s => 0f, Cleanup = () => 60f, LeadIn = StratagemStrikes.LeadInHellpod, Fire = (b, a) => StratagemStrikes.WeaponDrop(b, HelldiversAssets.recoillessPickupPrefab) },
            new StratagemProfile { Type = StratagemType.AutocannonWeapon, Family = StratagemFamily.SupportWeapon, SkillName = "HelldiversAutocannonCalldown", TokenKey = "AUTOCANNON", IconName = "AutocannonWeapon",
                Code = "DLDUUR", Cooldown = () => HelldiversStaticValues.autocannonCalldownCooldown, TdCooldown = 480f, Beacon = () => HelldiversAssets.autocannonBeaconPrefab, RedBeam = false,
                IndicatorRadius = s => 0f, Cleanup = () => 60f, LeadIn = StratagemStrikes.LeadInHellpod, Fire = (b, a) => StratagemStrikes.WeaponDrop(b, HelldiversAssets.autocannonPickupPrefab) },
            new StratagemProfile { Type = StratagemType.LexingtonWeapon, Family = StratagemFamily.SupportWeapon, SkillName = "HelldiversLexingtonCalldown", TokenKey = "LEXINGTON", IconName = "LexingtonWeapon",
                Code = "DLDUR", Cooldown = () => HelldiversStaticValues.lexingtonCalldownCooldown, TdCooldown = 480f, Beacon = () => HelldiversAssets.lexingtonBeaconPrefab, RedBeam = false,
                IndicatorRadius = s => 0f, Cleanup = () => 60f, LeadIn = StratagemStrikes.LeadInHellpod, Fire = (b, a) => StratagemStrikes.WeaponDrop(b, HelldiversAssets.lexingtonPickupPrefab) },
            // ---- Support -----------------------------------------------------
            new StratagemProfile { Type = StratagemType.SupplyDrop, Family = StratagemFamily.Support, SkillName = "HelldiversSupplyDrop", TokenKey = "SUPPLYDROP", IconName = "Resupply",
                Code = "DDUR", IsCombatSkill = false, Cooldown = () => HelldiversStaticValues.supplyDropCooldown, TdCooldown = 180f, Beacon = () => HelldiversAssets.supplyDropBeaconPrefab, RedBeam = false,
                IndicatorRadius = s => 0f, Cleanup = () => HelldiversStaticValues.supplyDropDuration, LeadIn = StratagemStrikes.LeadInHellpod, Fire = StratagemStrikes.SupplyDrop },
            new StratagemProfile { Type = StratagemType.ShieldRelay, Family = StratagemFamily.Support, SkillName = "HelldiversShieldRelay", TokenKey = "SHIELDRELAY", IconName = "ShieldGeneratorRelay",
                Code = "DDLRLR", IsCombatSkill = false, Cooldown = () => HelldiversStaticValues.shieldRelayCooldown, TdCooldown = 90f, Beacon = () => HelldiversAssets.shieldRelayBeaconPrefab, RedBeam = false,
                IndicatorRadius = s => 0f, Cleanup = () => HelldiversStaticValues.shieldRelayDuration, LeadIn = StratagemStrikes.LeadInHellpod, Fire = StratagemStrikes.ShieldRelay },
            // ---- SupportSquad ------------------------------------------------
            new StratagemProfile { Type = StratagemType.SEAFReinforcements, Family = StratagemFamily.Support, SkillName = "HelldiversSEAFReinforcements", TokenKey = "SEAF", IconName = "SEAFReinforcements",
                Code = "UDRLU", IsCombatSkill = false, Cooldown = () => HelldiversStaticValues.seafCooldown, Beacon = () => HelldiversAssets.seafBeaconPrefab, RedBeam = false,
                IndicatorRadius = s => 0f, Cleanup = () => 8f, LandedFx = StratagemStrikes.PelicanInbound, Fire = StratagemStrikes.SEAFSquad },
        };

        // Indexes the profiles by type and turns each code string into its dial directions.
        static StratagemCatalog()
        {
            // Runs once, on first use of the class, after all static field initializers. Every
            // profile is indexed by type before any dial is built.
            foreach (var p in All) byType[p.Type] = p;
            foreach (var p in All)
            {
                // The dial always has the same length as the code, one direction per character.
                p.Dial = new StratagemHeroController.Direction[p.Code.Length];
                // Any character other than U, D or L falls through to Right, so an unexpected
                // letter becomes a Right input instead of raising an error. For example "RRU"
                // becomes Right, Right, Up, and "DLRRL" becomes Down, Left, Right, Right, Left.
                for (int k = 0; k < p.Code.Length; k++)
                    p.Dial[k] = p.Code[k] == 'U' ? StratagemHeroController.Direction.Up
                              : p.Code[k] == 'D' ? StratagemHeroController.Direction.Down
                              : p.Code[k] == 'L' ? StratagemHeroController.Direction.Left
                                                : StratagemHeroController.Direction.Right;
            }
        }

        /// <summary>
        /// Returns null for a type with no profile, because TryGetValue leaves p at its default
        /// when the key is missing.
        /// </summary>
        public static StratagemProfile Get(StratagemType type) { byType.TryGetValue(type, out var p); return p; }
        // Which stratagem (if any) this dial skill def belongs to.
        public static StratagemProfile FromSkillDef(SkillDef def) { return def && bySkill.TryGetValue(def, out var p) ? p : null; }
        /// <summary>
        /// The first operand uses Unity's object truth test, so a null or destroyed def returns
        /// false before the dictionary is touched. Before BuildSkillDefs runs, this is false for
        /// every def.
        /// </summary>
        public static bool IsStratagem(SkillDef def) { return def && bySkill.ContainsKey(def); }
        // The per-stratagem throw skill defs.
        static readonly Dictionary<SkillDef, StratagemProfile> byThrow = new Dictionary<SkillDef, StratagemProfile>();

        // Cooldowns live on the profiles (per stratagem), not here. Returns the dial skill
        // defs with the stratagem list attached; ApplyCooldowns() keeps them live under
        // TrueDemocracy.
        public static SkillDef[] BuildSkillDefs(AssetBundle bundle, string tokenPrefix)
        {
            // Cooldown changes are mid-run config, safe to watch for the whole session.
            TrueDemocracy.onChanged += ApplyCooldowns;
            // One dial def per profile, stored at the same index the profile has in All, so
            // callers can pair the returned array with All by position.
            var defs = new SkillDef[All.Length];
            for (int i = 0; i < All.Length; i++)
            {
                var p = All[i];
                // The sprite is looked up in the bundle by IconName and kept on the profile. Both
                // the dial def and the throw def use it.
                p.Icon = bundle.LoadAsset<Sprite>(p.IconName);
                // Dial def: activating it only enters Idle on the Weapon2 machine and spends no
                // stock (stockToConsume 0), but it needs at least one charge (requiredStock 1) to
                // activate. Its recharge interval and stock start from Cooldown() and MaxStock and
                // are overwritten by ApplyCooldowns on each TrueDemocracy change.
                p.SkillDef = Modules.Skills.CreateSkillDef(new SkillDefInfo
                {
                    skillName = p.SkillName,
                    skillNameToken = tokenPrefix + "STRATAGEM_" + p.TokenKey + "_NAME",
                    skillDescriptionToken = tokenPrefix + "STRATAGEM_" + p.TokenKey + "_DESCRIPTION",
                    skillIcon = p.Icon,
                    activationState = new SerializableEntityStateType(typeof(EntityStates.Idle)),
                    activationStateMachineName = "Weapon2",
                    interruptPriority = InterruptPriority.Skill,
                    baseMaxStock = p.MaxStock,
                    baseRechargeInterval = p.Cooldown(),
                    rechargeStock = p.MaxStock,
                    requiredStock = 1,
                    stockToConsume = 0,
                    mustKeyPress = true,
                    isCombatSkill = p.IsCombatSkill,
                    cancelSprintingOnActivation = false
                });
                // Registering here is what lets FromSkillDef and IsStratagem recognise this def; a
                // def made any other way is not found.
                bySkill[p.SkillDef] = p;
                // Same index as the profile in All.
                defs[i] = p.SkillDef;
                // Per-stratagem throw, so no two stratagems share a throw skill def.
                p.ThrowSkillDef = Modules.Skills.CreateSkillDef(new SkillDefInfo
                {
                    skillName = p.SkillName + "Throw",
                    // Reuses the dial's name/description tokens so it can't drift out of sync.
                    skillNameToken = tokenPrefix + "STRATAGEM_" + p.TokenKey + "_NAME",
                    skillDescriptionToken = tokenPrefix + "STRATAGEM_" + p.TokenKey + "_DESCRIPTION",
                    skillIcon = p.Icon,
                    activationState = new SerializableEntityStateType(typeof(ThrowBeacon)),
                    activationStateMachineName = "Weapon",
                    interruptPriority = InterruptPriority.Skill,
                    baseMaxStock = 1,
                    baseRechargeInterval = 0f,
                    rechargeStock = 1,
                    requiredStock = 0,
                    stockToConsume = 0,
                    mustKeyPress = true,
                    isCombatSkill = true,
                    cancelSprintingOnActivation = true
                });
                // Maps each throw def to its profile, the same way bySkill maps dial defs. The
                // throw def needs no charge (requiredStock 0), spends none and has a zero recharge
                // interval.
                byThrow[p.ThrowSkillDef] = p;
            }
            // Only the dial defs are returned; each throw def stays reachable through its
            // profile's ThrowSkillDef.
            return defs;
        }

        // The live skill defs take their cooldowns and charges from the profiles - per
        // stratagem and from TrueDemocracy's recharge rate. Called on every config change.
        public static void ApplyCooldowns()
        {
            // Walks every profile, including those with IsCombatSkill false, and rewrites their
            // live def values in place.
            foreach (var p in All)
            {
                // Skips profiles whose defs have not been built. TrueDemocracy.onChanged is
                // subscribed before the defs exist, so a change fired that early does nothing for
                // those profiles.
                if (p.SkillDef == null) continue;
                // ActiveCooldown and ActiveStock replace the Cooldown() and MaxStock values the
                // def was created with.
                p.SkillDef.baseRechargeInterval = p.ActiveCooldown;
                p.SkillDef.baseMaxStock = p.ActiveStock;
                // rechargeStock is kept equal to baseMaxStock, as in BuildSkillDefs, so in RoR2
                // one recharge restores every charge at once. With a stock of 2, a single recharge
                // interval refills both charges.
                p.SkillDef.rechargeStock = p.ActiveStock;
            }
        }

        // How many charges a stratagem holds (1 for an unknown type).
        public static int Charges(StratagemType type) { var p = Get(type); return p != null ? p.ActiveStock : 1; }
    }
}
