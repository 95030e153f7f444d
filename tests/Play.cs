using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game through the start as a fresh launch on a fresh device, and reads what it shows.
/// </summary>
internal static class Play
{
    /// <summary>A new launch: saved settings from <paramref name="device"/>, then the intro.</summary>
    internal static void Launch(Action device = null, bool seenAds = true)
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        FacebookSceneClient.isPostAfterLogin = false;
        AdMob.Reset();
        GoogleIAB.Reset();
        FacebookAndroid.Reset();
        UnityEngine.Random.seed = 3;
        Commands.Server?.ClearScores();
        if (seenAds) PlayerPrefs.SetString("Advertise", "{\"1\":\"1\",\"2\":\"1\"}");
        device?.Invoke();
        Relaunch();
    }

    /// <summary>The next launch on the same device: the saved settings stay.</summary>
    internal static void Relaunch()
    {
        Engine.Reset();
        Setting.adShowed = false;
        GameManager.isFirstRun = true;
        Commands.Launch();
        Wait(3);
    }

    internal static void Run(params string[] lines)
    {
        foreach (string line in lines) Commands.Run(line);
        Assert.Empty(Engine.Errors);
    }

    internal static void Wait(float seconds) { Run("wait " + seconds); }

    /// <summary>Runs the game until the condition holds; fails after the given game time.</summary>
    internal static void Until(Func<bool> condition, float seconds, float step = 0.5f)
    {
        for (float t = 0; !condition(); t += step)
        {
            Assert.True(t < seconds, "not reached in " + seconds + " s");
            Wait(step);
        }
    }

    internal static bool Click(string name) { return Commands.Click(name); }

    /// <summary>From the play menu to the race, with the car the shop has selected.</summary>
    internal static void Race()
    {
        Run("click ButtonPlay", "wait 2", "click ButtonShopPlay", "wait 3");
        Assert.Equal("Endless", Application.loadedLevelName);
    }

    /// <summary>Steers into the barrier until the race is over.</summary>
    internal static void CrashOut()
    {
        Run("tilt 1");
        Until(() => Shown("GameOverMenu"), 60);
        Run("tilt 0");
    }

    internal static bool Shown(string name) { return GameObject.Find(name) != null; }

    internal static string Label(string name)
    {
        GameObject go = GameObject.Find(name);
        Assert.True(go != null, name + " is not shown");
        return go.GetComponent<UILabel>().text;
    }

    internal static bool Enabled(string button) { return GameObject.Find(button).collider.enabled; }

    internal static bool Logged(string text) { return Engine.Lines.Any(l => l.Contains(text)); }

    internal static PlayerControls Player { get { return PlayerControls.Instance; } }
}
