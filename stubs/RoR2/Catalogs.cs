// Stand-in for the game's RoR2 API (catalog start-up: the catalogs filled from the collected content packs, and the achievement list): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System;
using System.Collections.Generic;
using System.Reflection;
using RoR2.ContentManagement;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public static partial class RoR2Application
    {
        public static bool catalogsInitialized;

        /// <summary>
        /// Host: fills every catalog from ContentManager.allLoadedContentPacks (plus the game's own
        /// buffs and items). Call after ContentManager.LoadContentPacks; RaiseOnLoad calls it first
        /// if the host has not.
        /// </summary>
        public static void InitCatalogs()
        {
            IReadOnlyList<ContentPack> packs = ContentManager.allLoadedContentPacks;

            BodyCatalog.SetBodyPrefabs(Gather(packs, p => p.bodyPrefabs));
            MasterCatalog.SetMasterPrefabs(Gather(packs, p => p.masterPrefabs));
            ProjectileCatalog.SetProjectilePrefabs(Gather(packs, p => p.projectilePrefabs));
            SurvivorCatalog.SetSurvivorDefs(Gather(packs, p => p.survivorDefs));
            SkillCatalog.SetSkillDefs(Gather(packs, p => p.skillDefs), Gather(packs, p => p.skillFamilies));
            EntityStateCatalog.SetStateTypes(Gather(packs, p => p.entityStateTypes));
            UnlockableCatalog.SetUnlockableDefs(Gather(packs, p => p.unlockableDefs));
            ArtifactCatalog.SetArtifactDefs(Gather(packs, p => p.artifactDefs));
            NetworkSoundEventCatalog.SetNetworkSoundEventDefs(Gather(packs, p => p.networkSoundEventDefs));
            EffectCatalog.SetEffectDefs(Gather(packs, p => p.effectDefs));

            var buffs = new List<BuffDef>(StaticFieldsOf<BuffDef>(typeof(RoR2Content.Buffs), typeof(DLC1Content.Buffs), typeof(JunkContent.Buffs)));
            buffs.AddRange(Gather(packs, p => p.buffDefs));
            BuffCatalog.SetBuffDefs(buffs.ToArray());
            // Items here come only from the public static fields of RoR2Content.Items and
            // DLC1Content.Items, so an ItemDef placed in a content pack's itemDefs gets no catalog
            // entry. This differs from the game, whose ItemCatalog takes the item defs of every
            // loaded content pack, including a plug-in's pack.
            ItemCatalog.SetItemDefs(StaticFieldsOf<ItemDef>(typeof(RoR2Content.Items), typeof(DLC1Content.Items)));
            PickupCatalog.SetItemPickups(ItemCatalog.itemDefs);

            AchievementManager.CollectAchievementDefs();
            AchievementManager.LinkUnlockables();
            catalogsInitialized = true;
        }

        // Every pack's entries of one kind, in pack order; null entries and repeats are left out.
        private static T[] Gather<T>(IReadOnlyList<ContentPack> packs, Func<ContentPack, NamedAssetCollection<T>> pick)
        {
            var list = new List<T>();
            foreach (ContentPack pack in packs)
            {
                foreach (T item in pick(pack))
                {
                    if (item != null && !(item is UnityEngine.Object o && !o) && !list.Contains(item))
                    {
                        list.Add(item);
                    }
                }
            }
            return list.ToArray();
        }

        // The game's own defs: the static fields of the given content classes.
        private static T[] StaticFieldsOf<T>(params Type[] holders) where T : UnityEngine.Object
        {
            var list = new List<T>();
            foreach (Type holder in holders)
            {
                foreach (FieldInfo field in holder.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.GetValue(null) is T def && def && !list.Contains(def))
                    {
                        list.Add(def);
                    }
                }
            }
            return list.ToArray();
        }
    }

    public static partial class BodyCatalog
    {
        public static GameObject GetBodyPrefab(BodyIndex bodyIndex)
        {
            int i = (int)bodyIndex;
            return i >= 0 && i < bodyPrefabs.Length ? bodyPrefabs[i] : null;
        }

        public static string GetBodyName(BodyIndex bodyIndex)
        {
            GameObject prefab = GetBodyPrefab(bodyIndex);
            return prefab ? prefab.name : null;
        }
    }

    public static partial class MasterCatalog
    {
        // Each master prefab's index is its position.
        public static void SetMasterPrefabs(GameObject[] newMasterPrefabs)
        {
            masterPrefabs = newMasterPrefabs ?? new GameObject[0];
            for (int i = 0; i < masterPrefabs.Length; i++)
            {
                CharacterMaster master = masterPrefabs[i].GetComponent<CharacterMaster>();
                if (master)
                {
                    master.masterIndex = (MasterIndex)i;
                }
            }
        }

        public static MasterIndex FindMasterIndex(string masterName)
        {
            for (int i = 0; i < masterPrefabs.Length; i++)
            {
                if (masterPrefabs[i].name == masterName)
                {
                    return (MasterIndex)i;
                }
            }
            return MasterIndex.None;
        }
    }

    public static partial class ProjectileCatalog
    {
        // Each projectile prefab's index is its position; its ProjectileController keeps it.
        public static void SetProjectilePrefabs(GameObject[] newProjectilePrefabs)
        {
            projectilePrefabs = newProjectilePrefabs ?? new GameObject[0];
            for (int i = 0; i < projectilePrefabs.Length; i++)
            {
                ProjectileController controller = projectilePrefabs[i].GetComponent<ProjectileController>();
                if (controller)
                {
                    controller.catalogIndex = i;
                }
            }
        }

        public static GameObject GetProjectilePrefab(int projectileIndex)
        {
            return projectileIndex >= 0 && projectileIndex < projectilePrefabs.Length ? projectilePrefabs[projectileIndex] : null;
        }
    }

    public static partial class SurvivorCatalog
    {
        public static SurvivorDef[] survivorDefs = new SurvivorDef[0];

        public static void SetSurvivorDefs(SurvivorDef[] newSurvivorDefs)
        {
            survivorDefs = newSurvivorDefs ?? new SurvivorDef[0];
        }

        /// <summary>By cachedName, or else by the asset name.</summary>
        public static SurvivorDef FindSurvivorDef(string survivorName)
        {
            foreach (SurvivorDef def in survivorDefs)
            {
                if (def.cachedName == survivorName || def.name == survivorName)
                {
                    return def;
                }
            }
            return null;
        }

        public static SurvivorDef FindSurvivorDefFromBody(GameObject bodyPrefab)
        {
            foreach (SurvivorDef def in survivorDefs)
            {
                if (bodyPrefab && def.bodyPrefab == bodyPrefab)
                {
                    return def;
                }
            }
            return null;
        }
    }

    public static partial class SkillCatalog
    {
        public static SkillDef[] skillDefs = new SkillDef[0];
        public static SkillFamily[] skillFamilies = new SkillFamily[0];

        // Each def's and family's index is its position; the skill defs that only a family names join the list.
        public static void SetSkillDefs(SkillDef[] newSkillDefs, SkillFamily[] newSkillFamilies)
        {
            var defs = new List<SkillDef>(newSkillDefs ?? new SkillDef[0]);
            skillFamilies = newSkillFamilies ?? new SkillFamily[0];
            for (int i = 0; i < skillFamilies.Length; i++)
            {
                skillFamilies[i].catalogIndex = i;
                foreach (SkillFamily.Variant variant in skillFamilies[i].variants)
                {
                    if (variant.skillDef && !defs.Contains(variant.skillDef))
                    {
                        defs.Add(variant.skillDef);
                    }
                }
            }
            skillDefs = defs.ToArray();
            for (int i = 0; i < skillDefs.Length; i++)
            {
                skillDefs[i].skillIndex = i;
            }
        }

        public static SkillDef GetSkillDef(int skillDefIndex)
        {
            return skillDefIndex >= 0 && skillDefIndex < skillDefs.Length ? skillDefs[skillDefIndex] : null;
        }

        public static SkillFamily GetSkillFamily(int skillFamilyIndex)
        {
            return skillFamilyIndex >= 0 && skillFamilyIndex < skillFamilies.Length ? skillFamilies[skillFamilyIndex] : null;
        }

        public static int FindSkillIndexByName(string skillName)
        {
            for (int i = 0; i < skillDefs.Length; i++)
            {
                if (skillDefs[i].skillName == skillName)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public static partial class EntityStateCatalog
    {
        public static Type[] stateTypes = new Type[0];

        public static void SetStateTypes(Type[] newStateTypes)
        {
            stateTypes = newStateTypes ?? new Type[0];
        }

        /// <summary>The state type's index, or -1 when it was not registered.</summary>
        public static int GetStateIndex(Type stateType)
        {
            return Array.IndexOf(stateTypes, stateType);
        }

        public static Type GetStateType(int stateIndex)
        {
            return stateIndex >= 0 && stateIndex < stateTypes.Length ? stateTypes[stateIndex] : null;
        }
    }

    public static partial class UnlockableCatalog
    {
        public static UnlockableDef[] unlockableDefs = new UnlockableDef[0];

        public static void SetUnlockableDefs(UnlockableDef[] newUnlockableDefs)
        {
            unlockableDefs = newUnlockableDefs ?? new UnlockableDef[0];
        }

        /// <summary>By cachedName, or else by the asset name.</summary>
        public static UnlockableDef GetUnlockableDef(string unlockableName)
        {
            foreach (UnlockableDef def in unlockableDefs)
            {
                if (def.cachedName == unlockableName || def.name == unlockableName)
                {
                    return def;
                }
            }
            return null;
        }
    }

    public static partial class ArtifactCatalog
    {
        public static ArtifactDef[] artifactDefs = new ArtifactDef[0];

        public static void SetArtifactDefs(ArtifactDef[] newArtifactDefs)
        {
            artifactDefs = newArtifactDefs ?? new ArtifactDef[0];
        }

        /// <summary>By cachedName, or else by the asset name.</summary>
        public static ArtifactDef FindArtifactDef(string artifactName)
        {
            foreach (ArtifactDef def in artifactDefs)
            {
                if (def.cachedName == artifactName || def.name == artifactName)
                {
                    return def;
                }
            }
            return null;
        }
    }

    public static partial class NetworkSoundEventCatalog
    {
        public static NetworkSoundEventDef[] networkSoundEventDefs = new NetworkSoundEventDef[0];

        // Each def's index is its position.
        public static void SetNetworkSoundEventDefs(NetworkSoundEventDef[] newDefs)
        {
            networkSoundEventDefs = newDefs ?? new NetworkSoundEventDef[0];
            for (int i = 0; i < networkSoundEventDefs.Length; i++)
            {
                networkSoundEventDefs[i].index = (NetworkSoundEventIndex)i;
            }
        }

        public static NetworkSoundEventDef GetNetworkSoundEventDef(NetworkSoundEventIndex index)
        {
            int i = (int)index;
            return i >= 0 && i < networkSoundEventDefs.Length ? networkSoundEventDefs[i] : null;
        }

        public static NetworkSoundEventIndex FindNetworkSoundEventIndex(string eventName)
        {
            for (int i = 0; i < networkSoundEventDefs.Length; i++)
            {
                if (networkSoundEventDefs[i].eventName == eventName)
                {
                    return (NetworkSoundEventIndex)i;
                }
            }
            return NetworkSoundEventIndex.Invalid;
        }
    }

    public static partial class EffectCatalog
    {
        public static EffectDef[] effectDefs = new EffectDef[0];

        // Each def's index is its position; the prefab's EffectComponent keeps it.
        public static void SetEffectDefs(EffectDef[] newEffectDefs)
        {
            effectDefs = newEffectDefs ?? new EffectDef[0];
            for (int i = 0; i < effectDefs.Length; i++)
            {
                effectDefs[i].index = (EffectIndex)i;
                EffectComponent component = effectDefs[i].prefab ? effectDefs[i].prefab.GetComponent<EffectComponent>() : null;
                if (component)
                {
                    component.effectIndex = (EffectIndex)i;
                }
            }
        }

        public static EffectDef GetEffectDef(EffectIndex effectIndex)
        {
            int i = (int)effectIndex;
            return i >= 0 && i < effectDefs.Length ? effectDefs[i] : null;
        }

        public static EffectIndex FindEffectIndexFromPrefab(GameObject effectPrefab)
        {
            for (int i = 0; i < effectDefs.Length; i++)
            {
                if (effectPrefab && effectDefs[i].prefab == effectPrefab)
                {
                    return (EffectIndex)i;
                }
            }
            return EffectIndex.Invalid;
        }
    }

    /// <summary>One achievement as its [RegisterAchievement] attribute declares it.</summary>
    public partial class AchievementDef
    {
        public string identifier;
        public string unlockableRewardIdentifier;
        public string prerequisiteAchievementIdentifier;
        public uint lunarCoinReward;
        public Type type;
        public Type serverTrackerType;
        public string nameToken;
        public string descriptionToken;
        public int index;
    }

    public static partial class AchievementManager
    {
        public static AchievementDef[] achievementDefs = new AchievementDef[0];

        /// <summary>
        /// Reads [RegisterAchievement] from the classes of every loaded assembly. The name and
        /// description tokens are "ACHIEVEMENT_&lt;ID&gt;_NAME" / "_DESCRIPTION".
        /// </summary>
        public static void CollectAchievementDefs()
        {
            var defs = new List<AchievementDef>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type type in types)
                {
                    if (!type.IsClass || type.IsAbstract)
                    {
                        continue;
                    }
                    var attribute = (RegisterAchievementAttribute)Attribute.GetCustomAttribute(type, typeof(RegisterAchievementAttribute), false);
                    if (attribute == null || string.IsNullOrEmpty(attribute.identifier))
                    {
                        continue;
                    }
                    string upper = attribute.identifier.ToUpperInvariant();
                    defs.Add(new AchievementDef
                    {
                        identifier = attribute.identifier,
                        unlockableRewardIdentifier = attribute.unlockableRewardIdentifier,
                        prerequisiteAchievementIdentifier = attribute.prerequisiteAchievementIdentifier,
                        lunarCoinReward = attribute.lunarCoinReward,
                        type = type,
                        serverTrackerType = attribute.serverTrackerType,
                        nameToken = "ACHIEVEMENT_" + upper + "_NAME",
                        descriptionToken = "ACHIEVEMENT_" + upper + "_DESCRIPTION",
                    });
                }
            }
            defs.Sort((a, b) => string.CompareOrdinal(a.identifier, b.identifier));
            for (int i = 0; i < defs.Count; i++)
            {
                defs[i].index = i;
            }
            achievementDefs = defs.ToArray();
            foreach (LocalUser localUser in LocalUserManager.localUsersList)
            {
                InstallFor(localUser);
            }
        }

        public static AchievementDef GetAchievementDef(string identifier)
        {
            foreach (AchievementDef def in achievementDefs)
            {
                if (def.identifier == identifier)
                {
                    return def;
                }
            }
            return null;
        }
    }

    public static partial class ViewablesCatalog
    {
        public partial class Node
        {
            public string fullName;
        }
    }
}
