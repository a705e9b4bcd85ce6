/*
 * Static strike routines for stratagem beacons. Each takes a StratagemOnImpact and mostly
 * schedules work on it through Cue and InvokeDelayed instead of acting at once. The LeadIn and
 * Landed methods take only the beacon and time sounds, shells and eagle flights against its
 * delayBeforeStrike. The strike methods take StrikeArgs and spawn explosions, rounds or networked
 * objects around a.pos, with damage scaled from a.dmg. The eagle methods share EagleDir so the
 * flight, the falling bombs and the damage line up on one level heading. Several server-side
 * methods return early, and check again inside their callbacks, when NetworkServer is not active.
 */
using System;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public static class StratagemStrikes
    {
        // The whistle starts this long before each 120mm shell lands.
        const float Orbital120WhistleLead = 2f;

        /// <summary>
        /// Height above the target at which falling shells start; LeadInPrecision and Barrage120mm
        /// spawn their shells this far straight above the impact point.
        /// </summary>
        public const float ShellHeight = 220f;

        // Blast radius by stratagem.
        internal const float PrecisionBlastRadius = 16f;
        internal const float Shell120BlastRadius = 24f;
        /// <summary>
        /// This radius applies to each single gatling round, so it is far smaller than the one-shot
        /// blasts. Strafing passes its own literal 5 instead.
        /// </summary>
        internal const float GatlingBlastRadius = 6f;
        /// <summary>
        /// Bomb500kg uses this radius for both FireBlast and ApplyBossShear, so the shear covers
        /// the same area as the damage.
        /// </summary>
        internal const float Bomb500kgBlastRadius = 40f;

        /// <summary>
        /// These pace values are handed to EagleFlight.Spawn, DivePoint and DropBomb. airstrikePace
        /// also sets how early the 500kg whistle starts.
        /// </summary>
        public const float airstrikePace = 0.7f;
        public const float strafingPace = 0.85f;
        public const float bombPace = 1f;
        /// <summary>
        /// The airstrike eagle crosses the aim point (AirstrikeBombFall - AirstrikeBombLead) before
        /// the strike. With 0.9 and 0.4 that is 0.5s early.
        /// </summary>
        public const float AirstrikeBombFall = 0.9f;
        public const float AirstrikeBombLead = 0.4f;
        public const float AirstrikeBombInterval = 0.1f;
        /// <summary>
        /// The strafing eagle crosses 0.35s after delayBeforeStrike. Strafing also offsets each
        /// round's origin from this value.
        /// </summary>
        public const float StrafingCrossAfterStart = 0.35f;
        /// <summary>
        /// The 500kg eagle crosses 0.45s after the strike and releases BombLead (0.45s) before
        /// crossing, so the drop call runs exactly at delayBeforeStrike. BombFall also delays
        /// Bomb500kg's kinetic column.
        /// </summary>
        public const float BombCrossAfterStrike = 0.45f;
        public const float BombLead = 0.45f;
        public const float BombFall = 1f;

        public static void LeadInPrecision(StratagemOnImpact b)
        {
            // The whistle starts 1.4s before the strike and the shell 0.45s before it. That 0.45s
            // matches the shell-to-explosion gap used by Barrage120mm and Gatling.
            b.Cue(HelldiversAssets.precisionWhistleSound, b.delayBeforeStrike - 1.4f);
            // The position is read once here, and the delayed lambda uses this copy instead of
            // reading LandPosition later.
            Vector3 at = b.LandPosition;
            b.InvokeDelayed(() => b.SpawnShell(at + Vector3.up * ShellHeight, at, HelldiversAssets.shellSizePrecision), b.delayBeforeStrike - 0.45f);
        }

        public static void LeadInEMS(StratagemOnImpact b)
        {
            b.Cue(HelldiversAssets.emsWhistleSound, b.delayBeforeStrike - 2.3f);
        }

        public static void LeadIn120mm(StratagemOnImpact b)
        {
            // cueAt repeats a shell's boom time in the first salvo of Barrage120mm (s * 0.75 +
            // 0.45), and Barrage120mm only whistles for later salvos, so these cues cover salvo 0.
            // Example: i = 2 gives a whistle at delayBeforeStrike + 1.95 - 2 = delayBeforeStrike -
            // 0.05.
            const int barrages = 3;
            for (int i = 0; i < barrages; i++)
            {
                float cueAt = b.delayBeforeStrike + i * 0.75f + 0.45f;
                b.Cue(HelldiversAssets.orbital120WhistleSound, cueAt - Orbital120WhistleLead);
            }
        }

        public static void LeadIn500kg(StratagemOnImpact b)
        {
            // The flyby plays 3s ahead and the whistle airstrikePace (0.7s) ahead. The thump plays
            // 1s after the strike, the same as BombFall.
            b.Cue(HelldiversAssets.eagleFlybySound, b.delayBeforeStrike - 3f);
            b.Cue(HelldiversAssets.eagle500kgWhistleSound, b.delayBeforeStrike - airstrikePace);
            b.Cue(HelldiversAssets.eagle500kgThumpSound, b.delayBeforeStrike + 1f);
        }

        public static void LeadInAirstrike(StratagemOnImpact b)
        {
            b.Cue(HelldiversAssets.eagleFlybySound, b.delayBeforeStrike - 3f);
            b.Cue(HelldiversAssets.airstrikeWhistleSound, b.delayBeforeStrike - 1f);
        }

        public static void LeadInStrafing(StratagemOnImpact b)
        {
            b.Cue(HelldiversAssets.eagleFlybySound, b.delayBeforeStrike - 3f);
        }

        public static void LeadInHellpod(StratagemOnImpact b)
        {
            b.Cue(HelldiversAssets.hellpodStreakSound, b.delayBeforeStrike - 1.5f);
        }

        public static void LandedEMS(StratagemOnImpact b)
        {
            Vector3 at = b.LandPosition;
            b.InvokeDelayed(() =>
            {
                // Local visual object with no networking, destroyed after orbitalEMSDuration. The
                // networked field is spawned separately by EMS from emsFieldPrefab.
                GameObject go = new GameObject("EMSFieldFX") { transform = { position = at } };
                var fx = go.AddComponent<ElectricSmokeFX>();
                fx.radius = 12f;
                fx.Begin();
                UnityEngine.Object.Destroy(go, HelldiversStaticValues.orbitalEMSDuration);
            }, b.delayBeforeStrike);
        }

        /// <summary>
        /// Fixed time, not derived from salvo counts like the two below.
        /// </summary>
        public static float Cleanup120mm() => 20f;

        /// <summary>
        /// Total firing time plus 2s of slack. For example, 40 rounds at 0.1s give 4 + 2 = 6s.
        /// </summary>
        public static float CleanupGatling() => (HelldiversStaticValues.orbitalGatlingRoundCount * HelldiversStaticValues.OrbitalGatlingFireInterval) + 2f;
        public static float CleanupStrafing() => (HelldiversStaticValues.eagleStrafingHitCount * HelldiversStaticValues.EagleStrafingHitInterval) + 2f;

        public static void Precision(StratagemOnImpact b, StrikeArgs a)
        {
            // One explosion at the aim point, scaled by the precision coefficient. The falling
            // shell visual was already scheduled by LeadInPrecision.
            b.SpawnExplosion(a.pos, HelldiversStaticValues.orbitalPrecisionDamageCoefficient * a.dmg, a.crit, a.team, PrecisionBlastRadius,
                HelldiversAssets.precisionImpactSound);
        }

        public static void Barrage120mm(StratagemOnImpact b, StrikeArgs a)
        {
            // Salvos start spacing (3.3s) apart and shells within a salvo interval (0.75s) apart.
            // Each shell gets ±0.15s of jitter, clamped at 0, and explodes 0.45s after its shell
            // visual spawns.
            const int barrages = HelldiversStaticValues.orbital120mmSalvoCount;
            const int shellsPerBarrage = HelldiversStaticValues.Orbital120mmRoundsPerSalvo;
            const float interval = 0.75f;
            const float spacing = 3.3f;

            // Damage, crit, team and centre are copied before the loops, so every delayed lambda
            // uses these fixed values.
            float capDmg = HelldiversStaticValues.orbital120mmDamageCoefficient * a.dmg;
            bool capCrit = a.crit;
            TeamIndex capTeam = a.team;
            Vector3 center = a.pos;
            for (int i = 0; i < barrages; i++)
            {
                float barrageBase = i * spacing;
                for (int s = 0; s < shellsPerBarrage; s++)
                {
                    // Random point within scatterRadius of the aim point, on the horizontal plane.
                    Vector2 off = UnityEngine.Random.insideUnitCircle * b.scatterRadius;
                    Vector3 hit = new Vector3(center.x + off.x, center.y, center.z + off.y);
                    // A ray from 40 units above, 120 units long, snaps the impact to world
                    // geometry. With no hit, the aim point's own height is kept.
                    if (Physics.Raycast(hit + Vector3.up * 40f, Vector3.down,
                            out RaycastHit ground, 120f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                        hit.y = ground.point.y;

                    float scatter = 0.15f;
                    // Example: salvo 1, shell 2 fires near 3.3 + 2 * 0.75 = 4.8s and explodes near
                    // 5.25s, give or take the jitter.
                    float fire = Mathf.Max(0f,
                        barrageBase + s * interval + UnityEngine.Random.Range(-scatter, scatter));
                    // Per-iteration copy, so each closure captures its own impact point.
                    Vector3 capPos = hit;
                    float boom = fire + 0.45f;
                    b.InvokeDelayed(
                        () => b.SpawnShell(capPos + Vector3.up * ShellHeight, capPos, HelldiversAssets.shellSize120mm),
                        fire);
                    b.InvokeDelayed(() =>
                        b.SpawnExplosion(capPos, capDmg, capCrit, capTeam, Shell120BlastRadius,
                            HelldiversAssets.orbital120ImpactSound), boom);

                    // Whistles only for salvos after the first, whose shells LeadIn120mm already
                    // cued. The boom must be at least 2s out so the whistle delay is not negative.
                    if (i > 0 && boom >= Orbital120WhistleLead)
                        b.InvokeDelayed(() => EffectManager.SimpleSoundEffect(
                            HelldiversAssets.orbital120WhistleSound.index, capPos, true),
                            boom - Orbital120WhistleLead);
                }
            }
        }

        public static void Gatling(StratagemOnImpact b, StrikeArgs a)
        {
            // Every round fires from one sky point while the aim wanders in a random walk inside
            // scatterRadius.
            const int rounds = HelldiversStaticValues.orbitalGatlingRoundCount;
            const float interval = HelldiversStaticValues.OrbitalGatlingFireInterval;

            float capDmg = HelldiversStaticValues.orbitalGatlingDamageCoefficient * a.dmg;
            bool capCrit = a.crit;
            TeamIndex capTeam = a.team;
            Vector3 center = a.pos;
            float approximateSpread = b.scatterRadius;

            // skyGun sits 40 units out along a random level heading and 110 units up. All rounds
            // share it.
            Vector2 heading = UnityEngine.Random.insideUnitCircle.normalized;
            Vector3 skyGun = center + new Vector3(
                heading.x * 40f, 110f, heading.y * 40f);
            // The walk starts within 40% of the spread radius, and heading2D is its own random
            // angle, independent of the gun's heading.
            Vector2 drift = UnityEngine.Random.insideUnitCircle *
                            (approximateSpread * 0.4f);
            float heading2D = UnityEngine.Random.Range(0f, Mathf.PI * 2f);

            EffectManager.SimpleSoundEffect(HelldiversAssets.gatlingDroneSound.index, center, true);

            for (int r = 0; r < rounds; r++)
            {
                // Each round turns up to ±0.8 rad and steps 3.2 units. Leaving the radius clamps
                // drift to the edge and turns the heading roughly back toward the centre, with
                // ±0.5 rad of noise.
                heading2D += UnityEngine.Random.Range(-0.8f, 0.8f);
                drift += new Vector2(Mathf.Cos(heading2D), Mathf.Sin(heading2D)) * 3.2f;
                if (drift.magnitude > approximateSpread)
                {
                    heading2D = Mathf.Atan2(-drift.y, -drift.x) + UnityEngine.Random.Range(-0.5f, 0.5f);
                    drift = drift.normalized * approximateSpread;
                }

                // Extra ±4.5 units of jitter per round, so hits can land outside scatterRadius.
                Vector2 scatter = UnityEngine.Random.insideUnitCircle * 4.5f;
                Vector3 target = new Vector3(
                    center.x + drift.x + scatter.x, center.y, center.z + drift.y + scatter.y);
                // Fire time jitters ±0.04s; Mathf.Max stops round 0 from getting a negative delay.
                float fire = Mathf.Max(0f, r * interval + UnityEngine.Random.Range(-0.04f, 0.04f));
                Vector3 capPos = target;
                // capSound is true on rounds 0, 2, 4 and so on.
                bool capSound = r % 2 == 0;
                b.InvokeDelayed(() => b.SpawnShell(skyGun, capPos, HelldiversAssets.shellSizeGatling), fire);
                // Damage is applied 0.45s after the tracer shell spawns, matching the shell lead
                // used elsewhere.
                b.InvokeDelayed(() => b.SpawnGatlingRound(
                    skyGun, capPos, capDmg, capCrit, capTeam, capSound,
                    GatlingBlastRadius, HelldiversAssets.gatlingImpactSound), fire + 0.45f);
            }
        }

        public static void Airstrike(StratagemOnImpact b, StrikeArgs a)
        {
            Vector3 forward = EagleDir(b);
            // Bombs explode AirstrikeBombInterval apart (0, 0.1, 0.2s) with a fixed radius of 20.
            for (int i = 0; i < HelldiversStaticValues.eagleAirstrikeClusterCount; i++)
            {
                float delay = i * AirstrikeBombInterval;
                // Three bombs land 6 units apart along the eagle's level heading, the line the
                // visible bombs fall on, at -6, 0 and +6 from the aim point.
                Vector3 impact = a.pos + forward * (i - 1) * 6f;
                float capDmg = HelldiversStaticValues.eagleAirstrikeDamageCoefficient * a.dmg;
                bool capCrit = a.crit;
                TeamIndex capTeam = a.team;
                Vector3 capPos = impact;
                b.InvokeDelayed(() => b.SpawnExplosion(capPos, capDmg, capCrit, capTeam,
                    20f, HelldiversAssets.airstrikeImpactSound), delay);
            }
        }

        public static void EMS(StratagemOnImpact b, StrikeArgs a)
        {
            Vector3 at = a.pos;

            // The gatling explosion effect is reused at scale 5 as the burst visual.
            EffectManager.SpawnEffect(HelldiversAssets.gatlingExplosionVFXPrefab,
                new EffectData { origin = at, scale = 5f }, true);
            EffectManager.SimpleSoundEffect(HelldiversAssets.emsImpactSound.index, at, true);
            EffectManager.SimpleSoundEffect(HelldiversAssets.emsFieldSound.index, at, true);

            // The caster's team is written into TeamFilter before NetworkServer.Spawn.
            GameObject field = UnityEngine.Object.Instantiate(HelldiversAssets.emsFieldPrefab, at, Quaternion.identity);
            field.GetComponent<TeamFilter>().teamIndex = a.team;
            NetworkServer.Spawn(field);
        }

        public static void Strafing(StratagemOnImpact b, StrikeArgs a)
        {
            const int shots = HelldiversStaticValues.eagleStrafingHitCount;
            const float interval = HelldiversStaticValues.EagleStrafingHitInterval;

            // Rounds are spread evenly over span, starting at the aim point and running along the
            // beacon's level forward. Each is moved ±4 units along the line and up to 4.5
            // sideways.
            float span = HelldiversStaticValues.EagleStrafingLineLength;

            float capDmg = HelldiversStaticValues.eagleStrafingDamageCoefficient * a.dmg;
            bool capCrit = a.crit;
            TeamIndex capTeam = a.team;
            Vector3 center = a.pos;
            Vector3 dir = b.transform.forward;
            dir.y = 0;
            // Falls back to world forward when the beacon faces almost straight up or down.
            dir = dir.sqrMagnitude > 0.001f ? dir.normalized : Vector3.forward;

            EffectManager.SimpleSoundEffect(HelldiversAssets.strafingStartSound.index, center, true);
            Vector3 endPos = center + dir * span;
            // The end sound plays at the far end of the line after shots * interval, when every
            // round has had its turn.
            b.InvokeDelayed(() => EffectManager.SimpleSoundEffect(
                HelldiversAssets.strafingEndSound.index, endPos, true), shots * interval);

            for (int s = 0; s < shots; s++)
            {
                // Example: 5 shots over a span of 40 place rounds at 0, 10, 20, 30 and 40 before
                // jitter. A single shot sits at the centre.
                float along = shots > 1 ? span * s / (shots - 1) : 0f;
                along += UnityEngine.Random.Range(-4f, 4f);

                Vector2 spread = UnityEngine.Random.insideUnitCircle * 4.5f;
                Vector3 target = center + dir * along + new Vector3(spread.x, 0f, spread.y);

                // Each origin comes from DivePoint with an offset that shrinks by interval per
                // shot, so successive rounds start from different points on the eagle's path.
                Vector3 from = EagleFlight.DivePoint(center, dir,
                    StrafingCrossAfterStart - s * interval, strafingPace);

                // Sound is requested on every fourth round only.
                bool capSound = s % 4 == 0;
                Vector3 capPos = target;
                Vector3 capGun = from;
                // Each round fires at s * interval plus up to 15ms of jitter.
                b.InvokeDelayed(() =>
                b.SpawnGatlingRound(
                    capGun, capPos, capDmg, capCrit, capTeam, capSound,
                    5f, HelldiversAssets.strafingRoundSound),
                    s * interval + UnityEngine.Random.Range(0f, 0.015f));
            }
        }

        public static void Bomb500kg(StratagemOnImpact b, StrikeArgs a)
        {
            float capDmg = HelldiversStaticValues.eagle500kgDamageCoefficient * a.dmg;
            bool capCrit = a.crit;
            TeamIndex capTeam = a.team;

            // Kinetic column that falls from 150m above onto the aim point,
            // started after the shared 1.0s fall.
            Vector3 kineticPos = a.pos;
            b.InvokeDelayed(() =>
            {
                // The server check runs inside the lambda, at the time it is called.
                if (!NetworkServer.active) return;
                b.KineticColumn(kineticPos + Vector3.up * 150f, kineticPos,
                    2.5f, capDmg, capCrit, capTeam, 0f);
            }, BombFall);
            // The landing effect faces against EagleDir. Blast, boss shear, explosion and sound
            // all happen in the callback at the impactPos it receives.
            b.PlayAirstrikeLanding(a.pos, 1f,
                HelldiversAssets.eagle500kgLandingVFXPrefab, 2f,
                Quaternion.LookRotation(-EagleDir(b)),
                impactPos =>
                {
                    if (!NetworkServer.active) return;
                    b.FireBlast(impactPos, capDmg, capCrit, capTeam, Bomb500kgBlastRadius);
                    b.ApplyBossShear(impactPos, Bomb500kgBlastRadius, HelldiversStaticValues.eagle500kgBossShearFraction, capTeam);
                    GameObject vfx = HelldiversAssets.eagle500kgExplosionVFXPrefab;
                    // A null explosion prefab is skipped, but the sound still plays.
                    if (vfx != null)
                        EffectManager.SpawnEffect(vfx,
                            new EffectData { origin = impactPos, scale = 1f }, true);
                    EffectManager.SimpleSoundEffect(
                        HelldiversAssets.eagle500kgSound.index, impactPos, true);
                });
        }

        public static void Sentry(StratagemOnImpact b, GameObject masterPrefab, float duration)
        {
            // Returns on clients or with no prefab. The callback checks the server again when it
            // runs.
            if (!NetworkServer.active || masterPrefab == null) return;
            b.PlayLandingImpact(b.LandPosition, 3f, impactPos =>
            {
                if (!NetworkServer.active) return;
                // The sentry is placed 0.1 units above the impact, with b.Owner as summoner,
                // bypassing the team member limit and using the ambient level.
                MasterSummon summon = new MasterSummon
                {
                    masterPrefab = masterPrefab,
                    position = impactPos + Vector3.up * 0.1f,
                    rotation = Quaternion.identity,
                    summonerBodyObject = b.Owner,
                    ignoreTeamMemberLimit = true,
                    useAmbientLevel = true
                };
                CharacterMaster sentry = summon.Perform();
                // If the summon fails, both the timer and the ServiceRecord entry are skipped.
                if (sentry != null)
                {
                    // Timed lifetime: the sentry master dies itself when its
                    // duration lapses.
                    sentry.gameObject.AddComponent<MasterSuicideOnTimer>().lifeTimer = duration;
                    ServiceRecord.SentryDeployed(b.Owner);
                }
            });
        }

        /// <summary>
        /// Level heading from the beacon's forward. If that is nearly vertical, it uses the
        /// owner-to-landing vector instead, and world forward when that is too short or there is no
        /// owner. Example: forward (0,1,0) flattens to zero, so the owner vector is used.
        /// </summary>
        static Vector3 EagleDir(StratagemOnImpact b)
        {
            Vector3 d = b.transform.forward;
            d.y = 0f;
            if (d.sqrMagnitude < 0.01f)
            {
                GameObject owner = b.Owner;
                d = owner != null ? b.LandPosition - owner.transform.position : Vector3.forward;
                d.y = 0f;
            }
            return d.sqrMagnitude > 0.01f ? d.normalized : Vector3.forward;
        }

        static void EagleInbound(StratagemOnImpact b, float crossAt, float pace)
        {
            // Shows the eagle over LandPosition along EagleDir, passing crossAt and pace through
            // unchanged.
            EagleFlight.Spawn(
                HelldiversAssets.eaglePrefab, b.LandPosition, EagleDir(b), crossAt, pace);
        }

        public static void LandedAirstrike(StratagemOnImpact b)
        {
            // Example: delayBeforeStrike 3 gives crossAt = 3 - (0.9 - 0.4) = 2.5.
            float crossAt = b.delayBeforeStrike - (AirstrikeBombFall - AirstrikeBombLead);

            EagleInbound(b, crossAt, airstrikePace);

            Vector3 forward = EagleDir(b);
            const int bombs = HelldiversStaticValues.eagleAirstrikeClusterCount;
            for (int i = 0; i < bombs; i++)
            {
                // Bomb i is released at crossAt - 0.4 + 0.1i; with crossAt 2.5 that is 2.1, 2.2
                // and 2.3s. AirstrikeBombFall (0.9s) is passed as the fall time.
                float delay = crossAt - AirstrikeBombLead + i * AirstrikeBombInterval;
                // Same -6/0/+6 offsets along the same heading as Airstrike, so each visible bomb
                // falls onto a damage point.
                Vector3 impact = b.LandPosition + forward * (i - 1) * 6f;
                // The release point uses offset crossAt - delay, which is 0.4, 0.3 and 0.2 for the
                // three bombs.
                Vector3 from = EagleFlight.DivePoint(
                    b.LandPosition, forward, crossAt - delay, airstrikePace);
                b.InvokeDelayed(
                    () => EagleFlight.DropBomb(from, impact, AirstrikeBombFall, 0.5f),
                    delay);
            }
        }

        public static void Landed500kg(StratagemOnImpact b)
        {
            float dropAt = b.delayBeforeStrike + BombCrossAfterStrike;
            EagleInbound(b, dropAt, bombPace);

            Vector3 dir = EagleDir(b);
            // The release point is computed once with BombLead, the same lead used for the drop
            // time below.
            Vector3 from = EagleFlight.DivePoint(b.LandPosition, dir, BombLead, bombPace);
            Vector3 to = b.LandPosition;
            b.InvokeDelayed(() => EagleFlight.DropBomb(from, to, BombFall, bombPace), dropAt - BombLead);
        }

        public static void LandedStrafing(StratagemOnImpact b)
        {
            float crossAt = b.delayBeforeStrike + StrafingCrossAfterStart;
            EagleInbound(b, crossAt, strafingPace);
        }

        public static void PelicanInbound(StratagemOnImpact b)
        {
            GameObject owner = b.Owner;
            // The approach direction is flattened. With no owner, a unit-sphere vector is always
            // shorter than 2 after flattening, so a random yaw is always used.
            Vector3 toTarget = owner != null
                ? b.LandPosition - owner.transform.position
                : UnityEngine.Random.insideUnitSphere;
            toTarget.y = 0;
            // sqrMagnitude under 4 means the flat distance is under 2 units.
            if (toTarget.sqrMagnitude < 4f)
                toTarget = Quaternion.Euler(0,
                    UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward;

            PelicanFlight.Spawn(HelldiversAssets.pelicanPrefab, b.LandPosition, toTarget);
            b.Cue(HelldiversAssets.eagleFlybySound, 0.5f);
        }

        // SEAF Squad: a four-trooper squad, one per kit. Kits that already
        // have a living trooper are skipped; the rest drop ~0.3-0.65s apart.
        public static void SEAFSquad(StratagemOnImpact b, StrikeArgs a)
        {
            if (!NetworkServer.active) return;
            GameObject owner = b.Owner;
            // Troops exit the nearest Pelican's bay; with no ship they deploy grounded.
            PelicanFlight ship = PelicanFlight.Nearest(b.LandPosition);
            CharacterBody ownerBody = owner != null ? owner.GetComponent<CharacterBody>() : null;
            // AliveKits fills held for kits 0-3. A null master is passed when the owner or its
            // body is missing.
            bool[] held = new bool[4];
            SEAFTrooper.AliveKits(ownerBody != null ? ownerBody.master : null, held);
            const float order0 = 0f;
            const float orderMin = 0.3f, orderMax = 0.65f;
            float spacing = 0f;
            bool first = true;
            for (int i = 0; i < 4; i++)
            {
                // Per-iteration copy of the index for the closure, later cast to SEAFKit.
                int kit = i;
                if (held[kit]) continue; // a living trooper of this kit stays in place
                // The first trooper spawned goes at 0s and each later one 0.3-0.65s after the one
                // before. Skipped kits add no gap.
                spacing += first ? order0 : UnityEngine.Random.Range(orderMin, orderMax);
                first = false;
                b.InvokeDelayed(() =>
                {
                    // Checked again when the delayed call runs.
                    if (!NetworkServer.active) return;
                    Vector3 pos;
                    Quaternion rot;
                    // Stays zero on the grounded path; it is only used when there is a ship.
                    Vector3 exitDir = Vector3.zero;
                    if (ship != null)
                    {
                        // Out the bay door, opposite the ship's forward, with a slight yaw
                        // and a small sideways offset.
                        Vector3 exitOutDir = -ship.transform.forward;
                        exitOutDir.y = 0f;
                        exitOutDir.Normalize();
                        // side lies level and at right angles to the exit, for the ±0.8 sideways
                        // offset.
                        Vector3 side = Vector3.Cross(Vector3.up, exitOutDir);
                        exitDir = Quaternion.Euler(0f,
                            UnityEngine.Random.Range(-12f, 12f), 0f) * exitOutDir;
                        pos = ship.BayWorldPosition + side * UnityEngine.Random.Range(-0.8f, 0.8f);
                        rot = Quaternion.LookRotation(exitDir);
                    }
                    else
                    {
                        // Grounded fallback: ring around the landing spot.
                        Vector3 ringDir = Quaternion.Euler(0f,
                            kit * 90f + 45f, 0f) * Vector3.forward;
                        // Kits sit at yaws 45, 135, 225 and 315, 2.5 units out and 0.2 up; kit 1
                        // gets yaw 135.
                        pos = b.LandPosition + ringDir * 2.5f + Vector3.up * 0.2f;
                        // Trooper spawns grounded facing outward.
                        rot = Quaternion.LookRotation(new Vector3(ringDir.x, 0f, ringDir.z));
                    }
                    CharacterMaster master = SEAFTrooper.Summon(owner, pos, rot, (SEAFKit)kit);
                    CharacterBody body = master != null ? master.GetBody() : null;
                    // A failed summon ends only this trooper; the others are scheduled separately.
                    if (body == null) return;
                    // Brief buffer so the drop doesn't register as a hard landing.
                    body.AddTimedBuff(JunkContent.Buffs.IgnoreFallDamage, 6f);
                    if (ship != null)
                    {
                        // Each trooper is pushed out the bay door along its exit direction.
                        SEAFBayExit bayExit = body.gameObject.AddComponent<SEAFBayExit>();
                        bayExit.direction = exitDir;
                        // Each trooper gets its own random push speed (8-11) and duration
                        // (2-2.4s).
                        bayExit.speed = UnityEngine.Random.Range(8f, 11f);
                        bayExit.duration = UnityEngine.Random.Range(2.0f, 2.4f);
                    }
                }, spacing);
            }
        }

        // Generic pickup drop: the pickup is spawned at the landing point
        // once the landing impact plays out, and tracked by the stratagem.
        public static void WeaponDrop(StratagemOnImpact b, GameObject pickupPrefab)
        {
            if (!NetworkServer.active) return;
            // 3s landing impact before the crate drops in.
            b.PlayLandingImpact(b.LandPosition, 3f, impactPos =>
            {
                if (!NetworkServer.active) return;
                // The pickup is raised 0.5 units above the impact, activated, spawned on the
                // network, then handed to Track.
                GameObject go = UnityEngine.Object.Instantiate(
                    pickupPrefab, impactPos + Vector3.up * 0.5f, Quaternion.identity);
                go.SetActive(true);
                NetworkServer.Spawn(go);
                b.Track(go);
            });
        }

        public static void SupplyDrop(StratagemOnImpact b, StrikeArgs a)
        {
            if (!NetworkServer.active) return;
            // 4s landing impact before the drop.
            b.PlayLandingImpact(b.LandPosition, 4f, impactPos =>
            {
                if (!NetworkServer.active) return;
                GameObject go = UnityEngine.Object.Instantiate(
                    HelldiversAssets.supplyDropPrefab, impactPos, Quaternion.identity);
                // Of the three drops, only the supply drop gets the caster's team through
                // TeamFilter.
                go.GetComponent<TeamFilter>().teamIndex = a.team;
                go.SetActive(true);
                NetworkServer.Spawn(go);
                b.Track(go);
            });
        }

        // Shield Relay: a crate dropped like the others.
        public static void ShieldRelay(StratagemOnImpact b, StrikeArgs a)
        {
            if (!NetworkServer.active) return;
            // 3s landing impact before the crate drops in.
            b.PlayLandingImpact(b.LandPosition, 3f, impactPos =>
            {
                if (!NetworkServer.active) return;
                GameObject go = UnityEngine.Object.Instantiate(
                    HelldiversAssets.shieldRelayPrefab, impactPos, Quaternion.identity);
                go.SetActive(true);
                NetworkServer.Spawn(go);
                b.Track(go);
            });
        }

        public static void Laser(StratagemOnImpact b, StrikeArgs a)
        {
            if (!NetworkServer.active) return;
            GameObject go = UnityEngine.Object.Instantiate(
                HelldiversAssets.orbitalLaserPrefab, a.pos, Quaternion.identity);
            // Without a controller the settings are skipped, but the laser object is still
            // activated and spawned.
            OrbitalLaserController controller = go.GetComponent<OrbitalLaserController>();
            if (controller != null)
            {
                controller.duration = HelldiversStaticValues.orbitalLaserDuration;
                // Damage per tick is the laser coefficient times a.dmg.
                controller.damagePerTick = HelldiversStaticValues.orbitalLaserDamageCoefficient * a.dmg;
                controller.isCrit = a.crit;
                controller.teamIndex = a.team;
                GameObject owner = b.Owner;
                if (owner != null)
                    controller.ownerBody = owner.GetComponent<CharacterBody>();
            }
            go.SetActive(true);
            NetworkServer.Spawn(go);
        }
    }
}
