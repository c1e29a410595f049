// Stand-in for Unity's Localization package: the selected locale and one string table per locale and name.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    public class Locale
    {
        /// <summary>
        /// Built with a plain constructor in this stub, unlike Unity, where Locale is a
        /// ScriptableObject made through Locale.CreateLocale.
        /// </summary>
        public Locale(string code) { Identifier = new LocaleIdentifier { Code = code }; }
        public LocaleIdentifier Identifier { get; }
    }

    public struct LocaleIdentifier
    {
        public string Code;
    }
}

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        static Locale _selected;

        public static Locale SelectedLocale
        {
            get => _selected;
            set { _selected = value; SelectedLocaleChanged?.Invoke(value); }
        }

        public static event Action<Locale> SelectedLocaleChanged;
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
    }

    public class LocalizedStringDatabase
    {
        readonly Dictionary<string, StringTable> _tables = new Dictionary<string, StringTable>();

        // No table is loaded before a locale is selected.
        public StringTable GetTable(string name)
        {
            var locale = LocalizationSettings.SelectedLocale;
            if (locale == null) return null;
            string key = locale.Identifier.Code + "/" + name;
            if (!_tables.TryGetValue(key, out var table)) _tables[key] = table = new StringTable();
            return table;
        }

        // The tables come back as the game ships them, without what mods added.
        internal void Reload() => _tables.Clear();
    }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTable
    {
        readonly Dictionary<string, StringTableEntry> _entries = new Dictionary<string, StringTableEntry>();
        public StringTableEntry GetEntry(string key) => _entries.TryGetValue(key, out var entry) ? entry : null;
        public StringTableEntry AddEntry(string key, string value) => _entries[key] = new StringTableEntry { Value = value };
    }

    public class StringTableEntry
    {
        public string Value { get; set; }
    }
}
