using EntityStates;
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    /// <summary>
    /// A gun: the stock is the magazine and the stock recharge is the reload. Every shot restarts
    /// the grace timer; once the gun has been left alone for graceDuration with rounds missing, the
    /// skill's machine enters reloadState, which waits on the recharge.
    /// </summary>
    public class GunSkillDef : SkillDef
    {
        public SerializableEntityStateType reloadState;
        public float graceDuration;

        private class InstanceData : BaseSkillInstanceData
        {
            public float graceStopwatch;
            public float pace = 1f;
        }

        public override BaseSkillInstanceData OnAssigned(GenericSkill skillSlot)
        {
            return new InstanceData();
        }

        public override void OnExecute(GenericSkill skillSlot)
        {
            base.OnExecute(skillSlot);
            if (skillSlot.skillInstanceData is InstanceData data) data.graceStopwatch = 0f;
        }

        public override void OnFixedUpdate(GenericSkill skillSlot, float deltaTime)
        {
            base.OnFixedUpdate(skillSlot, deltaTime);
            if (!(skillSlot.skillInstanceData is InstanceData data)) return;

            if (skillSlot.stock >= skillSlot.maxStock)
            {
                data.graceStopwatch = 0f;
                return;
            }

            // The pace speeds the restock on top of the game's own recharge, and like it runs at
            // attack speed where the def says so.
            CharacterBody body = skillSlot.characterBody;
            float speed = attackSpeedBuffsRestockSpeed && body ? body.attackSpeed : 1f;
            if (data.pace != 1f) skillSlot.rechargeStopwatch += deltaTime * speed * (data.pace - 1f);

            if (!body || !body.hasEffectiveAuthority) return;

            EntityStateMachine machine = EntityStateMachine.FindByCustomName(skillSlot.gameObject, activationStateMachineName);
            // Only an idle gun starts reloading; a shot or a reload already running holds the timer.
            if (!machine || machine.state == null || machine.state.GetType() != machine.mainStateType.stateType)
            {
                data.graceStopwatch = 0f;
                return;
            }

            data.graceStopwatch += deltaTime;
            if (data.graceStopwatch >= graceDuration && reloadState.stateType != null)
            {
                data.graceStopwatch = 0f;
                machine.SetNextState((EntityState)Activator.CreateInstance(reloadState.stateType));
            }
        }

        /// <summary>Multiplies this slot's restock rate; 1 is the normal pace.</summary>
        public void SetPace(GenericSkill skill, float paceMultiplier)
        {
            if (skill.skillInstanceData is InstanceData data) data.pace = paceMultiplier;
        }

        /// <summary>
        /// The playback rate for a reload animation made for the base interval: faster when the
        /// recharge is shorter, when attack speed shortens the restock, and with the pace.
        /// </summary>
        public float ReloadSpeed(GenericSkill skill)
        {
            float interval = skill.finalRechargeInterval;
            float rate = interval > 0f ? baseRechargeInterval / interval : 1f;
            if (attackSpeedBuffsRestockSpeed && skill.characterBody) rate *= skill.characterBody.attackSpeed;
            if (skill.skillInstanceData is InstanceData data) rate *= data.pace;
            return rate;
        }
    }
}
