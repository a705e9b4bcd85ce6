/*
 * Throws a stun grenade through GenericProjectileBaseState, with a zero damage coefficient. The
 * tuning fields are filled in before base.OnEnter. ModifyProjectileInfo then moves the launch to
 * the right hand bone and applies the shared lob and fixed throw speed.
 */
using EntityStates;
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class ThrowStun : GenericProjectileBaseState
    {
        public static float BaseDuration = 0.65f;
        public static float BaseDelayDuration = 0.28f;

        public override void OnEnter()
        {
            projectilePrefab = HelldiversAssets.stunGrenadeProjectilePrefab;
            attackSoundString = "Play_commando_M2_grenade_throw";

            baseDuration = BaseDuration;
            baseDelayBeforeFiringProjectile = BaseDelayDuration;
            // Zero coefficient, so the grenade carries no damage scaled from the thrower.
            this.damageCoefficient = 0f;
            this.force = 80f;
            this.recoilAmplitude = 0.1f;
            this.bloom = 10f;

            base.OnEnter();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }

        public override void ModifyProjectileInfo(ref FireProjectileInfo fireProjectileInfo)
        {
            base.ModifyProjectileInfo(ref fireProjectileInfo);

            HelldiversAnimatorDriver driver = base.characterBody ? base.characterBody.GetComponent<HelldiversAnimatorDriver>() : null;
            // The hand position replaces the base origin only when the animator driver exposes a
            // right hand.
            if (driver != null && driver.HandR) fireProjectileInfo.position = driver.HandR.position;

            // Lobs the aim 8 degrees up and forces the speed to ThrowBeacon.throwForce.
            ThrowBeacon.ApplyLob(ref fireProjectileInfo);
        }

        public override void PlayAnimation(float duration)
        {
            base.PlayAnimation("Gesture", "GrenadeToss", "Toss.playbackRate", duration, 0f);
        }
    }
}
