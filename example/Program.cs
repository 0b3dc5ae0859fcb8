/*
 * Sets up the engine, then runs typed commands until one returns false or input ends, and saves
 * the preferences in both cases. Run splits each line into words and chooses an action by the
 * first word. press looks up a Button through Find, wait and key move the engine on, and show
 * prints an object and its direct children through Describe. pref prints an int preference, and
 * peer passes the remaining words to PhotonServer, which acts for the other players.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The example host: loads the saved PlayerPrefs and the Menu scene, then takes the player's
/// input as typed commands, one a line, until quit or the end of input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Without an argument the file name PlayerPrefs.txt is used.
        EngineHost.LoadPrefs(args.Length > 0 ? args[0] : "PlayerPrefs.txt");
        Start();
        string line;
        while ((line = Console.ReadLine()) != null && Commands.Run(line)) { }
        PlayerPrefs.Save();
    }

    /// <summary>The engine starts the game: the first scene is loaded and runs for half a second.</summary>
    public static void Start()
    {
        Scenes.Register();
        EngineHost.Load("Menu");
        EngineHost.Run(0.5f);
    }
}

public static class Commands
{
    /// <summary>
    /// Uses the invariant culture, so "0.5" parses the same under any locale; a non-number throws
    /// FormatException, which Run reports as a bad command.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>Runs one command; false on quit.</summary>
    public static bool Run(string line)
    {
        // Runs of spaces give no empty words, so a blank or all-space line has no words and is
        // skipped.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        try
        {
            switch (w[0])
            {
                case "quit": return false;
                case "press": Press(w[1]); break;
                case "wait": EngineHost.Run(F(w[1])); break;
                case "tilt": EngineHost.Tilt(F(w[1]), F(w[2])); break;
                case "key":
                    EngineHost.PressKey(Enum.Parse<KeyCode>(w[1]));
                    EngineHost.Step();
                    break;
                case "show": Show(w[1]); break;
                case "pref": Console.WriteLine(w[1] + " = " + PlayerPrefs.GetInt(w[1])); break;
                case "peer": Peer(w); break;
                default: Console.WriteLine("unknown command: " + w[0]); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            // Reached for a missing argument ("wait" alone throws IndexOutOfRangeException), a bad
            // number or a KeyCode name Enum.Parse rejects; other exceptions are not caught here.
            Console.WriteLine("bad command: " + line);
        }
        return true;
    }

    /// <summary>An object by its path of names from a root object down, active or not.</summary>
    public static Transform Find(string path)
    {
        string[] names = path.Split('/');
        Transform t = GameObject.Find(names[0])?.transform;
        // Later names go down one child level at a time; once one is missing, t stays null, so
        // "Canvas/Menu/Arena" gives null if any of the three is absent.
        foreach (string n in names.Skip(1)) t = t?.Find(n);
        return t;
    }

    static void Press(string path)
    {
        Transform t = Find(path);
        Button b = t?.GetComponent<Button>();
        if (b == null) Console.WriteLine("no button " + path);
        else if (!b.gameObject.activeInHierarchy) Console.WriteLine(path + " is not active");
        else if (!b.interactable) Console.WriteLine(path + " is not interactable");
        else
        {
            // As the engine's event system does, an exception in a listener is logged.
            try { b.onClick.Invoke(); }
            catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message); }
            // One step follows the click, also when a listener threw.
            EngineHost.Step();
        }
    }

    static string Describe(Transform t)
    {
        string s = t.name + (t.gameObject.activeSelf ? "" : " (inactive)");
        Text text = t.GetComponent<Text>();
        Image image = t.GetComponent<Image>();
        Button button = t.GetComponent<Button>();
        if (text != null) s += " text=\"" + text.text + "\" color=" + text.color;
        if (image != null) s += " fill=" + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
        if (button != null) s += " interactable=" + button.interactable;
        // Position is printed only for an object with none of the three components.
        if (text == null && image == null && button == null) s += " position=" + t.position;
        return s;
    }

    static void Show(string path)
    {
        Transform t = Find(path);
        if (t == null)
        {
            Console.WriteLine("no object " + path);
            return;
        }
        Console.WriteLine(Describe(t));
        // Enumerating a Transform yields its direct children only, so grandchildren are not
        // listed.
        foreach (Transform child in t) Console.WriteLine("  " + Describe(child));
    }

    static void Peer(string[] w)
    {
        switch (w[1])
        {
            case "join": PhotonServer.Join(w[2]); break;
            case "leave": PhotonServer.Leave(w[2]); break;
            case "room": PhotonServer.MakeRoom(w[2], w[3] == "open"); break;
            case "spawn": PhotonServer.Spawn(w[2], w[3], new Vector3(F(w[4]), F(w[5]), F(w[6]))); break;
            case "prop": PhotonServer.Property(w[2], w[3], int.Parse(w[4])); break;
            case "pose": PhotonServer.Pose(w[2], new Vector3(F(w[3]), F(w[4]), F(w[5]))); break;
            case "rpc":
                // Every argument after the method name is parsed as an int: "peer rpc bob Hit 3 4"
                // sends {3, 4} as bob; with none, the array is empty.
                if (!PhotonServer.Rpc(w[2], w[3], w.Skip(4).Select(x => (object)int.Parse(x)).ToArray())) Console.WriteLine("no view has the RPC " + w[3]);
                break;
            default: Console.WriteLine("unknown peer command: " + w[1]); break;
        }
    }
}
