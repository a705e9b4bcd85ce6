/*
 * Builds and spawns the SEAF trooper, an AI ally cloned from the player Helldiver survivor. Init
 * clones and reshapes the base body, then clones that finished body once per non-default kit, so
 * every kit body shares its stats, skills and stripped components. It builds a single master whose
 * AI skill drivers pick between stimming, shooting, closing in, following the owner and idling.
 * Summon spawns that master and swaps in the kit's body before it appears. AliveKits and SquadFull
 * count the owner's living troopers by kit, one slot per distinct kit.
 */
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using RoR2.Projectile;


namespace HelldiversMod.Survivors.Helldiver
{
    public static class SEAFTrooper
    {
        public const string BodyName = "HelldiversSEAFBody";
        public const string MasterName = "HelldiversSEAFMaster";

        /// <summary>
        /// Null until Init runs; the kit bodies, the master and BodyFor all depend on it.
        /// </summary>
        public static GameObject bodyPrefab;
        public static GameObject masterPrefab;

        /// <summary>
        /// Used as the maximum distance of the Shoot and PriorityTarget drivers.
        /// </summary>
        public const float engageRange = 45f;
        /// <summary>
        /// Used by the Close driver, so troopers chase enemies up to 60 units away, further than
        /// they will fire.
        /// </summary>
        public const float leashRange = 60f;
        /// <summary>
        /// Minimum leader distance for Follow; closer than this, the Idle driver takes over and the
        /// trooper stands still.
        /// </summary>
        public const float followRange = 8f;
        public const float procScalar = 0.1f;

        /// <summary>
        /// One slot per kit, indexed by the kit's byte value; slot 0 holds the base body once Init
        /// runs.
        /// </summary>
        private static readonly GameObject[] kitBodies = new GameObject[4];
        internal static GameObject[] Bodies => kitBodies;

        /// <summary>
        /// Channels above 1 brighten the base colour multiplicatively, shifting the medic's
        /// materials toward orange.
        /// </summary>
        public static readonly Color medicTint = new Color(1.35f, 0.8f, 0.48f, 1f);
        public static readonly Color medicHelmTint = new Color(1.4f, 1.05f, 0.8f, 1f);

        /// <summary>
        /// The kit's byte value must be below 4, the array length. An empty slot falls back to the
        /// base body, so a kit with no body of its own still spawns.
        /// </summary>
        public static GameObject BodyFor(SEAFKit kit)
        {
            var body = kitBodies[(byte)kit];
            return body != null ? body : bodyPrefab;
        }

        /// <summary>
        /// The order matters: the base body must be fully configured before KitBody clones it, and
        /// SetupMaster runs last because it builds the master around bodyPrefab.
        /// </summary>
        public static void Init(HelldiversSurvivor survivor)
        {
            bodyPrefab = survivor.bodyPrefab.InstantiateClone(BodyName);
            SetupBody(survivor);
            SetupSkills();
            StripPlayerParts();
            SetupSkin();
            bodyPrefab.AddComponent<SEAFFireDiscipline>();
            SEAFSquadMember.InitGaze();
            Content.AddCharacterBodyPrefab(bodyPrefab);
            kitBodies[0] = bodyPrefab;

            var portrait = survivor.assetBundle.LoadAsset<Sprite>("SEAFPortrait").texture;
            var medicPortrait = survivor.assetBundle.LoadAsset<Sprite>("SEAFMedicPortrait").texture;
            // Set before the kit clones are made, so those clones start with this portrait too.
            bodyPrefab.GetComponent<CharacterBody>().portraitIcon = portrait;

            kitBodies[(byte)SEAFKit.MachineGunner] =
                KitBody("HelldiversSEAFMGBody", "SEAF_MG_BODY_NAME", portrait, null);
            kitBodies[(byte)SEAFKit.AntiTank] =
                KitBody("HelldiversSEAFATBody", "SEAF_AT_BODY_NAME", portrait, null);
            kitBodies[(byte)SEAFKit.Medic] =
                KitBody("HelldiversSEAFMedicBody", "SEAF_MEDIC_BODY_NAME", medicPortrait, HelldiversSurvivor.seafMedicSkin);
            // Tints the shared medic materials in place; null entries are skipped.
            foreach (var m in HelldiversSurvivor.seafMedicMats)
                if (m) m.SetColor("_Color", medicTint);
            if (HelldiversSurvivor.seafMedicHelmMat)
                HelldiversSurvivor.seafMedicHelmMat.SetColor("_Color", medicHelmTint);

            SetupMaster();
        }

