/*
 * Lets each mod describe its settings for one shared in-game panel. RegisterMod adds a dictionary
 * for the mod to the shared list and returns a builder, which fills in the chapter, the wiki text
 * and the integer fields. The panel is installed once for all mods and toggles with F8. While it
 * is open, each OnGUI pass draws every registered mod. It reads values through the stored getters
 * and calls the setters only when the user changes a value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LycansMods.Shared
{
    public static class ModConfigRegistry
    {
        // Each mod and field is a dictionary of framework types, so the panel of any mod's copy can read it.
        internal static List<Dictionary<string, object>> Mods => SharedState.Get<List<Dictionary<string, object>>>("lycans.mods.config.mods");

        public static ModConfigBuilder RegisterMod(string name, Func<bool> isEnabled, Action<bool> setEnabled)
        {
            var mod = new Dictionary<string, object>
            {
                ["name"] = name,
                ["isEnabled"] = isEnabled,
                ["setEnabled"] = setEnabled,
                ["fields"] = new List<Dictionary<string, object>>()
            };
            // Mods show in the order they registered, and registering the same name twice shows it
            // twice.
            Mods.Add(mod);
            return new ModConfigBuilder(mod);
        }
    }

    public sealed class ModConfigBuilder
    {
        private readonly Dictionary<string, object> _mod;

        internal ModConfigBuilder(Dictionary<string, object> mod) { _mod = mod; }

        /// <summary>
        /// OnGUI reads "chapter", "chapterText" and "wiki" with the indexer, so each registered mod
        /// must call Chapter and Wiki before the panel is opened.
        /// </summary>
        public ModConfigBuilder Chapter(string id, string text)
        {
            _mod["chapter"] = id;
            _mod["chapterText"] = text;
            return this;
        }

        public ModConfigBuilder Wiki(string text)
        {
            _mod["wiki"] = text;
            return this;
        }

        public ModConfigBuilder AddInt(string label, Func<int> get, Action<int> set, int min, int max)
        {
            ((List<Dictionary<string, object>>)_mod["fields"]).Add(new Dictionary<string, object>
            {
                ["type"] = (int)ModConfigFieldType.Int,
                ["label"] = label,
                ["get"] = get,
                ["set"] = set,
                ["min"] = min,
                ["max"] = max
            });
            return this;
        }
    }

    public sealed class ModConfigPanel : MonoBehaviour
    {
        const KeyCode ToggleKey = KeyCode.F8;

        bool _open;

        public static void EnsureInstalled()
        {
            // Only the first caller across all mods creates the panel, so one F8 press toggles a
            // single panel.
            if (!SharedState.FirstTime("lycans.mods.config.panel")) return;
            var host = new GameObject("Lycans mods config");
            DontDestroyOnLoad(host);
            host.AddComponent<ModConfigPanel>();
        }

        void Update()
        {
            if (Input.GetKeyDown(ToggleKey)) _open = !_open;
        }

        void OnGUI()
        {
            if (!_open) return;
            foreach (var mod in ModConfigRegistry.Mods)
            {
                bool enabled = ((Func<bool>)mod["isEnabled"])();
                // Toggle returns the state after the click, and setEnabled is called only when
                // that state differs, with the flipped value.
                if (GUILayout.Toggle(enabled, (string)mod["name"]) != enabled) ((Action<bool>)mod["setEnabled"])(!enabled);
                GUILayout.Label(mod["chapter"] + " · " + mod["chapterText"]);
                GUILayout.Label((string)mod["wiki"]);
                foreach (var field in (List<Dictionary<string, object>>)mod["fields"])
                {
                    if ((int)field["type"] != (int)ModConfigFieldType.Int) continue;
                    int value = ((Func<int>)field["get"])();
                    GUILayout.Label(field["label"] + " : " + value);
                    // The slider gives a float, which is rounded to the nearest int (49.6 gives
                    // 50). set runs only if the result differs from the current value.
                    int dragged = (int)Math.Round(GUILayout.HorizontalSlider(value, (int)field["min"], (int)field["max"]));
                    if (dragged != value) ((Action<int>)field["set"])(dragged);
                }
            }
        }
    }
}
