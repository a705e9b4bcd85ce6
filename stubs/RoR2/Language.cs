// Stand-in for the game's RoR2 API (Language, LegacyResourcesAPI, RoR2Application): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public partial class Language
    {
        // Token -> text. R2API's LanguageAPI (stand-in) writes the text in effect here.
        public static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        public static void SetModToken(string token, string text)
        {
            tokens[token] = text;
        }

        public static void RemoveModToken(string token)
        {
            tokens.Remove(token);
        }

        public static string GetString(string token)
        {
            if (token == null)
            {
                return null;
            }
            return tokens.TryGetValue(token, out string s) ? s : token;
        }

        public static string GetStringFormatted(string token, params object[] args)
        {
            return string.Format(GetString(token), args);
        }
    }

    public static partial class LegacyResourcesAPI
    {
        // The game's resources are missing art: the placeholders in Stubs' game-assets.txt (a blank
        // object of the type for a path not listed there). The same path gives the same object back.
        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            UnityEngine.Object own = GameContentDef(path, typeof(T));
            if (own)
            {
                return (T)own;
            }
            return (T)PlaceholderAssets.Game.Load(path, typeof(T));
        }
    }

    public static partial class RoR2Application
    {
        public static event Action onLoad;

        public static bool loaded;

        // Host: call once after ContentManager.LoadContentPacks: fills the catalogs (InitCatalogs,
        // unless the host already did) and runs everything waiting for the game's load.
        public static void RaiseOnLoad()
        {
            if (!catalogsInitialized)
            {
                InitCatalogs();
            }
            loaded = true;
            onLoad?.Invoke();
        }
    }
}
