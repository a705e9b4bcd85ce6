// The host's part, which BepInEx and the game play in a real install: start the plug-in as the
// chainloader does, let the game collect the content packs and fill its catalogs, start a run
// with the survivor, spawn its body, step frames, place enemies, load scenes, sign in a profile
// and end a run. The example program and the tests both play the game through it.
using System.Collections.Generic;
using System.IO;
using BepInEx;
using HelldiversMod;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Projectile;
using RoR2.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class GameHost
    {
        public static HelldiversPlugin Plugin { get; private set; }

        /// <summary>Starts the plug-in and loads the game once per process; later calls return the same plug-in.
        /// The other plug-ins named (by GUID) are installed and loaded first, as the chainloader loads soft dependencies.</summary>
        public static HelldiversPlugin Start(string configFolder, params string[] otherPlugins)
        {
            if (Plugin != null) return Plugin;
            Paths.ConfigPath = configFolder;
            Directory.CreateDirectory(configFolder);
            foreach (string guid in otherPlugins)
            {
                BepInEx.Bootstrap.Chainloader.PluginInfos[guid] = new PluginInfo();
            }

            var loader = new GameObject("BepInEx_Manager");
            Object.DontDestroyOnLoad(loader);
            Plugin = loader.AddComponent<HelldiversPlugin>();

            // The game's music player lives for the whole session.
            var music = new GameObject("MusicController");
            Object.DontDestroyOnLoad(music);
            music.AddComponent<MusicController>();

            ContentManager.LoadContentPacks();
            RoR2Application.RaiseOnLoad();
            return Plugin;
        }

        public static SurvivorDef Survivor => SurvivorCatalog.FindSurvivorDefFromBody(BodyCatalog.GetBodyPrefab(BodyCatalog.FindBodyIndex("HelldiversBody")));

        /// <summary>A new run with the survivor, and the player's body spawned on the stage's floor and settled into its main state.</summary>
        public static CharacterBody SpawnSurvivor()
        {
            Run.StartRun(Survivor);
            _ = Ground;
            CharacterBody body = LocalUserManager.GetFirstLocalUser().cachedMaster.SpawnBody(Vector3.zero, Quaternion.identity);
            Step(5);
            return body;
        }

        /// <summary>The player signs in with a new, empty profile (its achievements installed); the next run plays it.</summary>
        public static UserProfile NewProfile(string name = "Player")
        {
            return LocalUserManager.SignIn(new UserProfile { name = name }).userProfile;
        }

        /// <summary>The run ends for the clients, won or lost.</summary>
        public static void EndRun(bool won)
        {
            var ending = ScriptableObject.CreateInstance<GameEndingDef>();
            ending.isWin = won;
            Run.instance.BeginGameOver(ending);
        }

        /// <summary>A new run whose player arrives as on entering a stage: in the body's pod, at the point.
        /// The pod starts falling on the next step.</summary>
        public static CharacterBody SpawnSurvivorInPod(Vector3 position, ulong seed = 0)
        {
            Run.StartRun(Survivor, seed);
            _ = Ground;
            CharacterBody body = LocalUserManager.GetFirstLocalUser().cachedMaster.SpawnBody(position, Quaternion.identity);
            Run.instance.HandlePlayerFirstEntryAnimation(body, position, Quaternion.identity);
            return body;
        }

        public static void Step(int frames, float deltaTime = 0.02f)
        {
            for (int i = 0; i < frames; i++) StandInLoop.Step(deltaTime);
        }

        /// <summary>The engine's collision: the projectile reached the point and hit the world there (or the collider given).</summary>
        public static void ReportImpact(GameObject projectile, Vector3 point, Collider hit = null)
        {
            projectile.transform.position = point;
            projectile.GetComponent<ProjectileController>().ReportImpact(new ProjectileImpactInfo { collider = hit, estimatedPointOfImpact = point });
        }

        /// <summary>The engine's trigger: the body stands inside the trigger (moved to it) for this frame.</summary>
        public static void ReportTriggerStay(Collider trigger, CharacterBody body)
        {
            body.transform.position = trigger.transform.position;
            Physics.ReportTriggerStay(trigger, body.GetComponent<Collider>());
        }

        private static GameObject[] sceneRoots = new GameObject[0];

        /// <summary>
        /// The game loads the named scene (a single load: the last scene's objects go). Scenes are not
        /// written here: its root objects are the ones given, built by the caller with the few children
        /// the code looks up. A stage scene also gets its Stage, which starts on the next step.
        /// </summary>
        public static Scene LoadScene(string sceneName, bool stage, params GameObject[] roots)
        {
            foreach (GameObject old in sceneRoots)
            {
                if (old) Object.Destroy(old);
            }
            UnityEngine.Networking.NetworkServer.DestroySceneObjects();
            var all = new List<GameObject>(roots);
            if (stage)
            {
                var stageObject = new GameObject("Stage");
                stageObject.AddComponent<Stage>();
                all.Add(stageObject);
            }
            sceneRoots = all.ToArray();

            SceneDef def = ScriptableObject.CreateInstance<SceneDef>();
            def.cachedName = sceneName;
            SceneCatalog.currentSceneDef = def;
            var scene = new Scene(sceneName, sceneRoots);
            SceneManager.RaiseSceneLoaded(scene, LoadSceneMode.Single);
            return scene;
        }

        /// <summary>The game's ammo pickup touched by the body: each of its skills gets an ammo pack.</summary>
        public static void PickUpAmmoPack(CharacterBody body)
        {
            foreach (GenericSkill skill in body.GetComponents<GenericSkill>()) skill.ApplyAmmoPack();
        }

        /// <summary>A monster body with that much health and a hurt box at the point, in the scene from the next frame.</summary>
        public static CharacterBody PlaceEnemy(Vector3 position, float health = 1000f)
        {
            var go = new GameObject("EnemyBody");
            go.transform.position = position;
            go.AddComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            go.AddComponent<HealthComponent>();
            CharacterBody body = go.AddComponent<CharacterBody>();
            body.baseMaxHealth = health;
            // Its model's one hurt box, on the entity layer, as attacks and searches find it.
            var model = new GameObject("EnemyModel");
            model.transform.SetParent(go.transform, false);
            model.layer = LayerIndex.entityPrecise.intVal;
            HurtBox box = model.AddComponent<HurtBox>();
            box.healthComponent = go.GetComponent<HealthComponent>();
            box.collider = model.AddComponent<CapsuleCollider>();
            body.hurtBoxGroup = box.hurtBoxGroup = model.AddComponent<HurtBoxGroup>();
            body.hurtBoxGroup.hurtBoxes = new[] { box };
            body.mainHurtBox = body.hurtBoxGroup.mainHurtBox = box;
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
            panel.SetDisplayData(new LoadoutPanelController.DisplayData { userProfile = user.userProfile, bodyIndex = BodyCatalog.FindBodyIndex(Survivor.bodyPrefab) });
            return panel;
        }

        /// <summary>
        /// Loads the scene of that name as the run's next stage: the objects spawned in the last one
        /// go, and the new Stage starts on the next frame.
        /// </summary>
        public static Stage LoadStage(string sceneName)
        {
            LoadScene(sceneName, true);
            Step(1);
            return Stage.instance;
        }

        /// <summary>The character select's preview of the survivor, wearing the skin of that index.</summary>
        public static GameObject ShowLobbyDisplay(int skinIndex)
        {
            GameObject display = Object.Instantiate(Survivor.displayPrefab);
            display.GetComponent<ModelSkinController>().ApplySkin(skinIndex);
            Step(1);
            return display;
        }

        private static BoxCollider ground;

        /// <summary>The stage's floor at height 0: a world-layer collider that things land on.</summary>
        public static Collider Ground
        {
            get
            {
                if (!ground)
                {
                    var go = new GameObject("Ground");
                    go.layer = LayerIndex.world.intVal;
                    go.transform.position = new Vector3(0f, -0.5f, 0f);
                    ground = go.AddComponent<BoxCollider>();
                    ground.size = new Vector3(2000f, 1f, 2000f);
                }
                return ground;
            }
        }

        /// <summary>The engine's grounding: the body drops onto the floor under it (if there is one) and its motor touches down.</summary>
        public static void Land(CharacterBody body)
        {
            if (Physics.Raycast(body.footPosition + Vector3.up * 0.5f, Vector3.down, out RaycastHit floor, Mathf.Infinity, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                body.transform.position = floor.point;
            }
            var hit = new CharacterMotor.HitGroundInfo { position = body.footPosition, velocity = body.characterMotor.velocity };
            body.characterMotor.velocity.y = 0f;
            body.characterMotor.RaiseHitGround(ref hit);
        }
    }
}
