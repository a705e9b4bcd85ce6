namespace HelldiversMod.Modules
{
    internal static class Tokens
    {
        /// <summary>The game's name token for an achievement id.</summary>
        public static string GetAchievementNameToken(string identifier)
        {
            return "ACHIEVEMENT_" + identifier.ToUpperInvariant() + "_NAME";
        }

        /// <summary>The game's description token for an achievement id.</summary>
        public static string GetAchievementDescriptionToken(string identifier)
        {
            return "ACHIEVEMENT_" + identifier.ToUpperInvariant() + "_DESCRIPTION";
        }
    }
}
