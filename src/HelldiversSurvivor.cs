/*
 * Builds a playable survivor on top of the SurvivorBase pipeline. The base class loads the asset
 * bundle and creates the body, model and display prefabs. InitializeCharacter then runs a fixed
 * sequence: entity state machines, the four skill slots, skin swap materials, skins, the AI
 * master, and extra body setup such as the stratagem slots, animators, cape physics, ragdoll and
 * weapon model entries. The order matters because later steps read static caches filled by earlier
 * ones. Skins use skinSwapMats and skinCapeMats, and material conversion walks the skin part
 * materials loaded while building skins. Static SkillDef references let ApplyDiveMode retune the
 * dive skill in place whenever TrueDemocracy.onChanged fires, and a RecalculateStatsAPI hook adds
 * buff armor and Backup Magazine stock for gun primaries.
 */
using UnityEngine;
using RoR2;
using System.Collections.Generic;
using R2API;
using HG;
using BepInEx.Bootstrap;
using System.Linq;
using System;
using UnityEngine.Rendering;
using HelldiversMod.Survivors.Helldiver.SkillStates;
using EntityStates;
using HelldiversMod.Modules.Characters;
using HelldiversMod.Survivors.Helldiver.Components;
using HelldiversMod.Modules;
using RoR2.Skills;

namespace HelldiversMod.Survivors.Helldiver
{
    /// <summary>
    /// Generic self-typed base, so the base class can reach this survivor through its type
    /// parameter.
    /// </summary>
    public class HelldiversSurvivor : SurvivorBase<HelldiversSurvivor>
    {
        /// <summary>
        /// Uniform scale for both the gameplay ModelBase and the lobby display prefab, so the two
        /// models match in size.
        /// </summary>
        public const float ModelScale = 1.2f;
        /// <summary>
        /// Shared start of every language token this survivor builds, for example HELLDIVER_PREFIX
        /// + "NAME" gives "CALDAREX_HELLDIVER_NAME".
        /// </summary>
        public const string HELLDIVER_PREFIX = "CALDAREX_HELLDIVER_";

        /// <summary>
        /// Set only in LoadSkinSwapMaterials, and only when the bundle holds "YogurtHelmMat";
        /// otherwise it stays null.
        /// </summary>
        internal static Material seafMedicHelmMat;
        // Mutable skills: stored so the True Democracy artifact can swap
        // the names/descriptions while the artifact is active.
        private static SkillDef diveSkillDef;
        internal static SkillDef liberatorSkillDef;
        internal static SkillDef stimSkillDef;
        internal static SkillDef punisherSkillDef;

        // Hidden, reward-only skins, not part of the skin selector.
        internal static SkinDef seafSkin;
        /// <summary>
        /// Built by the same Skin helper as the listed skins, but kept out of skinController.skins,
        /// so they can only be applied by code that reads these fields.
        /// </summary>
        internal static SkinDef seafMedicSkin;

        /// <summary>
        /// Skin token to cape Material. Entries are plain copies of the default cape created in
        /// InitializeSkins, then retextured later by SetupSkinCapes; skins hold the same Material
        /// objects, so the later edits show up in them.
        /// </summary>
        private static readonly Dictionary<string, Material> skinCapeMats = new Dictionary<string, Material>();
        /// <summary>
        /// Keyed as "&lt;skin token&gt;:&lt;renderer name&gt;", for example
        /// "CALDAREX_HELLDIVER_SKIN_CHEESE_NAME:01Armor". Skin() looks up exactly this form using a
        /// part's mesh name.
        /// </summary>
        private static readonly Dictionary<string, Material> skinSwapMats = new Dictionary<string, Material>(); // "SkinToken:rendererName" → mat
        /// <summary>
        /// The SEAF medic copies of the Yogurt recolor materials, kept in a list as well as in
        /// skinSwapMats.
        /// </summary>
        internal static readonly List<Material> seafMedicMats = new List<Material>();
        // The parts a skin recolors.
        private static readonly string[] recolorRenderers = new[] { "01Cloth", "01Armor", "01Helm", "01Pauldrons" };

        // Cape texture per skin token.
        private Dictionary<string, string> skinCapeTextures => new Dictionary<string, string>
        {
            { "CALDAREX_HELLDIVER_SKIN_VIPER_NAME",    "Viper2Cape"               },
            { "CALDAREX_HELLDIVER_SKIN_ODST_NAME",     "HaloCape"                 },
            { "CALDAREX_HELLDIVER_SKIN_ENFORCER_NAME", "proof_of_faultless_virtue" },
        };

        /// <summary>
        /// Runs after InitializeSkins has made the per-skin cape copies. It turns each copy into a
        /// double-sided cutout material that shows the skin's texture. Unlike InitializeSkins, it
        /// expects a child named "Cape" with a Renderer on the model.
        /// </summary>
        private void SetupSkinCapes()
        {
            // The default cape's shared material is itself made double-sided, so the base skin's
            // cape renders from both sides too.
            Material src = prefabCharacterModel.transform.Find("Cape").GetComponent<Renderer>().sharedMaterial;
            src.SetInt("_Cull", (int)CullMode.Off);

            // skinCapeTextures is an expression-bodied property, so each read builds a fresh
            // dictionary with the same three entries.
            foreach (var kvp in skinCapeTextures)
            {
                // A token with no cape copy means InitializeSkins found no Cape child; that skin
                // is skipped.
                if (!skinCapeMats.TryGetValue(kvp.Key, out Material capeMat)) continue;

                // The texture name comes from the dictionary value, for example "HaloCape" for the
                // ODST skin token.
                Texture2D tex = assetBundle.LoadAsset<Texture2D>(kvp.Value);
                // Shader first, then the property copy from the source, so the overrides below are
                // applied last and are not overwritten.
                capeMat.shader = src.shader;
                capeMat.CopyPropertiesFromMaterial(src);
                capeMat.SetTexture("_MainTex", tex);
                capeMat.SetColor("_Color", Color.white);
                capeMat.SetInt("_Cull", (int)CullMode.Off);
                // Both the _Cutout property and the CUTOUT keyword are set, so alpha-tested cutout
                // is on in the material's values and in its shader variant.
                capeMat.SetInt("_Cutout", 1);
                capeMat.EnableKeyword("CUTOUT");
            }
        }

        /// <summary>
        /// Name of the asset bundle the base class loads; every LoadAsset call in this class reads
        /// from it.
        /// </summary>
        public override string assetBundleName => "helldiverbundle";
        public override string bodyName => "HelldiversBody";
        public override string masterName => "HelldiversMonsterMaster";

        public override string modelPrefabName => "mdlHelldiver";
        public override string displayPrefabName => "mdlHelldiver";

        /// <summary>
        /// Replaces the display prefab the base class set up with a scaled clone that has no
        /// hurtboxes. On a null display prefab it returns after the base call.
        /// </summary>
        protected override void InitializeDisplayPrefab()
        {
            base.InitializeDisplayPrefab();
            // Nothing to clone when the base class produced no display prefab.
            if (!displayPrefab) return;

            // Clone first so the source asset stays untouched.
            displayPrefab = PrefabAPI.InstantiateClone(displayPrefab, "mdlHelldiverDisplay", false);
            // The clone gets the same 1.2 scale as the gameplay model's ModelBase.
            displayPrefab.transform.localScale = Vector3.one * ModelScale;
            // Gives every skinned renderer on the clone the shared rig bounds.
            FitRendererBounds(displayPrefab);

            // The display model needs no hit volumes: strip hurtboxes and their colliders.
            foreach (var group in displayPrefab.GetComponentsInChildren<HurtBoxGroup>(true))
                UnityEngine.Object.DestroyImmediate(group);
            // Hurtbox groups are destroyed first, then each HurtBox. The hurtbox's Collider is
            // read before the HurtBox component goes away, and then removed too.
            foreach (var hb in displayPrefab.GetComponentsInChildren<HurtBox>(true))
            {
                var col = hb.GetComponent<Collider>();
                UnityEngine.Object.DestroyImmediate(hb);
                if (col) UnityEngine.Object.DestroyImmediate(col);
            }

        }

