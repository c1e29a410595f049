/*
 * Keeps a process-wide translation store and language choice, and publishes hook adapters for
 * victory checks and vote resolution, plus one plugin that uses them. Translations holds its
 * entries and settings in AppDomain data slots. Each text is picked for the current language,
 * falling back to English and then French. Entries are pushed into Unity's "UI Text" string table
 * when they are added, when the language or locale changes, and when the GameManager spawns.
 * VictoryRules and VoteRules hand a string-keyed dictionary to HookPipeline steps through typed
 * context wrappers. The giant plugin plugs into the movement and can-move rules to let giant
 * players move at reduced speed.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using LycansMods.Shared;

namespace LycansMods.Shared
{
    /// <summary>
    /// State lives in AppDomain data slots named by the constants below, not in static fields, so
    /// any code in the process that reads the same keys shares one store, one language choice and
    /// one install flag.
    /// </summary>
    public static class Translations
    {
        /// <summary>
        /// Changing a key string starts a separate, empty store under the new slot.
        /// </summary>
        const string EntriesKey = "lycans.mods.translations.entries6";
        const string InstalledKey = "lycans.mods.translations.installed6";

        /// <summary>
        /// Index order is the contract: position i here matches argument position i of Add and Text
        /// and slot i of each stored array; LanguageNames lines up by the same index.
        /// </summary>
        public static readonly string[] Languages = { "fr", "en", "de", "es", "tr", "it" };
        public static readonly string[] LanguageNames = { "Français", "English", "Deutsch", "Español", "Türkçe", "Italiano" };

        /// <summary>
        /// OverrideKey holds the chosen language code or "auto"; SetterKey holds a callback used to
        /// persist that choice.
        /// </summary>
        const string OverrideKey = "lycans.mods.translations.language";
        const string SetterKey = "lycans.mods.translations.languagesetter";

        // Donne les six traductions d'une clé : français, anglais, allemand, espagnol, turc, italien.
        public static void Add(string key, string fr, string en, string de = null, string es = null, string tr = null, string it = null)
        {
            // Adding the same key again replaces all six texts; null slots are handled later by
            // the fallback in Pick.
            Entries()[key] = new[] { fr, en, de, es, tr, it };
            // Hooks are installed before the push so later locale changes and spawns also refresh
            // this entry.
            EnsureInstalled();
            TryPush();
        }

        // Traduction effective d'une clé selon la langue du jeu. Clé inconnue -> la clé elle-même.
        public static string Get(string key)
        {
            // Returns the key itself when it is unknown, so a missing entry shows as its key.
            if (!Entries().TryGetValue(key, out string[] texts)) return key;
            return Pick(texts);
        }

        // Texte visible choisi selon la langue du jeu, même repli qu'une clé de traduction.
        public static string Text(string fr, string en, string de = null, string es = null, string tr = null, string it = null)
        {
            return Pick(new[] { fr, en, de, es, tr, it });
        }

        /// <summary>
        /// Assumes at least two slots, which every caller provides by building six-element arrays.
        /// Example: Language "de" with {"Bonjour","Hello",null,...} gives index 2, null, then
        /// "Hello"; if English is also empty it returns French, even if that is empty.
        /// </summary>
        static string Pick(string[] texts)
        {
            // Language always yields a member of Languages, so index falls in 0..5.
            int index = Array.IndexOf(Languages, Language);
            string text = index >= 0 && index < texts.Length ? texts[index] : null;
            if (string.IsNullOrEmpty(text)) text = texts[1];
            return string.IsNullOrEmpty(text) ? texts[0] : text;
        }

        public static bool IsFrench()
        {
            return Language == "fr";
        }

        // Réglage de langue stocké dans le domaine de l'application.
        public static string Choice => AppDomain.CurrentDomain.GetData(OverrideKey) as string ?? "auto";

        // Langue effective : le réglage, sinon la langue du jeu, sinon la langue du système.
        public static string Language
        {
            // A valid stored choice wins; "auto" or any unknown string falls through. The game
            // locale only decides French, so a game set to "de-DE" with an English system gives
            // "en", and an "fr-CA" locale gives "fr".
            get
            {
                string choice = Choice;
                if (Array.IndexOf(Languages, choice) >= 0) return choice;
                if (GameLocale().StartsWith("fr", StringComparison.OrdinalIgnoreCase)) return "fr";
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.German: return "de";
                    case SystemLanguage.Spanish: return "es";
                    case SystemLanguage.Turkish: return "tr";
                    case SystemLanguage.Italian: return "it";
                    default: return "en";
                }
            }
        }

        // Change la langue et la pousse aux tables Unity tout de suite.
        public static void SetLanguage(string choice)
        {
            // Null or empty becomes "auto"; an unlisted code is stored as given and then acts like
            // "auto" in Language.
            AppDomain.CurrentDomain.SetData(OverrideKey, string.IsNullOrEmpty(choice) ? "auto" : choice);
            (AppDomain.CurrentDomain.GetData(SetterKey) as Action<string>)?.Invoke(Choice);
            // Re-picks every entry so table values follow the new language immediately.
            TryPush();
        }

        /// <summary>
        /// Stores the initial value and save callback without calling the callback, unlike
        /// SetLanguage, which invokes it.
        /// </summary>
        public static void PublishLanguageSetting(string initial, Action<string> save)
        {
            AppDomain.CurrentDomain.SetData(SetterKey, save);
            AppDomain.CurrentDomain.SetData(OverrideKey, string.IsNullOrEmpty(initial) ? "auto" : initial);
            TryPush();
        }

        static string GameLocale()
        {
            // Any failure or a missing locale yields "", so Language still works before
            // localization is ready.
            try { return LocalizationSettings.SelectedLocale?.Identifier.Code ?? ""; } catch { return ""; }
        }

        // On repousse nos entrées à chaque changement de langue et à chaque apparition du GameManager.
        static void EnsureInstalled()
        {
            // The AppDomain flag ensures the two subscriptions below are made once per process,
            // however many callers use Add.
            if (AppDomain.CurrentDomain.GetData(InstalledKey) != null) return;
            AppDomain.CurrentDomain.SetData(InstalledKey, true);
            LocalizationSettings.SelectedLocaleChanged += _ => TryPush();
            // orig runs first, so the push happens after the game's own spawn logic.
            On.GameManager.Spawned += (orig, self) => { orig(self); TryPush(); };
        }

        static void TryPush()
        {
            try
            {
                // If this throws before localization is ready, a warning is logged and the entries
                // stay stored for the next trigger.
                var table = LocalizationSettings.StringDatabase.GetTable("UI Text");
                if (table == null) return;
                foreach (var pair in Entries())
                {
                    string text = Pick(pair.Value);
                    var entry = table.GetEntry(pair.Key);
                    // Existing entries are overwritten in place; missing keys are added.
                    if (entry != null) entry.Value = text; else table.AddEntry(pair.Key, text);
                }
            }
            catch (Exception e)
            {
                Log.Warning("[Translations] Table « UI Text » pas encore prête : " + e.Message);
            }
        }

        static Dictionary<string, string[]> Entries()
        {
            // A slot holding anything other than this dictionary type is replaced by a new empty
            // store.
            if (AppDomain.CurrentDomain.GetData(EntriesKey) is Dictionary<string, string[]> entries) return entries;
            var created = new Dictionary<string, string[]>();
            AppDomain.CurrentDomain.SetData(EntriesKey, created);
            return created;
        }
    }
}
namespace LycansMods.Shared
{
    /// <summary>
    /// A view over the dictionary built by VictoryRules.Run; the casts throw if a key is missing or
    /// holds another type.
    /// </summary>
    public sealed class VictoryContext
    {
        private readonly IDictionary<string, object> _data;

        internal VictoryContext(IDictionary<string, object> data) { _data = data; }

        public bool FromScore => (bool)_data["fromScore"];

        // Bilan des camps : loups vivants, et les autres joueurs vivants.
        public int WolvesAlive => (int)_data["wolves"];
        public int OthersAlive => (int)_data["others"];

        // True tant que le vote est ouvert.
        public bool IsMeeting => GameManager.State != null && GameManager.State.Current == GameState.EGameState.MEETING;

        /// <summary>
        /// Read from the live GameManager, not from the data dictionary.
        /// </summary>
        public int Score => GameManager.Instance.Score;
        public int MaxScore => GameManager.Instance.MaxScore;
    }

    public static class VictoryRules
    {
        public const string Method = "GameManager.CheckForEndGame";

        const string DecisionKey = "decision";

        /// <summary>
        /// The step gets a fresh context each time. NoOpinion leaves the data untouched; any other
        /// decision is written and the cancel flag is set.
        /// </summary>
        public static void Decide(int priority, string owner, Func<VictoryContext, VictoryDecision> step)
        {
            HookPipeline.Register(Method, priority, owner, HookPhase.Before, data =>
            {
                VictoryDecision decision = step(new VictoryContext(data));
                if (decision == VictoryDecision.NoOpinion) return;
                // The enum value indexes Boxed, so Village (2) stores the boxed 2.
                data[DecisionKey] = Boxed[(int)decision];
                data["cancel"] = HookPipeline.True;
            });
        }

        // Valeurs boxées réutilisées, une par décision.
        static readonly object[] Boxed = { 0, 1, 2, 3 };

        /// <summary>
        /// Returns the VictoryDecision as an int: 0 when no step decided, or for example 3 when a
        /// step returned Wolves.
        /// </summary>
        public static int Run(bool fromScore, int wolvesAlive, int othersAlive)
        {
            var data = new Dictionary<string, object>
            {
                ["fromScore"] = fromScore,
                ["wolves"] = wolvesAlive,
                ["others"] = othersAlive,
                [DecisionKey] = Boxed[0],
                ["cancel"] = HookPipeline.False
            };
            // Only the before phase runs here; the result is whatever decision the data holds
            // afterwards.
            HookPipeline.RunBefore(Method, data);
            return (int)data[DecisionKey];
        }
    }

    /// <summary>
    /// Weights are keyed by PlayerId inside the shared "weights" dictionary.
    /// </summary>
    public sealed class VoteContext
    {
        private readonly IDictionary<string, object> _data;

        internal VoteContext(IDictionary<string, object> data) { _data = data; }

        Dictionary<int, int> Weights => (Dictionary<int, int>)_data["weights"];

        public int GetWeight(PlayerController voter)
        {
            // A voter without an entry counts as 1; after SetWeight(v, 3) it returns 3.
            return Weights.TryGetValue(voter.Ref.PlayerId, out int weight) ? weight : 1;
        }

        public void SetWeight(PlayerController voter, int weight)
        {
            Weights[voter.Ref.PlayerId] = weight;
        }

        // Null si personne n'a été éliminé.
        public PlayerController Eliminated => _data.TryGetValue("eliminated", out object value) ? (PlayerController)value : null;

        /// <summary>
        /// Both directions go through HookPipeline helpers so the stored value keeps the pipeline's
        /// own representation.
        /// </summary>
        public bool Cancel
        {
            get => HookPipeline.IsCancelled(_data);
            set => _data["cancel"] = HookPipeline.Box(value);
        }
    }

    public static class VoteRules
    {
        public const string Method = "GameManager.EndVote";

        public static void Before(int priority, string owner, Action<VoteContext> step)
        {
            HookPipeline.Register(Method, priority, owner, HookPhase.Before, data => step(new VoteContext(data)));
        }

        public static void After(int priority, string owner, Action<VoteContext> step)
        {
            HookPipeline.Register(Method, priority, owner, HookPhase.After, data => step(new VoteContext(data)));
        }

        /// <summary>
        /// Starts with no weights and cancel false; "eliminated" is absent, so Eliminated reads
        /// null until something sets it.
        /// </summary>
        public static IDictionary<string, object> NewData()
        {
            return new Dictionary<string, object>
            {
                ["weights"] = new Dictionary<int, int>(),
                ["cancel"] = HookPipeline.False
            };
        }
    }
}
namespace LycansMod.CanMoveWhileGiant
{
    [BepInPlugin(Guid, Name, Version)]
    public class Plugin : BaseUnityPlugin
    {
        public const string Guid = "lycans.canmove-giant";
        public const string Name = "Lycans Can Move While Giant";
        public const string Version = "1.0.1";
        public const string Status = "stable";

        private const int Priority = 100;
        private const int CanMovePriority = 100;

        private ConfigEntry<bool> _enabled;
        private ConfigEntry<int> _speedDebuff;

        /// <summary>
        /// The logger is attached first; if the DevMode guard fails, Awake returns before any
        /// config is bound or any rule is registered.
        /// </summary>
        private void Awake()
        {
            Log.Use(Logger);
            if (!DevMode.Guard(this, Name, Status)) return;

            _enabled = Config.Bind("Général", "Active", false,
                "Désactivé par défaut, comme dans l'ancien modpack.");
            // Values are limited to 0–100, so the speed multiplier stays between 0 and 1.
            _speedDebuff = Config.Bind("Général", "DebuffVitessePourcent", 30,
                new ConfigDescription("Réduction de vitesse (%) pendant qu'on est Géant et qu'on bouge.",
                    new AcceptableValueRange<int>(0, 100)));

            ModRegistry.Register(Guid, "canmove:giant");
            ModConfigRegistry.RegisterMod(Name, () => _enabled.Value, v => _enabled.Value = v)
                .Chapter("rules",
                    "On peut se déplacer sous l'effet Géant, plus lentement.")
                .Wiki("<b>Règle</b> · <b>Difficulté :</b> moyenne\nSous l'effet <b>Géant</b>, on peut <b>se déplacer lentement</b> (vitesse réglable) au lieu de rester figé.")
                .AddInt("Débuff de vitesse (%)",
                    () => _speedDebuff.Value, v => _speedDebuff.Value = v, 0, 100);
            ModConfigPanel.EnsureInstalled();

            CanMoveRules.Decide(Priority, Name, OnCanMove);
            // Scales the speed in place, so it combines with other movement steps by
            // multiplication.
            MovementRules.Before(Priority, Name, ctx => ctx.Speed *= GetMultiplier(ctx.Player));

            Logger.LogInfo(Name + " " + Version + " chargé.");
        }

        private CanMoveDecision OnCanMove(PlayerController self)
        {
            // Abstains when disabled or not giant, leaving the decision to other steps.
            if (!_enabled.Value || !self.PlayerEffectManager.Giant) return CanMoveDecision.NoOpinion;
            return CanMoveDecision.Allow;
        }

        private float GetMultiplier(PlayerController player)
        {
            // Example: a debuff of 30 gives 1 - 0.3 = 0.7; 100 stops movement; 0 leaves speed
            // unchanged.
            if (_enabled.Value && player.PlayerEffectManager.Giant)
                return 1f - (_speedDebuff.Value / 100f);
            return 1f;
        }
    }
}
namespace LycansMod.CanMoveWhileGiant
{
    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "LycansMod.CanMoveWhileGiant";
        public const string PLUGIN_NAME = "LycansMod.CanMoveWhileGiant";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}
namespace LycansMods.Shared
{
    /// <summary>
    /// NoOpinion (0) is the abstain value.
    /// </summary>
    public enum CanMoveDecision
    {
        NoOpinion,
        Allow,
        Deny
    }

    /// <summary>
    /// The numeric values 0–3 index VictoryRules.Boxed and are what VictoryRules.Run returns, so
    /// reordering them changes results.
    /// </summary>
    public enum VictoryDecision
    {
        NoOpinion,
        Continue,
        Village,
        Wolves
    }

    public enum HookPhase
    {
        Before,
        After
    }

    /// <summary>
    /// Values follow declaration order from 0 to 13; inserting a member shifts every later value.
    /// </summary>
    public enum ExtendedRole
    {
        Villager,
        Alchemist,
        Hunter,
        Wolf,
        Porcupines,
        Knight,
        Alpha,
        Snake,
        LittleGirl,
        Rat,
        None,
        Maire,
        BigWolf,
        Chef
    }
}
namespace LycansMods.Shared
{
    public enum ModConfigFieldType
    {
        Bool,
        Int,
        Float,
        Choice
    }
}
namespace LycansMods.Shared
{
    /// <summary>
    /// Empty is value 0 and therefore the default of an unset field.
    /// </summary>
    public enum ProposalStatus
    {
        Empty,
        PendingHost,
        Voting,
        Accepted,
        Rejected
    }
}
