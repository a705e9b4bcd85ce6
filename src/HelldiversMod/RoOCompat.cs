/*
 * Registers the mod's settings with the RiskOfOptions menu. SetIcon sets the mod icon when a
 * sprite is given. Init sets the description and adds one control per HelldiversConfig entry:
 * three volume sliders, a choice for dial input, a key bind for each quick key, and checkboxes for
 * the remaining flags. Each option wraps an existing config entry, so those entries have to exist
 * before Init runs.
 */
using BepInEx.Configuration;
using HelldiversMod.Survivors.Helldiver.Components;
using R2API;
using UnityEngine;
using HelldiversMod.Survivors.Helldiver;

namespace HelldiversMod
{
    internal static class RoOCompat
    {
        /// <summary>
        /// NoInlining keeps the RiskOfOptions call inside this method body, so that assembly is
        /// only needed when the method actually runs. A null sprite is skipped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        internal static void SetIcon(Sprite sprite) { if (sprite != null) RiskOfOptions.ModSettingsManager.SetModIcon(sprite); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        internal static void Init()
        {
            RiskOfOptions.ModSettingsManager.SetModDescription("Remember, altering the Super Earth Intended Experience is considered high treason...");

            AddVolume(HelldiversConfig.voiceVolume);
            AddVolume(HelldiversConfig.radioVolume);
            AddVolume(HelldiversConfig.podMusicVolume);

            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.ChoiceOption(HelldiversConfig.dialInput));
            foreach (var k in HelldiversConfig.quickKeys) RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.KeyBindOption(k));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.CheckBoxOption(HelldiversConfig.dialShowCodesAlways));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.CheckBoxOption(HelldiversConfig.customIntro, true));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.CheckBoxOption(HelldiversConfig.shoulderCamera));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.CheckBoxOption(HelldiversConfig.unlockEverything, true));
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.CheckBoxOption(HelldiversConfig.friendlyFireDisabled));
        }

        /// <summary>
        /// Sliders run from 0 to 100, and the format string hides decimals, so a stored 57.6 is
        /// shown as 58.
        /// </summary>
        private static void AddVolume(BepInEx.Configuration.ConfigEntry<float> entry)
        {
            RiskOfOptions.ModSettingsManager.AddOption(new RiskOfOptions.Options.SliderOption(entry, new RiskOfOptions.OptionConfigs.SliderConfig { min = 0f, max = 100f, formatString = "{0:0}" }));
        }
    }
}
