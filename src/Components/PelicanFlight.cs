using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // the whole flight is one transform animation: three arcs (approach, hold,
    // depart), so every phase ends exactly where the next one starts - no jump
    public class PelicanFlight : MonoBehaviour
    {
        public static float scale = 3.5f;
        public const float hoverHeight = 11f;
        public static float approachDistance = 150f;
        public static float approachHeight = 45f;
        public static float approachDuration = 4.6f;
        public const float flareDuration = 1.4f;
        public const float rampDuration = 0.6f;
        public const float holdDuration = 3.4f;
        public const float departDuration = 18f;
        public const float departDistance = 3000f;
        public const float departClimb = 2600f;
        public const float departRamp = 1.7f;
        public const float swingMin = 25f;
        public const float swingMax = 50f;

        public const float rampClosedAngle = 90f;
        public const float rampOpenAngle = -50f;
        public const float nacelleAngle = 90f;

        private static readonly System.Collections.Generic.List<PelicanFlight> active =
            new System.Collections.Generic.List<PelicanFlight>();

        // seconds from beacon throw until the ramp is open and the drop can go out
        public static float DropTime => approachDuration + rampDuration;

        Vector3 hover, dir;
        Vector3 a0, a1;     // approach bezier
        Vector3 d1, d2;     // departure bezier
        float seed;
        float age;

        Transform ramp;
        Transform nacelleL;
        Transform nacelleR;
        Quaternion rampRest;
        Quaternion nacLRest;
        Quaternion nacRRest;
        Quaternion smoothRot;
        bool hasRot;

        public Vector3 RampWorldPosition => ramp.position;

        public Vector3 BayWorldPosition =>
            RampWorldPosition + transform.forward * (1.3f * scale) + transform.up * (0.15f * scale);

        public static PelicanFlight Spawn(GameObject prefab, Vector3 beaconPos, Vector3 approachDir)
        {
            if (prefab == null) return null;
            var go = Object.Instantiate(prefab);
            var flight = go.AddComponent<PelicanFlight>();
            flight.Setup(beaconPos, approachDir);
            return flight;
        }

        public static PelicanFlight Nearest(Vector3 beaconPos)
        {
            PelicanFlight best = null;
            // Only a ship hovering within swingMin (25) units of this beacon's hover point is
            // returned, otherwise null.
            float bestDist = swingMin; // must at least be in the neighbourhood
            foreach (var f in active)
            {
                if (f == null) continue;
                float d = Vector3.Distance(f.hover, beaconPos + Vector3.up * hoverHeight);
                if (d < bestDist) { bestDist = d; best = f; }
            }
            return best;
        }

        void Setup(Vector3 beaconPos, Vector3 approachDir)
        {
            approachDir.y = 0;
            // A near-zero or vertical direction falls back to world forward so LookRotation and
            // the bezier never get a zero vector.
            dir = approachDir.sqrMagnitude > 0.01f ? approachDir.normalized : Vector3.forward;
            hover = beaconPos + Vector3.up * hoverHeight;

            seed = Random.Range(0f, 100f);

            // approach: far away, off to one side
            float swing = Random.value < 0.5f ? -1f : 1f;
            float ang = Random.Range(swingMin, swingMax);
            Vector3 far = Quaternion.Euler(0, swing * ang, 0) * dir;

            // departure: swung to the other side with a wider angle so the two
            // legs part company instead of doubling back on each other
            float dAng = Random.Range(45f, 85f);
            // Opposite sign to the approach swing, so the exit leaves on the other side of the
            // heading.
            Vector3 departDir = Quaternion.Euler(0, -swing * dAng, 0) * dir;
            Vector3 side = Vector3.Cross(Vector3.up, dir) * (Random.value < 0.5f ? -1f : 1f);

            a0 = hover - far * approachDistance;
            a1 = hover - dir * (approachDistance * 0.45f); // final approach runs in on the heading

            // the depart control points also swing over to one side, so the exit
            // is a real bend rather than a wide U-turn parallel to the approach
            d1 = hover + dir * (departDistance * Random.Range(0.25f, 0.45f))
               + side * (departDistance * Random.Range(0.10f, 0.30f));
            d2 = hover + departDir * departDistance;

            transform.localScale = Vector3.one * scale;

            // The prefab must carry a ChildLocator with Ramp, WingL and WingR children, or Setup
            // throws.
            var cl = GetComponent<ChildLocator>();
            ramp = cl.FindChild("Ramp");
            nacelleL = cl.FindChild("WingL");
            nacelleR = cl.FindChild("WingR");

            rampRest = ramp.localRotation;
            nacLRest = nacelleL.localRotation;
            nacRRest = nacelleR.localRotation;

            active.Add(this);
            // Posing at time zero places the ship on the first frame, before any Update runs.
            Pose(0f);
        }

        private void OnDestroy()
        {
            active.Remove(this);
        }

        private void Update()
        {
            age += Time.deltaTime;
            Pose(age);

            // The ship lives for approach, ramp open, hold, ramp close and depart: 4.6 + 0.6 + 3.4
            // + 0.6 + 18 = 27.2 seconds at the default approach duration.
            if (age >= DropTime + holdDuration + rampDuration + departDuration)
                Destroy(gameObject);
        }

        static float Smooth(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t * (3f - 2f * t);
        }

        static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            float u = 1f - t;
            return u * u * p0 + 2f * u * t * p1 + t * t * p2;
        }

        Vector3 PathPosition(float t)
        {
            float holdEnd = DropTime + holdDuration + rampDuration;

            if (t < 0f) t = 0f;

            if (t < approachDuration)
            {
                float n = Smooth(t / approachDuration);
                var p = Bezier(a0, a1, hover, n);
                // the height fades out as it arrives: cruising height into hover height
                float lift = approachHeight * (1f - n) * (1f - n);
                return new Vector3(p.x, hover.y + lift, p.z);
            }

            if (t < holdEnd)
            {
                float ht = t + seed;
                // The bob fades in over the first 1.2 s of the hold and out over the last 1.2 s,
                // so it is zero at both joins and the position matches the approach and depart
                // arcs.
                float blend = Mathf.Min(Smooth((t - approachDuration) / 1.2f), Smooth((holdEnd - t) / 1.2f));
                return hover + new Vector3(Mathf.Sin(ht * 0.9f) * 0.6f,
                                           Mathf.Sin(ht * 1.7f) * 0.3f,
                                           Mathf.Cos(ht * 0.7f) * 0.6f) * blend;
            }

            // Raising the normalised depart time to 1.7 makes the climb-out start slowly and speed
            // up, so leaving the hold reads as a gentle pull-away.
            float dt = Mathf.Pow(Mathf.Clamp01((t - holdEnd) / departDuration), departRamp);
            var dp = Bezier(hover, d1, d2, dt);
            float climb = departClimb * dt;
            return new Vector3(dp.x, hover.y + climb, dp.z);
        }

        void Pose(float t)
        {
            float approachEnd = approachDuration;
            float holdEnd = DropTime + holdDuration + rampDuration;
            // a frame that lands on a phase boundary would difference into the
            // next phase's position and read as a speed spike, so keep the
            // sample genuinely on the current phase
            float phaseEnd = t < approachEnd ? approachEnd : t < holdEnd ? holdEnd : float.PositiveInfinity;
            // The finite-difference step is at most 0.08 s and never crosses the current phase
            // end; at least 0.001 keeps the divide away from zero.
            float h = Mathf.Min(0.08f, Mathf.Max(0.001f, phaseEnd - t));

            Vector3 pos = PathPosition(t);
            Vector3 vel = (PathPosition(t + h) - pos) / h;
            Vector3 flat = new Vector3(vel.x, 0, vel.z);
            Vector3 travel = flat.sqrMagnitude > 0.5f ? flat.normalized : dir;

            float pitch = 0f;
            float bank = 0f;
            float rampOpen = 0f;
            float flare = 0f;

            if (t < approachEnd)
            {
                float n = t / approachDuration;
                // Approach pitch ranges from -10 to 18 degrees.
                pitch = Mathf.Clamp(Mathf.Atan2(-vel.y, Mathf.Max(1f, flat.magnitude)) * Mathf.Rad2Deg, -10f, 18f);
                bank = BankFor(t, travel) * (1f - Smooth(n));
                flare = Smooth((t - (approachEnd - flareDuration)) / flareDuration);
                travel = Vector3.Slerp(travel, dir, Smooth((n - 0.7f) / 0.3f));
            }
            else if (t < holdEnd)
            {
                float ht = t + seed;
                travel = Quaternion.Euler(0, Mathf.Sin(ht * 0.5f) * 3f, 0) * dir;
                bank = Mathf.Sin(ht * 0.8f) * 2f;
                pitch = Mathf.Sin(ht * 0.6f) * 1.5f;
                flare = 1f;

                float into = t - approachEnd;
                // The ramp opens over the first rampDuration of the hold; the close term reaches 0
                // at into = 0.6 + 3.4 + 0.6 = 4.6, which is exactly holdEnd.
                if (into < rampDuration) rampOpen = Smooth(into / rampDuration);
                else if (into < 4f) rampOpen = 1f;
                // retract before the hold ends so the ship is shut by the time
                // it starts turning for home
                else rampOpen = 1f - Smooth((into - rampDuration - holdDuration) / rampDuration);
            }
            else
            {
                float dt = t - holdEnd;
                // never roll or pitch at a standstill: both scale with speed
                float speed = Mathf.Clamp01(vel.magnitude / 30f);
                pitch = Mathf.Clamp(Mathf.Atan2(-vel.y, Mathf.Max(1f, flat.magnitude)) * Mathf.Rad2Deg, -45f, 5f) * speed;
                bank = BankFor(t, travel) * Smooth(dt / 1.5f) * speed;
                // the nacelles swing back early in the run
                flare = 1f - Smooth(dt / flareDuration);
                travel = Vector3.Slerp(dir, travel, Smooth(dt / 1.2f));
            }

            transform.position = pos;

            var yaw = Quaternion.LookRotation(travel);
            var target = yaw * Quaternion.Euler(pitch, 0f, bank);
            // The first pose snaps straight to the target so a new ship does not swing in from the
            // identity rotation.
            if (!hasRot)
            {
                smoothRot = target;
                hasRot = true;
            }
            else
            {
                // Exponential smoothing gives the same easing rate whatever the frame rate: about
                // 63% of the gap closes in a quarter second.
                smoothRot = Quaternion.Slerp(smoothRot, target, 1f - Mathf.Exp(-Time.deltaTime * 4f));
            }
            transform.rotation = smoothRot;

            float rampAngle = Mathf.Lerp(rampClosedAngle, rampOpenAngle, rampOpen);
            ramp.localRotation = rampRest * Quaternion.AngleAxis(rampAngle, Vector3.forward);

            nacelleL.localRotation = nacLRest * Quaternion.AngleAxis(nacelleAngle * flare, Vector3.forward);
            nacelleR.localRotation = nacRRest * Quaternion.AngleAxis(-nacelleAngle * flare, Vector3.forward);
        }

        // rolls into the turn, proportional and clamped
        float BankFor(float t, Vector3 heading)
        {
            // Samples a short segment 0.42 to 0.5 s ahead, so the ship banks before the turn
            // arrives rather than after.
            var ahead = PathPosition(t + 0.5f) - PathPosition(t + 0.42f);
            ahead.y = 0;
            if (ahead.sqrMagnitude < 0.01f) return 0f;
            float turn = -Vector3.SignedAngle(heading, ahead.normalized, Vector3.up);
            // Four degrees of roll per degree of upcoming turn, capped at 30 either way.
            return Mathf.Clamp(turn * 4f, -30f, 30f);
        }

        // adds walkable colliders on the world layer under the hull and on the
        // ramp deck, and sets up the ship's materials
        public static void PreparePrefab(GameObject prefab)
        {
            if (prefab == null) return;

            // Checking for HullFloor makes this idempotent, so preparing the same prefab twice
            // adds no duplicate colliders.
            if (prefab.transform.Find("HullFloor") == null)
            {
                var floor = new GameObject("HullFloor") { layer = RoR2.LayerIndex.world.intVal };
                floor.transform.SetParent(prefab.transform, false);
                var c = floor.AddComponent<BoxCollider>();
                c.center = new Vector3(0f, -0.55f, 0.95f);
                c.size = new Vector3(2.2f, 0.2f, 2.5f);

                // and one on the ramp's deck itself, in the Ramp frame
                var ramp = prefab.GetComponent<ChildLocator>().FindChild("Ramp");
                var deck = new GameObject("RampDeck") { layer = RoR2.LayerIndex.world.intVal };
                deck.transform.SetParent(ramp, false);
                // The world rotation is matched to the prefab root so the deck box stays level
                // however the Ramp bone is rotated.
                deck.transform.rotation = prefab.transform.rotation;
                var rc = deck.AddComponent<BoxCollider>();
                rc.center = new Vector3(0f, -0.066f, -0.405f);
                rc.size = new Vector3(0.98f, 0.1f, 0.81f);
            }

            foreach (var renderer in prefab.GetComponentsInChildren<Renderer>(true))
            {
                var mats = renderer.sharedMaterials;
                for (int i = 0; i < mats.Length; i++)
                {
                    var m = mats[i];
                    if (!m) continue;
                    // The result is written back into the array because the call may hand back a
                    // different material.
                    m = Modules.Materials.SetHopooMaterial(m);
                    m.SetColor("_Color", Color.white);
                    m.SetFloat("_SpecularStrength", 0.1f);
                    m.SetFloat("_SpecularExponent", 8f);
                    if (m.GetTexture("_EmTex")) m.SetFloat("_EmPower", 2.5f);
                    mats[i] = m;
                }
                renderer.sharedMaterials = mats;
            }
        }
    }
}
