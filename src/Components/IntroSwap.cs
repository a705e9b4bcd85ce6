/*
 * Restages the game's intro cutscene when custom intros are enabled. Init hooks scene loading and
 * swaps the subtitle text; when the "intro" scene loads, Swap hides the colony ship and places a
 * scaled Super Destroyer inside it. It also replaces the captain and the dual-pistol commandos
 * with Helldiver models and speeds up typewriter text to fit the longer lines. The static fields
 * are shared with IntroShipLock: it reads shipOffset every frame and, through TailStretchTick, the
 * directors and animators collected by Swap. Init must run before the intro scene loads so the
 * hook and the recorded subtitle lengths exist.
 */
using System.Collections.Generic;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

namespace HelldiversMod.Survivors.Helldiver.Components {
    public static class IntroSwap {
        public const float shipScale = 0.2f;
        public const float shipYaw = 90f;
        public const float shipTint = 0.7f;
        public const float shipAway = 4f;
        public const float engineGlow = 3f;
        /// <summary>
        /// Local-space center of the original ship's renderers, z zeroed; IntroShipLock pins the
        /// new ship here every frame.
        /// </summary>
        internal static Vector3 shipOffset;
        private static GameObject ship;

        public const float tailStretch = 2f;
        /// <summary>
        /// Seconds before a director's end when the tail slowdown starts.
        /// </summary>
        private const double TailWindow = 4.0;
        /// <summary>
        /// Cleared per scene in Swap so the slowdown runs at most once per intro.
        /// </summary>
        private static bool tailApplied;

        private static readonly List<PlayableDirector> directors = new List<PlayableDirector>();
        private static readonly List<Animator> rootAnimators = new List<Animator>();
        /// <summary>
        /// Original character count of each intro token, used to shorten typing delays for the new
        /// text.
        /// </summary>
        private static readonly Dictionary<string, int> vanillaLen = new Dictionary<string, int>();

        public static void Init() {
            SceneManager.sceneLoaded += OnSceneLoaded;
            if (HelldiversStaticValues.customIntroEnabled) RewriteSubtitles();
        }

        private static void RewriteSubtitles() {
            // Lengths are recorded only on the first call, before any override is added, so a
            // second call cannot record the replacement text's lengths; a missing token is stored
            // as 0.
            if (vanillaLen.Count == 0) {
                foreach (string token in new[] {
                    "CUTSCENE_INTRO_FLAVOR_1", "CUTSCENE_INTRO_FLAVOR_2",
                    "CUTSCENE_INTRO_SUBTITLE_1", "CUTSCENE_INTRO_SUBTITLE_2", "CUTSCENE_INTRO_SUBTITLE_3",
                    "CUTSCENE_INTRO_SUBTITLE_4", "CUTSCENE_INTRO_SUBTITLE_5", "CUTSCENE_INTRO_SUBTITLE_6",
                    "CUTSCENE_INTRO_SUBTITLE_7", "CUTSCENE_INTRO_SUBTITLE_8", "CUTSCENE_INTRO_SUBTITLE_9",
                    "CUTSCENE_INTRO_SUBTITLE_10"
                }) {
                    string src = Language.GetString(token);
                    vanillaLen[token] = string.IsNullOrEmpty(src) ? 0 : src.Length;
                }
            }
            R2API.LanguageAPI.Add("CUTSCENE_INTRO_FLAVOR_1", "SS Liberty");
            R2API.LanguageAPI.Add("CUTSCENE_INTRO_FLAVOR_2", "Last known coordinates of the UES Contact Light. Super Earth jurisdiction pending.");

            R2API.LanguageAPI.Add("CUTSCENE_INTRO_SUBTITLE_1", "On station, General. The distress beacon originated from these exact coordinates.");
            R2API.LanguageAPI.Add("CUTSCENE_INTRO_SUBTITLE_2", "This planet isn't on any Ministry chart, sir. We're not even on a registered route...");
            R2API.LanguageAPI.Add("CUTSCENE_INTRO_SUBTITLE_3", "Any visuals on the Contact Light?");
            R2API.LanguageAPI.Add("CUTSCENE_INTRO_SUBTITLE_4", "Negative, sir... just debris.");
            R2API.LanguageAPI.Add("CUTSCENE_INTRO_SUBTITLE_5", "Any signs of survivors?");
            R2API.LanguageAPI.Add("CUTSCENE_INTRO_SUBTITLE_6", "...No, sir. Bioscanner is dark.");
            R2API.LanguageAPI.Add("CUTSCENE_INTRO_SUBTITLE_7", "Sir... the beacon. It spoke of things... things unsanctioned by Super Earth.");
            R2API.LanguageAPI.Add("CUTSCENE_INTRO_SUBTITLE_8", "Monsters. Endless fighting. And...");
            R2API.LanguageAPI.Add("CUTSCENE_INTRO_SUBTITLE_9", "...Sir... we're too late. There's no one left to save.");
            R2API.LanguageAPI.Add("CUTSCENE_INTRO_SUBTITLE_10", "Too late? Son, we're right on time.");
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
            if (scene.name != "intro") return;
            if (!HelldiversStaticValues.customIntroEnabled) return;
            Swap(scene);
        }

