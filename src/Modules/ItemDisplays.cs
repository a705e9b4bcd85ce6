/*
 * Builds the pieces of item display rules that a character's ItemDisplaysBase puts together.
 * PopulateDisplays splits two comma-separated name lists and loads the def for each name into
 * KeyAssets, and ItemDisplaysBase.SetItemDisplays calls it before the rules are built.
 * CreateDisplayRuleGroupWithRules pairs a key asset, usually read from KeyAssets by name, with its
 * rules. The display prefab for each rule is loaded synchronously through Addressables by GUID,
 * and each GUID is cached in displayPrefabs. Limb mask rules need no prefab.
 */
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace HelldiversMod.Modules
{
    /// <summary>
    /// Builds item display rules: the key assets (item and equipment defs) by name, display
    /// prefabs by their Addressables GUID, and limb masks.
    /// </summary>
    internal static class ItemDisplays
    {
        /// <summary>Item and equipment defs by name; filled by PopulateDisplays.</summary>
        internal static Dictionary<string, Object> KeyAssets = new Dictionary<string, Object>();

        /// <summary>
        /// Maps a GUID to the prefab loaded for it. Entries are never removed, so each GUID is
        /// loaded at most once per run.
        /// </summary>
        private static readonly Dictionary<string, GameObject> displayPrefabs = new Dictionary<string, GameObject>();

        // The items and equipment the display rules name.
        private const string itemNames =
            "AlienHead,ArmorPlate,ArmorReductionOnHit,AttackSpeedAndMoveSpeed,AttackSpeedOnCrit,AutoCastEquipment," +
            "Bandolier,BarrierOnKill,BarrierOnOverHeal,Bear,BearVoid,BeetleGland,Behemoth,BleedOnHit,BleedOnHitAndExplode," +
            "BleedOnHitVoid,BonusGoldPackOnKill,BossDamageBonus,BounceNearby,ChainLightning,ChainLightningVoid," +
            "Clover,CloverVoid,CooldownOnCrit,CritDamage,CritGlasses,CritGlassesVoid,Crowbar,Dagger,DeathMark," +
            "ElementalRingVoid,EmpowerAlways,EnergizedOnEquipmentUse,EquipmentMagazine,EquipmentMagazineVoid," +
            "ExecuteLowHealthElite,ExplodeOnDeath,ExplodeOnDeathVoid,ExtraLife,ExtraLifeVoid,FallBoots,Feather," +
            "FireRing,FireballsOnHit,Firework,FlatHealth,FocusConvergence,FragileDamageBonus,FreeChest,GhostOnKill," +
            "GoldOnHit,GoldOnHurt,HalfAttackSpeedHalfCooldowns,HalfSpeedDoubleHealth,HeadHunter,HealOnCrit," +
            "HealWhileSafe,HealingPotion,Hoof,IceRing,Icicle,IgniteOnKill,ImmuneToDebuff,Incubator,Infusion," +
            "JumpBoost,KillEliteFrenzy,Knurl,LaserTurbine,LightningStrikeOnHit,LunarDagger,LunarPrimaryReplacement," +
            "LunarSecondaryReplacement,LunarSpecialReplacement,LunarTrinket,LunarUtilityReplacement,Medkit," +
            "MinorConstructOnKill,Missile,MissileVoid,MonstersOnShrineUse,MoreMissile,MoveSpeedOnKill,Mushroom," +
            "MushroomVoid,NearbyDamageBonus,NovaOnHeal,NovaOnLowHealth,OutOfCombatArmor,ParentEgg,Pearl,PermanentDebuffOnHit," +
            "PersonalShield,Phasing,Plant,PrimarySkillShuriken,RandomDamageZone,RandomEquipmentTrigger,RandomlyLunar," +
            "RegeneratingScrap,RepeatHeal,SecondarySkillMagazine,Seed,ShieldOnly,ShinyPearl,ShockNearby,SiphonOnLowHealth," +
            "SlowOnHit,SlowOnHitVoid,SprintArmor,SprintBonus,SprintOutOfCombat,SprintWisp,Squid,StickyBomb," +
            "StrengthenBurn,StunChanceOnHit,Syringe,TPHealingNova,Talisman,Thorns,TitanGoldDuringTP,Tooth," +
            "TreasureCache,TreasureCacheVoid,UtilitySkillMagazine,VoidMegaCrabItem,WarCryOnMultiKill,WardOnLevel";
        /// <summary>
        /// Uses the same format as itemNames: names separated by commas with no spaces, so each
        /// split piece is used as the exact def name.
        /// </summary>
        private const string equipmentNames =
            "BFG,Blackhole,BossHunter,BossHunterConsumed,BurnNearby,Cleanse,CommandMissile,CrippleWard,CritOnUse," +
            "DeathProjectile,DroneBackup,EliteEarthEquipment,EliteFireEquipment,EliteHauntedEquipment,EliteIceEquipment," +
            "EliteLightningEquipment,EliteLunarEquipment,ElitePoisonEquipment,EliteVoidEquipment,FireBallDash," +
            "Fruit,GainArmor,Gateway,GoldGat,GummyClone,IrradiatingLaser,Jetpack,LifestealOnHit,Lightning," +
            "LunarPortalOnUse,Meteor,Molotov,MultiShopCard,QuestVolatileBattery,Recycle,Saw,Scanner,TeamWarCry," +
            "Tonic,VendingMachine";

        /// <summary>Looks up every key asset once; later calls do nothing.</summary>
        internal static void PopulateDisplays()
        {
            // The guard checks only that KeyAssets is non-empty. An entry put into KeyAssets
            // elsewhere before the first call also makes this skip all the lookups.
            if (KeyAssets.Count > 0) return;

            // Entries are written through the indexer, which overwrites rather than throws. A name
            // that appeared in both lists would end up holding the equipment def.
            foreach (string itemName in itemNames.Split(','))
            {
                // A null load result is stored under its name as it is.
                // CreateDisplayRuleGroupWithRules reports it only when a group is built for that
                // key.
                KeyAssets[itemName] = LegacyResourcesAPI.Load<ItemDef>("ItemDefs/" + itemName);
            }
            foreach (string equipmentName in equipmentNames.Split(','))
            {
                KeyAssets[equipmentName] = LegacyResourcesAPI.Load<EquipmentDef>("EquipmentDefs/" + equipmentName);
            }
        }

        internal static ItemDisplayRuleSet.KeyAssetRuleGroup CreateDisplayRuleGroupWithRules(Object keyAsset, params ItemDisplayRule[] rules)
        {
            // A missing key asset only logs the error; the group is still built and returned with
            // a null key.
            if (keyAsset == null)
            {
                Log.Error("Could not find a key asset for item display rules: they will not be shown");
            }

            // params lets callers pass rules inline. Passing no rules gives an empty rules array,
            // not null.
            return new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = keyAsset,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = rules
                }
            };
        }

        /// <summary>A display prefab, loaded by its GUID, parented to the named child.</summary>
        internal static ItemDisplayRule CreateDisplayRuleByGuid(string guid, string childName, Vector3 position, Vector3 rotation, Vector3 scale)
        {
            // ParentedPrefab instantiates followerPrefab under childName at the given local
            // position, angles and scale. LimbFlags.None means it hides nothing.
            return new ItemDisplayRule
            {
                ruleType = ItemDisplayRuleType.ParentedPrefab,
                childName = childName,
                followerPrefab = LoadDisplay(guid),
                limbMask = LimbFlags.None,
                localPos = position,
                localAngles = rotation,
                localScale = scale
            };
        }

        /// <summary>Hides the given limbs of the model while the item is held.</summary>
        internal static ItemDisplayRule CreateLimbMaskDisplayRule(LimbFlags limb)
        {
            // A LimbMask rule spawns nothing and is attached to no child; only limbMask matters.
            return new ItemDisplayRule
            {
                ruleType = ItemDisplayRuleType.LimbMask,
                limbMask = limb,
                childName = "",
                followerPrefab = null
            };
        }

        // Several rules share a display, so each GUID is loaded once.
        private static GameObject LoadDisplay(string guid)
        {
            // A first lookup blocks on WaitForCompletion until the asset is loaded. Later lookups
            // for the same GUID return the cached object.
            if (!displayPrefabs.TryGetValue(guid, out GameObject display))
            {
                // Whatever the handle yields is cached, so the load is not retried for that GUID.
                display = Addressables.LoadAssetAsync<GameObject>(guid).WaitForCompletion();
                displayPrefabs[guid] = display;
            }
            return display;
        }
    }
}
