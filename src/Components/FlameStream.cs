/*
 * Builds and caches the visual stream for the flamethrower from a bundled fire-breath effect.
 * GetPrefab loads and clones the asset on first use. Fit then rescales the clone and retunes each
 * particle system so the flame reaches range.
 */
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2BepInExPack;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public static class FlameStream
    {
        public static float range = 22f;
        public const float halfAngle = 14.75f;
        public const float hitRadius = 2.5f;
        public const float fireSize = 0.315f;
        public const float density = 0.25f;
        private const float breathReach = 3f;
        private const string BreathAsset = "CFXR Fire Breath";

        private static GameObject prefab;

        public static GameObject GetPrefab()
        {
            // The prefab is fitted once. Changing range after the first call does not refit the
            // cached prefab.
            if (prefab != null) return prefab;
            GameObject src = HelldiversMod.Modules.Asset.LoadAssetBundle("helldiverbundle").LoadAsset<GameObject>(BreathAsset);
            prefab = src.InstantiateClone("HelldiverFlameStream", false);
            Fit(prefab);
            return prefab;
        }

        private static void Fit(GameObject go)
        {
            // The asset reaches about breathReach, so with the defaults s = 22 / 3 * 0.315, about
            // 2.31.
            float s = range / breathReach * fireSize;
            go.transform.localScale = Vector3.one * s;

            foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>(true))
            {
                var main = ps.main;
                main.loop = true;

                ParticleSystem.ShapeModule shape = ps.shape;
                if (shape.enabled && shape.shapeType == ParticleSystemShapeType.Cone)
                {
                    // Only the root system gets halfAngle, and child cones use a slightly wider
                    // fixed angle. The tiny radius makes every cone start from a point.
                    shape.angle = ps == go.GetComponent<ParticleSystem>() ? halfAngle : 17.7f;
                    shape.radius = 0.01f;
                }

                ParticleSystem.EmissionModule em = ps.emission;
                float baseRate = em.rateOverTime.constant;
                float lifeMin = main.startLifetime.constantMin;
                float lifeMax = main.startLifetime.constantMax;

                main.startSize = new ParticleSystem.MinMaxCurve(main.startSize.constantMin, main.startSize.constantMax);

                float reachProj = Mathf.Max(1f, breathReach - 0.05f);
                // The rate grows with scale so the larger flame stays about as dense. With the
                // defaults the factor is 2.31 * 2.95 * 0.25, about 1.70 times the original rate.
                em.rateOverTime = baseRate * s * reachProj * density;

                if (ps.name == "Smoke")
                {
                    // Smoke is thinned to about 0.17 times its original rate and lives 60% as
                    // long.
                    em.rateOverTime = baseRate * s * 0.3f * density;
                    main.startLifetime = new ParticleSystem.MinMaxCurve(lifeMin * 0.6f, lifeMax * 0.6f);
                }

                // Leaves room for twice the steady-state count (rate times the longest lifetime)
                // plus 16, so particles are not cut off.
                main.maxParticles = Mathf.CeilToInt(em.rateOverTime.constant * main.startLifetime.constantMax * 2f) + 16;
            }
        }
    }
}
