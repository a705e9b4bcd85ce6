/*
 * Builds a survivor's prefabs from clones of vanilla game prefabs. The calls run in order:
 * LoadCharacterModel fetches the model asset, then CreateBodyPrefab clones a vanilla body, writes
 * the BodyInfo stats and swaps in the model through SetupModelBase and SetupHurtBoxes.
 * SetupCharacterModel must come after it, because it reads the ModelLocator that CreateBodyPrefab
 * set up. CreateDisplayPrefab must come after SetupCharacterModel, because it reuses that model's
 * renderer infos. Body and master prefabs are registered in Content here. The state machine
 * helpers keep NetworkStateMachine, CharacterDeathBehavior and SetStateOnHurt consistent with the
 * EntityStateMachine components they add or remove.
 */
using EntityStates;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HelldiversMod.Modules
{
    /// <summary>
    /// Builds body, model, display and master prefabs from clones of vanilla prefabs, and manages
    /// the entity state machines on a body.
    /// </summary>
    internal static class Prefabs
    {
        /// <summary>The model asset from the bundle; it is instantiated into the body later.</summary>
        public static GameObject LoadCharacterModel(AssetBundle assetBundle, string modelName)
        {
            // A missing asset is logged and returned as null. CreateBodyPrefab then keeps the
            // cloned body's own model.
            GameObject model = assetBundle.LoadAsset<GameObject>(modelName);
            if (model == null)
            {
                Log.Error("Trying to load a null model: " + modelName + " is not in the asset bundle");
            }
            return model;
        }

        /// <summary>
        /// Clones the body named in bodyInfo.bodyNameToClone, writes the body info onto it, puts an
        /// instance of the model under its ModelBase in place of the old model, and registers it.
        /// </summary>
        public static GameObject CreateBodyPrefab(GameObject model, BodyInfo bodyInfo)
        {
            // The path is built from the name, so "Commando" loads
            // "Prefabs/CharacterBodies/CommandoBody".
            GameObject bodyToClone = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/" + bodyInfo.bodyNameToClone + "Body");
            if (!bodyToClone)
            {
                Log.Error(bodyInfo.bodyNameToClone + "Body is not a valid body to clone, character creation failed");
                // On failure nothing is cloned or registered, and the caller gets null.
                return null;
            }

            // The clone takes bodyName as its name, which later becomes the survivor's cachedName.
            // The true argument registers it for networking.
            GameObject newBodyPrefab = PrefabAPI.InstantiateClone(bodyToClone, bodyInfo.bodyName, true);

            CharacterBody bodyComponent = newBodyPrefab.GetComponent<CharacterBody>();
            bodyComponent.baseNameToken = bodyInfo.bodyNameToken;
            bodyComponent.subtitleNameToken = bodyInfo.subtitleNameToken;
            bodyComponent.portraitIcon = bodyInfo.characterPortrait;
            bodyComponent.bodyColor = bodyInfo.bodyColor;
            bodyComponent.defaultCrosshairPrefab = bodyInfo.crosshair;
            bodyComponent.preferredPodPrefab = bodyInfo.podPrefab;

            // Only these base stats are overwritten. Others, such as baseDamage and movement, keep
            // the cloned body's values.
            bodyComponent.baseMaxHealth = bodyInfo.maxHealth;
            bodyComponent.baseRegen = bodyInfo.healthRegen;
            bodyComponent.baseArmor = bodyInfo.armor;
            bodyComponent.baseJumpCount = bodyInfo.jumpCount;

            if (bodyInfo.autoCalculateLevelStats)
            {
                // The growth is derived from the base stats just written, plus the clone's base
                // damage. For example, 110 health gives 33 per level, a regen of 1 gives 0.2, and
                // a base damage of 12 gives 2.4.
                bodyComponent.levelMaxHealth = Mathf.Round(bodyComponent.baseMaxHealth * 0.3f);
                bodyComponent.levelRegen = bodyComponent.baseRegen * 0.2f;
                bodyComponent.levelDamage = bodyComponent.baseDamage * 0.2f;
            }
            else
            {
                // Used only when autoCalculateLevelStats is off; the BodyInfo values are copied as
                // they are.
                bodyComponent.levelMaxHealth = bodyInfo.healthGrowth;
                bodyComponent.levelRegen = bodyInfo.regenGrowth;
                bodyComponent.levelDamage = bodyInfo.damageGrowth;
            }

            if (model != null)
            {
                SetupModelBase(newBodyPrefab, model);
            }

            // The prefab is registered even when no model was given.
            Content.AddCharacterBodyPrefab(newBodyPrefab);
            return newBodyPrefab;
        }

        /// <summary>
        /// Replaces the cloned body's model with an instance of the given model under "ModelBase",
        /// and points the ModelLocator at it.
        /// </summary>
        private static void SetupModelBase(GameObject bodyPrefab, GameObject model)
        {
            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            if (modelLocator && modelLocator.modelTransform)
            {
                // DestroyImmediate removes the old model now rather than at the end of the frame,
                // so the rest of this setup no longer sees it.
                UnityEngine.Object.DestroyImmediate(modelLocator.modelTransform.gameObject);
            }

            // Only a direct child named "ModelBase" is found. If there is none, an empty one is
            // created at the body's origin.
            Transform modelBase = bodyPrefab.transform.Find("ModelBase");
            if (modelBase == null)
            {
                modelBase = new GameObject("ModelBase").transform;
                modelBase.SetParent(bodyPrefab.transform, false);
            }

            // Instantiate adds "(Clone)" to the name, so the asset's name is restored. The
            // instance is then placed at ModelBase's origin with no rotation.
            GameObject modelObject = UnityEngine.Object.Instantiate(model);
            modelObject.name = model.name;
            modelObject.transform.SetParent(modelBase, false);
            modelObject.transform.localPosition = Vector3.zero;
            modelObject.transform.localRotation = Quaternion.identity;

            // A clone without a ModelLocator gets one, so the body can always find its new model.
            if (!modelLocator) modelLocator = bodyPrefab.AddComponent<ModelLocator>();
            modelLocator.modelTransform = modelObject.transform;
            modelLocator.modelBaseTransform = modelBase;

            // Runs last, because the hurt boxes are searched for in the newly placed model.
            SetupHurtBoxes(bodyPrefab, modelObject);
        }

        /// <summary>
        /// The model's hurt boxes report to the body's health; the model's group becomes the
        /// body's group.
        /// </summary>
        private static void SetupHurtBoxes(GameObject bodyPrefab, GameObject modelObject)
        {
            HurtBoxGroup hurtBoxGroup = modelObject.GetComponent<HurtBoxGroup>();
            // A model without a HurtBoxGroup leaves its hurt boxes and the body's hurt box fields
            // untouched.
            if (!hurtBoxGroup) return;

            HealthComponent healthComponent = bodyPrefab.GetComponent<HealthComponent>();
            // Passing true includes inactive children, so disabled hurt boxes are linked as well.
            HurtBox[] hurtBoxes = modelObject.GetComponentsInChildren<HurtBox>(true);
            foreach (HurtBox hurtBox in hurtBoxes)
            {
                hurtBox.healthComponent = healthComponent;
                hurtBox.hurtBoxGroup = hurtBoxGroup;
            }
            // A group that already lists hurt boxes keeps its list; only an empty or null list is
            // filled with every box found.
            if (hurtBoxGroup.hurtBoxes == null || hurtBoxGroup.hurtBoxes.Length == 0) hurtBoxGroup.hurtBoxes = hurtBoxes;
            // The first box found becomes the main one only if none is set and at least one box
            // exists.
            if (!hurtBoxGroup.mainHurtBox && hurtBoxes.Length > 0) hurtBoxGroup.mainHurtBox = hurtBoxes[0];

            CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();
            body.hurtBoxGroup = hurtBoxGroup;
            body.mainHurtBox = hurtBoxGroup.mainHurtBox;
        }

        /// <summary>
        /// Gives the body's model a CharacterModel and a ChildLocator, and fills the base renderer
        /// infos from the custom renderer infos.
        /// </summary>
        public static CharacterModel SetupCharacterModel(GameObject bodyPrefab, CustomRendererInfo[] customInfos)
        {
            // This assumes CreateBodyPrefab already ran, so the ModelLocator and modelTransform
            // exist.
            Transform modelTransform = bodyPrefab.GetComponent<ModelLocator>().modelTransform;
            CharacterModel characterModel = modelTransform.GetComponent<CharacterModel>();
            if (!characterModel)
            {
                characterModel = modelTransform.gameObject.AddComponent<CharacterModel>();
            }
            characterModel.body = bodyPrefab.GetComponent<CharacterBody>();

            ChildLocator childLocator = modelTransform.GetComponent<ChildLocator>();
            if (!childLocator)
            {
                childLocator = modelTransform.gameObject.AddComponent<ChildLocator>();
                // A newly added locator gets an empty pair array, so lookups on it have an array
                // to search and every child name simply goes unfound.
                childLocator.transformPairs = new ChildLocator.NameTransformPair[0];
            }

            // When customInfos is null, any renderer infos the model already had are left as they
            // are.
            if (customInfos != null)
            {
                var rendererInfos = new List<CharacterModel.RendererInfo>();
                foreach (CustomRendererInfo info in customInfos)
                {
                    // Each childName is resolved through the ChildLocator, so it must be listed
                    // there and not merely be a transform name. An entry whose child has no
                    // Renderer is logged and skipped.
                    Transform child = childLocator.FindChild(info.childName);
                    Renderer renderer = child ? child.GetComponent<Renderer>() : null;
                    if (!renderer)
                    {
                        Log.Error("No renderer for child " + info.childName + " on " + modelTransform.name);
                        continue;
                    }

                    // With no material given, the renderer's current shared material is used.
                    Material material = info.material ? info.material : renderer.sharedMaterial;
                    rendererInfos.Add(new CharacterModel.RendererInfo
                    {
                        renderer = renderer,
                        defaultMaterial = material,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false
                    });
                }
                // The whole array is replaced, so renderers without an entry in customInfos get no
                // renderer info.
                characterModel.baseRendererInfos = rendererInfos.ToArray();
            }

            return characterModel;
        }

        /// <summary>
        /// The lobby model: a clone of the model asset, with the body's character model renderer
        /// infos. Null when the bundle holds no such model.
        /// </summary>
        public static GameObject CreateDisplayPrefab(AssetBundle assetBundle, string displayModelName, GameObject bodyPrefab)
        {
            GameObject model = assetBundle.LoadAsset<GameObject>(displayModelName);
            if (model == null)
            {
                Log.Error("Trying to load a null display model: " + displayModelName + " is not in the asset bundle");
                return null;
            }

            // The false argument leaves the display prefab unregistered for networking, and
            // "Display" is appended to the model's name.
            GameObject displayPrefab = PrefabAPI.InstantiateClone(model, model.name + "Display", false);

            CharacterModel characterModel = displayPrefab.GetComponent<CharacterModel>();
            if (!characterModel)
            {
                characterModel = displayPrefab.AddComponent<CharacterModel>();
            }
            CharacterModel bodyModel = bodyPrefab.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>();
            // The body model's array is assigned, not rebuilt, so SetupCharacterModel must have
            // filled it first.
            characterModel.baseRendererInfos = bodyModel.baseRendererInfos;

            return displayPrefab;
        }

        /// <summary>
        /// A master for the body: a clone of the Commando AI master with its skill drivers removed,
        /// already registered. Callers add their own drivers.
        /// </summary>
        public static GameObject CreateBlankMasterPrefab(GameObject bodyPrefab, string masterName)
        {
            // Starts from the Commando AI master so the clone already carries the master and AI
            // components. The true argument registers it for networking.
            GameObject masterObject = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/CommandoMonsterMaster"), masterName, true);
            masterObject.GetComponent<CharacterMaster>().bodyPrefab = bodyPrefab;

            // GetComponents returns an array, so destroying drivers inside the loop does not
            // disturb the iteration.
            foreach (AISkillDriver driver in masterObject.GetComponents<AISkillDriver>())
            {
                UnityEngine.Object.DestroyImmediate(driver);
            }
            // BaseAI is added only when the clone lacks one.
            if (!masterObject.GetComponent<BaseAI>())
            {
                masterObject.AddComponent<BaseAI>();
            }

            Content.AddMasterPrefab(masterObject);
            return masterObject;
        }

        /// <summary>
        /// Removes every state machine from the prefab, and from the lists that name them.
        /// </summary>
        public static void ClearEntityStateMachines(GameObject bodyPrefab)
        {
            // After this, the arrays below would still name destroyed machines, so each is reset
            // to empty.
            foreach (EntityStateMachine machine in bodyPrefab.GetComponents<EntityStateMachine>())
            {
                UnityEngine.Object.DestroyImmediate(machine);
            }

            // The empty arrays give the Add methods below a clean list to append to.
            NetworkStateMachine networkMachine = bodyPrefab.GetComponent<NetworkStateMachine>();
            if (networkMachine) networkMachine.stateMachines = new EntityStateMachine[0];

            CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
            if (deathBehavior) deathBehavior.idleStateMachine = new EntityStateMachine[0];

            SetStateOnHurt setStateOnHurt = bodyPrefab.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt) setStateOnHurt.idleStateMachine = new EntityStateMachine[0];
        }

        /// <summary>
        /// The body's main machine: the one death and hurt states run on.
        /// </summary>
        public static EntityStateMachine AddMainEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType)
        {
            // If a machine with this name already exists, it is reused rather than duplicated.
            EntityStateMachine entityStateMachine = AddMachine(bodyPrefab, machineName, mainStateType, initialStateType);

            CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
            if (deathBehavior) deathBehavior.deathStateMachine = entityStateMachine;

            SetStateOnHurt setStateOnHurt = bodyPrefab.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt) setStateOnHurt.targetStateMachine = entityStateMachine;

            return entityStateMachine;
        }

        /// <summary>
        /// A side machine, idle by default; it is set idle when the body dies or is stunned.
        /// </summary>
        public static EntityStateMachine AddEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType = null, Type initialStateType = null)
        {
            // Either type left null defaults to Idle.
            EntityStateMachine entityStateMachine = AddMachine(bodyPrefab, machineName, mainStateType ?? typeof(Idle), initialStateType ?? typeof(Idle));

            CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
            // Appended, not replaced, so every side machine added this way is set idle on death
            // and on stun.
            if (deathBehavior) deathBehavior.idleStateMachine = Append(deathBehavior.idleStateMachine, entityStateMachine);

            SetStateOnHurt setStateOnHurt = bodyPrefab.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt) setStateOnHurt.idleStateMachine = Append(setStateOnHurt.idleStateMachine, entityStateMachine);

            return entityStateMachine;
        }

        private static EntityStateMachine AddMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType)
        {
            // Looking up by custom name makes repeated calls with the same name update one
            // component instead of adding a second.
            EntityStateMachine entityStateMachine = EntityStateMachine.FindByCustomName(bodyPrefab, machineName);
            if (entityStateMachine == null)
            {
                entityStateMachine = bodyPrefab.AddComponent<EntityStateMachine>();
            }
            entityStateMachine.customName = machineName;
            entityStateMachine.mainStateType = new SerializableEntityStateType(mainStateType);
            entityStateMachine.initialStateType = new SerializableEntityStateType(initialStateType);

            NetworkStateMachine networkMachine = bodyPrefab.GetComponent<NetworkStateMachine>();
            // Append skips a machine already listed, so a reused machine is not listed twice.
            if (networkMachine) networkMachine.stateMachines = Append(networkMachine.stateMachines, entityStateMachine);

            return entityStateMachine;
        }

        /// <summary>
        /// Returns a new array and leaves the old one as it is. Null counts as empty, order is
        /// kept, and a new machine goes at the end. For example, [A, B] plus B stays [A, B], while
        /// [A, B] plus C gives [A, B, C].
        /// </summary>
        private static EntityStateMachine[] Append(EntityStateMachine[] machines, EntityStateMachine machine)
        {
            var list = new List<EntityStateMachine>(machines ?? new EntityStateMachine[0]);
            if (!list.Contains(machine)) list.Add(machine);
            return list.ToArray();
        }
    }
}
