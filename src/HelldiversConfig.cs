/*
 * binds user settings in four config sections and mirrors them into HelldiversStaticValues, which
 * the rest of the mod reads. Init binds every entry, sets the unlock flag, then calls Apply; after
 * that, any setting change reruns Apply, refreshes voice volume and the dial hud, and saves the
 * file. the risk of options menu is wired up only when that plugin is loaded.
 */
using BepInEx.Configuration;
using HelldiversMod.Survivors.Helldiver.Components;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver
{
    // settings screen via risk of options. runs without it.
    public static class HelldiversConfig
    {
        public static ConfigEntry<float> voiceVolume;
        public static ConfigEntry<float> radioVolume;
        public static ConfigEntry<float> podMusicVolume;
        public static ConfigEntry<bool> unlockEverything;
        public static ConfigEntry<DialInput> dialInput;
        /// <summary>
        /// one entry per stratagem slot; the array length is fixed by StratagemSlots.Count, and
        /// Init fills every index before Apply reads them.
        /// </summary>
        public static ConfigEntry<KeyboardShortcut>[] quickKeys = new ConfigEntry<KeyboardShortcut>[StratagemSlots.Count];
        public static ConfigEntry<bool> dialShowCodesAlways;
        public static ConfigEntry<bool> customIntro;
        public static ConfigEntry<bool> shoulderCamera;
        public static ConfigEntry<bool> friendlyFireDisabled;

        /// <summary>
        /// section names that group the entries in the config file.
        /// </summary>
        private const string Audio = "Audio";
        private const string Controls = "Controls";
        private const string Display = "Display";
        private const string Gameplay = "Gameplay";

        public static void Init(ConfigFile cfg)
        {
            voiceVolume = cfg.Bind(Audio, "Voice Line Volume", 100f,
                "Helldiver voicelines. Set 0 to disable.");
            radioVolume = cfg.Bind(Audio, "Radio Voice Volume", 100f,
                "Volume of Eagle One and Mission Control over the radio. Set 0 to disable.");
            podMusicVolume = cfg.Bind(Audio, "Pod Music Volume", 100f,
                "Hellpod speakers. Set 0 to disable.");

            dialInput = cfg.Bind(Controls, "Dial Input", DialInput.QuickKeys,
                "How a stratagem is picked while the uplink is open. " +
                "QuickKeys: 1-4 by default, arrow keys also function for dialing. " +
                "Arrow keys: Arrow keys will dial. " +
                "Movement keys: HD2 PC default, uses your movement keys to dial.");
            // defaults are the number row keys 1 to 4, picked by slot index, so slot 1 defaults to
            // Alpha1 and slot 4 to Alpha4.
            KeyCode[] defaultKeys = { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4 };
            for (int i = 0; i < quickKeys.Length; i++)
            {
                quickKeys[i] = cfg.Bind(Controls, "Quick Key " + (i + 1), new KeyboardShortcut(defaultKeys[i]),
                    "Picks stratagem slot " + (i + 1) + " while the uplink is open, in QuickKeys.");
            }
            dialShowCodesAlways = cfg.Bind(Controls, "Always Show Codes", false,
                "Show each slot's arrow code even while the panel is closed.");

            customIntro = cfg.Bind(Display, "Super Earth Intro Cutscene", true,
                "Toggles the modded intro cutscene.");
            shoulderCamera = cfg.Bind(Display, "Over The Shoulder Camera", false,
                "A closer camera over the right shoulder.");

            unlockEverything = cfg.Bind(Gameplay, "Unlock Everything", false,
                "Opens every unlock without earning it. " +
                "Achievements can still be earned. Takes effect after a restart.");
            friendlyFireDisabled = cfg.Bind(Gameplay, "Disable Friendly Fire", false,
                "When true, Orbitals, Eagle strikes, and the mortar sentry no longer deal friendly fire damage. " +
                "Ignored when the Artifact of True Democracy is activated.");

            // the gates run before config init; set here, not in apply
            HelldiversUnlockables.unlockEverything = unlockEverything.Value;

            // Apply reads every entry, so it can only run after all the Bind calls; it skips
            // unlockEverything, so changing that setting in game leaves HelldiversUnlockables
            // untouched until the next launch.
            Apply();

            // fires when any entry changes, so every value is reapplied, not just the changed one;
            // Save then writes the new values to disk.
            cfg.SettingChanged += (sender, args) =>
            {
                Apply();
                HelldiverVoice.ApplyVolume();
                StratagemDialHud.NotifyConfigChanged();
                cfg.Save();
            };

            // looks for the risk of options plugin by its guid; RoOCompat is only called when that
            // plugin is present.
            if (BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("com.rune580.riskofoptions"))
            {
                RoOCompat.Init();
            }
        }

        /// <summary>
        /// a volume of 0 or below turns its sound off while the raw value is still stored, so voice
        /// volume 0 sets voiceLinesEnabled to false. quick keys are copied slot by slot into the
        /// same index.
        /// </summary>
        private static void Apply()
        {
            HelldiversStaticValues.voiceVolume = voiceVolume.Value;
            HelldiversStaticValues.voiceLinesEnabled = voiceVolume.Value > 0;
            HelldiversStaticValues.radioVolume = radioVolume.Value;
            HelldiversStaticValues.radioVoicesEnabled = radioVolume.Value > 0;
            HelldiversStaticValues.podMusicVolume = podMusicVolume.Value;
            HelldiversStaticValues.podMusicEnabled = podMusicVolume.Value > 0;
            HelldiversStaticValues.dialInput = dialInput.Value;
            for (int i = 0; i < quickKeys.Length; i++)
            {
                HelldiversStaticValues.quickKeys[i] = quickKeys[i].Value;
            }
            HelldiversStaticValues.dialShowCodesAlways = dialShowCodesAlways.Value;
            HelldiversStaticValues.customIntroEnabled = customIntro.Value;
            // the camera is set on every apply, even when this value did not change.
            ShoulderCamera.Set(shoulderCamera.Value);
            HelldiversStaticValues.friendlyFireDisabled = friendlyFireDisabled.Value;
        }
    }
}
