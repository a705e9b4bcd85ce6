using RoR2;
using RoR2.Projectile;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace HelldiversMod.Modules
{
    /// <summary>
    /// The plug-in's asset bundles and the effect and ghost prefabs built from them.
    /// </summary>
    internal static class Asset
    {
        // A bundle can be loaded only once per process, so every later request gets the same one.
        private static readonly Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();

        /// <summary>The bundle file of that name beside the plug-in's dll, loaded once.</summary>
        internal static AssetBundle LoadAssetBundle(string bundleName)
        {
            if (loadedBundles.TryGetValue(bundleName, out AssetBundle bundle))
            {
                return bundle;
            }

            // The plug-in's own file is this assembly, so without a running plug-in the assembly's
            // location is the same folder.
            string location = HelldiversPlugin.instance != null ? HelldiversPlugin.instance.Info.Location : typeof(Asset).Assembly.Location;
            string path = Path.Combine(Path.GetDirectoryName(location), bundleName);
            try
            {
                bundle = AssetBundle.LoadFromFile(path);
            }
            catch (Exception e)
            {
                Log.Error("Failed to load asset bundle " + bundleName + " from " + path + ": " + e);
            }

            if (bundle == null)
            {
                Log.Error("No asset bundle " + bundleName + " at " + path);
                return null;
            }

            loadedBundles[bundleName] = bundle;
            return bundle;
        }

        /// <summary>
        /// An effect prefab from the bundle with the components every effect needs, configured by
        /// the callback (which may be null) and then registered as an effect def.
        /// </summary>
        internal static GameObject LoadEffect(AssetBundle assetBundle, string resourceName, string soundName, bool parentToTransform, Action<GameObject> configure)
        {
            GameObject newEffect = assetBundle.LoadAsset<GameObject>(resourceName);
            if (!newEffect)
            {
                Log.Error("Failed to load effect: " + resourceName + " because it does not exist in the AssetBundle");
                return null;
            }

            if (!newEffect.GetComponent<DestroyOnTimer>()) newEffect.AddComponent<DestroyOnTimer>().duration = 12f;
            if (!newEffect.GetComponent<UnityEngine.Networking.NetworkIdentity>()) newEffect.AddComponent<UnityEngine.Networking.NetworkIdentity>();
            if (!newEffect.GetComponent<VFXAttributes>()) newEffect.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;

            EffectComponent effect = newEffect.GetComponent<EffectComponent>();
            if (!effect) effect = newEffect.AddComponent<EffectComponent>();
            effect.applyScale = false;
            effect.effectIndex = EffectIndex.Invalid;
            effect.parentToReferencedTransform = parentToTransform;
            effect.positionAtReferencedTransform = true;
            effect.soundName = soundName;

            configure?.Invoke(newEffect);

            Content.CreateAndAddEffectDef(newEffect);
            return newEffect;
        }

        /// <summary>
        /// A projectile ghost from the bundle: the prefab gets a ghost controller and the game's
        /// shader on all its renderers. Its children are left as they are.
        /// </summary>
        internal static GameObject CreateProjectileGhostPrefab(AssetBundle assetBundle, string ghostName)
        {
            GameObject ghostPrefab = assetBundle.LoadAsset<GameObject>(ghostName);
            if (ghostPrefab == null)
            {
                Log.Error("Failed to load ghost prefab " + ghostName);
                return null;
            }

            if (!ghostPrefab.GetComponent<ProjectileGhostController>()) ghostPrefab.AddComponent<ProjectileGhostController>();

            ConvertAllRenderersToHopooShader(ghostPrefab);
            return ghostPrefab;
        }

        /// <summary>Every material of every renderer below the object gets the game's shader.</summary>
        internal static void ConvertAllRenderersToHopooShader(GameObject objectToConvert)
        {
            if (!objectToConvert) return;

            foreach (Renderer renderer in objectToConvert.GetComponentsInChildren<Renderer>(true))
            {
                Material[] materials = renderer.sharedMaterials;
                for (int i = 0; i < materials.Length; i++)
                {
                    if (materials[i]) Materials.SetHopooMaterial(materials[i]);
                }
            }
        }
    }
}
