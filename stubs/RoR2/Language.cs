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
        // path -> placeholder asset; the same path gives the same object back.
        public static readonly Dictionary<string, UnityEngine.Object> loaded = new Dictionary<string, UnityEngine.Object>();

        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            string key = typeof(T).FullName + ":" + path;
            if (loaded.TryGetValue(key, out UnityEngine.Object found))
            {
                return (T)found;
            }
            string name = path.Substring(path.LastIndexOf('/') + 1);
            UnityEngine.Object made;
            if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(UnityEngine.Object))
            {
                made = new GameObject(name);
            }
            else
            {
                made = (UnityEngine.Object)Activator.CreateInstance(typeof(T), true);
                made.name = name;
            }
            loaded[key] = made;
            return (T)made;
        }
    }

    public static partial class RoR2Application
    {
        public static event Action onLoad;

        public static bool loaded;

        // Host: call once after the plug-in's Awake to run everything waiting for the game's load.
        public static void RaiseOnLoad()
        {
            loaded = true;
            onLoad?.Invoke();
        }
    }
}
