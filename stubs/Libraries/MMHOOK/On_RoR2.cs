// Stand-in for MMHOOK's On.RoR2.* hook events: each event keeps a hook chain that the game stand-in's method runs through Run_<Method>. Not MonoMod's code.
namespace On.RoR2
{
    public static partial class FriendlyFireManager
    {
        public delegate bool orig_ShouldDirectHitProceed(global::RoR2.HealthComponent victim, global::RoR2.TeamIndex attackerTeamIndex);
        public delegate bool hook_ShouldDirectHitProceed(orig_ShouldDirectHitProceed orig, global::RoR2.HealthComponent victim, global::RoR2.TeamIndex attackerTeamIndex);
        public static event hook_ShouldDirectHitProceed ShouldDirectHitProceed;

        /// <summary>
        /// Subscribing to these events patches nothing in this stub. A hook runs only when the game
        /// class's method passes its own body to Run_&lt;Method&gt;, which rebuilds the chain on
        /// each call. MMHOOK instead detours the game method itself as soon as a hook is added, so
        /// every call to that method goes through the hooks.
        /// </summary>
        public static bool Run_ShouldDirectHitProceed(orig_ShouldDirectHitProceed body, global::RoR2.HealthComponent victim, global::RoR2.TeamIndex attackerTeamIndex)
            => HookChain.Wrap(body, ShouldDirectHitProceed, (h, next) => (v, t) => h(next, v, t))(victim, attackerTeamIndex);

        public delegate bool orig_ShouldSplashHitProceed(global::RoR2.HealthComponent victim, global::RoR2.TeamIndex attackerTeamIndex);
        public delegate bool hook_ShouldSplashHitProceed(orig_ShouldSplashHitProceed orig, global::RoR2.HealthComponent victim, global::RoR2.TeamIndex attackerTeamIndex);
        public static event hook_ShouldSplashHitProceed ShouldSplashHitProceed;

        public static bool Run_ShouldSplashHitProceed(orig_ShouldSplashHitProceed body, global::RoR2.HealthComponent victim, global::RoR2.TeamIndex attackerTeamIndex)
            => HookChain.Wrap(body, ShouldSplashHitProceed, (h, next) => (v, t) => h(next, v, t))(victim, attackerTeamIndex);
    }

    public static partial class GenericSkill
    {
        public delegate void orig_ApplyAmmoPack(global::RoR2.GenericSkill self);
        public delegate void hook_ApplyAmmoPack(orig_ApplyAmmoPack orig, global::RoR2.GenericSkill self);
        public static event hook_ApplyAmmoPack ApplyAmmoPack;

        public static void Run_ApplyAmmoPack(orig_ApplyAmmoPack body, global::RoR2.GenericSkill self)
            => HookChain.Wrap(body, ApplyAmmoPack, (h, next) => s => h(next, s))(self);

        public delegate bool orig_CanExecute(global::RoR2.GenericSkill self);
        public delegate bool hook_CanExecute(orig_CanExecute orig, global::RoR2.GenericSkill self);
        public static event hook_CanExecute CanExecute;

        public static bool Run_CanExecute(orig_CanExecute body, global::RoR2.GenericSkill self)
            => HookChain.Wrap(body, CanExecute, (h, next) => s => h(next, s))(self);
    }

    public static partial class EscapeSequenceController
    {
        public delegate void orig_SetCountdownTime(global::RoR2.EscapeSequenceController self, double secondsRemaining);
        public delegate void hook_SetCountdownTime(orig_SetCountdownTime orig, global::RoR2.EscapeSequenceController self, double secondsRemaining);
        public static event hook_SetCountdownTime SetCountdownTime;

        public static void Run_SetCountdownTime(orig_SetCountdownTime body, global::RoR2.EscapeSequenceController self, double secondsRemaining)
            => HookChain.Wrap(body, SetCountdownTime, (h, next) => (s, t) => h(next, s, t))(self, secondsRemaining);
    }

    public static partial class HoldoutZoneController
    {
        public delegate void orig_Awake(global::RoR2.HoldoutZoneController self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.HoldoutZoneController self);
        public static event hook_Awake Awake;

        public static void Run_Awake(orig_Awake body, global::RoR2.HoldoutZoneController self)
            => HookChain.Wrap(body, Awake, (h, next) => s => h(next, s))(self);
    }

    public static partial class RagdollController
    {
        public delegate void orig_BeginRagdoll(global::RoR2.RagdollController self, global::UnityEngine.Vector3 force);
        public delegate void hook_BeginRagdoll(orig_BeginRagdoll orig, global::RoR2.RagdollController self, global::UnityEngine.Vector3 force);
        public static event hook_BeginRagdoll BeginRagdoll;

