/*
 * Runs a continuous flame stream for a turret body. On entry it caches the turret's aim controller
 * and team, attaches a flame effect at the muzzle and starts the ignite and loop sounds. Each
 * fixed frame it respawns the effect if it is missing and turns it to the current fire direction.
 * Every tickInterval seconds the authority fires one wide-radius bullet that ignites what it hits
 * and skips same-team targets unless TrueDemocracy is active. OnExit stops the loop sound and
 * destroys the effect.
 */
using EntityStates;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class ShootFlameTurret : BaseSkillState
    {
        /// <summary>
        /// Seconds between damage ticks; at 0.1 the stream hits at most ten times per second of
        /// fixed time.
        /// </summary>
        public static float tickInterval = 0.1f;
        public static float procCoefficient = 0.3f;

        private float tickTimer;
        private GameObject flameFX;
        private TurretAimController aimCtrl;
        /// <summary>
        /// Read once on entry and used by the hit callback to drop hits on hurt boxes of the same
        /// team.
        /// </summary>
        private TeamIndex ownerTeam;

        public override void OnEnter()
        {
            base.OnEnter();
            aimCtrl = base.characterBody.GetComponent<TurretAimController>();
            // Falls back to TeamIndex.Player when the body has no team component, so the ally
            // filter always has a team to compare against.
            ownerTeam = base.characterBody.teamComponent != null ? base.characterBody.teamComponent.teamIndex : TeamIndex.Player;
            SpawnFlameFX();
            Util.PlaySound("Play_FlameSentry_Ignite", base.gameObject);
            Util.PlaySound("Play_FlameSentry_Loop", base.gameObject);
        }

        private void SpawnFlameFX()
        {
            Transform muzzle = FindModelChild("MuzzleGun");
            GameObject prefab = FlameStream.GetPrefab();
            // If the muzzle child or the prefab is missing, no effect is made and flameFX stays
            // null, so FixedUpdate tries again on the next frame.
            if (muzzle == null || prefab == null)
            {
                return;
            }
            flameFX = UnityEngine.Object.Instantiate(prefab, muzzle);
            flameFX.transform.localPosition = Vector3.zero;
            // Sets world rotation rather than local, so the flame points along the fire direction
            // whatever way the muzzle itself is turned.
            flameFX.transform.rotation = Util.QuaternionSafeLookRotation(FireDirection());
        }

        private Vector3 FireDirection()
        {
            // Prefers the aim controller's direction and uses the body's aim ray only when no
            // controller was found; the effect and the bullets both use it, so they stay in line.
            return (aimCtrl != null) ? aimCtrl.CurrentFireDirection : base.GetAimRay().direction;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (flameFX == null)
            {
                SpawnFlameFX();
            }
            if (flameFX != null)
            {
                flameFX.transform.rotation = Util.QuaternionSafeLookRotation(FireDirection());
            }

            // Subtracting the interval instead of zeroing keeps leftover time, e.g. a timer of
            // 0.12 becomes 0.02 after a tick. Because this is an if and not a loop, at most one
            // tick fires per fixed frame.
            tickTimer += Time.fixedDeltaTime;
            if (tickTimer >= tickInterval)
            {
                tickTimer -= tickInterval;
                // The timer advances on every instance but only the authority fires, so damage is
                // dealt once while the effect still turns on every instance.
                if (base.isAuthority)
                {
                    FireTick();
                }
            }
        }

        private void FireTick()
        {
            Ray aimRay = base.GetAimRay();
            Transform muzzle = FindModelChild("MuzzleGun");
            Vector3 muzzlePos = muzzle != null ? muzzle.position : aimRay.origin;

            BulletAttack flameAttack = new BulletAttack
            {
                bulletCount = 1,
                aimVector = FireDirection(),
                origin = muzzlePos,
                damage = damageStat * HelldiversStaticValues.flameTurretDamageCoefficient,
                damageColorIndex = DamageColorIndex.Default,
                damageType = IgnitingPrimary(),
                falloffModel = BulletAttack.FalloffModel.None,
                maxDistance = FlameStream.range,
                force = 60f,
                hitMask = LayerIndex.CommonMasks.bullet,
                minSpread = 0f,
                maxSpread = 14.75f,
                isCrit = base.RollCrit(),
                owner = base.gameObject,
                muzzleName = "MuzzleGun",
                smartCollision = true,
                procCoefficient = procCoefficient,
                radius = 2.5f,
                stopperMask = LayerIndex.world.mask,
                tracerEffectPrefab = null,
                hitEffectPrefab = HelldiversAssets.flameImpactVFXPrefab,
                queryTriggerInteraction = QueryTriggerInteraction.UseGlobal,
                hitCallback = delegate (BulletAttack attack, ref BulletAttack.BulletHit hitInfo)
                {
                    // Returning false without calling the default handler applies no damage to a
                    // hurt box on the owner's team; with TrueDemocracy active every hit goes to
                    // the default handler.
                    if (!TrueDemocracy.Active
                        && hitInfo.hitHurtBox != null
                        && hitInfo.hitHurtBox.teamIndex == ownerTeam)
                    {
                        return false;
                    }
                    return BulletAttack.defaultHitCallback(attack, ref hitInfo);
                }
            };
            flameAttack.Fire();
        }

        // triggers the vanilla burn on hit
        private static DamageTypeCombo IgnitingPrimary()
        {
            // Starts from the generic primary combo and ORs in IgniteOnHit, so the primary flag
            // stays set alongside the ignite.
            DamageTypeCombo combo = DamageTypeCombo.GenericPrimary;
            combo.damageType |= DamageType.IgniteOnHit;
            return combo;
        }

        public override void OnExit()
        {
            // Stops the loop started in OnEnter and plays the end sound; the effect is destroyed
            // only if one was ever spawned.
            Util.PlaySound("Stop_FlameSentry_Loop", base.gameObject);
            Util.PlaySound("Play_FlameSentry_End", base.gameObject);
            if (flameFX != null)
            {
                Destroy(flameFX);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
