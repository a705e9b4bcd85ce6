/*
 * Fires one shotgun blast of pelletCount pellets, then holds for a fire interval scaled by attack
 * speed. Animation, flash and sound play on every instance; the authority rolls a stun chance and
 * casts the pellets along the aim ray passed through the recoil component. A Punisher recoil kick
 * follows. During the state the authority faces its aim, the pump sound plays once at 35% of the
 * duration, and the authority returns to the main state at the end.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class ShootPunisher : BaseSkillState
    {
        public static float baseDuration = HelldiversStaticValues.punisherFireInterval;
        public static float damageCoefficient = HelldiversStaticValues.punisherDamageCoefficient;
        public static int pelletCount = HelldiversStaticValues.punisherPelletCount;
        public static float procCoefficient = 0.6f;
        public static float force = 200f;
        public static float range = 150f;
        public static float spreadYaw = 3f;
        /// <summary>
        /// Percent chance, so 15 means 15%.
        /// </summary>
        public static float stunChance = 15f;

        private float duration;
        /// <summary>
        /// Set when the pump sound plays so it plays only once per shot.
        /// </summary>
        private bool pumped;
        private const string muzzleString = "MuzzleGun";

        public override void OnEnter()
        {
            base.OnEnter();
            base.StartAimMode(2f, false);
            duration = baseDuration / attackSpeedStat;

            base.PlayAnimation("Impact", "Fire", "Fire.playbackRate", duration, 0f);
            EffectManager.SimpleMuzzleFlash(FirePistol2.muzzleEffectPrefab, base.gameObject, muzzleString, false);
            Util.PlaySound("Play_Punisher_Fire", base.gameObject);

            HelldiverRecoil recoil = base.characterBody.GetComponent<HelldiverRecoil>();
            if (base.isAuthority)
            {
                Ray shotRay = recoil.Kicked(base.GetAimRay());
                DamageTypeCombo damageType = DamageTypeCombo.GenericPrimary;
                // One roll for the whole blast: on success every pellet carries Stun1s, on failure
                // none does.
                if (Util.CheckRoll(stunChance, base.characterBody.master))
                {
                    damageType.damageType |= DamageType.Stun1s;
                }

                // Each pellet deals damageStat times damageCoefficient on its own, so a full hit
                // scales with pelletCount; pellets spread up to 3° and lose damage with distance.
                BulletAttack bulletAttack = new BulletAttack
                {
                    bulletCount = (uint)pelletCount,
                    aimVector = shotRay.direction,
                    origin = shotRay.origin,
                    damage = damageStat * damageCoefficient,
                    damageColorIndex = DamageColorIndex.Default,
                    damageType = damageType,
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    maxDistance = range,
                    force = force,
                    hitMask = LayerIndex.CommonMasks.bullet,
                    minSpread = 0f,
                    maxSpread = spreadYaw,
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
            // Passes 0 as the consecutive-shot argument rather than the weapon component's count.
            recoil.AddKick(RecoilProfile.Punisher, 0);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (base.isAuthority)
            {
                base.characterDirection.moveVector = base.GetAimRay().direction;
            }

            // E.g. a 1.0 second duration plays the pump at 0.35 seconds; this is only a sound, so
            // it runs on every instance.
            if (!pumped && base.fixedAge >= duration * 0.35f)
            {
                pumped = true;
                Util.PlaySound("Play_Punisher_Pump", base.gameObject);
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
