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

        /// <summary>The engine's collision: the projectile has flown to the point and hit the collider there
        /// (null: the ground), as its physics would report it.</summary>
        public static void ReportImpact(GameObject projectile, Vector3 point, Collider collider = null)
        {
            projectile.transform.position = point;
            projectile.GetComponent<ProjectileController>().ReportImpact(new ProjectileImpactInfo { collider = collider, estimatedPointOfImpact = point });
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
    }
}
