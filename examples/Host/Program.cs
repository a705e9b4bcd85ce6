// The start: plays BepInEx and the game (GameHost), then prints what the plug-in registered and
// what the spawned survivor body holds.
using System;
using System.IO;
using System.Linq;
using HelldiversMod.Survivors.Helldiver;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Takes an optional root folder as its only argument, puts the config in that folder's
        /// config subfolder, and returns 0 once everything is printed.
        /// </summary>
        public static int Main(string[] args)
        {
            // With no argument the root is a helldivers-host folder in the system's temp
            // directory.
            string root = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "helldivers-host");
            // Start loads the content packs and raises the application's load, which every catalog
            // read below depends on, so it has to come first.
            GameHost.Start(Path.Combine(root, "config"));
            Console.WriteLine("config file: " + GameHost.Plugin.Config.ConfigFilePath);

            SurvivorDef survivor = GameHost.Survivor;
            Console.WriteLine("survivor: " + survivor.cachedName + " \"" + Language.GetString(survivor.displayNameToken) + "\" body " + survivor.bodyPrefab.name);
            Print("bodies", BodyCatalog.bodyPrefabs.Select(b => b.name));
            Print("masters", MasterCatalog.masterPrefabs.Select(m => m.name));
            // The variants of each skill slot's family are listed; a variant with an unlockable
            // shows that unlockable's name in brackets.
            foreach (GenericSkill skill in survivor.bodyPrefab.GetComponents<GenericSkill>())
            {
                Print("skill slot " + skill.skillName + " (" + skill.skillFamily.name + ")",
                    skill.skillFamily.variants.Select(v => v.skillDef.skillName + (v.unlockableDef ? " [" + v.unlockableDef.cachedName + "]" : "")));
            }
            // Inactive children are searched too, so a skin controller on an inactive model is
            // still found.
            Print("skins", survivor.bodyPrefab.GetComponentInChildren<ModelSkinController>(true).skins.Select(s => Language.GetString(s.nameToken)));
            Print("entity states", EntityStateCatalog.stateTypes.Select(t => t.Name));
            // Unnamed defs are dropped before the check that some loaded content pack lists the
            // def.
            Print("buffs", BuffCatalog.buffDefs.Where(b => b.name != null && BuffDefIsOwn(b)).Select(b => b.name));
            Print("projectiles", ProjectileCatalog.projectilePrefabs.Select(p => p.name));
            Print("unlockables", UnlockableCatalog.unlockableDefs.Select(u => u.cachedName));
            Print("achievements", AchievementManager.achievementDefs.Select(a => a.identifier + " -> " + a.unlockableRewardIdentifier));
            Print("artifacts", ArtifactCatalog.artifactDefs.Select(a => a.cachedName + " \"" + Language.GetString(a.nameToken) + "\""));
            // Only the count of tokens with that prefix is printed, not the tokens themselves.
            Console.WriteLine("tokens: " + Language.tokens.Count(t => t.Key.StartsWith("CALDAREX_HELLDIVER_")) + " CALDAREX_HELLDIVER_* tokens");

            CharacterBody body = GameHost.SpawnSurvivor();
            // SpawnSurvivor already steps five frames; thirty more at the default 0.02 s are 0.6 s
            // of game time before stats, stocks and states are read.
            GameHost.Step(30);
            Console.WriteLine("spawned body: " + body.name + ", health " + body.healthComponent.health + "/" + body.healthComponent.fullHealth
                + ", damage " + body.damage + ", armor " + body.armor + ", move speed " + body.moveSpeed);
            foreach (GenericSkill skill in body.GetComponents<GenericSkill>().Where(s => s.skillDef != null))
            {
                Console.WriteLine("  " + skill.skillName + ": " + skill.skillDef.skillName + " (stock " + skill.stock + "/" + skill.maxStock + ")");
            }
            foreach (EntityStateMachine machine in body.GetComponents<EntityStateMachine>())
            {
                Console.WriteLine("  machine " + machine.customName + ": " + (machine.state != null ? machine.state.GetType().Name : "none"));
            }
            // Distinct keeps one name per type, since a body can hold several skill slots and
            // state machines.
            Console.WriteLine("  components: " + string.Join(", ", body.GetComponents<MonoBehaviour>().Select(c => c.GetType().Name).Distinct()));
            return 0;
        }

        // The game's own buffs are in the catalog too; the plug-in's are the ones its content pack holds.
        private static bool BuffDefIsOwn(BuffDef def) => RoR2.ContentManagement.ContentManager.allLoadedContentPacks.Any(p => p.buffDefs.Contains(def));

        /// <summary>
        /// The names are turned into a list once so the count and the text agree: a and b print as
        /// what (2): a, b.
        /// </summary>
        private static void Print(string what, System.Collections.Generic.IEnumerable<string> names)
        {
            var list = names.ToList();
            Console.WriteLine(what + " (" + list.Count + "): " + string.Join(", ", list));
        }
    }
}
