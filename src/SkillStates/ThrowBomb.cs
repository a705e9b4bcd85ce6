/*
 * Throws a frag grenade through GenericProjectileBaseState. OnEnter fills in the base state's
 * tuning fields, and the base state fires after its delay. ModifyProjectileInfo then moves the
 * launch to the right hand, applies the shared lob and fixed speed, tags the damage as secondary,
 * and shortens the fuse by cookedSeconds.
 */
using System;
using EntityStates;
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class ThrowBomb : GenericProjectileBaseState
    {
        public static float BaseDuration = 0.65f;
        public static float BaseDelayDuration = 0.28f;
        /// <summary>
        /// A static initializer, read once when the class is first used; later changes to the
        /// source value are not picked up.
        /// </summary>
        public static float DamageCoefficient = HelldiversStaticValues.fragGrenadeDamageCoefficient;

        public float cookedSeconds;

        public override void OnEnter()
        {
            projectilePrefab = HelldiversAssets.fragGrenadeProjectilePrefab;
            attackSoundString = "Play_commando_M2_grenade_throw";

            baseDuration = BaseDuration;
            baseDelayBeforeFiringProjectile = BaseDelayDuration;
            this.damageCoefficient = DamageCoefficient;
            this.force = 80f;
            this.recoilAmplitude = 0.1f;
            this.bloom = 10f;

            // The fields above are assigned first so base.OnEnter starts with them.
            base.OnEnter();

            // Roughly 60% of throws request the grenade callout, and only the authority makes the
            // request.
            if (base.isAuthority && UnityEngine.Random.value < 0.6f)
                HelldiverVoice.Request(base.characterBody, "Play_VO_Grenadethrow", 8f);
        }

        //Throw from the hand; holding the button cooks the fuse down
        public override void ModifyProjectileInfo(ref FireProjectileInfo fireProjectileInfo)
        {
            base.ModifyProjectileInfo(ref fireProjectileInfo);

            HelldiversAnimatorDriver driver = base.characterBody ? base.characterBody.GetComponent<HelldiversAnimatorDriver>() : null;
            // Without a hand bone, the origin the base state chose is kept.
            if (driver != null && driver.HandR) fireProjectileInfo.position = driver.HandR.position;

            ThrowBeacon.ApplyLob(ref fireProjectileInfo);

            fireProjectileInfo.damageTypeOverride = DamageTypeCombo.GenericSecondary;

            // At 0 the prefab's own fuse stays. Otherwise the fuse is shortened but never below
            // 0.4 s: holding 1.8 s on a 2 s fuse still leaves 0.4.
            if (cookedSeconds > 0f)
                fireProjectileInfo.fuseOverride = Mathf.Max(HelldiversStaticValues.fragGrenadeFuse - cookedSeconds, 0.4f);
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }

        public override void PlayAnimation(float duration)
        {
            base.PlayAnimation("Gesture", "GrenadeToss", "Toss.playbackRate", duration, 0f);
        }
    }
}