        private static void Swap(Scene scene) {
            GameObject[] roots = scene.GetRootGameObjects();

            // Per-scene lists are rebuilt from scratch so destroyed objects from an earlier intro
            // are not kept.
            directors.Clear();
            tailApplied = false;
            rootAnimators.Clear();
            foreach (GameObject r in roots) {
                // Directors are collected from every descendant, but animators only from root
                // objects; both sets are retimed together by SetCutsceneSpeed.
                directors.AddRange(r.GetComponentsInChildren<PlayableDirector>(true));
                Animator ra = r.GetComponent<Animator>();
                if (ra != null) rootAnimators.Add(ra);
            }

            AssetBundle bundle = HelldiversMod.Modules.Asset.LoadAssetBundle("helldiverbundle");

            Transform colonyShip = FindInRoots(roots, "Colony Ship");
            GameObject prefab = SuperDestroyerSky.Prefab;
            if (colonyShip != null) {
                Bounds shipBounds = new Bounds(colonyShip.position, Vector3.zero);
                bool boundsSet = false;
                foreach (Renderer r in colonyShip.GetComponentsInChildren<Renderer>(true)) {
                    // The first renderer seeds the bounds, because starting from a zero-size box
                    // at the pivot would drag the center toward the pivot.
                    if (!boundsSet) {
                        shipBounds = r.bounds;
                        boundsSet = true;
                    } else {
                        shipBounds.Encapsulate(r.bounds);
                    }
                }
                if (boundsSet) {
                    // If the ship has no renderers, shipOffset keeps whatever value it held
                    // before.
                    shipOffset = colonyShip.InverseTransformPoint(shipBounds.center);
                    shipOffset.z = 0f;
                }
                foreach (Renderer r in colonyShip.GetComponentsInChildren<Renderer>(true)) r.enabled = false;
                foreach (Light l in colonyShip.GetComponentsInChildren<Light>(true)) l.enabled = false;

                // The new ship is a child of the hidden ship so it follows any movement the
                // cutscene gives that transform.
                ship = Object.Instantiate(prefab, colonyShip);
                ship.name = "SuperDestroyerIntro";
                ship.AddComponent<IntroShipLock>();
                ApplyShipTint();
                ApplyShipPlacement();

                SpawnEngineGlow(bundle);

            }

            Transform captainRoot = FindInRoots(roots, "mdlCaptain");
            if (captainRoot != null) ReplaceCharacter(captainRoot, bundle, "enforcer", 0);

            int helldiverIndex = 0;
            // Commandos get indices 1, 2, 3 in the order found, leaving 0 for the captain; the
            // index varies each model's pose and timing in ReplaceCharacter.
            foreach (GameObject root in roots) {
                // The transform list is taken before any model is spawned, so the new
                // "<name>_Helldiver" objects, which also match the prefix, are not visited.
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) {
                    if (t.name.StartsWith("mdlCommandoDualies")) {
                        // Copies with "OLD" in the name are only hidden and get no replacement.
                        if (t.name.Contains("OLD")) {
                            foreach (Renderer r in t.GetComponentsInChildren<Renderer>(true)) r.enabled = false;
                            continue;
                        }
                        ReplaceCharacter(t, bundle, "base", helldiverIndex + 1);
                        helldiverIndex++;
                    }
                }
            }

            foreach (GameObject root in roots) {
                foreach (TypewriteTextController typewriter in root.GetComponentsInChildren<TypewriteTextController>(true)) {
                    LanguageTextMeshController ltmc = typewriter.GetComponentInChildren<LanguageTextMeshController>(true);
                    string tokenName = ltmc != null ? ltmc.token : null;
                    if (string.IsNullOrEmpty(tokenName)) continue;
                    string text = Language.GetString(tokenName);
                    if (vanillaLen.TryGetValue(tokenName, out int origLen) && origLen > 0 && !string.IsNullOrEmpty(text)) {
                        // The ratio only shrinks delays: 40 original characters against 80 new
                        // ones gives 0.5, halving every delay so typing ends at about the same
                        // time. Shorter new text clamps to 1 and is left alone.
                        float scale = Mathf.Clamp01((float)origLen / text.Length);
                        if (scale < 0.999f) {
                            typewriter.delayBetweenKeys *= scale;
                            typewriter.delayBetweenSentences *= scale;
                            typewriter.delayBetweenNewLines *= scale;
                            typewriter.delayBetweenTexts *= scale;
                        }
                    }
                }
            }

