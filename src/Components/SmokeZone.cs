/*
 * A thrown smoke projectile that, on landing, stops dead, switches on its BuffWard and, after a
 * short delay, spawns a particle effect that it keeps feeding for as long as it exists. The server
 * detects landing through collisions and announces it, so clients settle at the server's position
 * through OnLandedFromServer. After landing, the server runs a periodic pass that makes AI on
 * other teams drop a current target that carries the cloak buff. Particle emission runs in Update
 * on every machine once the effect exists.
 */
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using HelldiversMod.Survivors.Helldiver;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class SmokeZone : MonoBehaviour, IProjectileLanded
    {
        public float radius = 12f;
        public float tickInterval = 0.5f;

        /// <summary>
        /// With the defaults, 4 blanket puffs every 0.15 s is about 27 per second, and haze is
        /// added on every second emission tick.
        /// </summary>
        public float emitInterval = 0.15f;
        public int emitPerTick = 4;
        public int prefillCount = 70;

        private float tickTimer;
        private TeamFilter teamFilter;
        private Rigidbody rigidbody;
        private bool landed;
        private ParticleSystem blanket;
        private ParticleSystem haze;
        private float emitTimer;
        /// <summary>
        /// Counts emission ticks; its parity halves the haze rate.
        /// </summary>
        private int emitFlip;
        private const float BlanketDelay = 0.25f;

        private void Awake()
        {
            teamFilter = GetComponent<TeamFilter>();
            rigidbody = GetComponent<Rigidbody>();
        }

        private Vector3 PuffPoint()
        {
            // Picks a random point in a flat disc of the given radius around the zone, then
            // projects it onto the ground below.
            var ring = Random.insideUnitCircle;
            var probe = transform.position + new Vector3(ring.x, 0f, ring.y) * radius;
            // Casts from 10 units above the probe down 40 units against world geometry only, so
            // ground up to 30 units below is found; with no hit the puff stays at the zone's own
            // height.
            if (Physics.Raycast(probe + Vector3.up * 10f, Vector3.down, out var hit, 40f,
                LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                return hit.point + Vector3.up * 0.2f;
            return probe + Vector3.up * 0.2f;
        }

        private void EmitInto(ParticleSystem ps, float height, float lifeMin, float lifeMax)
        {
            var emit = new ParticleSystem.EmitParams
            {
                position = PuffPoint() + Vector3.up * height,
                startLifetime = Random.Range(lifeMin, lifeMax),
                startSize = Random.Range(0.4f, 0.65f),
            };
            ps.Emit(emit, 1);
        }

        private void EmitHaze()
        {
            var emit = new ParticleSystem.EmitParams
            {
                position = PuffPoint() + Vector3.up * 0.5f,
                startLifetime = Random.Range(6f, 9f),
                startSize = Random.Range(1.1f, 1.5f),
            };
            haze.Emit(emit, 1);
        }

        private void StartBlanket()
        {
            // The effect is not parented to the projectile, so it outlives it; OnDestroy schedules
            // its removal.
            var fx = Instantiate(HelldiversAssets.smokeFxPrefab, transform.position, Quaternion.identity);
            blanket = fx.GetComponent<ParticleSystem>();
            var hazeChild = fx.transform.Find("Haze");
            haze = hazeChild != null ? hazeChild.GetComponent<ParticleSystem>() : null;
            // Prefilling lets the smoke appear at full density at once instead of building up over
            // several seconds.
            for (var i = 0; i < prefillCount; i++) EmitInto(blanket, 0f, 3f, 7f);
            if (haze != null) for (var i = 0; i < prefillCount / 2; i++) EmitHaze();
        }

        private void Update()
        {
            if (blanket == null) return;
            emitTimer += Time.deltaTime;
            if (emitTimer >= emitInterval)
            {
                // Resetting to zero rather than subtracting drops any excess time, so at low frame
                // rates fewer emission ticks run.
                emitTimer = 0f;
                for (var i = 0; i < emitPerTick; i++) EmitInto(blanket, 0f, 4f, 7f);
                if (haze != null && (++emitFlip & 1) == 0) EmitHaze();
            }
        }

        private void OnDestroy()
        {
            // The delay lets live particles fade out rather than vanish with the projectile.
            if (blanket != null)
                Destroy(blanket.gameObject, 8f);
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (landed || !NetworkServer.active) return;
            var layer = collision.gameObject.layer;
            // Only world or default layer contacts count as landing; contacts on other layers do
            // not settle the projectile.
            if (layer != LayerIndex.world.intVal && layer != LayerIndex.defaultLayer.intVal) return;
            Settle();
            ProjectileLandedNet.Announce(gameObject);
            EffectManager.SimpleSoundEffect(HelldiversAssets.smokePopSound.index, transform.position, true);
        }

        public void OnLandedFromServer(Vector3 position, Quaternion rotation)
        {
            // The landed guard makes repeat announcements harmless, including on the server, which
            // has already settled.
            if (landed) return;
            transform.position = position;
            Settle();
        }

        private void Settle()
        {
            landed = true;
            if (rigidbody != null)
            {
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
                rigidbody.isKinematic = true;
            }
            // The prefab must carry a BuffWard; it is enabled only here, once the projectile has
            // come to rest.
            GetComponent<BuffWard>().enabled = true;
            Invoke(nameof(StartBlanket), BlanketDelay);
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active) return;
            if (!landed) return;
            tickTimer += Time.fixedDeltaTime;
            if (tickTimer >= tickInterval)
            {
                tickTimer = 0f;
                TickBlindEnemies();
            }
        }

        private void TickBlindEnemies()
        {
            var myTeam = teamFilter != null ? teamFilter.teamIndex : TeamIndex.None;
            for (var t = 0; t < 6; t++)
            {
                var team = (TeamIndex)t;
                if (team == myTeam) continue;
                foreach (var member in TeamComponent.GetTeamMembers(team))
                {
                    if (member == null) continue;
                    var body = member.GetComponent<CharacterBody>();
                    if (!body || !body.master) continue;
                    var ai = body.master.GetComponent<RoR2.CharacterAI.BaseAI>();
                    // The zone's radius plays no part here; any AI on another team loses a target
                    // that carries the cloak buff.
                    if (ai && ai.currentEnemy != null && ai.currentEnemy.gameObject)
                    {
                        var targetBody = ai.currentEnemy.gameObject.GetComponent<CharacterBody>();
                        if (targetBody != null && targetBody.hasCloakBuff)
                            ai.currentEnemy.gameObject = null;
                    }
                }
            }
        }
    }
}
