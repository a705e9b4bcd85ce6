// Stand-in for the game's RoR2 API (character components: body, master, health, motor, skills...): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public partial class CharacterBody : NetworkBehaviour
    {
        [Flags]
        public enum BodyFlags
        {
            None = 0,
        }

        private static readonly List<CharacterBody> instancesList = new List<CharacterBody>();
        public static readonly ReadOnlyCollection<CharacterBody> readOnlyInstancesList = new ReadOnlyCollection<CharacterBody>(instancesList);

        public static event Action<CharacterBody> onBodyStartGlobal;

        public event Action<CharacterBody> onRecalculateStats;
        public event Action<GenericSkill> onSkillActivatedServer;

        public BodyFlags bodyFlags;
        public BodyIndex bodyIndex = BodyIndex.None;
        public Color bodyColor = Color.white;
        public string baseNameToken;
        public string subtitleNameToken;
        public Texture portraitIcon;

        public float baseMaxHealth;
        public float baseRegen;
        public float baseMoveSpeed;
        public float baseDamage;
        public float baseAttackSpeed;
        public float baseArmor;
        public int baseJumpCount;
        public float levelMaxHealth;
        public float levelRegen;
        public float levelDamage;
        public float sprintingSpeedMultiplier = 1.45f;

        public GameObject defaultCrosshairPrefab;
        public GameObject preferredPodPrefab;

        public float maxHealth;
        public float moveSpeed;
        public float damage;
        public float attackSpeed = 1f;
        public float armor;
        /// <summary>Crit chance in percent; BaseState copies it into critStat.</summary>
        public float crit;
        public bool isSprinting;
        public bool isPlayerControlled;
        public bool isBoss;
        public bool isChampion;
        public bool isElite;
        public bool hasCloakBuff;
        public VehicleSeat currentVehicle;

        public CharacterMaster master;
        public HealthComponent healthComponent;
        public SkillLocator skillLocator;
        public TeamComponent teamComponent;
        public InputBankTest inputBank;
        public CharacterMotor characterMotor;
        public CharacterDirection characterDirection;
        public ModelLocator modelLocator;
        public HurtBoxGroup hurtBoxGroup;
        public Inventory inventory;
        public NetworkIdentity networkIdentity;
        public Transform aimOriginTransform;
        public HurtBox mainHurtBox;

        private Dictionary<BuffDef, int> buffCounts = new Dictionary<BuffDef, int>();
        private readonly List<KeyValuePair<BuffDef, float>> timedBuffs = new List<KeyValuePair<BuffDef, float>>();

        public bool hasEffectiveAuthority => hasAuthority || (NetworkServer.active && !isPlayerControlled);

        /// <summary>
        /// Both positions are the object's own position in this stub. In the game, corePosition is
        /// the center of the body and footPosition the bottom of its collider, so code that aims at
        /// or spawns from these points sees a gap between them there and none here.
        /// </summary>
        public Vector3 corePosition => transform.position;
        public Vector3 footPosition => transform.position;
        public Vector3 aimOrigin => aimOriginTransform ? aimOriginTransform.position : transform.position;

        public int activeBuffsListCount => buffCounts.Count;

        protected virtual void Awake()
        {
            // A clone keeps its own buffs instead of sharing the prefab's table.
            buffCounts = new Dictionary<BuffDef, int>(buffCounts);
            healthComponent = GetComponent<HealthComponent>();
            skillLocator = GetComponent<SkillLocator>();
            teamComponent = GetComponent<TeamComponent>();
            inputBank = GetComponent<InputBankTest>();
            characterMotor = GetComponent<CharacterMotor>();
            characterDirection = GetComponent<CharacterDirection>();
            modelLocator = GetComponent<ModelLocator>();
            networkIdentity = GetComponent<NetworkIdentity>();
            if (healthComponent)
            {
                healthComponent.body = this;
            }
        }

        protected virtual void Start()
        {
            RecalculateStats();
            if (healthComponent && healthComponent.health <= 0f)
            {
                healthComponent.health = healthComponent.fullHealth;
            }
            onBodyStartGlobal?.Invoke(this);
        }

        protected virtual void OnEnable()
        {
            instancesList.Add(this);
        }

        protected virtual void OnDisable()
        {
            instancesList.Remove(this);
        }

        protected virtual void FixedUpdate()
        {
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                float left = timedBuffs[i].Value - Time.fixedDeltaTime;
                if (left <= 0f)
                {
                    BuffDef def = timedBuffs[i].Key;
                    timedBuffs.RemoveAt(i);
                    RemoveBuff(def);
                }
                else
                {
                    timedBuffs[i] = new KeyValuePair<BuffDef, float>(timedBuffs[i].Key, left);
                }
            }
            if (statsDirty)
            {
                RecalculateStats();
            }
        }

        // Set when buffs or the inventory change; the next FixedUpdate recalculates the stats.
        private bool statsDirty;

        internal void MarkStatsDirty()
        {
            statsDirty = true;
        }

        public void RecalculateStats()
        {
            statsDirty = false;
            R2API.RecalculateStatsAPI.StatHookEventArgs args = R2API.RecalculateStatsAPI.CollectStatArgs(this);
            // Level scaling is ignored in this stub: maxHealth and damage are the plain base
            // values, and levelMaxHealth, levelDamage and levelRegen are never read. In the game,
            // each level above the first adds those per-level amounts, and items also raise health
            // and damage.
            maxHealth = baseMaxHealth;
            damage = baseDamage;
            attackSpeed = baseAttackSpeed * (1f + args.attackSpeedMultAdd);
            armor = baseArmor + args.armorAdd;
            // Slows divide the speed: Slow50 by 1.5, Slow80 by 1.8.
            float slow = (HasBuff(RoR2Content.Buffs.Slow50) ? 0.5f : 0f) + (HasBuff(RoR2Content.Buffs.Slow80) ? 0.8f : 0f);
            moveSpeed = args.moveSpeedRootCount > 0 ? 0f : baseMoveSpeed * (1f + args.moveSpeedMultAdd) / (1f + slow);
            if (isSprinting)
            {
                moveSpeed *= sprintingSpeedMultiplier;
            }
            if (skillLocator && skillLocator.primary)
            {
                skillLocator.primary.bonusStockAdd = args.primarySkill.bonusStockAdd;
            }
            // Cooldown items: each Alien Head takes 25% off every skill's cooldown, a Hardlight
            // Afterburner a third off the utility's.
            int alienHeads = inventory ? inventory.GetItemCountEffective(RoR2Content.Items.AlienHead) : 0;
            foreach (GenericSkill skill in GetComponents<GenericSkill>())
            {
                skill.RecalculateMaxStock();
                skill.cooldownScale = Mathf.Pow(0.75f, alienHeads);
            }
            if (skillLocator && skillLocator.utility && inventory && inventory.GetItemCountEffective(RoR2Content.Items.UtilitySkillMagazine) > 0)
            {
                skillLocator.utility.cooldownScale *= 2f / 3f;
            }
            hasCloakBuff = HasBuff(RoR2Content.Buffs.Cloak);
            if (healthComponent)
            {
                healthComponent.fullHealth = maxHealth;
            }
            onRecalculateStats?.Invoke(this);
        }

        public void OnSkillActivated(GenericSkill skill)
        {
            if (NetworkServer.active)
            {
                onSkillActivatedServer?.Invoke(skill);
            }
        }

        public void AddBuff(BuffDef buffDef)
        {
            if (!buffDef)
            {
                return;
            }
            buffCounts.TryGetValue(buffDef, out int count);
            buffCounts[buffDef] = buffDef.canStack || count == 0 ? count + 1 : count;
            statsDirty = true;
        }

        public void RemoveBuff(BuffDef buffDef)
        {
            if (buffDef && buffCounts.TryGetValue(buffDef, out int count))
            {
                if (count <= 1)
                {
                    buffCounts.Remove(buffDef);
                }
                else
                {
                    buffCounts[buffDef] = count - 1;
                }
                statsDirty = true;
            }
        }

        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            if (!buffDef)
            {
                return;
            }
            AddBuff(buffDef);
            timedBuffs.Add(new KeyValuePair<BuffDef, float>(buffDef, duration));
        }

        // At the cap a new stack is not added: the timed stack nearest to running out is renewed instead.
        public void AddTimedBuff(BuffDef buffDef, float duration, int maxStacks)
        {
            if (buffDef && GetBuffCount(buffDef) < maxStacks)
            {
                AddTimedBuff(buffDef, duration);
                return;
            }
            int soonest = -1;
            for (int i = 0; i < timedBuffs.Count; i++)
            {
                if (timedBuffs[i].Key == buffDef && (soonest < 0 || timedBuffs[i].Value < timedBuffs[soonest].Value))
                {
                    soonest = i;
                }
            }
            if (soonest >= 0 && timedBuffs[soonest].Value < duration)
            {
                timedBuffs[soonest] = new KeyValuePair<BuffDef, float>(buffDef, duration);
            }
        }

        public void ClearTimedBuffs(BuffDef buffDef)
        {
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                if (timedBuffs[i].Key == buffDef)
                {
                    timedBuffs.RemoveAt(i);
                    RemoveBuff(buffDef);
                }
            }
        }

        public bool HasBuff(BuffIndex buffIndex)
        {
            return HasBuff(BuffCatalog.GetBuffDef(buffIndex));
        }

        public bool HasBuff(BuffDef buffDef)
        {
            return GetBuffCount(buffDef) > 0;
        }

        public int GetBuffCount(BuffDef buffDef)
        {
            return buffDef && buffCounts.TryGetValue(buffDef, out int count) ? count : 0;
        }
    }

    public partial class HealthComponent : NetworkBehaviour
    {
        public static event Action<HealthComponent, float, ProcChainMask> onCharacterHealServer;

        public CharacterBody body;
        public float health;
        public float shield;
        public float fullHealth;
        public float fullShield;

        // Receivers added through Add...Receiver; the ones on the same object are found at each hit.
        private readonly List<IOnIncomingDamageServerReceiver> incomingReceivers = new List<IOnIncomingDamageServerReceiver>();
        private readonly List<IOnTakeDamageServerReceiver> takeReceivers = new List<IOnTakeDamageServerReceiver>();

        public bool alive => health > 0f;
        public float fullCombinedHealth => fullHealth + fullShield;
        public float combinedHealth => health + shield;
        public float combinedHealthFraction => fullCombinedHealth > 0f ? combinedHealth / fullCombinedHealth : 0f;

        protected virtual void Awake()
        {
            if (!body)
            {
                body = GetComponent<CharacterBody>();
            }
        }

        public void AddOnIncomingDamageServerReceiver(IOnIncomingDamageServerReceiver receiver)
        {
            if (!incomingReceivers.Contains(receiver))
            {
                incomingReceivers.Add(receiver);
            }
        }

        public void AddOnTakeDamageServerReceiver(IOnTakeDamageServerReceiver receiver)
        {
            if (!takeReceivers.Contains(receiver))
            {
                takeReceivers.Add(receiver);
            }
        }

        private static List<T> Receivers<T>(HealthComponent self, List<T> added)
        {
            var all = new List<T>(self.GetComponents<T>());
            foreach (T r in added)
            {
                if (r != null && !all.Contains(r) && (!(r is UnityEngine.Object o) || o))
                {
                    all.Add(r);
                }
            }
            return all;
        }

        // Shield takes the damage first, then health (not below 0). Reports to the receivers, the global
        // damage event, the on-hit effects (GlobalEventManager.ServerHitEnemy) and, when health reaches 0,
        // the global death event.
        public void TakeDamage(DamageInfo damageInfo)
        {
            if (damageInfo == null || !alive || damageInfo.rejected)
            {
                return;
            }
            foreach (IOnIncomingDamageServerReceiver r in Receivers(this, incomingReceivers))
            {
                r.OnIncomingDamageServer(damageInfo);
            }
            if (damageInfo.rejected)
            {
                return;
            }
            float before = combinedHealth;
            // Armor, crits and damage modifiers are not applied in this stub: the raw
            // damageInfo.damage goes straight to shield and then health. In the game, armor scales
            // the incoming damage and a critical hit multiplies it before anything is taken.
            float amount = Mathf.Max(0f, damageInfo.damage);
            float fromShield = Mathf.Min(shield, amount);
            shield -= fromShield;
            health = Mathf.Max(0f, health - (amount - fromShield));
            DamageReport report = new DamageReport(damageInfo, this, amount, before);
            foreach (IOnTakeDamageServerReceiver r in Receivers(this, takeReceivers))
            {
                r.OnTakeDamageServer(report);
            }
            GlobalEventManager.RaiseServerDamageDealt(report);
            GlobalEventManager.ServerHitEnemy(damageInfo, gameObject);
            if (!alive)
            {
                CharacterDeathBehavior death = GetComponent<CharacterDeathBehavior>();
                if (death)
                {
                    death.OnDeath();
                }
                GlobalEventManager.RaiseCharacterDeathServer(report);
            }
        }

        /// <summary>
        /// nonRegen is ignored in this stub, and the heal is only capped at fullHealth. In the
        /// game, that flag decides whether healing boosts such as Rejuvenation Rack apply.
        /// </summary>
        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
        {
            if (!alive || amount <= 0f)
            {
                return 0f;
            }
            float before = health;
            health = Mathf.Min(fullHealth, health + amount);
            float healed = health - before;
            onCharacterHealServer?.Invoke(this, healed, procChainMask);
            return healed;
        }
    }

    public partial class HurtBox : MonoBehaviour
    {
        public enum DamageModifier
        {
            Normal,
        }

        public HealthComponent healthComponent;
        public HurtBoxGroup hurtBoxGroup;
        public DamageModifier damageModifier;
        public bool isBullseye;
        public short indexInGroup;
        public Collider collider;

        // The team of the body whose health this box belongs to.
        public TeamIndex teamIndex => healthComponent && healthComponent.body && healthComponent.body.teamComponent ? healthComponent.body.teamComponent.teamIndex : TeamIndex.None;
    }

    public partial class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes = new HurtBox[0];
        public HurtBox mainHurtBox;
        public int bullseyeCount;
        public int hurtBoxesDeactivatorCounter;
    }

    public partial class CharacterMaster : NetworkBehaviour
    {
        private static readonly List<CharacterMaster> instancesList = new List<CharacterMaster>();
        public static readonly ReadOnlyCollection<CharacterMaster> readOnlyInstancesList = new ReadOnlyCollection<CharacterMaster>(instancesList);

        public GameObject bodyPrefab;
        public MasterCatalog.MasterIndex masterIndex;
        public TeamIndex teamIndex;
        public Inventory inventory;
        public PlayerCharacterMasterController playerCharacterMasterController;
        public RoR2.Stats.PlayerStatsComponent playerStatsComponent;
        public MinionOwnership minionOwnership;
        public GameObject bodyInstanceObject;

        protected virtual void Awake()
        {
            inventory = GetComponent<Inventory>();
            playerCharacterMasterController = GetComponent<PlayerCharacterMasterController>();
            minionOwnership = GetComponent<MinionOwnership>();
            playerStatsComponent = GetComponent<RoR2.Stats.PlayerStatsComponent>();
        }

        protected virtual void OnEnable()
        {
            instancesList.Add(this);
        }

        protected virtual void OnDisable()
        {
            instancesList.Remove(this);
        }

        public CharacterBody GetBody()
        {
            return bodyInstanceObject ? bodyInstanceObject.GetComponent<CharacterBody>() : null;
        }

        public GameObject GetBodyObject()
        {
            return bodyInstanceObject;
        }

        /// <summary>
        /// Spawns this master's body (replacing one it already has): an instance of bodyPrefab at
        /// the position, with body.master, the master's inventory and team, each GenericSkill on
        /// the variant of its family that the player's loadout names (else the family's default),
        /// stats recalculated and full health. A player's local user gets it as cachedBody.
        /// </summary>
        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            if (!bodyPrefab)
            {
                return null;
            }
            if (bodyInstanceObject)
            {
                Destroy(bodyInstanceObject);
            }
            GameObject bodyObject = Instantiate(bodyPrefab, position, rotation);
            CharacterBody body = bodyObject.GetComponent<CharacterBody>();
            if (!body)
            {
                Destroy(bodyObject);
                return null;
            }
            bodyInstanceObject = bodyObject;
            body.master = this;
            body.inventory = inventory;
            body.isPlayerControlled = playerCharacterMasterController;
            if (!body.inputBank)
            {
                body.inputBank = bodyObject.GetComponent<InputBankTest>();
                if (!body.inputBank)
                {
                    body.inputBank = bodyObject.AddComponent<InputBankTest>();
                }
            }
            if (body.teamComponent)
            {
                body.teamComponent.teamIndex = teamIndex;
            }

            LocalUser localUser = playerCharacterMasterController && playerCharacterMasterController.networkUser ? playerCharacterMasterController.networkUser.localUser : null;
            Loadout loadout = localUser != null && localUser.userProfile != null ? localUser.userProfile.loadout : null;
            GenericSkill[] skills = bodyObject.GetComponents<GenericSkill>();
            for (int i = 0; i < skills.Length; i++)
            {
                RoR2.Skills.SkillFamily family = skills[i].skillFamily;
                if (!family || family.variants.Length == 0)
                {
                    continue;
                }
                uint variant = family.defaultVariantIndex;
                if (loadout != null && loadout.bodyLoadoutManager.TryGetSkillVariant(body.bodyIndex, i, out uint chosen) && chosen < family.variants.Length)
                {
                    variant = chosen;
                }
                skills[i].SetBaseSkill(family.variants[Mathf.Min((int)variant, family.variants.Length - 1)].skillDef);
            }

            body.RecalculateStats();
            if (body.healthComponent)
            {
                body.healthComponent.health = body.healthComponent.fullHealth;
            }
            if (localUser != null)
            {
                localUser.cachedBody = body;
            }
            return body;
        }
    }

    public partial class MinionOwnership : NetworkBehaviour
    {
        public CharacterMaster ownerMaster;
    }

    // Runs after the states of the step, so the velocity and rootMotion they set move the body that step.
    [DefaultExecutionOrder(100)]
    public partial class CharacterMotor : MonoBehaviour
    {
        public partial struct HitGroundInfo
        {
            public Vector3 velocity;
            public Vector3 position;
        }

        public delegate void HitGroundDelegate(ref HitGroundInfo hitGroundInfo);

        public event HitGroundDelegate onHitGroundAuthority;

        public KinematicCharacterController.KinematicCharacterMotor Motor;
        public Vector3 velocity;
        public Vector3 rootMotion;
        public Vector3 moveDirection;
        public float airControl = 0.25f;
        public float acceleration = 30f;
        public bool disableAirControlUntilCollision;
        public bool isGrounded;

        // The motor always moves through a KinematicCharacterMotor on its object (added if missing).
        protected virtual void Awake()
        {
            if (!Motor)
            {
                Motor = GetComponent<KinematicCharacterController.KinematicCharacterMotor>();
            }
            if (!Motor)
            {
                Motor = gameObject.AddComponent<KinematicCharacterController.KinematicCharacterMotor>();
            }
        }

        public void RaiseHitGround(ref HitGroundInfo info)
        {
            isGrounded = true;
            onHitGroundAuthority?.Invoke(ref info);
        }

        // How far above the feet the ground probe starts, so a body standing on the floor finds it.
        private const float probeHeight = 0.5f;

        // Each fixed step: the horizontal velocity goes toward moveDirection at the body's move speed
        // (in the air by airControl, not at all while air control waits for a collision), gravity
        // pulls while airborne, then velocity and rootMotion (used up) move the body. A body on the
        // ground follows the floor under it and leaves it when it goes up, is ungrounded, or the
        // floor ends; a falling body that reaches a world collider lands on it (the hit-ground
        // event), unless it is forced off the ground. A seated body rides its seat instead.
        protected virtual void FixedUpdate()
        {
            CharacterBody body = GetComponent<CharacterBody>();
            if (body && body.currentVehicle)
            {
                rootMotion = Vector3.zero;
                return;
            }
            float dt = Time.fixedDeltaTime;
            // While forced off the ground the body neither stays on nor lands on the floor.
            bool ungrounded = Motor && Motor.ungroundTimeLeft > 0f;
            if (ungrounded)
            {
                Motor.ungroundTimeLeft -= dt;
                isGrounded = false;
            }

            float control = isGrounded ? 1f : disableAirControlUntilCollision ? 0f : airControl;
            Vector3 flat = new Vector3(velocity.x, 0f, velocity.z);
            Vector3 want = new Vector3(moveDirection.x, 0f, moveDirection.z) * (body ? body.moveSpeed : 0f);
            flat = Vector3.MoveTowards(flat, want, acceleration * control * dt);
            velocity = new Vector3(flat.x, isGrounded ? Mathf.Max(velocity.y, 0f) : velocity.y + Physics.gravity.y * dt, flat.z);

            Vector3 move = velocity * dt + rootMotion;
            rootMotion = Vector3.zero;
            if (isGrounded && move.y > 0f)
            {
                isGrounded = false;
            }
            Vector3 position = transform.position + new Vector3(move.x, 0f, move.z);
            // Down through the step's fall (or a little, to keep to the floor while grounded).
            float down = isGrounded ? 0.3f : Mathf.Max(-move.y, 0f);
            if (!ungrounded && (isGrounded || move.y <= 0f) && Physics.Raycast(position + Vector3.up * probeHeight, Vector3.down, out RaycastHit hit, probeHeight + down, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                transform.position = hit.point;
                if (!isGrounded)
                {
                    var info = new HitGroundInfo { velocity = velocity, position = hit.point };
                    velocity.y = 0f;
                    RaiseHitGround(ref info);
                }
                return;
            }
            isGrounded = false;
            transform.position = position + new Vector3(0f, move.y, 0f);
        }
    }

    public partial class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
        public float turnSpeed = 360f;

        public Vector3 forward
        {
            get
            {
                return transform.forward;
            }
            set
            {
                if (value != Vector3.zero)
                {
                    transform.rotation = Quaternion.LookRotation(value);
                }
            }
        }
    }

    /// <summary>
    /// The body's input: a host or AI holds a button by setting e.g. <c>skill1.down = true</c>;
    /// justPressed holds for the first fixed step it is down (this runs last in each step and
    /// copies down into wasDown).
    /// </summary>
    [DefaultExecutionOrder(32000)]
    public partial class InputBankTest : MonoBehaviour
    {
        public partial struct ButtonState
        {
            public bool down;
            public bool wasDown;

            public bool justPressed => down && !wasDown;

            public void PushState(bool newState)
            {
                wasDown = down;
                down = newState;
            }
        }

        public Vector3 moveVector;
        public Vector3 aimDirection = Vector3.forward;
        public ButtonState skill1;
        public ButtonState skill2;
        public ButtonState skill3;
        public ButtonState skill4;
        public ButtonState jump;
        public ButtonState sprint;
        public ButtonState interact;
        public ButtonState activateEquipment;
        public ButtonState ping;

        // Latched once the frame has run, so every state's FixedUpdate and Update of the frame
        // sees the press as justPressed, as when the player's controller pushes the inputs.
        protected virtual void LateUpdate()
        {
            Latch(ref skill1);
            Latch(ref skill2);
            Latch(ref skill3);
            Latch(ref skill4);
            Latch(ref jump);
            Latch(ref sprint);
            Latch(ref interact);
            Latch(ref activateEquipment);
            Latch(ref ping);
        }

        private static void Latch(ref ButtonState button)
        {
            button.wasDown = button.down;
        }

        public Vector3 aimOrigin
        {
            get
            {
                CharacterBody body = GetComponent<CharacterBody>();
                return body ? body.aimOrigin : transform.position;
            }
        }

        public Ray GetAimRay()
        {
            return new Ray(aimOrigin, aimDirection);
        }
    }

    public partial class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill utility;
        public GenericSkill special;

    }

    public partial class GenericSkill : MonoBehaviour
    {
        public enum SkillOverridePriority
        {
            Default,
            Loadout,
            Upgrade,
            Replacement,
            Contextual,
            Network,
        }

        private partial struct SkillOverride
        {
            public object source;
            public RoR2.Skills.SkillDef skillDef;
            public SkillOverridePriority priority;
        }

        public RoR2.Skills.SkillFamily _skillFamily;
        public string skillName;
        public string loadoutTitleToken;
        public bool hideInLoadoutSelect;

        public RoR2.Skills.SkillDef baseSkill;
        public RoR2.Skills.SkillDef skillDef;
        public int stock;
        public int maxStock = 1;
        public int bonusStockAdd;
        public float rechargeStopwatch;
        public float cooldownScale = 1f;
        public float flatCooldownReduction;
        public int bonusStockFromBody;
        public RoR2.Skills.SkillDef.BaseSkillInstanceData skillInstanceData;

        public event Action<GenericSkill> onSkillChanged;

        private readonly List<SkillOverride> overrides = new List<SkillOverride>();

        public RoR2.Skills.SkillFamily skillFamily
        {
            get { return _skillFamily; }
            set { _skillFamily = value; }
        }

        public string skillNameToken => skillDef ? skillDef.skillNameToken : null;
        public string skillDescriptionToken => skillDef ? skillDef.skillDescriptionToken : null;
        public Sprite icon => skillDef ? skillDef.icon : null;
        public int baseMaxStock => skillDef ? skillDef.baseMaxStock : 1;

        public CharacterBody characterBody => GetComponent<CharacterBody>();

        /// <summary>
        /// The 0.5 second floor applies here even to a skill whose base interval is already
        /// shorter. The game also caps the result at the base interval, so such a skill keeps its
        /// short cooldown there.
        /// </summary>
        public float finalRechargeInterval => skillDef ? Mathf.Max(0.5f, skillDef.baseRechargeInterval * cooldownScale - flatCooldownReduction) : 0f;

        // The machine the current skill def runs its activation state on.
        internal EntityStateMachine stateMachine => skillDef ? EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName) : null;

        public void SetBonusStockFromBody(int newBonusStockFromBody)
        {
            bonusStockFromBody = newBonusStockFromBody;
            RecalculateMaxStock();
        }

        // maxStock = the def's base stock + bonusStockAdd (RecalculateStats) + the body's bonus.
        internal void RecalculateMaxStock()
        {
            maxStock = (skillDef ? skillDef.baseMaxStock : 1) + bonusStockAdd + bonusStockFromBody;
        }

        /// <summary>
        /// Advances the recharge; each finalRechargeInterval adds rechargeStock (0 means no restock)
        /// up to maxStock. attackSpeedBuffsRestockSpeed runs the clock at the body's attack speed.
        /// </summary>
        public void RunRecharge(float dt)
        {
            if (stock >= maxStock)
            {
                return;
            }
            CharacterBody body = characterBody;
            if (skillDef && skillDef.attackSpeedBuffsRestockSpeed && body && body.attackSpeed > 0f)
            {
                dt *= body.attackSpeed;
            }
            rechargeStopwatch += dt;
            float interval = finalRechargeInterval;
            if (rechargeStopwatch >= interval)
            {
                rechargeStopwatch -= interval;
                stock = Mathf.Min(maxStock, stock + (skillDef ? skillDef.rechargeStock : 1));
            }
        }

        protected virtual void Awake()
        {
            if (!baseSkill && _skillFamily)
            {
                baseSkill = _skillFamily.defaultSkillDef;
            }
            PickCurrentOverride();
        }

        protected virtual void FixedUpdate()
        {
            // beginSkillCooldownOnSkillEnd: no recharge while the skill's own state runs.
            EntityStateMachine machine = skillDef && skillDef.beginSkillCooldownOnSkillEnd ? stateMachine : null;
            bool held = machine && machine.state != null && machine.state.GetType() == skillDef.activationState.stateType;
            if (!held)
            {
                RunRecharge(Time.fixedDeltaTime);
            }
            if (skillDef)
            {
                skillDef.OnFixedUpdate(this, Time.fixedDeltaTime);
            }
        }

        // The spawn's loadout choice: the slot's base skill (before overrides).
        internal void SetBaseSkill(RoR2.Skills.SkillDef newBaseSkill)
        {
            baseSkill = newBaseSkill;
            PickCurrentOverride();
        }

        /// <summary>Runs the skill if CanExecute (the hookable check) allows it; true when it ran.</summary>
        public bool ExecuteIfReady()
        {
            if (!CanExecute())
            {
                return false;
            }
            OnExecute();
            return true;
        }

        public void OnExecute()
        {
            if (skillDef)
            {
                skillDef.OnExecute(this);
            }
        }

        public void SetSkillOverride(object source, RoR2.Skills.SkillDef skillDef, SkillOverridePriority priority)
        {
            for (int i = 0; i < overrides.Count; i++)
            {
                if (overrides[i].source == source && overrides[i].skillDef == skillDef && overrides[i].priority == priority)
                {
                    return;
                }
            }
            overrides.Add(new SkillOverride { source = source, skillDef = skillDef, priority = priority });
            PickCurrentOverride();
        }

        public void UnsetSkillOverride(object source, RoR2.Skills.SkillDef skillDef, SkillOverridePriority priority)
        {
            for (int i = 0; i < overrides.Count; i++)
            {
                if (overrides[i].source == source && overrides[i].skillDef == skillDef && overrides[i].priority == priority)
                {
                    overrides.RemoveAt(i);
                    PickCurrentOverride();
                    return;
                }
            }
        }

        private void PickCurrentOverride()
        {
            RoR2.Skills.SkillDef chosen = baseSkill;
            int best = -1;
            foreach (SkillOverride o in overrides)
            {
                if ((int)o.priority >= best)
                {
                    chosen = o.skillDef;
                    best = (int)o.priority;
                }
            }
            if (chosen != skillDef)
            {
                skillDef = chosen;
                RecalculateMaxStock();
                stock = skillDef && skillDef.fullRestockOnAssign ? maxStock : Mathf.Min(stock, maxStock);
                skillInstanceData = skillDef ? skillDef.OnAssigned(this) : null;
                onSkillChanged?.Invoke(this);
            }
        }

        public void DeductStock(int count)
        {
            stock = Mathf.Max(0, stock - count);
        }

        public bool CanExecute()
        {
            return global::On.RoR2.GenericSkill.Run_CanExecute(s => s.skillDef && s.skillDef.CanExecute(s), this);
        }

        // An ammo pack gives one restock (rechargeStock) to a slot below its max.
        public void ApplyAmmoPack()
        {
            global::On.RoR2.GenericSkill.Run_ApplyAmmoPack(s =>
            {
                if (s.stock < s.maxStock)
                {
                    s.stock = Mathf.Min(s.maxStock, s.stock + (s.skillDef ? s.skillDef.rechargeStock : 1));
                }
            }, this);
        }
    }

    public enum SkillSlot
    {
        None = -1,
        Primary,
        Secondary,
        Utility,
        Special,
    }

    public partial class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public EntityStates.SerializableEntityStateType initialStateType;
        public EntityStates.SerializableEntityStateType mainStateType;
        public EntityStates.EntityState state;
        public EntityStates.EntityState nextState;

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            if (!gameObject)
            {
                return null;
            }
            foreach (EntityStateMachine m in gameObject.GetComponents<EntityStateMachine>())
            {
                if (m.customName == customName)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>The state to enter on the next FixedUpdate.</summary>
        public void SetNextState(EntityStates.EntityState newNextState)
        {
            nextState = newNextState;
        }

        public void SetNextStateToMain()
        {
            SetNextState(NewState(mainStateType));
        }

        /// <summary>Sets the next state only if the current (or pending) state yields to the priority.</summary>
        public bool SetInterruptState(EntityStates.EntityState newNextState, EntityStates.InterruptPriority interruptPriority)
        {
            if (!CanInterruptState(interruptPriority))
            {
                return false;
            }
            SetNextState(newNextState);
            return true;
        }

        public bool CanInterruptState(EntityStates.InterruptPriority interruptPriority)
        {
            EntityStates.EntityState current = nextState ?? state;
            return current == null || current.GetMinimumInterruptPriority() <= interruptPriority;
        }

        /// <summary>
        /// Leaves the current state now (ModifyNextState, then OnExit) and enters the new one
        /// (outer set, then OnEnter). A pending next state is dropped.
        /// </summary>
        public void SetState(EntityStates.EntityState newState)
        {
            nextState = null;
            EntityStates.EntityState old = state;
            if (old != null)
            {
                old.ModifyNextState(newState);
                old.OnExit();
            }
            state = newState;
            if (newState != null)
            {
                newState.outer = this;
                newState.OnEnter();
            }
        }

        private static EntityStates.EntityState NewState(EntityStates.SerializableEntityStateType stateType)
        {
            return stateType.stateType != null ? (EntityStates.EntityState)Activator.CreateInstance(stateType.stateType) : null;
        }

        // The initial state (else the main state) is entered before the first FixedUpdate.
        protected virtual void Start()
        {
            if (state == null)
            {
                EntityStates.EntityState pending = nextState;
                SetState(NewState(initialStateType.stateType != null ? initialStateType : mainStateType));
                if (pending != null && nextState == null)
                {
                    nextState = pending;
                }
            }
        }

        protected virtual void FixedUpdate()
        {
            if (nextState != null)
            {
                SetState(nextState);
            }
            if (state != null)
            {
                state.FixedUpdate();
            }
        }

        protected virtual void Update()
        {
            if (state != null)
            {
                state.Update();
            }
        }

        protected virtual void OnDestroy()
        {
            if (state != null)
            {
                EntityStates.EntityState old = state;
                state = null;
                old.OnExit();
            }
        }
    }

    public partial class NetworkStateMachine : NetworkBehaviour
    {
        public EntityStateMachine[] stateMachines = new EntityStateMachine[0];
    }

    public partial class CharacterDeathBehavior : MonoBehaviour
    {
        public EntityStateMachine deathStateMachine;
        public EntityStateMachine[] idleStateMachine = new EntityStateMachine[0];
    }

    public partial class SetStateOnHurt : NetworkBehaviour, IOnTakeDamageServerReceiver
    {
        public EntityStateMachine targetStateMachine;
        public EntityStateMachine[] idleStateMachine = new EntityStateMachine[0];

        public static void SetStunOnObject(GameObject target, float duration)
        {
            SetStateOnHurt s = target ? target.GetComponent<SetStateOnHurt>() : null;
            if (s)
            {
                s.SetStun(duration);
            }
        }

        public void SetStun(float duration)
        {
            // The duration is ignored in this stub: the StunState keeps its own default length.
            // The game sets the state's stun duration from this argument.
            global::On.RoR2.SetStateOnHurt.Run_SetStun((s, d) =>
            {
                if (s.targetStateMachine)
                {
                    s.targetStateMachine.SetNextState(new EntityStates.StunState());
                }
            }, this, duration);
        }

        public void OnTakeDamageServer(DamageReport damageReport)
        {
            global::On.RoR2.SetStateOnHurt.Run_OnTakeDamageServer((s, r) =>
            {
                // Only the Stun1s damage flag is handled in this stub. The game's component also
                // reacts to other hit effects, such as freezing and being staggered by a heavy
                // hit.
                if (r != null && r.damageInfo != null && (r.damageInfo.damageType.damageType & DamageType.Stun1s) != 0)
                {
                    s.SetStun(1f);
                }
            }, this, damageReport);
        }
    }

    public partial class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
        public Transform modelBaseTransform;
    }

    public partial class CharacterModel : MonoBehaviour
    {
        [Serializable]
        public partial struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public bool hideOnDeath;
        }

        public CharacterBody body;
        public ItemDisplayRuleSet itemDisplayRuleSet;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
    }

    [Flags]
    public enum LimbFlags
    {
        None = 0,
        Head = 1,
        RightArm = 2,
        RightCalf = 8,
    }

    public partial class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = new SkinDef[0];
    }

    public partial class AimAnimator : MonoBehaviour
    {
        public partial class DirectionOverrideRequest : IDisposable
        {
            public AimAnimator aimAnimator;
            public Func<Vector3> getAimDirection;

            public void Dispose()
            {
                if (aimAnimator)
                {
                    aimAnimator.directionOverrideRequests.Remove(this);
                }
            }
        }

        public InputBankTest inputBank;
        public CharacterDirection directionComponent;
        public float pitchRangeMin;
        public float pitchRangeMax;
        public float yawRangeMin;
        public float yawRangeMax;
        public float pitchGiveupRange;
        public float yawGiveupRange;
        public float giveupDuration;

        private readonly List<DirectionOverrideRequest> directionOverrideRequests = new List<DirectionOverrideRequest>();

        public DirectionOverrideRequest RequestDirectionOverride(Func<Vector3> getAimDirection)
        {
            DirectionOverrideRequest request = new DirectionOverrideRequest { aimAnimator = this, getAimDirection = getAimDirection };
            directionOverrideRequests.Add(request);
            return request;
        }
    }

    public partial class RagdollController : MonoBehaviour
    {
        public Transform[] bones = new Transform[0];
        public Animator animator;
        public MonoBehaviour[] componentsToDisableOnRagdoll = new MonoBehaviour[0];

        public void BeginRagdoll(Vector3 force)
        {
            // The force argument is ignored in this stub, and the bones get no physics of their
            // own. In the game, ragdolling makes the bones physical and pushes them with this
            // force.
            global::On.RoR2.RagdollController.Run_BeginRagdoll((s, f) =>
            {
                // The bones go limp: the animator and the listed components stop.
                if (s.animator)
                {
                    s.animator.enabled = false;
                }
                foreach (MonoBehaviour c in s.componentsToDisableOnRagdoll)
                {
                    if (c)
                    {
                        c.enabled = false;
                    }
                }
            }, this, force);
        }
    }

    public partial class VehicleSeat : NetworkBehaviour
    {
        public Transform seatPosition;
        public Transform exitPosition;
        public bool ejectPassengerToGround;
        public bool hidePassenger = true;
        public EntityStates.SerializableEntityStateType passengerState;
        public CharacterBody currentPassengerBody;
        public CallbackCheck<bool, GameObject> handleVehicleExitRequestServer = new CallbackCheck<bool, GameObject>();

        public void EjectPassenger(GameObject bodyObject)
        {
            if (currentPassengerBody && currentPassengerBody.gameObject == bodyObject)
            {
                currentPassengerBody.currentVehicle = null;
                // The rider steps out at the exit point, back in its main state.
                if (exitPosition)
                {
                    bodyObject.transform.position = exitPosition.position;
                }
                EntityStateMachine bodyMachine = EntityStateMachine.FindByCustomName(bodyObject, "Body");
                if (bodyMachine)
                {
                    bodyMachine.SetNextStateToMain();
                }
                currentPassengerBody = null;
            }
        }
    }

    public partial class PlayerCharacterMasterController : NetworkBehaviour
    {
        private static readonly List<PlayerCharacterMasterController> instancesList = new List<PlayerCharacterMasterController>();
        public static readonly ReadOnlyCollection<PlayerCharacterMasterController> instances = new ReadOnlyCollection<PlayerCharacterMasterController>(instancesList);

        public NetworkUser networkUser;
        public CharacterMaster master;
        public PingerController pingerController;

        public CharacterBody body => master ? master.GetBody() : null;

        protected virtual void Awake()
        {
            master = GetComponent<CharacterMaster>();
            pingerController = GetComponent<PingerController>();
        }

        protected virtual void OnEnable()
        {
            instancesList.Add(this);
        }

        protected virtual void OnDisable()
        {
            instancesList.Remove(this);
        }

        protected virtual void Update()
        {
            // Beyond running its hook, the update does nothing in this stub. In the game, it reads
            // the player's controls and feeds them into the body's InputBankTest, so here inputs
            // only change when other code sets the buttons directly.
            global::On.RoR2.PlayerCharacterMasterController.Run_Update(s => { }, this);
        }
    }

    public partial class PingerController : NetworkBehaviour
    {
        public partial struct PingInfo
        {
            public bool active;
            public Vector3 origin;
            public GameObject targetGameObject;
        }

        public PingInfo currentPing;

        public void SetCurrentPing(PingInfo newPingInfo)
        {
            global::On.RoR2.PingerController.Run_SetCurrentPing((s, p) => s.currentPing = p, this, newPingInfo);
        }
    }

    public partial class CallbackCheck<TResult, TArg> where TResult : struct
    {
        public delegate void CallbackDelegate(TArg argument, ref TResult? result);

        private readonly List<CallbackDelegate> callbacks = new List<CallbackDelegate>();

        public void AddCallback(CallbackDelegate callback)
        {
            callbacks.Add(callback);
        }

        public void RemoveCallback(CallbackDelegate callback)
        {
            callbacks.Remove(callback);
        }

        public void Evaluate(TArg argument, ref TResult? result)
        {
            foreach (CallbackDelegate c in callbacks.ToArray())
            {
                c(argument, ref result);
                if (result.HasValue)
                {
                    return;
                }
            }
        }
    }

    public partial class Interactor : NetworkBehaviour
    {
    }

    public partial interface IInteractable
    {
        string GetContextString(Interactor activator);
        Interactability GetInteractability(Interactor activator);
        void OnInteractionBegin(Interactor activator);
        bool ShouldIgnoreSpherecastForInteractibility(Interactor activator);
        bool ShouldShowOnScanner();
        bool ShouldProximityHighlight();
    }

    public enum Interactability
    {
        Disabled,
        ConditionsNotMet,
        Available,
    }

    public partial interface IOnIncomingDamageServerReceiver
    {
        void OnIncomingDamageServer(DamageInfo damageInfo);
    }

    public partial interface IOnTakeDamageServerReceiver
    {
        void OnTakeDamageServer(DamageReport damageReport);
    }
}

// ChildLocator lives outside any namespace (used by files without `using RoR2;`).
public partial class ChildLocator : MonoBehaviour
{
    [Serializable]
    public partial struct NameTransformPair
    {
        public string name;
        public Transform transform;
    }

    public NameTransformPair[] transformPairs = new NameTransformPair[0];

    public T FindChildComponent<T>(string childName)
    {
        Transform t = FindChild(childName);
        return t ? t.GetComponent<T>() : default(T);
    }

    public Transform FindChild(string childName)
    {
        int i = FindChildIndex(childName);
        return i >= 0 ? transformPairs[i].transform : null;
    }

    public int FindChildIndex(string childName)
    {
        for (int i = 0; i < transformPairs.Length; i++)
        {
            if (transformPairs[i].name == childName)
            {
                return i;
            }
        }
        return -1;
    }
}