        /// <summary>
        /// The base class prefixes the survivor's tokens with this value.
        /// </summary>
        public override string survivorTokenPrefix => HELLDIVER_PREFIX;

        /// <summary>
        /// Expression-bodied, so each read builds a new BodyInfo and calls
        /// HelldiverReticle.CreatePrefab and HellpodDrop.GetPrefab again. With
        /// autoCalculateLevelStats off, the growth values are explicit: each level adds 33 health,
        /// 0.3 regen and 2 damage, so level 3 has 110 + 2×33 = 176 base health.
        /// </summary>
        public override BodyInfo bodyInfo => new BodyInfo
        {
            bodyName = bodyName,
            bodyNameToken = HELLDIVER_PREFIX + "NAME",
            subtitleNameToken = HELLDIVER_PREFIX + "SUBTITLE",
            characterPortrait = assetBundle.LoadAsset<Texture>("texHelldiversIcon"),
            bodyColor = new Color(1f, 0.82f, 0f, 1f),
            sortPosition = 100f,
            crosshair = HelldiverReticle.CreatePrefab(),
            podPrefab = HellpodDrop.GetPrefab(),
            maxHealth = 110f,
            healthRegen = 1.5f,
            armor = 0f,
            jumpCount = 1,
            autoCalculateLevelStats = false,
            healthGrowth = 33f,
            regenGrowth = 0.3f,
            damageGrowth = 2f
        };

        /// <summary>
        /// One renderer entry for the "Body" child, whose material is loaded by name from the
        /// bundle.
        /// </summary>
        public override CustomRendererInfo[] customRendererInfos => new CustomRendererInfo[]
        {
            new CustomRendererInfo
            {
                childName = "Body",
                material = Modules.Materials.LoadMaterial(assetBundle, "Body")
            }
        };

        /// <summary>
        /// Ties character selection to the unlockable kept in HelldiversUnlockables.
        /// </summary>
        public override UnlockableDef characterUnlockableDef => HelldiversUnlockables.characterUnlockableDef;

        /// <summary>
        /// A new item display set object on each read.
        /// </summary>
        public override ItemDisplaysBase itemDisplays => new HelldiversItemDisplays();

        public override AssetBundle assetBundle { get; protected set; }

        public override GameObject bodyPrefab { get; protected set; }
        public override CharacterBody prefabCharacterBody { get; protected set; }
        public override GameObject characterModelObject { get; protected set; }
        public override CharacterModel prefabCharacterModel { get; protected set; }
        public override GameObject displayPrefab { get; protected set; }

        /// <summary>
        /// Adds nothing to the base initialization.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Runs the setup order described for this class. Each Init call comes before the skill and
        /// skin steps that use it.
        /// </summary>
        public override void InitializeCharacter()
        {
            // The base call creates bodyPrefab and prefabCharacterModel, which every later step
            // reads.
            base.InitializeCharacter();
            // Remove the cape collision proxies baked into the model.
            StripCapeProxies(prefabCharacterModel.gameObject);

            // States, tokens, buffs and assets are set up before any SkillDef or hook refers to
            // them. For example, the stat hook reads HelldiversBuffs.armorBuff.
            HelldiversStates.Init();
            HelldiversTokens.Init();
            HelldiversBuffs.Init(assetBundle);
            HelldiversAssets.Init(assetBundle);
            // The artifact is created before InitializeSkills, because AddUtilitySkills reads
            // TrueDemocracy.Active and subscribes to TrueDemocracy.onChanged.
            TrueDemocracy.CreateArtifact(assetBundle);
            InitializeEntityStateMachines();
            InitializeSkills();
            // Must come before InitializeSkins: Skin() looks up skinSwapMats, and the SEAF medic
            // skin depends on the "_Medic" copies made here.
            LoadSkinSwapMaterials();
            // Must come before AdditionalBodySetup. Skins create skinCapeMats and load
            // HelldiverSkinParts, which SetupSkinCapes and ConvertModelMaterialsToHopoo then use.
            InitializeSkins();
            InitializeCharacterMaster();
            // Runs after InitializeSkills, so the stratagem GenericSkills it adds are created
            // after the cloned body's generic skills were cleared.
            AdditionalBodySetup();

            AddHooks();

            // Last step, once skills, skins and hooks are in place.
            SEAFTrooper.Init(this);
        }

        /// <summary>
        /// Adds components and fixes up the model, animators, materials and child locator on the
        /// body and display prefabs. Several steps depend on the ones before them.
        /// </summary>
        private void AdditionalBodySetup()
        {
            // Weapon, recoil and shoulder camera components sit on the body prefab itself, not on
            // the model.
            bodyPrefab.AddComponent<HelldiversWeaponComponent>();
            bodyPrefab.AddComponent<HelldiverRecoil>();
            bodyPrefab.AddComponent<ShoulderCamera>();
            // Adds the four stratagem GenericSkills plus the StratagemSlots and StratagemDialer
            // components.
            AddStratagemSkills();
            
            // Converts the rig's materials, the skin swap materials and the skin part materials.
            // All three sets already exist at this point.
            ConvertModelMaterialsToHopoo();

            SetupAimAnimator();


            // These animation helpers go on the model object, next to the Animator that
            // AssignHelldiversAnimator configures below.
            prefabCharacterModel.gameObject.AddComponent<WeaponHide>();

            prefabCharacterModel.gameObject.AddComponent<SprintArmsOverlay>();

            prefabCharacterModel.gameObject.AddComponent<LocoRateDriver>();

            prefabCharacterModel.gameObject.AddComponent<GestureFade>();

            prefabCharacterModel.gameObject.AddComponent<LexingtonSpinDriver>();

            // Cape retexturing first, then the cape simulation and ragdoll setup.
            SetupSkinCapes();
            SetupCapePhysics();

            // The gameplay model gets the "HelldiversAnimator" controller, and the display prefab
            // gets the lobby controller.
            AssignHelldiversAnimator();
            SetupDisplayAnimator();

            bodyPrefab.AddComponent<HelldiversAnimatorDriver>();
            bodyPrefab.AddComponent<DiveRollTracker>();
            bodyPrefab.AddComponent<HelldiversPowerWeaponSync>();

            // Boost model scale to 1.2x
            var modelBase = bodyPrefab.transform.Find("ModelBase");
            // The scale is applied only when the body prefab has a direct child named "ModelBase".
            if (modelBase != null)
                modelBase.localScale = Vector3.one * ModelScale; 

            // Emote support is set up only when the CustomEmotesAPI plugin is loaded, checked by
            // its BepInEx GUID.
            if (Chainloader.PluginInfos.ContainsKey("com.weliveinasociety.CustomEmotesAPI"))
            {
                EmoteCompat.Init(bodyPrefab, assetBundle.LoadAsset<GameObject>("HelldiverEmoteRig"));
            }

            // Weapon models get their own child locator entries so they can be toggled individually.
            AddGunModelEntries();

            // These components are added after the "GunModel_" child locator entries exist.
            bodyPrefab.AddComponent<WeaponModelSwapper>();
            bodyPrefab.AddComponent<CapeOverrideDriver>();
            bodyPrefab.AddComponent<EmoteInput>();
            bodyPrefab.AddComponent<HelldiverVoice>();
            bodyPrefab.AddComponent<EagleRadio>();
        }

