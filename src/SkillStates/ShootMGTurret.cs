/*
 * Fires one machine-gun round per entry and then waits a short delay scaled by attack speed before
 * returning to the main state, so back-to-back entries give a rapid stream. Muzzle flash and sound
 * play on every instance. Only the authority casts the bullet, from the aim ray origin, along the
 * turret aim controller's direction when it has a non-zero one.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class ShootMGTurret : BaseSkillState
    {
        /// <summary>
        /// At attack speed 1 the state lasts 0.08 seconds, about 12.5 shots a second if re-entered
        /// at once; higher attack speed shortens it further.
        /// </summary>
        public static float baseDuration = 0.08f;
        public static float damageCoefficient = HelldiversStaticValues.mgTurretDamageCoefficient;
        public static float range = 80f;
        public static float procCoefficient = 0.5f;
        public static float force = 20f;
        /// <summary>
        /// Maximum spread in degrees handed to the bullet.
        /// </summary>
        public static float spread = 0.5f;

        private float duration;
        private string muzzleString = "MuzzleGun";

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;

            EffectManager.SimpleMuzzleFlash(FirePistol2.muzzleEffectPrefab, base.gameObject, muzzleString, false);
            Util.PlaySound("Play_MGSentry_Fire", base.gameObject);

            if (base.isAuthority)
            {
                Ray aimRay = base.GetAimRay();
                TurretAimController aim = base.characterBody.GetComponent<TurretAimController>();
                // A zero vector from the controller counts as no direction, so the aim ray's
                // direction is used; the origin is the aim ray origin either way, not the muzzle
                // position.
                Vector3 direction = (aim != null && aim.CurrentFireDirection != Vector3.zero)
                    ? aim.CurrentFireDirection : aimRay.direction;

                // DefaultBullet falloff lowers damage with distance inside the 80 unit range, and
                // with smartCollision off and radius 0 the shot is a thin ray.
                BulletAttack bulletAttack = new BulletAttack
                {
                    bulletCount = 1,
                    aimVector = direction,
                    origin = aimRay.origin,
                    damage = damageStat * damageCoefficient,
                    damageColorIndex = DamageColorIndex.Default,
                    damageType = DamageTypeCombo.GenericPrimary,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    maxDistance = range,
                    force = force,
                    hitMask = LayerIndex.CommonMasks.bullet,
                    minSpread = 0f,
                    maxSpread = spread,
                    isCrit = base.RollCrit(),
                    owner = base.gameObject,
                    muzzleName = muzzleString,
                    smartCollision = false,
                    procChainMask = default(ProcChainMask),
                    procCoefficient = procCoefficient,
                    radius = 0f,
                    sniper = false,
                    stopperMask = LayerIndex.CommonMasks.bullet,
                    weapon = null,
                    tracerEffectPrefab = HelldiversAssets.bulletTracerPrefab,
                    hitEffectPrefab = FirePistol2.hitEffectPrefab,
                    spreadPitchScale = 1f,
                    spreadYawScale = 1f,
                    queryTriggerInteraction = QueryTriggerInteraction.UseGlobal
                };
                bulletAttack.Fire();
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Only the authority ends the state, once the scaled duration has passed.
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
