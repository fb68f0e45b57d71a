/*
 * Runs the game from standard input: option pairs set the save folder and player name, the culture
 * is fixed, the scene builders are registered and scene 0 is loaded. Each line then goes to Run.
 * Run drops a # comment and takes the first word as the command. It sends the rest to Engine, to
 * Press, which calls a behaviour's method by reflection, to Peer, which drives PlayGamesPlatform's
 * RealTime calls, or to Screen, which prints the scene as text.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using GooglePlayGames;
using TMPro;

/// <summary>
/// Does the engine's part: builds the scenes, starts on the loading scene, runs the frame loop and
/// turns typed lines into button presses and taps. Options: --save FOLDER (default "save"),
/// --name NAME (the player's own name, default "Player").
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Options are read in pairs from the start, a key and its value. A key that matches
        // neither option is skipped together with the word after it, and a last word with no
        // partner is ignored.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--save")
            {
                Application.persistentDataPath = args[i + 1];
            }
            else if (args[i] == "--name")
            {
                PlayGamesPlatform.playername = args[i + 1];
            }
        }
        // Set before any command runs because float.Parse in Run and the "0.0" formats in Screen
        // use the current culture. With it, "tap 1.5 2" parses and energy prints as "3.5" whatever
        // the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        Engine.LoadScene(0);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Run(line.Trim());
        }
        Engine.Quit();
    }

    /// <summary>
    /// Carries out one command line; see the README for the commands.
    /// </summary>
    public static void Run(string line)
    {
        // Anything after the first # is dropped. The line then splits into at most two pieces, the
        // command and everything after it, so the rest keeps its inner spaces. A blank or
        // comment-only line gives no words and returns.
        string[] words = line.Split('#')[0].Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        string rest = words.Length > 1 ? words[1] : "";
        string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "press":
                Press(parts[0], parts.Length > 1 ? parts[1] : null);
                break;
            case "tap":
                Engine.Tap(float.Parse(parts[0]), float.Parse(parts[1]));
                break;
            case "wait":
                Engine.Run(float.Parse(parts[0]));
                break;
            case "screen":
                Screen();
                break;
            case "peer":
                // The peer text is the rest minus its first word, with inner spaces kept: "peer
                // send hello there" calls Peer("send", "hello there").
                Peer(parts[0], rest.Substring(parts[0].Length).Trim());
                break;
            case "focus":
                Engine.Focus();
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// Calls a public method on the active instance of a behaviour, as a button does.
    /// </summary>
    static void Press(string target, string argument)
    {
        // The target has the form Type.Method and is split at every dot, so only a type outside
        // any namespace can be named. The type is looked up in the assembly that holds MainMenu.
        string[] names = target.Split('.');
        Type type = typeof(MainMenu).Assembly.GetType(names[0]);
        UnityEngine.Object[] found = type == null ? new UnityEngine.Object[0] : UnityEngine.Object.FindObjectsOfType(type);
        MethodInfo method = type == null ? null : type.GetMethod(names[1]);
        if (found.Length == 0 || method == null)
        {
            Console.WriteLine("nothing to press: " + target);
            return;
        }
        object[] values = null;
        if (method.GetParameters().Length == 1)
        {
            values = new object[] { Convert.ChangeType(argument, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        }
        // Exceptions thrown inside the called method arrive wrapped in TargetInvocationException.
        // Printing the inner one shows the real cause, and the command loop keeps going.
        try
        {
            method.Invoke(found[0], values);
        }
        catch (TargetInvocationException e)
        {
            Console.Error.WriteLine(e.InnerException);
        }
    }

    static void Peer(string what, string text)
    {
        switch (what)
        {
            case "join":
                PlayGamesPlatform.Instance.RealTime.PeerJoin(text);
                break;
            case "send":
                PlayGamesPlatform.Instance.RealTime.PeerSend(true, text);
                break;
            case "sync":
                PlayGamesPlatform.Instance.RealTime.PeerSend(false, text);
                break;
            case "leave":
                PlayGamesPlatform.Instance.RealTime.PeerLeave();
                break;
        }
    }

    /// <summary>
    /// Prints each text on screen, then the units and the strongholds.
    /// </summary>
    static void Screen()
    {
        foreach (TMP_Text t in UnityEngine.Object.FindObjectsOfType(typeof(TMP_Text)))
        {
            if (t.text != "")
            {
                Console.WriteLine(Path(t.transform) + ": " + t.text.Replace("\n", " "));
            }
        }
        foreach (GameManager gm in UnityEngine.Object.FindObjectsOfType(typeof(GameManager)))
        {
            Console.WriteLine("you play " + gm.GetTeam(true).teamtype + ", energy " + gm.GetEnergy(true).ToString("0.0"));
        }
        foreach (Unit u in UnityEngine.Object.FindObjectsOfType(typeof(Unit)))
        {
            Console.WriteLine("unit " + u.cardinfo.cardname + " " + u.team.teamtype + " at " + Ground(u.transform) + " health " + u.health.ToString("0.0"));
        }
        foreach (Stronghold s in UnityEngine.Object.FindObjectsOfType(typeof(Stronghold)))
        {
            Console.WriteLine("stronghold " + s.name + " " + s.teamtype + " at " + Ground(s.transform));
        }
    }

    static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    static string Ground(Transform t)
    {
        // Only x and z are printed, the ground plane: a position of (-8, 0, 5) prints as "(-8.0,
        // 5.0)".
        return "(" + t.position.x.ToString("0.0") + ", " + t.position.z.ToString("0.0") + ")";
    }
}
