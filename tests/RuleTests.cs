/*
 * Checks the game's rules and refusal paths through the same GameTest harness. Tests often set
 * stats, energy or mana directly, or place units with MakeUnit, so that a single rule decides each
 * outcome. A refusal shows as a count of the error sound line, a success as changed state or a
 * sent message. The private helpers at the end open a deck card's details, end a computer match
 * with chosen mana, and cast a spell the way network messages do.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Newtonsoft.Json;
using Xunit;

/// <summary>
/// The rules, branches and error paths that play rests on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void AUnitNeedsAnOwnStrongholdEnoughEnergyAndRoomInTheTeam()
    {
        StartPlayer();
        Deal(0, 2);
        StartOnlineMatch();
        // The selected card stays selected across failed taps: two points that are not own
        // strongholds, then the own castle with only 1.5 energy, each play the error sound.
        Canvas.SelectCard(0);
        Engine.Run(0.3f);
        Engine.Tap(-8, 5);
        Engine.Tap(-12, 8);
        Manager.UseEnergy(Manager.GetEnergy(true) - 1.5f, true);
        Engine.Tap(-16, 0);
        Assert.Empty(Units(true));
        Assert.Equal(3, Said("sound error volume 1"));

        // After 0.6 s the energy is about 2.1, enough for the card, and the same tap places a
        // unit.
        Engine.Run(0.6f);
        Engine.Tap(-16, 0);
        // Each attempt waits 2.1 s to regain energy, so only the unit limit can refuse one;
        // exactly one of the six is refused, leaving the team at maxunitsperteam.
        for (int i = 0; i < 6; i++)
        {
            Engine.Run(2.1f);
            Play(0, OwnCastle());
        }
        Assert.Equal(ValberixGames.maxunitsperteam, Units(true).Length);
        Assert.Equal(4, Said("sound error volume 1"));
    }

    [Fact]
    public void EquipmentGoesOnlyOnALivingOwnUnitAndReachesTheOtherSide()
    {
        StartPlayer();
        Deal(1, 0);
        StartOnlineMatch();
        // The equipment card is refused on an enemy unit, on a defeated own unit and on empty
        // ground, and accepted on the living own unit.
        Unit mine = MakeUnit(2, true, new Vector3(-10, 0, 0));
        Unit theirs = MakeUnit(2, false, new Vector3(10, 0, 0));
        Unit fallen = MakeUnit(2, true, new Vector3(-10, 0, 8));
        fallen.GetDamage(100);
        float damage = mine.damage;
        Canvas.SelectCard(0);
        Engine.Run(0.3f);
        Engine.Tap(10, 0);
        Engine.Tap(-10, 8);
        Engine.Tap(0, 10);
        Assert.Equal(3, Said("sound error volume 1"));
        Engine.Tap(-10, 0);
        // It adds 0.4 damage to that unit only and is sent as one reliable action 2 message naming
        // the unit, spid 0 and level 1.
        Assert.Equal(damage + 0.4f, mine.damage, 3);
        Assert.Equal(damage, theirs.damage);
        string sent = Lines.Single(l => l.StartsWith("sent reliable {\"action\":2,"));
        Assert.Contains("\"unitid\":" + mine.unitid + ",", sent);
        Assert.Contains("\"spid\":0,\"lvl\":1,", sent);
    }

    [Fact]
    public void AnUpgradeCostsTwiceTwoToTheLevelInGoldAndCopiesAndStopsAtTheMaxLevel()
    {
        StartPlayer();
        Menu.GoToState(1);
        Engine.Run(4);
        CardInfo skull = Stats.deck1[0];
        // At level 3 the upgrade costs 2 × 2³ = 16; the panel shows the cost and, in brackets,
        // what is held, so with 15 gold the button is hidden and upgrading is refused.
        skull.level = 3;
        skull.amountowned = 16;
        Stats.gold = 15;
        ShowDeckCard(0);
        Assert.Equal("16(15)", Menu.scgoldamounttext.text);
        Assert.Equal("16(16)", Menu.sccardsamounttext.text);
        Assert.False(Menu.scupgradebutton.activeSelf);
        Menu.UpgradeSelectedCard();
        Assert.Equal(3, skull.level);
        Assert.Equal(1, Said("sound error volume 1"));

        // With exactly 16 gold the upgrade goes through, leaving 0 gold and one copy.
        Stats.gold = 16;
        ShowDeckCard(0);
        Assert.True(Menu.scupgradebutton.activeSelf);
        Menu.UpgradeSelectedCard();
        Assert.Equal(4, skull.level);
        Assert.Equal(0, Stats.gold);
        Assert.Equal(1, skull.amountowned);

        // At cardsmaxlevel the button stays hidden and an upgrade is refused, however much gold
        // and how many copies are held.
        skull.level = ValberixGames.cardsmaxlevel;
        skull.amountowned = 100000;
        Stats.gold = 100000;
        ShowDeckCard(0);
        Assert.False(Menu.scupgradebutton.activeSelf);
        Menu.UpgradeSelectedCard();
        Assert.Equal(ValberixGames.cardsmaxlevel, skull.level);
        Assert.Equal(1, Said("sound error volume 1"));
    }

    [Fact]
    public void ACardGoesOnlyIntoADeckSlotOfItsOwnType()
    {
        StartPlayer();
        // This card is refused for deck slot 0 and accepted in slot 7, the slot that matches its
        // type.
        CardInfo axe = Stats.cardsowned[1, 3];
        axe.amountowned = 1;
        Menu.GoToState(1);
        Engine.Run(4);
        int shown = Menu.cardsownedcontainers.FindIndex(c => c.GetComponentInChildren<Card>().cardinfo == axe);
        Menu.SelectCardNotInDeck(shown);
        Menu.SelectCardNotInDeck(shown);
        Menu.AddToDeck();
        Menu.SelectCardInDeck(0);
        Assert.Equal(1, Said("sound error volume 1"));
        Assert.DoesNotContain(axe, Stats.deck1);
        Menu.SelectCardInDeck(7);
        Assert.Same(axe, Stats.deck1[7]);
    }

    [Fact]
    public void OneChestUnlocksAtATimeForADiamondPerTenMinutesLeftAndKeepsItsClock()
    {
        StartPlayer();
        // A type 3 chest is put in slot 1, and the chest buttons are refreshed before they are
        // used.
        Stats.chests[1] = new ChestInfo(3);
        Menu.UpdateChests();
        Engine.Run(0.1f);
        // While slot 0 is unlocking, starting a second chest is refused and it stays locked.
        Menu.ActivateChest(0);
        Menu.ActivateChest(1);
        Assert.Equal(0, Stats.chests[1].state);
        Assert.Equal(1, Said("sound error volume 1"));

        // With 3000 s gone of 9000, 6000 s are left: 100 minutes, so 10 diamonds. Nine are too
        // few, so the chest stays at state 1 and the counter shakes; with ten it opens and the
        // diamonds drop to 0.
        Stats.chests[0].timeofstartunlock = DateTime.Now.AddSeconds(-3000);
        Stats.diamonds = 9;
        Engine.Run(0.1f);
        Menu.ActivateChest(0);
        Assert.Equal(1, Stats.chests[0].state);
        Assert.Equal(9, Stats.diamonds);
        Assert.True(Menu.diamondsbggoanim.parameters.ContainsKey("ToShake"));
        Stats.diamonds = 10;
        Menu.ActivateChest(0);
        Assert.Equal(2, Stats.chests[0].state);
        Assert.Equal(0, Stats.diamonds);

        // Chest 1 then unlocks, and its start time survives a quit and restart: one hour into
        // seven, the timer reads 5:59:5x, and a start 25201 s ago, one second past seven hours,
        // opens it.
        Menu.ActivateChest(1);
        Stats.chests[1].timeofstartunlock = DateTime.Now.AddSeconds(-3600);
        Engine.Quit();
        Start();
        Assert.Equal(1, Stats.chests[1].state);
        Assert.StartsWith("5:59:5", Menu.chestbuttons[1].GetComponentInChildren<Chest>().timeforunlocktextunlocked.text);
        Stats.chests[1].timeofstartunlock = DateTime.Now.AddSeconds(-25201);
        Engine.Run(0.1f);
        Assert.Equal(2, Stats.chests[1].state);
    }

    [Fact]
    public void MoreManaWinsATieWinsAboveZeroAndWinsInARowCount()
    {
        StartPlayer();
        // A 50 to 50 tie counts as a win: one win, 16 to 24 experience posted as the score, the
        // first-win achievement and the win music.
        EndAIMatch(50, 50);
        Assert.True(Manager.gamewon);
        Assert.Equal(1, Stats.wins);
        Assert.InRange(Stats.experience, 16, 24);
        Assert.Equal(1, Said("score Experience " + Stats.experience));
        Assert.Equal(1, Said("achievement 1 Win"));
        Assert.Equal(1, Said("play win volume 1"));
        Canvas.ToMainMenu();

        // Starting from three wins in a row, this 30 to 10 win unlocks both the streak and the
        // Double Victory achievements.
        Stats.winsinarow = 3;
        EndAIMatch(30, 10);
        Assert.Equal(1, Said("achievement Win Streak"));
        Assert.Equal(1, Said("achievement Double Victory"));
        Canvas.ToMainMenu();
        // No interstitial follows the first two returns to the menu; the third, after the 0 to 0
        // match, shows one.
        Assert.Equal(0, Said("interstitial ad shown"));

        int experience = Stats.experience;
        // A tie at zero is a loss that resets the streak and gives no experience; a real loss then
        // gives 4 to 11.
        EndAIMatch(0, 0);
        Assert.False(Manager.gamewon);
        Assert.Equal(0, Stats.winsinarow);
        Assert.Equal(experience, Stats.experience);
        Canvas.ToMainMenu();
        Assert.Equal(1, Said("interstitial ad shown"));
        EndAIMatch(10, 20);
        Assert.False(Manager.gamewon);
        Assert.InRange(Stats.experience - experience, 4, 11);
    }

    [Fact]
    public void TheMatchChestTakesTheLastFreeSlotAndNoneWhenAllAreFull()
    {
        StartPlayer();
        // With slot 2 filled, the match chest goes into slot 3, the last free slot, and slot 1
        // stays empty.
        Stats.chests[2] = new ChestInfo(3);
        EndAIMatch(0, 10);
        Assert.NotEqual(0, Stats.chests[3].chesttype);
        Assert.Equal(0, Stats.chests[1].chesttype);
        Canvas.ToMainMenu();

        // Once every slot is filled, a match gives no chest and the chest panel stays empty.
        Stats.chests[1] = new ChestInfo(1);
        int[] full = Stats.chests.Select(c => c.chesttype).ToArray();
        EndAIMatch(0, 10);
        Assert.Equal(full, Stats.chests.Select(c => c.chesttype));
        Assert.Null(Canvas.chestobtained.GetComponentInChildren<Chest>());
    }

    [Fact]
    public void OnlyALoneLivingUnitCapturesAndCastlesStay()
    {
        StartPlayer();
        StartOnlineMatch();
        // strongholds[4] has an own unit and an enemy unit side by side, and strongholds[5] is
        // where an enemy lies defeated, so neither changes hands; an own unit on the right castle
        // does not take it either.
        Stronghold middle = Manager.strongholds[4].GetComponent<Stronghold>();
        Stronghold underfallen = Manager.strongholds[5].GetComponent<Stronghold>();
        Unit mine = MakeUnit(2, true, Vector3.zero);
        Unit theirs = MakeUnit(2, false, new Vector3(0.5f, 0, 0));
        MakeUnit(2, false, new Vector3(8, 0, 5)).GetDamage(100);
        MakeUnit(2, true, Canvas.castleright.position);
        Engine.Run(0.1f);
        Assert.Equal(Team.TeamType.Neutral, middle.teamtype);
        Assert.Equal(Team.TeamType.Neutral, underfallen.teamtype);
        Assert.Equal(Team.TeamType.Right, Canvas.castleright.GetComponent<Stronghold>().teamtype);
        // Once the enemy beside it falls, the own unit is alone and takes the middle for the left
        // team.
        theirs.GetDamage(100);
        Engine.Run(0.1f);
        Assert.Equal(Team.TeamType.Left, middle.teamtype);
    }

    [Fact]
    public void EachSpellDoesWhatItsCardSays()
    {
        StartPlayer();
        StartOnlineMatch();
        // Units stand 9 apart so that each spell reaches only its own target; one more enemy with
        // 0.1 health shares the meteor's spot so it can be defeated.
        Unit burnt = MakeUnit(3, false, new Vector3(-18, 0, 10));
        Unit spared = MakeUnit(3, true, new Vector3(-9, 0, 10));
        Unit healed = MakeUnit(3, true, new Vector3(0, 0, 10));
        healed.health = 10;
        Unit frozen = MakeUnit(3, false, new Vector3(9, 0, 10));
        frozen.MoveTo(new Vector3(9, 0, -10));
        Unit held = MakeUnit(3, false, new Vector3(18, 0, 10));
        held.MoveTo(new Vector3(18, 0, -10));
        Unit defeated = MakeUnit(3, false, new Vector3(-18, 0, -10));
        Unit turned = MakeUnit(3, false, new Vector3(0, 0, -10));
        MakeUnit(3, false, new Vector3(-18, 0, 10)).health = 0.1f;
        // By specialid: 0 hurts enemies only, 3 heals, 2 slows to speed 0.34, 4 holds a unit in
        // place, 5 defeats it and is gone at once, and 6 turns it to the caster's team.
        Spell meteor = Cast(0, burnt);
        Cast(0, spared);
        Cast(3, healed);
        Cast(2, frozen);
        Cast(4, held);
        Spell defeat = Cast(5, defeated);
        Cast(6, turned);
        // A spell with specialid 1 cast on empty ground ends within 1.2 s, while the meteor is
        // still there.
        GameObject flamesgo = UnityEngine.Object.Instantiate(Canvas.spellPrefab, new Vector3(-9, 0, -10), Quaternion.identity);
        flamesgo.GetComponent<Spell>().InitSpell(new CardInfo(2, 1, 1), Team.TeamType.Left);
        Engine.Run(1);
        Assert.InRange(burnt.health, 19.8f, 20.1f);
        Assert.Equal(22f, spared.health, 3);
        Assert.InRange(healed.health, 11.9f, 12.2f);
        Assert.Equal(0.34f, frozen.speed);
        Assert.InRange(Vector3.Distance(frozen.transform.position, new Vector3(9, 0, 10)), 0.1f, 0.5f);
        Assert.True(Vector3.Distance(held.transform.position, new Vector3(18, 0, 10)) < 0.3f);
        Assert.True(defeated.health <= 0);
        Assert.True(defeat == null);
        // Two defeats are counted: the 0.1 health unit under the meteor and the unit hit by spell
        // 5.
        Assert.Equal(2, SaidStart("achievement 10 Units Defeated progress"));
        Assert.Equal(Team.TeamType.Left, turned.team.teamtype);
        Engine.Run(0.2f);
        Assert.True(flamesgo == null);
        Assert.False(meteor == null);
    }

    [Fact]
    public void EachMessageOfTheOtherPlayerIsCarriedOutAndStalePositionsAreDropped()
    {
        StartPlayer();
        Deal(0, 2);
        // With cardsowned[0, 2] at level 3, the spawn message sent for it carries spid 2 and lvl
        // 3.
        Stats.cardsowned[0, 2].level = 3;
        StartOnlineMatch();
        Play(0, OwnCastle());
        Assert.Contains("\"spid\":2,\"lvl\":3,", Lines.Single(l => l.StartsWith("sent reliable {\"action\":0,")));
        // Unreliable position messages are numbered from 0 upward by one, with no gaps.
        int[] mids = Lines.Where(l => l.StartsWith("sent unreliable ")).Select(l => JsonConvert.DeserializeObject<TalvizoNetworking.UnitsInfosMessage>(l.Substring(16)).mid).ToArray();
        Assert.Equal(Enumerable.Range(0, mids.Length), mids);

        // Each reliable action from the peer is carried out at once: 0 spawns, 1 sets the
        // destination, 2 adds equipment damage, 3 casts a spell for the right team, 4 plays an
        // emote and 5 makes the unit attack the listed ids.
        Room.PeerSend(true, "{\"action\":0,\"unitid\":11,\"thex\":16,\"they\":0,\"thez\":0,\"spid\":2,\"lvl\":2}");
        Unit theirs = Units(false).Single();
        Assert.Equal(2, theirs.cardinfo.level);
        Room.PeerSend(true, "{\"action\":1,\"unitid\":11,\"thex\":8,\"they\":0,\"thez\":-5}");
        Assert.Equal(new Vector3(8, 0, -5), theirs.GetComponent<NavMeshAgent>().destination);
        float damage = theirs.damage;
        Room.PeerSend(true, "{\"action\":2,\"unitid\":11,\"spid\":0,\"lvl\":1}");
        Assert.Equal(damage + 0.4f, theirs.damage, 3);
        Room.PeerSend(true, "{\"action\":3,\"thex\":0,\"they\":0,\"thez\":10,\"spid\":1,\"lvl\":1}");
        Assert.Equal(Team.TeamType.Right, Find<Spell>().teamtype);
        Room.PeerSend(true, "{\"action\":4,\"spid\":1}");
        Assert.NotNull(GameObject.Find("EmoteParticles1"));
        Unit mine = Units(true).Single();
        float health = mine.health;
        Room.PeerSend(true, "{\"action\":5,\"unitid\":11,\"uidstoattk\":[" + mine.unitid + "]}");
        Engine.Run(0.5f);
        Assert.Equal(health - theirs.damage, mine.health, 3);

        // Position messages can also carry a y rotation; one whose mid is lower than one already
        // applied is ignored.
        Room.PeerSend(false, "{\"mid\":10,\"unitsinfoformessage\":[{\"unitid\":11,\"posx\":5,\"posy\":0,\"posz\":5,\"roty\":90}]}");
        Assert.Equal(new Vector3(5, 0, 5), theirs.transform.position);
        Assert.Equal(90f, theirs.transform.rotation.eulerAngles.y, 2);
        Room.PeerSend(false, "{\"mid\":9,\"unitsinfoformessage\":[{\"unitid\":11,\"posx\":1,\"posy\":0,\"posz\":1}]}");
        Assert.Equal(new Vector3(5, 0, 5), theirs.transform.position);

        // Regaining focus during an online match ends it as a loss.
        Engine.Focus();
        Assert.True(Canvas.endmatch.activeSelf);
        Assert.False(Manager.gamewon);
    }

    [Fact]
    public void APaidDiamondPackGrantsItsBonusAndShowsIt()
    {
        StartPlayer();
        // When the store pays, diamond pack 1 adds 605, taking 43 to 648, and the amount is shown
        // after a tap.
        UnityEngine.Purchasing.Store.pays = true;
        Menu.BuyDiamonds(1);
        Assert.Equal(43 + 605, Stats.diamonds);
        Engine.Tap(0, 0);
        Engine.Run(1);
        Assert.Equal("+605 diamonds", Menu.goodscanvas.GetComponent<GoodsCanvas>().goodstext.text);
    }

    [Fact]
    public void TheHandHoldsNoCardTwiceUntilTheDeckRunsOut()
    {
        StartPlayer();
        StartOnlineMatch();
        // NewCard replaces the hand slots in turn, seven times, and after each one the four cards
        // in hand must all differ.
        for (int i = 0; i < 7; i++)
        {
            Canvas.NewCard(i % 4);
            Engine.Frame();
            CardInfo[] hand = Enumerable.Range(0, 4).Select(n => Canvas.cardshandt.GetChild(n).GetComponentInChildren<Card>().cardinfo).ToArray();
            Assert.Equal(4, hand.Distinct().Count());
        }
    }

    [Fact]
    public void TheEnergyBarsFillOneByOneAndAllShowAtFullEnergy()
    {
        StartPlayer();
        StartOnlineMatch();
        // Four seconds fill every bar; 0.3 s after spending 3.7, the first three bars are full,
        // the fourth is 0.55 to 0.7 full and the rest are empty.
        Engine.Run(4);
        Assert.All(Canvas.energybars, b => Assert.Equal(1f, b.transform.localScale.x));
        Manager.UseEnergy(3.7f, true);
        Engine.Run(0.3f);
        float[] widths = Canvas.energybars.Select(b => b.transform.localScale.x).ToArray();
        Assert.Equal(new[] { 1f, 1f, 1f }, widths.Take(3));
        Assert.InRange(widths[3], 0.55f, 0.7f);
        Assert.All(widths.Skip(4), w => Assert.Equal(0f, w));
    }

    [Fact]
    public void TheComputerKeepsToTheUnitLimit()
    {
        // A minute against the computer lets it reach the unit limit but not pass it.
        StartPlayer();
        StartAIMatch();
        Engine.Run(60);
        Assert.Equal(ValberixGames.maxunitsperteam, Units(false).Length);
    }

    // A deck card's details, as two taps on it show them.
    void ShowDeckCard(int n)
    {
        Engine.Run(4);
        Menu.SelectCardInDeck(n);
        Menu.SelectCardInDeck(n);
    }

    // A match against the computer that ends with this mana on each side.
    void EndAIMatch(int mine, int theirs)
    {
        StartAIMatch();
        Manager.GetTeam(true).mana = mine;
        Manager.GetTeam(false).mana = theirs;
        Manager.EndMatch();
        Engine.Run(4);
    }

    // A spell of the local player's on that unit, made as the network makes them.
    static Spell Cast(int specialid, Unit on)
    {
        GameObject go = UnityEngine.Object.Instantiate(Canvas.spellPrefab, on.transform.position, Quaternion.identity);
        Spell spell = go.GetComponent<Spell>();
        spell.InitSpell(new CardInfo(2, specialid, 1), Manager.GetTeam(true).teamtype);
        return spell;
    }
}
