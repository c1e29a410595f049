/*
 * Drives the CanMoveWhileGiant plugin end to end. Its settings are written through the config,
 * then a giant and an ordinary player each move, and the distances show whether the rule let the
 * giant move and how much it slowed him. The panel test presses F8, reads the drawn lines, and
 * feeds a toggle click and a slider value back through Engine.
 */
using BepInEx.Configuration;
using LycansMod.CanMoveWhileGiant;
using UnityEngine;
using Xunit;

public class PluginTests
{
    // AppDomain state lasts for the whole run, so the plugin is loaded once, as BepInEx would.
    static readonly Plugin Plugin = new GameObject("BepInEx").AddComponent<Plugin>();

    static ConfigEntry<T> Setting<T>(string key, T value)
    {
        // Bind gives back the same entry for the same section and key, so setting Value here
        // changes the entry the plugin bound.
        var entry = Plugin.Config.Bind("Général", key, value, "");
        entry.Value = value;
        return entry;
    }

    static (float Giant, float Other) MoveBoth(float speed)
    {
        var giant = new PlayerController();
        giant.PlayerEffectManager.Giant = true;
        var other = new PlayerController();
        giant.Move(speed);
        other.Move(speed);
        return (giant.Moved, other.Moved);
    }

    [Fact]
    public void AGiantMovesSlowerOnlyWhileTheRuleIsOn()
    {
        Setting("Active", false);
        Setting("DebuffVitessePourcent", 30);
        // With the rule off, the giant cannot move at all, while the other player covers the full
        // 5.
        Assert.Equal((0f, 5f), MoveBoth(5));
        Setting("Active", true);
        // With a 30 percent debuff, the giant moves 5 × 0.7 = 3.5 and the other player still moves
        // 5.
        Assert.Equal((3.5f, 5f), MoveBoth(5));
        Setting("DebuffVitessePourcent", 100);
        // A 100 percent debuff leaves the giant at 0.
        Assert.Equal((0f, 5f), MoveBoth(5));
    }

    [Fact]
    public void ThePanelShowsTheModAndChangesItsSettings()
    {
        var active = Setting("Active", false);
        var debuff = Setting("DebuffVitessePourcent", 30);
        Engine.Press(KeyCode.F8);
        Engine.Frame();
        Assert.Contains("[ ] " + Plugin.Name, Engine.Screen);
        Assert.Contains(Engine.Screen, line => line.StartsWith("rules · On peut se déplacer"));
        Assert.Contains(Engine.Screen, line => line.StartsWith("<b>Règle</b>"));
        Assert.Contains("Débuff de vitesse (%) : 30", Engine.Screen);

        Engine.Next[Engine.Screen.IndexOf("[ ] " + Plugin.Name)] = true;
        Engine.Next[Engine.Screen.FindIndex(line => line.Contains("|--30--|"))] = 50f;
        Engine.Frame();
        Assert.True(active.Value);
        Assert.Equal(50, debuff.Value);
        // The slider's 50 percent now halves the giant's 5 to 2.5.
        Assert.Equal(2.5f, MoveBoth(5).Giant);
    }
}
