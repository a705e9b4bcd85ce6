using EntityStates;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    // A dropped Helldiver in the pod: when the pod is releasing them, they raise their arm
    // in salute and hold it until the state ends.
    public class HellpodSalute : GenericCharacterPod
    {
        private bool saluting;

        public override void OnEnter()
        {
            base.OnEnter();
            VehicleSeat seat = characterBody != null ? characterBody.currentVehicle : null;
            EntityStateMachine machine = seat != null ? EntityStateMachine.FindByCustomName(seat.gameObject, "Main") : null;
            // Salute at once only if the pod's Main machine is already releasing; otherwise Salute
            // must be called later.
            if (machine != null && machine.state is HellpodRelease)
            {
                Salute();
            }
        }

        public void Salute()
        {
            // Guarded so a second call does not restart the crossfade.
            if (saluting) return;
            saluting = true;
            base.PlayCrossfade("FullBody", "Emote1", 0.15f);
        }

        public override void OnExit()
        {
            // Only clear the layer if a salute played, so an unsaluted exit leaves the animation
            // alone.
            if (saluting) base.PlayCrossfade("FullBody", "Empty 0", 0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death; // nothing interrupts a drop
        }
    }
}
