/*
 * Ground dodge roll. Along a direction fixed on entry, horizontal speed eases from 4.5x to 2x move
 * speed over 0.65 s, while a vertical hop runs through rootMotion with its own velocity and
 * gravity. The server grants armor and invincibility on entry and a brief slow on exit. The
 * authority ends the roll on landing or at its duration, and the direction is serialized so every
 * copy follows the same path.
 */
using EntityStates;
using HelldiversMod.Modules;
using RoR2;
using RoR2.EntityLogic;
using RoR2.Networking;
using RoR2.Orbs;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.UI;
using RoR2.Artifacts;
using RoR2.Mecanim;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using static RoR2.CameraTargetParams;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class Roll : BaseSkillState
    {
        /// <summary>
        /// The duration also sets how long the speed eases, how long the invincibility lasts, and
        /// the armor time of 1.95 s.
        /// </summary>
        public static float duration = 0.65f;
        public static float initialSpeedCoefficient = 4.5f;
        public static float finalSpeedCoefficient = 2f;
        public static float diveVerticalKick = 10f;
        public static float diveGravity = 22f;

        private float rollSpeed;
        private float velocityY;
        private Vector3 forwardDirection;
        private Animator animator;

        public override void OnEnter()
        {
            base.OnEnter();
            animator = base.GetModelAnimator();

            if (base.isAuthority && base.inputBank && base.characterDirection)
            {
                // With no stick input the roll follows the current facing.
                forwardDirection = ((base.inputBank.moveVector == Vector3.zero) ? base.characterDirection.forward : base.inputBank.moveVector).normalized;
            }

            RecalculateRollSpeed();
            // Example: the hop starts at 10 and loses 22 per second, so it peaks near 0.45 s at
            // about 2.3 units and is falling at about -4.3 by 0.65 s.
            velocityY = diveVerticalKick;

            if (base.characterMotor && base.characterDirection)
            {
                // Leave the floor so the dive can lift off.
                base.characterMotor.Motor.ForceUnground(0.1f);

                base.characterMotor.velocity = new Vector3(forwardDirection.x * rollSpeed, 0f, forwardDirection.z * rollSpeed);
                // Stick steering is blocked until the body hits something. OnExit clears this
                // flag.
                base.characterMotor.disableAirControlUntilCollision = true;
            }

            if (animator)
            {
                animator.SetTrigger("Dive");
                animator.SetBool("IsDiving", true);
            }

            if (NetworkServer.active)
            {
                // Armor for three times the roll's length, invincibility for the roll itself.
                base.characterBody.AddTimedBuff(HelldiversBuffs.armorBuff, 3f * duration);
                // Only the server adds buffs. Both buffs are timed, so nothing has to remove them
                // on exit.
                base.characterBody.AddTimedBuff(RoR2.RoR2Content.Buffs.HiddenInvincibility, duration);
            }
        }

        private void RecalculateRollSpeed()
        {
            // Example: halfway through, at 0.325 s, the coefficient is 3.25, so a move speed of 7
            // gives about 22.75.
            rollSpeed = base.moveSpeedStat * Mathf.Lerp(initialSpeedCoefficient, finalSpeedCoefficient, base.fixedAge / duration);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            RecalculateRollSpeed();

            if (base.characterDirection)
            {
                base.characterDirection.forward = forwardDirection;
            }

            if (base.characterMotor && base.characterDirection)
            {
                // Vertical velocity is forced to zero every tick, so the only vertical movement
                // comes from rootMotion.
                base.characterMotor.velocity = new Vector3(forwardDirection.x * rollSpeed, 0f, forwardDirection.z * rollSpeed);

                // Velocity sets the horizontal; rootMotion.y is the whole vertical - it rises, then dips and settles.
                velocityY -= diveGravity * Time.fixedDeltaTime;
                base.characterMotor.rootMotion += new Vector3(0f, velocityY * Time.fixedDeltaTime, 0f);
            }

            // Short landing grace so the roll doesn't end on the first grounded frame - and a hard end at the
            // roll's duration, in case the body never grounds again.
            bool landed = base.fixedAge >= 0.15f && base.characterMotor && base.characterMotor.isGrounded;
            // The roll always ends by 0.65 s, even if the body never lands.
            bool timedOut = base.fixedAge >= duration;
            if (base.isAuthority && (landed || timedOut))
            {
                outer.SetNextStateToMain();
                return;
            }
        }

        public override void OnExit()
        {
            if (animator)
            {
                animator.SetBool("IsDiving", false);
                animator.ResetTrigger("Dive");
            }

            if (base.characterMotor)
            {
                base.characterMotor.disableAirControlUntilCollision = false;
                // Clears any unapplied hop offset.
                base.characterMotor.rootMotion = Vector3.zero;
            }
            if (NetworkServer.active)
            {
                // A short slow after the roll.
                base.characterBody.AddTimedBuff(RoR2.RoR2Content.Buffs.Slow50, 0.6f);
            }

            base.OnExit();
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // OnDeserialize reads the direction back in the same order.
            writer.Write(forwardDirection);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            forwardDirection = reader.ReadVector3();
        }
    }
}
