// Stand-in for the game's RoR2 API (run, stage, scenes, difficulty, rules, users, camera, interactables): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public partial class Run : NetworkBehaviour
    {
        public static Run instance;

        public static event Action<Run> onRunStartGlobal;
        public static event Action<Run> onRunDestroyGlobal;
        public static event Action<Run, RunReport> onClientGameOverGlobal;

        public ulong seed;
        public int stageClearCount;
        public float fixedTime;
        public RuleBook ruleBook = new RuleBook();
        public Xoroshiro128Plus treasureRng = new Xoroshiro128Plus(0);
        public List<PickupIndex> availableTier1DropList = new List<PickupIndex>();
        public List<PickupIndex> availableTier2DropList = new List<PickupIndex>();
        public List<PickupIndex> availableTier3DropList = new List<PickupIndex>();

        public float time => fixedTime;

        protected virtual void Start()
        {
            instance = this;
            treasureRng = new Xoroshiro128Plus(seed);
            onRunStartGlobal?.Invoke(this);
        }

        protected virtual void FixedUpdate()
        {
            fixedTime += Time.fixedDeltaTime;
        }

        protected virtual void OnDestroy()
        {
            onRunDestroyGlobal?.Invoke(this);
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Host: starts a run with one local player playing the survivor. The run before it ends
        /// (Destroy: onRunDestroyGlobal; the player's old master and body go too). The Run object
        /// (with a RunArtifactManager) is Run.instance at once; its onRunStartGlobal comes on the
        /// next StandInLoop.Step. The player: the first local user (made if there is none, with a
        /// UserProfile and a Rewired player), its NetworkUser (bodyIndexPreference = the
        /// survivor's body), and a player master (CharacterMaster, Inventory, PingerController,
        /// PlayerCharacterMasterController, PlayerStatsComponent; team Player) whose bodyPrefab is
        /// the survivor's body. Spawn the body with
        /// LocalUserManager.GetFirstLocalUser().cachedMaster.SpawnBody(position, rotation).
        /// </summary>
        public static Run StartRun(SurvivorDef survivorDef, ulong runSeed = 0)
        {
            LocalUser localUser = LocalUserManager.GetFirstLocalUser();
            if (localUser == null)
            {
                localUser = LocalUserManager.SignIn(new UserProfile());
            }
            NetworkUser networkUser = localUser.currentNetworkUser;
            if (instance)
            {
                Destroy(instance.gameObject);
            }
            if (networkUser && networkUser.master)
            {
                if (networkUser.master.bodyInstanceObject)
                {
                    Destroy(networkUser.master.bodyInstanceObject);
                }
                Destroy(networkUser.master.gameObject);
                localUser.cachedBody = null;
            }

            GameObject runObject = new GameObject("Run");
            runObject.SetActive(false);
            Run run = runObject.AddComponent<Run>();
            runObject.AddComponent<RunArtifactManager>();
            run.seed = runSeed;
            runObject.SetActive(true);
            instance = run;

            if (!networkUser)
            {
                networkUser = new GameObject("NetworkUser", typeof(NetworkIdentity)).AddComponent<NetworkUser>();
                networkUser.localUser = localUser;
                networkUser.userName = localUser.userProfile != null && localUser.userProfile.name != null ? localUser.userProfile.name : "";
                localUser.currentNetworkUser = networkUser;
            }
            networkUser.bodyIndexPreference = survivorDef ? BodyCatalog.FindBodyIndex(survivorDef.bodyPrefab) : BodyIndex.None;

            GameObject masterObject = new GameObject("PlayerMaster");
            masterObject.SetActive(false);
            CharacterMaster master = masterObject.AddComponent<CharacterMaster>();
            masterObject.AddComponent<Inventory>();
            masterObject.AddComponent<PingerController>();
            PlayerCharacterMasterController controller = masterObject.AddComponent<PlayerCharacterMasterController>();
            masterObject.AddComponent<RoR2.Stats.PlayerStatsComponent>();
            master.teamIndex = TeamIndex.Player;
            master.bodyPrefab = survivorDef ? survivorDef.bodyPrefab : null;
            masterObject.SetActive(true);
            controller.networkUser = networkUser;
            networkUser.master = master;
            return run;
        }

        // Host: end the run for the clients (raises onClientGameOverGlobal).
        public void BeginGameOver(GameEndingDef gameEndingDef)
        {
            RunReport report = new RunReport { gameEnding = gameEndingDef, ruleBook = ruleBook };
            onClientGameOverGlobal?.Invoke(this, report);
        }
    }

    public partial class InfiniteTowerRun : Run
    {
    }

    public partial class RunReport
    {
        public GameEndingDef gameEnding;
        public RuleBook ruleBook;
    }

    public partial class GameEndingDef : ScriptableObject
    {
        public bool isWin;
    }

    public partial class RuleBook
    {
        public DifficultyIndex difficulty = DifficultyIndex.Normal;

        public DifficultyIndex FindDifficulty()
        {
            // This stub returns a plain field that callers set directly, unlike the game, where
            // the difficulty is found among the rule book's chosen rules.
            return difficulty;
        }
    }

    public partial class Stage : NetworkBehaviour
    {
        public static Stage instance;

        public static event Action<Stage> onStageStartGlobal;


        protected virtual void Start()
        {
            instance = this;
            onStageStartGlobal?.Invoke(this);
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }

    public partial class SceneDef : ScriptableObject
    {
        public string baseSceneNameOverride;
        public string cachedName;

        public string baseSceneName => !string.IsNullOrEmpty(baseSceneNameOverride) ? baseSceneNameOverride : cachedName;
    }

    public static partial class SceneCatalog
    {
        // Host: the scene the game is on.
        public static SceneDef currentSceneDef;

        public static SceneDef GetSceneDefForCurrentScene()
        {
            return currentSceneDef;
        }
    }

    public enum DifficultyIndex
    {
        Invalid = -1,
        Easy,
        Normal,
        Hard,
        Eclipse1,
        Eclipse2,
        Eclipse3,
        Eclipse4,
        Eclipse5,
        Eclipse6,
        Eclipse7,
        Eclipse8,
        Count,
    }

    public partial class DifficultyDef
    {
        public float scalingValue;
        public string nameToken;
        public bool countsAsHardMode;

        public DifficultyDef(float scalingValue, string nameToken, bool countsAsHardMode)
        {
            this.scalingValue = scalingValue;
            this.nameToken = nameToken;
            this.countsAsHardMode = countsAsHardMode;
        }
    }

    public static partial class DifficultyCatalog
    {
        public static readonly List<DifficultyDef> difficultyDefs = new List<DifficultyDef>
        {
            new DifficultyDef(1f, "DIFFICULTY_EASY_NAME", false),
            new DifficultyDef(2f, "DIFFICULTY_NORMAL_NAME", false),
            new DifficultyDef(3f, "DIFFICULTY_HARD_NAME", true),
            new DifficultyDef(3f, "ECLIPSE_1_NAME", true),
            new DifficultyDef(3f, "ECLIPSE_2_NAME", true),
            new DifficultyDef(3f, "ECLIPSE_3_NAME", true),
            new DifficultyDef(3f, "ECLIPSE_4_NAME", true),
            new DifficultyDef(3f, "ECLIPSE_5_NAME", true),
            new DifficultyDef(3f, "ECLIPSE_6_NAME", true),
            new DifficultyDef(3f, "ECLIPSE_7_NAME", true),
            new DifficultyDef(3f, "ECLIPSE_8_NAME", true),
        };

        public static DifficultyDef GetDifficultyDef(DifficultyIndex difficultyIndex)
        {
            int i = (int)difficultyIndex;
            return i >= 0 && i < difficultyDefs.Count ? difficultyDefs[i] : null;
        }
    }

    public partial class RunArtifactManager : NetworkBehaviour
    {
        public static RunArtifactManager instance;

        public static event Action<RunArtifactManager, ArtifactDef> onArtifactEnabledGlobal;
        public static event Action<RunArtifactManager, ArtifactDef> onArtifactDisabledGlobal;

        private readonly HashSet<ArtifactDef> enabledArtifacts = new HashSet<ArtifactDef>();

        protected virtual void OnEnable()
        {
            instance = this;
        }

        protected virtual void OnDisable()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public bool IsArtifactEnabled(ArtifactDef artifactDef)
        {
            return artifactDef && enabledArtifacts.Contains(artifactDef);
        }

        public void SetArtifactEnabled(ArtifactDef artifactDef, bool newEnabled)
        {
            if (!artifactDef)
            {
                return;
            }
            if (newEnabled && enabledArtifacts.Add(artifactDef))
            {
                onArtifactEnabledGlobal?.Invoke(this, artifactDef);
            }
            else if (!newEnabled && enabledArtifacts.Remove(artifactDef))
            {
                onArtifactDisabledGlobal?.Invoke(this, artifactDef);
            }
        }
    }

    public partial class ArtifactDef : ScriptableObject
    {
        public string cachedName;
        public string nameToken;
        public string descriptionToken;
        public Sprite smallIconSelectedSprite;
        public Sprite smallIconDeselectedSprite;
    }

    public partial class RuleChoiceDef
    {
        public DifficultyIndex difficultyIndex = DifficultyIndex.Invalid;
    }

    public static partial class RuleCatalog
    {
        public static readonly List<RuleChoiceDef> allChoicesDefs = new List<RuleChoiceDef>();

        public static int choiceCount => allChoicesDefs.Count;

        public static RuleChoiceDef GetChoiceDef(int ruleChoiceIndex)
        {
            return ruleChoiceIndex >= 0 && ruleChoiceIndex < allChoicesDefs.Count ? allChoicesDefs[ruleChoiceIndex] : null;
        }
    }

    public partial class UnlockableDef : ScriptableObject
    {
        public string cachedName;
        public string nameToken;
        public Sprite achievementIcon;
        public Func<string> getHowToUnlockString = () => "";
    }

    public partial class Loadout
    {
        public partial class BodyLoadoutManager
        {
            private readonly Dictionary<KeyValuePair<BodyIndex, int>, uint> variants = new Dictionary<KeyValuePair<BodyIndex, int>, uint>();

            public uint GetSkillVariant(BodyIndex bodyIndex, int skillSlot)
            {
                return variants.TryGetValue(new KeyValuePair<BodyIndex, int>(bodyIndex, skillSlot), out uint v) ? v : DefaultSkillVariant(bodyIndex, skillSlot);
            }

            // Whether the loadout names a variant for the slot (GetSkillVariant gives the default when not).
            internal bool TryGetSkillVariant(BodyIndex bodyIndex, int skillSlot, out uint skillVariant)
            {
                return variants.TryGetValue(new KeyValuePair<BodyIndex, int>(bodyIndex, skillSlot), out skillVariant);
            }

            public void SetSkillVariant(BodyIndex bodyIndex, int skillSlot, uint skillVariant)
            {
                variants[new KeyValuePair<BodyIndex, int>(bodyIndex, skillSlot)] = skillVariant;
            }

            public void Copy(BodyLoadoutManager dest)
            {
                dest.variants.Clear();
                foreach (KeyValuePair<KeyValuePair<BodyIndex, int>, uint> kv in variants)
                {
                    dest.variants[kv.Key] = kv.Value;
                }
            }
        }

        public readonly BodyLoadoutManager bodyLoadoutManager = new BodyLoadoutManager();

        public void Copy(Loadout dest)
        {
            bodyLoadoutManager.Copy(dest.bodyLoadoutManager);
        }
    }

    public partial class UserProfile
    {
        public static event Action<UserProfile> onLoadoutChangedGlobal;

        public string name;
        public readonly Loadout loadout = new Loadout();
        public readonly HashSet<UnlockableDef> unlockables = new HashSet<UnlockableDef>();
        public readonly HashSet<string> viewedViewables = new HashSet<string>();

        public void CopyLoadout(Loadout dest)
        {
            loadout.Copy(dest);
        }

        public void SetLoadout(Loadout newLoadout)
        {
            newLoadout.Copy(loadout);
            onLoadoutChangedGlobal?.Invoke(this);
        }

        public bool HasUnlockable(UnlockableDef unlockableDef)
        {
            return !unlockableDef || unlockables.Contains(unlockableDef);
        }

        public bool HasViewedViewable(string viewableName)
        {
            return viewedViewables.Contains(viewableName);
        }
    }

    public static partial class ViewableTrigger
    {
        // Marks the viewable as seen on every local user's profile.
        public static void TriggerView(string viewableName)
        {
            if (string.IsNullOrEmpty(viewableName))
            {
                return;
            }
            foreach (LocalUser user in LocalUserManager.localUsersList)
            {
                if (user != null && user.userProfile != null)
                {
                    user.userProfile.viewedViewables.Add(viewableName);
                }
            }
        }
    }

    public partial class LocalUser
    {
        public UserProfile userProfile = new UserProfile();
        public NetworkUser currentNetworkUser;

        public CharacterMaster cachedMaster => currentNetworkUser ? currentNetworkUser.master : null;
        public Rewired.Player inputPlayer;

        public event Action onBodyChanged;

        private CharacterBody _cachedBody;

        public CharacterBody cachedBody
        {
            get
            {
                return _cachedBody;
            }
            set
            {
                // By reference: a body already destroyed, then cleared, is still a change.
                if (!ReferenceEquals(_cachedBody, value))
                {
                    _cachedBody = value;
                    onBodyChanged?.Invoke();
                }
            }
        }
    }

    public static partial class LocalUserManager
    {
        public static readonly List<LocalUser> localUsersList = new List<LocalUser>();

        public static LocalUser GetFirstLocalUser()
        {
            return localUsersList.Count > 0 ? localUsersList[0] : null;
        }
    }

    public partial class NetworkUser : NetworkBehaviour
    {
        private static readonly List<NetworkUser> instancesList = new List<NetworkUser>();
        public static readonly ReadOnlyCollection<NetworkUser> readOnlyInstancesList = new ReadOnlyCollection<NetworkUser>(instancesList);

        public LocalUser localUser;
        public CharacterMaster master;
        public string userName = "";
        public uint lunarCoins;
        public BodyIndex bodyIndexPreference = BodyIndex.None;

        public CharacterMaster cachedMaster => master;

        protected virtual void OnEnable()
        {
            instancesList.Add(this);
        }

        protected virtual void OnDisable()
        {
            instancesList.Remove(this);
        }

        public CharacterBody GetCurrentBody()
        {
            return master ? master.GetBody() : null;
        }

        public void DeductLunarCoins(uint count)
        {
            lunarCoins = count > lunarCoins ? 0u : lunarCoins - count;
        }
    }

    public partial class CameraRigController : MonoBehaviour
    {
        private static readonly List<CameraRigController> instancesList = new List<CameraRigController>();
        public static readonly ReadOnlyCollection<CameraRigController> readOnlyInstancesList = new ReadOnlyCollection<CameraRigController>(instancesList);

        public static event Action<CameraRigController, GameObject> onCameraTargetChanged;

        public Camera sceneCam;
        public float fadeStartDistance = 1f;
        public float fadeEndDistance = 4f;

        private GameObject _target;

        public GameObject target
        {
            get
            {
                return _target;
            }
            set
            {
                if (_target != value)
                {
                    _target = value;
                    onCameraTargetChanged?.Invoke(this, value);
                }
            }
        }

        protected virtual void OnEnable()
        {
            instancesList.Add(this);
        }

        protected virtual void OnDisable()
        {
            instancesList.Remove(this);
        }
    }

    public partial struct BlendableFloat
    {
        public float value;
        public float alpha;

        public static implicit operator BlendableFloat(float value)
        {
            return new BlendableFloat { value = value, alpha = 1f };
        }
    }

    public partial struct BlendableVector3
    {
        public Vector3 value;
        public float alpha;

        public static implicit operator BlendableVector3(Vector3 value)
        {
            return new BlendableVector3 { value = value, alpha = 1f };
        }
    }

    public partial struct CharacterCameraParamsData
    {
        public BlendableFloat pivotVerticalOffset;
        public BlendableVector3 idealLocalCameraPos;
        public BlendableFloat fov;
    }

    public partial class CameraTargetParams : MonoBehaviour
    {
        public partial struct CameraParamsOverrideHandle
        {
            public object target;

        }

        public partial struct CameraParamsOverrideRequest
        {
            public CharacterCameraParamsData cameraParamsData;
            public float priority;
        }

        private sealed partial class OverrideEntry
        {
            public CameraParamsOverrideRequest request;
        }

        public CharacterCameraParamsData cameraParams;
        private readonly List<OverrideEntry> overrides = new List<OverrideEntry>();

        public CameraParamsOverrideHandle AddParamsOverride(CameraParamsOverrideRequest request, float transitionDuration = 0.2f)
        {
            OverrideEntry entry = new OverrideEntry { request = request };
            overrides.Add(entry);
            // The transitionDuration argument is ignored in this stub, while the game eases an
            // override in and out over that time.
            overrides.Sort((a, b) => a.request.priority.CompareTo(b.request.priority));
            return new CameraParamsOverrideHandle { target = entry };
        }

        public CameraParamsOverrideHandle RemoveParamsOverride(CameraParamsOverrideHandle handle, float transitionDuration = 0.2f)
        {
            overrides.Remove(handle.target as OverrideEntry);
            return default(CameraParamsOverrideHandle);
        }

        public void CalcParams(out CharacterCameraParamsData calculatedParams)
        {
            calculatedParams = cameraParams;
            // Each override whose alpha is above zero replaces the value outright, and overrides
            // are sorted by ascending priority, so the highest priority wins. The game instead
            // blends values by their alpha.
            foreach (OverrideEntry e in overrides)
            {
                Blend(e.request.cameraParamsData.pivotVerticalOffset, ref calculatedParams.pivotVerticalOffset);
                Blend(e.request.cameraParamsData.fov, ref calculatedParams.fov);
                if (e.request.cameraParamsData.idealLocalCameraPos.alpha > 0f)
                {
                    calculatedParams.idealLocalCameraPos = e.request.cameraParamsData.idealLocalCameraPos;
                }
            }
        }

        private static void Blend(BlendableFloat src, ref BlendableFloat dest)
        {
            if (src.alpha > 0f)
            {
                dest = src;
            }
        }
    }

    public partial class HoldoutZoneController : NetworkBehaviour
    {
        public delegate void CalcChargeRateDelegate(ref float rate);

        public event CalcChargeRateDelegate calcChargeRate;

        public float currentRadius = 10f;
        public float baseChargeDuration = 90f;
        public float charge;

        protected virtual void Awake()
        {
            global::On.RoR2.HoldoutZoneController.Run_Awake(s => { }, this);
        }

        protected virtual void FixedUpdate()
        {
            if (!NetworkServer.active || baseChargeDuration <= 0f)
            {
                return;
            }
            // The charge rate is fixed at one full charge per baseChargeDuration seconds, whoever
            // stands in the radius. In the game the zone charges only while players are inside it.
            float rate = 1f / baseChargeDuration;
            calcChargeRate?.Invoke(ref rate);
            charge = Mathf.Clamp01(charge + rate * Time.fixedDeltaTime);
        }

        public bool IsBodyInChargingRadius(CharacterBody body)
        {
            return body && (body.corePosition - transform.position).sqrMagnitude <= currentRadius * currentRadius;
        }
    }

    public partial class TeleporterInteraction : NetworkBehaviour
    {
        public static TeleporterInteraction instance;

        public static event Action<TeleporterInteraction> onTeleporterBeginChargingGlobal;
        public static event Action<TeleporterInteraction> onTeleporterChargedGlobal;

        public bool isIdle = true;
        public BossGroup bossGroup;

        protected virtual void OnEnable()
        {
            instance = this;
        }

        protected virtual void OnDisable()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        // Host: move the teleporter through its states.
        public void BeginCharging()
        {
            isIdle = false;
            onTeleporterBeginChargingGlobal?.Invoke(this);
        }

        public void FinishCharging()
        {
            onTeleporterChargedGlobal?.Invoke(this);
        }
    }

    public partial class EscapeSequenceController : NetworkBehaviour
    {
        public double secondsRemaining;

        public void SetCountdownTime(double secondsRemaining)
        {
            global::On.RoR2.EscapeSequenceController.Run_SetCountdownTime((s, t) => s.secondsRemaining = t, this, secondsRemaining);
        }
    }

    public partial class GenericPickupController : NetworkBehaviour
    {
        public UniquePickup pickup;

        /// <summary>
        /// The body is empty in this stub, so no message goes out. In the game this sends the
        /// pickup notification to clients.
        /// </summary>
        public static void SendPickupMessage(CharacterMaster master, UniquePickup pickup)
        {
        }

        public void AttemptGrant(CharacterBody body)
        {
            global::On.RoR2.GenericPickupController.Run_AttemptGrant((s, b) =>
            {
                // This stub grants only items, one at a time, and leaves the pickup object in
                // place. The game also grants equipment and other pickup kinds, and removes the
                // pickup once it is granted.
                PickupDef def = PickupCatalog.GetPickupDef(s.pickup.pickupIndex);
                if (b && b.inventory && def != null && def.itemIndex != ItemIndex.None)
                {
                    b.inventory.GiveItemPermanent(def.itemIndex, 1);
                }
            }, this, body);
        }
    }

    public partial class MasterSummon
    {
        public GameObject masterPrefab;
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public GameObject summonerBodyObject;
        public bool ignoreTeamMemberLimit;
        public bool useAmbientLevel;
        public Action<CharacterMaster> preSpawnSetupCallback;

        public CharacterMaster Perform()
        {
            if (!masterPrefab)
            {
                return null;
            }
            // This stub ignores ignoreTeamMemberLimit and useAmbientLevel. In the game a summon is
            // refused when the team is full unless the limit is ignored, and the ambient level is
            // applied when asked for.
            GameObject go = UnityEngine.Object.Instantiate(masterPrefab, position, rotation);
            CharacterMaster master = go.GetComponent<CharacterMaster>();
            if (master && summonerBodyObject)
            {
                CharacterBody summoner = summonerBodyObject.GetComponent<CharacterBody>();
                if (summoner && summoner.teamComponent)
                {
                    master.teamIndex = summoner.teamComponent.teamIndex;
                }
                if (master.minionOwnership && summoner)
                {
                    master.minionOwnership.ownerMaster = summoner.master;
                }
            }
            if (master)
            {
                preSpawnSetupCallback?.Invoke(master);
                master.SpawnBody(position, rotation);
            }
            return master;
        }
    }
}
