using UnityEngine;

namespace HelldiversMod.Modules
{
    /// <summary>
    /// What the body builder writes onto the cloned body. Stats that are not listed here keep the
    /// values of the cloned body.
    /// </summary>
    public class BodyInfo
    {
        public string bodyName = "";
        public string bodyNameToken = "";
        public string subtitleNameToken = "";

        // The body whose prefab is cloned; its components (motor, health, camera, ...) are kept.
        public string bodyNameToClone = "Commando";

        public Texture characterPortrait = null;
        public Color bodyColor = Color.white;
        public float sortPosition = 100f;

        public GameObject crosshair = null;
        public GameObject podPrefab = null;

        public float maxHealth = 100f;
        public float healthRegen = 1f;
        public float armor = 0f;
        public int jumpCount = 1;

        // With autoCalculateLevelStats set, the growth below is ignored and derived from the base
        // stats instead.
        public bool autoCalculateLevelStats = true;
        public float healthGrowth = 30f;
        public float regenGrowth = 0.2f;
        public float damageGrowth = 2.4f;
    }

    /// <summary>A renderer on the model, found by its child name, and the material it gets.</summary>
    public class CustomRendererInfo
    {
        public string childName;
        public Material material = null;
    }
}
