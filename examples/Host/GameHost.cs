// The host's part, which BepInEx and the game play in a real install: start the plug-in as the
// chainloader does, let the game collect the content packs and fill its catalogs, start a run
// with the survivor, spawn its body, step frames, place enemies, sign in a profile and end a run.
// The example program and the tests both play the game through it.
using System.IO;
using BepInEx;
using HelldiversMod;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;

namespace Host
{
    public static class GameHost
    {
        public static HelldiversPlugin Plugin { get; private set; }

        /// <summary>The optional plug-ins this install has (their stand-ins are in stubs/); the chainloader loads them first.</summary>
        public static readonly string[] OptionalPlugins =
        {
            "com.rune580.riskofoptions",
            "LordVGames.CleanestHud",
        };

        /// <summary>Starts the plug-in and loads the game once per process; later calls return the same plug-in.</summary>
        public static HelldiversPlugin Start(string configFolder)
        {
            if (Plugin != null) return Plugin;
            Paths.ConfigPath = configFolder;
            Directory.CreateDirectory(configFolder);

            foreach (string guid in OptionalPlugins)
            {
                if (!BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey(guid)) BepInEx.Bootstrap.Chainloader.PluginInfos[guid] = new PluginInfo();
            }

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
    }
}
