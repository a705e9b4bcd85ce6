using EntityStates;
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using HelldiversMod;
using R2API.Networking.Interfaces;
using RoR2.Skills;
using RoR2BepInExPack;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class OrbitalLaserController : NetworkBehaviour
    {
        // -- tunable --
        public float duration = HelldiversStaticValues.orbitalLaserDuration;
        public float moveSpeed = 10f;
        public float searchRadius = 80f;
        public float arrivalThresh = 2f;
        public float damagePerTick = 1f;
        public float tickInterval = 0.15f;
        public float damageRadius = 6f;

        public TeamIndex teamIndex = TeamIndex.Player;
        public bool isCrit;
        public CharacterBody ownerBody;

        // -- runtime state --
        private float spawnTime;
        private float nextTickTime;
        private Transform target;
        private HealthComponent targetHealth;
        private bool chasing;
        private float nextSearchTime;
        /// <summary>
        /// Four searches per second.
        /// </summary>
        private const float SearchInterval = 0.25f; // 4 Hz target refresh
        private Vector3 sentPosition;
        /// <summary>
        /// Clients may move 1.5 times the host walk speed, e.g. 15 m/s at moveSpeed 10, so they can
        /// catch up.
        /// </summary>
        private const float FollowSpeed = 1.5f;
        /// <summary>
        /// Gaps over 20 m teleport rather than slide.
        /// </summary>
        private const float SnapDistance = 20f;

        // -- beam VFX (client-side only) --
        private GameObject xiLaser;       // Xi Construct laser instance
        private LineRenderer xiLine;
        private Transform xiStart;        // LaserStart (sky end)
        private Transform xiEnd;          // LaserEnd (ground end)
        private Vector3 skyOffset;        // sky endpoint offset from the ground origin
        private Light groundLight;
        private Transform xiLineTip;      // LineRenderer end, pushed beyond LaserEnd
        private static GameObject xiLaserPrefab;

        // -- beam direction / geometry --
        public float beamHeight = 500f;     // how far the sky end reaches up
        public float beamTilt = 22f;        // sky end leans off vertical, degrees (direction derived from position)
        public float beamWidthMul = 1.4f;   // LineRenderer width multiplier (damage radius unchanged)
        public float impactScale = 2.5f;    // ground-end VFX enlargement (damage radius unchanged)
        public float groundSink = 3f;       // LineRenderer end dipped into the ground (LaserEnd keeps its offsets)

        // -- target point --
        private Vector3 hostPosition;
        private bool hasHostPosition;

        private static GameObject XiLaserPrefab()
        {
            if (xiLaserPrefab == null)
            {
                xiLaserPrefab = Addressables.LoadAssetAsync<GameObject>(GameAssetPathsBetter.RoR2_DLC1_MajorAndMinorConstruct.LaserMajorConstruct_prefab).WaitForCompletion();
            }
            return xiLaserPrefab;
        }

        private void Start()
        {
            spawnTime = Time.time;
            nextTickTime = Time.time;
            sentPosition = transform.position;

            CreateBeamVFX();
            // The shockwave is spawned once on the host and sent to clients, so clients must not
            // spawn their own.
            if (NetworkServer.active) CreateGroundVFX();
            Util.PlaySound("Play_Laser_Start", gameObject);
            Util.PlaySound("Play_Laser_Loop", gameObject);
        }

        private void OnDestroy()
        {
            Util.PlaySound("Stop_Laser_Loop", gameObject);
            if (xiLaser != null) Object.Destroy(xiLaser);
            if (groundLight != null) Object.Destroy(groundLight.gameObject);
        }

        // Movement, visuals and damage all run on the fixed step.
        private void FixedUpdate()
        {
            // Lifetime is measured from Start on each peer; only the host destroys the networked
            // object.
            if (Time.time - spawnTime >= duration)
            {
                if (NetworkServer.active)
                {
                    EffectManager.SimpleSoundEffect(HelldiversAssets.laserEndSound.index, transform.position, true);
                    NetworkServer.Destroy(gameObject);
                }
                return;
            }

            if (NetworkServer.active) WalkBeam();
            else FollowHost();
            UpdateBeamVFX();

            // Damage ticks on the host only, at tickInterval (0.15s) decoupled from the render rate.
            if (NetworkServer.active && Time.time >= nextTickTime)
            {
                // At 0.15s one tick deals damagePerTick, about 6.7 ticks a second.
                nextTickTime = Time.time + tickInterval;
                DealDamage();
                DamageAlongBeam();
            }
        }

        // Host: crawl toward the current target, then sync the position if it changed.
        private void WalkBeam()
        {
            // A lost or dead target triggers an immediate new search.
            if (chasing && (target == null || targetHealth == null || !targetHealth.alive))
            {
                chasing = false;
                // Zero makes the search below run on this same step.
                nextSearchTime = 0f; // re-search immediately for the replacement
            }

            // Only re-evaluate the target at 4 Hz, not every frame.
            if (Time.time >= nextSearchTime)
            {
                nextSearchTime = Time.time + SearchInterval;
                PickTarget();
            }

            if (chasing && target != null)
            {
                Vector3 toTarget = target.position - transform.position;
                // Horizontal chase only; height comes from SnapToGround.
                toTarget.y = 0;
                // Stops within arrivalThresh of the target to avoid jittering over it.
                if (toTarget.magnitude > arrivalThresh)
                {
                    transform.position += toTarget.normalized * moveSpeed * Time.fixedDeltaTime;
                }
            }
            // Else hold position.

            SnapToGround();

            // Sync on change only; spawn baseline is already shipped.
            if ((transform.position - sentPosition).sqrMagnitude > 0.0001f)
            {
                sentPosition = transform.position;
                SetDirtyBit(1u);
            }
        }

        // 4 Hz: the pinged enemy first, else the nearest one.
        private void PickTarget()
        {
            CharacterBody ping = PingedEnemy();
            if (ping != null)
            {
                target = ping.transform;
                targetHealth = ping.healthComponent;
                chasing = true;
                return;
            }

            HurtBox hurt = FindNearestEnemy();
            target = hurt != null ? hurt.transform : null;
            targetHealth = hurt != null ? hurt.healthComponent : null;
            chasing = hurt != null;
        }

        // The enemy the caster has pinged is the beam's sole aim point, not weighed against
        // the nearest-enemy search.  Nothing pinged, or a dead one: the caller
        // falls back to FindNearestEnemy().
        private CharacterBody PingedEnemy()
        {
            var casterMaster = ownerBody ? ownerBody.master : null;
            var playerController = casterMaster ? casterMaster.playerCharacterMasterController : null;
            var pingerController = playerController ? playerController.pingerController : null;
            var pingTarget = pingerController ? pingerController.currentPing.targetGameObject : null;
            if (pingTarget == null) return null;

            var body = pingTarget.GetComponent<CharacterBody>();
            // A dead pinged body returns null so the nearest-enemy search takes over.
            if (body == null || body.healthComponent == null || !body.healthComponent.alive) return null;
            // A pinged ally is no target.
            if (body.teamComponent == null || body.teamComponent.teamIndex == teamIndex) return null;
            return body;
        }

        // BullseyeSearch: LoS off (beam passes through terrain), SortMode.Distance, 80m cap.
        private HurtBox FindNearestEnemy()
        {
            var search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetUnprotectedTeams(teamIndex),
                filterByLoS = false,
                searchOrigin = transform.position,
                searchDirection = Vector3.up,
                sortMode = BullseyeSearch.SortMode.Distance,
                maxDistanceFilter = searchRadius,
                filterByDistinctEntity = true
            };

            search.RefreshCandidates();
            // Distance-sorted candidates: only the nearest one counts; if it is dead there is
            // no target until the next search.
            foreach (HurtBox candidate in search.GetResults())
            {
                // The loop only looks at the first, closest result.
                if (candidate != null && candidate.healthComponent != null && candidate.healthComponent.alive) return candidate;
                break;
            }
            return null;
        }

        // Manual sync of the chase position.
        public override bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            writer.Write(transform.position);
            return true;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            Vector3 pos = reader.ReadVector3();
            // The host owns the position and ignores its own echoed data.
            if (NetworkServer.active) return;
            hostPosition = pos;
            hasHostPosition = true;
        }

        // Client follows the host's synced position with a speed cap, and snaps on a large gap.
        private void FollowHost()
        {
            // Until the first update arrives the client keeps its spawn position.
            if (!hasHostPosition) return;
            if ((hostPosition - transform.position).sqrMagnitude > SnapDistance * SnapDistance)
            {
                transform.position = hostPosition;
                return;
            }
            transform.position = Vector3.MoveTowards(transform.position, hostPosition, moveSpeed * FollowSpeed * Time.fixedDeltaTime);
        }

        /// <summary>
        /// With no owner body the beam itself is credited.
        /// </summary>
        private GameObject Attacker =>
            ownerBody != null ? ownerBody.gameObject : gameObject;

        private void DealDamage()
        {
            new BlastAttack
            {
                attacker = Attacker,
                inflictor = gameObject,
                teamIndex = teamIndex,
                baseDamage = damagePerTick,
                baseForce = 200f,
                position = transform.position,
                radius = damageRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                damageColorIndex = DamageColorIndex.Bleed,
                crit = isCrit,
                procCoefficient = 0.2f,
                damageType = DamageTypeCombo.GenericSpecial
            }.Fire();
            // Extra blast through TrueDemocracy so allies can be hit as well.
            TrueDemocracy.AllyBlast(gameObject, teamIndex, transform.position, damageRadius, damagePerTick,
                BlastAttack.FalloffModel.None, 100f, Vector3.zero, DamageTypeCombo.GenericSpecial, DamageColorIndex.Default);
        }

        // Damages along the beam column, for everything the ground blast around the origin
        // does not already cover.
        private void DamageAlongBeam()
        {
            Vector3 origin = transform.position + Vector3.up * 0.5f;

            // Capsule from the sky end down to the ground origin, with a radius of 0.6 of
            // damageRadius, e.g. 3.6 m at 6.
            var capsuleHits = Physics.OverlapCapsule(transform.position + skyOffset, origin, damageRadius * 0.6f, LayerIndex.entityPrecise.mask);

            var damaged = new List<HealthComponent>();
            foreach (var col in capsuleHits)
            {
                var hurtBox = col.GetComponent<HurtBox>();
                if (hurtBox == null || hurtBox.healthComponent == null || !hurtBox.healthComponent.alive) continue;

                var hc = hurtBox.healthComponent;
                // A body with several hurtboxes is hit once per tick.
                if (damaged.Contains(hc)) continue;
                damaged.Add(hc);
                if (hc.body == null) continue;

                // Bodies inside the ground blast radius were already hit by DealDamage and are
                // skipped.
                if ((hc.body.corePosition - origin).sqrMagnitude < damageRadius * damageRadius) continue;

                // -1 marks a body with no team, so it is never treated as an ally.
                int hitTeam = hc.body.teamComponent != null ? (int)hc.body.teamComponent.teamIndex : -1;

                // Enemies, and everyone while TrueDemocracy is active, take full damage;
                // allies take half, unless friendly fire is disabled.
                bool fullHit = hitTeam != (int)teamIndex || TrueDemocracy.Active;
                if (fullHit || !HelldiversStaticValues.friendlyFireDisabled)
                {
                    hc.TakeDamage(new DamageInfo
                    {
                        attacker = fullHit ? Attacker : gameObject,
                        inflictor = gameObject,
                        damage = fullHit ? damagePerTick : damagePerTick * 0.5f,
                        position = hc.body.corePosition,
                        force = Vector3.zero,
                        crit = fullHit && isCrit,
                        procCoefficient = fullHit ? 0.2f : 0f,
                        damageColorIndex = fullHit ? DamageColorIndex.Bleed : DamageColorIndex.Default,
                        damageType = DamageTypeCombo.GenericSpecial
                    });
                }
            }
        }

        // Drops the position to the ground below; xz is never touched.
        private void SnapToGround()
        {
            // Casts from 10 m above, down 200 m, so a beam a little under the ground still finds
            // the floor; with no hit the height is left as is.
            if (Physics.Raycast(transform.position + Vector3.up * 10f, Vector3.down, out var hit, 200f, LayerIndex.world.mask))
            {
                Vector3 p = transform.position;
                p.y = hit.point.y;
                transform.position = p;
            }
        }

        // -------- beam vfx: procedural direction + dynamic sky-to-ground mounting --------

        private void CreateBeamVFX()
        {
            // Deterministic per-position angle (host and clients derive the same value).
            float h = ((Mathf.RoundToInt(transform.position.x) * 73856093) ^ (Mathf.RoundToInt(transform.position.z) * 19349663)) & 0xFFFF;
            float angle = h / 65536f * Mathf.PI * 2f;
            // At 500 m and 22 degrees the sky end sits about 202 m off to the side.
            float horiz = beamHeight * Mathf.Tan(beamTilt * Mathf.Deg2Rad);
            skyOffset = new Vector3(Mathf.Cos(angle) * horiz, beamHeight, Mathf.Sin(angle) * horiz);

            // Xi Construct LaserMajorConstruct; the line is rewired to run from LaserStart to a tip of our own.
            xiLaser = Object.Instantiate(XiLaserPrefab());
            xiLine = xiLaser.GetComponentInChildren<LineRenderer>();
            xiStart = xiLaser.transform.Find("LaserStart");
            xiEnd = xiLaser.transform.Find("LaserEnd");

            var lineFollower = xiLaser.GetComponentInChildren<LineBetweenTransforms>();
            if (lineFollower != null && xiStart != null)
            {
                xiLineTip = new GameObject("LineTip").transform;
                xiLineTip.SetParent(xiLaser.transform, false);
                // The line now ends at our own tip, so it can run past LaserEnd into the ground.
                lineFollower.transformNodes = new[] { xiStart, xiLineTip };
            }

            if (xiEnd != null) // ground squash: enlarge only the ground-end VFX
            {
                xiEnd.localScale = Vector3.one * impactScale;
                foreach (var ps in xiEnd.GetComponentsInChildren<ParticleSystem>(true))
                {
                    var m = ps.main;
                    // Hierarchy scaling lets the particles follow the enlarged LaserEnd scale.
                    m.scalingMode = ParticleSystemScalingMode.Hierarchy;
                }
                foreach (var l in xiEnd.GetComponentsInChildren<Light>(true)) l.range *= impactScale;
            }
            if (xiLine != null)
            {
                xiLine.widthMultiplier *= beamWidthMul;
                // Tint the beam gold.
                Color gold = new Color(1f, 0.8f, 0.3f, 1f);
                xiLine.startColor = gold;
                xiLine.endColor = gold;
                foreach (var m in xiLine.materials) m.SetColor("_TintColor", gold);
            }

            Color helldiverGold = new Color(1f, 0.75f, 0.2f, 1f);
            var lightObj = new GameObject("OrbitalLaserLight");
            lightObj.transform.SetParent(transform, false);
            groundLight = lightObj.AddComponent<Light>();
            groundLight.type = LightType.Point;
            groundLight.color = helldiverGold;
            // Light reaches three times the damage radius, e.g. 18 m at 6.
            groundLight.range = damageRadius * 3f;
            groundLight.intensity = 15f;
        }

        // Ground shockwave at spawn; host only, the effect is sent to clients.
        private void CreateGroundVFX()
        {
            var pod = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ImpactEffects/PodGroundImpact");
            EffectManager.SpawnEffect(pod, new EffectData { origin = transform.position, scale = 4f }, true);
        }

        private void UpdateBeamVFX()
        {
            Vector3 groundOrigin = transform.position + Vector3.up * 0.5f;

            if (xiStart != null && xiEnd != null)
            {
                // Sky end aims down the beam; the line tip runs a little past the ground end.
                Vector3 skyPos = transform.position + skyOffset;
                Vector3 dir = (groundOrigin - skyPos).normalized;
                xiStart.position = skyPos;
                xiStart.rotation = Quaternion.LookRotation(dir);
                xiEnd.position = groundOrigin;
                xiEnd.rotation = Quaternion.LookRotation(Vector3.up);
                // The tip goes groundSink metres further down the beam, past the ground point.
                if (xiLineTip != null) xiLineTip.position = groundOrigin + dir * groundSink;
            }

            if (groundLight != null)
            {
                // Intensity swings by 15 percent, between 12.75 and 17.25.
                float pulse = 1f + Mathf.Sin(Time.time * 20f) * 0.15f;
                groundLight.transform.position = groundOrigin;
                groundLight.intensity = 15f * pulse;
            }
        }
    }
}
