/*
 * Places decorative Super Destroyer models: one on the title screen, and on each eligible stage
 * one per Helldiver player, high above the local player's feet. Init loads the prefab, records its
 * own rotation and scale so that placements compose onto them, and hooks scene loading and stage
 * start. At stage start it drops tracked instances, filters out excluded scenes and infinite-tower
 * runs, then spawns at once over the first local user's body or waits for that body to appear.
 * Spawn builds seeded escort offsets, instantiates, and ApplyPlacement positions everything from
 * the shared anchor.
 */
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver;
using RoR2;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace HelldiversMod.Survivors.Helldiver.Components {
    public static class SuperDestroyerSky {
        /// <summary>
        /// Stage tuning read by ApplyPlacement: scale multiplies the prefab's own scale, height
        /// lifts ships above the anchor, and facing is a world yaw in degrees composed onto the
        /// prefab rotation.
        /// </summary>
        public static float scale = 3.65f;
        public static float height = 1500f;
        public static float facing = 240f;

        /// <summary>
        /// Fixed horizontal offset of the lead ship: 100 units along a heading turned 35 degrees
        /// from world forward.
        /// </summary>
        public const float dist = 100f;
        public const float yaw = 35f;

        /// <summary>
        /// The title ship uses 1.01 times the prefab scale and a yaw of 79 degrees at menuPos.
        /// </summary>
        public const float menuScale = 1.01f;
        public const float menuFacing = 79f;

        public static GameObject Prefab { get; private set; }

        public static readonly Vector3 menuPos = new Vector3(170f, 149f, 340f);
        private static GameObject menuInstance;

        /// <summary>
        /// Escorts land 1000 to 2400 units from the lead ship, and each is kept at least 1000 units
        /// from every ship placed before it.
        /// </summary>
        private const float fleetMinGap = 1000f;
        private const float fleetDistMin = 1000f;
        private const float fleetDistMax = 2400f;

        private static readonly List<GameObject> instances = new List<GameObject>();
        private static readonly List<Vector3> fleetOffsets = new List<Vector3>();
        /// <summary>
        /// Identity and one until Init copies the prefab's values, so placement before Init ignores
        /// the import transform.
        /// </summary>
        private static Quaternion fbxCorrection = Quaternion.identity;
        private static Vector3 fbxScale = Vector3.one;

        /// <summary>
        /// Matched against SceneDef.baseSceneName; no fleet spawns on any of these.
        /// </summary>
        private static readonly HashSet<string> NoSkyScenes = new HashSet<string> {
            "bazaar", "arena", "goldshores", "limbo", "mysteryspace",
            "artifactworld", "artifactworld01", "artifactworld02", "artifactworld03",
            "voidstage", "voidraid", "computationalexchange", "solusweb",
            "champrush", "sad1", "soul1", "surv2", "ultima", "dampcavesimple"
        };

        private static Vector3 anchor; // the local player's feet when the fleet is spawned
        /// <summary>
        /// The local user whose onBodyChanged currently has OnLocalBody attached, or null when
        /// nothing is pending.
        /// </summary>
        private static LocalUser waitingOn;

        public static void Init() {
            Prefab = Asset.LoadAssetBundle("helldiverbundle").LoadAsset<GameObject>("SuperDestroyer");
            foreach (Renderer r in Prefab.GetComponentsInChildren<Renderer>(true)) {
                // Renderers on inactive children are included, and shared materials are changed
                // before any copy exists, so every spawned ship gets the converted material.
                Materials.SetColor(Materials.ConvertDefaultShaderToHopoo(r.sharedMaterial), Color.white);
            }
            // Placement multiplies onto these rather than overwriting them, which keeps the
            // model's import orientation and size.
            fbxCorrection = Prefab.transform.rotation;
            fbxScale = Prefab.transform.localScale;

            Stage.onStageStartGlobal += OnStageStart;
            // sceneLoaded fires for every scene, and OnSceneLoaded filters it down to the title
            // scene.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
            if (scene.name != "title") return;
            // Each load of the title scene instantiates a new ship and reassigns menuInstance.
            SpawnMenuShip();
        }

        private static void SpawnMenuShip() {
            menuInstance = UnityEngine.Object.Instantiate(Prefab);
            menuInstance.name = "SuperDestroyerMenu";
            ApplyMenuPlacement();
        }

        private static void ApplyMenuPlacement() {
            if (menuInstance == null) return;
            menuInstance.transform.position = menuPos;
            // The prefab rotation is applied first, then the 79-degree world yaw.
            menuInstance.transform.rotation = Quaternion.Euler(0f, menuFacing, 0f) * fbxCorrection;
            menuInstance.transform.localScale = fbxScale * menuScale;
        }

        /// <summary>
        /// Fleet size is the number of player masters whose body prefab is the Helldiver body
        /// prefab. Null controllers or masters are skipped, and zero means Spawn places nothing.
        /// </summary>
        private static int CountHelldivers()
        {
            int n = 0;
            foreach (PlayerCharacterMasterController pcmc in PlayerCharacterMasterController.instances)
            {
                CharacterMaster master = pcmc != null ? pcmc.master : null;
                if (master != null && master.bodyPrefab == Modules.Characters.CharacterBase<HelldiversSurvivor>.instance.bodyPrefab) n++;
            }
            return n;
        }

        private static void OnStageStart(Stage stage) {
            // always start each stage from a clean slate
            instances.Clear();
            // Cancels a wait left over from the previous stage, so an old subscription cannot
            // spawn a fleet here.
            StopWaiting();

            SceneDef def = SceneCatalog.GetSceneDefForCurrentScene();
            if (def == null) return;
            if (NoSkyScenes.Contains(def.baseSceneName)) return;
            // The is-test is false when Run.instance is null, so a missing run does not stop the
            // spawn.
            if (Run.instance is InfiniteTowerRun) return;

            // Only the first local user anchors the fleet; any other local players are not
            // considered.
            LocalUser local = LocalUserManager.GetFirstLocalUser();
            if (local == null) return;

            if (local.cachedBody != null) {
                SpawnOver(local.cachedBody);
            } else {
                // the body isn't spawned yet at stage start: wait on this player's body.
                waitingOn = local;
                local.onBodyChanged += OnLocalBody;
            }
        }

        private static void OnLocalBody() {
            // onBodyChanged can fire while the body is still null. Staying subscribed in that case
            // lets a later change finish the spawn.
            CharacterBody body = waitingOn != null ? waitingOn.cachedBody : null;
            if (body == null) return; // no body yet: keep waiting
            // Unsubscribing before spawning means later body changes, such as a respawn, do not
            // add a second fleet.
            StopWaiting();
            SpawnOver(body);
        }

        private static void StopWaiting() {
            if (waitingOn != null) waitingOn.onBodyChanged -= OnLocalBody;
            waitingOn = null;
        }

        // the fleet is placed relative to the player's feet.
        private static void SpawnOver(CharacterBody body) {
            // Stored statically because ApplyPlacement reads it rather than taking it as a
            // parameter.
            anchor = body.footPosition;
            Spawn();
        }

        private static void Spawn() {
            int n = CountHelldivers();
            if (n <= 0) return;

            Run run = Run.instance;
            // The seed depends on the run seed and the cleared-stage count, so each stage of a run
            // gets its own reproducible layout. Example: seed 10 after 2 clears gives 10 + 8482 =
            // 8492; with no run the seed is 4241.
            var rng = new System.Random(run != null ? (int)(run.seed % int.MaxValue) + run.stageClearCount * 4241 : 4241);

            fleetOffsets.Clear();
            // Index 0 is the lead ship at zero offset, so one Helldiver gives a single ship with
            // no escorts.
            fleetOffsets.Add(Vector3.zero);
            for (int i = 1; i < n; i++) {
                Vector3 offset = Vector3.zero;
                // Up to 32 tries, each with a random angle and a distance in 1000 to 2400. A
                // candidate within 1000 units of any placed ship is rejected, and if all 32 fail
                // the last candidate is kept anyway.
                for (int attempt = 0; attempt < 32; attempt++) {
                    float angle = (float)rng.NextDouble() * 360f;
                    float escortDist = fleetDistMin + (float)rng.NextDouble() * (fleetDistMax - fleetDistMin);
                    offset = Quaternion.Euler(0f, angle, 0f) * Vector3.forward * escortDist;
                    bool clear = true;
                    foreach (Vector3 placed in fleetOffsets) {
                        if ((placed - offset).sqrMagnitude < fleetMinGap * fleetMinGap) { clear = false; break; }
                    }
                    if (clear) break;
                }
                fleetOffsets.Add(offset);
            }

            // Instances are created in the same order as fleetOffsets, so index i pairs ship i
            // with offset i.
            instances.Clear();
            for (int i = 0; i < n; i++) {
                GameObject inst = UnityEngine.Object.Instantiate(Prefab);
                inst.name = "SuperDestroyerSky_" + i;
                instances.Add(inst);
            }
            ApplyPlacement();
        }

        private static void ApplyPlacement() {
            if (instances.Count == 0) return;
            // With dist 100 and yaw 35 this is about (57.4, 1500, 81.9) from the anchor before the
            // escort offset is added.
            Vector3 posOut = Quaternion.Euler(0f, yaw, 0f) * Vector3.forward * dist + Vector3.up * height;
            Quaternion rot = Quaternion.Euler(0f, facing, 0f) * fbxCorrection;
            for (int i = 0; i < instances.Count; i++) {
                GameObject inst = instances[i];
                if (inst == null) continue;
                // Falls back to the lead position if the offset list is shorter than the instance
                // list.
                Vector3 offset = i < fleetOffsets.Count ? fleetOffsets[i] : Vector3.zero;
                inst.transform.position = anchor + posOut + offset;
                inst.transform.rotation = rot;
                inst.transform.localScale = fbxScale * scale;
            }
        }
    }
}
