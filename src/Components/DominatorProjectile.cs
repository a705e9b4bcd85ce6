/*
 * Turns a projectile's impact into a burst of pellets. On the server only, it fires one
 * BulletAttack of eight bullets from the estimated impact point, aimed along the projectile's
 * forward and credited to the projectile's owner. Pellet damage is derived from the projectile's
 * ProjectileDamage, and the crit roll is copied from it.
 */
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    //on impact the round bursts into a cone of small pellets
    public class DominatorProjectile : MonoBehaviour, IProjectileImpactBehavior
    {
        public const int shrapnelCount = 8;
        public const float shrapnelDamageMultiplier = 0.15f;
        public const float shrapnelSpread = 45f;   //degrees off the round's flight
        public const float shrapnelRange = 24f;
        public const float shrapnelProcCoefficient = 0.15f;

        /// <summary>
        /// Static, so one tracer prefab is shared by every instance.
        /// </summary>
        public static GameObject tracerEffectPrefab;

        private ProjectileController controller;
        private ProjectileDamage damage;

        private void Awake()
        {
            controller = GetComponent<ProjectileController>();
            damage = GetComponent<ProjectileDamage>();
        }

        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            // Only the server fires, so the burst happens once rather than on every client.
            if (!NetworkServer.active) return;
            if (controller == null || damage == null) return;

            // Each pellet deals 0.15 of the round's damage: a 100-damage round gives 15 per
            // pellet, or 120 if all eight connect.
            float damagePerBullet = damage.damage * shrapnelDamageMultiplier;
            Vector3 origin = impactInfo.estimatedPointOfImpact;

            // Pellets scatter between straight ahead and shrapnelSpread off the round's forward,
            // travel at most shrapnelRange units, and carry a proc coefficient of 0.15.
            BulletAttack bulletAttack = new BulletAttack
            {
                bulletCount = shrapnelCount,
                origin = origin,
                aimVector = transform.forward,
                damage = damagePerBullet,
                damageType = DamageTypeCombo.GenericPrimary,
                damageColorIndex = DamageColorIndex.Default,
                owner = controller.owner,
                minSpread = 0,
                maxSpread = shrapnelSpread,
                maxDistance = shrapnelRange,
                falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                isCrit = damage.crit,
                hitMask = LayerIndex.CommonMasks.bullet,
                stopperMask = LayerIndex.CommonMasks.bullet,
                procChainMask = default,
                procCoefficient = shrapnelProcCoefficient,
                radius = 0.1f,
                smartCollision = false,
                tracerEffectPrefab = tracerEffectPrefab,
                hitEffectPrefab = EntityStates.Commando.CommandoWeapon.FirePistol2.hitEffectPrefab,
                queryTriggerInteraction = QueryTriggerInteraction.UseGlobal
            };
            bulletAttack.Fire();
        }
    }
}
