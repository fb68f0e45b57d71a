/// <summary>
/// The player's saved progress; ValberixGames.Load and Save read and write it as JSON. The
/// parameterless constructor makes a new player.
/// </summary>
public class PlayerStats
{
    // Values of selecteddeck.
    public enum Decks { Deck1 = 1, Deck2, Deck3, Deck4 }

    public string name = "Player";
    public int gold;
    public int diamonds;
    public int experience;
    public int wins;
    public int unitsdefeated;
    public int winsinarow;
    public int matchesplayed;
    public int secondsplayedtotal;
    public bool firsttime = true;
    public float volumemusic = 1f;
    public float volumesfx = 1f;
    public int selecteddeck = 1;

    // Each deck slot is the very CardInfo held in cardsowned, so upgrades show in every deck.
    public CardInfo[] deck1;
    public CardInfo[] deck2;
    public CardInfo[] deck3;
    public CardInfo[] deck4;

    // Indexed [cardtype, specialid]; slots CardInfo.Init does not know keep exists false.
    public CardInfo[,] cardsowned = new CardInfo[3, 30];

    // An empty slot holds a chest of type None.
    public ChestInfo[] chests = new ChestInfo[4];

    public bool[] emotesowned = new bool[ValberixGames.emoteprices.Length];

    // The starter deck as {cardtype, specialid}: 7 units, 2 equipment, 2 spells (11 cards, the
    // size MainMenu.SelectCardInDeck allots).
    static int[,] startercards =
    {
        { CardType.Character, 19 }, { CardType.Character, 8 }, { CardType.Character, 5 },
        { CardType.Character, 6 }, { CardType.Character, 22 }, { CardType.Character, 23 },
        { CardType.Character, 2 },
        { CardType.Upgrade, 0 }, { CardType.Upgrade, 8 },
        { CardType.Spell, 0 }, { CardType.Spell, 1 }
    };

    public PlayerStats()
    {
        for (int t = 0; t < cardsowned.GetLength(0); t++)
        {
            for (int s = 0; s < cardsowned.GetLength(1); s++)
            {
                cardsowned[t, s] = new CardInfo(t, s, 1);
            }
        }

        for (int i = 0; i < chests.Length; i++)
        {
            chests[i] = new ChestInfo((int)ChestInfo.ChestType.None);
        }

        deck1 = NewStarterDeck();
        deck2 = NewStarterDeck();
        deck3 = NewStarterDeck();
        deck4 = NewStarterDeck();
    }

    public void SpendDiamonds(int amount)
    {
        diamonds -= amount;
    }

    /// <summary>
    /// A starter deck whose slots are the cardsowned cards themselves, each owned once.
    /// </summary>
    CardInfo[] NewStarterDeck()
    {
        CardInfo[] deck = new CardInfo[startercards.GetLength(0)];
        for (int i = 0; i < deck.Length; i++)
        {
            deck[i] = cardsowned[startercards[i, 0], startercards[i, 1]];
            deck[i].amountowned = 1;
        }
        return deck;
    }
}
