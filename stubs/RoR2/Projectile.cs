// Stand-in for the game's RoR2.Projectile API (ProjectileManager, ProjectileController, ProjectileDamage...): plain data and behaviour so the plug-in's code runs. Not the game's code.
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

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

    // Owner, ghost and impacts of a projectile. On Start it puts a copy of ghostPrefab where the
    // projectile is; the ghost follows it and goes when it goes.
    // ReportImpact is how the host (the engine's collision in the game) tells the projectile it hit something.
    public partial class ProjectileController : MonoBehaviour
    {
        public GameObject ghostPrefab;
        public ProjectileGhostController ghost;
        public GameObject owner;
        public float procCoefficient = 1f;
        public bool allowPrediction = true;
        public int catalogIndex = -1;

        private int reporting;
        private bool destroyAfterReport;

        protected virtual void Start()
        {
            if (ghostPrefab && !ghost)
            {
                GameObject copy = Instantiate(ghostPrefab, transform.position, transform.rotation);
                ghost = copy.GetComponent<ProjectileGhostController>();
                if (!ghost)
                {
                    ghost = copy.AddComponent<ProjectileGhostController>();
                }
                ghost.authority = transform;
            }
        }

        protected virtual void OnDestroy()
        {
            if (ghost)
            {
                Destroy(ghost.gameObject);
            }
        }

        // Host-facing: the projectile hit impactInfo.collider (null: the world) at
        // impactInfo.estimatedPointOfImpact. As the engine's collision would, sends OnCollisionEnter
        // to the projectile's behaviours when a collider is given, then hands the impact to every
        // IProjectileImpactBehavior on the projectile; a projectile that one of them ends is destroyed
        // after all of them have had it.
        public void ReportImpact(ProjectileImpactInfo impactInfo)
        {
            if (!this)
            {
                return;
            }
            reporting++;
            try
            {
                if (impactInfo.collider)
                {
                    Physics.SendCollisionEnter(gameObject, new Collision { gameObject = impactInfo.collider.gameObject });
                }
                foreach (IProjectileImpactBehavior behavior in GetComponents<IProjectileImpactBehavior>())
                {
                    if (!(behavior is Object o) || o)
                    {
                        behavior.OnProjectileImpact(impactInfo);
                    }
                }
            }
            finally
            {
                reporting--;
            }
            if (reporting == 0 && destroyAfterReport && this)
            {
                Destroy(gameObject);
            }
        }

        // Ends the projectile now, or once the impact being reported has reached every behaviour.
        internal void End()
        {
            if (reporting > 0)
            {
                destroyAfterReport = true;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        // A character was hit: the collider has a HurtBox or belongs to an object with a HealthComponent.
        internal static bool HitCharacter(ProjectileImpactInfo impactInfo)
        {
            Collider collider = impactInfo.collider;
            return collider && (collider.GetComponent<HurtBox>() || collider.GetComponentInParent<HealthComponent>());
        }

        internal static void End(GameObject projectile)
        {
            ProjectileController controller = projectile ? projectile.GetComponent<ProjectileController>() : null;
            if (controller)
            {
                controller.End();
            }
            else if (projectile)
            {
                Destroy(projectile);
            }
        }
    }

    // The visible stand-in of a projectile: each frame it takes the projectile's position and rotation.
    public partial class ProjectileGhostController : MonoBehaviour
    {
        internal Transform authority;

        protected virtual void LateUpdate()
        {
            if (authority)
            {
                transform.SetPositionAndRotation(authority.position, authority.rotation);
            }
        }
    }

    public partial class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;
    }

    // Moves the projectile along its forward at desiredForwardSpeed each fixed step (no gravity, no
    // collision) and destroys it after lifetime seconds of running.
    public partial class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed;
        public float lifetime = 5f;

        private float age;

        protected virtual void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            Vector3 velocity = transform.forward * desiredForwardSpeed;
            transform.position += velocity * dt;
            Rigidbody body = GetComponent<Rigidbody>();
            if (body && !body.isKinematic)
            {
                body.velocity = velocity;
            }
            age += dt;
            if (age >= lifetime)
            {
                ProjectileController.End(gameObject);
            }
        }
    }

    // Explodes (a BlastAttack from the owner, the TeamFilter's team and the ProjectileDamage's damage
    // times blastDamageCoefficient, then the projectile is destroyed) on an impact with a character
    // (a collider with a HurtBox or under a HealthComponent) if destroyOnEnemy, with anything else if destroyOnWorld, or when
    // lifetime runs out (counted from spawn, or from the first impact with timerAfterImpact).
    public partial class ProjectileImpactExplosion : MonoBehaviour, IProjectileImpactBehavior
    {
        public GameObject explosionEffect;
        public float blastRadius;
        public float blastDamageCoefficient;
        public BlastAttack.FalloffModel falloffModel;
        public bool destroyOnEnemy = true;
        public bool destroyOnWorld;
        public bool timerAfterImpact;
        public float lifetime;

        private float fuse;
        private bool impacted;
        private bool detonated;

        protected virtual void FixedUpdate()
        {
            if (detonated || (timerAfterImpact && !impacted))
            {
                return;
            }
            fuse += Time.fixedDeltaTime;
            if (fuse >= lifetime)
            {
                Detonate(transform.position);
            }
        }

        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            if (detonated)
            {
                return;
            }
            impacted = true;
            bool character = ProjectileController.HitCharacter(impactInfo);
            if (character ? destroyOnEnemy : destroyOnWorld)
            {
                Detonate(impactInfo.estimatedPointOfImpact);
            }
        }

        private void Detonate(Vector3 position)
        {
            detonated = true;
            ProjectileController controller = GetComponent<ProjectileController>();
            ProjectileDamage damage = GetComponent<ProjectileDamage>();
            TeamFilter teamFilter = GetComponent<TeamFilter>();
            if (blastRadius > 0f && NetworkServer.active)
            {
                new BlastAttack
                {
                    attacker = controller ? controller.owner : null,
                    inflictor = gameObject,
                    teamIndex = teamFilter ? teamFilter.teamIndex : TeamIndex.None,
                    position = position,
                    radius = blastRadius,
                    falloffModel = falloffModel,
                    baseDamage = (damage ? damage.damage : 0f) * blastDamageCoefficient,
                    baseForce = damage ? damage.force : 0f,
                    crit = damage && damage.crit,
                    damageType = damage ? damage.damageType : default(DamageTypeCombo),
                    damageColorIndex = damage ? damage.damageColorIndex : DamageColorIndex.Default,
                    procCoefficient = controller ? controller.procCoefficient : 1f,
                }.Fire();
            }
            if (explosionEffect)
            {
                EffectManager.SpawnEffect(explosionEffect, new EffectData { origin = position, scale = blastRadius }, true);
            }
            ProjectileController.End(gameObject);
        }
    }

    // Sticks the projectile where it hit (it stops moving and follows what it hit), unless the hit
    // is a character (a collider with a HurtBox or under a HealthComponent) and ignoreCharacters, or anything else and ignoreWorld.
    public partial class ProjectileStickOnImpact : MonoBehaviour, IProjectileImpactBehavior
    {
        public bool ignoreCharacters;
        public bool ignoreWorld;

        private bool stuck;

        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            bool character = ProjectileController.HitCharacter(impactInfo);
            if (stuck || (character ? ignoreCharacters : ignoreWorld))
            {
                return;
            }
            stuck = true;
            ProjectileSimple simple = GetComponent<ProjectileSimple>();
            if (simple)
            {
                simple.enabled = false;
            }
            Rigidbody body = GetComponent<Rigidbody>();
            if (body)
            {
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
                body.isKinematic = true;
            }
            transform.position = impactInfo.estimatedPointOfImpact;
            if (impactInfo.collider)
            {
                transform.SetParent(impactInfo.collider.transform, true);
            }
        }
    }

    public partial class ProjectileNetworkTransform : MonoBehaviour
    {
        public float positionTransmitInterval;
        public float interpolationFactor = 1f;
    }

    public partial struct ProjectileImpactInfo
    {
        // What was hit (null: the world) and where.
        public Collider collider;
        public Vector3 estimatedPointOfImpact;
    }

    public partial interface IProjectileImpactBehavior
    {
        void OnProjectileImpact(ProjectileImpactInfo impactInfo);
    }
}