        /// <summary>
        /// Clones the configured base body under a new name, gives it its own name token and
        /// portrait, and registers it. When a skin is passed, it replaces the whole skin list, so
        /// the clone can only wear that skin.
        /// </summary>
        static GameObject KitBody(string name, string token, Texture portrait, SkinDef skin)
        {
            var clone = bodyPrefab.InstantiateClone(name);
            var body = clone.GetComponent<CharacterBody>();
            body.baseNameToken = "CALDAREX_HELLDIVER_" + token;
            body.portraitIcon = portrait;
            if (skin != null)
            {
                var skinController = clone.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>();
                if (skinController != null) skinController.skins = new SkinDef[] { skin };
            }
            Content.AddCharacterBodyPrefab(clone);
            return clone;
        }

        static void SetupBody(HelldiversSurvivor survivor)
        {
            CharacterBody bodyComponent = bodyPrefab.GetComponent<CharacterBody>();
            bodyComponent.baseNameToken = "CALDAREX_HELLDIVER_SEAF_BODY_NAME";
            bodyComponent.subtitleNameToken = "CALDAREX_HELLDIVER_SEAF_BODY_SUBTITLE";
            bodyComponent.bodyColor = new Color(0.35f, 0.55f, 0.95f);

            bodyComponent.baseMaxHealth = 80f;
            bodyComponent.levelMaxHealth = 24f;
            bodyComponent.baseRegen = 1.0f;
            bodyComponent.levelRegen = 0.2f;
            bodyComponent.baseArmor = 0f;

            bodyComponent.baseDamage = 4f;
            bodyComponent.levelDamage = 0.5f;
            bodyComponent.baseMoveSpeed = 7f;

            bodyComponent.baseJumpCount = 1;
            bodyComponent.bodyFlags = CharacterBody.BodyFlags.None;

            // Only the state machine named "Body" is changed, so every trooper body begins in
            // SEAFBayRun instead of the survivor's usual spawn state.
            foreach (var esm in bodyPrefab.GetComponents<EntityStateMachine>())
                if (esm.customName == "Body")
                    esm.initialStateType = new EntityStates.SerializableEntityStateType(typeof(SkillStates.SEAFBayRun));
        }

