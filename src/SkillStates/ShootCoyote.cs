/*
 * Fires one hitscan bullet on entry that may also set the target alight, then returns to the main
 * state after baseDuration divided by attack speed. The authority kicks the aim ray through
 * HelldiverRecoil, builds the bullet and rolls the ignite chance. It then fires and calls
 * NotifyShot. The effects and the Coyote recoil kick happen on every machine.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates {
    public class ShootCoyote : BaseSkillState {
        public static float baseDuration = HelldiversStaticValues.coyoteFireInterval;
        public static float damageCoefficient = HelldiversStaticValues.coyoteDamageCoefficient;
        /// <summary>
        /// A percent chance per shot, so 35 means about one shot in three ignites before luck.
        /// </summary>
        public static float igniteChance = 35f;
        public static float procCoefficient = 1f;
        public static float force = 150f;
        public static float range = 256f;

        private float duration;

        private const string muzzleString = "MuzzleGun";
        private HelldiversWeaponComponent weaponComponent;

        public override void OnEnter() {
            base.OnEnter();
            StartAimMode(1f);
            weaponComponent = characterBody.GetComponent<HelldiversWeaponComponent>();
            // Attack speed shortens the state, e.g. an attack speed of 2 halves baseDuration.
            duration = baseDuration / attackSpeedStat;
            // Fire is a single shot.
            PlayAnimation("Impact", "Fire", "Fire.playbackRate", duration);
            EffectManager.SimpleMuzzleFlash(FirePistol2.muzzleEffectPrefab, gameObject, muzzleString, false);
            Util.PlaySound("Play_Coyote_Fire", gameObject);

            var recoil = characterBody.GetComponent<HelldiverRecoil>();
            if (isAuthority) {
                var aim = recoil.Kicked(GetAimRay());
                // Damage numbers show in the bleed colour; the bullet has no falloff and no
                // spread, and a 0.75 radius.
                var attack = new BulletAttack { 
                    bulletCount = 1, 
                    aimVector = aim.direction, 
                    origin = aim.origin, 
                    damage = damageStat * damageCoefficient,
                    damageColorIndex = DamageColorIndex.Bleed, 
                    damageType = DamageTypeCombo.GenericPrimary,
                    falloffModel = BulletAttack.FalloffModel.None, 
                    maxDistance = range, 
                    force = force, 
                    hitMask = LayerIndex.CommonMasks.bullet,
                    minSpread = 0f, 
                    maxSpread = 0f, 
                    isCrit = RollCrit(),
                    owner = gameObject, 
                    muzzleName = muzzleString, 
                    smartCollision = true,
                    procChainMask = default, 
                    procCoefficient = procCoefficient, 
                    radius = 0.75f,
                    sniper = false, 
                    stopperMask = LayerIndex.CommonMasks.bullet, 
                    weapon = null,
                    tracerEffectPrefab = HelldiversAssets.bulletTracerPrefab, 
                    hitEffectPrefab = FirePistol2.hitEffectPrefab,
                    spreadPitchScale = 1f, 
                    spreadYawScale = 1f, 
                    queryTriggerInteraction = QueryTriggerInteraction.UseGlobal };

                // Rolled once per shot with the body's master, so that master's luck counts; on
                // success IgniteOnHit is OR-ed into the damage flags next to GenericPrimary, not
                // in place of it.
                if (Util.CheckRoll(igniteChance, characterBody.master)) {
                    attack.damageType.damageType |= DamageType.IgniteOnHit;
                }

                attack.Fire();
                weaponComponent.NotifyShot();
            }

            // Runs on every machine after the authority's NotifyShot, passing ConsecutiveShots to
            // AddKick.
            recoil.AddKick(RecoilProfile.Coyote, weaponComponent.ConsecutiveShots);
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
