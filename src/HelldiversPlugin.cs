using BepInEx;
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2.UI;

namespace HelldiversMod
{
    // Optional plug-ins: each is used only where the code finds it in Chainloader.PluginInfos.
    [BepInDependency("com.rune580.riskofoptions", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("com.weliveinasociety.CustomEmotesAPI", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("Lordryn.CleanestHud", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("LordVGames.CleanestHud", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInPlugin(MODUID, MODNAME, MODVERSION)]
    public class HelldiversPlugin : BaseUnityPlugin
    {
        // The author and mod name follow the token prefix, CALDAREX_HELLDIVER_.
        public const string MODUID = "com.Caldarex.HelldiversMod";
        public const string MODNAME = "HelldiversMod";
        public const string MODVERSION = "1.0.0";

        /// <summary>The running plug-in; its Info.Location is where the asset bundle sits.</summary>
        public static HelldiversPlugin instance;

        private void Awake()
        {
            instance = this;

            Log.Init(Logger);

            // First: the survivor's build reads the unlock and static settings this binds.
            HelldiversConfig.Init(Config);

            // The sound events (Play_*) live in the plug-in's sound bank beside its dll.
            AkSoundEngine.LoadBank(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Info.Location), "HelldiversBank.bnk"), out _);

            // Lifetime stats exist before any achievement reads them.
            HelldiversStats.Init();
            TrueDemocracy.Init();

            // Network messages are registered before anything can send them.
            ProjectileLandedNet.Init();
            StratagemHeroNet.Init();
            HelldiverVoice.Init();
            HelldiverVoice.RegisterSoundEvents();

            new HelldiversSurvivor().Initialize();

            HelldiversAssets.HookAmmoPacks();
            ServiceRecord.Init();
            SkillGate.Init();
            StratagemDialer.Init();

            // The dial widget lives on the HUD. It is added as each HUD wakes, so every HUD holds
            // it; StratagemDialHud's own handler binds it to the target's dialer.
            On.RoR2.UI.HUD.Awake += AddDialHud;
            StratagemDialHud.Init();
            StratagemLoadoutRows.Init();

            // Builds and registers a networked prefab, so it runs before the content pack is
            // handed over.
            StratagemHeroInteractable.Init();
            MissionControlRadio.Init();
            EmoteSync.Init();

            // The intro reads the destroyer prefab, so the sky comes first.
            SuperDestroyerSky.Init();
            IntroSwap.Init();
            RescueShipSwap.Init();
            RagdollControlBoneFix.Init();

            new ContentPacks().Initialize();
        }

        private static void AddDialHud(On.RoR2.UI.HUD.orig_Awake orig, HUD hud)
        {
            orig(hud);
            if (hud.GetComponent<StratagemDialHud>() == null)
            {
                hud.gameObject.AddComponent<StratagemDialHud>();
            }
        }
    }
}
