/*
 * Fires one bolt projectile per entry, from the recoil-kicked aim ray on the authority, and
 * returns to the main state after baseDuration divided by attack speed. Effects and the Dominator
 * recoil kick run on every machine. After the shot, any interrupt may cut the remaining time
 * short.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates {
    public class ShootDominator : BaseSkillState {
        public static float baseDuration = HelldiversStaticValues.dominatorFireInterval;
        public static float damageCoefficient = HelldiversStaticValues.dominatorDamageCoefficient;
        public static float procCoefficient = 1f;
        public static float force = 2000f;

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
            Util.PlaySound("Play_Dominator_Fire", gameObject);

            var recoil = characterBody.GetComponent<HelldiverRecoil>();
            if (isAuthority) {
                var aim = recoil.Kicked(GetAimRay());
                // The projectile carries the damage, crit roll and GenericPrimary type; the -1
                // speed override leaves the prefab's own speed.
                ProjectileManager.instance.FireProjectile(HelldiversAssets.dominatorBoltPrefab, 
                    aim.origin, Util.QuaternionSafeLookRotation(aim.direction), gameObject, 
                    damageStat * damageCoefficient, force, RollCrit(),
                    DamageColorIndex.Default, null, -1f, DamageTypeCombo.GenericPrimary);
                weaponComponent.NotifyShot();
            }

            recoil.AddKick(RecoilProfile.Dominator, weaponComponent.ConsecutiveShots);

            // Set on every machine once OnEnter has fired, so GetMinimumInterruptPriority reports
            // Any from then on.
            fired = true;
        }

        public override void FixedUpdate() {
            base.FixedUpdate();

            // Keeps the body facing along the aim while the state runs.
            if (isAuthority) characterDirection.moveVector = GetAimRay().direction;
            if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() {
            return fired ? InterruptPriority.Any : InterruptPriority.Skill;
        }
    }
}
