/*
 * Fires a single precise Lexington shot and holds the state for a fire interval scaled by attack
 * speed. On entry the server counts the shot with the power-weapon sync, while animation, muzzle
 * flash and sound play on every instance. Only the authority casts the bullet, along the aim ray
 * passed through the recoil component, and the recoil kick is added afterwards using the weapon
 * component's consecutive-shot count. While active, the authority keeps the character facing its
 * aim and returns to the main state once the duration passes.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class ShootLexington : BaseSkillState
    {
        public static float baseDuration = HelldiversStaticValues.lexingtonFireInterval;
        public static float damageCoefficient = HelldiversStaticValues.lexingtonDamageCoefficient;
        public static float procCoefficient = 0.6f;
        public static float force = 400f;
        public static float range = 256f;

        private float duration;
        private const string muzzleString = "MuzzleGun";

        public override void OnEnter()
        {
            base.OnEnter();
            base.StartAimMode(1f, false);
            // Attack speed shortens the state: e.g. a base interval of 0.5 at attack speed 2 gives
            // 0.25 seconds.
            duration = baseDuration / attackSpeedStat;

            if (NetworkServer.active)
            {
                // Runs only on the server; the result of GetComponent is used directly, so the
                // body must carry HelldiversPowerWeaponSync.
                base.characterBody.GetComponent<HelldiversPowerWeaponSync>().ServerCountShot();
            }

            base.PlayAnimation("Impact", "Fire", "Fire.playbackRate", duration, 0f);
            EffectManager.SimpleMuzzleFlash(FirePistol2.muzzleEffectPrefab, base.gameObject, muzzleString, false);

            SEAFFireDiscipline discipline = base.characterBody.GetComponent<SEAFFireDiscipline>();
            Util.PlaySound("Play_Lexington_Fire",
                (discipline != null && discipline.GunEmitter != null) ? discipline.GunEmitter : base.gameObject);

            HelldiverRecoil recoil = base.characterBody.GetComponent<HelldiverRecoil>();
            if (base.isAuthority)
            {
                // The bullet uses the ray returned by recoil.Kicked; this shot's own kick is added
                // only after firing, at the end of OnEnter.
                Ray shotRay = recoil.Kicked(base.GetAimRay());
                // Zero spread and no falloff make this a pin-point shot with full damage out to
                // 256 units; the proc coefficient is multiplied by SEAFTrooper.procScalar whenever
                // a SEAFFireDiscipline component is present.
                BulletAttack bulletAttack = new BulletAttack
                {
                    bulletCount = 1,
                    aimVector = shotRay.direction,
                    origin = shotRay.origin,
                    damage = damageStat * damageCoefficient,
                    damageColorIndex = DamageColorIndex.Default,
                    damageType = DamageTypeCombo.GenericPrimary,
                    falloffModel = BulletAttack.FalloffModel.None,
                    maxDistance = range,
                    force = force,
                    hitMask = LayerIndex.CommonMasks.bullet,
                    minSpread = 0f,
                    maxSpread = 0f,
                    isCrit = base.RollCrit(),
                    owner = base.gameObject,
                    muzzleName = muzzleString,
                    smartCollision = true,
                    procChainMask = default(ProcChainMask),
                    procCoefficient = procCoefficient * (discipline != null ? SEAFTrooper.procScalar : 1f),
                    radius = 0.85f,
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
            // Runs on every instance, not only the authority, and reads ConsecutiveShots from
            // HelldiversWeaponComponent, which must be on the body.
            recoil.AddKick(RecoilProfile.Lexington, base.characterBody.GetComponent<HelldiversWeaponComponent>().ConsecutiveShots);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (base.isAuthority)
            {
                base.characterDirection.moveVector = base.GetAimRay().direction;
            }

            // Only the authority decides when to leave for the main state.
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
