/*
 * Checks the shared pieces against the game classes: the dev-mode gate, the victory and vote
 * pipelines, step ordering in HookPipeline, and translations reaching the localization tables. All
 * tests share one process state, so steps registered in one test stay registered for the next. A
 * test that changes a global setting puts it back at its end.
 */
using System;
using System.Collections.Generic;
using LycansMods.Shared;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Xunit;

// The game, the stand-ins and the AppDomain are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SharedTests
{
    [Fact]
    public void GuardLoadsStableModsAndOthersOnlyInDevMode()
    {
        Assert.True(DevMode.Guard(null, "m", "stable"));
        Assert.False(DevMode.Guard(null, "m", "beta"));
        Environment.SetEnvironmentVariable("LYCANS_DEV", "1");
        // Reset in finally, so a failing assertion does not leave dev mode on for the other tests.
        try { Assert.True(DevMode.Guard(null, "m", "beta")); }
        finally { Environment.SetEnvironmentVariable("LYCANS_DEV", null); }
    }

    [Fact]
    public void VictoryStepsRunUntilOneDecides()
    {
        GameManager.State = new GameState { Current = GameState.EGameState.MEETING };
        new GameManager { Score = 4, MaxScore = 9 }.Spawned();
        VictoryContext seen = null;
        bool lateRan = false;
        VictoryRules.Decide(10, "a", ctx => { seen = ctx; return VictoryDecision.NoOpinion; });
        // Only a NoOpinion step ran, so Run gives 0; the next lines show the context took its
        // score and MEETING state from the spawned GameManager.
        Assert.Equal(0, VictoryRules.Run(true, 2, 5));
        Assert.True(seen.FromScore && seen.IsMeeting);
        Assert.Equal((2, 5, 4, 9), (seen.WolvesAlive, seen.OthersAlive, seen.Score, seen.MaxScore));
        VictoryRules.Decide(30, "c", ctx => { lateRan = true; return VictoryDecision.Wolves; });
        VictoryRules.Decide(20, "b", ctx => VictoryDecision.Village);
        // Priority 20 runs before 30 and decides Village, which Run reports as 2, so the step at
        // 30 never runs.
        Assert.Equal(2, VictoryRules.Run(false, 1, 1));
        Assert.False(lateRan);
    }

    [Fact]
    public void VoteStepsShareWeightsAndCancel()
    {
        var voter = new PlayerController { Ref = new PlayerRef { PlayerId = 7 } };
        var other = new PlayerController { Ref = new PlayerRef { PlayerId = 8 } };
        var seen = new List<object>();
        // The second SetWeight replaces the first, and the assertions show that a voter with no
        // weight set reads as 1.
        VoteRules.Before(0, "a", ctx => { ctx.SetWeight(voter, 3); ctx.SetWeight(voter, 2); ctx.Cancel = true; });
        VoteRules.After(0, "b", ctx => seen.AddRange(new object[] { ctx.GetWeight(voter), ctx.GetWeight(other), ctx.Cancel, ctx.Eliminated }));
        var data = VoteRules.NewData();
        HookPipeline.RunBefore(VoteRules.Method, data);
        HookPipeline.RunAfter(VoteRules.Method, data);
        data["eliminated"] = other;
        HookPipeline.RunAfter(VoteRules.Method, data);
        // The After step ran both times even though the Before step cancelled, and it saw the
        // eliminated player only after it was set.
        Assert.Equal(new object[] { 2, 1, true, null, 2, 1, true, other }, seen);
    }

    [Fact]
    public void StepsRunByPriorityThenRegistrationAndSurviveAThrowingStep()
    {
        var order = new List<string>();
        void Add(int priority, string owner) => HookPipeline.Register("test", priority, owner, HookPhase.Before, _ => order.Add(owner));
        Add(5, "second");
        // Traced through Register, the list ends as thrower, first, second, third, last, because
        // each step goes before the first higher priority; the thrower's failure is only logged.
        HookPipeline.Register("test", 1, "thrower", HookPhase.Before, _ => throw new InvalidOperationException());
        Add(9, "last");
        Add(5, "third");
        Add(1, "first");
        HookPipeline.RunBefore("test", new Dictionary<string, object> { ["cancel"] = HookPipeline.False });
        Assert.Equal(new[] { "first", "second", "third", "last" }, order);
    }

    [Fact]
    public void TranslationsReachTheSelectedLocaleTable()
    {
        string Table(string key) => LocalizationSettings.StringDatabase.GetTable("UI Text").GetEntry(key)?.Value;
        LocalizationSettings.SelectedLocale = new Locale("fr-FR");
        Translations.Add("k", "Salut", "Hi");
        // Get and the "UI Text" table of the selected fr-FR locale both give the French text.
        Assert.Equal(("Salut", "Salut"), (Translations.Get("k"), Table("k")));
        Assert.Equal("Bonjour", Translations.Text("Bonjour", "Hello"));
        Assert.Equal("nope", Translations.Get("nope"));

        Translations.SetLanguage("de");
        // Forcing "de" gives the English text, even in the fr-FR table.
        Assert.Equal(("Hi", "Hi"), (Translations.Get("k"), Table("k")));
        string saved = null;
        Translations.PublishLanguageSetting("fr", v => saved = v);
        // Publishing the setting applies "fr" without calling the save callback; the next
        // SetLanguage is what reports "it" to it.
        Assert.Equal(("Salut", null), (Translations.Get("k"), saved));
        Translations.SetLanguage("it");
        Assert.Equal(("it", "Hi", "Ciao"), (saved, Table("k"), Translations.Text("Salut", "Hi", it: "Ciao")));

        LocalizationSettings.SelectedLocale = new Locale("en");
        Assert.Equal("Hi", Table("k"));
        new GameManager().Spawned();
        // Spawned clears the tables, yet the entry reads "Hi" again afterwards.
        Assert.Equal("Hi", Table("k"));
        // Puts the language back for later tests.
        Translations.SetLanguage("auto");
    }
}
