// Stand-in for the engine's keyboard Input and KeyCode: key states are set by the host (SetKey) and read by the plug-in, so its code runs. Not the engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        CapsLock = 301,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
    }

    public static partial class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressedThisFrame = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> releasedThisFrame = new HashSet<KeyCode>();

        /// <summary>Host side: press (true) or release (false) a key. A press counts for GetKeyDown
        /// during the next StandInLoop.Step; the key stays held until released.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                if (held.Add(key)) pressedThisFrame.Add(key);
            }
            else if (held.Remove(key))
            {
                releasedThisFrame.Add(key);
            }
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressedThisFrame.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return releasedThisFrame.Contains(key);
        }

        internal static void EndFrame()
        {
            pressedThisFrame.Clear();
            releasedThisFrame.Clear();
        }
    }
}
