/*
 * Dodge state with two modes, fixed when it starts. On the ground it is a roll whose horizontal
 * speed falls from 2.6x to 1x move speed over 0.45 s, with a small hop driven through rootMotion.
 * In the air it is a single horizontal push at 2x move speed that lasts until landing or 4 s. The
 * authority picks the mode and direction, and OnSerialize sends both so every copy runs the same
 * dive. The server grants invincibility for the whole dive plus a 0.2 s tail, and fall damage
 * immunity while airborne.
 */
using EntityStates;
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using KinematicCharacterController;
using RoR2;
using RoR2.EntityLogic;
using RoR2.Navigation;
using RoR2.Networking;
using RoR2.Orbs;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.UI;
using RoR2.Artifacts;
using RoR2.ExpansionManagement;
using RoR2.Mecanim;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using static RoR2.CameraTargetParams;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class DiveRoll : BaseSkillState
    {
        public static float duration = 0.45f;
        public static float initialSpeedCoefficient = 2.6f;
        public static float finalSpeedCoefficient = 1f;
        public static float verticalKick = 6.3f;
        public static float gravity = 22f;
        public static float iFrameTail = 0.2f;
        public static float airPushCoefficient = 2f;
        public static float airMaxDuration = 4f;

        private float rollSpeed;
        private float velocityY;
        private bool airborne;
        private Vector3 forwardDirection;

        public override void OnEnter()
        {
            base.OnEnter();
            if (base.isAuthority)
            {
                // Only the authority reads the grounded flag. Other copies get airborne through
                // OnDeserialize.
                airborne = base.characterMotor && !base.characterMotor.isGrounded;
            }

            if (base.isAuthority && base.inputBank && base.characterDirection)
            {
                // With no stick input the dive follows the current facing. Normalizing means the
                // distance depends only on rollSpeed.
                forwardDirection = ((base.inputBank.moveVector == Vector3.zero) ? base.characterDirection.forward : base.inputBank.moveVector).normalized;
            }

            // Mathf.Lerp clamps its factor at 1. An air dive that runs past 0.45 s therefore stays
            // at 1x move speed instead of slowing further.
            RecalculateRollSpeed();
            // The hop speed is used only by the ground roll. Gravity pulls it down each tick in
            // FixedUpdate.
            velocityY = verticalKick;

            if (base.characterMotor && base.characterDirection)
            {
                // Airborne: a single push along the dive. On the ground: the sustained roll.
                if (airborne)
                {
                    float airSpeed = base.moveSpeedStat * airPushCoefficient;
                    // The current vertical velocity is kept so an air dive continues the rise or
                    // fall already under way. Later ticks never set velocity in this mode, so the
                    // motor carries the push from here.
                    base.characterMotor.velocity = new Vector3(forwardDirection.x * airSpeed, base.characterMotor.velocity.y, forwardDirection.z * airSpeed);
                }
                else
                {
                    // Forcing the body off the ground lets the rootMotion hop lift it. Vertical
                    // velocity is zero because the hop is applied separately.
                    base.characterMotor.Motor.ForceUnground(0.1f);
                    base.characterMotor.velocity = new Vector3(forwardDirection.x * rollSpeed, 0f, forwardDirection.z * rollSpeed);
                }
                // Blocks steering with the stick until the body hits something. OnExit clears this
                // flag.
                base.characterMotor.disableAirControlUntilCollision = true;
            }

            DiveRollTracker tracker = GetComponent<DiveRollTracker>();
            if (base.isAuthority && airborne && tracker)
            {
                // This is set only for air dives and only on the authority.
                tracker.airDiveUsed = true;
            }

            Animator animator = base.GetModelAnimator();
            if (animator)
            {
                animator.SetTrigger("Dive");
                animator.SetBool("IsDiving", true);
            }

            if (NetworkServer.active)
            {
                // This buff has no timer and is removed in OnExit, so these two calls must stay
                // paired.
                base.characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
                if (airborne)
                {
                    // The 0.25 s buff is renewed every airborne tick in FixedUpdate, which keeps
                    // fall damage off through the dive and briefly after it.
                    base.characterBody.AddTimedBuff(JunkContent.Buffs.IgnoreFallDamage, 0.25f, 1);
                }
            }
        }

        private void RecalculateRollSpeed()
        {
            rollSpeed = base.moveSpeedStat * Mathf.Lerp(initialSpeedCoefficient, finalSpeedCoefficient, base.fixedAge / duration);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            RecalculateRollSpeed();

            if (base.characterDirection)
            {
                // Holds the facing on the dive direction every tick, whatever the input does.
                base.characterDirection.forward = forwardDirection;
            }

            if (NetworkServer.active && airborne)
            {
                base.characterBody.AddTimedBuff(JunkContent.Buffs.IgnoreFallDamage, 0.25f, 1);
            }

            if (base.characterMotor && base.characterDirection)
            {
                // The ground roll, plus a gentle dip so it crests and settles.
                if (!airborne)
                {
                    base.characterMotor.velocity = new Vector3(forwardDirection.x * rollSpeed, 0f, forwardDirection.z * rollSpeed);
                    // Example: the hop starts at 6.3 and loses 22 per second, so it peaks near
                    // 0.29 s, reaches about 0.9 units high, and is falling at about -3.6 by 0.45
                    // s.
                    velocityY -= gravity * Time.fixedDeltaTime;
                    base.characterMotor.rootMotion += new Vector3(0f, velocityY * Time.fixedDeltaTime, 0f);
                }
            }

            // Landing cuts the dive short so you can fire again straight away.
            bool landed = base.fixedAge >= 0.15f && base.characterMotor && base.characterMotor.isGrounded;
            // The 0.15 s grace stops the dive ending at once, before the forced unground has taken
            // effect.
            bool timedOut = airborne ? base.fixedAge >= airMaxDuration : base.fixedAge >= duration;
            if (base.isAuthority && (landed || timedOut))
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            Animator animator = base.GetModelAnimator();
            if (animator)
            {
                animator.SetBool("IsDiving", false);
                animator.ResetTrigger("Dive");
            }

            if (base.characterMotor)
            {
                base.characterMotor.disableAirControlUntilCollision = false;
                // Clears any unapplied hop offset so it does not move the body after the state
                // ends.
                base.characterMotor.rootMotion = Vector3.zero;
            }
            if (NetworkServer.active)
            {
                // Swaps the untimed invincibility for a 0.2 s timed one, so protection lasts a
                // moment past the dive.
                base.characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
                base.characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, iFrameTail);
            }

            base.OnExit();
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The write order must match the read order in OnDeserialize.
            writer.Write(forwardDirection);
            writer.Write(airborne);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            forwardDirection = reader.ReadVector3();
            airborne = reader.ReadBoolean();
        }
    }
}