            Transform commandoMesh = FindInRoots(roots, "CommandoMesh");
            if (commandoMesh != null && commandoMesh.GetComponent<MeshRenderer>()) commandoMesh.GetComponent<MeshRenderer>().enabled = false;
        }

        /// <summary>
        /// Names of weapon children directly under the model root; each must exist there, since
        /// ReplaceCharacter hides them with transform.Find.
        /// </summary>
        private static readonly string[] WeaponMeshes = {
            "Liberator", "Coyote", "AutoCannon", "Breaker", "Punisher", "Dominator", "Lexington", "Recoiless", "DiligenceCS"
        };

        private static void SpawnEngineGlow(AssetBundle bundle) {
            // The engine material starts as a copy of the ship's first material so it keeps that
            // shader, then gets white textures, a dark blue base and a bright blue emission.
            Material glowMat = new Material(ship.GetComponentInChildren<Renderer>().material);
            glowMat.SetTexture("_MainTex", Texture2D.whiteTexture);
            glowMat.SetTexture("_NormalTex", null);
            glowMat.SetColor("_Color", new Color(0.05f, 0.12f, 0.25f, 1f));
            glowMat.SetTexture("_EmTex", Texture2D.whiteTexture);
            glowMat.SetColor("_EmColor", new Color(0.35f, 0.62f, 1f));
            glowMat.SetFloat("_EmPower", engineGlow);
            glowMat.SetFloat("_SpecularStrength", 0f);

            // Passing false keeps the engine prefab's own local pose relative to the ship.
            GameObject glow = Object.Instantiate(bundle.LoadAsset<GameObject>("SuperDestroyerEngines"), ship.transform, false);
            foreach (Renderer r in glow.GetComponentsInChildren<Renderer>()) r.sharedMaterial = glowMat;
        }

        private static void ApplyShipPlacement() {
            ship.transform.localPosition = shipOffset;
            // Scale is relative to the prefab's scale, so 0.2 means a fifth of the sky version.
            ship.transform.localScale = SuperDestroyerSky.Prefab.transform.localScale * shipScale;
        }

        private static void ApplyShipTint() {
            foreach (Renderer r in ship.GetComponentsInChildren<Renderer>(true)) {
                // Renderer.materials returns per-renderer instances, so the grey tint and disabled
                // emission touch only this copy.
                foreach (Material m in r.materials) {
                    m.SetColor("_Color", new Color(shipTint, shipTint, shipTint, 1f));
                    m.SetFloat("_SpecularStrength", 0.35f);
                    m.SetFloat("_SpecularExponent", 8f);
                    m.SetFloat("_EmPower", 0f);
                }
            }
        }

        private static void SetCutsceneSpeed(float s) {
            foreach (PlayableDirector d in directors) {
                // Speed is set on each valid graph's root playable, so the whole timeline plays
                // slower or faster.
                if (d != null && d.playableGraph.IsValid()) d.playableGraph.GetRootPlayable(0).SetSpeed(s);
            }
            foreach (Animator a in rootAnimators) {
                if (a != null) a.speed = s;
            }
        }

        /// <summary>
        /// Called every frame from IntroShipLock. The first valid director at least 8 s long that
        /// has reached its last 4 s slows the whole cutscene to 2/3 speed, once: with a 20 s
        /// duration it fires at 16 s.
        /// </summary>
        public static void TailStretchTick() {
            if (tailApplied) return;
            foreach (PlayableDirector d in directors) {
                if (d == null || !d.playableGraph.IsValid()) continue;
                double dur = d.duration;
                if (dur < 8.0 || d.time < dur - TailWindow) continue;
                SetCutsceneSpeed(2f / 3f);
                tailApplied = true;
                return;
            }
        }

        /// <summary>
        /// Root names are checked before searching inside a root, and the first match in root order
        /// wins.
        /// </summary>
        private static Transform FindInRoots(GameObject[] roots, string name) {
            foreach (GameObject root in roots) {
                if (root.name == name) return root.transform;
                Transform found = FindDeep(root.transform, name);
                if (found != null) return found;
            }
            return null;
        }

