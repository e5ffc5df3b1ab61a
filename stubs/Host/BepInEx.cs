// Stand-in for the BepInEx loader (BepInEx, BepInEx.Logging, BepInEx.Configuration): the plugin
// attribute and base class, a console logger, a .cfg file that is read and written, and the folders;
// plus the one member of the loader's Harmony build that Lib.Harmony lacks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }

        public string GUID { get; }

        public string Name { get; }
    }

    public static class Paths
    {
        // Set by whoever plays the loader.
        public static string PluginPath { get; set; }

        public static string ConfigPath { get; set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }

        public ConfigFile Config { get; }

        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _sourceName;

        public ManualLogSource(string sourceName)
        {
            _sourceName = sourceName;
        }

        public void LogInfo(object data) => Log("Info", data);

        public void LogWarning(object data) => Log("Warning", data);

        public void LogError(object data) => Log("Error", data);

        // Each line goes to the console with its level, as the loader's console shows it.
        private void Log(string level, object data) => Console.WriteLine("[" + level.PadRight(7) + ":" + _sourceName + "] " + data);
    }
}

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        internal string Section;
        internal string Key;
        internal string Description;

        internal abstract string ValueText { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }

        internal override string ValueText => Value is bool b ? (b ? "true" : "false") : Convert.ToString(Value, CultureInfo.InvariantCulture);
    }

    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
        }

        public string ConfigFilePath { get; }

        /// <summary>The value comes from the file when it holds this section and key, read now; else the default.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Section = section, Key = key, Description = description, Value = defaultValue };
            string text = ReadValue(section, key);
            if (text != null)
            {
                try
                {
                    entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    // A value that does not parse keeps the default.
                }
            }
            _entries.Add(entry);
            return entry;
        }

        /// <summary>Writes every bound entry under its [Section]: the description as ## lines, then Key = Value.</summary>
        public void Save()
        {
            var sb = new StringBuilder();
            foreach (IGrouping<string, ConfigEntryBase> section in _entries.GroupBy(e => e.Section))
            {
                sb.Append('[').Append(section.Key).AppendLine("]");
                foreach (ConfigEntryBase entry in section)
                {
                    sb.AppendLine();
                    foreach (string line in entry.Description.Split('\n'))
                    {
                        sb.Append("## ").AppendLine(line);
                    }
                    sb.Append(entry.Key).Append(" = ").AppendLine(entry.ValueText);
                }
                sb.AppendLine();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, sb.ToString());
        }

        private string ReadValue(string section, string key)
        {
            if (!File.Exists(ConfigFilePath))
            {
                return null;
            }
            string current = null;
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2);
                }
                else if (current == section && !line.StartsWith("#") && eq > 0 && line.Substring(0, eq).Trim() == key)
                {
                    return line.Substring(eq + 1).Trim();
                }
            }
            return null;
        }
    }
}

namespace HarmonyLib
{
    public static class HarmonyUnpatchSelf
    {
        // The loader's Harmony build has UnpatchSelf; over Lib.Harmony it removes the patches of this Id.
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
