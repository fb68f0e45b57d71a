/*
 * Runs the main menu: switching among the battle, cards and shop views through virtual cameras,
 * scaled tab buttons and music, and filling shop, chest, emote and level widgets from the static
 * ValberixGames tables and the saved player state in ValberixGames.ps. Matchmaking is a coroutine
 * that either waits a random time for an AI game or asks the networking object for a quick match,
 * and ActualStartMatch swaps the menu for the game object. Deck editing is a small state machine
 * over selectedcardindeck, selectedcardnotindeck, selectedcarddeckornot and addingtodeck, and the
 * UpdateCardsInDeck coroutine redraws it. Most purchases only stage ValberixGames.giftstobuy and
 * pricetobuy before opening the confirmation canvas. Upgrading a card relies on
 * ShowSelectedCardCanvas having computed goldneeded and cardsneeded for that same card first.
 */
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using System;


public class MainMenu : MonoBehaviour
{
    public GameObject vccambattle;
    public GameObject vccamcards;
    public GameObject vccamshop;
    public GameObject buttonbattle;
    public GameObject buttoncards;
    public GameObject buttonshop;
    public GameObject chestPrefab;
    /// <summary>
    /// One parent slot per chest; UpdateChests indexes it with every index of ps.chests, so it
    /// needs at least that many entries.
    /// </summary>
    public Transform[] chestbuttons;
    public GameObject mainmenugo;
    public GameObject gamego;
    public ObjectReferences objrefs;
    public GameObject goodscanvas;
    public GameObject searchingopponent;
    public GameObject buyconfirmationcanvas;


    public TextMeshProUGUI goldtext;
    public TextMeshProUGUI diamondstext;
    public TextMeshProUGUI startmatchtimetext;
    public TextMeshProUGUI startmatchestimatedtimetext;

    public Animator diamondsbggoanim;
    public Animator goldbggoanim;
    public ScrollRect shopscrollrect;

    public GameObject levelimagescale;
    public TextMeshProUGUI leveltext;
    public TextMeshProUGUI experiencetext;
    
    /// <summary>
    /// Filled by index from ValberixGames.exclusivechestsprices, so entry i shows the price
    /// BuyExclusiveChest(i) charges.
    /// </summary>
    public TextMeshProUGUI[] excchestpricetexts;

    public Button[] emotesBs;

    /// <summary>
    /// These three arrays are walked together by one index against goldprices, goldamounts and
    /// goldbonuspercent, with the loop length taken from goldpricetexts.
    /// </summary>
    public TextMeshProUGUI[] goldpricetexts;
    public TextMeshProUGUI[] goldamounttexts;
    public TextMeshProUGUI[] goldbonustexts;

    /// <summary>
    /// These are TextMeshPro components, not the UGUI ones above; they are indexed in step with
    /// diamondamounts and diamondbonuspercent.
    /// </summary>
    public TextMeshPro[] diamondamounttexts;
    public TextMeshPro[] diamondbonustexts;

    public ScrollRect cardscrollrect;
    public GameObject cardscontent;
    /// <summary>
    /// deckselections is read with selecteddeck - 1, so deck numbers run from 1; deckcards holds
    /// one slot per deck card and UpdateCardsInDeck reads thedeck[i] for each slot.
    /// </summary>
    public Transform[] deckselections;
    public Transform[] deckcards;
    public Transform selecteddeckmarker;
    public Transform ownedcards;
    public GameObject cardbuttonPrefab;
    public TextMeshProUGUI mstatustext;
    public GameObject addtodeckbutton;
    [HideInInspector]
    public List<GameObject> cardsownedcontainers = new List<GameObject>();
    /// <summary>
    /// -1 means nothing is selected; this one indexes deckcards and the next one indexes
    /// cardsownedcontainers.
    /// </summary>
    int selectedcardindeck = -1;
    int selectedcardnotindeck = -1;
    public GameObject selectedcardcanvas;
    public TextMeshProUGUI scnametext;
    public TextMeshProUGUI scleveltext;
    public TextMeshProUGUI scdescriptiontext;
    public TextMeshProUGUI scdamagetext;
    public TextMeshProUGUI schealthtext;
    public TextMeshProUGUI scattackspeedtext;
    public TextMeshProUGUI scspeedtext;
    public TextMeshProUGUI scgoldamounttext;
    public TextMeshProUGUI sccardsamounttext;
    public GameObject scupgradebutton;
    /// <summary>
    /// The CardInfo shown in the card canvas; upgrading and adding to the deck act on this
    /// instance.
    /// </summary>
    public CardInfo selectedcard;

    [HideInInspector]
    public MMState mmstate;
    public enum MMState
    {
        Battle,
        Cards,
        Shop
    }

    /// <summary>
    /// Costs cached by the last ShowSelectedCardCanvas call; UpgradeSelectedCard charges these
    /// values without recomputing them.
    /// </summary>
    int goldneeded = 2;
    int cardsneeded = 2;

    /// <summary>
    /// Kept so CancelMatch and ActualStartMatch can stop the search loop.
    /// </summary>
    Coroutine startmatchcor;

