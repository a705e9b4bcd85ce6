/*
 * Holds the fixed target counts for the Helldiver's lifetime totals and related goals. The ulong
 * values share the ULong data type of the counters registered in HelldiversStats. The float values
 * cover goals that have no counter in that file.
 */
namespace HelldiversMod.Survivors.Helldiver {
    public static class Requirement {
        public static readonly ulong ignites = 40;
        public static readonly ulong closeKills = 25;
        public static readonly ulong punisherKills = 100;
        public static readonly ulong bleedingKills = 30;
        public static readonly ulong grenades = 30;
        public static readonly ulong falls = 15;
        public static readonly ulong stratagemKills = 50;
        public static readonly ulong stuns = 100;
        public static readonly ulong eagles = 15;
        public static readonly ulong rounds = 5000;
        public static readonly ulong weaponsEmptied = 5;
        public static readonly ulong woundedKills = 100;

        /// <summary>
        /// From here on the targets are floats rather than ulongs, even though each of them is a
        /// whole number.
        /// </summary>
        public static readonly float healed = 3f;
        public static readonly float strikeKills = 8f;
        public static readonly float orbitalsOnBoss = 5f;
        public static readonly float sentryKills = 150f;
        public static readonly float sentries = 20f;
        public static readonly float oneSentryKills = 25f;
        public static readonly float shieldLost = 1000f;
    }
}
