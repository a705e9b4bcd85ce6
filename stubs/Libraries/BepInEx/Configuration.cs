// Stand-in for BepInEx.Configuration (ConfigFile, ConfigEntry, ConfigDescription, KeyboardShortcut): a small working config file. Not BepInEx's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BepInEx.Configuration
{
    /// <summary>Description text shown above a setting in the config file.</summary>
    public partial class ConfigDescription
    {
        public string Description { get; }

        /// <summary>
        /// A null description becomes an empty string here, while BepInEx's constructor throws
        /// ArgumentNullException. This stub also takes no acceptable-value range or tags, so a
        /// setting's value is never clamped.
        /// </summary>
        public ConfigDescription(string description)
        {
            Description = description ?? "";
        }
    }

    /// <summary>One bound setting, untyped view.</summary>
    public abstract partial class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; }
        public string Section { get; }
        public string Key { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public ConfigDescription Description { get; }

        public abstract object BoxedValue { get; set; }

        protected ConfigEntryBase(ConfigFile configFile, string section, string key, Type settingType, object defaultValue, ConfigDescription description)
        {
            ConfigFile = configFile;
            Section = section;
            Key = key;
            SettingType = settingType;
            DefaultValue = defaultValue;
            Description = description ?? new ConfigDescription("");
        }

        protected void OnSettingChanged()
        {
            ConfigFile.OnSettingChanged(this);
        }

        /// <summary>Text form written to the file.</summary>
        internal string GetSerializedValue() => ConfigFile.Serialize(BoxedValue, SettingType);

        /// <summary>Reads the text form; text that does not parse leaves the value as it is.</summary>
        internal void SetSerializedValue(string text)
        {
            if (ConfigFile.TryDeserialize(text, SettingType, out object value)) BoxedValue = value;
        }
    }

    /// <summary>One bound setting of type T.</summary>
    public sealed partial class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(ConfigFile configFile, string section, string key, T defaultValue, ConfigDescription description)
            : base(configFile, section, key, typeof(T), defaultValue, description)
        {
            value = defaultValue;
        }

        /// <summary>The file's value is the starting value, not a change.</summary>
        internal void SetInitial(T initial)
        {
            value = initial;
        }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                OnSettingChanged();
            }
        }

        public override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }
    }

    /// <summary>
    /// A plain-text settings file. Format (one file per plug-in):
    /// <code>
    /// [Section]
    ///
    /// ## description line(s)
    /// # Setting type: Single
    /// # Default value: 100
    /// Key = value
    /// </code>
    /// Lines starting with # are comments. Values found in the file are applied when their key is bound;
    /// values of keys nobody bound are kept and written back.
    /// </summary>
    public partial class ConfigFile
    {
        private readonly Dictionary<(string section, string key), ConfigEntryBase> entries = new Dictionary<(string, string), ConfigEntryBase>();
        private readonly Dictionary<(string section, string key), string> orphans = new Dictionary<(string, string), string>();

        public string ConfigFilePath { get; }

        /// <summary>Raised after any bound setting changed.</summary>
        public event EventHandler SettingChanged;

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            if (File.Exists(ConfigFilePath)) Reload();
            else if (saveOnInit) Save();
        }

        /// <summary>Reads the file; values of bound keys are replaced by the file's text.</summary>
        private void Reload()
        {
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                var id = (section, line.Substring(0, eq).Trim());
                string text = line.Substring(eq + 1).Trim();
                if (entries.TryGetValue(id, out ConfigEntryBase entry)) entry.SetSerializedValue(text);
                else orphans[id] = text;
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            var id = (section, key);
            if (entries.TryGetValue(id, out ConfigEntryBase existing))
            {
                return (ConfigEntry<T>)existing;
            }
            var entry = new ConfigEntry<T>(this, section, key, defaultValue, configDescription);
            entries[id] = entry;
            if (orphans.TryGetValue(id, out string text))
            {
                orphans.Remove(id);
                if (TryDeserialize(text, typeof(T), out object value)) entry.SetInitial((T)value);
            }
            // This stub saves on every new bind. BepInEx saves here only while SaveOnConfigSet is
            // true, which is its default.
            Save();
            return entry;
        }

        /// <summary>Writes every setting (bound and unbound) to the file.</summary>
        public void Save()
        {
            var sb = new StringBuilder();
            var sections = entries.Keys.Select(k => k.section).Concat(orphans.Keys.Select(k => k.section)).Distinct().OrderBy(s => s, StringComparer.Ordinal);
            foreach (string section in sections)
            {
                sb.Append('[').Append(section).Append("]\n");
                foreach (var pair in entries.Where(p => p.Key.section == section).OrderBy(p => p.Key.key, StringComparer.Ordinal))
                {
                    ConfigEntryBase e = pair.Value;
                    sb.Append('\n');
                    if (e.Description.Description.Length > 0)
                    {
                        foreach (string d in e.Description.Description.Split('\n')) sb.Append("## ").Append(d.TrimEnd('\r')).Append('\n');
                    }
                    sb.Append("# Setting type: ").Append(e.SettingType.Name).Append('\n');
                    sb.Append("# Default value: ").Append(Serialize(e.DefaultValue, e.SettingType)).Append('\n');
                    if (e.SettingType.IsEnum)
                    {
                        sb.Append("# Acceptable values: ").Append(string.Join(", ", Enum.GetNames(e.SettingType))).Append('\n');
                    }
                    sb.Append(e.Key).Append(" = ").Append(e.GetSerializedValue()).Append('\n');
                }
                foreach (var pair in orphans.Where(p => p.Key.section == section).OrderBy(p => p.Key.key, StringComparer.Ordinal))
                {
                    sb.Append('\n').Append(pair.Key.key).Append(" = ").Append(pair.Value).Append('\n');
                }
                sb.Append('\n');
            }
            string dir = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(ConfigFilePath, sb.ToString());
        }

        internal void OnSettingChanged(ConfigEntryBase entry)
        {
            // This stub raises the event with EventArgs.Empty and does not save the file. BepInEx
            // passes SettingChangedEventArgs naming the changed entry, then saves the file while
            // SaveOnConfigSet is true. Here a new Value reaches disk only on the next Save or
            // Bind.
            SettingChanged?.Invoke(this, EventArgs.Empty);
        }

        internal static string Serialize(object value, Type type)
        {
            if (value == null) return "";
            if (value is KeyboardShortcut shortcut) return shortcut.Serialize();
            if (value is bool b) return b ? "true" : "false";
            if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        internal static bool TryDeserialize(string text, Type type, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string)) value = text;
                else if (type == typeof(KeyboardShortcut)) value = KeyboardShortcut.Deserialize(text);
                else if (type.IsEnum) value = Enum.Parse(type, text, true);
                else value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException || ex is OverflowException)
            {
                return false;
            }
        }
    }

    /// <summary>A key with optional modifier keys; its text form in the file is "Main + Mod1 + Mod2".</summary>
    public partial struct KeyboardShortcut
    {
        private readonly KeyCode[] modifiers;

        public KeyCode MainKey { get; }
        public IEnumerable<KeyCode> Modifiers => modifiers ?? Array.Empty<KeyCode>();

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            MainKey = mainKey;
            this.modifiers = modifiers ?? Array.Empty<KeyCode>();
        }

        /// <summary>Text form "Main + Mod1 + Mod2".</summary>
        internal string Serialize()
        {
            return string.Join(" + ", new[] { MainKey }.Concat(Modifiers).Select(k => k.ToString()));
        }

        internal static KeyboardShortcut Deserialize(string text)
        {
            KeyCode[] keys = text.Split('+')
                .Select(s => s.Trim())
                .Where(s => s.Length > 0)
                .Select(s => (KeyCode)Enum.Parse(typeof(KeyCode), s, true))
                .ToArray();
            if (keys.Length == 0) return new KeyboardShortcut(KeyCode.None);
            return new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
        }
    }
}
