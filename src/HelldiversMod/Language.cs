namespace HelldiversMod
{
    /// <summary>
    /// The plug-in's tokens go in through R2API's LanguageAPI; lookups are the game's. It sits in
    /// the HelldiversMod namespace so it stands in front of RoR2.Language in every file below it.
    /// </summary>
    internal static class Language
    {
        /// <summary>The base text of a token; an R2API overlay on top of it hides it until removed.</summary>
        public static void Add(string token, string text)
        {
            R2API.LanguageAPI.Add(token, text);
        }

        public static string GetString(string token)
        {
            return RoR2.Language.GetString(token);
        }

        public static string GetStringFormatted(string token, params object[] args)
        {
            return RoR2.Language.GetStringFormatted(token, args);
        }
    }
}