        public static void Run_BeginRagdoll(orig_BeginRagdoll body, global::RoR2.RagdollController self, global::UnityEngine.Vector3 force)
            => HookChain.Wrap(body, BeginRagdoll, (h, next) => (s, f) => h(next, s, f))(self, force);
    }

    public static partial class PlayerCharacterMasterController
    {
        public delegate void orig_Update(global::RoR2.PlayerCharacterMasterController self);
        public delegate void hook_Update(orig_Update orig, global::RoR2.PlayerCharacterMasterController self);
        public static event hook_Update Update;

        public static void Run_Update(orig_Update body, global::RoR2.PlayerCharacterMasterController self)
            => HookChain.Wrap(body, Update, (h, next) => s => h(next, s))(self);
    }

    public static partial class GenericPickupController
    {
        public delegate void orig_AttemptGrant(global::RoR2.GenericPickupController self, global::RoR2.CharacterBody body);
        public delegate void hook_AttemptGrant(orig_AttemptGrant orig, global::RoR2.GenericPickupController self, global::RoR2.CharacterBody body);
        public static event hook_AttemptGrant AttemptGrant;

        public static void Run_AttemptGrant(orig_AttemptGrant body, global::RoR2.GenericPickupController self, global::RoR2.CharacterBody grantee)
            => HookChain.Wrap(body, AttemptGrant, (h, next) => (s, b) => h(next, s, b))(self, grantee);
    }

    public static partial class PingerController
    {
        public delegate void orig_SetCurrentPing(global::RoR2.PingerController self, global::RoR2.PingerController.PingInfo newPingInfo);
        public delegate void hook_SetCurrentPing(orig_SetCurrentPing orig, global::RoR2.PingerController self, global::RoR2.PingerController.PingInfo newPingInfo);
        public static event hook_SetCurrentPing SetCurrentPing;

        public static void Run_SetCurrentPing(orig_SetCurrentPing body, global::RoR2.PingerController self, global::RoR2.PingerController.PingInfo newPingInfo)
            => HookChain.Wrap(body, SetCurrentPing, (h, next) => (s, p) => h(next, s, p))(self, newPingInfo);
    }

    public static partial class SetStateOnHurt
    {
        public delegate void orig_OnTakeDamageServer(global::RoR2.SetStateOnHurt self, global::RoR2.DamageReport damageReport);
        public delegate void hook_OnTakeDamageServer(orig_OnTakeDamageServer orig, global::RoR2.SetStateOnHurt self, global::RoR2.DamageReport damageReport);
        public static event hook_OnTakeDamageServer OnTakeDamageServer;

        public static void Run_OnTakeDamageServer(orig_OnTakeDamageServer body, global::RoR2.SetStateOnHurt self, global::RoR2.DamageReport damageReport)
            => HookChain.Wrap(body, OnTakeDamageServer, (h, next) => (s, r) => h(next, s, r))(self, damageReport);

        public delegate void orig_SetStun(global::RoR2.SetStateOnHurt self, float duration);
        public delegate void hook_SetStun(orig_SetStun orig, global::RoR2.SetStateOnHurt self, float duration);
        public static event hook_SetStun SetStun;

        public static void Run_SetStun(orig_SetStun body, global::RoR2.SetStateOnHurt self, float duration)
            => HookChain.Wrap(body, SetStun, (h, next) => (s, d) => h(next, s, d))(self, duration);
    }
}

namespace On.RoR2.UI
{
    public static partial class HUD
    {
        public delegate void orig_Awake(global::RoR2.UI.HUD self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.UI.HUD self);
        public static event hook_Awake Awake;

        public static void Run_Awake(orig_Awake body, global::RoR2.UI.HUD self)
            => HookChain.Wrap(body, Awake, (h, next) => s => h(next, s))(self);
    }

    public static partial class LoadoutPanelController
    {
        public delegate void orig_Rebuild(global::RoR2.UI.LoadoutPanelController self);
        public delegate void hook_Rebuild(orig_Rebuild orig, global::RoR2.UI.LoadoutPanelController self);
        public static event hook_Rebuild Rebuild;

        public static void Run_Rebuild(orig_Rebuild body, global::RoR2.UI.LoadoutPanelController self)
            => HookChain.Wrap(body, Rebuild, (h, next) => s => h(next, s))(self);
    }

    public static partial class CharacterSelectController
    {
        public delegate void orig_ClientSetReady(global::RoR2.UI.CharacterSelectController self);
        public delegate void hook_ClientSetReady(orig_ClientSetReady orig, global::RoR2.UI.CharacterSelectController self);
        public static event hook_ClientSetReady ClientSetReady;

        public static void Run_ClientSetReady(orig_ClientSetReady body, global::RoR2.UI.CharacterSelectController self)
            => HookChain.Wrap(body, ClientSetReady, (h, next) => s => h(next, s))(self);
    }
}
