// Stand-in for the BepInEx plug-in loader (BaseUnityPlugin, PluginInfo, attributes, Chainloader, Paths): small working replacement. Not BepInEx's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    /// <summary>Marks the plug-in class with its id, name and version.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public partial class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    /// <summary>Declares another plug-in this one loads after (hard) or optionally uses (soft).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1,
            SoftDependency = 2
        }

        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }
    }

    /// <summary>What the loader knows about one loaded plug-in.</summary>
    public partial class PluginInfo
    {
        /// <summary>Full path of the plug-in's assembly file.</summary>
        public string Location { get; set; }
    }

    /// <summary>Folders the loader uses. The host may point ConfigPath elsewhere before creating plug-ins.</summary>
    public static partial class Paths
    {
        public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }

    /// <summary>
    /// Base of every plug-in. Created like any component (AddComponent); the constructor reads the
    /// [BepInPlugin] attribute, finds or adds the plug-in's entry in Chainloader.PluginInfos, opens
    /// its config file (Paths.ConfigPath/GUID.cfg) and makes its log source.
    /// </summary>
    public abstract partial class BaseUnityPlugin : MonoBehaviour
    {
        public PluginInfo Info { get; }
        public ConfigFile Config { get; }
        public ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin meta = GetType().GetCustomAttribute<BepInPlugin>();
            string guid = meta != null ? meta.GUID : GetType().FullName;
            string name = meta != null ? meta.Name : GetType().Name;

            if (!Bootstrap.Chainloader.PluginInfos.TryGetValue(guid, out PluginInfo info))
            {
                info = new PluginInfo { Location = GetType().Assembly.Location };
                Bootstrap.Chainloader.PluginInfos[guid] = info;
            }
            Info = info;
            Logger = new ManualLogSource(name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, guid + ".cfg"), true);
        }
    }
}

namespace BepInEx.Bootstrap
{
    /// <summary>The loader: every loaded plug-in by GUID.</summary>
    public static partial class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Logging
{
    /// <summary>A named log source; every line goes to the console.</summary>
    public partial class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        private void Log(string level, object data)
        {
            Console.WriteLine("[" + level + ": " + sourceName + "] " + data);
        }

        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);
    }
}
