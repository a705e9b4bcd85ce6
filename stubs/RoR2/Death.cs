// Stand-in for the game's RoR2 API (a body's death: CharacterDeathBehavior and the GenericCharacterDeath state that lets the model go limp): plain behaviour so the plug-in's code runs. Not the game's code.
using UnityEngine;

namespace RoR2
{
    public partial class CharacterDeathBehavior
    {
        public EntityStates.SerializableEntityStateType deathState = new EntityStates.SerializableEntityStateType(typeof(EntityStates.GenericCharacterDeath));

        /// <summary>The body died: its main machine goes to the death state, its side machines idle.</summary>
        public void OnDeath()
        {
            if (deathStateMachine && deathState.stateType != null)
            {
                deathStateMachine.SetNextState((EntityStates.EntityState)System.Activator.CreateInstance(deathState.stateType));
            }
            foreach (EntityStateMachine machine in idleStateMachine)
            {
                if (machine)
                {
                    machine.SetNextState(new EntityStates.Idle());
                }
            }
        }
    }
}

namespace EntityStates
{
    /// <summary>Death: the model's ragdoll takes over (animator and listed components off).</summary>
    public partial class GenericCharacterDeath : BaseState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            Transform model = GetModelTransform();
            RoR2.RagdollController ragdoll = model ? model.GetComponent<RoR2.RagdollController>() : null;
            if (ragdoll)
            {
                ragdoll.BeginRagdoll(characterMotor ? characterMotor.velocity : Vector3.zero);
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