        static void SetupSkills()
        {
            // The slot references are nulled after clearing so the locator keeps no handles to
            // removed skills. Only primary and utility are rebuilt; secondary and special stay
            // empty.
            Skills.ClearGenericSkills(bodyPrefab);
            SkillLocator skillLocator = bodyPrefab.GetComponent<SkillLocator>();
            skillLocator.primary = skillLocator.secondary = skillLocator.utility = skillLocator.special = null;
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary);
            Skills.AddPrimarySkills(bodyPrefab, new SkillDef[] { HelldiversSurvivor.liberatorSkillDef });
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Utility);
            Skills.AddUtilitySkills(bodyPrefab, new SkillDef[] { HelldiversSurvivor.stimSkillDef });
        }

        static void StripPlayerParts()
        {
            // DestroyImmediate is needed because Destroy is deferred, and these components must be
            // gone before the prefab is cloned for the kits a few lines later.
            UnityEngine.Object.DestroyImmediate(bodyPrefab.GetComponent<StratagemSlots>());
            UnityEngine.Object.DestroyImmediate(bodyPrefab.GetComponent<StratagemDialer>());
            UnityEngine.Object.DestroyImmediate(bodyPrefab.GetComponent<EmoteInput>());
            UnityEngine.Object.DestroyImmediate(bodyPrefab.GetComponent<EagleRadio>());
            UnityEngine.Object.DestroyImmediate(bodyPrefab.GetComponent<HelldiverVoice>());
            UnityEngine.Object.DestroyImmediate(bodyPrefab.GetComponent<ModelLocator>().modelTransform.GetComponent<HelldiverCapeSim>());
        }

        static void SetupSkin()
        {
            var skinController = bodyPrefab.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>();
            // If either the controller or the SEAF skin is missing, the body keeps the survivor's
            // skins.
            if (skinController != null && HelldiversSurvivor.seafSkin != null)
                skinController.skins = new SkinDef[] { HelldiversSurvivor.seafSkin };
        }

        static void SetupMaster()
        {
            masterPrefab = Prefabs.CreateBlankMasterPrefab(bodyPrefab, MasterName);
            masterPrefab.AddComponent<SetDontDestroyOnLoad>();
            masterPrefab.AddComponent<SEAFSquadMember>();

            // Copying the leader's target and never retaliating against allies keep troopers
            // fighting whatever their owner is fighting.
            var ai = masterPrefab.GetComponent<BaseAI>();
            ai.aimVectorDampTime = 0.1f;
            ai.aimVectorMaxSpeed = 360f;
            ai.fullVision = true;
            ai.neverRetaliateFriendlies = true;
            ai.enemyAttentionDuration = 4f;
            ai.copyLeaderTarget = true;

            // BaseAI tries the drivers in the order they are added and uses the first one whose
            // conditions pass. PriorityTarget and Medic start disabled, so they are skipped until
            // they are enabled.
            var priorityTarget = masterPrefab.AddComponent<AISkillDriver>();
            priorityTarget.customName = "PriorityTarget";
            priorityTarget.skillSlot = SkillSlot.Primary;
            priorityTarget.requireSkillReady = true;
            priorityTarget.minDistance = 0f;
            priorityTarget.maxDistance = engageRange;
            priorityTarget.selectionRequiresTargetLoS = true;
            priorityTarget.activationRequiresTargetLoS = true;
            priorityTarget.activationRequiresAimConfirmation = true;
            priorityTarget.moveTargetType = AISkillDriver.TargetType.Custom;
            priorityTarget.movementType = AISkillDriver.MovementType.StrafeMovetarget;
            priorityTarget.moveInputScale = 0.4f;
            priorityTarget.aimType = AISkillDriver.AimType.AtMoveTarget;
            priorityTarget.buttonPressType = AISkillDriver.ButtonPressType.TapContinuous;
            priorityTarget.enabled = false;

            var medic = masterPrefab.AddComponent<AISkillDriver>();
            medic.customName = "Medic";
            medic.skillSlot = SkillSlot.None;
            medic.minDistance = 0f;
            medic.maxDistance = float.PositiveInfinity;
            medic.moveTargetType = AISkillDriver.TargetType.Custom;
            medic.activationRequiresTargetLoS = false;
            medic.activationRequiresAimConfirmation = false;
            medic.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            medic.moveInputScale = 1f;
            medic.aimType = AISkillDriver.AimType.AtMoveTarget;
            medic.shouldSprint = true;
            medic.enabled = false;

            // Fires the stim whenever the trooper's own health is at or below 45% and the stim is
            // ready. Being placed before Shoot lets healing win over attacking.
            var stim = masterPrefab.AddComponent<AISkillDriver>();
            stim.customName = "Stim";
            stim.skillSlot = SkillSlot.Utility;
            stim.requireSkillReady = true;
            stim.minUserHealthFraction = 0f;
            stim.maxUserHealthFraction = 0.45f;
            stim.minDistance = 0f;
            stim.maxDistance = float.PositiveInfinity;
            stim.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            stim.activationRequiresTargetLoS = false;
            stim.activationRequiresAimConfirmation = false;
            stim.movementType = AISkillDriver.MovementType.StrafeMovetarget;
            stim.aimType = AISkillDriver.AimType.AtMoveTarget;
            stim.buttonPressType = AISkillDriver.ButtonPressType.TapContinuous;

            // Holds fire only with line of sight and confirmed aim within engageRange, strafing at
            // 0.6 input scale.
            var shoot = masterPrefab.AddComponent<AISkillDriver>();
            shoot.customName = "Shoot";
            shoot.skillSlot = SkillSlot.Primary;
            shoot.requireSkillReady = false;
            shoot.minDistance = 0f;
            shoot.maxDistance = engageRange;
            shoot.selectionRequiresTargetLoS = true;
            shoot.activationRequiresTargetLoS = true;
            shoot.activationRequiresAimConfirmation = true;
            shoot.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            shoot.movementType = AISkillDriver.MovementType.StrafeMovetarget;
            shoot.moveInputScale = 0.6f;
            shoot.aimType = AISkillDriver.AimType.AtMoveTarget;
            shoot.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            // Catches enemies that Shoot rejects, those out of sight or 45 to 60 units away, and
            // sprints toward them without firing.
            var close = masterPrefab.AddComponent<AISkillDriver>();
            close.customName = "Close";
            close.skillSlot = SkillSlot.None;
            close.minDistance = 0f;
            close.maxDistance = leashRange;
            close.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            close.activationRequiresTargetLoS = false;
            close.activationRequiresAimConfirmation = false;
            close.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            close.moveInputScale = 1f;
            close.aimType = AISkillDriver.AimType.AtMoveTarget;
            close.shouldSprint = true;

            // Once no enemy driver qualifies, the trooper sprints back to a leader more than 8
            // units away and drops its current enemy.
            var follow = masterPrefab.AddComponent<AISkillDriver>();
            follow.customName = "Follow";
            follow.skillSlot = SkillSlot.None;
            follow.minDistance = followRange;
            follow.maxDistance = float.PositiveInfinity;
            follow.moveTargetType = AISkillDriver.TargetType.CurrentLeader;
            follow.activationRequiresTargetLoS = false;
            follow.activationRequiresAimConfirmation = false;
            follow.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            follow.moveInputScale = 1f;
            follow.aimType = AISkillDriver.AimType.MoveDirection;
            follow.shouldSprint = true;
            follow.resetCurrentEnemyOnNextDriverSelection = true;

            // The catch-all driver, since its range has no limit; it stops movement near the
            // leader.
            var idle = masterPrefab.AddComponent<AISkillDriver>();
            idle.customName = "Idle";
            idle.skillSlot = SkillSlot.None;
            idle.minDistance = 0f;
            idle.maxDistance = float.PositiveInfinity;
            idle.moveTargetType = AISkillDriver.TargetType.CurrentLeader;
            idle.activationRequiresTargetLoS = false;
            idle.activationRequiresAimConfirmation = false;
            idle.movementType = AISkillDriver.MovementType.Stop;
            idle.resetCurrentEnemyOnNextDriverSelection = true;
            idle.aimType = AISkillDriver.AimType.AtMoveTarget;
        }

        /// <summary>
        /// Clears the array, then walks every master owned by owner that has SEAFSquadMember and a
        /// living body. With an array, each kit is counted once. For example, two living Riflemen
        /// and a Medic give 2. Kits outside the array are ignored. With a null array, every living
        /// member counts. A null owner returns 0.
        /// </summary>
        public static int AliveKits(CharacterMaster owner, bool[] alive)
        {
            int aliveCount = 0;
            if (alive != null)
                for (int k = 0; k < alive.Length; k++) alive[k] = false;
            if (owner == null) return 0;
            foreach (var m in CharacterMaster.readOnlyInstancesList)
            {
                if (m == null || m.minionOwnership == null || m.minionOwnership.ownerMaster != owner)
                    continue;
                if (m.GetComponent<SEAFSquadMember>() == null) continue;
                var body = m.GetBody();
                if (body == null || !body.healthComponent || !body.healthComponent.alive)
                    continue;
                int ki = (byte)m.GetComponent<SEAFSquadMember>().kit;
                if (alive != null && ki >= 0 && ki < alive.Length && !alive[ki]) { alive[ki] = true; aliveCount++; }
                else if (alive == null) aliveCount++;
            }
            return aliveCount;
        }

        public static bool SquadFull(CharacterMaster owner)
        {
            // True only when 4 distinct kits are alive, because duplicates of one kit count once.
            return AliveKits(owner, new bool[4]) >= 4;
        }

        public static void CopyItems(CharacterMaster trooper, CharacterMaster owner)
        {
            // Quietly does nothing if either master or either inventory is missing.
            if (trooper == null || owner == null || trooper.inventory == null || owner.inventory == null) return;
            trooper.inventory.CopyItemsFrom(owner.inventory, Inventory.defaultItemCopyFilterDelegate);
        }

        /// <summary>
        /// Runs before the summoned body spawns, so the master builds the kit's body rather than
        /// the base body.
        /// </summary>
        static System.Action<CharacterMaster> kitSetup(SEAFKit kit)
        {
            return (m) =>
            {
                m.bodyPrefab = BodyFor(kit);
                var sm = m.GetComponent<SEAFSquadMember>();
                if (sm != null) sm.kit = kit;
            };
        }

        /// <summary>
        /// Returns null if Init has not built the master. The spawn ignores the team member limit
        /// and takes the ambient level rather than the summoner's level.
        /// </summary>
        public static CharacterMaster Summon(GameObject summonerBodyObject, Vector3 position, Quaternion rotation, SEAFKit kit = SEAFKit.Rifleman)
        {
            if (masterPrefab == null) return null;
            return new MasterSummon()
            {
                masterPrefab = masterPrefab,
                position = position,
                rotation = rotation,
                summonerBodyObject = summonerBodyObject,
                ignoreTeamMemberLimit = true,
                useAmbientLevel = true,
                preSpawnSetupCallback = kitSetup(kit),
            }.Perform();
        }
    }
}
