using BepInEx.Configuration;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace HelldiversMod.Modules
{
    internal static class Config
    {
        /// <summary>
        /// True while a text field (chat, console) has the focus, so hotkeys don't fire while the
        /// player types.
        /// </summary>
        public static bool Typing()
        {
            EventSystem eventSystem = EventSystem.current;
            GameObject selected = eventSystem != null ? eventSystem.currentSelectedGameObject : null;
            return selected != null && selected.GetComponent<TMP_InputField>() != null;
        }

        /// <summary>
        /// True on the frame the shortcut's main key goes down while all its modifiers are held.
        /// </summary>
        public static bool GetKeyPressed(KeyboardShortcut entry)
        {
            if (entry.MainKey == KeyCode.None) return false;
            foreach (KeyCode modifier in entry.Modifiers)
            {
                if (!Input.GetKey(modifier)) return false;
            }
            return Input.GetKeyDown(entry.MainKey);
        }
    }
}