    /// <summary>
    /// Kept so each rebuild stops the previous one before it starts, which prevents two rebuilds
    /// from filling the same slots.
    /// </summary>
    Coroutine updatecardsindeck;
    /// <summary>
    /// 0 means nothing tilted or the card canvas was just opened, 1 a deck card is tilted, 2 an
    /// owned card is tilted; ShowSelectedCardCanvas offers the add-to-deck button only for 2.
    /// </summary>
    int selectedcarddeckornot = 0;
    /// <summary>
    /// Set by AddToDeck; while true, the next tap on a deck slot tries to put selectedcard in that
    /// slot.
    /// </summary>
    bool addingtodeck;
   
    void Start()
    {

    }
    /// <summary>
    /// Rebuilds the whole menu each time this component is enabled, loading saved data first if
    /// none is in memory yet.
    /// </summary>
    void OnEnable()
    {
        if (ValberixGames.ps == null)
        {
            ValberixGames.Load();
        }

        // Overlays are hidden so the menu always opens on the plain battle view.
        gamego.SetActive(false);
        searchingopponent.SetActive(false);
        objrefs.settingscanvas.gameObject.SetActive(false);
        goodscanvas.SetActive(false);

        buyconfirmationcanvas.SetActive(false);
        GoToState(0);
        UpdateChests();
        UpdateEmotes();

        // A normalized y of 1 is the top of a ScrollRect's content.
        shopscrollrect.normalizedPosition = new Vector2(0, 1);

        for (int i = 0; i < excchestpricetexts.Length; i++)
        {
            // "n0" prints with the current culture's group separator and no decimals, e.g. 12500
            // as "12,500" in English.
            excchestpricetexts[i].text = ValberixGames.exclusivechestsprices[i].ToString("n0");
        }

        for (int i = 0; i < goldpricetexts.Length; i++)
        {
            goldpricetexts[i].text = ValberixGames.goldprices[i].ToString("n0");
            goldamounttexts[i].text = ValberixGames.goldamounts[i].ToString("n0");
            goldbonustexts[i].text = ValberixGames.goldbonuspercent[i].ToString("n0")+"%";
        }

        for (int i = 0; i < diamondamounttexts.Length; i++)
        {
            diamondamounttexts[i].text = ValberixGames.diamondamounts[i].ToString("n0");
            diamondbonustexts[i].text = ValberixGames.diamondbonuspercent[i].ToString("n0") + "%";
        }

        leveltext.text = ValberixGames.GetPlayerLevel().ToString();
        experiencetext.text = ValberixGames.GetPlayerExperienceThisLevel().ToString();
        // The bar reaches full width at 100 experience; for example 45 experience gives an x scale
        // of 0.45.
        levelimagescale.transform.localScale = new Vector3(ValberixGames.GetPlayerExperienceThisLevel() / 100f, 1, 1);

        // On first launch the starter gifts are queued and shown, 43 diamonds are also added
        // straight to the balance, and the first chest slot gets a common chest.
        if (ValberixGames.ps.firsttime)
        {
            ValberixGames.giftstobuy.Clear();
            ValberixGames.giftstobuy.Add(new GiftInfo(1, 1, 0, 9));
            ValberixGames.giftstobuy.Add(new GiftInfo(2, 100, 0, 8));
            ValberixGames.giftstobuy.Add(new GiftInfo(3, 43, 0, 7));
            ValberixGames.ps.diamonds += 43;
            ShowGoods();

            ValberixGames.ps.chests[0] = new ChestInfo((int)ChestInfo.ChestType.Common);

            // Cleared before the Save below, so the starter gifts are not granted again on a later
            // launch.
            ValberixGames.ps.firsttime = false;

            UpdateChests();
        }

        // Runs Init on every entry of the two-dimensional cardsowned grid, whether the card exists
        // or not, before the state is saved.
        for (int k = 0; k < ValberixGames.ps.cardsowned.GetLength(0); k++)
        {
            for (int ll = 0; ll < ValberixGames.ps.cardsowned.GetLength(1); ll++)
            {
                ValberixGames.ps.cardsowned[k, ll].Init();
            }
        }

        ValberixGames.Save();

        HideSelectedCardCanvas();
    }
    void Update()
    {
        // Refreshed every frame, so balance changes from purchases or upgrades show without any
        // explicit call.
        goldtext.text = ValberixGames.ps.gold.ToString("n0");
        diamondstext.text = ValberixGames.ps.diamonds.ToString("n0");

    }

    public void Play()
    {
        // The flag must be set before the coroutine starts because StartMatch reads it on its
        // first step.
        ValberixGames.isAIgame = false;
        startmatchcor = StartCoroutine(StartMatch());
    }
    public void PlayAI()
    {
        ValberixGames.isAIgame = true;
        startmatchcor = StartCoroutine(StartMatch());
    }

