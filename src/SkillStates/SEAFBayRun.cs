using EntityStates;
using RoR2;
using RoR2.EntityLogic;
using RoR2.Networking;
using RoR2.Orbs;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.UI;
using RoR2.Artifacts;
using RoR2.Mecanim;
using HelldiversMod.Modules;
using UnityEngine;
using HelldiversMod.Survivors.Helldiver.Components;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    // The run back to the bay: the orders live on an SEAFBayExit component (direction, speed, duration);
    // this state sprints along them until the time runs out or he leaves the ground, then uses them up.
    public class SEAFBayRun : BaseState
    {
        private SEAFBayExit order;
        private float duration;
        private bool wasGrounded;
        private float airTime;

        public override void OnEnter()
        {
            base.OnEnter();
            order = GetComponent<SEAFBayExit>();
            // Without orders there is nothing to run, so go straight back to main.
            if (order == null)
            {
                outer.SetNextStateToMain();
                return;
            }
            duration = order.duration;
            if (base.characterBody) base.characterBody.isSprinting = true;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (order == null) return; // no orders

            if (base.characterMotor)
            {
                // Pinned locomotion: steer along the orders on the ground, and hold their speed in the air.
                base.characterMotor.moveDirection = order.direction;
                if (!base.characterMotor.isGrounded)
                    base.characterMotor.velocity = new Vector3(order.direction.x * order.speed, base.characterMotor.velocity.y, order.direction.z * order.speed);
            }
            if (base.characterDirection) base.characterDirection.moveVector = order.direction;
            if (base.inputBank) base.inputBank.moveVector = order.direction; // anything reading the input bank sees the run

            if (base.characterMotor)
            {
                // Time spent off the ground after having touched it.
                if (base.characterMotor.isGrounded) wasGrounded = true;
                else if (wasGrounded) airTime += Time.fixedDeltaTime;
            }

            // More than 0.4 s off the ground ends the run early.
            if (base.isAuthority && (base.fixedAge >= duration || airTime > 0.4f)) // ran it out, or left the floor
                outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            if (base.characterBody) base.characterBody.isSprinting = false;
            // The orders are removed on every exit, so each run needs a fresh SEAFBayExit.
            if (order) EntityState.Destroy(order); // used up
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Vehicle priority keeps lesser states from cutting the run short.
            return InterruptPriority.Vehicle;
        }
    }
}
