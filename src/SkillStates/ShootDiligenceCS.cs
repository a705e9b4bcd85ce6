/*
 * Fires one long-range precision bullet per entry and returns to the main state after baseDuration
 * divided by attack speed. Only the authority kicks the aim ray, fires the zero-spread
 * BulletAttack and calls NotifyShot. The animation, flash, sound and DiligenceCS recoil kick
 * happen on every machine. Once the shot is done, the state accepts any interrupt.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates {
    public class ShootDiligenceCS : BaseSkillState {
        public static float baseDuration = HelldiversStaticValues.diligenceCSFireInterval;
        public static float damageCoefficient = HelldiversStaticValues.diligenceCSDamageCoefficient;
        public static float procCoefficient = 1f;
        public static float force = 400f;
        /// <summary>
        /// Reaches 800 units with no falloff, so damage is the same across the whole range.
        /// </summary>
        public static float range = 800f;

        private float duration;
        private bool fired;

        private const string muzzleString = "MuzzleGun";
        private HelldiversWeaponComponent weaponComponent;

        public override void OnEnter() {
            base.OnEnter();
            base.StartAimMode(2f);
            weaponComponent = characterBody.GetComponent<HelldiversWeaponComponent>();
            // Attack speed shortens the state, e.g. an attack speed of 2 halves baseDuration.
            duration = baseDuration / attackSpeedStat;
            // One shot per trigger.
            PlayAnimation("Impact", "Fire", "Fire.playbackRate", duration);
            EffectManager.SimpleMuzzleFlash(FirePistol2.muzzleEffectPrefab, gameObject, muzzleString, false);
            Util.PlaySound("Play_Diligence_Fire", gameObject);

            var recoil = characterBody.GetComponent<HelldiverRecoil>();
            if (isAuthority) {
                var aim = recoil.Kicked(GetAimRay());
                // Zero spread and a 0.3 radius put the shot exactly on the recoil-kicked aim line.
                var attack = new BulletAttack {
                    bulletCount = 1, aimVector = aim.direction, origin = aim.origin, damage = damageStat * damageCoefficient,
                    damageColorIndex = DamageColorIndex.Default, damageType = DamageTypeCombo.GenericPrimary,
                    falloffModel = BulletAttack.FalloffModel.None, maxDistance = range, force = force,
                    hitMask = LayerIndex.CommonMasks.bullet, stopperMask = LayerIndex.CommonMasks.bullet,
                    minSpread = 0f, maxSpread = 0f, isCrit = RollCrit(),
                    owner = gameObject, muzzleName = muzzleString, smartCollision = true,
                    procChainMask = default, procCoefficient = procCoefficient, radius = 0.3f,
                    sniper = false, weapon = null,
                    tracerEffectPrefab = HelldiversAssets.bulletTracerPrefab, hitEffectPrefab = FirePistol2.hitEffectPrefab,
                    spreadPitchScale = 1f, spreadYawScale = 1f, queryTriggerInteraction = QueryTriggerInteraction.UseGlobal
                };

                attack.Fire();
                weaponComponent.NotifyShot();
            }

            // Added on every machine; on the authority it reads ConsecutiveShots after NotifyShot
            // for this shot.
            recoil.AddKick(RecoilProfile.DiligenceCS, weaponComponent.ConsecutiveShots);

            // Set on every machine at the end of OnEnter, so from then on
            // GetMinimumInterruptPriority reports Any instead of Skill.
            fired = true;
        }

        public override void FixedUpdate() {
            base.FixedUpdate();

            if (isAuthority) {
                characterDirection.moveVector = GetAimRay().direction;
            }

            if (isAuthority && fixedAge >= duration) {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority() {
            return fired ? InterruptPriority.Any : InterruptPriority.Skill;
        }
    }
}