        /// <summary>
        /// Adds ten child locator entries named "GunModel_&lt;weapon&gt;", each pointing at the
        /// model's direct child of that name. Transform.Find with a plain name looks only at direct
        /// children, so a missing child gives an entry with a null transform.
        /// </summary>
        private void AddGunModelEntries()
        {
            var childLocator = prefabCharacterModel.GetComponent<ChildLocator>();
            var weaponNames = new[] { "Liberator", "Coyote", "Punisher", "Breaker", "Dominator", "DiligenceCS", "Recoiless", "AutoCannon", "Lexington", "StimPistol" };
            // Copies the existing pairs before appending, so entries already in the locator are
            // kept.
            var list = new List<ChildLocator.NameTransformPair>(childLocator.transformPairs);
            foreach (var wn in weaponNames)
                list.Add(new ChildLocator.NameTransformPair { name = "GunModel_" + wn, transform = prefabCharacterModel.transform.Find(wn) });
            // The array is replaced, not resized, because arrays have a fixed length.
            childLocator.transformPairs = list.ToArray();
        }

        /// <summary>
        /// Swaps the model's Animator to the bundle's gameplay controller, with root motion off, so
        /// the body's own motor moves the character and the animation does not.
        /// </summary>
        private void AssignHelldiversAnimator()
        {
            var controller = assetBundle.LoadAsset<RuntimeAnimatorController>("HelldiversAnimator");
            var prefabAnimator = prefabCharacterModel.GetComponent<Animator>();
            prefabAnimator.runtimeAnimatorController = controller;
            // Root motion off on the gameplay model, as on the display model.
            prefabAnimator.applyRootMotion = false;
        }

        /// <summary>Lobby preview: its own animator controller, no aiming,
        /// no cape proxies, plus the lobby controller and cape simulation.</summary>
        private void SetupDisplayAnimator()
        {
            // Expects an Animator on the display prefab's root object.
            var animator = displayPrefab.GetComponent<Animator>();
            var controller = assetBundle.LoadAsset<RuntimeAnimatorController>("HelldiverLobbyAnimator");
            animator.runtimeAnimatorController = controller;
            animator.applyRootMotion = false;

            // The gameplay AimAnimator would aim the lobby model.
            var aim = displayPrefab.GetComponentInChildren<AimAnimator>(true);
            // Removed only when one is found; nothing is added in its place.
            if (aim) UnityEngine.Object.DestroyImmediate(aim);
            // The display prefab is its own clone, so it needs this pass as well as the one run on
            // the gameplay model in InitializeCharacter.
            StripCapeProxies(displayPrefab);

            // The display gets its own cape simulation, added here separately from the gameplay
            // model's in SetupCapePhysics.
            displayPrefab.AddComponent<LobbyDisplayController>();
            displayPrefab.AddComponent<HelldiverCapeSim>();
        }

        /// <summary>
        /// Any transform, active or not, whose name starts with "CapeCol" loses its MeshRenderer,
        /// MeshFilter and SphereCollider. The transform itself stays in the hierarchy.
        /// </summary>
        private static void StripCapeProxies(GameObject model)
        {
            // The true argument also returns inactive children, so proxies under disabled objects
            // are handled too.
            foreach (var t in model.GetComponentsInChildren<Transform>(true))
            {
                if (t.name.StartsWith("CapeCol"))
                {
                    UnityEngine.Object.DestroyImmediate(t.GetComponent<MeshRenderer>());
                    UnityEngine.Object.DestroyImmediate(t.GetComponent<MeshFilter>());
                    UnityEngine.Object.DestroyImmediate(t.GetComponent<SphereCollider>());
                }
            }
        }

        /// <summary>
        /// Adds the cape simulation to the gameplay model, then sets up the ragdoll and renderer
        /// bounds.
        /// </summary>
        private void SetupCapePhysics()
        {
            prefabCharacterModel.gameObject.AddComponent<HelldiverCapeSim>();
            SetupRagdollBones();
        }

        /// <summary>Loads the per-skin recolor materials, keyed by skin token and
        /// renderer name, and makes separate copies for the SEAF medic skin.</summary>
        private void LoadSkinSwapMaterials()
        {
            // Clearing first keeps the static cache from carrying stale entries if this runs
            // again.
            skinSwapMats.Clear();
            Dictionary<string, string> recolorSkinMaterials = new Dictionary<string, string>
            {
                { "CALDAREX_HELLDIVER_SKIN_CHEESE_NAME", "Cheese" },
                { "CALDAREX_HELLDIVER_SKIN_YOGURT_NAME", "Yogurt" },
            };

            // Two recolor skins times four renderers gives eight entries.
            foreach (var kvp in recolorSkinMaterials)
            {
                foreach (string rendName in recolorRenderers)
                {
                    // "01Cloth" uses the cloth material set; the other three renderers share the
                    // armor material. For the Cheese skin, 01Armor, 01Helm and 01Pauldrons all map
                    // to "B01Mat_Armor_Cheese".
                    string matName = (rendName == "01Cloth" ? "B01Mat_Cloth_" : "B01Mat_Armor_") + kvp.Value;
                    Material mat = assetBundle.LoadAsset<Material>(matName);
                    // The indexer overwrites an existing key instead of throwing on a duplicate.
                    skinSwapMats[kvp.Key + ":" + rendName] = mat;
                }
            }

            // SEAF medic: copies of the Yogurt uniform and helmet materials.
            seafMedicMats.Clear();
            // Builds the medic copies from the Yogurt entries just loaded, so this loop depends on
            // the loop above.
            foreach (string rendName in recolorRenderers)
            {
                // Only renderers with a Yogurt entry get a medic copy.
                if (skinSwapMats.TryGetValue("CALDAREX_HELLDIVER_SKIN_YOGURT_NAME:" + rendName, out Material src))
                {
                    // new Material(src) makes an independent copy, so changes to a medic material
                    // do not change the Yogurt skin. The "_Medic" suffix tells the copies apart by
                    // name.
                    Material m = new Material(src) { name = src.name + "_Medic" };
                    skinSwapMats["CALDAREX_HELLDIVER_SKIN_SEAFMEDIC_NAME:" + rendName] = m;
                    seafMedicMats.Add(m);
                }
            }
            // The medic helmet copy is made only when "YogurtHelmMat" exists in the bundle.
            Material yogHelm = assetBundle.LoadAsset<Material>("YogurtHelmMat");
            if (yogHelm != null)
            {
                // Stored in skinSwapMats and also in seafMedicHelmMat.
                Material m = new Material(yogHelm) { name = "YogurtHelmMat_Medic" };
                skinSwapMats["CALDAREX_HELLDIVER_SKIN_SEAFMEDIC_NAME:YogurtHem"] = m;
                seafMedicHelmMat = m;
            }
        }

