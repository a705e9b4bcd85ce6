// Stand-in for the CleanestHud plug-in: the event it raises once it has finished rearranging the HUD. Not CleanestHud's code.
using System;

namespace CleanestHud.HudChanges
{
    public static partial class HudStructure
    {
        public static event Action OnHudStructureEditsFinished;

        /// <summary>Host: CleanestHud has finished rearranging the HUD.</summary>
        public static void FinishHudStructureEdits()
        {
            OnHudStructureEditsFinished?.Invoke();
        }
    }
}
