/*
 * Fires one autocannon projectile on entry and ends after baseDuration divided by attack speed:
 * 0.2 s at attack speed 1, 0.1 s at attack speed 2. The server counts each shot on
 * HelldiversPowerWeaponSync. The authority fires the projectile along the recoil-kicked aim ray.
 * Every machine plays the effects and adds recoil from the weapon component's ConsecutiveShots.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.SkillStates {
    public class ShootAutocannon : BaseSkillState {
        public static float baseDuration = 0.2f;
        public static float damageCoefficient = HelldiversStaticValues.autocannonDamageCoefficient;
        public static float procCoefficient = 1f;
        public static float force = 800f;

        private float duration;
        private bool fired;

        private const string muzzleString = "MuzzleGun";

        public override void OnEnter() {
            base.OnEnter();
            base.StartAimMode(2f);
            duration = baseDuration / attackSpeedStat;
            // Counted on the server only, whichever machine has authority over the body.
            if (NetworkServer.active) {
                characterBody.GetComponent<HelldiversPowerWeaponSync>().ServerCountShot();
            }

            // One shot per trigger.
            PlayAnimation("Impact", "Fire", "Fire.playbackRate", duration);

            EffectManager.SimpleMuzzleFlash(FirePistol2.muzzleEffectPrefab, gameObject, muzzleString, false);
            Util.PlaySound("Play_Autocannon_Fire", gameObject);

            var recoil = characterBody.GetComponent<HelldiverRecoil>();
            if (isAuthority) {
                var aim = recoil.Kicked(GetAimRay());
                ProjectileManager.instance.FireProjectile(HelldiversAssets.autocannonProjectilePrefab,
                    aim.origin, Util.QuaternionSafeLookRotation(aim.direction), gameObject,
                    damageStat * damageCoefficient, force, RollCrit(),
                    DamageColorIndex.Default, null, -1f, DamageTypeCombo.GenericPrimary);
                // Set only on the machine that fired the projectile; from then on any interrupt
                // priority can cut the state short there.
                fired = true;
            }

            // Runs on every machine, reading ConsecutiveShots from the weapon component for the
            // kick.
            recoil.AddKick(RecoilProfile.Autocannon, characterBody.GetComponent<HelldiversWeaponComponent>().ConsecutiveShots);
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
