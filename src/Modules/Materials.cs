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
        public static Material SetHopooMaterial(Material tempMat)
        {
            if (!tempMat) return tempMat;
            Shader shader = HopooShader;
            if (!shader || tempMat.shader == shader) return tempMat;

            // Read before the shader changes, because the old shader's properties go with it.
            Color color = tempMat.HasProperty("_Color") ? tempMat.GetColor("_Color") : Color.white;
            Texture mainTex = tempMat.HasProperty("_MainTex") ? tempMat.GetTexture("_MainTex") : null;
            Texture bumpMap = tempMat.HasProperty("_BumpMap") ? tempMat.GetTexture("_BumpMap") : null;
            Texture emissionMap = tempMat.HasProperty("_EmissionMap") ? tempMat.GetTexture("_EmissionMap") : null;

            tempMat.shader = shader;

            tempMat.SetColor("_Color", color);
            tempMat.SetTexture("_MainTex", mainTex);
            if (bumpMap) tempMat.SetTexture("_NormalTex", bumpMap);
            if (emissionMap)
            {
                tempMat.SetTexture("_EmTex", emissionMap);
                tempMat.SetColor("_EmColor", Color.white);
                tempMat.SetFloat("_EmPower", 1f);
            }
            return tempMat;
        }

        /// <summary>
        /// Converts only materials still on Unity's default shader ("Standard"); others are
        /// returned unchanged.
        /// </summary>
        public static Material ConvertDefaultShaderToHopoo(Material tempMat)
        {
            if (!tempMat || !tempMat.shader) return tempMat;
            if (tempMat.shader.name == "Standard" || tempMat.shader.name.StartsWith("Standard ("))
            {
                return SetHopooMaterial(tempMat);
            }
            return tempMat;
        }

        public static Material SetColor(Material material, Color color)
        {
            material.SetColor("_Color", color);
            return material;
        }
    }
}