        /// <summary>
        /// Uses the model's existing AimAnimator, or adds one, and wires it to the body's
        /// CharacterDirection and InputBankTest.
        /// </summary>
        private void SetupAimAnimator()
        {
            var aimAnimator = prefabCharacterModel.GetComponent<AimAnimator>();
            if(!aimAnimator) aimAnimator = prefabCharacterModel.gameObject.AddComponent<AimAnimator>();
            aimAnimator.directionComponent = bodyPrefab.GetComponent<CharacterDirection>();
            // Aim limits: pitch from -60 to 60 degrees and yaw from -90 to 90 degrees.
            aimAnimator.pitchRangeMax = 60;
            aimAnimator.pitchRangeMin = -60;
            aimAnimator.yawRangeMax = 90;
            aimAnimator.yawRangeMin = -90;
            // Give-up ranges of 30 for pitch and 10 for yaw, with a 3-second giveupDuration.
            aimAnimator.pitchGiveupRange = 30;
            aimAnimator.yawGiveupRange = 10;
            aimAnimator.giveupDuration = 3f;
            aimAnimator.inputBank = bodyPrefab.GetComponent<InputBankTest>();

        }

        /// <summary>
        /// Converts every material in use to the Hopoo shader in three places: renderer shared
        /// materials, the skin swap and skin part caches, and the CharacterModel's
        /// baseRendererInfos.
        /// </summary>
        private void ConvertModelMaterialsToHopoo()
        {
            // Includes inactive renderers, so hidden weapon and skin part objects are converted
            // too.
            foreach (var renderer in prefabCharacterModel.GetComponentsInChildren<Renderer>(true))
            {
                // sharedMaterials returns an array that is changed and then assigned back; editing
                // it without assigning it back would not change the renderer.
                var mats = renderer.sharedMaterials;
                // Null slots are left as they are.
                for (int i = 0; i < mats.Length; i++)
                    if (mats[i]) mats[i] = ConvertToHopoo(mats[i]);
                // Writes the converted array back to the renderer.
                renderer.sharedMaterials = mats;
            }

            // Skin swap materials aren't on the base rig's renderers — convert them too.
            foreach (var mat in skinSwapMats.Values) ConvertToHopoo(mat);
            // HelldiverSkinParts was loaded in InitializeSkins, which runs before this method.
            foreach (var mat in HelldiverSkinParts.Materials) ConvertToHopoo(mat);

            // baseRendererInfos is read, edited and assigned back as a whole array, the same
            // pattern as sharedMaterials above.
            var renderInfos = prefabCharacterModel.baseRendererInfos;
            for (int i = 0; i < renderInfos.Length; i++)
                if (renderInfos[i].defaultMaterial)
                    renderInfos[i].defaultMaterial = Modules.Materials.SetHopooMaterial(renderInfos[i].defaultMaterial);
            // Assigns the edited renderer infos back to the model.
            prefabCharacterModel.baseRendererInfos = renderInfos;
        }

        /// <summary>
        /// Puts the material on the Hopoo shader, then adjusts it by name and texture, and returns
        /// the material that SetHopooMaterial gave back.
        /// </summary>
        private static Material ConvertToHopoo(Material mat)
        {
            // Later settings are applied to the material returned here.
            mat = Modules.Materials.SetHopooMaterial(mat);
            // Cutout is turned on only for the material named exactly "WeaponMat_Base".
            if (mat.name == "WeaponMat_Base") mat.EnableKeyword("CUTOUT");
            // Emission power is raised to 2.5 only when an emission texture is assigned.
            if (mat.GetTexture("_EmTex")) mat.SetFloat("_EmPower", 2.5f);
            // Materials whose names start with "General" get a white tint and weak, broad specular
            // (strength 0.1, exponent 8).
            if (mat.name.StartsWith("General"))
            {
                mat.SetColor("_Color", Color.white);
                mat.SetFloat("_SpecularStrength", 0.1f);
                mat.SetFloat("_SpecularExponent", 8f);
            }
            else
            {
                // Materials with a "Diffuse_w_Specular" main texture get some
                // specular; everything else gets none.
                bool plating = mat.mainTexture && mat.mainTexture.name.Contains("Diffuse_w_Specular");
                // Other materials are tinted above 1, which brightens the texture by 40 percent.
                mat.SetColor("_Color", new Color(1.4f, 1.4f, 1.4f, 1f));
                // "Diffuse_w_Specular" textures get strength 0.4 and exponent 8; all other
                // textures get zero specular strength, with an exponent of 1.
                mat.SetFloat("_SpecularStrength", plating ? 0.4f : 0f);
                mat.SetFloat("_SpecularExponent", plating ? 8f : 1f);
            }
            return mat;
        }

