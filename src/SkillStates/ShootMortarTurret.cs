/*
 * Fires one mortar shell on entry at a fixed 65° elevation, then waits fireInterval seconds before
 * returning to the main state. The authority picks a target: the owning AI's current enemy's feet
 * if there is one, otherwise where the aim ray hits within 1.5 times the range, otherwise a point
 * half the range along the aim ray. It solves the launch speed that lands a shell at that point
 * under gravity and, for a tracked moving target, moves the aim point by its velocity times flight
 * time over up to three passes. The solved speed is sent with the projectile as a speed override.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class ShootMortarTurret : BaseSkillState
    {
        /// <summary>
        /// Unlike the other turret states, this wait is not divided by attack speed.
        /// </summary>
        public static float fireInterval = 1.5f;
        public static float range = 150f;
        public static float launchElevation = 65f;

        public override void OnEnter()
        {
            base.OnEnter();
            FireShell();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.isAuthority && base.fixedAge >= fireInterval)
            {
                this.outer.SetNextStateToMain();
            }
        }

        private void FireShell()
        {
            EffectManager.SimpleMuzzleFlash(FirePistol2.muzzleEffectPrefab, base.gameObject, "MuzzleGun", false);
            Util.PlaySound("Play_Mortar_Fire", base.gameObject);
            // Flash and sound play on every instance; only the authority aims and spawns the
            // shell.
            if (!base.isAuthority)
            {
                return;
            }

            Ray aimRay = base.GetAimRay();
            Transform muzzle = FindModelChild("MuzzleGun");
            Vector3 firePos = muzzle != null ? muzzle.position : aimRay.origin;

            Vector3 target;
            Vector3 targetVelocity = Vector3.zero;
            // The enemy lookup goes body to master to BaseAI to current enemy; a null anywhere in
            // that chain leaves body null, and aiming falls back to the raycast.
            CharacterMaster owner = base.characterBody != null ? base.characterBody.master : null;
            RoR2.CharacterAI.BaseAI ai = owner != null ? owner.GetComponent<RoR2.CharacterAI.BaseAI>() : null;
            CharacterBody body = null;
            if (ai != null && ai.currentEnemy != null && ai.currentEnemy.gameObject != null)
            {
                body = ai.currentEnemy.gameObject.GetComponent<CharacterBody>();
            }

            if (body != null)
            {
                // Lead the target by the shell's flight time.
                target = body.footPosition;
                TargetVelocityTracker tracker = base.characterBody.GetComponent<TargetVelocityTracker>();
                // Velocity is used only when the tracker is following this same body; otherwise
                // targetVelocity stays zero and the shell aims at where the target stands now.
                if (tracker.TrackedBody == body)
                {
                    targetVelocity = tracker.EstimatedVelocity;
                }
            }
            else if (Physics.Raycast(aimRay, out RaycastHit rayHit, range * 1.5f,
                LayerIndex.CommonMasks.bullet, QueryTriggerInteraction.Ignore))
            {
                target = rayHit.point;
            }
            else
            {
                // When nothing is hit, the target is 75 units (half of 150) along the aim ray.
                target = aimRay.origin + aimRay.direction * (range * 0.5f);
            }

            // Iterate aim point and launch speed to lead a moving target.
            float angle = launchElevation * Mathf.Deg2Rad;
            float g = Mathf.Abs(Physics.gravity.y);
            float cosE = Mathf.Cos(angle); // forward share of the launch vector
            Vector3 aim = target;
            Vector3 horizontal = Vector3.forward;
            float speed = 20f;
            for (int i = 0; i < 3; i++)
            {
                Vector3 delta = aim - firePos;
                horizontal = new Vector3(delta.x, 0f, delta.z);
                // Clamp to avoid a horizontal-speed divide-by-zero at tiny range
                float horizontalDistance = Mathf.Max(horizontal.magnitude, 2f);
                float height = delta.y;
                // From y = x·tanθ − g·x²/(2v²cos²θ) it follows that v² = g·x² / (2cos²θ(x·tanθ −
                // y)). E.g. x = 20, y = 0, g = 9.81: cos²65° ≈ 0.179 and tan65° ≈ 2.145, so denom
                // ≈ 2·0.179·42.9 ≈ 15.3, v² ≈ 3924/15.3 ≈ 256, and v ≈ 16.
                float denom = 2f * cosE * cosE * (horizontalDistance * Mathf.Tan(angle) - height);
                // A denominator at or below 0.05 means the point is too high, or nearly so, to
                // reach at this angle, so a fallback speed of 20 is used instead.
                speed = denom > 0.05f
                    ? Mathf.Sqrt(g * horizontalDistance * horizontalDistance / denom)
                    : 20f;
                // Below 0.5 units per second (0.25 squared) the target counts as still, and the
                // first pass's speed is kept.
                if (targetVelocity.sqrMagnitude < 0.25f)
                {
                    break; // stationary target - the current speed is exact, no lead
                }
                // Flight time is horizontal distance over horizontal speed, and the next pass aims
                // where the target will then be. After the third pass the aim point moves once
                // more but is not solved again, so the shell uses the speed and heading from the
                // third pass.
                float travelTime = horizontalDistance / (speed * cosE);
                aim = target + targetVelocity * travelTime;
            }

            // Horizontal direction times cos plus up times sin gives a vector at 65° elevation; if
            // the horizontal part is zero it normalizes to zero and the shell points straight up.
            Vector3 direction = horizontal.normalized * cosE + Vector3.up * Mathf.Sin(angle);
            // speedOverride replaces the prefab's own speed with the solved value.
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = HelldiversAssets.mortarShellPrefab,
                position = firePos,
                rotation = Util.QuaternionSafeLookRotation(direction.normalized),
                owner = base.gameObject,
                damage = damageStat * HelldiversStaticValues.mortarTurretDamageCoefficient,
                force = 800f,
                crit = base.RollCrit(),
                speedOverride = speed,
                damageTypeOverride = DamageTypeCombo.GenericPrimary
            });
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
