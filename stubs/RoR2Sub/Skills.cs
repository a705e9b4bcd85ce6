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

        public virtual bool CanExecute(GenericSkill skillSlot)
        {
            return IsReady(skillSlot);
        }

        public virtual void OnExecute(GenericSkill skillSlot)
        {
        }

        public virtual void OnFixedUpdate(GenericSkill skillSlot, float deltaTime)
        {
        }
    }

    public partial class SkillFamily : ScriptableObject
    {
        public Variant[] variants = new Variant[0];
        public uint defaultVariantIndex;

        public partial struct Variant
        {
            public SkillDef skillDef;
            public UnlockableDef unlockableDef;
            public ViewablesCatalog.Node viewableNode;
        }
    }
}
