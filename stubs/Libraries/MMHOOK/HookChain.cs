// Stand-in for MMHOOK's generated hook events (On.*): shared helper that builds a hook chain. Not MonoMod's code.
using System;

namespace On
{
    /// <summary>
    /// Builds the call chain for one hooked method: the method's own plain body is the innermost
    /// orig; each subscribed hook wraps the one before, so the last subscribed runs first.
    /// </summary>
    public static partial class HookChain
    {
        public static TOrig Wrap<TOrig, THook>(TOrig body, THook hooks, Func<THook, TOrig, TOrig> bind)
            where TOrig : Delegate
            where THook : Delegate
        {
            if (hooks == null) return body;
            TOrig current = body;
            foreach (Delegate hook in hooks.GetInvocationList())
            {
                current = bind((THook)hook, current);
            }
            return current;
        }
    }
}
