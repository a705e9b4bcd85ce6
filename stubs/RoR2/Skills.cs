// Stand-in for the game's RoR2.Skills API (SkillDef, SkillFamily): plain data and behaviour so the plug-in's code runs. Not the game's code.
using EntityStates;
using RoR2;
using UnityEngine;

namespace RoR2.Skills
{
    /// <summary>Data for one skill; the virtual hooks are called by the GenericSkill holding it.</summary>
    public partial class SkillDef : ScriptableObject
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public string[] keywordTokens;
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority = InterruptPriority.Any;
        public int baseMaxStock = 1;
        public float baseRechargeInterval;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;
        public bool resetCooldownTimerOnUse;
        public bool fullRestockOnAssign = true;
        public bool dontAllowPastMaxStocks;
        public bool beginSkillCooldownOnSkillEnd;
        public bool isCombatSkill = true;
        public bool mustKeyPress;
        public bool canceledFromSprinting;
        public bool cancelSprintingOnActivation = true;
        public bool forceSprintDuringState;
        public bool attackSpeedBuffsRestockSpeed;

        /// <summary>Position in SkillCatalog.skillDefs (-1 until the catalog is filled).</summary>
        public int skillIndex = -1;

        /// <summary>Per-slot state a SkillDef keeps on the GenericSkill it is assigned to.</summary>
        public partial class BaseSkillInstanceData
        {
        }

        public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot)
        {
            return null;
        }

        public virtual bool IsReady(GenericSkill skillSlot)
        {
            return skillSlot != null && skillSlot.stock >= requiredStock;
        }

        /// <summary>Ready, and the activation machine's current (or pending) state yields to this skill's interruptPriority.</summary>
        public virtual bool CanExecute(GenericSkill skillSlot)
        {
            EntityStateMachine machine = skillSlot ? skillSlot.stateMachine : null;
            return IsReady(skillSlot) && machine && machine.CanInterruptState(interruptPriority);
        }

        /// <summary>
        /// Puts a new activationState on the activation machine, takes stockToConsume, restarts the
        /// recharge if resetCooldownTimerOnUse, stops sprinting if cancelSprintingOnActivation, and
        /// tells the body.
        /// </summary>
        public virtual void OnExecute(GenericSkill skillSlot)
        {
            EntityStateMachine machine = skillSlot.stateMachine;
            EntityState state = InstantiateNextState(skillSlot);
            if (machine && state != null)
            {
                machine.SetInterruptState(state, interruptPriority);
            }
            skillSlot.DeductStock(stockToConsume);
            if (resetCooldownTimerOnUse)
            {
                skillSlot.rechargeStopwatch = 0f;
            }
            CharacterBody body = skillSlot.characterBody;
            if (body)
            {
                if (cancelSprintingOnActivation)
                {
                    body.isSprinting = false;
                }
                body.OnSkillActivated(skillSlot);
            }
        }

        /// <summary>A new activationState; a skill state learns which slot started it.</summary>
        internal virtual EntityState InstantiateNextState(GenericSkill skillSlot)
        {
            if (activationState.stateType == null)
            {
                return null;
            }
            EntityState state = (EntityState)System.Activator.CreateInstance(activationState.stateType);
            if (state is BaseSkillState skillState)
            {
                skillState.activatorSkillSlot = skillSlot;
            }
            return state;
        }

        public virtual void OnFixedUpdate(GenericSkill skillSlot, float deltaTime)
        {
        }
    }

    public partial class SkillFamily : ScriptableObject
    {
        public Variant[] variants = new Variant[0];
        public uint defaultVariantIndex;

        /// <summary>Position in SkillCatalog.skillFamilies (-1 until the catalog is filled).</summary>
        public int catalogIndex = -1;

        internal SkillDef defaultSkillDef => variants.Length > 0 ? variants[System.Math.Min((int)defaultVariantIndex, variants.Length - 1)].skillDef : null;

        public partial struct Variant
        {
            public SkillDef skillDef;
            public UnlockableDef unlockableDef;
            public ViewablesCatalog.Node viewableNode;
        }
    }
}
