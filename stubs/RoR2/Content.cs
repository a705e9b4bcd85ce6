// Stand-in for the game's RoR2 API (definitions, catalogs, content lists, pickups, items): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public partial class SkinDef : ScriptableObject
    {
        public string nameToken;
        public Sprite icon;
        public GameObject rootObject;
        public SkinDefParams skinDefParams;
        public UnlockableDef unlockableDef;
    }

    public partial class SkinDefParams : ScriptableObject
    {
        [Serializable]
        public partial struct GameObjectActivation
        {
            public GameObject gameObject;
            public bool shouldActivate;
        }

        [Serializable]
        public partial struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
        public GameObjectActivation[] gameObjectActivations = new GameObjectActivation[0];
        public MeshReplacement[] meshReplacements = new MeshReplacement[0];
    }

    public partial class SurvivorDef : ScriptableObject
    {
        public string cachedName;
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
        public UnlockableDef unlockableDef;
        public string displayNameToken;
        public string descriptionToken;
        public string outroFlavorToken;
        public string mainEndingEscapeFailureFlavorToken;
        public Color primaryColor;
        public float desiredSortPosition;
    }

    public partial class ItemDisplayRuleSet : ScriptableObject
    {
        [Serializable]
        public partial struct KeyAssetRuleGroup
        {
            public UnityEngine.Object keyAsset;
            public DisplayRuleGroup displayRuleGroup;
        }

        public KeyAssetRuleGroup[] keyAssetRuleGroups = new KeyAssetRuleGroup[0];
    }

    [Serializable]
    public partial struct DisplayRuleGroup
    {
        public ItemDisplayRule[] rules;
    }

    [Serializable]
    public partial struct ItemDisplayRule
    {
        public ItemDisplayRuleType ruleType;
        public GameObject followerPrefab;
        public string childName;
        public Vector3 localPos;
        public Vector3 localAngles;
        public Vector3 localScale;
        public LimbFlags limbMask;
    }

    public enum ItemDisplayRuleType
    {
        ParentedPrefab,
        LimbMask,
    }

    public enum BodyIndex
    {
        None = -1,
    }

    public static partial class BodyCatalog
    {
        public static GameObject[] bodyPrefabs = new GameObject[0];

        public static int bodyCount => bodyPrefabs.Length;

        // Host/content loading: set the body prefabs; each one's index is its position.
        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs)
        {
            bodyPrefabs = newBodyPrefabs ?? new GameObject[0];
            for (int i = 0; i < bodyPrefabs.Length; i++)
            {
                CharacterBody body = bodyPrefabs[i] ? bodyPrefabs[i].GetComponent<CharacterBody>() : null;
                if (body)
                {
                    body.bodyIndex = (BodyIndex)i;
                }
            }
        }

        public static BodyIndex FindBodyIndex(string bodyName)
        {
            for (int i = 0; i < bodyPrefabs.Length; i++)
            {
                if (bodyPrefabs[i] && bodyPrefabs[i].name == bodyName)
                {
                    return (BodyIndex)i;
                }
            }
            return BodyIndex.None;
        }

        public static BodyIndex FindBodyIndex(GameObject bodyObject)
        {
            CharacterBody body = bodyObject ? bodyObject.GetComponent<CharacterBody>() : null;
            return body ? body.bodyIndex : BodyIndex.None;
        }

        public static CharacterBody GetBodyPrefabBodyComponent(BodyIndex bodyIndex)
        {
            int i = (int)bodyIndex;
            return i >= 0 && i < bodyPrefabs.Length && bodyPrefabs[i] ? bodyPrefabs[i].GetComponent<CharacterBody>() : null;
        }
    }

    public static partial class BuffCatalog
    {
        public static BuffDef[] buffDefs = new BuffDef[0];
        public static BuffIndex[] debuffBuffIndices = new BuffIndex[0];

        // Host/content loading: set the buff defs; each one's index is its position.
        public static void SetBuffDefs(BuffDef[] newBuffDefs)
        {
            buffDefs = newBuffDefs ?? new BuffDef[0];
            List<BuffIndex> debuffs = new List<BuffIndex>();
            for (int i = 0; i < buffDefs.Length; i++)
            {
                buffDefs[i].buffIndex = (BuffIndex)i;
                if (buffDefs[i].isDebuff)
                {
                    debuffs.Add((BuffIndex)i);
                }
            }
            debuffBuffIndices = debuffs.ToArray();
        }

        public static BuffDef GetBuffDef(BuffIndex buffIndex)
        {
            int i = (int)buffIndex;
            return i >= 0 && i < buffDefs.Length ? buffDefs[i] : null;
        }
    }

    public static partial class MasterCatalog
    {
        public enum MasterIndex
        {
            None = -1,
        }

        public static GameObject[] masterPrefabs = new GameObject[0];

        public static GameObject GetMasterPrefab(MasterIndex masterIndex)
        {
            int i = (int)masterIndex;
            return i >= 0 && i < masterPrefabs.Length ? masterPrefabs[i] : null;
        }
    }

    public enum ItemIndex
    {
        None = -1,
    }

    public enum EquipmentIndex
    {
        None = -1,
    }

    public enum ItemTier
    {
        Tier1,
        Tier2,
        Tier3,
        Lunar,
        Boss,
        NoTier,
        VoidTier1,
        VoidTier2,
        VoidTier3,
        VoidBoss,
    }

    public partial class ItemDef : ScriptableObject
    {
        public ItemIndex itemIndex = ItemIndex.None;
        public ItemTier tier = ItemTier.NoTier;
    }

    public static partial class ItemCatalog
    {
        public static ItemDef[] itemDefs = new ItemDef[0];

        // Host/content loading: set the item defs; each one's index is its position.
        public static void SetItemDefs(ItemDef[] newItemDefs)
        {
            itemDefs = newItemDefs ?? new ItemDef[0];
            for (int i = 0; i < itemDefs.Length; i++)
            {
                itemDefs[i].itemIndex = (ItemIndex)i;
            }
        }

        public static ItemDef GetItemDef(ItemIndex itemIndex)
        {
            int i = (int)itemIndex;
            return i >= 0 && i < itemDefs.Length ? itemDefs[i] : null;
        }
    }

    public partial class Inventory : NetworkBehaviour
    {
        public static readonly Func<ItemIndex, bool> defaultItemCopyFilterDelegate = itemIndex => true;

        private Dictionary<ItemIndex, int> itemCounts = new Dictionary<ItemIndex, int>();
        private Dictionary<ItemDef, int> itemDefCounts = new Dictionary<ItemDef, int>();

        // A clone keeps its own counts instead of sharing the prefab's tables.
        protected virtual void Awake()
        {
            itemCounts = new Dictionary<ItemIndex, int>(itemCounts);
            itemDefCounts = new Dictionary<ItemDef, int>(itemDefCounts);
        }

        public void GiveItemPermanent(ItemIndex itemIndex, int count)
        {
            if (itemIndex == ItemIndex.None)
            {
                return;
            }
            itemCounts.TryGetValue(itemIndex, out int c);
            itemCounts[itemIndex] = c + count;
            MarkBodyStatsDirty();
        }

        public void GiveItemPermanent(ItemDef itemDef, int count)
        {
            if (!itemDef)
            {
                return;
            }
            itemDefCounts.TryGetValue(itemDef, out int c);
            itemDefCounts[itemDef] = c + count;
            MarkBodyStatsDirty();
        }

        // The master's body recalculates its stats on its next FixedUpdate.
        private void MarkBodyStatsDirty()
        {
            CharacterMaster master = GetComponent<CharacterMaster>();
            CharacterBody body = master ? master.GetBody() : null;
            if (body)
            {
                body.MarkStatsDirty();
            }
        }

        public int GetItemCountEffective(ItemDef itemDef)
        {
            if (!itemDef)
            {
                return 0;
            }
            itemDefCounts.TryGetValue(itemDef, out int byDef);
            int byIndex = 0;
            if (itemDef.itemIndex != ItemIndex.None)
            {
                itemCounts.TryGetValue(itemDef.itemIndex, out byIndex);
            }
            return byDef + byIndex;
        }

        public void CopyItemsFrom(Inventory other, Func<ItemIndex, bool> filter)
        {
            if (!other)
            {
                return;
            }
            itemCounts.Clear();
            foreach (KeyValuePair<ItemIndex, int> kv in other.itemCounts)
            {
                if (filter == null || filter(kv.Key))
                {
                    itemCounts[kv.Key] = kv.Value;
                }
            }
            itemDefCounts.Clear();
            foreach (KeyValuePair<ItemDef, int> kv in other.itemDefCounts)
            {
                if (filter == null || filter(kv.Key.itemIndex))
                {
                    itemDefCounts[kv.Key] = kv.Value;
                }
            }
            MarkBodyStatsDirty();
        }
    }

    public partial struct PickupIndex : IEquatable<PickupIndex>
    {
        public static readonly PickupIndex none = new PickupIndex(-1);

        public int value;

        public PickupIndex(int value)
        {
            this.value = value;
        }

        public bool Equals(PickupIndex other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is PickupIndex other && Equals(other);
        }

        public override int GetHashCode()
        {
            return value;
        }

        public static bool operator ==(PickupIndex a, PickupIndex b)
        {
            return a.value == b.value;
        }

        public static bool operator !=(PickupIndex a, PickupIndex b)
        {
            return a.value != b.value;
        }
    }

    public partial class PickupDef
    {
        public PickupIndex pickupIndex = PickupIndex.none;
        public ItemIndex itemIndex = ItemIndex.None;
        public EquipmentIndex equipmentIndex = EquipmentIndex.None;
    }

    public static partial class PickupCatalog
    {
        public static readonly List<PickupDef> pickupDefs = new List<PickupDef>();

        public static PickupDef GetPickupDef(PickupIndex pickupIndex)
        {
            int i = pickupIndex.value;
            return i >= 0 && i < pickupDefs.Count ? pickupDefs[i] : null;
        }
    }

    public partial struct UniquePickup
    {
        public PickupIndex pickupIndex;

        public UniquePickup(PickupIndex pickupIndex)
        {
            this.pickupIndex = pickupIndex;
        }
    }

    public partial class BossGroup : MonoBehaviour
    {
        public CombatSquad combatSquad;
    }

    public partial class CombatSquad : NetworkBehaviour
    {
        public readonly List<CharacterMaster> membersList = new List<CharacterMaster>();

        public bool ContainsMember(CharacterMaster master)
        {
            return master && membersList.Contains(master);
        }
    }

    public static partial class RoR2Content
    {
        public static partial class Buffs
        {
            /// <summary>
            /// Each buff here is a new BuffDef that this stub builds with only a name and the stack
            /// and debuff flags set. In the game, these fields are filled from its content pack
            /// during content loading, along with the rest of each buff's data.
            /// </summary>
            public static BuffDef Bleeding = MakeBuff("bdBleeding", true, true);
            // The same asset as the game's Addressables path for it.
            public static BuffDef Cloak = LoadBuff("RoR2/Base/Common/bdCloak.asset", false, false);
            public static BuffDef HiddenInvincibility = MakeBuff("bdHiddenInvincibility", false, false);
            public static BuffDef NoCooldowns = MakeBuff("bdNoCooldowns", false, false);
            public static BuffDef OnFire = MakeBuff("bdOnFire", true, true);
            public static BuffDef Slow50 = MakeBuff("bdSlow50", false, true);
            public static BuffDef Slow80 = LoadBuff("RoR2/Base/Common/bdSlow80.asset", false, true);
            public static BuffDef SuperBleed = MakeBuff("bdSuperBleed", true, true);
        }

        public static partial class Items
        {
            /// <summary>
            /// Each item here is a new ItemDef with only a name and a tier. Its itemIndex stays
            /// None until it is passed to ItemCatalog.SetItemDefs. In the game, these fields are
            /// filled from the content pack, and the catalog assigns indices at load.
            /// </summary>
            public static ItemDef AlienHead = MakeItem("AlienHead", ItemTier.Tier3);
            public static ItemDef SecondarySkillMagazine = MakeItem("SecondarySkillMagazine", ItemTier.Tier1);
            public static ItemDef UtilitySkillMagazine = MakeItem("UtilitySkillMagazine", ItemTier.Tier3);
        }

        internal static BuffDef MakeBuff(string name, bool canStack, bool isDebuff)
        {
            BuffDef def = ScriptableObject.CreateInstance<BuffDef>();
            def.name = name;
            def.canStack = canStack;
            def.isDebuff = isDebuff;
            return def;
        }

        // The game's buff asset at that Addressables path, with its flags.
        internal static BuffDef LoadBuff(string path, bool canStack, bool isDebuff)
        {
            BuffDef def = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<BuffDef>(path).WaitForCompletion();
            def.canStack = canStack;
            def.isDebuff = isDebuff;
            return def;
        }

        internal static ItemDef MakeItem(string name, ItemTier tier)
        {
            ItemDef def = ScriptableObject.CreateInstance<ItemDef>();
            def.name = name;
            def.tier = tier;
            return def;
        }
    }

    public static partial class DLC1Content
    {
        public static partial class Buffs
        {
            public static BuffDef StrongerBurn = RoR2Content.MakeBuff("bdStrongerBurn", true, true);
        }

        public static partial class Items
        {
            public static ItemDef EquipmentMagazineVoid = RoR2Content.MakeItem("EquipmentMagazineVoid", ItemTier.VoidTier2);
        }
    }

    public static partial class JunkContent
    {
        public static partial class Buffs
        {
            public static BuffDef IgnoreFallDamage = RoR2Content.MakeBuff("bdIgnoreFallDamage", false, false);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class RegisterAchievementAttribute : Attribute
    {
        public readonly string identifier;
        public readonly string unlockableRewardIdentifier;
        public readonly string prerequisiteAchievementIdentifier;
        public readonly uint lunarCoinReward;
        public readonly Type serverTrackerType;

        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, uint lunarCoinReward, Type serverTrackerType = null)
        {
            this.identifier = identifier;
            this.unlockableRewardIdentifier = unlockableRewardIdentifier;
            this.prerequisiteAchievementIdentifier = prerequisiteAchievementIdentifier;
            this.lunarCoinReward = lunarCoinReward;
            this.serverTrackerType = serverTrackerType;
        }
    }
}
