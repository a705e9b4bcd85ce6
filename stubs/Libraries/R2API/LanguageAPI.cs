// Stand-in for R2API's LanguageAPI: tokens and overlays written into the game's language table. Not R2API's code.
using System.Collections.Generic;

namespace R2API
{
    /// <summary>
    /// Base tokens (Add) and overlays (AddOverlay) layered on top; the newest overlay holding a token wins.
    /// The text in effect for each touched token is written into RoR2.Language; removing an overlay puts
    /// the text underneath back.
    /// </summary>
    public static partial class LanguageAPI
    {
        private static readonly Dictionary<string, string> baseTokens = new Dictionary<string, string>();
        private static readonly List<LanguageOverlay> overlays = new List<LanguageOverlay>();

        public static void Add(string key, string value)
        {
            baseTokens[key] = value;
            Refresh(key);
        }

        public static LanguageOverlay AddOverlay(Dictionary<string, string> tokenDictionary)
        {
            var overlay = new LanguageOverlay(new Dictionary<string, string>(tokenDictionary));
            overlays.Add(overlay);
            foreach (string key in overlay.tokens.Keys) Refresh(key);
            return overlay;
        }

        private static void Refresh(string key)
        {
            for (int i = overlays.Count - 1; i >= 0; i--)
            {
                if (overlays[i].tokens.TryGetValue(key, out string text))
                {
                    global::RoR2.Language.SetModToken(key, text);
                    return;
                }
            }
            if (baseTokens.TryGetValue(key, out string baseText)) global::RoR2.Language.SetModToken(key, baseText);
            else global::RoR2.Language.RemoveModToken(key);
        }

        /// <summary>A set of token texts laid over the base ones until removed.</summary>
        public partial class LanguageOverlay
        {
            internal readonly Dictionary<string, string> tokens;

            internal LanguageOverlay(Dictionary<string, string> tokens)
            {
                this.tokens = tokens;
            }

            public void Remove()
            {
                if (!overlays.Remove(this)) return;
                foreach (string key in tokens.Keys) Refresh(key);
            }
        }
    }
}
