using BepInEx.Logging;

namespace HelldiversMod
{
    /// <summary>The plug-in's log, written through the logger BepInEx gives the plug-in.</summary>
    internal static class Log
    {
        private static ManualLogSource logSource;

        internal static void Init(ManualLogSource source)
        {
            logSource = source;
        }

        internal static void Warning(object data) => logSource?.LogWarning(data);
        internal static void Error(object data) => logSource?.LogError(data);
    }
}
