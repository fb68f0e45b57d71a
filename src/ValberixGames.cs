using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Game-wide state and rules: the saved PlayerStats, the current match and purchase, the match
/// rules and the shop's price tables.
/// </summary>
public static class ValberixGames
{
    //---------Saved progress and current state---------

    public static PlayerStats ps;
    public static bool isAIgame;
    public static string opponentname = "Opponent";
    // Build index of the game scene, loaded by Loading.
    public static int scenetoload = 1;
    // What the goods screen grants and shows next.
    public static List<GiftInfo> giftstobuy = new List<GiftInfo>();
    // Diamonds ConfirmationCanvas charges for giftstobuy.
    public static int pricetobuy;

    //---------Match rules---------

    public static int maxunitsperteam = 6;
    // Mana each held stronghold gives every 2 seconds.
    public static int strongholdmanavalue = 5;
    // Seconds
    public static int matchmaxtime = 180;
    public static int matchtimeextraenergy = 120;
    public static int matchtimestartclocksfx = 170;
    // Energy per second, before and after matchtimeextraenergy.
    public static float energymultnormal = 1f;
    public static float energymultfast = 2f;
    public static int cardsmaxlevel = 10;

    //---------Shop---------

    // Diamonds for exclusive chests 4 to 6.
    public static int[] exclusivechestsprices = { 60, 150, 400 };
    // Diamonds for each gold pack, its gold and its bonus in percent.
    public static int[] goldprices = { 5, 14, 30 };
    public static int[] goldamounts = { 333, 1000, 2500 };
    public static int[] goldbonuspercent = { 10, 15, 20 };
    public static int[] diamondamounts = { 100, 550, 1200 };
    public static int[] diamondbonuspercent = { 0, 10, 20 };
    // Diamonds for each emote; emote 0 is the starter gift.
    public static int[] emoteprices = { 10, 20, 30, 40, 50, 60 };
    // Gold range (x to y) of chest types 1 to 3, then of exclusive chests 4 to 6.
    public static Vector2[] chestgoldratios =
    {
        new Vector2(20, 40), new Vector2(50, 100), new Vector2(120, 240),
        new Vector2(100, 200), new Vector2(250, 500), new Vector2(600, 1200)
    };

    // Objects keep $id/$ref, so a deck slot and its cardsowned slot load as one object; Replace
    // makes loaded arrays take the place of the new player's ones.
    static JsonSerializerSettings jsonsettings = new JsonSerializerSettings
    {
        PreserveReferencesHandling = PreserveReferencesHandling.Objects,
        ObjectCreationHandling = ObjectCreationHandling.Replace
    };

    static string SavePath()
    {
        return Path.Combine(Application.persistentDataPath, "playerstats.json");
    }

    /// <summary>
    /// Reads ps from the save file, or makes a new player when there is none.
    /// </summary>
    public static void Load()
    {
        if (File.Exists(SavePath()))
        {
            ps = JsonConvert.DeserializeObject<PlayerStats>(File.ReadAllText(SavePath()), jsonsettings);
        }
        else
        {
            ps = new PlayerStats();
        }
    }

    public static void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath(), JsonConvert.SerializeObject(ps, jsonsettings));
    }

    /// <summary>
    /// "1:02:03" with hours (chest timers), "2:03" without (the match clock).
    /// </summary>
    public static string FormatTime(int seconds, bool withhours)
    {
        string secs = (seconds % 60).ToString("00");
        if (withhours)
        {
            return seconds / 3600 + ":" + (seconds / 60 % 60).ToString("00") + ":" + secs;
        }
        return seconds / 60 + ":" + secs;
    }

    /// <summary>
    /// Deck 1 to 4: the rounded mean level of its cards, or with average false their summed level.
    /// </summary>
    public static int GetPlayerDeckLevel(int deck, bool average)
    {
        CardInfo[] thedeck = ps.deck1;
        switch (deck)
        {
            case 2:
                thedeck = ps.deck2;
                break;
            case 3:
                thedeck = ps.deck3;
                break;
            case 4:
                thedeck = ps.deck4;
                break;
        }

        int levels = 0;
        for (int i = 0; i < thedeck.Length; i++)
        {
            levels += thedeck[i].level;
        }

        if (average)
        {
            return Mathf.RoundToInt((float)levels / thedeck.Length);
        }
        return levels;
    }

    // 100 experience per level, starting at level 1.
    public static int GetPlayerLevel()
    {
        return ps.experience / 100 + 1;
    }

    public static int GetPlayerExperienceThisLevel()
    {
        return ps.experience % 100;
    }

    public static void ShowAd()
    {
        EasyMobile.Advertising.ShowInterstitialAd();
    }
}
