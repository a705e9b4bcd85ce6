using System.Collections.Generic;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    /// <summary>
    /// Cloth-style cape: every chain is a 5-bone strip extruded into 11 verlet particles,
    /// so it bends and flows instead of hinging joint by joint. Position Based Dynamics:
    /// verlet integration with a per-particle speed cap (ragdoll safety), distance constraints
    /// along each chain plus a minimum spacing between neighbouring panels, then sphere
    /// colliders as the body's belt pouches. Bone rotations are recovered each frame with
    /// FromToRotation. The captured local-rest pose is restored before each frame's capture.
    /// </summary>
    [DefaultExecutionOrder(20000)]
    public class HelldiverCapeSim : MonoBehaviour
    {
        public static float gravity = 14f;                 // PBD gravity (m/s^2), while sprinting
        public static float damping = 0.020f;              // per-step velocity bleed, while sprinting
        private const float restGravity = 9.8f;
        private const float restDamping = 0.035f;
        private const float restMaxSpeed = 2.5f;
        private const float restTurbulence = 1.0f;
        public bool emoteActive;                           // EmoteAPI couple victory pose (not the cutscene)
        private bool wasEmoting = false;
        public bool cutsceneMode;                          // cutscene: sim eased onto the animation
        public const float maxParticleSpeed = 7f;          // speed cap (ragdoll safety)
        /// <summary>
        /// Multiplies the wind force on top of the per-substep displacement; at rest it lerps down
        /// to restTurbulence, so 2.5 applies only at full motionBlend.
        /// </summary>
        public const float turbulence = 2.5f;              // wind-forcing multiplier while sprinting

        private const float blendStartSpeed = 1.5f;        // run speed where blend begins
        private const float blendFullSpeed = 6.5f;         // run speed where blend = 1
        private const float inertia = 0.35f;               // fraction of body motion kept by the cloth
        private const float clothThickness = 0.02f;        // collider keeps this gap to the body surface
        /// <summary>
        /// At 60 fps each frame runs two substeps; at 20 fps it would need six, but maxSubsteps
        /// caps it at four and the leftover time is dropped.
        /// </summary>
        private const float substep = 1f / 120f;           // ~120 Hz simulation
        private const int maxSubsteps = 4;
        private const int iterations = 4;                  // constraint relaxation passes per step
        private const float teleportSnap = 4f;             // body moved this far in one frame: snap, no throwing
        private const float rotInherit = 0.6f;             // fraction of body turning kept through the chain

        private readonly List<Chain> chains = new List<Chain>();
        private readonly List<SphereCol> spheres = new List<SphereCol>();

        private float[][] lateralRest;

        private Vector3 lastRoot;

        private int windStage = -1;
        private Vector3 windDir;                             // base wind direction (horizontal)
        private float windBase;                              // base wind speed
        private float gustSeed;                              // per-stage noise seed for variation
        private Vector3 wind;                                // smooth combined wind vector (world space)
        private Vector3 windSide;                           // cross-wind direction for flapping motion
        private float windMag;
        private float windTime;                             // fixedTime at last wind update, for noise anim
        private float accumulator;
        private Quaternion lastFrameRot = Quaternion.identity;

        private bool ready;
        private bool firstFrame = true;

        private static readonly string[][] chainNames =
        {
            new[] { "Cape_1.L", "Cape_2.L", "Cape_3.L", "Cape_4.L", "Cape_5.L" },
            new[] { "Cape_C_1", "Cape_C_2", "Cape_C_3", "Cape_C_4", "Cape_C_5" },
            new[] { "Cape_1.R", "Cape_2.R", "Cape_3.R", "Cape_4.R", "Cape_5.R" },
        };

        private float runSpeed;
        private float effGravity, effDamping, effMaxSpeed, effTurbulence, motionBlend;
        private Vector3 runVel;
        private class Chain { public Transform[] bones; public Vector3[] pos, prev, anim; public float[] restLen; public float tipLen; public Quaternion[] baseLocal; }
        private class SphereCol { public Transform t; public float radius; }

        /// <summary>Particles per k bones: each bone start, one midpoint per segment, two past the tip.</summary>
        private static int ParticleCount(int boneCount) => (boneCount - 1) * subdiv + 1 + subdiv;
        /// <summary>
        /// Particles per bone segment; CaptureAnim, Apply and ParticleCount all index with this
        /// spacing.
        /// </summary>
        private const int subdiv = 2;

        private void Start()
        {
            var byName = new Dictionary<string, Transform>();
            foreach (var tr in GetComponentsInChildren<Transform>(true))
            {
                // The first transform with a given name wins, so a duplicate bone name deeper in
                // the hierarchy is ignored.
                if (!byName.ContainsKey(tr.name)) byName[tr.name] = tr;
            }

            foreach (var names in chainNames)
            {
                var bones = new Transform[names.Length];
                var found = true;
                for (var i = 0; i < names.Length; i++)
                {
                    if (!byName.TryGetValue(names[i], out bones[i])) { found = false; break; }
                }
                // A chain with any missing bone is skipped entirely; with fewer than three chains
                // the lateral spacing constraint is never built.
                if (!found) continue;

                var ch = new Chain { bones = bones };
                var n = ParticleCount(bones.Length);
                ch.pos = new Vector3[n];
                ch.prev = new Vector3[n];
                ch.anim = new Vector3[n];
                // The tip bone has no child, so the last bone-to-bone length stands in for the two
                // extension particles past it.
                ch.tipLen = Vector3.Distance(bones[bones.Length - 2].position, bones[bones.Length - 1].position);
                ch.baseLocal = new Quaternion[bones.Length];
                for (var i = 0; i < bones.Length; i++) ch.baseLocal[i] = bones[i].localRotation;
                chains.Add(ch);
            }

            foreach (var tr in GetComponentsInChildren<Transform>(true))
            {
                if (tr.name.StartsWith("CapeCol"))
                {
                    // Radius is half the x scale, which assumes each collider transform is scaled
                    // as a unit sphere of diameter 1.
                    spheres.Add(new SphereCol { t = tr, radius = 0.5f * Mathf.Abs(tr.lossyScale.x) });
                }
            }

            // Rest lengths must be measured from the captured pose, so capture has to come before
            // restLen is filled.
            CaptureAnim();

            foreach (var ch in chains)
            {
                ch.restLen = new float[ch.pos.Length - 1];
                for (var i = 0; i < ch.restLen.Length; i++)
                {
                    // Example: with five bones there are 11 particles and 10 rest lengths; each
                    // half-segment gets its own rest length.
                    ch.restLen[i] = Vector3.Distance(ch.anim[i], ch.anim[i + 1]);
                }
            }

            if (chains.Count == 3) // lateral mesh constraints: center-left and center-right
            {
                // All chains share the same bone count, so the left chain's particle count is used
                // for every pair.
                var m = chains[0].pos.Length;
                lateralRest = new float[2][];
                for (var s = 0; s < 2; s++)
                {
                    lateralRest[s] = new float[m];
                    for (var j = 0; j < m; j++)
                    {
                        lateralRest[s][j] = Vector3.Distance(chains[s].anim[j], chains[s + 1].anim[j]);
                    }
                }
            }

            foreach (var ch in chains)
            {
                for (var i = 0; i < ch.pos.Length; i++)
                {
                    ch.pos[i] = ch.anim[i];
                    ch.prev[i] = ch.anim[i];
                }
            }

            ready = chains.Count > 0;
            lastRoot = AnchorPos();
            // Seeding the last rotation with the current one makes the first rotation delta
            // identity.
            if (chains.Count > 0) lastFrameRot = chains[0].bones[0].rotation;
        }
        private Vector3 AnchorPos()
        {
            // With no chains the component itself is the anchor; ready is false in that case, so
            // LateUpdate never uses it.
            if (chains.Count == 0) return transform.position;
            var sum = Vector3.zero;
            foreach (var ch in chains) sum += ch.anim[0];
            return sum / chains.Count;
        }

        private void CaptureAnim()
        {
            foreach (var ch in chains)
            {
                var last = ch.bones.Length - 1;
                // every world position must be the isolated local pose: restore the rest rotations first
                // so the previous frame's simulated rotation never carries into the lerp
                for (var i = 0; i <= last; i++) ch.bones[i].localRotation = ch.baseLocal[i];
                for (var i = 0; i <= last; i++)
                {
                    ch.anim[i * subdiv] = ch.bones[i].position;
                    if (i < last)
                    {
                        for (var j = 1; j < subdiv; j++)
                        {
                            ch.anim[i * subdiv + j] = Vector3.Lerp(ch.bones[i].position, ch.bones[i + 1].position, j / (float)subdiv);
                        }
                    }
                }
                // The two extra particles continue straight past the tip along the last bone, at
                // half and full tipLen.
                var tip = (ch.bones[last].position - ch.bones[last - 1].position).normalized;
                var strip = last * subdiv;
                for (var i = 1; i <= subdiv; i++)
                {
                    ch.anim[strip + i] = ch.bones[last].position + tip * (ch.tipLen * i / subdiv);
                }
            }
        }
        private void UpdateWind()
        {
            var run = RoR2.Run.instance;
            if (!run) { wind = Vector3.zero; windMag = 0f; return; }

            // rethink direction + speed every stage: this is the stage-to-stage wind change
            if (windStage != run.stageClearCount)
            {
                windStage = run.stageClearCount;
                // Deterministic per run seed and stage, so every client with the same run seed
                // sees the same wind on a stage; 7919 spreads consecutive stages apart.
                var prng = new System.Random((int)(run.seed % int.MaxValue) + windStage * 7919);
                var angle = (float)prng.NextDouble() * 360f;
                windDir = Quaternion.Euler(0f, angle, 0f) * Vector3.forward;
                windSide = Vector3.Cross(Vector3.up, windDir);
                // Base wind speed falls in 2.5 to 6.0 m/s.
                windBase = 2.5f + (float)prng.NextDouble() * 3.5f;
                gustSeed = (float)prng.NextDouble() * 100f;
            }

            // smooth gustiness within the stage: wind breathes up and down continuously,
            // coherent noise (not hard if-else thresholds) so the combined vector never jumps
            var gust = 0.4f + 0.6f * Mathf.PerlinNoise(run.fixedTime * 0.3f, gustSeed);
            wind = windDir * (windBase * gust);
            windMag = wind.magnitude;
            windTime = run.fixedTime;
        }

        private void LateUpdate()
        {
            if (!ready) return;

            if (wasEmoting && !emoteActive)
            {
                firstFrame = true; // snap cleanly out of the couple pose instead of springing
            }
            wasEmoting = emoteActive;

            UpdateWind();
            // Wind must be updated before the capture and the substeps so every substep of this
            // frame sees the same wind vector.
            CaptureAnim();

            var root = AnchorPos();
            var rootRot = chains[0].bones[0].rotation;
            var delta = root - lastRoot;
            // Rotation of the first chain's root bone since last frame; it is later applied to the
            // particles so the cape turns with the body.
            var rotDelta = rootRot * Quaternion.Inverse(lastFrameRot);
            lastRoot = root;
            lastFrameRot = rootRot;

            if (cutsceneMode)
            {
                // snap on the first frame, then ease straight onto the animation
                foreach (var ch in chains)
                {
                    for (var i = 0; i < ch.pos.Length; i++)
                    {
                        // 0.25 per frame is frame-rate dependent: roughly 90 percent of the gap
                        // closes in eight frames.
                        ch.pos[i] = firstFrame ? ch.anim[i] : Vector3.Lerp(ch.pos[i], ch.anim[i], 0.25f);
                        ch.prev[i] = ch.pos[i];
                    }
                }
                firstFrame = false;
                Apply();
                return;
            }
            // A jump of more than 4 m in one frame is treated as a teleport and the cape is reset
            // rather than flung; during an emote the check is skipped.
            if (firstFrame || (delta.magnitude > teleportSnap && !emoteActive))
            {
                firstFrame = false;
                foreach (var ch in chains)
                {
                    for (var i = 0; i < ch.pos.Length; i++)
                    {
                        ch.pos[i] = ch.anim[i];
                        ch.prev[i] = ch.anim[i];
                    }
                }
                // This frame's pose stays as captured because Apply is skipped, so the bones show
                // the pure animation.
                return;
            }

            rotDelta.ToAngleAxis(out var angle, out var axis);
            // ToAngleAxis reports 0 to 360 degrees; folding it into -180 to 180 keeps a small turn
            // one way from being read as a near full turn the other way.
            if (angle > 180f) angle -= 360f;
            // A near-identity delta can give a non-finite axis, so tiny turns are ignored.
            if (Mathf.Abs(angle) > 0.05f && !float.IsNaN(axis.x))
            {
                var R = Quaternion.AngleAxis(angle * (cutsceneMode ? 1f : rotInherit), axis);
                foreach (var ch in chains)
                {
                    for (var i = 1; i < ch.pos.Length; i++)
                    {
                        // Particle 0 is skipped because Step pins it to the animation anyway; prev
                        // is turned too so the turn adds no velocity.
                        ch.pos[i] = root + R * (ch.pos[i] - root);
                        ch.prev[i] = root + R * (ch.prev[i] - root);
                    }
                }
            }

            var frac = cutsceneMode ? 1f : inertia;
            foreach (var ch in chains)
            {
                for (var i = 1; i < ch.pos.Length; i++)
                {
                    // Moving pos and prev by the same amount carries 35 percent of the body motion
                    // without adding verlet velocity; the remaining 65 percent shows as drag.
                    ch.pos[i] += delta * frac;
                    ch.prev[i] += delta * frac;
                }
            }

            // The minimum guards against dividing by a zero frame time.
            var vel = delta / Mathf.Max(Time.deltaTime, 0.0001f);
            runVel = Vector3.Lerp(runVel, vel, 0.2f);
            runSpeed = runVel.magnitude;
            if (cutsceneMode) { runVel = Vector3.zero; runSpeed = 0f; }
            // Example: at 4 m/s the ramp value is 0.5 and SmoothStep gives 0.5; below 1.5 m/s the
            // cape uses only the rest values.
            motionBlend = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((runSpeed - blendStartSpeed) / (blendFullSpeed - blendStartSpeed)));
            effGravity = Mathf.Lerp(restGravity, gravity, motionBlend);
            effDamping = Mathf.Lerp(restDamping, damping, motionBlend);
            effMaxSpeed = Mathf.Lerp(restMaxSpeed, maxParticleSpeed, motionBlend);
            effTurbulence = Mathf.Lerp(restTurbulence, turbulence, motionBlend);

            accumulator += Time.deltaTime;
            var steps = 0;
            while (accumulator >= substep && steps < maxSubsteps)
            {
                Step(substep);
                accumulator -= substep;
                steps++;
            }
            // Leftover time beyond one substep is dropped after a slow frame so the sim cannot
            // spiral into ever more catch-up steps.
            if (accumulator > substep) accumulator = substep;

            Apply();
        }
        private void Step(float dt)
        {
            // sprint motion: cape flutters with stride and streams behind.
            // all sprint-direction math uses runDir so the chase direction is correct on steep hills
            var strideHz = 1.8f + 0.12f * runSpeed; // sprint frequency (Hz) + speed
            var strideAngle = Time.time * strideHz * 2f * Mathf.PI;
            // Points opposite the smoothed velocity, so the run forces push the cape backward;
            // near standstill it is zero.
            var runDir = runSpeed > 0.1f ? -runVel.normalized : Vector3.zero;
            var runSide = Vector3.Cross(Vector3.up, runDir);

            for (var c = 0; c < chains.Count; c++)
            {
                var ch = chains[c];
                // per-chain stride phase: the three cape panels flap one after another (ruffling), not in unison
                var phase = c * 0.55f;

                // anchor
                ch.pos[0] = ch.anim[0];
                ch.prev[0] = ch.anim[0];
            
                for (var i = 1; i < ch.pos.Length; i++)
                {
                    // Damping is applied per substep, so its effect depends on the 120 Hz rate.
                    var vel = (ch.pos[i] - ch.prev[i]) * (1f - effDamping);
                    // Example: a cap of 7 m/s at 1/120 s allows about 0.058 m per substep.
                    var cap = effMaxSpeed * dt;
                    if (vel.sqrMagnitude > cap * cap) vel = vel.normalized * cap;
                    ch.prev[i] = ch.pos[i]; // verlet velocity as explicit displacement
                    ch.pos[i] += vel;
                    ch.pos[i] += Vector3.down * (effGravity * dt * dt); // PBD gravity displacement
                    // wind forcing: the anchor (i=0) stays glued so the cape attaches to the cloak;
                    // every point past it receives forcing weighted by its distance from the anchor
                    // (p = fraction along the strip, 0 at anchor) —
                    // p=0.3 near the attachment is whipped far less than p=1.0 at the tip.
                    var p = i / (float)(ch.pos.Length - 1);
                    if (windMag > 0.01f)
                    {
                        var pt = ch.pos[i];
                        // two independent Perlin layers per particle break the serpentine:
                        // layer 1 (x-z plane) drives the upwash, layer 2 (y) drives the
                        // cross-wind swell, so the three panels swell independently.
                        var wUp = Mathf.PerlinNoise(pt.x * 1.1f + windTime * 2.1f, pt.z * 1.1f - windTime * 1.6f);
                        var wSway = Mathf.PerlinNoise(pt.y * 1.4f + windTime * 2.9f, gustSeed * 1.7f);
                        // threshold + sharp slope: below the threshold there are no gusts at all; above
                        // it they rise steeply, so a storm reads as a handful of hard bursts standing
                        // out against a near-silent background, not a uniform noisy drone.
                        const float gustThreshold = 0.35f; // only noise above this counts as a gust
                        const float gustSlope = 3.3f;      // steepness above the threshold
                        // Noise at 0.35 or below gives no gust; from about 0.65 up it is full
                        // strength.
                        var gust = Mathf.Clamp01((wUp - gustThreshold) * gustSlope);        // up-gust strength 0..1
                        var gustSide = Mathf.Clamp01((wSway - gustThreshold) * gustSlope);  // sway-gust strength 0..1
                        // forward along the wind; the quadratic term snaps it hard under a gust,
                        // with a flat floor so the cape always heaves a little even in the lulls.
                        var gustStrength = 0.3f + gust * gust * 2.6f;
                        // sideways gust swell, centred on zero so the panels belly out to either side
                        var swell = (gustSide - 0.5f) * 1.5f;
                        // upward surge scaled to the wind speed too — windless, there's no fanning at all
                        var up = windMag * (gust - 0.4f) * 1.1f;
                        var force = wind * gustStrength + windSide * (windMag * swell) + Vector3.up * up;
                        ch.pos[i] += force * (dt * dt * p * effTurbulence); // storm wind only — sprint is separate
                    }

                    if (motionBlend > 0.01f)
                    {
                        var np = ch.pos[i];
                        var t = Time.time;
                        var bodyNoise = Mathf.PerlinNoise(np.y * 2.3f + t * 7.1f, i * 0.61f + gustSeed);
                        var flareNoise = Mathf.PerlinNoise(np.x * 1.9f - t * 8.3f, i * 0.37f + gustSeed * 2f);
                        // trail the runner: displace the whole spot opposite the run direction so the
                        // cape visibly streams behind instead of sitting under the body, plus a side
                        // billow and a small uplift so it doesn't hug the calves
                        var bodyForce = runDir * ((bodyNoise - 0.3f) * 42f)
                                      + runSide * ((flareNoise - 0.5f) * 30f)
                                      + Vector3.up * ((bodyNoise - 0.5f) * 24f);
                        ch.pos[i] += bodyForce * (motionBlend * effTurbulence * dt * dt * p);

                        // coherent double-sine flag wave on top, phase offset by chain, travels from anchor to tip
                        var wave = strideAngle - p * 4.2f + phase;
                        var flagDisp = runSide * (Mathf.Sin(wave) * 30f)
                                     + Vector3.up * (Mathf.Sin(wave * 0.5f + 1.3f) * 12f); // off-harmonic lift so the wave isn't a flat figure-8
                        // Scaling by p squared keeps the wave near zero close to the anchor; at p
                        // = 0.5 it has a quarter of its tip strength.
                        ch.pos[i] += flagDisp * (motionBlend * effTurbulence * dt * dt * p * p); // quadratic: flaps the tail, leaves the spinal column steady
                    }
                }
            }

            for (var iter = 0; iter < iterations; iter++)
            {
                foreach (var ch in chains)
                {
                    for (var i = 0; i < ch.pos.Length - 1; i++)
                    {
                        var d = ch.pos[i + 1] - ch.pos[i];
                        var len = d.magnitude;
                        if (len < 1e-6f) continue;
                        var corr = d * ((len - ch.restLen[i]) / len);
                        // The anchor cannot move, so the first free particle takes the full
                        // correction.
                        if (i == 0) ch.pos[1] -= corr;   // anchor particle stays put
                        else
                        {
                            ch.pos[i] += corr * 0.5f;
                            ch.pos[i + 1] -= corr * 0.5f;
                        }
                    }
                }

                if (lateralRest != null)
                {
                    for (var s = 0; s < 2; s++)
                    {
                        for (var j = 1; j < chains[s].pos.Length; j++)
                        {
                            var d = chains[s + 1].pos[j] - chains[s].pos[j];
                            var len = d.magnitude;
                            // Only a minimum spacing: panels are pushed apart below 55 percent of
                            // their rest spacing and never pulled together.
                            var target = lateralRest[s][j] * 0.55f;   // neighbouring panels are pushed apart when closer than this
                            if (len < 1e-6f || len >= target) continue;
                            // Each side moves half the error, so the pair ends at exactly the
                            // target distance.
                            var corr = d * ((len - target) / len) * 0.5f;
                            chains[s].pos[j] += corr;
                            chains[s + 1].pos[j] -= corr;
                        }
                    }
                }

                foreach (var ch in chains)
                {
                    // Collision runs after the constraints in each pass, so the last pass leaves
                    // particles outside the spheres even if a segment ends up a little stretched.
                    for (var i = 1; i < ch.pos.Length; i++) CollideParticle(ref ch.pos[i]);  // every point past the anchor
                    // segment midpoints collide too, so a sphere can't slip between two particles
                    for (var i = 0; i < ch.pos.Length - 1; i++)
                    {
                        var mid = (ch.pos[i] + ch.pos[i + 1]) * 0.5f;
                        var c = mid;
                        CollideParticle(ref c);
                        var push = (c - mid) * 0.5f;
                        if (push.sqrMagnitude < 1e-12f) continue;
                        // The anchor is never pushed; only the free end of the first segment
                        // moves.
                        if (i > 0) ch.pos[i] += push;
                        ch.pos[i + 1] += push;
                    }
                }
            }
        }

        private void CollideParticle(ref Vector3 p)
        {
            for (var i = 0; i < spheres.Count; i++)
            {
                var s = spheres[i];
                if (!s.t) continue; // destroyed colliders are skipped
                var c = s.t.position;
                var r = s.radius + clothThickness;
                var d = p - c;
                var sq = d.sqrMagnitude;
                // A particle exactly at a sphere centre has no push direction and is left where it
                // is.
                if (sq < r * r && sq >= 1e-10f) p = c + d * (r / Mathf.Sqrt(sq));
            }
        }

        /// <summary>
        /// Writes simulated rotations over the captured animation: each bone is turned so it
        /// points at its simulated particle.
        /// </summary>
        private void Apply()
        {
            foreach (var ch in chains)
            {
                var last = ch.bones.Length - 1;
                for (var i = 0; i <= last; i++)
                {
                    Vector3 chainDir;
                    if (i < last) chainDir = ch.bones[i + 1].position - ch.bones[i].position;
                    else chainDir = ch.bones[last].position - ch.bones[last - 1].position;

                    Vector3 targetDir;
                    // Each bone aims at the particle standing where its child bone starts, or at
                    // the last extension particle for the tip bone.
                    if (i < last) targetDir = ch.pos[(i + 1) * subdiv] - ch.bones[i].position;
                    else targetDir = ch.pos[ch.pos.Length - 1] - ch.bones[last].position;

                    if (chainDir.sqrMagnitude < 1e-10f || targetDir.sqrMagnitude < 1e-10f) continue;
                    // Rotations are applied from root to tip in world space, so each child's
                    // position has already moved with its parent when its own direction is
                    // measured.
                    ch.bones[i].rotation = Quaternion.FromToRotation(chainDir, targetDir) * ch.bones[i].rotation;
                }
            }
        }
    }
}
