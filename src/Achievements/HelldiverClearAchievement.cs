using RoR2;
using RoR2.Achievements;

namespace HelldiversMod.Survivors.Helldiver.Achievements
{
    // Clear check: a won run at or above a difficulty, fired off the client game over.
    public abstract class HelldiverClearAchievement : HelldiverAchievement
    {
        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            // Listens only while the body requirement holds, and unsubscribes when it breaks, so
            // wins with other survivors never grant.
            Run.onClientGameOverGlobal += OnClientGameOver;
        }

        public override void OnBodyRequirementBroken()
        {
            Run.onClientGameOverGlobal -= OnClientGameOver;
            base.OnBodyRequirementBroken();
        }

        private void OnClientGameOver(Run run, RunReport report)
        {
            // Losses and non-win endings never qualify.
            if (!report.gameEnding || !report.gameEnding.isWin) return;
            DifficultyIndex index = report.ruleBook.FindDifficulty();
            DifficultyDef def = DifficultyCatalog.GetDifficultyDef(index);
            if (def == null) return;
            if (Qualifies(index, def)) Grant();
        }

        protected abstract bool Qualifies(DifficultyIndex index, DifficultyDef difficulty);

        protected static bool AtLeast(float helldiveRating, DifficultyIndex index, DifficultyDef difficulty)
        {
            // hard-mode tiers count by their scaling value
            if (difficulty.countsAsHardMode && difficulty.scalingValue >= helldiveRating) return true;
            // Inferno always counts
            if (difficulty.nameToken == "INFERNO_NAME") return true;
            // otherwise the Eclipse tiers
            return index >= DifficultyIndex.Eclipse1 && index <= DifficultyIndex.Eclipse8;
        }
    }
}
