/*
 * Turns a thrown beacon projectile into a delayed strike. On impact, or when the server relays a
 * landing to a client, it freezes the projectile and records where it rests. It then shows a
 * growing danger sphere and a coloured beam, and schedules TriggerStrike after delayBeforeStrike
 * seconds. A StratagemProfile looked up by stratagemType supplies the lead-in, landing effects,
 * the strike itself, the proc coefficient and the cleanup time, and it calls back into the
 * internal helpers here to deal damage and play effects. Damage only happens where
 * NetworkServer.active, while visuals run on every instance; after the strike, DestroySelf removes
 * tracked deployables and the beacon.
 */
using RoR2;
using RoR2.Projectile;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    /// <summary>
    /// Runs after scripts at the default execution order of 0 for each Unity event.
    /// </summary>
    [DefaultExecutionOrder(1)]
    public class StratagemOnImpact : NetworkBehaviour, IProjectileImpactBehavior, IProjectileLanded
    {
        public StratagemType stratagemType;
        public float delayBeforeStrike = 4f;
        public float scatterRadius = 16f;

        private StratagemProfile profile;
        /// <summary>
        /// The profile is fetched once and then cached, so changing stratagemType after the first
        /// access has no effect on it.
        /// </summary>
        private StratagemProfile Profile => profile ?? (profile = StratagemCatalog.Get(stratagemType));

        /// <summary>
        /// A value of -1 means the beacon has not landed; Update checks for a negative value before
        /// animating anything.
        /// </summary>
        private float landTime = -1f;
        /// <summary>
        /// Set by Land. Both the local impact path and the server relay check it, so whichever runs
        /// first wins and the other is ignored.
        /// </summary>
        private bool triggered;
        private Vector3 landPosition;
        /// <summary>
        /// Objects registered through Track; on the server they are destroyed together with the
        /// beacon in DestroySelf.
        /// </summary>
        private readonly List<GameObject> deployables = new List<GameObject>();
        private ProjectileDamage projectileDamage;
        private TeamFilter teamFilter;

        private GameObject areaIndicator;
        private GameObject verticalBeam;
        private Material areaMat;
        private bool indicatorGrowing = true;

        private static readonly Color ColRed = new Color(1f, 0.15f, 0.1f, 1f);
        private static readonly Color ColBlue = new Color(0.2f, 0.55f, 1f, 1f);

        public Vector3 LandPosition => landPosition;

        private ProjectileController projectileController;

        /// <summary>
        /// Delays in seconds, counted from the PlayLandingImpact call: ground-contact damage at
        /// 0.45, slam sound and onImpact at 0.8, pod door sound at 1.5.
        /// </summary>
        internal const float HellpodImpactDelay = 0.8f;
        internal const float HellpodStreakLead = 1.5f;
        internal const float HellpodGroundContact = 0.45f;
        internal const float Eagle500kgImpactDelay = 2f;

        /// <summary>
        /// The rotation the projectile came to rest at. SitUpright uses it to cancel the tilt of
        /// the ghost's Body.
        /// </summary>
        private Quaternion restRotation;
        private float indicatorTargetRadius;
        private Projector skullProjector;

        private void Awake()
        {
            projectileDamage = GetComponent<ProjectileDamage>();
            teamFilter = GetComponent<TeamFilter>();
            projectileController = GetComponent<ProjectileController>();
        }

        /// <summary>
        /// Park must run before Land so the recorded landPosition is taken after motion has
        /// stopped. restRotation must be set before Land because Land calls SitUpright, which reads
        /// it. The landing is announced only after the local landing is complete, and the service
        /// record and lead-in run only on the server.
        /// </summary>
        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            if (triggered) return;

            Park();

            restRotation = ProjectileLandedNet.RestRotation(gameObject);
            Land();

            ProjectileLandedNet.Announce(gameObject);

            if (NetworkServer.active)
            {
                ServiceRecord.CalledIn(this);
                Profile.LeadIn?.Invoke(this);
            }
        }

        /// <summary>
        /// Applies the server's transform before parking and landing, so landPosition and the
        /// upright rotation match the server's. If this instance already landed from its own
        /// impact, the relayed values are ignored.
        /// </summary>
        public void OnLandedFromServer(Vector3 position, Quaternion rotation)
        {
            if (triggered) return;

            transform.SetPositionAndRotation(position, rotation);
            Park();
            restRotation = rotation;
            Land();
        }

        /// <summary>
        /// Disabling the flight component and making the rigidbody kinematic with all constraints
        /// frozen keeps the beacon fixed at its landing point for the whole countdown.
        /// </summary>
        void Park()
        {
            ProjectileSimple flight = GetComponent<ProjectileSimple>();
            if (flight) flight.enabled = false;

            Rigidbody body = GetComponent<Rigidbody>();
            if (body)
            {
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
                body.isKinematic = true;
                body.constraints = RigidbodyConstraints.FreezeAll;
            }
        }

        /// <summary>
        /// delayBeforeStrike is read at this moment, so changing it later does not move the already
        /// scheduled TriggerStrike.
        /// </summary>
        void Land()
        {
            triggered = true;
            landTime = Time.time;
            landPosition = transform.position;
            SetupVisuals();
            SitUpright();
            Invoke("TriggerStrike", delayBeforeStrike);
        }

        /// <summary>
        /// Land can run before Start, when the ghost may not exist yet and SitUpright returns
        /// early, so the upright pose is applied again here.
        /// </summary>
        void Start()
        {
            if (triggered)
            {
                SitUpright();
            }
        }

        /// <summary>
        /// The world rotation of Body is restRotation times its local rotation, so setting the
        /// local rotation to Inverse(restRotation) times LookRotation(flat facing) leaves Body
        /// level with the resting heading. For example, a beacon lying tilted 30° keeps its heading
        /// but stands straight. If the resting forward points nearly straight up or down, the
        /// flattened vector is near zero and world forward is used.
        /// </summary>
        void SitUpright()
        {
            ProjectileGhostController ghost = projectileController.ghost;
            if (ghost == null) return;
            Transform body = ghost.transform.Find("Body");

            Vector3 facing = restRotation * Vector3.forward;
            facing.y = 0f;
            if (facing.sqrMagnitude < 0.001f) facing = Vector3.forward;
            body.localRotation = Quaternion.Inverse(restRotation) * Quaternion.LookRotation(facing.normalized, Vector3.up);
        }

        /// <summary>
        /// Plays a shell-fall effect travelling from 'from' to 'impact', scaled by size; nothing
        /// happens if the prefab is not loaded.
        /// </summary>
        internal void SpawnShell(Vector3 from, Vector3 impact, float size)
        {
            GameObject shell = HelldiversAssets.shellFallPrefab;
            if (shell == null) return;

            EffectManager.SpawnEffect(shell, new EffectData
            {
                origin = impact,
                start = from,
                scale = size
            }, true);
        }

        /// <summary>
        /// The position is captured at call time, so the sound plays at the landing point even if
        /// called later. A negative t is clamped to 0, which makes InvokeDelayed play it
        /// immediately.
        /// </summary>
        internal void Cue(NetworkSoundEventDef def, float t)
        {
            if (def == null) return;
            Vector3 at = landPosition;
            InvokeDelayed(() => EffectManager.SimpleSoundEffect(def.index, at, true), Mathf.Max(0f, t));
        }

        /// <summary>
        /// The owner's EagleRadio, if present, is always told of the landing; MissionControlRadio
        /// is told only when the owner is player-controlled and has local authority. The sphere's
        /// radius comes from the profile's mapping of scatterRadius.
        /// </summary>
        void SetupVisuals()
        {
            Util.PlaySound("Play_Ball_Land", gameObject);

            GameObject owner = Owner;
            CharacterBody ownerBody = owner != null ? owner.GetComponent<CharacterBody>() : null;
            EagleRadio comms = owner != null ? owner.GetComponent<EagleRadio>() : null;
            if (comms != null)
                comms.OnBeaconLanded(stratagemType, delayBeforeStrike);
            if (ownerBody != null && ownerBody.hasEffectiveAuthority && ownerBody.isPlayerControlled)
                MissionControlRadio.OnBeaconLanded(stratagemType, delayBeforeStrike);

            Color color = BeamColor;

            float scatter = Profile.IndicatorRadius(scatterRadius);

            areaIndicator = CreateDangerSphere(scatter, color);

            verticalBeam = CreateVerticalBeam(color);

            Profile.LandedFx?.Invoke(this);
        }

        private Color BeamColor => Profile.RedBeam ? ColRed : ColBlue;

        /// <summary>
        /// The sphere starts at zero scale and Update grows it toward indicatorTargetRadius. Its
        /// colliders are destroyed so it cannot block or trigger anything. Reading rend.material
        /// gives a per-renderer material instance, which DestroyVisuals destroys later.
        /// </summary>
        GameObject CreateDangerSphere(float radius, Color color)
        {
            GameObject dangerSphere = UnityEngine.Object.Instantiate(HelldiversAssets.dangerSpherePrefab);
            dangerSphere.name = "StratagemDangerSphere";
            dangerSphere.transform.position = landPosition;
            dangerSphere.transform.rotation = Quaternion.identity;

            dangerSphere.transform.localScale = Vector3.zero;
            indicatorTargetRadius = radius;
            indicatorGrowing = true;

            skullProjector = dangerSphere.GetComponentInChildren<Projector>(true);
            if (skullProjector != null)
            {
                skullProjector.orthographic = true;
                skullProjector.orthographicSize = 0f;
            }

            foreach (Collider col in dangerSphere.GetComponentsInChildren<Collider>(true))
                UnityEngine.Object.Destroy(col);

            Renderer rend = dangerSphere.GetComponentInChildren<Renderer>();
            if (rend != null)
                areaMat = rend.material;

            return dangerSphere;
        }

        /// <summary>
        /// The prefab is chosen by comparing the colour to ColRed, so any colour other than exactly
        /// ColRed yields the blue beam. Returns null when that prefab is missing.
        /// </summary>
        GameObject CreateVerticalBeam(Color color)
        {
            GameObject beamPrefab = color == ColRed ? HelldiversAssets.stratagemBeamRedPrefab : HelldiversAssets.stratagemBeamBluePrefab;
            if (beamPrefab == null) return null;
            GameObject beam = UnityEngine.Object.Instantiate(beamPrefab);
            beam.name = "StratagemBeam";
            beam.transform.position = landPosition;
            beam.transform.rotation = Quaternion.identity;
            return beam;
        }

        /// <summary>
        /// Grows the indicator with a quadratic ease-out over the first 80% of the countdown, then
        /// holds it. With delay 4 and radius 16, growDuration is 3.2; at 1.6 s progress is 0.5,
        /// eased is 0.75, the sphere diameter is 24 and the projector size is 12. localScale takes
        /// the diameter while orthographicSize takes the radius.
        /// </summary>
        void Update()
        {
            if (landTime < 0f || areaIndicator == null) return;

            float elapsed = Time.time - landTime;
            // Once the countdown has expired, nothing more is animated; TriggerStrike removes the
            // indicator.
            if (delayBeforeStrike - elapsed <= 0f) return;

            if (indicatorGrowing)
            {
                float growDuration = delayBeforeStrike * 0.8f;
                float progress = Mathf.Clamp01(elapsed / growDuration);
                float eased = 1f - (1f - progress) * (1f - progress);
                float diameter = indicatorTargetRadius * 2f * eased;
                areaIndicator.transform.localScale = Vector3.one * diameter;
                if (skullProjector != null)
                    skullProjector.orthographicSize = indicatorTargetRadius * eased;
                if (progress >= 1f)
                    indicatorGrowing = false;
            }
        }

        /// <summary>
        /// Visuals are cleared on every instance, but only the server fires the profile's strike.
        /// The cleanup delay is at least 2 seconds, which leaves time for effects and delayed
        /// callbacks to finish before the beacon is removed.
        /// </summary>
        void TriggerStrike()
        {
            DestroyVisuals();

            if (NetworkServer.active)
            {
                Profile.Fire(this, new StrikeArgs
                {
                    pos = landPosition,
                    dmg = projectileDamage != null ? projectileDamage.damage : 0f,
                    crit = projectileDamage != null ? projectileDamage.crit : false,
                    team = teamFilter != null ? teamFilter.teamIndex : TeamIndex.Player
                });
            }

            float cleanup = Profile.Cleanup();
            cleanup = Mathf.Max(cleanup, 2f);
            Invoke("DestroySelf", cleanup);
        }

        internal GameObject Owner
        {
            get
            {
                if (projectileController != null) return projectileController.owner;
                return null;
            }
        }

        /// <summary>
        /// Falls back to the beacon itself when there is no owner, so damage always has an
        /// attacker.
        /// </summary>
        GameObject Attacker => Owner != null ? Owner : gameObject;

        float ProcCoefficient => Profile.ProcCoefficient;

        internal void Track(GameObject deployable)
        {
            if (deployable != null) deployables.Add(deployable);
        }

        /// <summary>
        /// Effects spawn at once on the ground-snapped point. After 0.45 s the server runs a
        /// kinetic column from 120 units above, with radius 2.5 and no crit. Its blastRadius of 0
        /// excludes no one, because a squared distance is never below 0. The slam sound and
        /// onImpact follow at 0.8 s and the door sound at 1.5 s.
        /// </summary>
        internal void PlayLandingImpact(Vector3 position, float scale, Action<Vector3> onImpact = null)
        {
            Vector3 impactPos = GroundSnap(position);

            EffectManager.SpawnEffect(HelldiversAssets.stratagemLandingVFXPrefab, new EffectData
            {
                origin = impactPos,
                scale = scale
            }, true);

            InvokeDelayed(() =>
            {
                if (!NetworkServer.active) return;
                float beaconDamage = projectileDamage != null ? projectileDamage.damage : 0f;
                TeamIndex beaconTeam = teamFilter != null ? teamFilter.teamIndex : TeamIndex.Player;
                KineticColumn(impactPos + Vector3.up * 120f, impactPos, 2.5f, HelldiversStaticValues.hellpodKineticDamageCoefficient * beaconDamage, false, beaconTeam, 0f);
            }, HellpodGroundContact);

            InvokeDelayed(() =>
            {
                EffectManager.SimpleSoundEffect(HelldiversAssets.hellpodSlamSound.index, impactPos, true);
                onImpact?.Invoke(impactPos);
            }, HellpodImpactDelay);

            InvokeDelayed(() => EffectManager.SimpleSoundEffect(HelldiversAssets.podDoorSound.index, impactPos, true), HellpodStreakLead);
        }

        /// <summary>
        /// Skips the VFX when no prefab is given, but still calls onImpact at the snapped point
        /// after the delay.
        /// </summary>
        internal void PlayAirstrikeLanding(Vector3 position, float scale, GameObject vfxPrefab, float delay, Quaternion rotation, Action<Vector3> onImpact)
        {
            Vector3 impactPos = GroundSnap(position);
            if (vfxPrefab != null)
            {
                EffectManager.SpawnEffect(vfxPrefab, new EffectData
                {
                    origin = impactPos,
                    scale = scale,
                    rotation = rotation
                }, true);
            }

            InvokeDelayed(() => onImpact?.Invoke(impactPos), delay);
        }

        /// <summary>
        /// The ray starts 1 unit above the point and travels 6 units down, so it finds world ground
        /// from 1 unit above to 5 units below; otherwise the point is returned unchanged.
        /// </summary>
        private static Vector3 GroundSnap(Vector3 position)
        {
            if (Physics.Raycast(position + Vector3.up * 1f, Vector3.down, out RaycastHit hit, 6f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                return hit.point;
            return position;
        }

        /// <summary>
        /// Removes a fixed fraction of full combined health from living bosses and champions not on
        /// attackerTeam whose core lies within radius; for example, a fraction of 0.1 on 5000
        /// health deals 500. It uses no crit and a proc coefficient of 0, and skips bodies with no
        /// active hurtbox.
        /// </summary>
        internal void ApplyBossShear(Vector3 center, float radius, float fraction, TeamIndex attackerTeam)
        {
            if (!NetworkServer.active || fraction <= 0f) return;

            float radiusSq = radius * radius;
            System.Collections.ObjectModel.ReadOnlyCollection<CharacterBody> all = CharacterBody.readOnlyInstancesList;
            for (int i = 0; i < all.Count; i++)
            {
                CharacterBody body = all[i];
                if (body == null || body.healthComponent == null || !body.healthComponent.alive) continue;
                if (!body.isBoss && !body.isChampion) continue;
                if (body.teamComponent != null && body.teamComponent.teamIndex == attackerTeam) continue;
                if ((body.corePosition - center).sqrMagnitude > radiusSq) continue;
                if (!HasActiveHurtBox(body)) continue;

                float shear = body.healthComponent.fullCombinedHealth * fraction;
                body.healthComponent.TakeDamage(new DamageInfo
                {
                    damage = shear,
                    attacker = Attacker,
                    inflictor = gameObject,
                    position = body.corePosition,
                    crit = false,
                    procCoefficient = 0f,
                    damageColorIndex = DamageColorIndex.Bleed,
                    damageType = DamageTypeCombo.GenericSpecial
                });
            }
        }

        /// <summary>
        /// False when the group is missing or its deactivator counter is positive; otherwise true
        /// if at least one hurtbox is active in the hierarchy and enabled.
        /// </summary>
        private static bool HasActiveHurtBox(CharacterBody body)
        {
            HurtBoxGroup group = body.hurtBoxGroup;
            if (group == null || group.hurtBoxes == null) return false;
            if (group.hurtBoxesDeactivatorCounter > 0) return false;
            for (int i = 0; i < group.hurtBoxes.Length; i++)
            {
                HurtBox box = group.hurtBoxes[i];
                if (box != null && box.gameObject.activeInHierarchy && box.enabled)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Fires a sweet-spot blast with a fixed force of 3000 plus an upward push of 1000, using
        /// the profile's proc coefficient. It then passes the same parameters to
        /// TrueDemocracy.AllyBlast.
        /// </summary>
        internal void FireBlast(Vector3 position, float damage, bool crit, TeamIndex team, float radius)
        {
            new BlastAttack
            {
                attacker = Attacker,
                inflictor = gameObject,
                teamIndex = team,
                baseDamage = damage,
                baseForce = 3000f,
                bonusForce = Vector3.up * 1000f,
                position = position,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.SweetSpot,
                damageColorIndex = DamageColorIndex.Bleed,
                crit = crit,
                damageType = DamageTypeCombo.GenericSpecial,
                procCoefficient = ProcCoefficient
            }.Fire();

            TrueDemocracy.AllyBlast(gameObject, team, position, radius, damage, BlastAttack.FalloffModel.SweetSpot, 3000f, Vector3.up * 1000f, DamageTypeCombo.GenericSpecial, DamageColorIndex.Bleed);
        }

        /// <summary>
        /// The column below skips bodies whose core is within radius of the blast centre, so it
        /// only reaches those the blast does not cover, mostly along the 120-unit vertical path.
        /// </summary>
        internal void SpawnExplosion(Vector3 position, float damage, bool crit, TeamIndex team, float radius, NetworkSoundEventDef sound = null)
        {
            if (sound == null) sound = HelldiversAssets.stratagemExplosionSound;

            FireBlast(position, damage, crit, team, radius);

            KineticColumn(position + Vector3.up * 120f, position, 3f, damage, crit, team, radius);

            EffectManager.SpawnEffect(PickRandomExplosionPrefab(), new EffectData
            {
                origin = position,
                scale = radius
            }, true);
            EffectManager.SimpleSoundEffect(sound.index, position, true);
        }

        internal void SpawnGatlingRound(Vector3 skyGun, Vector3 position, float damage, bool crit, TeamIndex team, bool playSound, float radius, NetworkSoundEventDef sound = null)
        {
            if (sound == null) sound = HelldiversAssets.stratagemExplosionSound;

            // Searches from 40 units above down 120 units, so ground up to 80 units below can be
            // found; only the height is snapped, not x or z.
            if (Physics.Raycast(position + Vector3.up * 40f, Vector3.down, out RaycastHit ground, 120f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                position.y = ground.point.y;

            GameObject tracer = HelldiversAssets.gatlingTracerPrefab;
            if (tracer != null)
                EffectManager.SpawnEffect(tracer, new EffectData
                {
                    origin = position,
                    start = skyGun
                }, true);

            FireBlast(position, damage, crit, team, radius);

            KineticColumn(skyGun, position, 2f, damage, crit, team, radius);

            EffectManager.SpawnEffect(HelldiversAssets.gatlingExplosionVFXPrefab, new EffectData
            {
                origin = position,
                scale = 6f
            }, true);
            if (playSound)
                EffectManager.SimpleSoundEffect(sound.index, position, true);
        }

        /// <summary>
        /// Several hurtboxes can belong to one health component, so the struck list makes sure each
        /// one is damaged at most once. Bodies within blastRadius of 'to' are skipped. A target
        /// counts as an enemy when its team differs, when it has no team component (read as -1), or
        /// when TrueDemocracy is active. Allies are skipped if friendly fire is disabled; otherwise
        /// they take half damage (100 becomes 50), with no crit, no proc, and the beacon as
        /// attacker.
        /// </summary>
        internal void KineticColumn(Vector3 from, Vector3 to, float radius, float damage, bool crit, TeamIndex team, float blastRadius)
        {
            Collider[] hits = Physics.OverlapCapsule(from, to, radius, LayerIndex.entityPrecise.mask);
            List<HealthComponent> struck = new List<HealthComponent>();
            foreach (Collider col in hits)
            {
                HurtBox box = col.GetComponent<HurtBox>();
                if (box == null || box.healthComponent == null || !box.healthComponent.alive) continue;
                HealthComponent hc = box.healthComponent;
                if (struck.Contains(hc)) continue;
                struck.Add(hc);
                if (hc.body == null) continue;
                if ((hc.body.corePosition - to).sqrMagnitude < blastRadius * blastRadius) continue;

                bool enemy = (hc.body.teamComponent != null ? (int)hc.body.teamComponent.teamIndex : -1) != (int)team || TrueDemocracy.Active;
                if (!enemy && HelldiversStaticValues.friendlyFireDisabled) continue;

                hc.TakeDamage(new DamageInfo
                {
                    attacker = enemy ? Attacker : gameObject,
                    inflictor = gameObject,
                    damage = enemy ? damage : damage * 0.5f,
                    position = hc.body.corePosition,
                    force = Vector3.down * 3000f,
                    crit = enemy && crit,
                    procCoefficient = enemy ? ProcCoefficient : 0f,
                    damageColorIndex = DamageColorIndex.Bleed,
                    damageType = DamageTypeCombo.GenericSpecial
                });
            }
        }

        static GameObject PickRandomExplosionPrefab()
        {
            GameObject[] prefabs = HelldiversAssets.randomExplosionVFXPrefabs;
            // The integer overload of Random.Range excludes its upper bound, so every index of the
            // array can be picked.
            return prefabs[UnityEngine.Random.Range(0, prefabs.Length)];
        }

        /// <summary>
        /// A zero or negative delay runs the action immediately on this call. Otherwise a coroutine
        /// runs it, which Unity stops if the beacon is destroyed or deactivated first.
        /// </summary>
        internal void InvokeDelayed(Action action, float delay)
        {
            if (delay <= 0f)
            {
                action();
                return;
            }
            StartCoroutine(DelayedAction(action, delay));
        }

        System.Collections.IEnumerator DelayedAction(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action?.Invoke();
        }

        /// <summary>
        /// Each reference is nulled after destruction, so the repeated calls from TriggerStrike,
        /// DestroySelf and OnDestroy are harmless.
        /// </summary>
        void DestroyVisuals()
        {
            if (areaIndicator != null) { UnityEngine.Object.Destroy(areaIndicator); areaIndicator = null; }
            if (verticalBeam != null) { UnityEngine.Object.Destroy(verticalBeam); verticalBeam = null; }
            if (areaMat != null) { UnityEngine.Object.Destroy(areaMat); areaMat = null; }
        }

        void OnDestroy()
        {
            DestroyVisuals();
        }

        /// <summary>
        /// On clients only the visuals are removed here. On the server, each tracked deployable
        /// that still exists is network-destroyed before the beacon itself is destroyed.
        /// </summary>
        void DestroySelf()
        {
            DestroyVisuals();

            if (NetworkServer.active)
            {
                for (int i = 0; i < deployables.Count; i++)
                {
                    if (deployables[i] != null)
                        NetworkServer.Destroy(deployables[i]);
                }
                deployables.Clear();

                UnityEngine.Object.Destroy(gameObject);
            }
        }
    }
}
