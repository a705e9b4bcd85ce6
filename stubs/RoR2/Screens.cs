// Stand-in for the game's RoR2 API behind its screens (skins applied to a model, a loadout's default variants, the run's item drop lists and the pickup catalog, how to unlock an achievement's reward, interacting, a screen's event system, UI layers): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System.Collections.Generic;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public partial class ModelSkinController
    {
        public int currentSkinIndex = -1;

        // Host/game: dresses this model in one of its skins.
        public void ApplySkin(int skinIndex)
        {
            if (skinIndex < 0 || skinIndex >= skins.Length || !skins[skinIndex])
            {
                return;
            }
            currentSkinIndex = skinIndex;
            skins[skinIndex].Apply(gameObject);
        }
    }

    public partial class SkinDef
    {
        // Applies the skin to a model built like rootObject: each object the skin names is found in
        // the model by its path below rootObject.
        public void Apply(GameObject modelObject)
        {
            if (!skinDefParams || !modelObject)
            {
                return;
            }
            foreach (SkinDefParams.GameObjectActivation activation in skinDefParams.gameObjectActivations)
            {
                Transform t = Counterpart(activation.gameObject, modelObject);
                if (t)
                {
                    t.gameObject.SetActive(activation.shouldActivate);
                }
            }
            foreach (SkinDefParams.MeshReplacement replacement in skinDefParams.meshReplacements)
            {
                Transform t = Counterpart(replacement.renderer ? replacement.renderer.gameObject : null, modelObject);
                SkinnedMeshRenderer skinned = t ? t.GetComponent<SkinnedMeshRenderer>() : null;
                MeshFilter filter = t ? t.GetComponent<MeshFilter>() : null;
                if (skinned)
                {
                    skinned.sharedMesh = replacement.mesh;
                }
                else if (filter)
                {
                    filter.sharedMesh = replacement.mesh;
                }
            }
            foreach (CharacterModel.RendererInfo info in skinDefParams.rendererInfos)
            {
                Transform t = Counterpart(info.renderer ? info.renderer.gameObject : null, modelObject);
                Renderer renderer = t ? t.GetComponent<Renderer>() : null;
                if (renderer)
                {
                    renderer.sharedMaterial = info.defaultMaterial;
                }
            }
        }

        private Transform Counterpart(GameObject source, GameObject modelObject)
        {
            if (!source || !rootObject)
            {
                return null;
            }
            var names = new List<string>();
            for (Transform t = source.transform; t != rootObject.transform; t = t.parent)
            {
                if (t == null)
                {
                    return null;
                }
                names.Insert(0, t.name);
            }
            return names.Count == 0 ? modelObject.transform : modelObject.transform.Find(string.Join("/", names));
        }
    }

    public partial class Loadout
    {
        public partial class BodyLoadoutManager
        {
            // A slot the loadout names no variant for holds its family's default.
            private static uint DefaultSkillVariant(BodyIndex bodyIndex, int skillSlot)
            {
                GameObject prefab = BodyCatalog.GetBodyPrefab(bodyIndex);
                GenericSkill[] skills = prefab ? prefab.GetComponents<GenericSkill>() : new GenericSkill[0];
                SkillFamily family = skillSlot >= 0 && skillSlot < skills.Length ? skills[skillSlot].skillFamily : null;
                return family ? family.defaultVariantIndex : 0u;
            }
        }
    }

    public static partial class PickupCatalog
    {
        // Catalog start-up: one pickup per item, its index the item's.
        internal static void SetItemPickups(ItemDef[] items)
        {
            pickupDefs.Clear();
            foreach (ItemDef item in items)
            {
                pickupDefs.Add(new PickupDef { pickupIndex = new PickupIndex(pickupDefs.Count), itemIndex = item.itemIndex });
            }
        }
    }

    public partial class Run
    {
        // The run's drop lists: every item's pickup by its tier.
        protected virtual void Awake()
        {
            foreach (PickupDef def in PickupCatalog.pickupDefs)
            {
                ItemDef item = ItemCatalog.GetItemDef(def.itemIndex);
                if (!item)
                {
                    continue;
                }
                switch (item.tier)
                {
                    case ItemTier.Tier1: availableTier1DropList.Add(def.pickupIndex); break;
                    case ItemTier.Tier2: availableTier2DropList.Add(def.pickupIndex); break;
                    case ItemTier.Tier3: availableTier3DropList.Add(def.pickupIndex); break;
                }
            }
        }
    }

    public static partial class AchievementManager
    {
        // An unlockable an achievement rewards tells how to unlock it: the achievement's name and description.
        internal static void LinkUnlockables()
        {
            foreach (AchievementDef achievement in achievementDefs)
            {
                UnlockableDef unlockable = UnlockableCatalog.GetUnlockableDef(achievement.unlockableRewardIdentifier);
                if (unlockable)
                {
                    AchievementDef def = achievement;
                    unlockable.getHowToUnlockString = () => Language.GetString(def.nameToken) + "\n" + Language.GetString(def.descriptionToken);
                }
            }
        }
    }

    public partial class Interactor
    {
        // Host: the player uses the object (its IInteractable) while it is available to them.
        public void AttemptInteraction(GameObject interactableObject)
        {
            IInteractable interactable = interactableObject ? interactableObject.GetComponent<IInteractable>() : null;
            if (interactable != null && interactable.GetInteractability(this) == Interactability.Available)
            {
                interactable.OnInteractionBegin(this);
            }
        }
    }
}

namespace RoR2.UI
{
    // A screen's event system, for the MPEventSystemLocators below it.
    public partial class MPEventSystemProvider : MonoBehaviour
    {
        public MPEventSystem eventSystem;
    }

    // The enabled keys; the one of the highest layer priority (the latest among equals) represents the top layer.
    public partial class UILayerKey
    {
        private static readonly List<UILayerKey> enabledKeys = new List<UILayerKey>();

        private void OnEnable()
        {
            enabledKeys.Add(this);
            RefreshTopLayer();
        }

        private void OnDisable()
        {
            enabledKeys.Remove(this);
            representsTopLayer = false;
            RefreshTopLayer();
        }

        private static void RefreshTopLayer()
        {
            UILayerKey top = null;
            foreach (UILayerKey key in enabledKeys)
            {
                if (top == null || (key.layer ? key.layer.priority : 0) >= (top.layer ? top.layer.priority : 0))
                {
                    top = key;
                }
            }
            foreach (UILayerKey key in enabledKeys.ToArray())
            {
                bool was = key.representsTopLayer;
                key.representsTopLayer = key == top;
                if (key.representsTopLayer != was)
                {
                    (key.representsTopLayer ? key.onBeginRepresentTopLayer : key.onEndRepresentTopLayer)?.Invoke();
                }
            }
        }
    }
}
