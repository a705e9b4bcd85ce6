// Stand-in for the game's EntityStates API (EntityState, BaseState, BaseSkillState, GenericProjectileBaseState...): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates
{
    public enum InterruptPriority
    {
        Any,
        Skill,
        PrioritySkill,
        Vehicle,
        Death,
    }

    public partial struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }

        public Type stateType { get; set; }
    }

    /// <summary>
    /// One state of an EntityStateMachine. The machine sets <see cref="outer"/> and drives the
    /// virtual calls; the convenience members read components from the machine's GameObject.
    /// </summary>
    public partial class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;
        public float age;

        protected GameObject gameObject => outer ? outer.gameObject : null;

        protected Transform transform => outer ? outer.transform : null;

        protected CharacterBody characterBody => GetComponent<CharacterBody>();

        protected SkillLocator skillLocator => GetComponent<SkillLocator>();

        protected InputBankTest inputBank => GetComponent<InputBankTest>();

        protected CharacterMotor characterMotor => GetComponent<CharacterMotor>();

        protected CharacterDirection characterDirection => GetComponent<CharacterDirection>();

        protected ModelLocator modelLocator => GetComponent<ModelLocator>();

        protected bool isAuthority
        {
            get
            {
                CharacterBody body = characterBody;
                return body ? body.hasEffectiveAuthority : NetworkServer.active;
            }
        }

        protected T GetComponent<T>()
        {
            return outer ? outer.GetComponent<T>() : default(T);
        }

        protected static void Destroy(UnityEngine.Object obj)
        {
            UnityEngine.Object.Destroy(obj);
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void FixedUpdate()
        {
            fixedAge += Time.fixedDeltaTime;
        }

        public virtual void Update()
        {
            age += Time.deltaTime;
        }

        public virtual void ModifyNextState(EntityState nextState)
        {
        }

        public virtual InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }

        public virtual void OnSerialize(NetworkWriter writer)
        {
        }

        public virtual void OnDeserialize(NetworkReader reader)
        {
        }

        protected Ray GetAimRay()
        {
            InputBankTest bank = inputBank;
            if (bank)
            {
                return new Ray(bank.aimOrigin, bank.aimDirection);
            }
            Transform t = transform;
            return t ? new Ray(t.position, t.forward) : new Ray(Vector3.zero, Vector3.forward);
        }

        /// <summary>
        /// duration and snap are ignored in this stub, which only turns the facing toward the aim;
        /// the game's version also keeps the body in aim mode for the duration.
        /// </summary>
        protected void StartAimMode(float duration = 2f, bool snap = false)
        {
            CharacterDirection direction = characterDirection;
            InputBankTest bank = inputBank;
            if (direction && bank)
            {
                direction.moveVector = bank.aimDirection;
            }
        }

        protected Transform GetModelTransform()
        {
            ModelLocator locator = modelLocator;
            return locator ? locator.modelTransform : null;
        }

        protected Animator GetModelAnimator()
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponent<Animator>() : null;
        }

        protected Transform FindModelChild(string childName)
        {
            Transform model = GetModelTransform();
            ChildLocator locator = model ? model.GetComponent<ChildLocator>() : null;
            return locator ? locator.FindChild(childName) : null;
        }

        /// <summary>
        /// duration is ignored here and the playback-rate parameter is fixed at 1, so the clip
        /// plays at normal speed; in the game the rate is set so the animation fits the duration.
        /// </summary>
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration = 0f)
        {
            Animator animator = GetModelAnimator();
            if (!animator)
            {
                return;
            }
            int layer = animator.GetLayerIndex(layerName);
            if (!string.IsNullOrEmpty(playbackRateParam))
            {
                animator.SetFloat(playbackRateParam, 1f);
            }
            if (crossfadeDuration > 0f)
            {
                animator.CrossFadeInFixedTime(animationStateName, crossfadeDuration, layer);
            }
            else
            {
                animator.Play(animationStateName, layer, 0f);
            }
        }

        protected void PlayAnimation(string layerName, int animationStateHash)
        {
            Animator animator = GetModelAnimator();
            if (animator)
            {
                animator.CrossFadeInFixedTime(animationStateHash, 0f, animator.GetLayerIndex(layerName));
            }
        }

        protected void PlayCrossfade(string layerName, string animationStateName, float crossfadeDuration)
        {
            Animator animator = GetModelAnimator();
            if (animator)
            {
                animator.CrossFadeInFixedTime(animationStateName, crossfadeDuration, animator.GetLayerIndex(layerName));
            }
        }

        /// <summary>
        /// As with PlayAnimation, duration is ignored and the rate parameter stays at 1, unlike the
        /// game, which scales it to fit the duration.
        /// </summary>
        protected void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration)
        {
            Animator animator = GetModelAnimator();
            if (!animator)
            {
                return;
            }
            if (!string.IsNullOrEmpty(playbackRateParam))
            {
                animator.SetFloat(playbackRateParam, 1f);
            }
            animator.CrossFadeInFixedTime(animationStateName, crossfadeDuration, animator.GetLayerIndex(layerName));
        }
    }

    /// <summary>An EntityState that copies the body's combat stats on enter.</summary>
    public partial class BaseState : EntityState
    {
        protected float damageStat;
        protected float attackSpeedStat = 1f;
        protected float moveSpeedStat;
        protected float critStat;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody body = characterBody;
            if (body)
            {
                damageStat = body.damage;
                attackSpeedStat = body.attackSpeed > 0f ? body.attackSpeed : 1f;
                moveSpeedStat = body.moveSpeed;
                critStat = body.crit;
            }
        }

        protected bool RollCrit()
        {
            CharacterBody body = characterBody;
            return body && Util.CheckRoll(critStat, body.master);
        }
    }

    /// <summary>A BaseState started by a skill; <see cref="activatorSkillSlot"/> is the skill that started it.</summary>
    public partial class BaseSkillState : BaseState
    {
        public GenericSkill activatorSkillSlot;

        protected bool IsKeyDownAuthority()
        {
            SkillLocator locator = skillLocator;
            InputBankTest bank = inputBank;
            if (!locator || !bank || activatorSkillSlot == null)
            {
                return false;
            }
            if (activatorSkillSlot == locator.primary) return bank.skill1.down;
            if (activatorSkillSlot == locator.secondary) return bank.skill2.down;
            if (activatorSkillSlot == locator.utility) return bank.skill3.down;
            if (activatorSkillSlot == locator.special) return bank.skill4.down;
            return false;
        }
    }

    /// <summary>
    /// The body's main state: each fixed step, the motor steers along the input bank's moveVector
    /// (what the player or the AI points), and a held skill button runs its slot's skill
    /// (ExecuteIfReady); a mustKeyPress skill runs only on the step the button was pressed.
    /// </summary>
    public partial class GenericCharacterMain : BaseState
    {
        /// <summary>
        /// Only movement and skill presses are handled in this stub; the game's main state also
        /// handles jumping, sprinting and aiming.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            InputBankTest bank = inputBank;
            SkillLocator locator = skillLocator;
            if (isAuthority && bank && characterMotor)
            {
                characterMotor.moveDirection = bank.moveVector;
            }
            if (!isAuthority || !bank || !locator)
            {
                return;
            }
            PerformSkill(locator.primary, bank.skill1);
            PerformSkill(locator.secondary, bank.skill2);
            PerformSkill(locator.utility, bank.skill3);
            PerformSkill(locator.special, bank.skill4);
        }

        private static void PerformSkill(GenericSkill skill, InputBankTest.ButtonState button)
        {
            if (skill && skill.skillDef && (skill.skillDef.mustKeyPress ? button.justPressed : button.down))
            {
                skill.ExecuteIfReady();
            }
        }
    }

    /// <summary>The spawn state: hands over to the main state on its first tick.</summary>
    public partial class SpawnTeleporterState : BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }

    public partial class Idle : EntityState
    {
    }

    public partial class StunState : BaseState
    {
    }

    public partial class GenericCharacterPod : BaseState
    {
    }

    /// <summary>
    /// Waits <c>baseDelayBeforeFiringProjectile</c> (scaled by attack speed), fires one projectile
    /// along the aim ray through <see cref="ModifyProjectileInfo"/>, and returns to main after
    /// <c>baseDuration</c>.
    /// </summary>
    public partial class GenericProjectileBaseState : BaseState
    {
        public GameObject projectilePrefab;
        public string attackSoundString;
        public float baseDuration;
        public float baseDelayBeforeFiringProjectile;
        public float damageCoefficient;
        public float force;
        public float recoilAmplitude;
        public float bloom;

        protected float duration;
        protected float delayBeforeFiringProjectile;
        protected bool firedProjectile;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            delayBeforeFiringProjectile = baseDelayBeforeFiringProjectile / attackSpeedStat;
            StartAimMode(duration + 2f);
            PlayAnimation(duration);
            if (!string.IsNullOrEmpty(attackSoundString))
            {
                Util.PlaySound(attackSoundString, gameObject);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!firedProjectile && fixedAge >= delayBeforeFiringProjectile)
            {
                FireProjectile();
            }
            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// recoilAmplitude and bloom are never read in this stub, while the game's state applies
        /// them as recoil and spread bloom when it fires.
        /// </summary>
        protected void FireProjectile()
        {
            firedProjectile = true;
            if (!isAuthority)
            {
                return;
            }
            Ray aim = GetAimRay();
            FireProjectileInfo info = new FireProjectileInfo
            {
                projectilePrefab = projectilePrefab,
                position = aim.origin,
                rotation = Util.QuaternionSafeLookRotation(aim.direction),
                owner = gameObject,
                damage = damageStat * damageCoefficient,
                force = force,
                crit = RollCrit(),
            };
            ModifyProjectileInfo(ref info);
            ProjectileManager.instance.FireProjectile(info);
        }

        public virtual void ModifyProjectileInfo(ref FireProjectileInfo fireProjectileInfo)
        {
        }

        public virtual void PlayAnimation(float duration)
        {
        }
    }
}
