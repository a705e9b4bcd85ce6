/*
 * Adds a scorch decal to an explosion effect prefab by copying the Decal object from the survivor
 * pod prefab, which is loaded once and cached in template. It also switches off the prefab's named
 * flat ground-mark particles, sizes the decal in world units, and fades it with an alpha curve
 * over the delay plus the life.
 */
using System;
using RoR2;
using ThreeEyedGames;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public static class ScorchDecal
    {
        /// <summary>
        /// Particle systems with exactly these names are deactivated on the effect.
        /// </summary>
        private static readonly string[] flatMarks = new string[]
        {
            "GroundCrackAdd",
            "GroundCrack_AB",
            "GroundMark01_AB",
            "GroundMark02_AB",
            "GroundMark02_Add",
            "GroundGlow_Add"
        };

        private static GameObject template;

        public static void Install(GameObject effectPrefab, float size, float life, float delay = 0f)
        {
            if (effectPrefab == null)
            {
                return;
            }

            if (template == null)
            {
                template = LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/SurvivorPod")
                    .GetComponentInChildren<Decal>(true).gameObject;
            }

            foreach (ParticleSystem particles in effectPrefab.GetComponentsInChildren<ParticleSystem>(true))
            {
                if (Array.IndexOf(flatMarks, particles.name) >= 0)
                {
                    particles.gameObject.SetActive(false);
                }
            }

            GameObject scorch = Object.Instantiate(template, effectPrefab.transform);
            scorch.name = "Scorch";
            scorch.transform.localPosition = Vector3.zero;
            scorch.transform.localRotation = Quaternion.identity;
            // Dividing by the prefab's world X scale makes size the decal's world size; for
            // example, size 6 on a prefab scaled 2 gives a local scale of 3. The 0.01 floor avoids
            // dividing by zero.
            float scale = size / Mathf.Max(0.01f, effectPrefab.transform.lossyScale.x);
            scorch.transform.localScale = new Vector3(scale, scale, scale);

            Decal decal = scorch.GetComponent<Decal>();
            // A copy of the template's material, so changes to it don't reach the shared one.
            decal.Material = new Material(decal.Material);
            decal.Fade = 1f;

            AnimateShaderAlpha fade = scorch.AddComponent<AnimateShaderAlpha>();
            fade.decal = decal;
            fade.timeMax = delay + life;
            // Curve times are fractions of timeMax. Example: with delay 1 and life 3, timeMax is
            // 4, start is 0.25 and hold is 0.6625, so the decal is hidden for 1 s, shows at full
            // almost at once, holds until 2.65 s and is gone at 4 s. With no delay, it stays full
            // for the first 55% and then fades.
            float start = delay / fade.timeMax;
            float hold = start + 0.55f * (1f - start);
            fade.alphaCurve = delay > 0f
                ? new AnimationCurve(
                    new Keyframe(0f, 0f),
                    new Keyframe(start, 0f),
                    new Keyframe(start + 0.01f, 1f),
                    new Keyframe(hold, 1f),
                    new Keyframe(1f, 0f))
                : new AnimationCurve(
                    new Keyframe(0f, 1f),
                    new Keyframe(hold, 1f),
                    new Keyframe(1f, 0f));
            // The fade restarts whenever the decal object is enabled again.
            fade.resetOnEnable = true;
            fade.OnFinished = new UnityEvent();
        }
    }
}
