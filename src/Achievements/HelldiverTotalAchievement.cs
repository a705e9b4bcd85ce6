/*
 * Each subclass names a Deed, and statDef resolves it through HelldiversStats.For to the stat
 * whose lifetime total the milestone base tracks.
 */
using HelldiversMod.Survivors.Helldiver;
using RoR2.Achievements;
using RoR2.Stats;

namespace HelldiversMod.Survivors.Helldiver.Achievements
{
    // Lifetime total of the matching stat.
    public abstract class HelldiverTotalAchievement : BaseStatMilestoneAchievement
    {
        protected abstract Components.Deed deed { get; }
        public override StatDef statDef => HelldiversStats.For(deed);
    }
}
