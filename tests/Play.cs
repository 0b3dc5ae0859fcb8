/*
 * Starts the game as a fresh launch would and drives it through host commands, capturing console
 * output so that tests can read what each step printed. Boot resets the engine, the save, the game
 * mode and the AndroidGameManager singleton before calling Program.Start, so every test begins
 * from the same state. Do, Get and the path helpers then act on that running game. All tests share
 * this static state, which is why parallel test runs are turned off.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as a fresh launch would and drives it through the host's commands.</summary>
public static class Play
{
    /// <summary>
    /// Collects all console output from Boot onward. Do returns slices of it.
    /// </summary>
    static StringWriter output;

    public static void Boot(params (string key, int value)[] prefs)
    {
        output = new StringWriter();
        Console.SetOut(output);
        EngineHost.Reset();
        PlayerPrefs.DeleteAll();
        // The prefs are written before Program.Start so that the menu reads them as the save.
        foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
        GameInfo.gGameMode = GameInfo.GameMode.Offline;
        PUNMenu.IsInRoom = false;
        // Replaces the singleton field with a new instance built through its non-public
        // constructor, dropping anything a previous test left in it.
        typeof(AndroidGameManager).GetField("sInstance", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, Activator.CreateInstance(typeof(AndroidGameManager), true));
        // A fixed seed makes the random draws repeat from one run to the next.
        UnityEngine.Random.InitState(7);
        Program.Start();
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public static string Do(params string[] commands)
    {
        // Only text printed after this offset is returned.
        int start = output.GetStringBuilder().Length;
        foreach (string c in commands) Commands.Run(c);
        return output.ToString().Substring(start);
    }

    public static string Log { get { return output.ToString(); } }

    public static T Get<T>(string path) where T : class
    {
        return Commands.Find(path).GetComponent<T>();
    }

    public static bool Active(string path)
    {
        // Uses activeInHierarchy, so an object under an inactive parent counts as inactive.
        return Commands.Find(path).gameObject.activeInHierarchy;
    }

    public static BladeWorkshop Workshop { get { return Get<BladeWorkshop>("Canvas/Arcade"); } }

    /// <summary>From the menu into an arena fight: the player's top and the opponent.</summary>
    public static (BladeController player, BladeController enemy) ArenaFight()
    {
        // The 4.5 s wait covers the versus screen, before which the tops do not exist.
        Do("press Canvas/Menu/Arena", "press Canvas/Arcade/Fight", "wait 4.5");
        return Tops();
    }

    public static (BladeController player, BladeController enemy) Tops()
    {
        BladeController[] tops = GameObject.Find("Blades").GetComponentsInChildren();
        // First throws when no top matches, for example before the fight has spawned.
        return (tops.First(t => t.player), tops.First(t => !t.player));
    }

    static BladeController[] GetComponentsInChildren(this GameObject g)
    {
        // Looks only at direct children of the object and takes whichever BladeController each
        // child has.
        return Enumerable.Range(0, g.transform.childCount).Select(i => g.transform.GetChild(i).GetComponent<BladeController>()).ToArray();
    }

    /// <summary>Puts a top just past the arena's edge, above the "Finish" colliders.</summary>
    public static void PushOff(BladeController top)
    {
        // z = 25 is past the arena's edge. The 3 s wait lets the top leave the arena and the
        // result appear.
        top.transform.position = new Vector3(0, 0.9f, 25);
        Do("wait 3");
    }

    public static float Fill(string path) { return Get<UnityEngine.UI.Image>(path).fillAmount; }
    public static string Text(string path) { return Get<UnityEngine.UI.Text>(path).text; }
    public static bool Interactable(string path) { return Get<UnityEngine.UI.Button>(path).interactable; }
}