    public void CancelMatch()
    {
        searchingopponent.SetActive(false);
        objrefs.audiomanager.PlayMusic(0); //Menu

        // Leaving the room happens even for an AI search.
        objrefs.lestatnetworking.LeaveTheRoomNicely();

        if (startmatchcor != null)
        {
            StopCoroutine(startmatchcor);
        }
    }
    /// <summary>
    /// Shows the search overlay and counts up a timer each frame until something stops this
    /// coroutine.
    /// </summary>
    IEnumerator StartMatch()
    {
        searchingopponent.SetActive(true);
        objrefs.audiomanager.PlayMusic(7);

        float t = 0;
        // The AI match starts after 4 to 7 seconds; the displayed estimate is that time shifted by
        // up to one second either way, e.g. randtime 5.2 and xrand -0.7 show "Estimated: 4.50".
        float randtime = UnityEngine.Random.Range(4f, 7f);

        float xrand = UnityEngine.Random.Range(-1f, 1f);
        float estimatedtime = randtime + xrand;
        startmatchestimatedtimetext.text = "Estimated: " + estimatedtime.ToString("f2");

        if (!ValberixGames.isAIgame)
        {
           
            // For an online match this loop never starts the game itself; it ends only when
            // ActualStartMatch or CancelMatch stops it.
            objrefs.lestatnetworking.CreateQuickMatch();
        }

        while (true)
        {
            
            t += Time.deltaTime;

            // Pads with a leading zero under ten seconds, e.g. 3.5 shows "03.50".
            startmatchtimetext.text = (t < 10 ? "0" : "") + t.ToString("f2");
            if(ValberixGames.isAIgame)
            {
                if (t >= randtime)
                {
                    // ActualStartMatch stops this coroutine, so the loop does not run again after
                    // this call.
                    ActualStartMatch(true);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Public so the online path can call it with false; it swaps the menu object for the game
    /// object and hides the search overlay.
    /// </summary>
    public void ActualStartMatch(bool isaigame)
    {
        ValberixGames.isAIgame = isaigame;
        if(startmatchcor !=null)
        {
            StopCoroutine(startmatchcor);
        }
        gamego.SetActive(true);
        searchingopponent.SetActive(false);
        mainmenugo.SetActive(false);
    }

    /// <summary>
    /// Takes 0 for battle, 1 for cards and 2 for shop; any other value changes no camera or button
    /// but still plays music 0.
    /// </summary>
    public void GoToState(int mms)
    {
        int musicnum = 0;
        growbuttonsid++;

        switch (mms)
        {
            case 0:
                vccambattle.SetActive(true);
                vccamcards.SetActive(false);
                vccamshop.SetActive(false);
                musicnum = 0;

                mmstate = MMState.Battle;

                StartCoroutine(GrowButton(buttonbattle.transform, true));
                StartCoroutine(GrowButton(buttoncards.transform, false));
                StartCoroutine(GrowButton(buttonshop.transform, false));

                buttonbattle.GetComponentInChildren<ParticleSystem>().Play();

                break;
            case 1:
                vccambattle.SetActive(false);
                vccamcards.SetActive(true);
                vccamshop.SetActive(false);
                musicnum = 5;
                // The deck view is rebuilt only on entering the cards state, so repeated taps on
                // the cards tab do not restart the rebuild.
                if (mmstate != MMState.Cards)
                {
                    if(updatecardsindeck != null)
                    {
                        StopCoroutine(updatecardsindeck);
                    }
                    updatecardsindeck = StartCoroutine(UpdateCardsInDeck());
                }
                mmstate = MMState.Cards;

                StartCoroutine(GrowButton(buttonbattle.transform, false));
                StartCoroutine(GrowButton(buttoncards.transform, true));
                StartCoroutine(GrowButton(buttonshop.transform, false));

                buttoncards.GetComponentInChildren<ParticleSystem>().Play();

                break;
            case 2:
                vccambattle.SetActive(false);
                vccamcards.SetActive(false);
                vccamshop.SetActive(true);
                musicnum = 6;

                mmstate = MMState.Shop;

                StartCoroutine(GrowButton(buttonbattle.transform, false));
                StartCoroutine(GrowButton(buttoncards.transform, false));
                StartCoroutine(GrowButton(buttonshop.transform, true));

                buttonshop.GetComponentInChildren<ParticleSystem>().Play();

                break;
            default:

                break;
        }
        // Music indexes are 0 for battle, 5 for cards and 6 for shop.
        objrefs.audiomanager.PlayMusic(musicnum);
    }

    // Each GoToState counts up, so the button animations of an earlier tap stop.
    int growbuttonsid;

    /// <summary>
    /// Scales a tab button by one unit per second, clamped between 1 and 1.24, so a full grow from
    /// 1 takes about 0.24 s; the loop stops early once a later GoToState raises growbuttonsid.
    /// </summary>
    IEnumerator GrowButton(Transform thebutton, bool tobig)
    {
        int id = growbuttonsid;
        float nscale = thebutton.localScale.x;
        if (tobig)
        {
            while(nscale<1.24f && id == growbuttonsid)
            {
                nscale += Time.deltaTime;
                if (nscale >= 1.24f)
                {
                    nscale = 1.24f;
                }
                thebutton.localScale = new Vector3(nscale, nscale, nscale);
                yield return null;
            }
        }
        else
        {
            while (nscale > 1f && id == growbuttonsid)
            {
                nscale -= Time.deltaTime;
                if (nscale <= 1f)
                {
                    nscale = 1f;
                }
                thebutton.localScale = new Vector3(nscale, nscale, nscale);
                yield return null;
            }
        }


    }

    /// <summary>
    /// Stores the 1-based deck number, drops both selections, and redraws the deck and owned-card
    /// views.
    /// </summary>
    public void SelectDeck(int num)
    {
        selectedcardindeck = -1;
        selectedcardnotindeck = -1;
        ValberixGames.ps.selecteddeck = num;
        if(updatecardsindeck != null)
        {
            StopCoroutine(updatecardsindeck);
        }
        updatecardsindeck = StartCoroutine(UpdateCardsInDeck());
    }

    /// <summary>
    /// Rebuilds the deck slots and the owned-card grid, yielding one frame per card so the work
    /// spreads over several frames.
    /// </summary>
    public IEnumerator UpdateCardsInDeck()
    {
        selecteddeckmarker.position = deckselections[ValberixGames.ps.selecteddeck-1].position;

        for (int i = 0; i < cardsownedcontainers.Count; i++)
        {
            Destroy(cardsownedcontainers[i]);
        }
        cardsownedcontainers.Clear();

        // Old deck cards are found as Card components under cardscontent and destroyed before new
        // ones are made.
        Card[] currentcards = cardscontent.transform.GetComponentsInChildren<Card>();
        for (int i = 0; i < currentcards.Length; i++)
        {
            Destroy(currentcards[i].gameObject);
        }

        // deck1 stays the result when selecteddeck is outside 1 to 4.
        CardInfo[] thedeck = ValberixGames.ps.deck1;

        switch (ValberixGames.ps.selecteddeck)
        {
            case 1:
                thedeck = ValberixGames.ps.deck1;
                break;
            case 2:
                thedeck = ValberixGames.ps.deck2;
                break;
            case 3:
                thedeck = ValberixGames.ps.deck3;
                break;
            case 4:
                thedeck = ValberixGames.ps.deck4;
                break;
            default:
                break;
        }

        for (int i = 0; i < deckcards.Length; i++)
        {
            GameObject go = Instantiate(objrefs.gamecanvas.cardPrefab, deckcards[i]);
            go.transform.localPosition = new Vector3(0, 0, -1);
            // Cards start turned 180 degrees about Y; RotateCardTowards turns them away from and
            // back to this pose.
            go.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            go.GetComponent<Card>().InitCard(thedeck[i],Team.TeamType.Neutral);

            go.AddComponent<MeshMasker>();

            // A copy of i is captured because a for-loop variable is shared by every closure made
            // in the loop.
            int iaux = i;
            deckcards[i].GetComponent<Button>().onClick.RemoveAllListeners();
            deckcards[i].GetComponent<Button>().onClick.AddListener(delegate { SelectCardInDeck(iaux); });

            yield return null;
        }

        // cardsaux starts with every grid entry; entries that do not exist or that match a deck
        // card on both cardtype and specialid are then removed, leaving owned cards outside the
        // deck.
        List<CardInfo> cardsaux = new List<CardInfo>();

        for (int i = 0; i < ValberixGames.ps.cardsowned.GetLength(0); i++)
        {
            for (int j = 0; j < ValberixGames.ps.cardsowned.GetLength(1); j++)
            {
                cardsaux.Add(ValberixGames.ps.cardsowned[i,j]);
            }
        }
        List<CardInfo> cardsalreadyingame = new List<CardInfo>();
        for (int i = 0; i < ValberixGames.ps.cardsowned.GetLength(0); i++)
        {
            for (int j = 0; j < ValberixGames.ps.cardsowned.GetLength(1); j++)
            {
                if (ValberixGames.ps.cardsowned[i,j].exists)
                {
                    for (int k = 0; k < thedeck.Length; k++)
                    {
                            if (ValberixGames.ps.cardsowned[i, j].cardtype == thedeck[k].cardtype)
                                if (ValberixGames.ps.cardsowned[i, j].specialid == thedeck[k].specialid)
                                {
                                    cardsalreadyingame.Add(ValberixGames.ps.cardsowned[i, j]);
                                }

                    }
                }
                else
                {
                    cardsalreadyingame.Add(ValberixGames.ps.cardsowned[i,j]);
                }
            }
        }

        for (int i = 0; i < cardsalreadyingame.Count; i++)
        {
            // The Contains check keeps an entry that matched two deck cards from being removed
            // twice.
            if(cardsaux.Contains(cardsalreadyingame[i]))
            {
                cardsaux.Remove(cardsalreadyingame[i]);
            }
        }

        // Four columns at x = -240 + 160 * column (-240, -80, 80, 240); rows start at y -160 and
        // drop 210 every four cards, so the sixth card sits at (-80, -370).
        int xaux = 0;
        float lastypos = -160;
        //ownedcards
        for (int i = 0; i < cardsownedcontainers.Count; i++)
        {
            Destroy(cardsownedcontainers[i]);
        }
        cardsownedcontainers.Clear();
        for (int i = 0; i < cardsaux.Count; i++)
        {
            GameObject go = Instantiate(cardbuttonPrefab, ownedcards);
            cardsownedcontainers.Add(go);
            go.transform.localPosition = new Vector3(-240 + xaux * 160,lastypos,0);
            GameObject go2 = Instantiate(objrefs.gamecanvas.cardPrefab, go.transform);
            go2.transform.localPosition = new Vector3(0, 0, -1);
            go2.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            go2.GetComponent<Card>().InitCard(cardsaux[i], Team.TeamType.Neutral);
            go2.AddComponent<MeshMasker>();
            int iaux = i;
            go.GetComponent<Button>().onClick.RemoveAllListeners();
            go.GetComponent<Button>().onClick.AddListener(delegate { SelectCardNotInDeck(iaux); });

            // Cards with none owned are dimmed and cannot be tapped.
            if (cardsaux[i].amountowned > 0)
            {
                go2.GetComponent<Card>().bgr.material.color = new Color(1f, 1f, 1f, 1f);
                go.GetComponent<Button>().interactable = true;
            }
            else
            {
                go2.GetComponent<Card>().bgr.material.color = new Color(0.21f, 0.21f, 0.21f, 1f);
                go.GetComponent<Button>().interactable = false;
            }

            xaux++;

            if(xaux>3)
                {
                xaux = 0;
                lastypos -= 210;
                }

            yield return null;
        }
    }

    /// <summary>
    /// The first tap on a deck slot tilts that card, a second tap on the same slot opens its
    /// details; in add-to-deck mode the tap instead tries to put selectedcard in that slot.
    /// </summary>
    public void SelectCardInDeck(int num)
    {
        // Any tilted owned card is turned back first so only one card is tilted at a time.
        if(selectedcardnotindeck!=-1)
        {
            StartCoroutine(RotateCardTowards(cardsownedcontainers[selectedcardnotindeck].GetComponentInChildren<Card>().transform, true));
            selectedcardnotindeck = -1;

        }

        if (addingtodeck)
        {
            
            CardInfo[] thedeck = new CardInfo[11];

            switch (ValberixGames.ps.selecteddeck)
            {
                case 1:
                    // These arrays are references, so writing into thedeck below changes the saved
                    // deck itself.
                    thedeck = ValberixGames.ps.deck1;
                    break;
                case 2:
                    thedeck = ValberixGames.ps.deck2;
                    break;
                case 3:
                    thedeck = ValberixGames.ps.deck3;
                    break;
                case 4:
                    thedeck = ValberixGames.ps.deck4;
                    break;
                default:
                    break;
            }

            int numupgrades = 0;
            int numspells = 0;

            for (int i = 0; i < thedeck.Length; i++)
            {
                if (thedeck[i].cardtype == CardType.Upgrade)
                {
                    numupgrades++;
                    }
                if(thedeck[i].cardtype == CardType.Spell)
                {
                    numspells++;
                }
            }

                    // The swap is allowed only between cards of the same type, e.g. a spell can
                    // replace only a spell slot.
                    if (selectedcard.cardtype == thedeck[num].cardtype)
                    {
                            thedeck[num] = selectedcard;
                            selectedcarddeckornot = 0;

                            if (updatecardsindeck != null)
                            {
                                StopCoroutine(updatecardsindeck);
                            }
                            updatecardsindeck = StartCoroutine(UpdateCardsInDeck());

                            ValberixGames.Save();
                            addingtodeck = false;
                    }
                    else
                    {
                        objrefs.audiomanager.PlaySfx(1); //Error Sound
                    }
            
        }
        else
        {
            // The previously tilted deck card is turned back before a new one is tilted.
            if(selectedcardindeck!=-1)
            {
                StartCoroutine(RotateCardTowards(deckcards[selectedcardindeck].GetComponentInChildren<Card>().transform, true));
            }

            selectedcarddeckornot = 1;
            if (selectedcardindeck != num)
            {
                selectedcardindeck = num;
                StartCoroutine(RotateCardTowards(deckcards[selectedcardindeck].GetComponentInChildren<Card>().transform, false));
            }
            else
            {
                selectedcard = deckcards[selectedcardindeck].GetComponentInChildren<Card>().cardinfo;
                ShowSelectedCardCanvas();
                selectedcardindeck = -1;
                selectedcarddeckornot = 0;
            }

        }
        
    }

    /// <summary>
    /// Same two-tap pattern as SelectCardInDeck for owned cards; any tap here also cancels a
    /// pending add-to-deck.
    /// </summary>
    public void SelectCardNotInDeck(int num)
    {
        if (selectedcardindeck != -1)
        {
            StartCoroutine(RotateCardTowards(deckcards[selectedcardindeck].GetComponentInChildren<Card>().transform, true));
            selectedcardindeck = -1;

        }

        if (addingtodeck)
        {
            addingtodeck = false;

        }

        if (selectedcardnotindeck!=-1)
        {
            StartCoroutine(RotateCardTowards(cardsownedcontainers[selectedcardnotindeck].GetComponentInChildren<Card>().transform, true));
        }

        // Marks the selection as an owned card so the details canvas offers the add-to-deck
        // button.
        selectedcarddeckornot = 2;
        if (selectedcardnotindeck != num)
        {
            selectedcardnotindeck = num;
            StartCoroutine(RotateCardTowards(cardsownedcontainers[selectedcardnotindeck].GetComponentInChildren<Card>().transform, false));
        }
        else
        {
            selectedcard = cardsownedcontainers[selectedcardnotindeck].GetComponentInChildren<Card>().cardinfo;
            ShowSelectedCardCanvas();
            selectedcardnotindeck = -1;
            selectedcarddeckornot = 0;
        }

    }

    /// <summary>
    /// Turns a card by 720 degrees per second for about a quarter second, roughly 180 degrees, then
    /// snaps its facing exactly, because the last frame can overshoot the timer.
    /// </summary>
    private IEnumerator RotateCardTowards(Transform cardt, bool behind)
    {
        float timetorotateback = 0;
        while (timetorotateback <= 1)
        {
            timetorotateback += Time.deltaTime * 4;
            if (behind)
            {
                cardt.Rotate(0f, 180f * Time.deltaTime * 4, 0f);
            }
            else
            {
                cardt.Rotate(0f, -180f * Time.deltaTime * 4, 0f);
            }
            yield return null;
        }
        if (behind)
        {
            cardt.forward = -Vector3.forward;
        }
        else
        {
            cardt.forward = Vector3.forward;
        }
    }

    /// <summary>
    /// Destroys every object tagged Chest and puts a new chest under the matching slot for each
    /// entry of ps.chests.
    /// </summary>
    public void UpdateChests()
    {
        GameObject[] foundchests = GameObject.FindGameObjectsWithTag("Chest");
        if (foundchests != null)
        {
            for (int i = 0; i < foundchests.Length; i++)
            {
                Destroy(foundchests[i]);
            }
        }

        for (int i = 0; i < ValberixGames.ps.chests.Length; i++)
        {
            GameObject go = Instantiate(chestPrefab, chestbuttons[i]);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.GetComponent<Chest>().Init(ValberixGames.ps.chests[i]);
        }
        
    }

    /// <summary>
    /// Owned emotes get a disabled button, the "Owned" label and a hidden price icon;
    /// objrefs.emotes, ps.emotesowned and emoteprices are indexed in step with emotesBs.
    /// </summary>
    public void UpdateEmotes()
    {
        for (int i = 0; i < emotesBs.Length; i++)
        {
            emotesBs[i].image.sprite = objrefs.emotes[i];
            emotesBs[i].interactable = !ValberixGames.ps.emotesowned[i];

            TextMeshProUGUI theprice = emotesBs[i].transform.Find("PriceDiamondsText").GetComponent<TextMeshProUGUI>();
            theprice.transform.GetChild(0).gameObject.SetActive(!ValberixGames.ps.emotesowned[i]);
            theprice.text = ValberixGames.ps.emotesowned[i] ? "Owned" : ValberixGames.emoteprices[i].ToString("n0");
            if(ValberixGames.ps.emotesowned[i])
                theprice.color = Color.white;
        }
    }

    public void ActivateChest(int nchest)
    {
        // The slot's first child is taken as its chest.
        Transform childchest = chestbuttons[nchest].GetChild(0);
        if (childchest != null)
        {
            Chest chestb = childchest.GetComponent<Chest>();
            if (chestb != null)
            {
                // Empty slots ignore taps. A tap on a locked chest starts the unlock, on an
                // unlocking one unlocks it early and on an unlocked one opens it.
                if (chestb.chestinfo.chesttype == (int)ChestInfo.ChestType.None)
                    return;
                switch (chestb.chestinfo.state)
                {
                    case (int)ChestInfo.ChestState.Locked:
                        // Only one chest may be unlocking at a time.
                        for (int i = 0; i < ValberixGames.ps.chests.Length; i++)
                        {
                            if (ValberixGames.ps.chests[i].state == (int)ChestInfo.ChestState.Unlocking)
                            {
                                objrefs.audiomanager.PlaySfx(1); //Error sound
                                return;
                            }
                        }

                        // Use the EasyMobile.Notifications class to schedule a notification, customize title and message as needed
                        EasyMobile.NotificationContent notifcontent = new EasyMobile.NotificationContent();

                        notifcontent.title = "Crash King Chest!";
                        notifcontent.subtitle = "Chest Ninja System";
                        notifcontent.body = "Your Chest is ready to be opened :D";

                        // The delay is the chest's timeneededforunlock in seconds, scheduled as
                        // the unlock starts.
                        EasyMobile.Notifications.ScheduleLocalNotification(TimeSpan.FromSeconds(chestb.chestinfo.timeneededforunlock), notifcontent);

                        chestb.StartUnlock();
                        
                        break;
                    case (int)ChestInfo.ChestState.Unlocking:
                        chestb.UnlockEarly();
                        break;
                    case (int)ChestInfo.ChestState.Unlocked:
                        chestb.Open();
                        break;
                }
            }
        }
    }

    public void ShowSettings()
    {
        objrefs.settingscanvas.gameObject.SetActive(true);
    }

    /// <summary>
    /// When game services are not ready this call only starts initialization, so the leaderboard
    /// shows on a later tap.
    /// </summary>
    public void ShowLeaderboards()
    {
        if(EasyMobile.GameServices.IsInitialized())
        {
            EasyMobile.GameServices.ShowLeaderboardUI();
        }
        else
        {
            EasyMobile.GameServices.Init();
        }
    }
    /// <summary>
    /// Same pattern as ShowLeaderboards: an uninitialized tap only starts initialization.
    /// </summary>
    public void ShowAchievements()
    {
        if (EasyMobile.GameServices.IsInitialized())
        {
            EasyMobile.GameServices.ShowAchievementsUI();
        }
        else
        {
            EasyMobile.GameServices.Init();
        }
    }

    public void ShowBuyConfirmation()
    {
        buyconfirmationcanvas.SetActive(true);
    }

    public void ShowGoods()
    {
        goodscanvas.SetActive(true);
        goodscanvas.GetComponent<GoodsCanvas>().Init();
    }
    /// <summary>
    /// Jumps to the gold section of the shop and shakes the gold balance to show why the purchase
    /// failed.
    /// </summary>
    public void NotEnoughGold()
    {
        ShowGoldShop();
        goldbggoanim.SetTrigger("ToShake");
        objrefs.audiomanager.PlaySfx(1); //Error Sound
    }

    public void NotEnoughDiamonds()
    {
        ShowDiamondsShop();
        diamondsbggoanim.SetTrigger("ToShake");
        objrefs.audiomanager.PlaySfx(1); //Error Sound
    }

    public void OpenUrl(string theurl)
    {
        Application.OpenURL(theurl);
    }

    public void RateMe()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.valberix.crashking");
    }

    public void ShowDiamondsShop()
    {
        GoToState(2);
        StartCoroutine(MoveScrollRect(0));

    }

    public void ShowGoldShop()
    {
        GoToState(2);
        StartCoroutine(MoveScrollRect(0.182f));

    }
    /// <summary>
    /// Scrolls the shop by 4.3 normalized units per second toward targety, then snaps to it; going
    /// from the top to the gold section at 0.182 takes about 0.19 s.
    /// </summary>
    IEnumerator MoveScrollRect(float targety)
    {
        if(shopscrollrect.normalizedPosition.y <= targety)
        {
            while (shopscrollrect.normalizedPosition.y < targety)
            {
                yield return null;
                shopscrollrect.normalizedPosition = new Vector2(shopscrollrect.normalizedPosition.x, shopscrollrect.normalizedPosition.y + Time.deltaTime*4.3f);
            }
        }
        else
        {
            while (shopscrollrect.normalizedPosition.y > targety)
            {
                yield return null;
                shopscrollrect.normalizedPosition = new Vector2(shopscrollrect.normalizedPosition.x, shopscrollrect.normalizedPosition.y - Time.deltaTime * 4.3f);
            }
        }

        shopscrollrect.normalizedPosition = new Vector2(shopscrollrect.normalizedPosition.x, targety);

    }

    /// <summary>
    /// Indexes 0 to 2 map to chest ids 4 to 6 and chestgoldratios entries 3 to 5; the gold gift is
    /// a random integer from the ratio's x up to but not including y.
    /// </summary>
    public void BuyExclusiveChest(int chestindex)
    {
        int exchestid = 0;
        Vector2 exchestgoldratio = Vector2.zero;
        switch (chestindex)
        {
            case 0:
                exchestid = 4;
                exchestgoldratio = ValberixGames.chestgoldratios[3];
                break;
            case 1:
                exchestid = 5;
                exchestgoldratio = ValberixGames.chestgoldratios[4];
                break;
            case 2:
                exchestid = 6;
                exchestgoldratio = ValberixGames.chestgoldratios[5];
                break;
            default:
                break;
        }

        ValberixGames.giftstobuy.Clear();
        ValberixGames.giftstobuy.Add(new GiftInfo(0, 3, 0, exchestid));
        ValberixGames.giftstobuy.Add(new GiftInfo(2, UnityEngine.Random.Range((int)exchestgoldratio.x, (int)exchestgoldratio.y), 0, 8));
        // Nothing is charged here; this only stages the gifts and the price before the
        // confirmation canvas opens.
        ValberixGames.pricetobuy = ValberixGames.exclusivechestsprices[chestindex];

        ShowBuyConfirmation();
    }

    public void BuySpecialOffer(int soindex)
    {
    }

    public void BuyEmote(int emoteindex)
    {
        ValberixGames.giftstobuy.Clear();
        ValberixGames.giftstobuy.Add(new GiftInfo(1, 1, emoteindex, 9));
        ValberixGames.pricetobuy = ValberixGames.emoteprices[emoteindex];

        ShowBuyConfirmation();

    }

    public void BuyGold(int goldindex)
    {
        ValberixGames.giftstobuy.Clear();
        // The amount includes its bonus, e.g. 1000 gold at 15% stages 1000 + 1000 * 15 / 100 =
        // 1150.
        ValberixGames.giftstobuy.Add(new GiftInfo(2, ValberixGames.goldamounts[goldindex] + ValberixGames.goldamounts[goldindex] * ValberixGames.goldbonuspercent[goldindex] / 100, 0, 8));
        ValberixGames.pricetobuy = ValberixGames.goldprices[goldindex];

        ShowBuyConfirmation();

    }

    public void BuyDiamonds(int diamondsindex)
    {
        // Diamonds are bought through the Purchaser component rather than through the confirmation
        // canvas.
        objrefs.GetComponent<CompleteProject.Purchaser>().BuyDiamonds(diamondsindex);
    }

    public void ShowSelectedCardCanvas()
    {
        selectedcardcanvas.SetActive(true);

        scnametext.text = selectedcard.cardname;
        scleveltext.text = selectedcard.level.ToString();
        scdescriptiontext.text = selectedcard.description;
        // Stat texts are shown again on every call because the spell branch hides them.
        scdamagetext.gameObject.SetActive(true);
        schealthtext.gameObject.SetActive(true);
        scattackspeedtext.gameObject.SetActive(true);
        scspeedtext.gameObject.SetActive(true);
        if(selectedcard.cardtype == CardType.Character)
        {
            // Each stat is base * (1 + 0.1 * level). For example, baseDamage 50 at level 3 shows
            // 65. Upgrades use the plus values and spells show no stats.
            scdamagetext.text = (selectedcard.baseDamage + selectedcard.baseDamage * selectedcard.level * 0.1f).ToString();
            schealthtext.text = (selectedcard.baseHealth + selectedcard.baseHealth * selectedcard.level * 0.1f).ToString();
            scattackspeedtext.text = (selectedcard.baseAttackSpeed + selectedcard.baseAttackSpeed * selectedcard.level * 0.1f).ToString();
            scspeedtext.text = (selectedcard.baseSpeed + selectedcard.baseSpeed * selectedcard.level * 0.1f).ToString();
        }
        else if (selectedcard.cardtype == CardType.Upgrade)
        {
            scdamagetext.text = (selectedcard.plusDamage + selectedcard.plusDamage * selectedcard.level * 0.1f).ToString();
            schealthtext.text = (selectedcard.plusHealth + selectedcard.plusHealth * selectedcard.level * 0.1f).ToString();
            scattackspeedtext.text = (selectedcard.plusAttackSpeed + selectedcard.plusAttackSpeed * selectedcard.level * 0.1f).ToString();
            scspeedtext.text = (selectedcard.plusSpeed + selectedcard.plusSpeed * selectedcard.level * 0.1f).ToString();
        }
        else if (selectedcard.cardtype == CardType.Spell)
        {
            scdamagetext.gameObject.SetActive(false);
            schealthtext.gameObject.SetActive(false);
            scattackspeedtext.gameObject.SetActive(false);
            scspeedtext.gameObject.SetActive(false);

        }

        // Costs double per level: level 0 needs 2 gold and 2 cards, level 3 needs 16 of each; the
        // label reads need(have), e.g. "16(120)".
        goldneeded = 2; //Level 0
        for (int i = 0; i < selectedcard.level; i++)
        {
            goldneeded *= 2;
        }
        scgoldamounttext.text  = goldneeded + "(" + ValberixGames.ps.gold + ")";
        
        cardsneeded = 2; //Level 0
        for (int i = 0; i < selectedcard.level; i++)
        {
            cardsneeded *= 2;
        }
        sccardsamounttext.text = cardsneeded + "(" + selectedcard.amountowned + ")";

        // Upgrading is offered only when gold and card counts both cover the cost and the card is
        // below cardsmaxlevel.
        if (ValberixGames.ps.gold >= goldneeded && selectedcard.amountowned >= cardsneeded && selectedcard.level < ValberixGames.cardsmaxlevel)
        {
            scupgradebutton.SetActive(true);
        }
        else
        {
            scupgradebutton.SetActive(false);
        }

        if(selectedcarddeckornot == 2)
        {
            addtodeckbutton.SetActive(true);
        }
        else
        {
            addtodeckbutton.SetActive(false);
        }


    }

    /// <summary>
    /// Scrolls the card view back to the top and arms add-to-deck mode, so the next deck slot tap
    /// performs the swap.
    /// </summary>
    public void AddToDeck()
    {
        cardscrollrect.normalizedPosition = new Vector3(0, 1);
        addingtodeck = true;
        HideSelectedCardCanvas();
    }

    public void HideSelectedCardCanvas()
    {
        selectedcardcanvas.SetActive(false);
    }

    /// <summary>
    /// Charges the goldneeded and cardsneeded cached by ShowSelectedCardCanvas, so that canvas must
    /// have been opened for this card first.
    /// </summary>
    public void UpgradeSelectedCard()
    {
        if (selectedcard.level >= ValberixGames.cardsmaxlevel)
        {
            return;
        }

        if (ValberixGames.ps.gold >= goldneeded && selectedcard.amountowned >= cardsneeded)
        {
            ValberixGames.ps.gold -= goldneeded;
            selectedcard.amountowned -= cardsneeded;
            // At least one card is kept after paying, e.g. owning 4 and paying 4 leaves 1.
            if(selectedcard.amountowned<=0)
            {
                selectedcard.amountowned = 1;
            }
            selectedcard.level++;
            selectedcard.Init();
            ValberixGames.Save();
        }
        else
        {
            objrefs.audiomanager.PlaySfx(1); //Error Sound
        }

        // The canvas closes and the views are redrawn whether or not the upgrade succeeded.
        HideSelectedCardCanvas();
        if(updatecardsindeck != null)
        {
            StopCoroutine(updatecardsindeck);
        }
        updatecardsindeck = StartCoroutine(UpdateCardsInDeck());
    }
}
