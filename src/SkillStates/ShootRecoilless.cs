/*
 * Fires one projectile from the recoilless rifle and holds for 1.5 seconds divided by attack
 * speed. The server counts the shot for power-weapon sync, every instance plays animation, flash
 * and sound, and the authority spawns the projectile along the aim ray passed through the recoil
 * component. The Recoilless kick is added after that. During the state the authority faces its
 * aim, a chamber sound plays once at 0.35 seconds, and the authority returns to the main state at
 * the end.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class ShootRecoilless : BaseSkillState
    {
        public static float baseDuration = 1.5f;
        public static float damageCoefficient = HelldiversStaticValues.recoillessDamageCoefficient;
        public static float procCoefficient = 1f;
        public static float force = 2000f;

        private float duration;
        private bool chambered;
        private const string muzzleString = "MuzzleGun";

        public override void OnEnter()
        {
            base.OnEnter();
            base.StartAimMode(2f, false);
            duration = baseDuration / attackSpeedStat;
            if (NetworkServer.active)
            {
                base.characterBody.GetComponent<HelldiversPowerWeaponSync>().ServerCountShot();
            }

            base.PlayAnimation("Impact", "Fire", "Fire.playbackRate", duration, 0f);
            EffectManager.SimpleMuzzleFlash(FirePistol2.muzzleEffectPrefab, base.gameObject, muzzleString, false);
            Util.PlaySound("Play_Recoilless_Fire", base.gameObject);

            HelldiverRecoil recoil = base.characterBody.GetComponent<HelldiverRecoil>();
            if (base.isAuthority)
            {
                Ray shotRay = recoil.Kicked(base.GetAimRay());
                // No target is given, and a speed override of -1 leaves the prefab's own speed in
                // place.
                ProjectileManager.instance.FireProjectile(HelldiversAssets.recoillessProjectilePrefab, shotRay.origin,
                    Util.QuaternionSafeLookRotation(shotRay.direction), base.gameObject,
                    damageStat * damageCoefficient, force, base.RollCrit(),
                    DamageColorIndex.Default, null, -1f, DamageTypeCombo.GenericPrimary);
            }
            recoil.AddKick(RecoilProfile.Recoilless, 0);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (base.isAuthority)
            {
                base.characterDirection.moveVector = base.GetAimRay().direction;
            }

            // The chamber cue uses a fixed 0.35 seconds that is not scaled by attack speed; e.g.
            // at attack speed 5 the state lasts 0.3 seconds and ends before the sound plays.
            if (!chambered && base.fixedAge >= 0.35f)
            {
                chambered = true;
                Util.PlaySound("Play_Recoilless_Chamber", base.gameObject);
            }

            if (base.isAuthority && base.fixedAge >= duration)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
