/*
 * Holds what each mod needs at load time: state kept in the AppDomain under string keys, a warning
 * log, a gate on a mod's status, and a record of which mod provides each feature. SharedState lets
 * separate copies of these classes agree with each other. Get creates a value under a key on first
 * use, and FirstTime is true only for the first claim of a key.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Logging;

namespace LycansMods.Shared
{
    static class SharedState
    {
        // Every mod carries its own copy of these classes, so what they share lives in the AppDomain.
        internal static T Get<T>(string key) where T : class, new()
        {
            // A value of another type under the key is overwritten by a new T.
            if (AppDomain.CurrentDomain.GetData(key) is T value) return value;
            var created = new T();
            AppDomain.CurrentDomain.SetData(key, created);
            return created;
        }

        internal static bool FirstTime(string key)
        {
            if (AppDomain.CurrentDomain.GetData(key) != null) return false;
            AppDomain.CurrentDomain.SetData(key, true);
            return true;
        }
    }

    public static class Log
    {
        static ManualLogSource _source;

        public static void Use(ManualLogSource source) { _source = source; }

        /// <summary>
        /// Warnings sent before Use has been called are dropped.
        /// </summary>
        public static void Warning(string message) { _source?.LogWarning(message); }
    }

    public static class DevMode
    {
        public static bool Guard(BaseUnityPlugin plugin, string name, string status)
        {
            // Any status other than "stable", null included, loads only when LYCANS_DEV is exactly
            // "1".
            if (status == "stable" || Environment.GetEnvironmentVariable("LYCANS_DEV") == "1") return true;
            Log.Warning(name + " (" + status + ") n'est pas chargé : mode dev désactivé (LYCANS_DEV=1).");
            return false;
        }
    }

    public static class ModRegistry
    {
        public static void Register(string guid, string feature)
        {
            var providers = SharedState.Get<Dictionary<string, string>>("lycans.mods.registry.features");
            // The first guid to claim a feature keeps it; a different guid only causes a warning,
            // and the same guid again does nothing.
            if (!providers.TryGetValue(feature, out string other)) providers[feature] = guid;
            else if (other != guid) Log.Warning("[ModRegistry] " + feature + " est fourni par " + other + " et par " + guid + ".");
        }
    }
}
