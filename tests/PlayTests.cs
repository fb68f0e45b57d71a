/*
 * Drives the game end to end through the shared GameTest harness. Each test begins with Start or
 * StartPlayer and then acts through the menu, canvas and tap entry points a player would use. It
 * checks on-screen state, the saved Stats and how many times a logged line appears, counted with
 * Said and SaidStart. Time moves only when a test calls Engine.Frame or Engine.Run, so every wait
 * is explicit and the order of taps and runs matters. Online matches are scripted through Room,
 * whose PeerJoin, PeerSend and PeerLeave play the other side, while sent messages show in the log
 * as JSON carrying an action code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using EasyMobile;
using Xunit;

/// <summary>
/// One test for each thing the game lets the player do, started the way the player starts it.
/// </summary>
public class PlayTests : GameTest
{
    [Fact]
    public void StartLoadsTheSaveThenTheGameSceneWhileTheBarGrows()
    {
        // Scene 0 is loaded and stepped frame by frame so the loading bar's width can be sampled
        // on each of the first four frames.
        Engine.LoadScene(0);
        GameObject bar = GameObject.Find("LoadingBar");
        List<float> sizes = new List<float>();
        for (int i = 0; i < 4; i++)
        {
            Engine.Frame();
            sizes.Add(bar.transform.localScale.x);
        }
        // The save is already read while the bar is still growing: ValberixGames.ps is set after
        // four frames.
        Assert.NotNull(ValberixGames.ps);
        // Strictly increasing widths show the bar advances on every frame rather than jumping at
        // the end.
        Assert.True(sizes[1] > sizes[0] && sizes[2] > sizes[1] && sizes[3] > sizes[2]);
        Engine.Run(0.2f);
        // Unity's overloaded == reports a destroyed object as null although the C# reference
        // remains, which is why this and later checks use == null instead of Assert.Null.
        Assert.True(bar == null);
        Assert.NotNull(GameObject.Find("MainMenuCanvas"));
    }

    [Fact]
    public void MainMenuShowsTheProgressAndGivesTheStarterGiftsOnce()
    {
        Start();
        GoodsCanvas goods = Menu.goodscanvas.GetComponent<GoodsCanvas>();
        List<string> shown = new List<string>();
        // The goods canvas shows one gift at a time; the loop taps, waits a second and records the
        // text until the canvas closes.
        while (Menu.goodscanvas.activeSelf)
        {
            Engine.Tap(0, 0);
            Engine.Run(1);
            shown.Add(goods.goodstext.text);
        }
        // Empty texts between gifts and repeated reads of the same gift are filtered out, so the
        // order must be the emote, then gold, then diamonds.
        Assert.Equal(new[] { "Emote 0", "+100 gold", "+43 diamonds" }, shown.Where(t => t != "").Distinct());
        // After the gifts the menu reflects the starting save: 100 gold, 43 diamonds, level 1, no
        // experience, the first exclusive chest priced at 60, emote 0 owned and a type 1 chest in
        // slot 0.
        Assert.Equal("100", Menu.goldtext.text);
        Assert.Equal("43", Menu.diamondstext.text);
        Assert.Equal("1", Menu.leveltext.text);
        Assert.Equal("0", Menu.experiencetext.text);
        Assert.Equal("60", Menu.excchestpricetexts[0].text);
        Assert.Equal("Owned", Menu.emotesBs[0].transform.Find("PriceDiamondsText").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal(1, Menu.chestbuttons[0].GetComponentInChildren<Chest>().chestinfo.chesttype);

        // A second start on the same save must neither show nor add the gifts again, so the totals
        // stay at 100 and 43.
        Start();
        Assert.False(Menu.goodscanvas.activeSelf);
        Assert.Equal(100, Stats.gold);
        Assert.Equal(43, Stats.diamonds);
    }

    [Fact]
    public void TabsMoveTheCameraPlayTheirMusicAndGrowTheirButton()
    {
        StartPlayer();
        // State 1 is the cards tab; after half a second of transition only its virtual camera is
        // active.
        Menu.GoToState(1);
        Engine.Run(0.5f);
        Assert.True(Menu.vccamcards.activeSelf);
        Assert.False(Menu.vccambattle.activeSelf || Menu.vccamshop.activeSelf);
        // The chosen tab's button grows to 1.24 while the one left returns to 1, and each tab
        // starts its own looping track.
        Assert.Equal(1.24f, Menu.buttoncards.transform.localScale.x);
        Assert.Equal(1, Said("play cards volume 1 loop"));

        Menu.GoToState(2);
        Engine.Run(0.5f);
        Assert.True(Menu.vccamshop.activeSelf);
        Assert.Equal(1.24f, Menu.buttonshop.transform.localScale.x);
        Assert.Equal(1f, Menu.buttoncards.transform.localScale.x);
        Assert.Equal(1, Said("play shop volume 1 loop"));
    }

    [Fact]
    public void TheComputerIsFoundAfterFourToSevenSecondsAndSendsUnitsToStrongholds()
    {
        StartPlayer();
        // PlayAI shows the searching panel first; the opponent is found between four and seven
        // seconds, so at 3.9 s there is no match yet and at 7.1 s there is, with the menu hidden.
        Menu.PlayAI();
        Assert.True(Menu.searchingopponent.activeSelf);
        Engine.Run(3.9f);
        Assert.False(Menu.gamego.activeSelf);
        Engine.Run(3.2f);
        Assert.True(Menu.gamego.activeSelf);
        Assert.False(Menu.gameObject.activeSelf);
        Assert.Equal("InstructorZ", ValberixGames.opponentname);

        // Twelve seconds in, the computer has placed at least two units, and each one's
        // NavMeshAgent destination is exactly a stronghold position.
        Engine.Run(12);
        Unit[] theirs = Units(false);
        Assert.True(theirs.Length >= 2);
        Vector3[] strongholds = Manager.strongholds.Select(s => s.transform.position).ToArray();
        Assert.All(theirs, u => Assert.Contains(u.GetComponent<NavMeshAgent>().destination, strongholds));
    }

    [Fact]
    public void AnOnlineMatchStartsWhenTheOtherJoinsTradesMessagesAndEndsWhenTheyLeave()
    {
        StartPlayer();
        Deal(0, 2);
        // Without a peer the quick game only waits: eight seconds pass and no match starts.
        Menu.Play();
        Assert.Equal(1, Said("quick game: waiting for an opponent"));
        Engine.Run(8);
        Assert.False(Menu.gamego.activeSelf);

        // The match starts the moment the other player joins, and the peer's name becomes the
        // opponent's name.
        Room.PeerJoin("Anna");
        Assert.True(Menu.gamego.activeSelf);
        Assert.Equal("Anna", ValberixGames.opponentname);
        Play(0, OwnCastle());
        Unit mine = Units(true).Single();
        // Placing a unit sends one reliable action 0 message with its id, while unit positions
        // keep streaming as unreliable messages that carry a mid counter.
        Assert.Equal(1, SaidStart("sent reliable {\"action\":0,\"unitid\":" + mine.unitid));
        Assert.True(SaidStart("sent unreliable {\"mid\":") > 5);

        // A reliable action 0 from the peer spawns their unit with the given id, card (spid 3 is
        // the Giant) and level; an unreliable mid message then moves it straight to the sent
        // position.
        Room.PeerSend(true, "{\"action\":0,\"unitid\":7,\"thex\":16,\"they\":0,\"thez\":0,\"spid\":3,\"lvl\":2}");
        Unit theirs = Units(false).Single();
        Assert.Equal(7, theirs.unitid);
        Assert.Equal("Giant", theirs.cardinfo.cardname);
        Assert.Equal(2, theirs.cardinfo.level);
        Room.PeerSend(false, "{\"mid\":50,\"unitsinfoformessage\":[{\"unitid\":7,\"posx\":10,\"posy\":0,\"posz\":2}]}");
        Assert.Equal(new Vector3(10, 0, 2), theirs.transform.position);

        Engine.Run(2);
        // When the peer leaves, the match ends within three seconds and counts as won.
        Room.PeerLeave();
        Engine.Run(3);
        Assert.True(Canvas.endmatch.activeSelf);
        Assert.True(Manager.gamewon);
    }

    [Fact]
    public void CancellingTheSearchStopsItPlaysTheMenuMusicAndLeavesTheRoom()
    {
        StartPlayer();
        Menu.Play();
        Engine.Run(1);
        // Cancelling hides the search, switches back to the looping menu track and leaves the
        // room, so a later join is ignored.
        Menu.CancelMatch();
        Assert.False(Menu.searchingopponent.activeSelf);
        Assert.Equal("play menu volume 1 loop", Lines.Last(l => l.StartsWith("play ")));
        Assert.Equal(1, Said("left room"));
        Room.PeerJoin("Anna");
        Engine.Run(8);
        Assert.False(Menu.gamego.activeSelf);

        Menu.Play();
        Engine.Run(1);
        // When the room connection fails, the game falls back to a match against the computer.
        refs.lestatnetworking.OnRoomConnected(false);
        Assert.True(Menu.gamego.activeSelf);
        Assert.True(ValberixGames.isAIgame);
    }

    [Fact]
    public void AUnitCardOnAnOwnStrongholdSpendsEnergyAndDealsANewCard()
    {
        StartPlayer();
        Deal(0, 2);
        StartAIMatch();
        // The first hand card is kept so the test can check that a new one takes its place after
        // playing.
        Card first = Canvas.cardshandt.GetChild(0).GetComponentInChildren<Card>();
        float energy = Manager.GetEnergy(true);
        Play(0, OwnCastle());
        Unit unit = Units(true).Single();
        Assert.Equal("Knight", unit.cardinfo.cardname);
        Assert.Equal(OwnCastle(), unit.transform.position);
        // The knight's cost comes off the team's energy; the range allows for energy regained
        // while the frame runs.
        Assert.InRange(energy - Manager.GetEnergy(true), 1.3f, 1.75f);
        Assert.NotSame(first, Canvas.cardshandt.GetChild(0).GetComponentInChildren<Card>());
        Assert.Equal(1, Said("sound card volume 1"));

        // The negated point is the other side's castle, not an own stronghold, so the card is
        // refused with the error sound and no unit is added.
        Play(1, -OwnCastle());
        Assert.Single(Units(true));
        Assert.Equal(1, Said("sound error volume 1"));
    }

    [Fact]
    public void AnOwnUnitWalksWhereItIsSentUnderAFlagAndDefeatsAnEnemyInRange()
    {
        StartPlayer();
        Deal(0, 2);
        StartOnlineMatch();
        Play(0, OwnCastle());
        Unit knight = Units(true).Single();
        // Tapping the own castle selects the unit, and 0.3 s later a tap on open ground plants a
        // flag and sends one reliable action 1 move message.
        Engine.Tap(-16, 0);
        Engine.Run(0.3f);
        Engine.Tap(-8, 5);
        Assert.NotNull(Find<Flag>());
        Assert.Equal(1, SaidStart("sent reliable {\"action\":1,\"unitid\":" + knight.unitid));
        Engine.Run(8);
        // Eight seconds is enough for the knight to get within half a unit of the flag.
        Assert.True(Vector3.Distance(knight.transform.position, new Vector3(-8, 0, 5)) < 0.5f);

        // An enemy (spid 19) appears next to the knight; within four seconds it is defeated and
        // removed from Manager.units, and the knight has sent at least two action 5 attack
        // messages.
        Room.PeerSend(true, "{\"action\":0,\"unitid\":9,\"thex\":-7,\"they\":0,\"thez\":5,\"spid\":19,\"lvl\":1}");
        Unit skull = Units(false).Single();
        Engine.Run(4);
        Assert.True(skull.health <= 0);
        Assert.DoesNotContain(skull, Manager.units);
        Assert.True(SaidStart("sent reliable {\"action\":5,\"unitid\":" + knight.unitid) >= 2);
        // The defeated unit's object lingers for about 2.5 s more before it is destroyed.
        Engine.Run(2.5f);
        Assert.True(skull == null);
        Room.PeerSend(true, "{\"action\":0,\"unitid\":10,\"thex\":-7,\"they\":0,\"thez\":5,\"spid\":19,\"lvl\":1}");
        Engine.Run(4);
        // A second defeat adds another 10% to the achievement, so the 10% and 20% progress lines
        // each appear once.
        Assert.Equal(1, Said("achievement 10 Units Defeated progress 10%"));
        Assert.Equal(1, Said("achievement 10 Units Defeated progress 20%"));
    }

    [Fact]
    public void ALoneUnitCapturesStrongholdsManaFlowsEnergyGrowsAndTheClockEndsTheMatch()
    {
        StartPlayer();
        Deal(0, 2);
        StartOnlineMatch();
        Play(0, OwnCastle());
        // The knight walks to (-8, 0, 5), the position of strongholds[2], and, being alone there,
        // captures it for the left team.
        Engine.Tap(-16, 0);
        Engine.Run(0.3f);
        Engine.Tap(-8, 5);
        Engine.Run(8);
        Assert.Equal(Team.TeamType.Left, Manager.strongholds[2].GetComponent<Stronghold>().teamtype);
        Assert.Equal(1, Said("sound capture volume 1"));

        // Over these four seconds the team's mana must grow by exactly 20.
        int mana = Manager.GetTeam(true).mana;
        Engine.Run(4);
        Assert.Equal(mana + 20, Manager.GetTeam(true).mana);

        // Playing a card keeps energy below its cap, so its growth can be measured: 0.5 in half a
        // second, one per second.
        Play(0, OwnCastle());
        float energy = Manager.GetEnergy(true);
        Engine.Run(0.5f);
        Assert.Equal(energy + 0.5f, Manager.GetEnergy(true), 2);
        // Past matchtimeextraenergy the rate doubles, so the same half second adds 1.
        Engine.Run(ValberixGames.matchtimeextraenergy - Manager.matchtime + 0.5f);
        Play(0, OwnCastle());
        energy = Manager.GetEnergy(true);
        Engine.Run(0.5f);
        Assert.Equal(energy + 1, Manager.GetEnergy(true), 2);

        // Half a second before matchmaxtime the match is still on and the clock warning has played
        // once; one second later the end screen is up.
        Engine.Run(ValberixGames.matchmaxtime - Manager.matchtime - 0.5f);
        Assert.False(Canvas.endmatch.activeSelf);
        Assert.Equal(1, Said("play clock volume 1"));
        Engine.Run(1);
        Assert.True(Canvas.endmatch.activeSelf);
    }

    [Fact]
    public void AMeteorCardDamagesTheEnemyUnitsUnderIt()
    {
        StartPlayer();
        Deal(2, 0);
        StartOnlineMatch();
        Room.PeerSend(true, "{\"action\":0,\"unitid\":7,\"thex\":0,\"they\":0,\"thez\":0,\"spid\":3,\"lvl\":1}");
        Unit giant = Units(false).Single();
        // A spell card waits for a target: a tap at x = 30 makes no Spell and plays the error
        // sound, and the card stays selected for the next tap.
        Canvas.SelectCard(0);
        Engine.Run(0.3f);
        Engine.Tap(30, 0);
        Assert.True(Find<Spell>() == null);
        Assert.Equal(1, Said("sound error volume 1"));
        Engine.Tap(0, 0);
        Engine.Run(0.3f);
        // A tap on the giant casts the meteor and sends one reliable action 3 message.
        Assert.Equal(1, SaidStart("sent reliable {\"action\":3,"));
        Engine.Run(2.5f);
        // The level 1 giant starts at 22 health and loses 2.1 × 2.2 = 4.62, leaving 17.38, which
        // is compared with no decimal places; the meteor object is gone by then.
        Assert.Equal(22 - 2.1f * 2.2f, giant.health, 0);
        Assert.True(Find<Spell>() == null);
    }

    [Fact]
    public void OwnedEmotesShowOverTheOwnCastleAndTheOthersOverTheirs()
    {
        StartPlayer();
        StartOnlineMatch();
        // Only owned emotes can be used: emote 0 came with the starter gifts, emote 1 did not.
        Canvas.ShowEmotes();
        Assert.True(Canvas.emotesGO.activeSelf);
        Assert.True(Canvas.emotesBs[0].interactable);
        Assert.False(Canvas.emotesBs[1].interactable);
        Canvas.UseEmote(0);
        // An own emote plays its particles 4.3 units above the left castle and is sent as action
        // 4; the peer's emote, chosen by spid, appears above the right castle and closes the emote
        // panel.
        Assert.Equal(Canvas.castleleft.position + new Vector3(0, 4.3f, 0), GameObject.Find("EmoteParticles0").transform.position);
        Assert.Equal(1, SaidStart("sent reliable {\"action\":4,"));
        Assert.Equal(1, Said("sound emote volume 1"));

        Room.PeerSend(true, "{\"action\":4,\"spid\":2}");
        Assert.Equal(Canvas.castleright.position + new Vector3(0, 4.3f, 0), GameObject.Find("EmoteParticles2").transform.position);
        Assert.False(Canvas.emotesGO.activeSelf);
    }

    [Fact]
    public void QuittingLosesCountsTheResultsGivesAChestAndSharesTheScreenshot()
    {
        StartPlayer();
        StartAIMatch();
        // Quitting ends the match as a loss after a short delay, counts the match, posts zero
        // experience and still grants a chest into slot 3.
        Canvas.QuitMatch();
        Engine.Run(4);
        Assert.True(Canvas.endmatch.activeSelf);
        Assert.EndsWith("</color>ose", Canvas.youwintext.text);
        Assert.Equal(1, Stats.matchesplayed);
        Assert.Equal(1, Said("play lose volume 1"));
        Assert.Equal(1, Said("score Experience 0"));
        Assert.NotEqual(0, Stats.chests[3].chesttype);
        Assert.NotNull(Canvas.chestobtained.GetComponentInChildren<Chest>());
        // A screenshot taken at the end is shared with a fixed caption; the game link is shared
        // separately.
        Assert.Equal(1, Said("screenshot taken"));
        Canvas.ShareScreenshot();
        Canvas.ShareGameURL();
        Assert.Equal(1, Said("shared picture screenshot: This match :)"));
        Assert.Equal(1, SaidStart("shared link https://"));

        // Returning to the menu after this first match shows no interstitial ad.
        Canvas.ToMainMenu();
        Assert.True(Menu.gameObject.activeSelf);
        Assert.False(Menu.gamego.activeSelf);
        Assert.Equal(0, Said("interstitial ad shown"));
    }

    [Fact]
    public void TheCardsTabShowsTheDeckAndTheCardsUpgradesThemAndPutsOneInTheDeck()
    {
        StartPlayer();
        // The card at cardsowned[0, 0] is made owned, and deck1[0], the skull, gets four copies so
        // it can be upgraded.
        Stats.cardsowned[0, 0].amountowned = 1;
        CardInfo skull = Stats.deck1[0];
        skull.amountowned = 4;
        Menu.GoToState(1);
        // The cards tab needs time to build its lists: the deck slots then mirror deck1 in order,
        // and 42 owned-card containers are shown.
        Engine.Run(4);
        Assert.Equal(Stats.deck1, Menu.deckcards.Select(t => t.GetComponentInChildren<Card>().cardinfo));
        Assert.Equal(42, Menu.cardsownedcontainers.Count);

        // The first click selects a card and the second opens its details.
        Click(Menu.deckcards[0].gameObject);
        Click(Menu.deckcards[0].gameObject);
        Assert.True(Menu.selectedcardcanvas.activeSelf);
        Assert.Equal("Skull", Menu.scnametext.text);
        // A level 1 skull shows its damage as 1.4 + 1.4 × 0.1 = 1.54, formatted with the default
        // ToString.
        Assert.Equal((1.4f + 1.4f * 0.1f).ToString(), Menu.scdamagetext.text);
        Assert.True(Menu.scupgradebutton.activeSelf);
        // Upgrading from level 1 costs 4 gold (100 to 96), and the skull, which is cardsowned[0,
        // 19], reaches level 2.
        Menu.UpgradeSelectedCard();
        Assert.Equal(2, Stats.cardsowned[0, 19].level);
        Assert.Equal(96, Stats.gold);

        Engine.Run(4);
        // The container is found by its CardInfo reference rather than by position.
        int king = Menu.cardsownedcontainers.FindIndex(c => c.GetComponentInChildren<Card>().cardinfo == Stats.cardsowned[0, 0]);
        Click(Menu.cardsownedcontainers[king]);
        Click(Menu.cardsownedcontainers[king]);
        Assert.True(Menu.addtodeckbutton.activeSelf);
        // AddToDeck arms the selected card; the next click on a deck slot puts that same CardInfo
        // object into deck1[1].
        Menu.AddToDeck();
        Click(Menu.deckcards[1].gameObject);
        Assert.Same(Stats.cardsowned[0, 0], Stats.deck1[1]);
        Menu.HideSelectedCardCanvas();
        Assert.False(Menu.selectedcardcanvas.activeSelf);
    }

    [Fact]
    public void AChestUnlocksOverTimeOrForDiamondsAndOpensIntoCardsAndGold()
    {
        StartPlayer();
        Chest chest = Menu.chestbuttons[0].GetComponentInChildren<Chest>();
        Vector3 scale = chest.transform.localScale;
        // Activating a locked chest starts its two-and-a-half-hour unlock and schedules a
        // notification for when it ends.
        Menu.ActivateChest(0);
        Assert.Equal(1, Stats.chests[0].state);
        Assert.Equal(1, SaidStart("notification in 02:30:00"));
        // Moving the start 61 s back leaves 8939 s: the timer reads 2:28:5x and the price is 15
        // diamonds, one per ten minutes left rounded up (148.98 minutes).
        Stats.chests[0].timeofstartunlock = DateTime.Now.AddSeconds(-61);
        Engine.Run(0.2f);
        Assert.StartsWith("2:28:5", chest.timeforunlocktextunlocked.text);
        Assert.Equal("15", chest.diamondsunlocktext.text);

        // Activating again while it unlocks pays the 15 diamonds (43 to 28), opens the lock at
        // once and cancels the notification.
        Menu.ActivateChest(0);
        Assert.Equal(28, Stats.diamonds);
        Assert.Equal(2, Stats.chests[0].state);
        Assert.Equal(1, Said("notifications cancelled"));
        // Half a second later the chest's scale is back where it started.
        Engine.Run(0.5f);
        Assert.Equal(scale, chest.transform.localScale);

        int gold = Stats.gold;
        int cards = Stats.cardsowned.Cast<CardInfo>().Sum(c => c.amountowned);
        // Opening an unlocked chest empties the slot and gives 20 to 39 gold plus three card
        // copies, shown on the goods canvas.
        Menu.ActivateChest(0);
        Assert.True(Menu.goodscanvas.activeSelf);
        Assert.InRange(Stats.gold - gold, 20, 39);
        Assert.Equal(cards + 3, Stats.cardsowned.Cast<CardInfo>().Sum(c => c.amountowned));
        Assert.Equal(0, Stats.chests[0].chesttype);
        TapThrough();
    }

    [Fact]
    public void TheShopSellsForDiamondsAfterConfirmingAndShakesWhenShort()
    {
        StartPlayer();
        ConfirmationCanvas confirm = Menu.buyconfirmationcanvas.GetComponent<ConfirmationCanvas>();
        // Buying emote 1 asks for confirmation and, once confirmed, costs 20 diamonds (43 to 23).
        Menu.BuyEmote(1);
        Assert.True(Menu.buyconfirmationcanvas.activeSelf);
        confirm.Confirm();
        Assert.Equal(23, Stats.diamonds);
        Assert.True(Stats.emotesowned[1]);
        TapThrough();
        Assert.False(Menu.emotesBs[1].interactable);

        // A cancelled gold purchase spends nothing; the exclusive chest costs 60, more than the 23
        // held, so confirming only shakes the diamond counter.
        Menu.BuyGold(0);
        confirm.Cancel();
        Assert.Equal(23, Stats.diamonds);
        Menu.BuyExclusiveChest(0);
        confirm.Confirm();
        Assert.Equal(23, Stats.diamonds);
        Assert.True(Menu.diamondsbggoanim.parameters.ContainsKey("ToShake"));
        // NotEnoughGold shakes the gold counter; the two shortfalls give the two error sounds.
        Menu.NotEnoughGold();
        Assert.True(Menu.goldbggoanim.parameters.ContainsKey("ToShake"));
        Assert.Equal(2, Said("sound error volume 1"));

        // When the store does not pay, a diamond pack only logs the unpaid purchase and adds
        // nothing.
        Menu.BuyDiamonds(0);
        Assert.Equal(1, Said("store purchase diamonds0: not paid"));
        Assert.Equal(23, Stats.diamonds);
    }

    [Fact]
    public void SettingsOpenFromMenuAndMatchAndKeepTheVolumes()
    {
        StartPlayer();
        Menu.ShowSettings();
        SettingsCanvas settings = refs.settingscanvas;
        Assert.True(settings.gameObject.activeSelf);
        // Music volume goes straight to the AudioSource on refs; setting the sfx volume plays the
        // energy sound at the new level.
        settings.SetMusicVolume(0.5f);
        settings.SetSfxVolume(0.25f);
        Assert.Equal(0.5f, refs.GetComponent<AudioSource>().volume);
        Assert.Equal(1, Said("sound energy volume 0.25"));
        settings.Close();
        Assert.False(settings.gameObject.activeSelf);
        // Reloading the save returns both volumes, so they have been stored by this point.
        ValberixGames.Load();
        Assert.Equal(0.5f, Stats.volumemusic);
        Assert.Equal(0.25f, Stats.volumesfx);

        // The same settings panel also opens from inside a match.
        StartAIMatch();
        Canvas.ShowSettings();
        Assert.True(settings.gameObject.activeSelf);
    }

    [Fact]
    public void GameServicesStartOnTheFirstTapAndShowOnTheNextAndLinksOpen()
    {
        StartPlayer();
        // Services may already be running from an earlier test, and the expected counts depend on
        // that: if they were not, the first tap only signs in and does not show the leaderboards.
        bool started = GameServices.IsInitialized();
        Menu.ShowLeaderboards();
        Menu.ShowLeaderboards();
        Menu.ShowAchievements();
        Assert.True(GameServices.IsInitialized());
        Assert.Equal(started ? 0 : 1, Said("game services signed in as Player"));
        Assert.Equal(started ? 2 : 1, Said("leaderboards shown"));
        Assert.Equal(1, Said("achievements shown"));
        // RateMe opens the app's store page, and OpenUrl opens the address it is given.
        Menu.RateMe();
        Menu.OpenUrl("https://example.com/news");
        Assert.Equal(1, SaidStart("open url https://play.google.com/store/apps/details?id="));
        Assert.Equal(1, Said("open url https://example.com/news"));
    }

    [Fact]
    public void MusicLoopsOrPlaysOnceAndSoundsUseTheSettingsVolume()
    {
        StartPlayer();
        AudioSource source = refs.GetComponent<AudioSource>();
        // Track 3, the win track, plays once without looping and has stopped by 5.5 s; asking for
        // it again restarts it.
        refs.audiomanager.PlayMusic(3);
        Assert.False(source.loop);
        Engine.Run(5.5f);
        Assert.False(source.isPlaying);
        refs.audiomanager.PlayMusic(3);
        Assert.True(source.isPlaying);
        // Track 0, the menu track, loops; each request logs its own play line, so two requests
        // give two lines.
        refs.audiomanager.PlayMusic(0);
        refs.audiomanager.PlayMusic(0);
        Assert.True(source.loop);
        Assert.Equal(2, Said("play win volume 1"));
        Assert.Equal(2, Said("play menu volume 1 loop"));
        refs.audiomanager.PauseMusic(true);
        Assert.False(source.isPlaying);
        refs.audiomanager.PauseMusic(false);
        Assert.True(source.isPlaying);

        // A sound takes Stats.volumesfx at the moment it plays; clip 40 is the emote sound.
        Stats.volumesfx = 0.5f;
        refs.audiomanager.PlaySfx(40);
        Assert.Equal(1, Said("sound emote volume 0.5"));
        Menu.GoToState(1);
        Engine.Run(1);
        // The cards tab holds an AnimEvents object, whose FootL and FootR events play the footstep
        // sounds at the sfx volume.
        Find<AnimEvents>().FootL();
        Find<AnimEvents>().FootR();
        Assert.Equal(1, Said("sound footleft volume 0.5"));
        Assert.Equal(1, Said("sound footright volume 0.5"));
    }

    [Fact]
    public void CloudsCardsManaPopupsFlagsAndGlowsRunAndEnd()
    {
        StartPlayer();
        // Clouds drift along local z by more than 0.6 in one second.
        Cloud cloud = Find<Cloud>();
        float z = cloud.transform.localPosition.z;
        Engine.Run(1);
        Assert.True(cloud.transform.localPosition.z > z + 0.6f);
        refs.CameraShake();
        Assert.Equal(1, SaidStart("camera shake"));

        Deal(0, 2);
        StartOnlineMatch();
        Engine.Run(0.3f);
        // Hand cards reach their full scale of 100 within 0.3 s.
        Assert.Equal(100f, Canvas.cardshandt.GetChild(0).GetComponentInChildren<Card>().transform.localScale.x);
        // The left castle's Base material is compared with the team's own color to see the glow.
        Material ring = Canvas.castleleft.Find("Base").GetComponent<Renderer>().material;
        Color teamcolor = refs.teammats[0].color;
        // Until the next even second of the clock, when mana flows and the rings glow.
        float tick = Manager.matchtime;
        // The first condition skips the current value even if it is already even, so the loop
        // stops on a fresh even tick.
        while (Manager.matchtime == tick || Manager.matchtime % 2 != 0)
        {
            Engine.Frame();
        }
        // Just after the tick a mana popup exists and the ring has more blue than the team color;
        // 1.2 s later the popup is gone and the color is restored.
        Engine.Run(0.1f);
        BonusMana popup = Find<BonusMana>();
        Assert.True(ring.color.b > teamcolor.b);
        Engine.Run(1.2f);
        Assert.True(popup == null);
        Assert.Equal(teamcolor.b, ring.color.b);

        Play(0, OwnCastle());
        Engine.Tap(-16, 0);
        Engine.Run(0.3f);
        // A flag planted by a move lasts less than 1.5 s.
        Engine.Tap(0, 0);
        Flag flag = Find<Flag>();
        Engine.Run(1.5f);
        Assert.True(flag == null);
    }

    [Fact]
    public void ProgressComesBackOnTheNextStart()
    {
        StartPlayer();
        Stats.gold = 1234;
        Stats.deck1[0].level = 3;
        // Quitting stores the progress, and clearing ValberixGames.ps makes the next start read
        // the save again.
        Engine.Quit();
        ValberixGames.ps = null;
        Start();
        Assert.Equal(1234, Stats.gold);
        Assert.Equal(3, Stats.deck1[0].level);
        Assert.True(Stats.emotesowned[0]);
        Assert.Equal(1, Stats.chests[0].chesttype);
        // After loading, deck entries are the very CardInfo objects in cardsowned, found by
        // specialid, so a change to one shows in the other.
        Assert.Same(Stats.deck1[0], Stats.cardsowned[0, Stats.deck1[0].specialid]);
    }
}