        /// <summary>
        /// Builds the stratagem SkillDefs once, then gives the same list to four new skill
        /// families. The four GenericSkills go into a StratagemSlots component, each locked by slot
        /// index and hidden from loadout selection.
        /// </summary>
        private void AddStratagemSkills()
        {
            // Every slot offers the full set of stratagems.
            var allStratagems = StratagemCatalog.BuildSkillDefs(assetBundle, HELLDIVER_PREFIX);

            // The second argument names the GenericSkill and the third names its family, for
            // example "StratagemSlot1" and "StratagemFirst".
            GenericSkill slot1 = Modules.Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, "StratagemSlot1", "StratagemFirst");
            Modules.Skills.AddSkillsToFamily(slot1.skillFamily, allStratagems);
            GenericSkill slot2 = Modules.Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, "StratagemSlot2", "StratagemSecond");
            Modules.Skills.AddSkillsToFamily(slot2.skillFamily, allStratagems);
            GenericSkill slot3 = Modules.Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, "StratagemSlot3", "StratagemThird");
            Modules.Skills.AddSkillsToFamily(slot3.skillFamily, allStratagems);
            GenericSkill slot4 = Modules.Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, "StratagemSlot4", "StratagemFourth");
            Modules.Skills.AddSkillsToFamily(slot4.skillFamily, allStratagems);

            // Expose the four generic skills to the StratagemDialer component.
            var stratagemSlots = bodyPrefab.AddComponent<StratagemSlots>();
            // The array order is slot order: index 0 is slot 1.
            stratagemSlots.slots = new[] { slot1, slot2, slot3, slot4 };

            // Index i goes to LockSlot and i + 1 into the title token, so slot 1 gets
            // "CALDAREX_HELLDIVER_STRATAGEM_SLOT_1".
            for (int i = 0; i < stratagemSlots.slots.Length; i++)
            {
                // Each slot's family is locked by its zero-based index.
                HelldiversUnlockables.LockSlot(stratagemSlots.slots[i].skillFamily, i);
                stratagemSlots.slots[i].loadoutTitleToken = HELLDIVER_PREFIX + "STRATAGEM_SLOT_" + (i + 1);
                // Hidden from loadout selection, while still holding every stratagem in its
                // family.
                stratagemSlots.slots[i].hideInLoadoutSelect = true;
            }

            // Added after StratagemSlots.slots is filled.
            bodyPrefab.AddComponent<StratagemDialer>();
        }

        /// <summary>
        /// Replaces the cloned body's state machines with the machines named in the skill defs:
        /// "Weapon" for guns and grenades, "Body" for dive and stim, "JumpPack" and "Uplink". A
        /// skill runs on the machine whose name matches its activationStateMachineName.
        /// </summary>
        public override void InitializeEntityStateMachines()
        {
            // clear the default state machine for our body.
            Modules.Prefabs.ClearEntityStateMachines(bodyPrefab);

            // add a custom main state machine.
            Modules.Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(GenericCharacterMain), typeof(SpawnTeleporterState));

            // Besides the machines that skills here target, "Weapon2" is also added.
            Modules.Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon");
            Modules.Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon2");
            Modules.Prefabs.AddEntityStateMachine(bodyPrefab, "JumpPack");
            Modules.Prefabs.AddEntityStateMachine(bodyPrefab, "Uplink");
            // Uplink gets its own machine so it doesn't drive the "Body" machine.
        }

        /// <summary>
        /// Clears the cloned body's GenericSkills first, then builds the four slots in order.
        /// </summary>
        public override void InitializeSkills()
        {
            // remove the genericskills from the commando body we cloned
            Modules.Skills.ClearGenericSkills(bodyPrefab);
            // add our own
            AddPrimarySkills();
            AddSecondarySkills();
            AddUtilitySkills();
            AddSpecialSkills();
        }

        /// <summary>
        /// Shared factory for the primary guns. Stock is the magazine, the given state reloads it,
        /// and the grace duration is passed through. Attack speed buffs also speed up restocking.
        /// </summary>
        private static GunSkillDef CreateGun(SkillDefInfo info, Type reloadState, float grace)
        {
            // Set on the info before the def is created, so every gun gets it whatever the caller
            // passed.
            info.resetCooldownTimerOnUse = true;
            var def = Modules.Skills.CreateSkillDef<GunSkillDef>(info);
            // Each gun can have its own reload state: Punisher uses ReloadShells, the others use
            // Reload.
            def.reloadState = new SerializableEntityStateType(reloadState);
            // Punisher passes 0 here; every other gun passes 2.
            def.graceDuration = grace;
            def.attackSpeedBuffsRestockSpeed = true;
            return def;
        }

        /// <summary>
        /// Creates the primary family with six guns. The Liberator stays unlocked, the other five
        /// are locked behind unlockables, and the Liberator and Punisher defs are stored
        /// statically.
        /// </summary>
        private void AddPrimarySkills()
        {
            // Creates the primary GenericSkill and its empty family; AddPrimarySkills fills it
            // below.
            Modules.Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary);

            var liberator = CreateGun(new SkillDefInfo
            {
                skillName = "HelldiversLiberator",
                skillNameToken = HELLDIVER_PREFIX + "PRIMARY_LIBERATOR_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "PRIMARY_LIBERATOR_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("iconLiberator"),
                activationState = new SerializableEntityStateType(typeof(Shoot)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Any,
                // Stocks are the magazine size.
                baseMaxStock = 45,
                baseRechargeInterval = 2f,
                mustKeyPress = false
            }, typeof(Reload), 2f);
            // Same magazine and recharge interval as the Liberator, with a different fire state
            // and icon.
            var coyote = CreateGun(new SkillDefInfo
            {
                skillName = "HelldiversCoyote",
                skillNameToken = HELLDIVER_PREFIX + "PRIMARY_COYOTE_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "PRIMARY_COYOTE_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("iconCayote"),
                activationState = new SerializableEntityStateType(typeof(ShootCoyote)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Any,
                baseMaxStock = 45,
                baseRechargeInterval = 2f,
                mustKeyPress = false
            }, typeof(Reload), 2f);
            // Needs a key press per shot (mustKeyPress true), with 16 stocks, a 1.5-second
            // interval and no grace time.
            var punisher = CreateGun(new SkillDefInfo
            {
                skillName = "HelldiversPunisher",
                skillNameToken = HELLDIVER_PREFIX + "PRIMARY_PUNISHER_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "PRIMARY_PUNISHER_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("iconPunisher"),
                activationState = new SerializableEntityStateType(typeof(ShootPunisher)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Any,
                baseMaxStock = 16,
                baseRechargeInterval = 1.5f,
                mustKeyPress = true
            }, typeof(ReloadShells), 0f);
            // Same 16-stock magazine as the Punisher, but held-fire, with the normal Reload state
            // and a 2-second grace.
            var breaker = CreateGun(new SkillDefInfo
            {
                skillName = "HelldiversBreaker",
                skillNameToken = HELLDIVER_PREFIX + "PRIMARY_BREAKER_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "PRIMARY_BREAKER_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("iconBreaker"),
                activationState = new SerializableEntityStateType(typeof(ShootBreaker)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Any,
                baseMaxStock = 16,
                baseRechargeInterval = 2f,
                mustKeyPress = false
            }, typeof(Reload), 2f);
            // Smallest magazine of the six guns, 15 stocks, with the longest interval, 3 seconds.
            var dominator = CreateGun(new SkillDefInfo
            {
                skillName = "HelldiversDominator",
                skillNameToken = HELLDIVER_PREFIX + "PRIMARY_DOMINATOR_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "PRIMARY_DOMINATOR_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("iconDominator"),
                activationState = new SerializableEntityStateType(typeof(ShootDominator)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Any,
                baseMaxStock = 15,
                baseRechargeInterval = 3f,
                mustKeyPress = true
            }, typeof(Reload), 2f);
            // 20 stocks per magazine with a 2.5-second interval.
            var diligenceCS = CreateGun(new SkillDefInfo
            {
                skillName = "HelldiversDiligenceCS",
                skillNameToken = HELLDIVER_PREFIX + "PRIMARY_DILIGENCECS_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "PRIMARY_DILIGENCECS_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("iconDiligence"),
                activationState = new SerializableEntityStateType(typeof(ShootDiligenceCS)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Any,
                baseMaxStock = 20,
                baseRechargeInterval = 2.5f,
                mustKeyPress = true
            }, typeof(Reload), 2f);

            // The order here sets the family's variant order, and the Liberator comes first.
            Modules.Skills.AddPrimarySkills(bodyPrefab, liberator, coyote, punisher, breaker, dominator, diligenceCS);

            // Five of the six are unlockables; the Liberator starts the loadout.
            var primaryFamily = bodyPrefab.GetComponent<SkillLocator>().primary.skillFamily;
            // Each Lock call gives a variant its own unlock token, for example
            // "CALDAREX_HELLDIVER_UNLOCK_COYOTE".
            HelldiversUnlockables.Lock(primaryFamily, coyote,       HELLDIVER_PREFIX + "UNLOCK_COYOTE");
            HelldiversUnlockables.Lock(primaryFamily, punisher,     HELLDIVER_PREFIX + "UNLOCK_PUNISHER");
            HelldiversUnlockables.Lock(primaryFamily, breaker,      HELLDIVER_PREFIX + "UNLOCK_BREAKER");
            HelldiversUnlockables.Lock(primaryFamily, dominator,    HELLDIVER_PREFIX + "UNLOCK_DOMINATOR");
            HelldiversUnlockables.Lock(primaryFamily, diligenceCS,  HELLDIVER_PREFIX + "UNLOCK_DILIGENCE");

            // Keeps references to the Liberator and Punisher defs.
            liberatorSkillDef = liberator;
            punisherSkillDef = punisher;
        }

        /// <summary>
        /// Builds the three grenade secondaries. All have 2 stocks that recharge one at a time,
        /// with the cooldown starting when the skill ends. Only smoke is not a combat skill.
        /// </summary>
        private void AddSecondarySkills()
        {
            Modules.Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Secondary);

            // Frag: 10-second recharge per stock, with the "KEYWORD_AGILE" keyword.
            var fragGrenade = Modules.Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "HelldiversFragGrenade",
                skillNameToken = HELLDIVER_PREFIX + "SECONDARY_FRAG_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "SECONDARY_FRAG_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_AGILE" },
                skillIcon = assetBundle.LoadAsset<Sprite>("FragGrenade"),
                activationState = new SerializableEntityStateType(typeof(CookGrenade)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Skill,
                baseMaxStock = 2,
                rechargeStock = 1,
                baseRechargeInterval = 10f,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = true,
                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = false
            });

            // Smoke has the longest recharge of the three grenades, 20 seconds.
            var smokeGrenade = Modules.Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "HelldiversSmokeGrenade",
                skillNameToken = HELLDIVER_PREFIX + "SECONDARY_SMOKE_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "SECONDARY_SMOKE_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("SmokeGrenade"),
                activationState = new SerializableEntityStateType(typeof(ThrowSmoke)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Skill,
                baseMaxStock = 2,
                rechargeStock = 1,
                baseRechargeInterval = 20f,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = true,
                isCombatSkill = false,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = false
            });

            // Stun: 15-second recharge.
            var stunGrenade = Modules.Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "HelldiversStunGrenade",
                skillNameToken = HELLDIVER_PREFIX + "SECONDARY_STUN_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "SECONDARY_STUN_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("StunGrenade"),
                activationState = new SerializableEntityStateType(typeof(ThrowStun)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Skill,
                baseMaxStock = 2,
                rechargeStock = 1,
                baseRechargeInterval = 15f,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = true,
                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = false
            });

            // Frag, smoke, stun is the family's variant order.
            Modules.Skills.AddSecondarySkills(bodyPrefab, fragGrenade, smokeGrenade, stunGrenade);

            // Smoke and stun are unlockables; frags are standard issue.
            var secondaryFamily = bodyPrefab.GetComponent<SkillLocator>().secondary.skillFamily;
            // Locking works as for the primaries, one unlock token per variant.
            HelldiversUnlockables.Lock(secondaryFamily, smokeGrenade, HELLDIVER_PREFIX + "UNLOCK_SMOKEGRENADE");
            HelldiversUnlockables.Lock(secondaryFamily, stunGrenade,  HELLDIVER_PREFIX + "UNLOCK_STUNGRENADE");
        }

        /// <summary>Switches the dive skill between the normal dive and the
        /// dive roll, depending on whether the True Democracy artifact is active.</summary>
        private static void ApplyDiveMode()
        {
            // TrueDemocracy.onChanged can fire before AddUtilitySkills has stored the def. In that
            // case this returns without doing anything.
            if (diveSkillDef == null) return; // survivor not loaded yet
            // The dive's values change only when this method runs: at setup and whenever
            // TrueDemocracy.onChanged fires.
            bool active = TrueDemocracy.Active;
            // For example, when active, the name token becomes
            // "CALDAREX_HELLDIVER_UTILITY_DIVEROLL_NAME".
            diveSkillDef.skillNameToken = HELLDIVER_PREFIX + (active ? "UTILITY_DIVEROLL_NAME" : "UTILITY_DIVE_NAME");
            diveSkillDef.skillDescriptionToken = HELLDIVER_PREFIX + (active ? "UTILITY_DIVEROLL_DESCRIPTION" : "UTILITY_DIVE_DESCRIPTION");
            diveSkillDef.activationState = new SerializableEntityStateType(active ? typeof(DiveRoll) : typeof(Roll));
            // Active: 3-second recharge, 1 stock, and a fresh key press per use. Inactive: 4
            // seconds, 2 stocks and holdable, the same values the def is created with in
            // AddUtilitySkills.
            diveSkillDef.baseRechargeInterval = active ? 3f : 4f;
            diveSkillDef.baseMaxStock = active ? 1 : 2;
            diveSkillDef.mustKeyPress = active;
        }

        /// <summary>
        /// Builds the three utility skills, hooks the dive to the artifact toggle and stores the
        /// stim def.
        /// </summary>
        private void AddUtilitySkills()
        {
            Modules.Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Utility);

            // Uses DiveRollSkillDef, not a plain SkillDef. It runs on the "Body" machine and
            // forces sprinting while active.
            var rolling = Modules.Skills.CreateSkillDef<Components.DiveRollSkillDef>(new SkillDefInfo
            {
                skillName = "HelldiversDive",
                skillNameToken = HELLDIVER_PREFIX + "UTILITY_DIVE_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "UTILITY_DIVE_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("Dive"),
                activationState = new SerializableEntityStateType(typeof(Roll)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.PrioritySkill,
                baseRechargeInterval = 4f,
                baseMaxStock = 2,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = false,
                beginSkillCooldownOnSkillEnd = true,
                isCombatSkill = false,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = true
            });
            // Must be stored before the ApplyDiveMode call below, which returns early while the
            // field is still null.
            diveSkillDef = rolling;
            ApplyDiveMode(); // Normal dive by default; restored when the artifact ends
            // The handler is a static method and the subscription is never removed in this class.
            TrueDemocracy.onChanged += ApplyDiveMode;

            // Stim: one stock on a 20-second recharge, run on the "Body" machine.
            var stimPack = Modules.Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "HelldiversStim",
                skillNameToken = HELLDIVER_PREFIX + "UTILITY_STIM_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "UTILITY_STIM_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_AGILE" },
                skillIcon = assetBundle.LoadAsset<Sprite>("StimIcon"),
                activationState = new SerializableEntityStateType(typeof(StimPack)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.PrioritySkill,
                baseRechargeInterval = 20f,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = true,
                isCombatSkill = false,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = false
            });

            // The jump pack runs on its own "JumpPack" machine, so it does not replace the "Body"
            // state.
            var jumpPack = Modules.Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "HelldiversJumpPack",
                skillNameToken = HELLDIVER_PREFIX + "UTILITY_JUMPPACK_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "UTILITY_JUMPPACK_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_AGILE" },
                skillIcon = assetBundle.LoadAsset<Sprite>("JumpPack"),
                activationState = new SerializableEntityStateType(typeof(JumpPack)),
                activationStateMachineName = "JumpPack",
                interruptPriority = InterruptPriority.PrioritySkill,
                baseRechargeInterval = 8f,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = true,
                isCombatSkill = false,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = false
            });

            // Dive, stim, jump pack is the family's variant order.
            Modules.Skills.AddUtilitySkills(bodyPrefab, rolling, stimPack, jumpPack);

            // Stim and the jump pack are unlockables; dive is standard issue.
            var utilityFamily = bodyPrefab.GetComponent<SkillLocator>().utility.skillFamily;
            // Locking works as for the other slots.
            HelldiversUnlockables.Lock(utilityFamily, stimPack,  HELLDIVER_PREFIX + "UNLOCK_STIM");
            HelldiversUnlockables.Lock(utilityFamily, jumpPack,  HELLDIVER_PREFIX + "UNLOCK_JUMPPACK");

            // Keeps a reference to the stim def.
            stimSkillDef = stimPack;
        }

        /// <summary>
        /// One special skill: the stratagem uplink on its own "Uplink" machine.
        /// </summary>
        private void AddSpecialSkills()
        {
            Modules.Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Special);

            // With a 0-second recharge and a single stock, the stock comes back as soon as the
            // cooldown starts, which is when the state ends. dontAllowPastMaxStocks stops extra
            // charges from stacking above 1.
            var uplink = Modules.Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "HelldiversStratagemUplink",
                skillNameToken = HELLDIVER_PREFIX + "SPECIAL_UPLINK_NAME",
                skillDescriptionToken = HELLDIVER_PREFIX + "SPECIAL_UPLINK_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("StratagemCalldown"),
                activationState = new SerializableEntityStateType(typeof(StratagemUplinkState)),
                // Own machine — see InitializeEntityStateMachines.
                activationStateMachineName = "Uplink",
                interruptPriority = InterruptPriority.PrioritySkill,
                baseMaxStock = 1,
                stockToConsume = 1,
                rechargeStock = 1,
                requiredStock = 1,
                baseRechargeInterval = 0f,
                resetCooldownTimerOnUse = true,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = true,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = true,
                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = true,
                forceSprintDuringState = false
            });

            // The uplink is the only special variant.
            Modules.Skills.AddSpecialSkills(bodyPrefab, uplink);
        }

        /// <summary>
        /// Replaces the model's renderer infos with one entry per renderer, makes the cape copies,
        /// then builds nine skins with the local Skin helper. Seven go into the selector and two
        /// SEAF skins are kept in static fields. The display prefab gets the same skin array.
        /// </summary>
        public override void InitializeSkins()
        {
            // The model gets a new ModelSkinController here.
            ModelSkinController skinController = prefabCharacterModel.gameObject.AddComponent<ModelSkinController>();

            // Base renderer infos: every renderer on the model.
            Renderer[] renderers = prefabCharacterModel.GetComponentsInChildren<Renderer>(true);
            // One entry per renderer, inactive ones included, each defaulting to its current
            // shared material with shadows on.
            CharacterModel.RendererInfo[] fullRendererInfos = new CharacterModel.RendererInfo[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                fullRendererInfos[i] = new CharacterModel.RendererInfo
                {
                    renderer = renderers[i],
                    defaultMaterial = renderers[i].sharedMaterial,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                };
            }

            // These base infos are replaced again with converted materials in
            // ConvertModelMaterialsToHopoo, which runs after this method.
            prefabCharacterModel.baseRendererInfos = fullRendererInfos;

            // ── Cape material swap per skin

            skinCapeMats.Clear();
            // Without a "Cape" child, no cape copies are made, so no skin gets a cape swap.
            // SetupSkinCapes, however, still expects that child.
            Transform capeT = prefabCharacterModel.transform.Find("Cape");
            if (capeT)
            {
                // Each copy starts from the default cape's shared material; SetupSkinCapes later
                // gives it its texture.
                Material srcCape = capeT.GetComponent<Renderer>().sharedMaterial;
                foreach (var kvp in skinCapeTextures)
                {
                    // One new Material per entry, named "CapeMat_<texture name>", for example
                    // "CapeMat_HaloCape".
                    Material capeMat = new Material(srcCape);
                    capeMat.name = "CapeMat_" + kvp.Value;
                    skinCapeMats[kvp.Key] = capeMat;
                }
            }

            var skins = new List<SkinDef>();

            // Loads the skin part data that Look, Slots, MeshOf and MaterialOf read below.
            HelldiverSkinParts.Load(assetBundle);

            // helper that builds one skin from this body's renderer set
            SkinDef Skin(string token, string iconName, string look, bool cape = true, bool screen = true,
                         string unlock = null, string materials = null)
            {
                // `materials` lets a skin share another skin's swap materials.
                materials = materials ?? token;
                // Each skin works on its own copy of the base array, so edits for one skin do not
                // change fullRendererInfos or other skins.
                var rendererInfos = (CharacterModel.RendererInfo[])fullRendererInfos.Clone();

                // Cape material for this skin.
                if (skinCapeMats.TryGetValue(materials, out Material capeMat))
                {
                    // Only renderers named exactly "Cape" get the skin's cape material.
                    for (int i = 0; i < rendererInfos.Length; i++)
                        if (rendererInfos[i].renderer && rendererInfos[i].renderer.name == "Cape")
                            rendererInfos[i].defaultMaterial = capeMat;
                }

                // Per-part slots: each slot is active only when the look wears a
                // part there, with an optional mesh replacement and material.
                var gameObjects = new List<SkinDefParams.GameObjectActivation>();
                // Built once per skin and turned into arrays on the SkinDef's params at the end.
                var meshReplacements = new List<SkinDefParams.MeshReplacement>();
                // lookParts is indexed by slot number, so it must have at least one part per entry
                // in HelldiverSkinParts.Slots.
                HelldiverSkinParts.Part[] lookParts = HelldiverSkinParts.Look(look);
                // Every slot name must resolve with Transform.Find to a child that has a Renderer.
                for (int s = 0; s < HelldiverSkinParts.Slots.Length; s++)
                {
                    // The slot's renderer is matched by reference against rendererInfos below.
                    var slotRenderer = prefabCharacterModel.transform.Find(HelldiverSkinParts.Slots[s]).GetComponent<Renderer>();
                    // The part at this slot index for the chosen look.
                    var part = lookParts[s];
                    // A slot's own object, on exactly when the part is worn.
                    gameObjects.Add(new SkinDefParams.GameObjectActivation
                    {
                        gameObject = slotRenderer.gameObject,
                        shouldActivate = part.On
                    });

                    // Slots with no worn part are only deactivated; they get no mesh or material
                    // changes.
                    if (!part.On) continue;

                    // A mesh replacement is added only when the part has a mesh.
                    Mesh replacementMesh = HelldiverSkinParts.MeshOf(part);
                    if (replacementMesh)
                        meshReplacements.Add(new SkinDefParams.MeshReplacement
                        {
                            renderer = slotRenderer,
                            mesh = replacementMesh
                        });

                    // Skin-specific swap material first, otherwise the part's own material.
                    if (!skinSwapMats.TryGetValue(materials + ":" + part.mesh, out Material mat))
                        mat = HelldiverSkinParts.MaterialOf(part);
                    // When neither lookup gives a material, the renderer keeps its default
                    // material.
                    if (!mat) continue;
                    // Every renderer info entry that refers to this slot's renderer gets the
                    // material.
                    for (int i = 0; i < rendererInfos.Length; i++)
                    {
                        if (rendererInfos[i].renderer == slotRenderer)
                            rendererInfos[i].defaultMaterial = mat;
                    }
                }

                // Cape and screen objects toggled per skin
                foreach (var (childName, show) in new[] { ("Cape", cape), ("Screen", screen) })
                {
                    // Each of these objects is toggled only if the model has a direct child with
                    // that name.
                    var t = prefabCharacterModel.transform.Find(childName);
                    if (t) gameObjects.Add(new SkinDefParams.GameObjectActivation { gameObject = t.gameObject, shouldActivate = show });
                }

                // Creates the SkinDef from the cloned renderer infos, then sets its object
                // activations and mesh replacements.
                SkinDef def = Modules.Skins.CreateSkinDef(
                    token,
                    assetBundle.LoadAsset<Sprite>(iconName),
                    rendererInfos,
                    prefabCharacterModel.gameObject);
                // Both arrays are set after CreateSkinDef, overwriting whatever it put in
                // skinDefParams.
                def.skinDefParams.gameObjectActivations = gameObjects.ToArray();
                def.skinDefParams.meshReplacements = meshReplacements.ToArray();
                // Skins without an unlock id, such as the default, get no unlockable.
                if (unlock != null)
                    def.unlockableDef = HelldiversUnlockables.For(unlock, token, def.icon, true);
                return def;
            }

            // The first skin in the list is the default; it has no unlock.
            skins.Add(Skin("CALDAREX_HELLDIVER_SKIN_DEFAULT_NAME", "skinBase", "base"));
            skins.Add(Skin("CALDAREX_HELLDIVER_SKIN_CLASSIC_NAME",  "skinHD1", "classic", unlock: HELLDIVER_PREFIX + "UNLOCK_SKIN_DP00"));
            skins.Add(Skin("CALDAREX_HELLDIVER_SKIN_ODST_NAME", "skinODST", "odst",    unlock: HELLDIVER_PREFIX + "UNLOCK_SKIN_HELLJUMPER"));
            skins.Add(Skin("CALDAREX_HELLDIVER_SKIN_ENFORCER_NAME", "skinFaultless", "enforcer", unlock: HELLDIVER_PREFIX + "UNLOCK_SKIN_INSPECTOR"));  // enforcer = Inspector's armor
            skins.Add(Skin("CALDAREX_HELLDIVER_SKIN_VIPER_NAME", "skinViper", "viper", unlock: HELLDIVER_PREFIX + "UNLOCK_SKIN_PREDATOR"));
            // Cheese and Yogurt use the "base" look and differ only through their swap materials,
            // keyed by their own tokens.
            skins.Add(Skin("CALDAREX_HELLDIVER_SKIN_CHEESE_NAME", "skinCheese", "base", unlock: HELLDIVER_PREFIX + "UNLOCK_SKIN_GOLDEAGLE"));
            skins.Add(Skin("CALDAREX_HELLDIVER_SKIN_YOGURT_NAME", "skinYogurt", "base", unlock: HELLDIVER_PREFIX + "UNLOCK_BRASCH"));
            // SEAF skins: reward-only, not in the skin list, without cape or screen.
            seafSkin = Skin("CALDAREX_HELLDIVER_SKIN_SEAF_NAME", "skinYogurt", "seaf", false, false, materials: HELLDIVER_PREFIX + "SKIN_YOGURT_NAME");
            // The medic skin leaves materials null, so it uses its own token and finds the
            // "_Medic" copies made in LoadSkinSwapMaterials.
            seafMedicSkin = Skin("CALDAREX_HELLDIVER_SKIN_SEAFMEDIC_NAME", "skinYogurt", "seaf", false, false);

            // The two SEAF skins are not in this array.
            skinController.skins = skins.ToArray();

            // The lobby preview needs its own ModelSkinController to show the selected skin.
            displayPrefab.AddComponent<ModelSkinController>().skins = skinController.skins;
        }

        /// <summary>
        /// The AI master is created under masterName, "HelldiversMonsterMaster".
        /// </summary>
        public override void InitializeCharacterMaster()
        {
            HelldiversAI.Init(bodyPrefab, masterName);
        }

        /// <summary>
        /// Subscribes the stat hook once during setup.
        /// </summary>
        private void AddHooks()
        {
            // RecalculateStatsAPI calls this handler for every CharacterBody, not only this
            // survivor, so each check inside tests the body's own buffs and skills.
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;
        }

        /// <summary>
        /// Armor from the armor and uplink buffs; each Backup Magazine adds a
        /// third of the equipped gun's magazine size to the primary.
        /// </summary>
        private void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // The two buff bonuses stack: a body with both gets +400 armor.
            if (sender.HasBuff(HelldiversBuffs.armorBuff)) args.armorAdd += 300f;

            // Stratagem Uplink armor.
            if (sender.HasBuff(HelldiversBuffs.stratagemUplinkBuff)) args.armorAdd += 100f;

            // Bodies with no skill locator or no primary slot get only the armor bonuses.
            SkillLocator skillLocator = sender.skillLocator;
            if (skillLocator != null && skillLocator.primary != null)
            {
                // Only GunSkillDef primaries qualify; any other primary gets no bonus stock.
                GunSkillDef gunSkill = skillLocator.primary.skillDef as GunSkillDef;
                if (gunSkill != null && sender.inventory != null)
                {
                    // Counts RoR2's Backup Magazine item in the body's inventory.
                    int backpackCount = sender.inventory.GetItemCountEffective(RoR2Content.Items.SecondarySkillMagazine);
                    // A third of the base magazine, rounded, for each item. With 2 items, the
                    // Liberator's 45 gives 15 × 2 = 30 extra, the Punisher's 16 gives 5 × 2 = 10,
                    // and DiligenceCS's 20 gives 7 × 2 = 14.
                    args.primarySkill.bonusStockAdd += Mathf.RoundToInt((float)gunSkill.baseMaxStock / 3f) * backpackCount;
                }
            }
        }

        // ===== ragdoll (death pose) =====

        /// <summary>
        /// Adds RoR2's RagdollController with the model's 12 main bones,
        /// on the ragdoll layer, using the Commando ragdoll's physic material.
        /// </summary>
        private void SetupRagdollBones()
        {
            // The order here sets the order of ragdoll.bones, so "stomach" is index 1.
            string[] boneNames = { "hip", "stomach", "chest", "Head", "UpperArm.L", "UpperArm.R", "Forearm.L", "Forearm.R", "Thigh.L", "Thigh.R", "Calf.L", "Calf.R" };

            // Strip the authored joints, colliders and rigidbodies from the feet.
            foreach (var tr in prefabCharacterModel.GetComponentsInChildren<Transform>(true))
            {
                // Only the two foot bones are cleared; they are not among the twelve ragdoll
                // bones.
                if (tr.name == "Foot.L" || tr.name == "Foot.R")
                {
                    foreach (var j in tr.GetComponents<Joint>()) UnityEngine.Object.DestroyImmediate(j);
                    foreach (var c in tr.GetComponents<Collider>()) UnityEngine.Object.DestroyImmediate(c);
                    foreach (var r in tr.GetComponents<Rigidbody>()) UnityEngine.Object.DestroyImmediate(r);
                }
            }

            // No components are disabled on ragdoll: the list is empty.
            var ragdoll = prefabCharacterModel.gameObject.AddComponent<RagdollController>();
            ragdoll.animator = prefabCharacterModel.GetComponent<Animator>();
            // An empty array, not null.
            ragdoll.componentsToDisableOnRagdoll = new MonoBehaviour[0];

            // Bone collider physic material copied from a vanilla body.
            PhysicMaterial bodyPhysicsMaterial = null;
            // Borrows the Commando ragdoll's collider material. If the prefab, its
            // RagdollController or bone 1's collider is missing, the material stays null and the
            // bone colliders keep their own materials.
            var commandoBody = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
            if (commandoBody)
            {
                var vanillaRagdoll = commandoBody.GetComponentInChildren<RagdollController>();
                // Bone 1 is used only when the vanilla bone array has more than one entry.
                var spineCol = vanillaRagdoll && vanillaRagdoll.bones.Length > 1 ? vanillaRagdoll.bones[1].GetComponent<Collider>() : null;
                if (spineCol) bodyPhysicsMaterial = spineCol.sharedMaterial;
            }

            // Bones that are found are added in boneNames order; a missing name is skipped, so the
            // array can hold fewer than twelve.
            var liveBones = new List<Transform>();
            // Each bone name walks the whole hierarchy, including inactive transforms, and stops
            // at the first transform with that exact name.
            foreach (string boneName in boneNames)
            {
                foreach (var tr in prefabCharacterModel.GetComponentsInChildren<Transform>(true))
                {
                    if (tr.name != boneName) continue;
                    liveBones.Add(tr);
                    tr.gameObject.layer = LayerIndex.ragdoll.intVal;
                    var existingCollider = tr.GetComponent<Collider>();
                    // The layer is set even when there is no collider or material to assign.
                    if (!existingCollider || !bodyPhysicsMaterial) break;
                    existingCollider.sharedMaterial = bodyPhysicsMaterial;
                    break;
                }
            }

            // Replaces the ragdoll's bone list with the bones found above.
            ragdoll.bones = liveBones.ToArray();

            // Runs after the ragdoll changes, giving the gameplay model's skinned renderers the
            // same shared bounds as the display prefab.
            FitRendererBounds(prefabCharacterModel.gameObject);
        }
        /// <summary>Sets every skinned mesh renderer's local bounds to the
        /// rig's bounds.</summary>
        private static void FitRendererBounds(GameObject model)
        {
            // Does nothing on a null model.
            if (model == null) return;
            // Inactive renderers are included, so the same bounds apply to every skinned mesh
            // whether it is shown or not.
            foreach (var smr in model.GetComponentsInChildren<SkinnedMeshRenderer>(true))
                smr.localBounds = HelldiverSkinParts.RigBounds;
        }
    }
}
