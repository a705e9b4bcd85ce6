/*
 * Spawns and drives a ground-hugging smoke cloud with flickering electric arcs inside it. Begin
 * schedules StartBlanket a quarter second later. StartBlanket instantiates the smoke prefab,
 * prefills it and builds a pool of eight hidden line renderers, and Update does nothing before
 * that. Each puff position goes into a small ring buffer, and FireArc draws short jagged lines
 * between pairs of those recent points. When this component is destroyed, the spawned effect is
 * kept a little longer so its live particles can fade.
 */
using HelldiversMod.Survivors.Helldiver.SkillStates;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class ElectricSmokeFX : MonoBehaviour
    {
        public float radius = 12f;
        public float emitInterval = 0.15f;
        public int emitPerTick = 4;
        public int prefillCount = 60;

        public float arcInterval = 0.15f;
        public float arcLife = 0.18f;

        private ParticleSystem blanket;
        private ParticleSystem haze;
        private float emitTimer;
        private float arcTimer;
        private int flip;

        /// <summary>
        /// Ring buffer of the last 24 puff positions. recentIdx is the next slot to write, and
        /// recentCount stops growing once the buffer is full.
        /// </summary>
        private readonly Vector3[] recent = new Vector3[24];
        private int recentCount;
        private int recentIdx;

        private LineRenderer[] arcs;
        /// <summary>
        /// Age of each arc in seconds, or -1 when that line renderer is free and hidden.
        /// </summary>
        private float[] arcAge;
        /// <summary>
        /// Built once from a game material, tinted blue, and shared by every instance.
        /// </summary>
        private static Material arcMat;

        public void Begin()
        {
            Invoke(nameof(StartBlanket), 0.25f);
        }

        private static Material ArcMaterial()
        {
            if (arcMat == null)
            {
                arcMat = new Material(Addressables.LoadAssetAsync<Material>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC1_MajorAndMinorConstruct.matConstructBeamInitial_mat).WaitForCompletion());
                arcMat.SetColor("_TintColor", new Color(0.55f, 0.8f, 1f, 1f));
            }
            return arcMat;
        }

        private Vector3 PuffPoint()
        {
            Vector2 c = Random.insideUnitCircle;
            Vector3 point = transform.position + new Vector3(c.x, 0f, c.y) * radius;
            // Casts down from 10 m above the disc point over 40 m, so ground up to 30 m below is
            // found. With no hit, the puff stays at the height of the disc.
            if (Physics.Raycast(point + Vector3.up * 10f, Vector3.down, out RaycastHit hit, 40f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                return hit.point + Vector3.up * 0.2f;
            return point + Vector3.up * 0.2f;
        }

        private void Remember(Vector3 p)
        {
            recent[recentIdx] = p;
            recentIdx = (recentIdx + 1) % recent.Length;
            if (recentCount < recent.Length) recentCount++;
        }

        private void EmitPuff()
        {
            Vector3 p = PuffPoint();
            Remember(p);

            var emit = new ParticleSystem.EmitParams
            {
                position = p,
                startLifetime = Random.Range(4f, 7f),
                startSize = Random.Range(0.4f, 0.65f),
            };
            blanket.Emit(emit, 1);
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
            GameObject fx = Instantiate(HelldiversAssets.stunSmokeFxPrefab, transform.position, Quaternion.identity);
            blanket = fx.GetComponent<ParticleSystem>();
            Transform hz = fx.transform.Find("Haze");
            haze = hz != null ? hz.GetComponent<ParticleSystem>() : null;
            for (int i = 0; i < prefillCount; i++) EmitPuff();
            // Prefilling shows a full cloud at once instead of one that builds up over several
            // seconds. Haze gets half as many particles.
            if (haze != null) for (int i = 0; i < prefillCount / 2; i++) EmitHaze();

            arcs = new LineRenderer[8];
            arcAge = new float[8];
            for (int i = 0; i < arcs.Length; i++)
            {
                GameObject g = new GameObject("Arc");
                // Parenting the arcs to the effect object means they are destroyed along with it.
                g.transform.SetParent(fx.transform, false);
                LineRenderer lr = g.AddComponent<LineRenderer>();
                lr.material = ArcMaterial();
                lr.startColor = new Color(0.75f, 0.9f, 1f, 1f);
                lr.endColor = new Color(0.5f, 0.75f, 1f, 1f);
                lr.startWidth = 0.25f;
                lr.endWidth = 0.12f;
                lr.useWorldSpace = true;
                lr.enabled = false;
                arcs[i] = lr;
                arcAge[i] = -1f;
            }
        }

        private void FireArc()
        {
            // At least four remembered points are required before an arc is attempted, so a pair
            // with suitable spacing is more likely.
            if (recentCount < 4) return;
            int slot = -1;
            for (int i = 0; i < arcs.Length; i++)
                if (arcAge[i] < 0f) { slot = i; break; }
            if (slot < 0) return;

            Vector3 a = recent[Random.Range(0, recentCount)];
            Vector3 b = a;
            // Makes up to six tries to find a partner 1.5 to 6 m away. If none is found, b still
            // equals a and no arc is drawn.
            for (int tries = 0; tries < 6; tries++)
            {
                Vector3 c = recent[Random.Range(0, recentCount)];
                float d = Vector3.Distance(a, c);
                if (d > 1.5f && d < 6f) { b = c; break; }
            }
            if (b == a) return;
            a += Vector3.up * 0.5f;
            b += Vector3.up * 0.5f;

            LineRenderer lr = arcs[slot];
            int segs = 8;
            lr.positionCount = segs + 1;
            for (int i = 0; i <= segs; i++)
            {
                Vector3 pt = Vector3.Lerp(a, b, i / (float)segs);
                // The endpoints stay fixed while the interior points jitter by up to 0.35 m, which
                // gives the zigzag shape.
                if (i > 0 && i < segs) pt += Random.insideUnitSphere * 0.35f;
                lr.SetPosition(i, pt);
            }
            lr.enabled = true;
            arcAge[slot] = 0f;
        }

        private void Update()
        {
            if (blanket == null) return;

            emitTimer += Time.deltaTime;
            if (emitTimer >= emitInterval)
            {
                emitTimer = 0f;
                for (int i = 0; i < emitPerTick; i++) EmitPuff();
                // flip alternates between odd and even, so haze is emitted on every second tick.
                if (haze != null && (++flip & 1) == 0) EmitHaze();
            }

            arcTimer += Time.deltaTime;
            if (arcTimer >= arcInterval)
            {
                // Restarting the timer at a small negative value spreads the bursts out. With the
                // default interval, the next burst comes 0.15 to 0.25 s later, and 40% of bursts
                // fire a second arc.
                arcTimer = Random.Range(-0.1f, 0f);
                FireArc();
                if (Random.value < 0.4f) FireArc();
            }
            for (int i = 0; i < arcs.Length; i++)
            {
                if (arcAge[i] < 0f) continue;
                arcAge[i] += Time.deltaTime;
                // Arcs older than arcLife are hidden, and their slot is freed for FireArc to
                // reuse.
                if (arcAge[i] >= arcLife)
                {
                    arcs[i].enabled = false;
                    arcAge[i] = -1f;
                }
            }
        }

        private void OnDestroy()
        {
            // The effect object is not parented to this one, so it is destroyed separately after 8
            // s. This lets particles already emitted play out.
            if (blanket != null) Destroy(blanket.gameObject, 8f);
        }
    }
}
