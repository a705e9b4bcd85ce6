using System.IO;
using Host;
using Xunit;

// The plug-in and the game stand-ins keep static state, as in the game: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HelldiversMod.Tests
{
    /// <summary>The plug-in started once per test process, as the game starts it.</summary>
    public static class Game
    {
        public static readonly string ConfigFolder = Path.Combine(Path.GetTempPath(), "helldivers-tests-" + System.Environment.ProcessId, "config");

        /// <summary>The optional plug-ins installed beside it.</summary>
        public static readonly string[] OtherPlugins = { "com.rune580.riskofoptions", "LordVGames.CleanestHud", "com.weliveinasociety.CustomEmotesAPI" };

        public static HelldiversPlugin Start()
        {
            // One seed for the engine's random numbers at each test's start, so a test's rolls start the same whatever ran before it.
            UnityEngine.Random.InitState(1);
            return GameHost.Start(ConfigFolder, OtherPlugins);
        }
    }
}
