using RoR2;
using UnityEngine;

namespace HelldiversMod.Modules
{
    /// <summary>
    /// Moves materials onto the game's standard shader (Hopoo's HGStandard), keeping their
    /// textures and colour. Every conversion changes the given material in place and returns it.
    /// </summary>
    internal static class Materials
    {
        private static Shader hopooShader;

        private static Shader HopooShader
        {
            get
            {
                if (hopooShader == null) hopooShader = LegacyResourcesAPI.Load<Shader>("Shaders/Deferred/HGStandard");
                return hopooShader;
            }
        }

        /// <summary>A material from the bundle, converted to the game's shader.</summary>
        public static Material LoadMaterial(AssetBundle assetBundle, string materialName)
        {
            Material mat = assetBundle.LoadAsset<Material>(materialName);
            if (!mat)
            {
                Log.Error("Failed to load material: " + materialName + " - check to see that the material in your Unity project matches this name");
                return null;
            }
            return SetHopooMaterial(mat);
        }

        /// <summary>
        /// Switches the material to the game's shader. The main texture, normal map and emission map
        /// are carried over to the names that shader uses.
        /// </summary>
        public static Material SetHopooMaterial(Material material)
        {
            if (!material) return material;
            Shader shader = HopooShader;
            if (!shader || material.shader == shader) return material;

            // Read before the shader changes, because the old shader's properties go with it.
            Color color = material.HasProperty("_Color") ? material.GetColor("_Color") : Color.white;
            Texture mainTex = material.HasProperty("_MainTex") ? material.GetTexture("_MainTex") : null;
            Texture bumpMap = material.HasProperty("_BumpMap") ? material.GetTexture("_BumpMap") : null;
            Texture emissionMap = material.HasProperty("_EmissionMap") ? material.GetTexture("_EmissionMap") : null;

            material.shader = shader;

            material.SetColor("_Color", color);
            material.SetTexture("_MainTex", mainTex);
            if (bumpMap) material.SetTexture("_NormalTex", bumpMap);
            if (emissionMap)
            {
                material.SetTexture("_EmTex", emissionMap);
                material.SetColor("_EmColor", Color.white);
                material.SetFloat("_EmPower", 1f);
            }
            return material;
        }

        /// <summary>
        /// Converts only materials still on Unity's default shader ("Standard"); others are
        /// returned unchanged.
        /// </summary>
        public static Material ConvertDefaultShaderToHopoo(Material material)
        {
            if (!material || !material.shader) return material;
            if (material.shader.name == "Standard" || material.shader.name.StartsWith("Standard ("))
            {
                return SetHopooMaterial(material);
            }
            return material;
        }

        public static Material SetColor(Material material, Color color)
        {
            material.SetColor("_Color", color);
            return material;
        }
    }
}
