// The start: BepInEx's part (the plugin loaded as a component on a GameObject) and the game's part, no more.
using System;
using LycansMod.CanMoveWhileGiant;
using UnityEngine;

var plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
new GameManager().Spawned();

void MoveBoth(string rule)
{
    var giant = new PlayerController();
    giant.PlayerEffectManager.Giant = true;
    var other = new PlayerController();
    giant.Move(5);
    other.Move(5);
    Console.WriteLine($"Rule {rule}, speed 5: the giant moved {giant.Moved}, the other player {other.Moved}.");
}

MoveBoth("off");
plugin.Config.Bind("Général", "Active", false, "").Value = true;
MoveBoth("on");

Console.WriteLine("The config panel, opened with F8:");
Engine.Press(KeyCode.F8);
Engine.Frame();
