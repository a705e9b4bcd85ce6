/*
 * Registers one lifetime counter per Deed with RoR2's stat system and keeps each resulting StatDef
 * in a dictionary keyed by that deed. Each counter is a ULong that sums its records and starts at
 * 0. Init must run before For can return anything.
 */
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2.Stats;
using System.Collections.Generic;

namespace HelldiversMod.Survivors.Helldiver {
    /// <summary>The lifetime totals, one registered stat per deed.</summary>
    public static class HelldiversStats {
        private static readonly Dictionary<Deed, StatDef> totals = new Dictionary<Deed, StatDef>();

        public static void Init() {
            Total(Deed.Ignited, "EnemiesIgnited");
            Total(Deed.CloseKill, "CloseKills");
            Total(Deed.PunisherKill, "PunisherKills");
            Total(Deed.BleedingKill, "BleedingKills");
            Total(Deed.GrenadeThrown, "GrenadesThrown");
            Total(Deed.Fall, "Falls");
            Total(Deed.StratagemKill, "StratagemKills");
            Total(Deed.Stunned, "EnemiesStunned");
            Total(Deed.EagleCalled, "EaglesCalled");
            Total(Deed.RoundFired, "RoundsFired");
            Total(Deed.WeaponEmptied, "WeaponsEmptied");
            Total(Deed.WoundedKill, "WoundedKills");
        }

        /// <summary>
        /// The registered name is "talvoTia" followed by the given name. For example, Deed.Falls is
        /// registered as "talvoTiaFalls".
        /// </summary>
        private static void Total(Deed deed, string name) =>
            totals[deed] = StatDef.Register("talvoTia" + name, StatRecordType.Sum, StatDataType.ULong, 0, null);

        /// <summary>
        /// A deed that was never registered, or any deed before Init has run, gives null rather
        /// than throwing.
        /// </summary>
        public static StatDef For(Deed deed) {
            totals.TryGetValue(deed, out var stat);
            return stat;
        }
    }
}
