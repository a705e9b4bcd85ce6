/*
 * Builds and drives a HUD crosshair made of two mirrored bars, a center dot and a recoil ring.
 * CreatePrefab assembles the hierarchy once from bundle sprites and caches the cloned prefab in a
 * static field. It also attaches a HudElement, a CrosshairController with empty sprite lists, and
 * this component. Each LateUpdate reads the HUD's target body and its HelldiverRecoil, spreads the
 * bars by BarSpread, and projects the recoil Offset angles into canvas pixels to place the ring.
 * Children are found by name, so the names passed to Child must match the ones Awake looks up.
 */
using UnityEngine;
using UnityEngine.UI;
using RoR2;
using RoR2.UI;
using HelldiversMod.Modules;
using R2API;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class HelldiverReticle : MonoBehaviour
    {
        // Rest/max half-gap for the two-bar reticle. The gap lerps
        // between these with bar spread.
        public const float barRest = 25f, barWide = 40f;
        /// <summary>
        /// Edge lengths of the square child rects, used by both Child and Apply; ringAlpha is the
        /// alpha of the ring image's color.
        /// </summary>
        public const float barSize = 28f, dotSize = 4.7f, ringSize = 19.5f, ringAlpha = 0.9f;

        private RectTransform left, right, dot, ring;
        /// <summary>
        /// The last target body and its HelldiverRecoil, kept so GetComponent runs only when the
        /// HUD's target changes; a null body gives a null cache.
        /// </summary>
        private CharacterBody recoilBody;
        private HelldiverRecoil recoilCache;
        private HudElement element;
        private Canvas canvas;
        private RectTransform canvasRect;
        private CameraRigController rig;
        /// <summary>
        /// Shared by every instance; once CreatePrefab has built it, later calls return this same
        /// object.
        /// </summary>
        private static GameObject prefab;

        private void Awake()
        {
            element = GetComponent<HudElement>();
            left = transform.Find("BarLeft") as RectTransform;
            right = transform.Find("BarRight") as RectTransform;
            dot = transform.Find("Dot") as RectTransform;
            ring = transform.Find("Ring") as RectTransform;
            // Missing children stay null, and the null checks in Apply and LateUpdate skip them.
            Apply();
        }

        private void Apply()
        {
            if (left) left.sizeDelta = Vector2.one * barSize;
            if (right) right.sizeDelta = Vector2.one * barSize;
            if (dot) dot.sizeDelta = Vector2.one * dotSize;
            if (ring) ring.sizeDelta = Vector2.one * ringSize;
        }

        private void LateUpdate()
        {
            // Bar gap is a pure function of the body's live spread.
            var body = element != null ? element.targetCharacterBody : null;
            if (body != recoilBody)
            {
                recoilBody = body;
                recoilCache = body != null ? body.GetComponent<HelldiverRecoil>() : null;
            }
            var recoil = recoilCache;
            float spread = recoil != null ? recoil.BarSpread : 0f;
            // Mathf.Lerp clamps spread to [0,1], so the gap stays between 25 and 40; for example,
            // spread 0.5 gives 32.5, placing the bars at -32.5 and +32.5.
            float gap = Mathf.Lerp(barRest, barWide, spread);
            if (left) left.anchoredPosition = new Vector2(-gap, 0);
            if (right) right.anchoredPosition = new Vector2(gap, 0);

            // Recoil ring: angle-locked projection of the body's recoil offset.
            if (ring == null) return;
            // Without a recoil component there is no offset to show, so the ring is centered.
            if (recoil == null)
            {
                ring.anchoredPosition = Vector2.zero;
                return;
            }

            // The canvas is looked up lazily and kept; if none is found, the lookup repeats on
            // later frames.
            if (canvas == null)
            {
                canvas = GetComponentInParent<Canvas>();
                canvasRect = canvas != null ? canvas.GetComponent<RectTransform>() : null;
            }
            if (rig == null && element.hud != null) rig = element.hud.cameraRigController;

            // Fallbacks of a 60° FOV and a 540 half-height apply when no camera or canvas rect is
            // available.
            float fov = rig != null && rig.sceneCam != null ? rig.sceneCam.fieldOfView : 60f;
            float halfHeight = canvasRect != null ? canvasRect.rect.height * 0.5f : 540f;
            // Pixels from screen center per unit of angle tangent, based on Unity's vertical
            // fieldOfView; for example, FOV 60 and half-height 540 give 540 / tan(30°) ≈ 935.
            float pxPerTan = halfHeight / Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);

            // Offset is (pitch, yaw) in degrees; screen up +pitch, right +yaw.
            Vector2 offset = recoil.Offset;
            // Perspective projection: yaw (offset.y) drives x and pitch (offset.x) drives y; for
            // example, a 2° pitch gives tan(2°) × 935 ≈ 32.6 px up.
            ring.anchoredPosition = new Vector2(
                Mathf.Tan(offset.y * Mathf.Deg2Rad) * pxPerTan,
                Mathf.Tan(offset.x * Mathf.Deg2Rad) * pxPerTan);
        }

        public static GameObject CreatePrefab()
        {
            // The prefab is built only once; every later call returns the cached instance.
            if (prefab != null) return prefab;

            var barSprite = LoadSprite("Reticle_BarLeft");
            var dotSprite = LoadSprite("Reticle_Dot");
            var ringSprite = LoadSprite("Reticle_Ring");

            var root = new GameObject("HelldiverCrosshair");
            // The template stays inactive so the components added below do not Awake on it before
            // it is cloned.
            root.SetActive(false);
            var rootRect = root.AddComponent<RectTransform>();
            Vector2 center = new Vector2(0.5f, 0.5f);
            rootRect.anchorMin = center;
            rootRect.anchorMax = center;
            rootRect.sizeDelta = new Vector2(64f, 64f);

            // Gap is set per frame in LateUpdate from the body's spread;
            // rest positions here are the starting point only.
            Child(root, "BarLeft", barSprite, barSize, false).anchoredPosition = new Vector2(-barRest, 0f);
            // The mirror flag flips the x scale, so the single BarLeft sprite also serves as the
            // right bar.
            Child(root, "BarRight", barSprite, barSize, true).anchoredPosition = new Vector2(barRest, 0f);
            Child(root, "Dot", dotSprite, dotSize, false);
            var ring = Child(root, "Ring", ringSprite, ringSize, false);
            var ringImage = ring.GetComponent<Image>();
            ringImage.color = new Color(1f, 1f, 1f, ringAlpha);

            root.AddComponent<HudElement>();
            var crosshair = root.AddComponent<CrosshairController>();
            // The CrosshairController is given empty sprite, stock and remap arrays, so the bars
            // it would move are positioned by this component instead.
            crosshair.maxSpreadAngle = 1f;
            crosshair.spriteSpreadPositions = new CrosshairController.SpritePosition[0];
            crosshair.skillStockSpriteDisplays = new CrosshairController.SkillStockSpriteDisplay[0];
            crosshair.remapSprites = new RawImage[0];
            root.AddComponent<HelldiverReticle>();

            // The clone becomes the stored prefab and is switched active; the inactive template is
            // then destroyed.
            prefab = PrefabAPI.InstantiateClone(root, "HelldiverCrosshair", false);
            prefab.SetActive(true);
            Object.Destroy(root);
            return prefab;
        }

        private static RectTransform Child(GameObject parent, string name, Sprite sprite, float size, bool mirror)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            var rect = go.AddComponent<RectTransform>();
            Vector2 center = new Vector2(0.5f, 0.5f);
            rect.anchorMin = center;
            rect.anchorMax = center;
            rect.sizeDelta = Vector2.one * size;
            if (mirror) rect.localScale = new Vector3(-1f, 1f, 1f);
            var image = go.AddComponent<Image>();
            image.sprite = sprite;
            // Turning off raycastTarget keeps reticle images from catching UI pointer hits.
            image.raycastTarget = false;
            return rect;
        }

        private static Sprite LoadSprite(string name)
        {
            var bundle = Asset.LoadAssetBundle("helldiverbundle");
            return bundle.LoadAsset<Sprite>(name);
        }
    }
}
