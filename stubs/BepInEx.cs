// Stand-in for BepInEx, the mod loader: the plugin attribute and base class, its log and its config file (in memory).
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The GUID and version are dropped in this stub, unlike BepInEx, whose attribute keeps
        /// them as GUID and Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version) { Name = name; }
        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; } = new ConfigFile();
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        readonly string _name;
        public ManualLogSource(string name) { _name = name; }
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{_name}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{_name}] {data}");
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// Entries are kept only in memory in this stub, unlike BepInEx, whose ConfigFile loads and
    /// saves a .cfg file on disk.
    /// </summary>
    public class ConfigFile
    {
        readonly Dictionary<string, object> _entries = new Dictionary<string, object>();

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        // The same section and key give the same entry back.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            if (!_entries.TryGetValue(section + "/" + key, out object entry))
                _entries[section + "/" + key] = entry = new ConfigEntry<T>(defaultValue, description.Range);
            return (ConfigEntry<T>)entry;
        }
    }

    public class ConfigEntry<T>
    {
        readonly AcceptableValueBase _range;
        T _value;
        internal ConfigEntry(T value, AcceptableValueBase range) { _range = range; Value = value; }
        public T Value { get => _value; set => _value = _range == null ? value : (T)_range.Clamp(value); }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase range = null) { Range = range; }
        public AcceptableValueBase Range { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        readonly T _min, _max;
        public AcceptableValueRange(T min, T max) { _min = min; _max = max; }
        public override object Clamp(object value) => _min.CompareTo(value) > 0 ? _min : _max.CompareTo(value) < 0 ? _max : value;
    }
}
