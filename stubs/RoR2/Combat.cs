// Stand-in for the game's RoR2 API (damage, attacks, teams, buffs, dots): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public partial class DamageInfo
    {
        public float damage;
        public bool crit;
        public GameObject attacker;
        public GameObject inflictor;
        public Vector3 position;
        public Vector3 force;
        public bool rejected;
        public ProcChainMask procChainMask;
        public float procCoefficient = 1f;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public DotController.DotIndex dotIndex = DotController.DotIndex.None;
    }

    public partial class DamageReport
    {
        public DamageInfo damageInfo;
        public HealthComponent victim;
        public CharacterBody victimBody;
        public CharacterMaster victimMaster;
        public TeamIndex victimTeamIndex;
        public bool victimIsBoss;
        public GameObject attacker;
        public CharacterBody attackerBody;
        public CharacterMaster attackerMaster;
        public CharacterMaster attackerOwnerMaster;
        public float damageDealt;
        public float combinedHealthBeforeDamage;
        public DotController.DotIndex dotType = DotController.DotIndex.None;

        public bool isFallDamage => damageInfo != null && (damageInfo.damageType.damageType & DamageType.FallDamage) != 0;

        public DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt, float combinedHealthBeforeDamage)
        {
            this.damageInfo = damageInfo;
            this.victim = victim;
            this.damageDealt = damageDealt;
            this.combinedHealthBeforeDamage = combinedHealthBeforeDamage;
            if (damageInfo != null)
            {
                dotType = damageInfo.dotIndex;
                attacker = damageInfo.attacker;
            }
            victimBody = victim ? victim.body : null;
            if (victimBody)
            {
                victimMaster = victimBody.master;
                victimIsBoss = victimBody.isBoss;
                victimTeamIndex = victimBody.teamComponent ? victimBody.teamComponent.teamIndex : TeamIndex.None;
            }
            attackerBody = attacker ? attacker.GetComponent<CharacterBody>() : null;
            if (attackerBody)
            {
                attackerMaster = attackerBody.master;
                if (attackerMaster && attackerMaster.minionOwnership)
                {
                    attackerOwnerMaster = attackerMaster.minionOwnership.ownerMaster;
                }
            }
        }
    }

    [Flags]
    public enum DamageType : uint
    {
        Generic = 0,
        Stun1s = 1u << 5,
        IgniteOnHit = 1u << 7,
        FallDamage = 1u << 16,
    }

    [Flags]
    public enum DamageSource
    {
        NoneSpecified = 0,
        Primary = 1,
        Secondary = 2,
        Special = 8,
    }

    public partial struct DamageTypeCombo
    {
        public DamageType damageType;
        public DamageSource damageSource;

        public static DamageTypeCombo GenericPrimary => new DamageTypeCombo { damageSource = DamageSource.Primary };
        public static DamageTypeCombo GenericSecondary => new DamageTypeCombo { damageSource = DamageSource.Secondary };
        public static DamageTypeCombo GenericSpecial => new DamageTypeCombo { damageSource = DamageSource.Special };

        public static implicit operator DamageTypeCombo(DamageType damageType)
        {
            return new DamageTypeCombo { damageType = damageType };
        }
    }

    public enum DamageColorIndex : byte
    {
        Default,
        Bleed,
        Item = 4,
    }

    public partial struct ProcChainMask
    {
        public uint mask;
    }

    public partial class BlastAttack
    {
        public enum FalloffModel
        {
            None,
            Linear,
            SweetSpot,
        }

        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public Vector3 position;
        public float radius;
        public FalloffModel falloffModel = FalloffModel.Linear;
        public float baseDamage;
        public float baseForce;
        public Vector3 bonusForce;
        public bool crit;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public float procCoefficient = 1f;
        public ProcChainMask procChainMask;

        // Damages every living body within radius that the splash rules allow.
        public void Fire()
        {
            foreach (CharacterBody body in new List<CharacterBody>(CharacterBody.readOnlyInstancesList))
            {
                if (!body || !body.healthComponent || !body.healthComponent.alive)
                {
                    continue;
                }
                float distance = (body.corePosition - position).magnitude;
                if (distance > radius || !FriendlyFireManager.ShouldSplashHitProceed(body.healthComponent, teamIndex))
                {
                    continue;
                }
                float t = radius > 0f ? Mathf.Clamp01(distance / radius) : 0f;
                float falloff = falloffModel == FalloffModel.Linear ? 1f - t : falloffModel == FalloffModel.SweetSpot ? (t < 0.25f ? 1f : 0.5f) : 1f;
                Vector3 away = distance > 0.01f ? (body.corePosition - position) / distance : Vector3.up;
                body.healthComponent.TakeDamage(new DamageInfo
                {
                    attacker = attacker,
                    inflictor = inflictor,
                    position = body.corePosition,
                    damage = baseDamage * falloff,
                    crit = crit,
                    force = away * baseForce * falloff + bonusForce,
                    damageType = damageType,
                    damageColorIndex = damageColorIndex,
                    procCoefficient = procCoefficient,
                    procChainMask = procChainMask,
                });
            }
        }
    }

    public partial class BulletAttack
    {
        public enum FalloffModel
        {
            None,
            DefaultBullet,
        }

        public partial class BulletHit
        {
            public Vector3 direction;
            public Vector3 point;
            public float distance;
            public Collider collider;
            public HurtBox hitHurtBox;
        }

        public delegate bool HitCallback(BulletAttack bulletAttack, ref BulletHit hitInfo);

        public static readonly HitCallback defaultHitCallback = (BulletAttack bulletAttack, ref BulletHit hitInfo) => hitInfo != null && hitInfo.hitHurtBox == null;

        public GameObject owner;
        public GameObject weapon;
        public Vector3 origin;
        public Vector3 aimVector;
        public float minSpread;
        public float maxSpread;
        public float spreadPitchScale = 1f;
        public float spreadYawScale = 1f;
        public uint bulletCount = 1;
        public float damage = 1f;
        public float force;
        public float procCoefficient = 1f;
        public ProcChainMask procChainMask;
        public bool isCrit;
        public float radius;
        public float maxDistance = 200f;
        public bool smartCollision;
        public bool sniper;
        public string muzzleName = "";
        public GameObject tracerEffectPrefab;
        public GameObject hitEffectPrefab;
        public LayerMask hitMask;
        public LayerMask stopperMask;
        public QueryTriggerInteraction queryTriggerInteraction;
        public FalloffModel falloffModel = FalloffModel.DefaultBullet;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public HitCallback hitCallback = defaultHitCallback;

        public void Fire()
        {
        }
    }

    public partial class GlobalEventManager : MonoBehaviour
    {
        public static event Action<DamageReport> onServerDamageDealt;
        public static event Action<DamageReport> onCharacterDeathServer;
        public static event Action<Interactor, IInteractable, GameObject> OnInteractionsGlobal;

        public static void RaiseServerDamageDealt(DamageReport report)
        {
            onServerDamageDealt?.Invoke(report);
        }

        public static void RaiseCharacterDeathServer(DamageReport report)
        {
            onCharacterDeathServer?.Invoke(report);
        }

        public static void RaiseInteraction(Interactor interactor, IInteractable interactable, GameObject interactableObject)
        {
            OnInteractionsGlobal?.Invoke(interactor, interactable, interactableObject);
        }
    }

    public enum TeamIndex : sbyte
    {
        None = -1,
        Neutral,
        Player,
        Monster,
        Lunar,
        Void,
        Count,
    }

    public partial class TeamComponent : NetworkBehaviour
    {
        private static readonly List<TeamComponent>[] teamsList = MakeTeamLists();
        private static readonly ReadOnlyCollection<TeamComponent>[] readonlyTeamsList = MakeReadOnly();

        private TeamIndex _teamIndex = TeamIndex.None;
        private bool registered;

        public CharacterBody body => GetComponent<CharacterBody>();

        public TeamIndex teamIndex
        {
            get
            {
                return _teamIndex;
            }
            set
            {
                if (registered)
                {
                    Unregister();
                    _teamIndex = value;
                    Register();
                }
                else
                {
                    _teamIndex = value;
                }
            }
        }

        private static List<TeamComponent>[] MakeTeamLists()
        {
            List<TeamComponent>[] lists = new List<TeamComponent>[(int)TeamIndex.Count];
            for (int i = 0; i < lists.Length; i++)
            {
                lists[i] = new List<TeamComponent>();
            }
            return lists;
        }

        private static ReadOnlyCollection<TeamComponent>[] MakeReadOnly()
        {
            ReadOnlyCollection<TeamComponent>[] r = new ReadOnlyCollection<TeamComponent>[teamsList.Length];
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = new ReadOnlyCollection<TeamComponent>(teamsList[i]);
            }
            return r;
        }

        public static ReadOnlyCollection<TeamComponent> GetTeamMembers(TeamIndex teamIndex)
        {
            int i = (int)teamIndex;
            return i >= 0 && i < readonlyTeamsList.Length ? readonlyTeamsList[i] : new ReadOnlyCollection<TeamComponent>(new List<TeamComponent>());
        }

        public static TeamIndex GetObjectTeam(GameObject gameObject)
        {
            TeamComponent t = gameObject ? gameObject.GetComponent<TeamComponent>() : null;
            return t ? t.teamIndex : TeamIndex.None;
        }

        private void Register()
        {
            int i = (int)_teamIndex;
            if (i >= 0 && i < teamsList.Length)
            {
                teamsList[i].Add(this);
            }
        }

        private void Unregister()
        {
            int i = (int)_teamIndex;
            if (i >= 0 && i < teamsList.Length)
            {
                teamsList[i].Remove(this);
            }
        }

        protected virtual void OnEnable()
        {
            registered = true;
            Register();
        }

        protected virtual void OnDisable()
        {
            Unregister();
            registered = false;
        }
    }

    public partial class TeamFilter : NetworkBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;
    }

    public partial struct TeamMask
    {
        public byte a;

        public static TeamMask GetUnprotectedTeams(TeamIndex teamIndex)
        {
            TeamMask mask = new TeamMask { a = (byte)((1 << (int)TeamIndex.Count) - 1) };
            if (teamIndex >= 0 && teamIndex < TeamIndex.Count)
            {
                mask.a &= (byte)~(1 << (int)teamIndex);
            }
            return mask;
        }

        public bool HasTeam(TeamIndex teamIndex)
        {
            return teamIndex >= 0 && teamIndex < TeamIndex.Count && (a & (1 << (int)teamIndex)) != 0;
        }
    }

    public static partial class FriendlyFireManager
    {
        public static bool friendlyFireEnabled;

        public static bool ShouldDirectHitProceed(HealthComponent victim, TeamIndex attackerTeamIndex)
        {
            return global::On.RoR2.FriendlyFireManager.Run_ShouldDirectHitProceed(
                (v, t) => friendlyFireEnabled || !v || !v.body || !v.body.teamComponent || v.body.teamComponent.teamIndex != t,
                victim, attackerTeamIndex);
        }

        public static bool ShouldSplashHitProceed(HealthComponent victim, TeamIndex attackerTeamIndex)
        {
            return global::On.RoR2.FriendlyFireManager.Run_ShouldSplashHitProceed(
                (v, t) => friendlyFireEnabled || !v || !v.body || !v.body.teamComponent || v.body.teamComponent.teamIndex != t,
                victim, attackerTeamIndex);
        }
    }

    public partial class BuffDef : ScriptableObject
    {
        public BuffIndex buffIndex = BuffIndex.None;
        public Sprite iconSprite;
        public Color buffColor = Color.white;
        public bool canStack;
        public bool isDebuff;
    }

    public enum BuffIndex
    {
        None = -1,
    }

    public partial class BuffWard : NetworkBehaviour
    {
        public float radius;
        public float interval = 1f;
        public BuffDef buffDef;
        public float buffDuration;
        public bool expires;
        public bool invertTeamFilter;
        public float expireDuration;
    }

    public partial class HealingWard : NetworkBehaviour
    {
        public float radius;
        public float interval = 1f;
        public float healFraction;
    }

    public partial class DotController : NetworkBehaviour
    {
        public enum DotIndex
        {
            None = -1,
            Bleed,
            Burn,
            Helfire,
            PercentBurn,
            Poison,
            Blight,
            SuperBleed,
            StrongerBurn,
            Fracture,
            LunarRuin,
            Count,
        }

        public delegate void OnDotInflictedServerGlobalDelegate(DotController dotController, ref InflictDotInfo inflictDotInfo);

        public static event OnDotInflictedServerGlobalDelegate onDotInflictedServerGlobal;

        public GameObject victimObject;
        private readonly List<DotIndex> activeDots = new List<DotIndex>();

        public static DotController FindDotController(GameObject victimObject)
        {
            return victimObject ? victimObject.GetComponent<DotController>() : null;
        }

        public static void InflictDot(ref InflictDotInfo inflictDotInfo)
        {
            if (!inflictDotInfo.victimObject)
            {
                return;
            }
            DotController controller = FindDotController(inflictDotInfo.victimObject);
            if (!controller)
            {
                controller = inflictDotInfo.victimObject.AddComponent<DotController>();
                controller.victimObject = inflictDotInfo.victimObject;
            }
            controller.activeDots.Add(inflictDotInfo.dotIndex);
            onDotInflictedServerGlobal?.Invoke(controller, ref inflictDotInfo);
        }

        public bool HasDotActive(DotIndex dotIndex)
        {
            return activeDots.Contains(dotIndex);
        }
    }

    public partial struct InflictDotInfo
    {
        public GameObject victimObject;
        public GameObject attackerObject;
        public DotController.DotIndex dotIndex;
        public float duration;
    }

    public partial class BullseyeSearch
    {
        public enum SortMode
        {
            None,
            Distance,
        }

        public Vector3 searchOrigin;
        public Vector3 searchDirection;
        public float maxDistanceFilter = float.PositiveInfinity;
        public TeamMask teamMaskFilter;
        public bool filterByLoS = true;
        public bool filterByDistinctEntity;
        public SortMode sortMode = SortMode.Distance;

        private readonly List<HurtBox> candidates = new List<HurtBox>();

        public void RefreshCandidates()
        {
            candidates.Clear();
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (!body || !body.healthComponent || !body.healthComponent.alive || !body.hurtBoxGroup || !body.hurtBoxGroup.mainHurtBox)
                {
                    continue;
                }
                TeamIndex team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
                if (!teamMaskFilter.HasTeam(team))
                {
                    continue;
                }
                float d = (body.corePosition - searchOrigin).magnitude;
                if (d > maxDistanceFilter)
                {
                    continue;
                }
                candidates.Add(body.hurtBoxGroup.mainHurtBox);
            }
            if (sortMode == SortMode.Distance)
            {
                candidates.Sort((x, y) => (x.transform.position - searchOrigin).sqrMagnitude.CompareTo((y.transform.position - searchOrigin).sqrMagnitude));
            }
        }

        public IEnumerable<HurtBox> GetResults()
        {
            return candidates.ToArray();
        }
    }

    public static partial class LayerIndex
    {
        public static partial class CommonMasks
        {
            public static readonly LayerMask bullet = (1 << 0) | (1 << 8) | (1 << 11);
        }

        public static readonly LayerIndex.Layer defaultLayer = new Layer(0);
        public static readonly LayerIndex.Layer ragdoll = new Layer(8);
        public static readonly LayerIndex.Layer world = new Layer(11);
        public static readonly LayerIndex.Layer entityPrecise = new Layer(13);
        public static readonly LayerIndex.Layer debris = new Layer(14);
        public static readonly LayerIndex.Layer projectile = new Layer(15);
        public static readonly LayerIndex.Layer pickups = new Layer(16);

        public partial struct Layer
        {
            public int intVal;

            public Layer(int intVal)
            {
                this.intVal = intVal;
            }

            public LayerMask mask => 1 << intVal;
        }
    }
}
