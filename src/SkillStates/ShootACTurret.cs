/*
 * Fires a burst of turret rounds as projectiles: one on entry and the rest from FixedUpdate at
 * fixed intervals. The state returns to the main state once the burst and its end delay are over.
 * Each round's muzzle flash, sound and barrel kick play on every machine. Only the authority
 * spawns the projectile, aimed along TurretAimController's direction when there is one.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates {
    public class ShootACTurret : BaseSkillState {
        public static int burstCount = 3;
        public static float burstFireInterval = 0.22f;
        public static float burstEndDelay = 1.2f;
        public static float damageCoefficient = HelldiversStaticValues.acTurretDamageCoefficient;
        public static float procCoefficient = 1f;
        public static float force = 400f;
        public static float range = 80f;

        /// <summary>
        /// With the defaults, (3 − 1) × 0.22 + 1.2 = 1.64 s pass from entry until the state ends;
        /// attack speed does not change it.
        /// </summary>
        private float TotalDuration => (burstCount - 1) * burstFireInterval + burstEndDelay;
        private int shotsFired;

        public override void OnEnter() {
            base.OnEnter();
            FireRound();
            shotsFired = 1;
        }

        public override void FixedUpdate() {
            base.FixedUpdate();

            // Round n, counting from 0, fires once fixedAge reaches n × 0.22, so at 0, 0.22 and
            // 0.44 s; at most one round fires per tick.
            if (shotsFired < burstCount && fixedAge >= shotsFired * burstFireInterval) {
                FireRound();
                shotsFired++;
            }

            if (isAuthority && fixedAge >= TotalDuration) {
                outer.SetNextStateToMain();
            }
        }

        private void FireRound() {
            EffectManager.SimpleMuzzleFlash(FirePistol2.muzzleEffectPrefab, gameObject, "MuzzleGun", false);
            // the sentry itself is the gun
            Util.PlaySound("Play_ACSentry_Fire", gameObject);

            // the barrel kicks with every round, on every machine
            var modelTransform = GetModelTransform();
            // Looked up on each round, so a model without BarrelRecoil just skips the kick.
            var barrelRecoil = modelTransform != null ? modelTransform.GetComponent<BarrelRecoil>() : null;
            if (barrelRecoil != null) barrelRecoil.Kick();

            // authority only: the projectile is networked, so only one machine fires it.
            if (!isAuthority) return;
            var aimRay = GetAimRay();
            var aim = characterBody.GetComponent<TurretAimController>();
            // A zero CurrentFireDirection counts as no direction, and the aim ray's direction is
            // used instead.
            Vector3 fireDir = aim != null && aim.CurrentFireDirection != Vector3.zero
                ? aim.CurrentFireDirection : aimRay.direction;
            // From the muzzle child when there is one.
            Transform muzzle = FindModelChild("MuzzleGun");

            // The spawn point is the muzzle when the model has one, otherwise the aim ray's
            // origin; the -1 speed override leaves the prefab's own speed.
            ProjectileManager.instance.FireProjectile(HelldiversAssets.acTurretProjectilePrefab, 
                muzzle ? muzzle.position : aimRay.origin, Util.QuaternionSafeLookRotation(fireDir), 
                gameObject, damageStat * damageCoefficient, force, RollCrit(),
                DamageColorIndex.Default, null, -1f, DamageTypeCombo.GenericPrimary);
        }

        public override InterruptPriority GetMinimumInterruptPriority() {
            return InterruptPriority.Skill;
        }
    }
}
