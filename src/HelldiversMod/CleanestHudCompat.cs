namespace HelldiversMod
{
    /// <summary>
    /// CleanestHud support. Only touched when that plug-in is loaded; the call into it is kept
    /// out of inlining so its types load only when this method runs.
    /// </summary>
    internal static class CleanestHudCompat
    {
        /// <summary>Runs the callback each time CleanestHud has finished rearranging the HUD.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        internal static void OnStructureFinished(System.Action callback)
        {
            CleanestHud.HudChanges.HudStructure.OnHudStructureEditsFinished += callback;
        }
    }
}
