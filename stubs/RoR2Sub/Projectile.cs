// Stand-in for the game's RoR2.Projectile API (ProjectileManager, ProjectileController, ProjectileDamage...): plain data and behaviour so the plug-in's code runs. Not the game's code.
using RoR2;
using UnityEngine;

namespace RoR2.Projectile
{
    public partial struct FireProjectileInfo
    {
        public FireProjectileInfo()
        {
        }

        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public GameObject target;
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        /// <summary>Negative means "keep the prefab's speed".</summary>
        public float speedOverride = -1f;
        /// <summary>Negative means "keep the prefab's fuse".</summary>
        public float fuseOverride = -1f;
        public DamageTypeCombo? damageTypeOverride;
    }

    /// <summary>Spawns projectile prefabs and hands them owner, team and damage.</summary>
    public partial class ProjectileManager : MonoBehaviour
    {
        private static ProjectileManager _instance;

        public static ProjectileManager instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = new GameObject("ProjectileManager").AddComponent<ProjectileManager>();
                }
                return _instance;
            }
        }

        public void FireProjectile(FireProjectileInfo fireProjectileInfo)
        {
            if (!fireProjectileInfo.projectilePrefab)
            {
                return;
            }
            GameObject projectile = Instantiate(fireProjectileInfo.projectilePrefab, fireProjectileInfo.position, fireProjectileInfo.rotation);

            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            if (controller)
            {
                controller.owner = fireProjectileInfo.owner;
            }

            ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
            if (damage)
            {
                damage.damage = fireProjectileInfo.damage;
                damage.force = fireProjectileInfo.force;
                damage.crit = fireProjectileInfo.crit;
                damage.damageColorIndex = fireProjectileInfo.damageColorIndex;
                if (fireProjectileInfo.damageTypeOverride.HasValue)
                {
                    damage.damageType = fireProjectileInfo.damageTypeOverride.Value;
                }
            }

            TeamFilter teamFilter = projectile.GetComponent<TeamFilter>();
            TeamComponent ownerTeam = fireProjectileInfo.owner ? fireProjectileInfo.owner.GetComponent<TeamComponent>() : null;
            if (teamFilter && ownerTeam)
            {
                teamFilter.teamIndex = ownerTeam.teamIndex;
            }

            if (fireProjectileInfo.speedOverride >= 0f)
            {
                ProjectileSimple simple = projectile.GetComponent<ProjectileSimple>();
                if (simple)
                {
                    simple.desiredForwardSpeed = fireProjectileInfo.speedOverride;
                }
            }

            if (fireProjectileInfo.fuseOverride >= 0f)
            {
                ProjectileImpactExplosion explosion = projectile.GetComponent<ProjectileImpactExplosion>();
                if (explosion)
                {
                    explosion.lifetime = fireProjectileInfo.fuseOverride;
                }
            }
        }

        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit,
            DamageColorIndex damageColorIndex = DamageColorIndex.Default, GameObject target = null, float speedOverride = -1f, DamageTypeCombo? damageType = null)
        {
            FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = prefab,
                position = position,
                rotation = rotation,
                owner = owner,
                damage = damage,
                force = force,
                crit = crit,
                damageColorIndex = damageColorIndex,
                target = target,
                speedOverride = speedOverride,
                damageTypeOverride = damageType,
            });
        }
    }

    public partial class ProjectileController : MonoBehaviour
    {
        public GameObject ghostPrefab;
        public ProjectileGhostController ghost;
        public GameObject owner;
        public float procCoefficient = 1f;
        public bool allowPrediction = true;
        public int catalogIndex = -1;
    }

    public partial class ProjectileGhostController : MonoBehaviour
    {
    }

    public partial class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;
    }

    public partial class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed;
        public float lifetime = 5f;
    }

    public partial class ProjectileImpactExplosion : MonoBehaviour
    {
        public GameObject explosionEffect;
        public float blastRadius;
        public float blastDamageCoefficient;
        public BlastAttack.FalloffModel falloffModel;
        public bool destroyOnEnemy = true;
        public bool destroyOnWorld;
        public bool timerAfterImpact;
        public float lifetime;
    }

    public partial class ProjectileStickOnImpact : MonoBehaviour
    {
        public bool ignoreCharacters;
        public bool ignoreWorld;
    }

    public partial class ProjectileNetworkTransform : MonoBehaviour
    {
        public float positionTransmitInterval;
        public float interpolationFactor = 1f;
    }

    public partial struct ProjectileImpactInfo
    {
        public Vector3 estimatedPointOfImpact;
    }

    public partial interface IProjectileImpactBehavior
    {
        void OnProjectileImpact(ProjectileImpactInfo impactInfo);
    }
}
