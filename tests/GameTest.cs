using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the example does: the scenes its Scenes class builds, the frame loop, button
/// presses (the public methods) and taps; reads what the game shows, keeps and writes. Each test
/// has a fresh save folder, and an exception inside the game fails it.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected StringWriter output = new StringWriter();
    protected StringWriter errors = new StringWriter();
    TextWriter oldout = Console.Out, olderr = Console.Error;
    string folder = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Application.persistentDataPath = folder;
        UnityEngine.Random.InitState(7);
        UnityEngine.Purchasing.Store.pays = false;
        Console.SetOut(output);
        Console.SetError(errors);
        Scenes.Register();
    }

    public void Dispose()
    {
        Console.SetOut(oldout);
        Console.SetError(olderr);
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        Assert.True(errors.ToString() == "", errors.ToString());
    }

    // Starts on the loading scene, as the player does, until the game scene is up.
    protected void Start()
    {
        Engine.LoadScene(0);
        Engine.Run(0.5f);
        refs = Find<ObjectReferences>();
    }

    // A player past the starter gifts.
    protected void StartPlayer()
    {
        Start();
        TapThrough();
    }

    // Opens every gift on the goods screen and goes on.
    protected void TapThrough()
    {
        while (Menu.goodscanvas.activeSelf)
        {
            Engine.Tap(0, 0);
            Engine.Run(1);
        }
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return FindAll<T>().FirstOrDefault();
    }

    protected static T[] FindAll<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    }

    protected static ObjectReferences refs;
    protected static MainMenu Menu { get { return refs.mainmenucanvas; } }
    protected static GameManager Manager { get { return refs.gamemanager; } }
    protected static GameCanvas Canvas { get { return refs.gamecanvas; } }
    protected static PlayerStats Stats { get { return ValberixGames.ps; } }
    protected static GooglePlayGames.BasicApi.Multiplayer.RealTimeMultiplayerClient Room
    {
        get { return GooglePlayGames.PlayGamesPlatform.Instance.RealTime; }
    }

    // The lines written so far, and how many were written since a count was taken.
    protected string[] Lines { get { return output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray(); } }
    protected int Said(string line) { return Lines.Count(l => l == line); }
    protected int SaidStart(string start) { return Lines.Count(l => l.StartsWith(start)); }

    // Every card the selected deck deals is this one.
    protected static void Deal(int cardtype, int specialid)
    {
        CardInfo card = Stats.cardsowned[cardtype, specialid];
        Stats.deck1 = Enumerable.Repeat(card, 11).ToArray();
    }

    // A tap on a button that the game wired in code.
    protected static void Click(GameObject button)
    {
        button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    protected void StartAIMatch()
    {
        Menu.PlayAI();
        Engine.Run(7.5f);
    }

    // An online match against Anna; the local player is Left.
    protected void StartOnlineMatch()
    {
        Menu.Play();
        Engine.Run(0.5f);
        Room.PeerJoin("Anna");
        Engine.Run(0.1f);
    }

    protected static Vector3 OwnCastle()
    {
        return Manager.localplayerteamleft ? Canvas.castleleft.position : Canvas.castleright.position;
    }

    // Plays hand slot n on ground point (x, z).
    protected static void Play(int n, Vector3 at)
    {
        Canvas.SelectCard(n);
        Engine.Run(0.3f);
        Engine.Tap(at.x, at.z);
        Engine.Run(0.3f);
    }

    // A unit of that card on a side, made the way the computer and the network make them.
    protected static Unit MakeUnit(int specialid, bool friendly, Vector3 at)
    {
        GameObject go = UnityEngine.Object.Instantiate(Canvas.unitPrefab, at, Quaternion.identity);
        Unit unit = go.GetComponent<Unit>();
        unit.InitUnit(new CardInfo(0, specialid, 1), Manager.GetTeam(friendly));
        unit.unitid = UnityEngine.Random.Range(0, 2000000000);
        Manager.units.Add(unit);
        return unit;
    }

    protected static Unit[] Units(bool friendly)
    {
        return FindAll<Unit>().Where(u => u.team == Manager.GetTeam(friendly)).ToArray();
    }
}
