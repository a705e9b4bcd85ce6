/*
 * Fires one hitscan bullet when the state starts, then holds the state for baseDuration divided by
 * attack speed before returning to the main state. The animation, muzzle flash and sound play on
 * every machine. Only the authority aims through HelldiverRecoil.Kicked, fires the BulletAttack
 * and calls NotifyShot on HelldiversWeaponComponent. Every machine then adds recoil with AddKick,
 * passing the weapon component's ConsecutiveShots. A body that carries SEAFFireDiscipline fires as
 * a conscript: its shots get spread and a much smaller proc coefficient, and its sound can come
 * from its gun emitter.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates {
    public class Shoot : BaseSkillState {
        private HelldiversWeaponComponent weaponComponent;
        /// <summary>
        /// Non-null only on bodies with SEAFFireDiscipline; that alone switches the bullet to
        /// conscript spread and proc coefficient, and can move the sound to its gun emitter.
        /// </summary>
        private SEAFFireDiscipline conscript;
        public static float baseDuration = HelldiversStaticValues.liberatorFireInterval;
        public static float damageCoefficient = HelldiversStaticValues.liberatorDamageCoefficient;
        public static float procCoefficient = 0.85f;
        public static float force = 150f;
        public static float range = 256f;

        private float duration;

        private const string muzzleString = "MuzzleGun";

        public override void OnEnter() {
            base.OnEnter();
            StartAimMode(1f);
            weaponComponent = characterBody.GetComponent<HelldiversWeaponComponent>();
            conscript = characterBody.GetComponent<SEAFFireDiscipline>();
            // Attack speed shortens the state, e.g. an attack speed of 2 makes it last half of
            // baseDuration.
            duration = baseDuration / attackSpeedStat;
            // Fire is a single shot.
            PlayAnimation("Impact", "Fire", "Fire.playbackRate", duration);
            EffectManager.SimpleMuzzleFlash(FirePistol2.muzzleEffectPrefab, gameObject, muzzleString, false);
            // A conscript's shot plays from its gun emitter when it has one.
            Util.PlaySound("Play_Liberator_Fire", conscript != null && conscript.GunEmitter != null 
                ? conscript.GunEmitter : gameObject);

            var recoil = characterBody.GetComponent<HelldiverRecoil>();
            if (isAuthority) {
                // The aim ray goes through the recoil component before the shot, so the kick
                // already built up changes where the bullet goes.
                var aim = recoil.Kicked(GetAimRay());
                // For a conscript, spread is 3 to 9 degrees and the proc coefficient is 0.85 × 0.1
                // = 0.085; otherwise the shot has no spread and uses 0.85.
                var attack = new BulletAttack { 
                    bulletCount = 1, 
                    aimVector = aim.direction, 
                    origin = aim.origin, 
                    damage = damageStat * damageCoefficient,
                    damageColorIndex = DamageColorIndex.Default, 
                    damageType = DamageTypeCombo.GenericPrimary,
                    falloffModel = BulletAttack.FalloffModel.None, 
                    maxDistance = range, 
                    force = force, 
                    hitMask = LayerIndex.CommonMasks.bullet,
                    minSpread = conscript != null ? 3f : 0f, 
                    maxSpread = conscript != null ? 9f : 0f, 
                    isCrit = RollCrit(),
                    owner = gameObject, 
                    muzzleName = muzzleString, 
                    smartCollision = true,
                    procChainMask = default, 
                    procCoefficient = procCoefficient * (conscript != null ? 0.1f : 1f),
                    radius = 0.75f, 
                    sniper = false, 
                    stopperMask = LayerIndex.CommonMasks.bullet, 
                    weapon = null,
                    tracerEffectPrefab = HelldiversAssets.bulletTracerPrefab, 
                    hitEffectPrefab = FirePistol2.hitEffectPrefab,
                    spreadPitchScale = 1f, 
                    spreadYawScale = 1f, 
                    queryTriggerInteraction = QueryTriggerInteraction.UseGlobal };

                attack.Fire();
                weaponComponent.NotifyShot();
            }

            // Runs on every machine, not only the authority; on the authority NotifyShot has
            // already been called for this shot before ConsecutiveShots is read.
            recoil.AddKick(RecoilProfile.Liberator, weaponComponent.ConsecutiveShots);
        }

        public override void FixedUpdate() {
            base.FixedUpdate();

            if (isAuthority) {
                // Keeps the body turned along the aim direction for as long as the state lasts.
                characterDirection.moveVector = GetAimRay().direction;
            }

            if (isAuthority && fixedAge >= duration) {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority() {
            return InterruptPriority.Skill;
        }
    }
}
