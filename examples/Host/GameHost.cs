// The host's part, which BepInEx and the game play in a real install: start the plug-in as the
// chainloader does, let the game collect the content packs and fill its catalogs, start a run
// with the survivor, spawn its body, step frames and place enemies. The example program and the
// tests both play the game through it.
using System.IO;
using BepInEx;
using HelldiversMod;
using RoR2;
using RoR2.ContentManagement;
using RoR2.UI;
using UnityEngine;

namespace Host
{
    public static class GameHost
    {
        public static HelldiversPlugin Plugin { get; private set; }

        /// <summary>Starts the plug-in and loads the game once per process; later calls return the same plug-in.</summary>
        public static HelldiversPlugin Start(string configFolder)
        {
            if (Plugin != null) return Plugin;
            Paths.ConfigPath = configFolder;
            Directory.CreateDirectory(configFolder);

            var loader = new GameObject("BepInEx_Manager");
            Object.DontDestroyOnLoad(loader);
            Plugin = loader.AddComponent<HelldiversPlugin>();

            ContentManager.LoadContentPacks();
            RoR2Application.RaiseOnLoad();
            return Plugin;
        }

        public static SurvivorDef Survivor => SurvivorCatalog.FindSurvivorDefFromBody(BodyCatalog.GetBodyPrefab(BodyCatalog.FindBodyIndex("HelldiversBody")));

        /// <summary>A new run with the survivor, and the player's body spawned and settled into its main state.</summary>
        public static CharacterBody SpawnSurvivor()
        {
            Run.StartRun(Survivor);
            CharacterBody body = LocalUserManager.GetFirstLocalUser().cachedMaster.SpawnBody(Vector3.zero, Quaternion.identity);
            Step(5);
            return body;
        }

        public static void Step(int frames, float deltaTime = 0.02f)
        {
            for (int i = 0; i < frames; i++) StandInLoop.Step(deltaTime);
        }

        /// <summary>A monster body with that much health at the point, in the scene from the next frame.</summary>
        public static CharacterBody PlaceEnemy(Vector3 position, float health = 1000f)
        {
            var go = new GameObject("EnemyBody");
            go.transform.position = position;
            go.AddComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            go.AddComponent<HealthComponent>();
            CharacterBody body = go.AddComponent<CharacterBody>();
            body.baseMaxHealth = health;
            Step(1);
            return body;
        }

        /// <summary>
        /// The game's camera rig for the first local user, following its body, and the HUD the rig
        /// builds from the game's HUD prefab, targeting the user's master (the HUD then shows the
        /// body's crosshair). The HUD's first frame runs before this returns.
        /// </summary>
        public static HUD ShowHud()
        {
            LocalUser user = LocalUserManager.GetFirstLocalUser();
            CharacterBody body = user.cachedMaster.GetBody();
            var rig = new GameObject("CameraRig").AddComponent<CameraRigController>();
            rig.sceneCam = rig.gameObject.AddComponent<Camera>();
            rig.target = body.gameObject;

            HUD hud = Object.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/HUDSimple")).GetComponent<HUD>();
            hud.cameraRigController = rig;
            hud.localUserViewer = user;
            hud.targetMaster = user.cachedMaster;
            if (body.defaultCrosshairPrefab)
            {
                GameObject crosshair = Object.Instantiate(body.defaultCrosshairPrefab, hud.mainContainer.transform, false);
                HudElement element = crosshair.GetComponent<HudElement>();
                element.hud = hud;
                element.targetCharacterBody = body;
            }
            Step(2);
            return hud;
        }

        /// <summary>The character select screen's loadout panel for the first local user, built as the game opens it.</summary>
        public static LoadoutPanelController OpenLoadoutPanel()
        {
            LocalUser user = LocalUserManager.GetFirstLocalUser();
            var eventSystem = new GameObject("MPEventSystem").AddComponent<MPEventSystem>();
            eventSystem.localUser = user;
            eventSystem.player = user.inputPlayer;
            var canvas = new GameObject("CharacterSelectUI", typeof(RectTransform)).AddComponent<Canvas>();
            canvas.gameObject.AddComponent<MPEventSystemProvider>().eventSystem = eventSystem;
            var panelObject = new GameObject("LoadoutPanel", typeof(RectTransform));
            panelObject.transform.SetParent(canvas.transform, false);
            panelObject.AddComponent<MPEventSystemLocator>();
            var panel = panelObject.AddComponent<LoadoutPanelController>();
            panel.Rebuild();
            return panel;
        }

        /// <summary>
        /// Loads the scene of that name as the run's next stage: the objects spawned in the last one
        /// go, and the new Stage starts on the next frame.
        /// </summary>
        public static Stage LoadStage(string sceneName)
        {
            if (Stage.instance) Object.Destroy(Stage.instance.gameObject);
            UnityEngine.Networking.NetworkServer.DestroySceneObjects();
            SceneDef scene = ScriptableObject.CreateInstance<SceneDef>();
            scene.cachedName = sceneName;
            SceneCatalog.currentSceneDef = scene;
            Stage stage = new GameObject("Stage").AddComponent<Stage>();
            Step(1);
            return stage;
        }

        /// <summary>The character select's preview of the survivor, wearing the skin of that index.</summary>
        public static GameObject ShowLobbyDisplay(int skinIndex)
        {
            GameObject display = Object.Instantiate(Survivor.displayPrefab);
            display.GetComponent<ModelSkinController>().ApplySkin(skinIndex);
            Step(1);
            return display;
        }
    }
}
