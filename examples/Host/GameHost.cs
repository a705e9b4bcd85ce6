// The host's part, which BepInEx and the game play in a real install: start the plug-in as the
// chainloader does, let the game collect the content packs and fill its catalogs, start a run
// with the survivor, spawn its body, step frames and place enemies. The example program and the
// tests both play the game through it.
using System.IO;
using BepInEx;
using HelldiversMod;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Projectile;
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

        /// <summary>The engine's character motor: the body comes down on the ground at the point.</summary>
        public static void ReportLanding(CharacterBody body, Vector3 point)
        {
            body.transform.position = point;
            var hit = new CharacterMotor.HitGroundInfo { position = point, velocity = body.characterMotor.velocity };
            body.characterMotor.RaiseHitGround(ref hit);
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
