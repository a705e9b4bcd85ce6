/*
 * Registers ten Helldiver achievements, each tied by its attribute to one unlockable. Three build
 * on the clear base and only supply Qualifies, which that base calls with the difficulty of a won
 * run. The other seven build on the lifetime-total base: each names a Deed, which the base turns
 * into a stat, and a Requirement count that the stat must reach.
 */
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;

namespace HelldiversMod.Survivors.Helldiver.Achievements
{
    /// <summary>
    /// AtLeast(3f) passes a hard-mode difficulty whose scaling value is at least 3, the Inferno
    /// difficulty matched by its name token, or any Eclipse tier from 1 to 8. A hard-mode tier
    /// scaling at 2.5 fails unless it is one of the latter two.
    /// </summary>
    [RegisterAchievement("CALDAREX_HELLDIVER_ACH_DECORATEDVETERAN", "CALDAREX_HELLDIVER_UNLOCK_SKIN_DP00", null, 10)]
    public class DecoratedVeteranAchievement : HelldiverClearAchievement
    {
        protected override bool Qualifies(DifficultyIndex index, DifficultyDef difficulty) => AtLeast(3f, index, difficulty);
    }

    /// <summary>
    /// The Inferno and Eclipse paths in AtLeast ignore the threshold, so those clears qualify
    /// either way. Only a plain hard-mode tier is held to 3.5, so one scaling at exactly 3.0 passes
    /// only while TyphoonLoaded() is false.
    /// </summary>
    [RegisterAchievement("CALDAREX_HELLDIVER_ACH_HEROOFSUPEREARTH", "CALDAREX_HELLDIVER_UNLOCK_SKIN_GOLDEAGLE", null, 10)]
    public class HeroOfSuperEarthAchievement : HelldiverClearAchievement
    {
        // with Typhoon loaded the clear needs a 3.5 scaling, otherwise 3.0
        protected override bool Qualifies(DifficultyIndex index, DifficultyDef difficulty)
            => AtLeast(HelldiversUnlockables.TyphoonLoaded() ? 3.5f : 3f, index, difficulty);
    }

    /// <summary>
    /// TrueDemocracy.Active is read only when the won run is reported, so it must still be true at
    /// game over. The difficulty rule is the same as the 3.0 clear.
    /// </summary>
    [RegisterAchievement("CALDAREX_HELLDIVER_ACH_BRASCHTACTICS", "CALDAREX_HELLDIVER_UNLOCK_BRASCH", null, 10)]
    public class BraschTacticsAchievement : HelldiverClearAchievement
    {
        protected override bool Qualifies(DifficultyIndex index, DifficultyDef difficulty) => TrueDemocracy.Active && AtLeast(3f, index, difficulty);
    }

    /// <summary>
    /// The seven total achievements below differ only in the Deed they count and in the Requirement
    /// value their stat must reach.
    /// </summary>
    [RegisterAchievement("CALDAREX_HELLDIVER_ACH_FIREDISCIPLINE", "CALDAREX_HELLDIVER_UNLOCK_COYOTE", null, 3)]
    public class FireDisciplineAchievement : HelldiverTotalAchievement
    {
        protected override Deed deed => Deed.Ignited;
        public override ulong statRequirement => Requirement.ignites;
    }

    [RegisterAchievement("CALDAREX_HELLDIVER_ACH_POINTBLANKDIPLOMACY", "CALDAREX_HELLDIVER_UNLOCK_PUNISHER", null, 3)]
    public class PointBlankDiplomacyAchievement : HelldiverTotalAchievement
    {
        protected override Deed deed => Deed.CloseKill;
        public override ulong statRequirement => Requirement.closeKills;
    }

    [RegisterAchievement("CALDAREX_HELLDIVER_ACH_BUCKSHOTBUDGET", "CALDAREX_HELLDIVER_UNLOCK_BREAKER", null, 3)]
    public class BuckshotBudgetAchievement : HelldiverTotalAchievement
    {
        protected override Deed deed => Deed.PunisherKill;
        public override ulong statRequirement => Requirement.punisherKills;
    }

    [RegisterAchievement("CALDAREX_HELLDIVER_ACH_DOYOUBLEED", "CALDAREX_HELLDIVER_UNLOCK_DOMINATOR", null, 3)]
    public class DoYouBleedAchievement : HelldiverTotalAchievement
    {
        protected override Deed deed => Deed.BleedingKill;
        public override ulong statRequirement => Requirement.bleedingKills;
    }

    [RegisterAchievement("CALDAREX_HELLDIVER_ACH_HOTBOX", "CALDAREX_HELLDIVER_UNLOCK_SMOKEGRENADE", null, 3)]
    public class HotboxAchievement : HelldiverTotalAchievement
    {
        protected override Deed deed => Deed.GrenadeThrown;
        public override ulong statRequirement => Requirement.grenades;
    }

    [RegisterAchievement("CALDAREX_HELLDIVER_ACH_GRAVITYCOMPLAINT", "CALDAREX_HELLDIVER_UNLOCK_JUMPPACK", null, 3)]
    public class GravityComplaintAchievement : HelldiverTotalAchievement
    {
        protected override Deed deed => Deed.Fall;
        public override ulong statRequirement => Requirement.falls;
    }

    [RegisterAchievement("CALDAREX_HELLDIVER_ACH_WHOLEBATTERY", "CALDAREX_HELLDIVER_UNLOCK_ORBITAL120MM", null, 3)]
    public class WholeBatteryAchievement : HelldiverTotalAchievement
    {
        protected override Deed deed => Deed.StratagemKill;
        public override ulong statRequirement => Requirement.stratagemKills;
    }
}
