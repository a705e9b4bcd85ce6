// The host example: plays BepInEx and the game, which are not on this machine, just far enough
// to start the plug-in the way the chainloader does and show what it registered.
using System;
using System.IO;
using BepInEx;
using HelldiversMod;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // BepInEx: the config folder, then the plug-in created on its own GameObject.
            string root = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "helldivers-host");
            Paths.ConfigPath = Path.Combine(root, "config");
            Directory.CreateDirectory(Paths.ConfigPath);
            Console.WriteLine("config folder: " + Paths.ConfigPath);

            var loader = new GameObject("BepInEx_Manager");
            loader.AddComponent<HelldiversPlugin>();

            // The game: collect the content packs, then finish loading.
            ContentManager.LoadContentPacks();
            RoR2Application.RaiseOnLoad();

            foreach (ContentPack pack in ContentManager.allLoadedContentPacks)
            {
                Console.WriteLine("content pack " + pack.identifier);
            }
            return 0;
        }
    }
}
