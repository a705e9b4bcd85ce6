/*
 * Keeps static lists of everything the plug-in registers during start-up and hands them to the
 * game as one content pack. The Create helpers build a ScriptableObject def (or an EffectDef),
 * fill its fields, append it to its list and return it. CreateSurvivor returns nothing, so its def
 * reaches the game only through its list. ContentPacks.Initialize must run first so the provider
 * is added when the game collects providers. The game then calls LoadStaticContentAsync, which
 * copies every list into the pack, then GenerateContentPackAsync, which copies the pack to the
 * game, then FinalizeAsync.
 */
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HelldiversMod.Modules
{
    /// <summary>
    /// Everything the plug-in adds to the game, kept in lists until the game collects the content
    /// pack (see ContentPacks).
    /// </summary>
    internal static class Content
    {
        /// <summary>
        /// Filled by Prefabs.CreateBodyPrefab through AddCharacterBodyPrefab. None of these lists
        /// checks for repeats, so a prefab or def added twice is in the pack twice.
        /// </summary>
        internal static List<GameObject> bodyPrefabs = new List<GameObject>();
        /// <summary>
        /// Filled by Prefabs.CreateBlankMasterPrefab through AddMasterPrefab.
        /// </summary>
        internal static List<GameObject> masterPrefabs = new List<GameObject>();
        internal static List<GameObject> projectilePrefabs = new List<GameObject>();
        internal static List<GameObject> networkedObjectPrefabs = new List<GameObject>();

        internal static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        internal static List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();
        internal static List<ArtifactDef> artifactDefs = new List<ArtifactDef>();

        internal static List<SkillFamily> skillFamilies = new List<SkillFamily>();
        internal static List<SkillDef> skillDefs = new List<SkillDef>();
        /// <summary>
        /// Entity state classes are kept as Type objects, not instances, because the pack registers
        /// state types.
        /// </summary>
        internal static List<Type> entityStates = new List<Type>();

        internal static List<BuffDef> buffDefs = new List<BuffDef>();
        internal static List<EffectDef> effectDefs = new List<EffectDef>();

        internal static List<NetworkSoundEventDef> networkSoundEventDefs = new List<NetworkSoundEventDef>();

        /// <summary>
        /// The survivor's tokens all share the prefix: NAME, DESCRIPTION, OUTRO_FLAVOR and
        /// OUTRO_FAILURE.
        /// </summary>
        internal static void CreateSurvivor(GameObject bodyPrefab, GameObject displayPrefab, Color charColor, string tokenPrefix, UnlockableDef unlockableDef, float sortPosition)
        {
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.bodyPrefab = bodyPrefab;
            survivorDef.displayPrefab = displayPrefab;
            survivorDef.primaryColor = charColor;

            // Replace removes every "Body" in the name, so "ExampleBody" gives "Example".
            survivorDef.cachedName = bodyPrefab.name.Replace("Body", "");
            // With a prefix "X_" the four tokens are "X_NAME", "X_DESCRIPTION", "X_OUTRO_FLAVOR"
            // and "X_OUTRO_FAILURE".
            survivorDef.displayNameToken = tokenPrefix + "NAME";
            survivorDef.descriptionToken = tokenPrefix + "DESCRIPTION";
            survivorDef.outroFlavorToken = tokenPrefix + "OUTRO_FLAVOR";
            survivorDef.mainEndingEscapeFailureFlavorToken = tokenPrefix + "OUTRO_FAILURE";

            survivorDef.desiredSortPosition = sortPosition;
            // A null unlockableDef is stored as it is.
            survivorDef.unlockableDef = unlockableDef;

            survivorDefs.Add(survivorDef);
        }

        internal static void AddCharacterBodyPrefab(GameObject bodyPrefab)
        {
            bodyPrefabs.Add(bodyPrefab);
        }

        internal static void AddMasterPrefab(GameObject prefab)
        {
            masterPrefabs.Add(prefab);
        }

        internal static void AddProjectilePrefab(GameObject prefab)
        {
            projectilePrefabs.Add(prefab);
        }

        internal static void AddNetworkedObjectPrefab(GameObject prefab)
        {
            networkedObjectPrefabs.Add(prefab);
        }

        internal static void AddArtifactDef(ArtifactDef artifactDef)
        {
            artifactDefs.Add(artifactDef);
        }

        /// <summary>
        /// [sic] "Unlockble": the name the callers use. The def's cachedName is the identifier,
        /// which is what achievements name as their unlockable.
        /// </summary>
        internal static UnlockableDef CreateAndAddUnlockbleDef(string identifier, string nameToken, Sprite achievementIcon)
        {
            // Unlike the other defs, this one is returned as well as listed, so the caller can
            // hand it to a survivor.
            UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
            unlockableDef.cachedName = identifier;
            unlockableDef.nameToken = nameToken;
            unlockableDef.achievementIcon = achievementIcon;

            unlockableDefs.Add(unlockableDef);
            return unlockableDef;
        }

        internal static void AddSkillDef(SkillDef skillDef)
        {
            skillDefs.Add(skillDef);
        }

        internal static void AddSkillFamily(SkillFamily skillFamily)
        {
            skillFamilies.Add(skillFamily);
        }

        internal static void AddEntityState(Type entityState)
        {
            entityStates.Add(entityState);
        }

        /// <summary>
        /// The def's object name is set to buffName, with no prefix added.
        /// </summary>
        internal static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            buffDef.iconSprite = buffIcon;

            buffDefs.Add(buffDef);
            return buffDef;
        }

        internal static EffectDef CreateAndAddEffectDef(GameObject effectPrefab)
        {
            // EffectDef is a plain class built around the prefab rather than a ScriptableObject,
            // so it is created with new.
            EffectDef effectDef = new EffectDef(effectPrefab);
            effectDefs.Add(effectDef);
            return effectDef;
        }

        internal static NetworkSoundEventDef CreateAndAddNetworkSoundEventDef(string eventName)
        {
            // Both the object name and eventName take the same string.
            NetworkSoundEventDef networkSoundEventDef = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
            networkSoundEventDef.name = eventName;
            networkSoundEventDef.eventName = eventName;

            networkSoundEventDefs.Add(networkSoundEventDef);
            return networkSoundEventDef;
        }
    }

    /// <summary>
    /// Hands the game one content pack with everything in Content, when the game collects its
    /// content pack providers.
    /// </summary>
    internal class ContentPacks : IContentPackProvider
    {
        /// <summary>
        /// A single pack, filled in LoadStaticContentAsync and later copied out in
        /// GenerateContentPackAsync.
        /// </summary>
        internal ContentPack contentPack = new ContentPack();

        /// <summary>
        /// The plug-in's MODUID is also written into the pack as its identifier.
        /// </summary>
        public string identifier => HelldiversPlugin.MODUID;

        public void Initialize()
        {
            // Without this subscription the handler never runs and none of the listed content
            // reaches the game.
            ContentManager.collectContentPackProviders += ContentManager_collectContentPackProviders;
        }

        private void ContentManager_collectContentPackProviders(ContentManager.AddContentPackProviderDelegate addContentPackProvider)
        {
            addContentPackProvider(this);
        }

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            // Filled here and not earlier, so everything added during start-up is in the pack.
            contentPack.identifier = identifier;
            // ToArray takes a snapshot, so anything added to a list after this call is not in the
            // pack.
            contentPack.bodyPrefabs.Add(Content.bodyPrefabs.ToArray());
            contentPack.masterPrefabs.Add(Content.masterPrefabs.ToArray());
            contentPack.projectilePrefabs.Add(Content.projectilePrefabs.ToArray());
            contentPack.networkedObjectPrefabs.Add(Content.networkedObjectPrefabs.ToArray());

            contentPack.survivorDefs.Add(Content.survivorDefs.ToArray());
            contentPack.unlockableDefs.Add(Content.unlockableDefs.ToArray());
            contentPack.artifactDefs.Add(Content.artifactDefs.ToArray());

            contentPack.skillDefs.Add(Content.skillDefs.ToArray());
            contentPack.skillFamilies.Add(Content.skillFamilies.ToArray());
            contentPack.entityStateTypes.Add(Content.entityStates.ToArray());

            contentPack.buffDefs.Add(Content.buffDefs.ToArray());
            contentPack.effectDefs.Add(Content.effectDefs.ToArray());

            contentPack.networkSoundEventDefs.Add(Content.networkSoundEventDefs.ToArray());

            // All the work is done synchronously, so progress jumps straight to complete and the
            // coroutine ends without yielding a frame.
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            // The game receives a copy in args.output, so the pack kept in contentPack is not
            // handed over itself.
            ContentPack.Copy(contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            // Nothing is left to do at this stage, so it only reports completion.
            args.ReportProgress(1f);
            yield break;
        }
    }
}