        private static void ReplaceCharacter(Transform victim, AssetBundle bundle, string look, int index) {
            // The phase spreads models across the breathing loop: index 1 starts at 0.37, 2 at
            // 0.74, 3 at 0.11 (1.11 wrapped).
            float phase = (index * 0.37f) % 1f;

            // The original model stays in place for the cutscene to drive; only its renderers are
            // hidden.
            foreach (Renderer r in victim.GetComponentsInChildren<Renderer>(true)) r.enabled = false;

            GameObject helldiver = Object.Instantiate(bundle.LoadAsset<GameObject>("mdlHelldiver"), victim.parent);
            helldiver.name = victim.name + "_Helldiver";
            helldiver.transform.localPosition = victim.localPosition;
            // Adds a small yaw offset of (index*137 mod 15) minus 7 degrees, within -7 to +7:
            // index 1 gives -5, index 2 gives -3, index 0 gives -7.
            helldiver.transform.localRotation = victim.localRotation * Quaternion.Euler(0f, (index * 137) % 15 - 7f, 0f);
            helldiver.transform.localScale = victim.localScale;

            Transform emoteRig = FindDeep(helldiver.transform, "HelldiverEmoteRig");
            // The emote rig and these gameplay components are removed at once so none of them runs
            // on a cutscene copy.
            if (emoteRig != null) Object.DestroyImmediate(emoteRig.gameObject);
            Object.DestroyImmediate(helldiver.GetComponent<AimAnimator>());
            Object.DestroyImmediate(helldiver.GetComponent<WeaponHide>());
            Object.DestroyImmediate(helldiver.GetComponent<SprintArmsOverlay>());
            Object.DestroyImmediate(helldiver.GetComponent<LocoRateDriver>());
            Object.DestroyImmediate(helldiver.GetComponent<GestureFade>());
            Object.DestroyImmediate(helldiver.GetComponent<LexingtonSpinDriver>());

            HelldiverSkinParts.Load(bundle);
            HelldiverSkinParts.Dress(helldiver, look);

            foreach (string weapon in WeaponMeshes) {
                helldiver.transform.Find(weapon).gameObject.SetActive(false);
            }

            ConvertMats(helldiver);

            Animator animator = helldiver.GetComponent<Animator>();
            RuntimeAnimatorController lobby = bundle.LoadAsset<RuntimeAnimatorController>("HelldiverLobbyAnimator");
            if (animator != null && lobby != null) {
                animator.runtimeAnimatorController = lobby;
                // Root motion is off so the lobby animation cannot move the model away from the
                // spot it took from the original.
                animator.applyRootMotion = false;
                animator.Play("Breath", 0, phase);
                // Speeds cycle through 0.9, 0.95, 1.0, 1.05 and 1.1 by index so the models drift
                // further out of sync.
                animator.speed = 0.9f + 0.05f * (index % 5);
            }
            // Even indices, the captain included, may stretch at 5% per breath; odd indices never
            // stretch.
            helldiver.AddComponent<LobbyDisplayController>().stretchChanceOverride = index % 2 == 0 ? 0.05f : 0f;

            helldiver.AddComponent<HelldiverCapeSim>().cutsceneMode = true;
        }

        private static void ConvertMats(GameObject go) {
            foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true)) {
                foreach (Material m in r.materials) HelldiversMod.Modules.Materials.ConvertDefaultShaderToHopoo(m);
            }
        }

        /// <summary>
        /// Depth-first, returning the first match in child order.
        /// </summary>
        private static Transform FindDeep(Transform parent, string name) {
            foreach (Transform child in parent) {
                if (child.name == name) return child;
                Transform found = FindDeep(child, name);
                if (found != null) return found;
            }
            return null;
        }
    }

    /// <summary>
    /// Reapplies the ship's pose every LateUpdate so the cutscene's animation cannot move it, and
    /// drives the tail slowdown check.
    /// </summary>
    public class IntroShipLock : MonoBehaviour {
        void LateUpdate() {
            IntroSwap.TailStretchTick();
            transform.localPosition = IntroSwap.shipOffset;
            // The 90 degree yaw is applied in world space on top of the prefab's own rotation.
            transform.rotation = Quaternion.Euler(0f, IntroSwap.shipYaw, 0f) * SuperDestroyerSky.Prefab.transform.rotation;
            Camera cam = Camera.main;
            if (cam != null) {
                // The ship is pushed 4 units further from the camera along the line of sight;
                // because the position is reset first each frame, the push does not build up.
                transform.position += (transform.position - cam.transform.position).normalized * IntroSwap.shipAway;
            }
        }
    }
}
