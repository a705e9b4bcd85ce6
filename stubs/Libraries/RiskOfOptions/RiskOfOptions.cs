// Stand-in for the RiskOfOptions plug-in (settings menu): keeps the mod's icon, description and options. Not RiskOfOptions' code.
using System.Collections.Generic;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using UnityEngine;

namespace RiskOfOptions
{
    public static partial class ModSettingsManager
    {
        /// <summary>Every option added, in order.</summary>
        public static readonly List<BaseOption> Options = new List<BaseOption>();
        public static Sprite ModIcon;
        public static string ModDescription;

        /// <summary>
        /// A single static icon is kept for every caller here, whereas RiskOfOptions files the icon
        /// under the calling mod.
        /// </summary>
        public static void SetModIcon(Sprite iconSprite)
        {
            ModIcon = iconSprite;
        }

        public static void SetModDescription(string description)
        {
            ModDescription = description;
        }

        /// <summary>
        /// Options are only recorded in this list and no settings-menu row is built, unlike
        /// RiskOfOptions, which shows each added option in its mod settings panel.
        /// </summary>
        public static void AddOption(BaseOption option)
        {
            Options.Add(option);
        }
    }
}

namespace RiskOfOptions.OptionConfigs
{
    public partial class BaseOptionConfig
    {
        public bool restartRequired;
    }

    public partial class SliderConfig : BaseOptionConfig
    {
        public float min = 0f;
        public float max = 100f;
        public string formatString = "{0:0}";
    }
}

namespace RiskOfOptions.Options
{
    /// <summary>One settings-menu row bound to a config entry.</summary>
    public abstract partial class BaseOption
    {
        public ConfigEntryBase ConfigEntry { get; }
        public BaseOptionConfig Config { get; }

        protected BaseOption(ConfigEntryBase configEntry, BaseOptionConfig config)
        {
            ConfigEntry = configEntry;
            Config = config;
        }
    }

    /// <summary>Picks one value of an enum setting.</summary>
    public partial class ChoiceOption : BaseOption
    {
        public ChoiceOption(ConfigEntryBase configEntry) : base(configEntry, new BaseOptionConfig())
        {
        }
    }

    public partial class KeyBindOption : BaseOption
    {
        public KeyBindOption(ConfigEntry<KeyboardShortcut> configEntry) : base(configEntry, new BaseOptionConfig())
        {
        }
    }

    public partial class CheckBoxOption : BaseOption
    {
        public CheckBoxOption(ConfigEntry<bool> configEntry) : this(configEntry, false)
        {
        }

        public CheckBoxOption(ConfigEntry<bool> configEntry, bool restartRequired)
            : base(configEntry, new BaseOptionConfig { restartRequired = restartRequired })
        {
        }
    }

    public partial class SliderOption : BaseOption
    {
        public SliderOption(ConfigEntry<float> configEntry, SliderConfig config) : base(configEntry, config)
        {
        }
    }
}
