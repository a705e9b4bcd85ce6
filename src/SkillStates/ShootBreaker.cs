/*
 * Fires a shotgun blast of pelletCount hitscan pellets in one BulletAttack when the state starts.
 * It then waits baseDuration divided by attack speed before returning to the main state. Effects
 * play on every machine. Only the authority kicks the aim ray through HelldiverRecoil, fires the
 * pellets and calls NotifyShot. Every machine then adds recoil with the Breaker profile.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates {
    public class ShootBreaker : BaseSkillState {
        public static float baseDuration = HelldiversStaticValues.breakerFireInterval;
        public static float damageCoefficient = HelldiversStaticValues.breakerDamageCoefficient; // per pellet
        public static int pelletCount = HelldiversStaticValues.breakerPelletCount;
        /// <summary>
        /// Applied to each pellet's hit, so a full volley can bring up to pelletCount procs at this
        /// coefficient.
        /// </summary>
        public static float procCoefficient = 0.17f;
        public static float force = HelldiversStaticValues.breakerForce;
        /// <summary>
        /// Pellets stop at 48 units, and damage drops over distance through the DefaultBullet
        /// falloff model.
        /// </summary>
        public static float range = 48f;
        public static float minSpread = HelldiversStaticValues.breakerMinSpread;
        public static float maxSpread = HelldiversStaticValues.breakerMaxSpread;

        private float duration;

        private const string muzzleString = "MuzzleGun";
        private HelldiversWeaponComponent weaponComponent;

        public override void OnEnter() {
            base.OnEnter();
            base.StartAimMode(1f);
            weaponComponent = characterBody.GetComponent<HelldiversWeaponComponent>();
            // Attack speed shortens the wait between blasts, e.g. an attack speed of 2 halves it.
            duration = baseDuration / attackSpeedStat;
            // Fire is a single shot.
            PlayAnimation("Impact", "Fire", "Fire.playbackRate", duration);
            EffectManager.SimpleMuzzleFlash(FirePistol2.muzzleEffectPrefab, gameObject, muzzleString, false);
            Util.PlaySound("Play_Breaker_Fire", gameObject);

            var recoil = characterBody.GetComponent<HelldiverRecoil>();
            if (isAuthority) {
                var aim = recoil.Kicked(GetAimRay());
                // Spread is drawn between minSpread and maxSpread, then scaled by 0.15 vertically
                // and 2 horizontally, so the pellets fan out sideways far more than up and down;
                // each pellet has a thin 0.1 radius and smartCollision is off.
                var attack = new BulletAttack { 
                    bulletCount = (uint)pelletCount, 
                    aimVector = aim.direction, 
                    origin = aim.origin, 
                    damage = damageStat * damageCoefficient,
                    damageColorIndex = DamageColorIndex.Default, 
                    damageType = DamageTypeCombo.GenericPrimary,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet, 
                    maxDistance = range, 
                    force = force, 
                    hitMask = LayerIndex.CommonMasks.bullet,
                    minSpread = minSpread, 
                    maxSpread = maxSpread, 
                    isCrit = RollCrit(),
                    owner = gameObject, 
                    muzzleName = muzzleString, 
                    smartCollision = false,
                    procChainMask = default, 
                    procCoefficient = procCoefficient, 
                    radius = 0.1f,
                    sniper = false, 
                    stopperMask = LayerIndex.CommonMasks.bullet, 
                    weapon = null,
                    tracerEffectPrefab = HelldiversAssets.bulletTracerPrefab, 
                    hitEffectPrefab = FirePistol2.hitEffectPrefab,
                    spreadPitchScale = 0.15f, 
                    spreadYawScale = 2f,
                    queryTriggerInteraction = QueryTriggerInteraction.UseGlobal };

                attack.Fire();
                weaponComponent.NotifyShot();
            }

            // Every machine adds the kick; on the authority this comes after NotifyShot for this
            // blast.
            recoil.AddKick(RecoilProfile.Breaker, weaponComponent.ConsecutiveShots);
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            if (isAuthority) characterDirection.moveVector = GetAimRay().direction;
            if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() {
            return InterruptPriority.Skill;
        }
    }
}
