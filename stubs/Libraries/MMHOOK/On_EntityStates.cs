// Stand-in for MMHOOK's On.EntityStates.* hook events: each event keeps a hook chain that the game stand-in's method runs through Run_<Method>. Not MonoMod's code.
namespace On.EntityStates.AI
{
    public static partial class BaseAIState
    {
        public delegate void orig_AimAt(global::EntityStates.AI.BaseAIState self, ref global::RoR2.CharacterAI.BaseAI.BodyInputs dest, global::RoR2.CharacterAI.BaseAI.Target aimTarget);
        public delegate void hook_AimAt(orig_AimAt orig, global::EntityStates.AI.BaseAIState self, ref global::RoR2.CharacterAI.BaseAI.BodyInputs dest, global::RoR2.CharacterAI.BaseAI.Target aimTarget);
        public static event hook_AimAt AimAt;

        public static void Run_AimAt(orig_AimAt body, global::EntityStates.AI.BaseAIState self, ref global::RoR2.CharacterAI.BaseAI.BodyInputs dest, global::RoR2.CharacterAI.BaseAI.Target aimTarget)
            => HookChain.Wrap(body, AimAt, (h, next) =>
                (global::EntityStates.AI.BaseAIState s, ref global::RoR2.CharacterAI.BaseAI.BodyInputs d, global::RoR2.CharacterAI.BaseAI.Target t) => h(next, s, ref d, t))(self, ref dest, aimTarget);
    }
}
