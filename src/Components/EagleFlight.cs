/*
 * Flies one Eagle model over a beacon on a scripted path. A quadratic Bezier brings it from high
 * behind down to a pass point 48 units above the beacon; a second Bezier climbs off to one side;
 * then it flies straight on at the climb's end velocity. Spawn instantiates and sets it up so the
 * pass comes crossAt seconds later. Update keeps it hidden until its start time, then poses it,
 * pops flares, and destroys it once the path is done. DivePoint and DropBomb reuse the approach
 * curve and launch EagleBomb arcs, and PreparePrefab retunes the prefab's materials.
 */
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    //one Eagle flyover - a curved approach, the pass over the beacon, then a banking climb out and away
    public class EagleFlight : MonoBehaviour
    {
        /// <summary>
        /// The approach values are static and tunable. DivePoint rebuilds the approach from these
        /// same fields, so any change moves the live flight and DivePoint together.
        /// </summary>
        public static float scale = 0.3f;
        public static float approachDistance = 1150f;
        public static float approachHeight = 400f;
        public static float approachDuration = 1.75f;
        public const float passHeight = 48f;
        public const float climbDistance = 1300f;
        public const float climbHeight = 700f;
        public const float climbDuration = 2.2f;
        public const float exitDuration = 4f;
        public const float bankMax = 40f;
        public const float sideSwing = 18f;
        public const int flareCount = 14;
        public const float flareStart = 0.12f;
        public const float flareInterval = 0.08f;
        public const float flareLife = 1.6f;

        private Vector3 pass;
        private Vector3 dir;
        private Vector3 a0;
        private Vector3 a1;
        private Vector3 d1;
        private Vector3 d2;
        private Vector3 exitVel;
        private float age;
        private float side;
        private float approach;
        private float climb;
        /// <summary>
        /// clock counts time since spawn; age counts time along the path.
        /// </summary>
        private float clock;
        private float startAt;
        private int flaresPopped;
        private ParticleSystem flares;

        public static EagleFlight Spawn(GameObject prefab, Vector3 beaconPos, Vector3 dir, float crossAt, float pace)
        {
            if (prefab == null) return null;
            GameObject go = Instantiate(prefab);
            EagleFlight flight = go.AddComponent<EagleFlight>();
            flight.Setup(beaconPos, dir, crossAt, pace);
            return flight;
        }

        private void Setup(Vector3 beaconPos, Vector3 dir, float crossAt, float pace)
        {
            // pace shortens both curves and is floored at 0.2. At pace 1 the approach takes 1.75 s
            // and the climb 2.2 s; at pace 2 they take 0.875 s and 1.1 s.
            pace = Mathf.Max(0.2f, pace);
            approach = approachDuration / pace;
            climb = climbDuration / pace;

            dir.y = 0f;
            this.dir = dir.sqrMagnitude > 0.01f ? dir.normalized : Vector3.forward;
            pass = beaconPos + Vector3.up * passHeight;

            side = Random.value < 0.5f ? -1f : 1f;
            // If crossAt exceeds the approach time, the eagle waits hidden for the difference. If
            // it is shorter, the eagle starts part way along. crossAt 1 with a 1.75 s approach
            // gives startAt 0 and age 0.75, so it appears 0.75 s into the curve and still crosses
            // after 1 s.
            startAt = Mathf.Max(0f, crossAt - approach);
            age = Mathf.Max(0f, approach - crossAt);

            //the approach curves down from high and behind onto the pass
            Vector3 lateral = Vector3.Cross(Vector3.up, this.dir);
            // a0 is 1150 back and 400 above the pass, and a1 is halfway back at only 6 above, so
            // the curve arrives at the pass almost level.
            a0 = pass - this.dir * approachDistance + Vector3.up * approachHeight;
            a1 = pass - this.dir * (approachDistance * 0.5f) + Vector3.up * 6f;

            //the climb swings off toward the side picked above
            Vector3 climbOut = Quaternion.Euler(0f, side * sideSwing, 0f) * this.dir;
            // d1 lies 520 straight ahead, so the climb leaves the pass still heading along dir
            // before bending toward d2. exitVel below equals the climb curve's end derivative
            // 2·(d2−d1) per unit of curve, divided by climb seconds, so speed carries into the
            // straight exit without a jump.
            d1 = pass + this.dir * 520f + Vector3.up * 12f;
            // The lateral offset is 0.12 of climbDistance, pushing the climb end about 156 units to
            // the side.
            d2 = pass + climbOut * climbDistance + Vector3.up * climbHeight + lateral * (side * climbDistance * 0.12f);

            //past d2 the eagle carries on in a straight line
            exitVel = (d2 - d1) * (2f / climb);

            // Uniform model scale; TickFlares multiplies flare size by this same value.
            transform.localScale = Vector3.one * scale;
            BuildFlares();
            // The first pose snaps instead of slerping from an unset rotation. The renderers are
            // hidden when the start is delayed.
            Pose(age, true);
            Show(startAt <= 0f);
        }

        //held hidden until its start time comes up
        private void Show(bool on)
        {
            // shown starts true, so with no delay Setup's Show(true) changes nothing and the model
            // is visible at once.
            if (shown == on) return;
            shown = on;
            // Includes inactive children, so renderers on currently disabled objects are toggled
            // too.
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) r.enabled = on;
        }
        private bool shown = true;

        private void Update()
        {
            clock += Time.deltaTime;
            // Before startAt nothing moves. The first frame past it shows the model and continues
            // from the age Setup chose.
            if (clock < startAt) return;
            Show(true);
            age += Time.deltaTime;
            Pose(age, false);
            TickFlares();
            // After its start the eagle lives for approach + climb + 4 s of straight exit.
            if (age >= approach + climb + exitDuration) Destroy(gameObject);
        }

        private static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            float s = 1f - t;
            // Quadratic Bezier: it runs from p0 to p2, and the tangent at each end points toward
            // p1.
            return s * s * p0 + 2f * s * t * p1 + t * t * p2;
        }

        //where the eagle is tBeforeCross seconds before it crosses over the beacon
        public static Vector3 DivePoint(Vector3 beaconPos, Vector3 dir, float tBeforeCross, float pace)
        {
            // Repeats Setup's approach geometry; the side swing only affects the climb, so the
            // point matches the live flight. Time before the cross maps to curve progress: at pace
            // 1, 0.875 s before gives u 0.5, and any time beyond the approach clamps to a0.
            dir.y = 0f;
            dir = dir.sqrMagnitude > 0.01f ? dir.normalized : Vector3.forward;
            Vector3 pass = beaconPos + Vector3.up * passHeight;
            Vector3 a0 = pass - dir * approachDistance + Vector3.up * approachHeight;
            Vector3 a1 = pass - dir * (approachDistance * 0.5f) + Vector3.up * 6f;
            float approach = approachDuration / Mathf.Max(0.2f, pace);
            float u = Mathf.Clamp01(1f - tBeforeCross / approach);
            return Bezier(a0, a1, pass, u);
        }

        //drops a bomb model along a falling arc from one point to another over the given time
        public static void DropBomb(Vector3 from, Vector3 to, float duration, float size)
        {
            // Child 0 is the visual that gets scaled by size; the root carries EagleBomb.
            GameObject go = Instantiate(HelldiversAssets.eagleBombPrefab);
            go.transform.GetChild(0).localScale *= size;
            EagleBomb bomb = go.AddComponent<EagleBomb>();
            bomb.from = from;
            bomb.to = to;
            // The floor keeps EagleBomb's division by duration away from zero.
            bomb.duration = Mathf.Max(0.05f, duration);
        }

        private Vector3 PathPosition(float t)
        {
            // Approach from 0 to approach seconds, climb for the next climb seconds, then a
            // straight-line exit with no end.
            if (t <= approach)
            {
                return Bezier(a0, a1, pass, t / approach);
            }
            float tb = t - approach;
            if (tb <= climb)
            {
                return Bezier(pass, d1, d2, tb / climb);
            }
            return d2 + exitVel * (tb - climb);
        }

        //slight bank on the approach, a bigger one the other way through the climb
        private void Pose(float t, bool snap)
        {
            Vector3 pos = PathPosition(t);
            // Velocity is estimated by sampling 0.03 s ahead, which also holds across the segment
            // joins. Below 1 unit/s it falls back to dir.
            Vector3 vel = (PathPosition(t + 0.03f) - pos) / 0.03f;
            if (vel.sqrMagnitude < 1f) vel = dir;
            Quaternion face = Quaternion.LookRotation(vel.normalized, Vector3.up);
            float roll;
            if (t > approach)
            {
                float cu = Mathf.Clamp01((t - approach) / climb);
                // The climb banks opposite the approach, rising from zero to 40 degrees at
                // mid-climb and back along a sine: 40 at cu 0.5, about 28 at cu 0.25.
                roll = -side * bankMax * Mathf.Sin(cu * Mathf.PI);
            }
            else
            {
                // The approach bank starts at 6 degrees toward side and fades linearly to zero at
                // the pass.
                roll = side * 6f * (1f - t / approach);
            }
            Quaternion want = face * Quaternion.Euler(0f, 0f, roll);
            if (snap || !hasRot)
            {
                smoothRot = want;
                hasRot = true;
            }
            else
            {
                // Exponential smoothing at rate 9 is frame-rate independent: at 60 fps each frame
                // closes about 14% of the remaining gap.
                smoothRot = Quaternion.Slerp(smoothRot, want, 1f - Mathf.Exp(-Time.deltaTime * 9f));
            }
            transform.position = pos;
            transform.rotation = smoothRot;
        }
        private Quaternion smoothRot;
        private bool hasRot;

        private static Material flareMat;

        private void BuildFlares()
        {
            // The material is static, built once and shared by every flight.
            if (flareMat == null) flareMat = HelldiversAssets.TracerMaterial(new Color(1f, 0.85f, 0.5f, 1f));
            // Instantiated as a child, so the emitter's position follows the eagle.
            flares = Instantiate<GameObject>(HelldiversAssets.eagleFlaresPrefab, transform, false).GetComponent<ParticleSystem>();
            ParticleSystemRenderer renderer = flares.GetComponent<ParticleSystemRenderer>();
            renderer.sharedMaterial = flareMat;
            renderer.trailMaterial = flareMat;
        }

        //flares pop alternately left and right during the climb
        private void TickFlares()
        {
            // The due count follows elapsed time, so a long frame emits every flare that fell due
            // in one go.
            if (flares == null || flaresPopped >= flareCount) return;
            float climbTime = age - approach - flareStart;
            if (climbTime < 0f) return;
            // The first flare comes at flareStart, then one every 0.08 s. For example, 0.2 s past
            // flareStart gives 1 + 2 = 3 due, and the 14th falls due 1.04 s after flareStart.
            int due = Mathf.Min(flareCount, 1 + Mathf.FloorToInt(climbTime / flareInterval));
            while (flaresPopped < due)
            {
                // Even-numbered flares go left, odd-numbered ones right.
                float sign = flaresPopped % 2 == 0 ? -1f : 1f;
                // Each flare is thrown sideways, down and back at 22 to 30 units per second.
                ParticleSystem.EmitParams p = default;
                p.position = flares.transform.position;
                p.velocity = ((transform.right * sign * 1.3f) - transform.up * 1.6f - transform.forward * 0.6f).normalized * Random.Range(22f, 30f);
                // Sizes are 1.3–1.9 times twice the eagle scale, so 0.78–1.14 at scale 0.3.
                // Lifetimes run 1.36–1.84 s.
                p.startSize = Random.Range(1.3f, 1.9f) * (EagleFlight.scale * 2);
                p.startLifetime = flareLife * Random.Range(0.85f, 1.15f);
                flares.Emit(p, 1);
                flaresPopped++;
            }
        }

        //moves the eagle's materials onto the hopoo shader, white with a low specular
        public static void PreparePrefab(GameObject prefab)
        {
            if (prefab == null) return;
            foreach (Renderer renderer in prefab.GetComponentsInChildren<Renderer>(true))
            {
                // sharedMaterials returns a copy of the array, so the edited array is assigned
                // back below. The edits land on the prefab's shared materials and reach every
                // instance spawned from it.
                Material[] mats = renderer.sharedMaterials;
                for (int i = 0; i < mats.Length; i++)
                {
                    if (!mats[i]) continue;
                    mats[i] = HelldiversMod.Modules.Materials.SetHopooMaterial(mats[i]);
                    mats[i].SetColor("_Color", Color.white);
                    mats[i].SetFloat("_SpecularStrength", 0.15f);
                    mats[i].SetFloat("_SpecularExponent", 8f);
                }
                renderer.sharedMaterials = mats;
            }
        }
    }
}
