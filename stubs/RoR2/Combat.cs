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

        // Damages, once each, every living health whose nearest target point (hurtbox, or core of a
        // body without hurtboxes) lies within radius of position, if the splash rules allow.
        // Falloff by that distance: Linear 1 - d/radius; SweetSpot 1 within half the radius, 1/4 beyond; None 1.
        public void Fire()
        {
            var nearest = new Dictionary<HealthComponent, float>();
            foreach (StandInCombat.Target target in StandInCombat.Targets())
            {
                float distance = (target.position - position).magnitude;
                if (distance <= radius && (!nearest.TryGetValue(target.health, out float d) || distance < d))
                {
                    nearest[target.health] = distance;
                }
            }
            foreach (KeyValuePair<HealthComponent, float> pair in nearest)
            {
                HealthComponent victim = pair.Key;
                if (!victim || !victim.alive || !FriendlyFireManager.ShouldSplashHitProceed(victim, teamIndex))
                {
                    continue;
                }
                float t = radius > 0f ? Mathf.Clamp01(pair.Value / radius) : 0f;
                float falloff = falloffModel == FalloffModel.Linear ? 1f - t : falloffModel == FalloffModel.SweetSpot ? (t <= 0.5f ? 1f : 0.25f) : 1f;
                Vector3 at = victim.body ? victim.body.corePosition : victim.transform.position;
                Vector3 away = at - position;
                away = away.sqrMagnitude > 0.0001f ? away.normalized : Vector3.up;
                DamageInfo damageInfo = new DamageInfo
                {
                    attacker = attacker,
                    inflictor = inflictor,
                    position = at,
                    damage = baseDamage * falloff,
                    crit = crit,
                    force = away * baseForce * falloff + bonusForce,
                    damageType = damageType,
                    damageColorIndex = damageColorIndex,
                    procCoefficient = procCoefficient,
                    procChainMask = procChainMask,
                };
                victim.TakeDamage(damageInfo);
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
            internal HealthComponent healthComponent;
        }

        public delegate bool HitCallback(BulletAttack bulletAttack, ref BulletHit hitInfo);

        // Damages what was hit (if the direct-hit rules allow) and stops the bullet there.
        public static readonly HitCallback defaultHitCallback = (BulletAttack bulletAttack, ref BulletHit hitInfo) => bulletAttack.DefaultHit(hitInfo);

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
        /// <summary>
        /// Neither effect prefab is read by this stub's Fire, so no tracer or impact effect is
        /// shown. The game spawns both for each bullet.
        /// </summary>
        public GameObject tracerEffectPrefab;
        public GameObject hitEffectPrefab;
        /// <summary>
        /// hitMask, stopperMask and queryTriggerInteraction are never read by this stub. Its
        /// targets come from StandInCombat whatever their layer, and no wall or terrain stops a
        /// bullet. The game raycasts against these masks, so world geometry blocks its shots.
        /// </summary>
        public LayerMask hitMask;
        public LayerMask stopperMask;
        public QueryTriggerInteraction queryTriggerInteraction;
        public FalloffModel falloffModel = FalloffModel.DefaultBullet;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public HitCallback hitCallback = defaultHitCallback;

        // Each bullet goes straight from origin along the aim (turned by a random spread between
        // minSpread and maxSpread degrees) up to maxDistance. Targets whose point lies within the
        // bullet's radius plus their own reach of that line are hit nearest first, each handed to
        // hitCallback; the bullet stops at the first hit for which it returns true. The owner is never hit.
        public void Fire()
        {
            HealthComponent ownHealth = owner ? owner.GetComponent<HealthComponent>() : null;
            List<StandInCombat.Target> targets = StandInCombat.Targets();
            for (uint i = 0; i < bulletCount; i++)
            {
                Vector3 direction = Spread(aimVector.sqrMagnitude > 0f ? aimVector.normalized : Vector3.forward);
                var hits = new List<BulletHit>();
                var seen = new HashSet<HealthComponent>();
                foreach (StandInCombat.Target target in targets)
                {
                    if (target.health == ownHealth)
                    {
                        continue;
                    }
                    float along = Vector3.Dot(target.position - origin, direction);
                    if (along < 0f || along > maxDistance)
                    {
                        continue;
                    }
                    Vector3 closest = origin + direction * along;
                    if ((target.position - closest).magnitude > radius + target.reach)
                    {
                        continue;
                    }
                    hits.Add(new BulletHit
                    {
                        direction = direction,
                        point = closest,
                        distance = along,
                        collider = target.hurtBox ? target.hurtBox.collider : null,
                        hitHurtBox = target.hurtBox,
                        healthComponent = target.health,
                    });
                }
                hits.Sort((a, b) => a.distance.CompareTo(b.distance));
                foreach (BulletHit hit in hits)
                {
                    if (!seen.Add(hit.healthComponent))
                    {
                        continue;
                    }
                    BulletHit hitInfo = hit;
                    if (hitCallback != null && hitCallback(this, ref hitInfo))
                    {
                        break;
                    }
                }
            }
        }

        private Vector3 Spread(Vector3 forward)
        {
            if (maxSpread <= 0f && minSpread <= 0f)
            {
                return forward;
            }
            Vector3 right = Vector3.Cross(Vector3.up, forward);
            right = right.sqrMagnitude > 0.0001f ? right.normalized : Vector3.right;
            Vector3 up = Vector3.Cross(forward, right);
            float angle = UnityEngine.Random.Range(minSpread, maxSpread) * Mathf.Deg2Rad;
            float roll = UnityEngine.Random.Range(0f, 2f * Mathf.PI);
            Vector3 turned = forward * Mathf.Cos(angle)
                + right * (Mathf.Sin(angle) * Mathf.Cos(roll) * spreadYawScale)
                + up * (Mathf.Sin(angle) * Mathf.Sin(roll) * spreadPitchScale);
            return turned.normalized;
        }

        // DefaultBullet falloff: full damage up to 25 m, then linearly down to half at 60 m and beyond.
        private bool DefaultHit(BulletHit hitInfo)
        {
            if (hitInfo == null)
            {
                return false;
            }
            HealthComponent victim = hitInfo.hitHurtBox ? hitInfo.hitHurtBox.healthComponent : hitInfo.healthComponent;
            if (!victim || !victim.alive)
            {
                return false;
            }
            if (FriendlyFireManager.ShouldDirectHitProceed(victim, TeamComponent.GetObjectTeam(owner)))
            {
                float falloff = falloffModel == FalloffModel.DefaultBullet ? 1f - 0.5f * Mathf.Clamp01((hitInfo.distance - 25f) / 35f) : 1f;
                victim.TakeDamage(new DamageInfo
                {
                    attacker = owner,
                    inflictor = owner,
                    position = hitInfo.point,
                    damage = damage * falloff,
                    crit = isCrit,
                    force = hitInfo.direction * force * falloff,
                    damageType = damageType,
                    damageColorIndex = damageColorIndex,
                    procCoefficient = procCoefficient,
                    procChainMask = procChainMask,
                });
            }
            return true;
        }
    }

    // What attacks reach in the stand-in: every enabled HurtBox on an active object whose health is
    // alive and whose group is not switched off (point: its collider's centre; reach: its collider's
    // radius, else 0.5), and every living body with a HealthComponent that no HurtBox points to
    // (point: its core position; reach: 1). Not the game's code.
    internal static partial class StandInCombat
    {
        internal struct Target
        {
            public HealthComponent health;
            public HurtBox hurtBox;
            public Vector3 position;
            public float reach;
        }

        internal static List<Target> Targets()
        {
            var targets = new List<Target>();
            var withHurtBoxes = new HashSet<HealthComponent>();
            foreach (GameObject go in StandInLoop.AllGameObjects())
            {
                foreach (HurtBox box in go.GetComponents<HurtBox>())
                {
                    if (!box.healthComponent)
                    {
                        continue;
                    }
                    withHurtBoxes.Add(box.healthComponent);
                    if (!go.activeInHierarchy || !box.enabled || !box.healthComponent.alive
                        || (box.hurtBoxGroup && box.hurtBoxGroup.hurtBoxesDeactivatorCounter > 0))
                    {
                        continue;
                    }
                    targets.Add(Place(box));
                }
            }
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                HealthComponent health = body ? body.healthComponent : null;
                if (health && health.alive && !withHurtBoxes.Contains(health))
                {
                    targets.Add(new Target { health = health, position = body.corePosition, reach = 1f });
                }
            }
            return targets;
        }

        private static Target Place(HurtBox box)
        {
            Collider collider = box.collider ? box.collider : box.GetComponent<Collider>();
            Transform t = collider ? collider.transform : box.transform;
            Vector3 center = Vector3.zero;
            float reach = 0.5f;
            if (collider is SphereCollider sphere)
            {
                center = sphere.center;
                reach = sphere.radius;
            }
            else if (collider is CapsuleCollider capsule)
            {
                center = capsule.center;
                reach = Mathf.Max(capsule.radius, capsule.height * 0.5f);
            }
            else if (collider is BoxCollider boxCollider)
            {
                center = boxCollider.center;
                reach = Mathf.Max(boxCollider.size.x, Mathf.Max(boxCollider.size.y, boxCollider.size.z)) * 0.5f;
            }
            Vector3 scale = t.lossyScale;
            reach *= Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            return new Target { health = box.healthComponent, hurtBox = box, position = t.TransformPoint(center), reach = reach };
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

        // What a landed hit sets off on the server: IgniteOnHit sets the victim burning for 4 s.
        internal static void ServerHitEnemy(DamageInfo damageInfo, GameObject victim)
        {
            // The game runs every on-hit item effect from this method. This stub reacts only to
            // IgniteOnHit, so no other on-hit effect happens here.
            if (!victim || damageInfo == null || damageInfo.rejected || (damageInfo.damageType.damageType & DamageType.IgniteOnHit) == 0)
            {
                return;
            }
            InflictDotInfo dot = new InflictDotInfo
            {
                victimObject = victim,
                attackerObject = damageInfo.attacker,
                dotIndex = DotController.DotIndex.Burn,
                duration = 4f,
            };
            DotController.InflictDot(ref dot);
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

    // While enabled, every interval (the first on its first step) gives each living body within radius of
    // its team (TeamFilter on the same object; with invertTeamFilter, the other teams) the buff for
    // buffDuration, replacing the timed stacks of that buff the body had; with expires, the object is
    // destroyed after expireDuration of running.
    public partial class BuffWard : NetworkBehaviour
    {
        public float radius;
        public float interval = 1f;
        public BuffDef buffDef;
        public float buffDuration;
        public bool expires;
        public bool invertTeamFilter;
        public float expireDuration;

        private float sinceTick = float.PositiveInfinity;
        private float age;

        protected virtual void FixedUpdate()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            float dt = Time.fixedDeltaTime;
            sinceTick += dt;
            if (sinceTick >= interval)
            {
                sinceTick = 0f;
                TeamFilter filter = GetComponent<TeamFilter>();
                TeamIndex team = filter ? filter.teamIndex : TeamIndex.None;
                foreach (CharacterBody body in new List<CharacterBody>(CharacterBody.readOnlyInstancesList))
                {
                    if (!body || (body.healthComponent && !body.healthComponent.alive) || (body.corePosition - transform.position).magnitude > radius)
                    {
                        continue;
                    }
                    TeamIndex bodyTeam = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
                    if ((bodyTeam == team) == invertTeamFilter || !buffDef)
                    {
                        continue;
                    }
                    body.ClearTimedBuffs(buffDef);
                    body.AddTimedBuff(buffDef, buffDuration);
                }
            }
            age += dt;
            if (expires && age >= expireDuration)
            {
                Destroy(gameObject);
            }
        }
    }

    // While enabled, every interval (the first on its first step) heals each living body of its team
    // (TeamFilter on the same object) within radius by healFraction of its full health.
    public partial class HealingWard : NetworkBehaviour
    {
        public float radius;
        public float interval = 1f;
        public float healFraction;

        private float sinceTick = float.PositiveInfinity;

        protected virtual void FixedUpdate()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            sinceTick += Time.fixedDeltaTime;
            if (sinceTick < interval)
            {
                return;
            }
            sinceTick = 0f;
            TeamFilter filter = GetComponent<TeamFilter>();
            TeamIndex team = filter ? filter.teamIndex : TeamIndex.None;
            foreach (CharacterBody body in new List<CharacterBody>(CharacterBody.readOnlyInstancesList))
            {
                if (!body || !body.healthComponent || (body.corePosition - transform.position).magnitude > radius)
                {
                    continue;
                }
                if ((body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None) == team)
                {
                    body.healthComponent.Heal(body.healthComponent.fullHealth * healFraction, default(ProcChainMask));
                }
            }
        }
    }

    // Keeps the damage-over-time effects on its victim: each lasts its duration (a new one of the
    // same kind takes the longer time left) and gives the victim body the effect's buff (Burn: OnFire,
    // StrongerBurn: StrongerBurn, Bleed: Bleeding, SuperBleed: SuperBleed) for that time.
    // It deals no damage of its own in the stand-in.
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
        private readonly List<float> timeLeft = new List<float>();

        public static DotController FindDotController(GameObject victimObject)
        {
            return victimObject ? victimObject.GetComponent<DotController>() : null;
        }

        public static void InflictDot(ref InflictDotInfo inflictDotInfo)
        {
            if (!inflictDotInfo.victimObject || inflictDotInfo.dotIndex == DotIndex.None)
            {
                return;
            }
            DotController controller = FindDotController(inflictDotInfo.victimObject);
            if (!controller)
            {
                controller = inflictDotInfo.victimObject.AddComponent<DotController>();
                controller.victimObject = inflictDotInfo.victimObject;
            }
            int i = controller.activeDots.IndexOf(inflictDotInfo.dotIndex);
            if (i < 0)
            {
                controller.activeDots.Add(inflictDotInfo.dotIndex);
                controller.timeLeft.Add(inflictDotInfo.duration);
            }
            else
            {
                controller.timeLeft[i] = Mathf.Max(controller.timeLeft[i], inflictDotInfo.duration);
            }
            BuffDef buff = BuffOf(inflictDotInfo.dotIndex);
            CharacterBody body = inflictDotInfo.victimObject.GetComponent<CharacterBody>();
            if (buff && body)
            {
                body.AddTimedBuff(buff, inflictDotInfo.duration);
            }
            onDotInflictedServerGlobal?.Invoke(controller, ref inflictDotInfo);
        }

        private static BuffDef BuffOf(DotIndex dotIndex)
        {
            switch (dotIndex)
            {
                case DotIndex.Burn:
                    return RoR2Content.Buffs.OnFire;
                case DotIndex.StrongerBurn:
                    return DLC1Content.Buffs.StrongerBurn;
                case DotIndex.Bleed:
                    return RoR2Content.Buffs.Bleeding;
                case DotIndex.SuperBleed:
                    return RoR2Content.Buffs.SuperBleed;
                default:
                    return null;
            }
        }

        public bool HasDotActive(DotIndex dotIndex)
        {
            return activeDots.Contains(dotIndex);
        }

        protected virtual void FixedUpdate()
        {
            for (int i = activeDots.Count - 1; i >= 0; i--)
            {
                timeLeft[i] -= Time.fixedDeltaTime;
                if (timeLeft[i] <= 0f)
                {
                    activeDots.RemoveAt(i);
                    timeLeft.RemoveAt(i);
                }
            }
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

        /// <summary>
        /// filterByLoS is never read here, so bodies behind walls stay in the results. The game's
        /// search drops targets out of line of sight when filterByLoS is set.
        /// </summary>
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
