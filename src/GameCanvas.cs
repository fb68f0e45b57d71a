/*
 * Runs the in-match interface and the end-of-match screen. OnEnable draws four cards from a
 * working copy of the chosen deck. Update redraws energy, mana and the timer each frame, and
 * LateUpdate turns taps into card plays or unit orders; each action is applied locally first and
 * then sent to the opponent as a JSON PlayerActionsMessage. The selected card index, the selected
 * unit and the timeforselected cooldown are shared by LateUpdate, SelectCard and UseSelectedCard,
 * and the cooldown keeps one tap from being read twice. ShowEndMatch leaves the room and starts a
 * coroutine that animates the results, updates stats and achievements, awards a chest and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using static TalvizoNetworking;

using System.Text;
using System;

using EasyMobile;

using Cinemachine;

//Manages the match canvas
public class GameCanvas : MonoBehaviour {

    /// <summary>
    /// Slot i holds the card object shown under child i of cardshandt; UseSelectedCard empties a
    /// slot just before NewCard refills it.
    /// </summary>
    [HideInInspector]
    private GameObject[] hand = new GameObject[4]; //cards to use (4 max)

    public GameObject mainmenugo, inmatch, endmatch;

    public GameObject cardPrefab, unitPrefab, spellPrefab, flagPrefab; //Card prefabs

    public Transform cardshandt;

    /// <summary>
    /// Index into hand of the raised card, or -1 when none is raised; SelectCard toggles it and
    /// UseSelectedCard resets it.
    /// </summary>
    private int selectedcardhandid = -1;

    public GameObject[] energybars;
    /// <summary>
    /// Ring that LateUpdate keeps on the selected unit.
    /// </summary>
    public GameObject sumarker;

    public ObjectReferences objrefs;

    public Transform castleleft, castleright;

    public GameObject emotesGO; public Button[] emotesBs;

    /// <summary>
    /// Layer masks for the three pointer raycasts: map ground, units and strongholds.
    /// </summary>
    public LayerMask lmmap, lmunits, lmshs;

    /// <summary>
    /// One message object is reused for every action, so any field an action does not set keeps the
    /// value left by the previous send.
    /// </summary>
    private PlayerActionsMessage playeractionsmessage = new PlayerActionsMessage();

    /// <summary>
    /// Index of the bar that was partly filled last frame; a change means the whole part of energy
    /// has moved.
    /// </summary>
    private int lastenergyindex = -1;

    /// <summary>
    /// Cards not yet drawn in this cycle. NewCard removes each card it draws and NewDeck refills
    /// the list once it is empty, so each deck entry comes up once before any repeats.
    /// </summary>
    private List<CardInfo> deck = new List<CardInfo>(); //Temp deck

    public AnimationCurve animcurvenergybars;

    public GameObject[] emotesparticles;

    public TextMeshProUGUI opponentnametextingame, playermanatextingame, opponentmanatextingame;

    public TextMeshProUGUI youwintext;
    public TextMeshProUGUI playernametext, opponentnametext, playermanatext, opponentmanatext;
    public GameObject goldobtained;
    public TextMeshProUGUI obtainedgoldtext; public Transform chestobtained;

    public GameObject exitmatchbutton; public Image sharebuttonimage;

    public TextMeshProUGUI timelefttext;

    private Unit selectedunit;

    void Start(){
    }

    /// <summary>
    /// True until the first draw of a match, so that NewCard can force that card to be a Character.
    /// </summary>
    bool firstcard;
    /// <summary>
    /// Each time the canvas is enabled a fresh match view is built: stats are loaded if missing,
    /// the deck list is emptied so the first NewCard rebuilds it, and all four hand slots are
    /// drawn.
    /// </summary>
    void OnEnable(){
        if (ValberixGames.ps == null) ValberixGames.Load();
        inmatch.SetActive(true); endmatch.SetActive(false);
        objrefs.settingscanvas.gameObject.SetActive(false);
        firstcard = true;
        deck.Clear();
        for (int i =0; i < 4; i++) NewCard(i);
        for (int i = 0; i < emotesBs.Length; i++){
            emotesBs[i].image.sprite = objrefs.emotes[i];
            // An emote button can be pressed only when the matching emotesowned flag is set.
            emotesBs[i].interactable = ValberixGames.ps.emotesowned[i];
        }
        emotesGO.SetActive(false);
    }

    void Update(){

        // Counts the selection cooldown down to zero; LateUpdate ignores taps until it gets there.
        timeforselected -= Time.deltaTime;
        if (timeforselected < 0) timeforselected = 0;

        //Update Energy bar
        float e = objrefs.gamemanager.GetEnergy(true);
        // Bars below the whole part of energy are shown full and the rest empty: with e = 3.4, the
        // test i <= 2.4 fills bars 0 to 2.
        for (int i = 0; i < 7; i++){
            if (i <= e -1) energybars[i].transform.localScale = new Vector3(1, energybars[i].transform.localScale.y, energybars[i].transform.localScale.z);
            else energybars[i].transform.localScale = new Vector3(0, energybars[i].transform.localScale.y, energybars[i].transform.localScale.z);
        }
        // Bar a holds the fraction, so with e = 3.4 bar 3 is drawn translucent at width 0.4. When
        // energy reaches the bar count, no bar is partial.
        int a = Mathf.FloorToInt(e);
        if (a < energybars.Length) {
            energybars[a].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.74f);
            energybars[a].transform.localScale = new Vector3((e - a) * 1, energybars[a].transform.localScale.y, energybars[a].transform.localScale.z);
            // Any change of the whole part, including a drop after spending, makes bar a-1 opaque,
            // plays a sound and springs it; nothing happens when a becomes 0.
            if (lastenergyindex != a) {
                lastenergyindex = a;
                if (lastenergyindex > 0) {
                    energybars[lastenergyindex - 1].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                    objrefs.audiomanager.PlaySfx(4);
                    StartCoroutine(SpringEnergyBar(energybars[lastenergyindex - 1].transform));
                }
            }
        }

        //UI
        opponentnametextingame.text = ValberixGames.opponentname;
        // The n0 format shows mana with group separators and no decimals, e.g. 1234 as 1,234 in an
        // English culture.
        playermanatextingame.text = "<#00aaaa><size=34>Mana</size></color>\n" + objrefs.gamemanager.GetTeam(true).mana.ToString("n0");
        opponentmanatextingame.text = "<#00aaaa><size=34>Mana</size></color>\n" +  objrefs.gamemanager.GetTeam(false).mana.ToString("n0");
        // Remaining time is the match limit minus the elapsed time truncated to whole seconds.
        timelefttext.text = ValberixGames.FormatTime(ValberixGames.matchmaxtime - (int)objrefs.gamemanager.matchtime, false);
    }

    private void LateUpdate() {

        // While the cooldown runs no tap is read, so the tap that just raised or played a card is
        // not handled again.
        if (timeforselected > 0) return;

        //Input control
        if (Input.GetMouseButtonDown(0)){
            //Check for map positioning
            Vector3 g = RayCastMapReturnPoint(); //position on the map (if any)
            //Place a card
            if (selectedcardhandid != -1){ //checking for card selection
                // The same tap is first tried as a card play and then, further down, as a unit
                // action.
                CardInfo c = hand[selectedcardhandid].GetComponent<Card>().cardinfo;
                switch (c.cardtype){
                    // A unit card needs room under maxunitsperteam, enough energy and a tap on one
                    // of the local team's strongholds. A failed check only plays the error sound
                    // and leaves the card raised.
                    case CardType.Character:
                        if (objrefs.gamemanager.GetUnitCount(true) < ValberixGames.maxunitsperteam) {
                            if (objrefs.gamemanager.GetEnergy(true) >= c.energycost) { //check if player has enough energy
                                GameObject stronghold = RayCastSHsReturnGO();
                                if (stronghold != null && stronghold.GetComponent<Stronghold>().teamtype == objrefs.gamemanager.GetTeam(true).teamtype) {
                                    objrefs.gamemanager.UseEnergy(c.energycost, true); //remove the used energy
                                                                                       //Put it down
                                    GameObject u = Instantiate(unitPrefab, g, Quaternion.identity);
                                    // The unit spawns at the map point under the tap and is added
                                    // to the unit list before the message goes out.
                                    Unit newunit = u.GetComponent<Unit>();
                                    newunit.InitUnit(c, objrefs.gamemanager.GetTeam(true));
                                    // The id is random from 0 to 1,999,999,999 because the int
                                    // Range excludes its upper bound; later Move and LevelUp
                                    // messages carry this id.
                                    newunit.unitid = UnityEngine.Random.Range(0, 2000000000);
                                    objrefs.gamemanager.units.Add(newunit);
                                    // Turns the unit toward the opposing castle: the right one
                                    // when the local team is on the left.
                                    u.transform.LookAt(objrefs.gamemanager.localplayerteamleft ? castleright.transform : castleleft, Vector3.up); //look at enemy castle
                                                                                                                                                   //SEND
                                    playeractionsmessage.action = (int)ActionType.CreateUnit; playeractionsmessage.unitid = newunit.unitid; playeractionsmessage.spid = c.specialid; playeractionsmessage.lvl = c.level;
                                    playeractionsmessage.thex = g.x; playeractionsmessage.they = g.y; playeractionsmessage.thez = g.z;
                                    // The message is serialized with JsonUtility and sent as UTF-8
                                    // bytes, as every action here is.
                                    objrefs.lestatnetworking.SendNetworkingMessage(Encoding.UTF8.GetBytes(JsonUtility.ToJson(playeractionsmessage)), true);
                                    // UseSelectedCard starts the cooldown, which also makes the
                                    // unit checks below fail for this same tap.
                                    UseSelectedCard();
                                }
                                else DoError();
                            }
                            else DoError();
                        }
                        else DoError();
                        break;
                    case CardType.Upgrade:
                        //raycast on friendly units
                        GameObject target = RayCastUnitsReturnGO();
                        // Upgrades only apply to a living unit of the local team, and the stat
                        // bonuses are added onto its current values. They are sent as a level up,
                        // with the unit's id and the card's id and level.
                        if (target != null) {
                            Unit unit = target.GetComponent<Unit>();
                            if (unit.team == objrefs.gamemanager.GetTeam(true) && unit.health > 0){
                                if (objrefs.gamemanager.GetEnergy(true) >= c.energycost) {
                                    objrefs.gamemanager.UseEnergy(c.energycost, true); //remove the used energy
                                    unit.health += c.plusHealth; unit.damage += c.plusDamage; unit.attackSpeed += c.plusAttackSpeed; unit.speed += c.plusSpeed; //updates
                                    unit.spawnparticles.Play(true);
                                    playeractionsmessage.action = (int)ActionType.LevelUp; playeractionsmessage.unitid = unit.unitid; playeractionsmessage.spid = c.specialid; playeractionsmessage.lvl = c.level;
                                    objrefs.lestatnetworking.SendNetworkingMessage(Encoding.UTF8.GetBytes(JsonUtility.ToJson(playeractionsmessage)), true);
                                    UseSelectedCard();
                                }
                                else DoError();
                            }
                            else DoError();
                        }
                        else DoError();
                        break;
                    case CardType.Spell:
                        // A spell needs the tap to hit the map and enough energy; it is created at
                        // the hit point for the local team.
                        if (onmap && objrefs.gamemanager.GetEnergy(true) >= c.energycost) {
                            objrefs.gamemanager.UseEnergy(c.energycost, true); //remove the used energy
                            GameObject s = Instantiate(spellPrefab, g, Quaternion.identity);
                            Spell sp = s.GetComponent<Spell>();
                            sp.InitSpell(c, objrefs.gamemanager.GetTeam(true).teamtype);
                            // Spells are sent along with the card level so the opponent can
                            // rebuild the same spell.
                            playeractionsmessage.action = (int)ActionType.Spell;
                            playeractionsmessage.thex = g.x; playeractionsmessage.they = g.y; playeractionsmessage.thez = g.z; playeractionsmessage.spid = c.specialid;
                            playeractionsmessage.lvl = c.level;
                            objrefs.lestatnetworking.SendNetworkingMessage(Encoding.UTF8.GetBytes(JsonUtility.ToJson(playeractionsmessage)), true);
                            UseSelectedCard();
                        }
                        else DoError();
                        break;
                }
            }
            //Unit management
            if (selectedunit != null) {
                GameObject u = RayCastUnitsReturnGO();
                // A tap on another living friendly unit switches the selection. Any other tap on the
                // map sends the selected unit to the tapped point as a move and then deselects it.
                if (u != null && u.GetComponent<Unit>().team.teamtype == objrefs.gamemanager.GetTeam(true).teamtype && timeforselected <= 0 && u.GetComponent<Unit>().health > 0){ //selecting....
                    selectedunit = u.GetComponent<Unit>();
                    // Selecting a unit while a card is raised calls SelectCard with the same
                    // index, which lowers all cards and clears the card selection.
                    if (selectedcardhandid != -1) SelectCard(selectedcardhandid);
                } else if (onmap) {
                    // A flag is planted at the target facing the unit; the move is then sent,
                    // applied locally, and the unit deselected.
                    GameObject s = Instantiate(flagPrefab, g, Quaternion.identity);
                    s.transform.LookAt(selectedunit.transform, Vector3.up); //look at unit
                    playeractionsmessage.action = (int)ActionType.Move;
                    playeractionsmessage.thex = g.x; playeractionsmessage.they = g.y; playeractionsmessage.thez = g.z; playeractionsmessage.unitid = selectedunit.unitid;
                    objrefs.lestatnetworking.SendNetworkingMessage(Encoding.UTF8.GetBytes(JsonUtility.ToJson(playeractionsmessage)), true);
                    selectedunit.MoveTo(g);
                    selectedunit = null;
                }
            } else { //Select a unit
                GameObject u = RayCastUnitsReturnGO();
                // Only living units of the local team can be selected, and never during the
                // cooldown.
                if (u != null && timeforselected <= 0 && u.GetComponent<Unit>().team == objrefs.gamemanager.GetTeam(true) && u.GetComponent<Unit>().health > 0){ //selecting.... & you can't select collapsed units
                    selectedunit = u.GetComponent<Unit>(); 
                    if (selectedcardhandid != -1) SelectCard(selectedcardhandid);
                }
            }
        }
        //SuMarker position
        if (selectedunit != null) {
            // The marker follows the selected unit every frame after input is handled; with no
            // selection it is parked at (100, 0, 100).
            sumarker.transform.position = selectedunit.transform.position; //this gizmo follows the unit position
            sumarker.transform.forward = selectedunit.transform.forward; //and looks the same way the unit is looking
        }
        else sumarker.transform.position = new Vector3(100, 0, 100);
    }

    /// <summary>
    /// Casts a ray from the main camera through the pointer, up to 110 units against lmunits, and
    /// returns the hit object only if it is tagged Unit; otherwise it returns null.
    /// </summary>
    public GameObject RayCastUnitsReturnGO() {
        RaycastHit hit; //raycast on units
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 110f, lmunits)) {
            GameObject unit = hit.transform.gameObject;
            if (unit.CompareTag("Unit")) {
                return unit;
            }
        }
        return null;
    }

    /// <summary>
    /// Works like the unit raycast but uses lmshs and the Stronghold tag.
    /// </summary>
    public GameObject RayCastSHsReturnGO() {
        RaycastHit hit; //raycast on strongholds
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 110f, lmshs)) {
            GameObject sh = hit.transform.gameObject;
            if (sh.CompareTag("Stronghold")) {
                return sh;
            }
        }
        return null;
    }

    /// <summary>
    /// Written by RayCastMapReturnPoint and read by the spell and move branches of LateUpdate.
    /// </summary>
    bool onmap; //whether the last map raycast hit the map

    /// <summary>
    /// Returns the map point under the pointer and sets onmap; LateUpdate calls it once per tap
    /// before any branch runs.
    /// </summary>
    public Vector3 RayCastMapReturnPoint() {
        RaycastHit hit; //raycast on map
        onmap = false;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 110f, lmmap)) {
            GameObject h = hit.transform.gameObject;
            if (h.CompareTag("Map")) {
                onmap = true;
                return hit.point;
            }
        }
        // Vector3.zero stands for a miss; onmap tells it from a hit at exactly the origin.
        return Vector3.zero;
    }

    /// <summary>
    /// Replays the width of a completed bar along animcurvenergybars. Since t grows by 3.4 per
    /// second the spring lasts about 0.29 seconds, and the last step may sample slightly past 1.
    /// </summary>
    IEnumerator SpringEnergyBar(Transform energybar) {
        float t = 0f; float num = 1f;
        while (t < 1) {
            t += Time.deltaTime * 3.4f; num = animcurvenergybars.Evaluate(t);
            energybar.localScale = new Vector3(num, energybar.localScale.y, energybar.localScale.z);
            yield return null;
        }
    }

    /// <summary>
    /// Copies the selected saved deck into the working list; if selecteddeck matches none of the
    /// four cases, the list stays empty.
    /// </summary>
    public void NewDeck() {
        if (deck.Count != 0) deck.Clear();
        switch (ValberixGames.ps.selecteddeck) {
            case (int)PlayerStats.Decks.Deck1:
                deck.AddRange(ValberixGames.ps.deck1);
                break;
            case (int)PlayerStats.Decks.Deck2:
                deck.AddRange(ValberixGames.ps.deck2);
                break;
            case (int)PlayerStats.Decks.Deck3:
                deck.AddRange(ValberixGames.ps.deck3);
                break;
            case (int)PlayerStats.Decks.Deck4:
                deck.AddRange(ValberixGames.ps.deck4);
                break;
        }
    }

    /// <summary>
    /// Draws a random card into hand slot nc without replacement and refills the working deck first
    /// when it is empty.
    /// </summary>
    public void NewCard(int nc) {
        CardInfo cr = new CardInfo(CardType.Character, 0, 1);
        int ds = 0;
        if (deck == null || deck.Count == 0) NewDeck();
        // Only the first draw of a match is forced to be a Character, so slot 0 opens with a unit
        // card. After 100 misses the last random pick is kept, whatever its type.
        if (firstcard) {
            firstcard = false;
            int tries = 0;
            do {
                ds = UnityEngine.Random.Range(0, deck.Count); //Pick a new random card from the actual deck of the player ps
                tries++;
                if (tries > 100) break;
            } while (deck[ds].cardtype != CardType.Character);
        } else ds = UnityEngine.Random.Range(0, deck.Count);
        cr = deck[ds]; //Get the card
        deck.RemoveAt(ds); //TEMP DECK
        // The old card object is destroyed here. UseSelectedCard empties the slot first, so the
        // used card survives to play its shrink.
        if (hand[nc] != null) Destroy(hand[nc]); //Destroy previous card in hand
        // The new card is placed at the origin of slot nc's anchor and turned 180 degrees about Y.
        hand[nc] = Instantiate(cardPrefab, cardshandt.GetChild(nc));
        hand[nc].transform.localPosition = new Vector3(0, 0, 0);
        hand[nc].transform.localRotation = Quaternion.Euler(0, 180, 0);
        hand[nc].GetComponent<Card>().InitCard(cr, objrefs.gamemanager.GetTeam(true).teamtype);
    }

    /// <summary>
    /// Seconds of input cooldown; set to 0.21 when a card is raised or used.
    /// </summary>
    float timeforselected = 0;
    /// <summary>
    /// Tapping the raised card lowers all four cards and clears the selection without starting the
    /// cooldown. Tapping another card raises it, lowers the rest and starts the cooldown.
    /// </summary>
    public void SelectCard(int nc) {
        if (timeforselected > 0) return;
        for (int i = 0; i < 7; i++) StopCoroutine("MoveCard");
        if (selectedcardhandid == nc) { 
            for (int i = 0; i < 4; i++) StartCoroutine(MoveCard(hand[i].transform, false));
            selectedcardhandid = -1;
            return;
        } else {
            for (int i = 0; i < 4; i++)
                if (i != nc) StartCoroutine(MoveCard(hand[i].transform, false));
            StartCoroutine(MoveCard(hand[nc].transform, true));
            selectedcardhandid = nc;
        }
        timeforselected = 0.21f;
    }

    //When we use a card, we need to empty the hand i that spot, animate
    public void UseSelectedCard() {
        // Does nothing when no card is raised.
        if (selectedcardhandid == -1) return;
        Card card = hand[selectedcardhandid].GetComponent<Card>();
        card.Shrink();
        switch(card.cardinfo.cardtype) {
            case CardType.Character:
                objrefs.audiomanager.PlaySfx(7); //basic sound
                break;
            case CardType.Upgrade:
                objrefs.audiomanager.PlaySfx(10); //special sound (upgrade)
                break;
            case CardType.Spell:
                objrefs.audiomanager.PlaySfx(0); //special sound (spell)
                break;
        }
        // The hand slot, card selection and unit selection are all cleared and the cooldown
        // restarted, so the next tap starts from a clean state.
        hand[selectedcardhandid] = null;
        NewCard(selectedcardhandid);
        selectedcardhandid = -1;
        selectedunit = null;
        timeforselected = 0.21f;
    }

    /// <summary>
    /// Slides a card up to local y 43 or down to 0 at 318.2 units per second, about 0.14 seconds
    /// for the full travel. It then snaps to the end value to remove the last frame's overshoot.
    /// </summary>
    private IEnumerator MoveCard(Transform thecard, bool up) {
        float speed = 318.2f;
        if (up) {
            while (thecard.localPosition.y < 43f) {
                yield return null;
                thecard.localPosition = new Vector3(thecard.localPosition.x, thecard.localPosition.y + (Time.deltaTime * speed), thecard.localPosition.z);
            }
            thecard.localPosition = new Vector3(thecard.localPosition.x, 43, thecard.localPosition.z); //set the right position
        }
        else {
            while (thecard.localPosition.y > 0) {
                yield return null;
                thecard.localPosition = new Vector3(thecard.localPosition.x, thecard.localPosition.y - (Time.deltaTime * speed), thecard.localPosition.z);
            }
            thecard.localPosition = new Vector3(thecard.localPosition.x, 0, thecard.localPosition.z); //set the right position
        }
    }

    //Settings
    public void ShowSettings() {
        objrefs.settingscanvas.gameObject.SetActive(true);
    }


    //Emotes
    public void ShowEmotes() { 
        // Toggles the emote panel open or closed.
        emotesGO.SetActive(!emotesGO.activeSelf);
    }

    /// <summary>
    /// Shows the emote locally, then sends its index to the opponent.
    /// </summary>
    public void UseEmote(int en) {
        ActualUseEmote(en, true);
        // Emotes carry the emote index in spid.
        playeractionsmessage.action = (int)ActionType.Emote; playeractionsmessage.spid = en;
        objrefs.lestatnetworking.SendNetworkingMessage(Encoding.UTF8.GetBytes(JsonUtility.ToJson(playeractionsmessage)), true);
    }

    /// <summary>
    /// When friendly is true the emote appears over the local team's castle and the panel closes;
    /// when false it appears over the opponent's castle.
    /// </summary>
    public void ActualUseEmote(int en, bool friendly) {
        Vector3 t = objrefs.gamemanager.localplayerteamleft ? castleleft.transform.position : castleright.transform.position;
        if (!friendly) t = objrefs.gamemanager.localplayerteamleft ? castleright.transform.position : castleleft.transform.position;
        // The particles appear 4.3 units above the castle, pointing up and scaled 5.2 on each
        // axis.
        GameObject e = Instantiate(emotesparticles[en], t + new Vector3(0, 4.3f, 0), Quaternion.identity);
        e.transform.forward = Vector3.up;
        e.transform.localScale = new Vector3(5.2f, 5.2f, 5.2f);
        objrefs.audiomanager.PlaySfx(11); //emote sound
        if (friendly) emotesGO.SetActive(false);
    }

    //ENDMATCH
    public void ShowEndMatch() {
        // Leaves the network room before the results animation begins.
        inmatch.SetActive(false); endmatch.SetActive(true);
        objrefs.lestatnetworking.LeaveTheRoomNicely();
        StartCoroutine(ShowEndMatchCor());
    }

    //ANIMATION
    private IEnumerator ShowEndMatchCor() {
        //Settear textos
        youwintext.text = "<#ff0000>Y</color>ou\n" + (objrefs.gamemanager.gamewon ? "<#ff0000>W</color>in" : "<#ff0000>L</color>ose");
        // All result texts start at zero and hidden, and are revealed one after another over the
        // following frames.
        playernametext.text = ValberixGames.ps.name;
        playermanatext.text = "0";
        opponentnametext.text = ValberixGames.opponentname;
        opponentmanatext.text = "0";
        obtainedgoldtext.text = "0";
        chestobtained.gameObject.SetActive(false);
        //
        youwintext.gameObject.SetActive(false);
        playernametext.gameObject.SetActive(false);
        playermanatext.gameObject.SetActive(false);
        opponentnametext.gameObject.SetActive(false);
        opponentmanatext.gameObject.SetActive(false);
        exitmatchbutton.SetActive(false);
        goldobtained.SetActive(false);
        sharebuttonimage.gameObject.SetActive(false);
        yield return null;
        opponentnametext.gameObject.SetActive(true);
        opponentmanatext.gameObject.SetActive(true);
        float manaaux = 0;

        // Counts up at 430 per second until the team's mana is reached, so 1,290 mana takes about
        // 3 seconds. The shown value can pass the real mana by up to one frame's step.
        while (manaaux < objrefs.gamemanager.GetTeam(false).mana) {
            manaaux += Time.deltaTime * 430f;
            opponentmanatext.text = Mathf.RoundToInt(manaaux).ToString("n0");
            yield return null;
        }
        playernametext.gameObject.SetActive(true);
        playermanatext.gameObject.SetActive(true);
        manaaux = 0;
        while (manaaux < objrefs.gamemanager.GetTeam(true).mana) {
            manaaux += Time.deltaTime * 430f;
            playermanatext.text = Mathf.RoundToInt(manaaux).ToString("n0");
            yield return null;
        }
        // Counts every finished match; ToMainMenu reads this count to decide when to show ads.
        ValberixGames.ps.matchesplayed++;
        int gainedexp = 0;
        if (objrefs.gamemanager.gamewon) {
            objrefs.audiomanager.PlayMusic(3); //win song
            // A win gives 16 to 24 experience, because the int Range excludes its upper bound.
            gainedexp = UnityEngine.Random.Range(16, 25);
            //Achievements
            ValberixGames.ps.wins++;
            GameServices.ReportScore(ValberixGames.ps.wins, "Wins");
            GameServices.UnlockAchievement("1 Win");
            // These progress values are percentages of all wins: one win is 10% of 10 wins and
            // 0.01% of 10000.
            GameServices.ReportAchievementProgress("10 Wins", ValberixGames.ps.wins * 100d / 10);
            GameServices.ReportAchievementProgress("100 Wins", ValberixGames.ps.wins * 100d / 100);
            GameServices.ReportAchievementProgress("1000 Wins", ValberixGames.ps.wins * 100d / 1000);
            GameServices.ReportAchievementProgress("10000 Wins", ValberixGames.ps.wins * 100d / 10000);
            // Double Victory needs at least twice the opponent's mana, e.g. 800 against 400.
            if (objrefs.gamemanager.GetTeam(true).mana >= (objrefs.gamemanager.GetTeam(false).mana * 2)) GameServices.UnlockAchievement("Double Victory");
            ValberixGames.ps.winsinarow++;
            // Streak achievements unlock at 4 and at 10 wins in a row; a loss resets the streak to
            // 0.
            if (ValberixGames.ps.winsinarow >= 4) {
                GameServices.UnlockAchievement("Win Streak");
                if (ValberixGames.ps.winsinarow >= 10) GameServices.UnlockAchievement("Big Win Streak");
            }
            //We only ask for rating if a player wins a match!
            if (StoreReview.CanRequestRating()) StoreReview.RequestRating();
        }
        else {
            objrefs.audiomanager.PlayMusic(4); //lose song
            // A loss gives 4 to 11 experience, but only if the local team ended with mana above
            // zero.
            if (objrefs.gamemanager.GetTeam(true).mana > 0) gainedexp = UnityEngine.Random.Range(4, 12);
            ValberixGames.ps.winsinarow = 0;
        }
        //Wow you're playing a lot
        ValberixGames.ps.secondsplayedtotal += ValberixGames.matchmaxtime;
        // The full match limit is added whatever the real match length. The thresholds of 600,
        // 3,600, 36,000 and 360,000 seconds are 10 minutes and 1, 10 and 100 hours.
        if (ValberixGames.ps.secondsplayedtotal > 600) {
            GameServices.UnlockAchievement("Interested");
            if (ValberixGames.ps.secondsplayedtotal > 3600) {
                GameServices.UnlockAchievement("Hooked");
                if (ValberixGames.ps.secondsplayedtotal > 36000) {
                    GameServices.UnlockAchievement("Fan");
                    if (ValberixGames.ps.secondsplayedtotal > 360000) GameServices.UnlockAchievement("In Love");
                }
            }
        }

        yield return null;
        youwintext.gameObject.SetActive(true);
        // This match's experience is added before it is reported.
        ValberixGames.ps.experience += gainedexp;
        GameServices.ReportScore(ValberixGames.ps.experience, "Experience");
        yield return new WaitForSeconds(0.34f);
        manaaux = 0;
        chestobtained.gameObject.SetActive(true);

        //Destroy previous chest (if any)
        GameObject[] c = GameObject.FindGameObjectsWithTag("Chest");
        // Removes every object tagged Chest, so a chest left from an earlier screen does not stay.
        if (c != null) {
            for (int i =0; i < c.Length; i++) Destroy(c[i]);
        }

        //Chest?
        int chestslot = -1;
        // The loop keeps overwriting chestslot, so the last empty slot (null or type None) is
        // used; when no slot is empty, no chest is given.
        for (int i = 0; i < ValberixGames.ps.chests.Length; i++) {
            if (ValberixGames.ps.chests[i] == null || ValberixGames.ps.chests[i].chesttype == (int)ChestInfo.ChestType.None) chestslot = i;
        }
        if (chestslot != -1) { //if there's empty chest slot in PlayerStats
            GameObject w = Instantiate(objrefs.mainmenucanvas.chestPrefab, chestobtained);
            w.transform.localPosition = Vector3.zero;
            w.transform.localRotation = Quaternion.identity;
            Chest chest = w.GetComponent<Chest>();
            int ty = (int)ChestInfo.ChestType.Common;
            // 21% of chests are upgraded to rare, and 7% of those become epic, about 1.5%
            // overall.
            if (UnityEngine.Random.value < 0.21f) {
                ty = (int)ChestInfo.ChestType.Rare;
                if (UnityEngine.Random.value < 0.07f) ty = (int)ChestInfo.ChestType.Epic;
            }
            // The saved chest and the displayed one are separate ChestInfo objects of the same
            // type, and only the displayed one is set to wait for a touch.
            ValberixGames.ps.chests[chestslot] = new ChestInfo(ty); //Add that chest to PlayerStats
            ChestInfo ci = new ChestInfo(ty); ci.state = (int)ChestInfo.ChestState.WaitingForTouch;
            chest.Init(ci);
        }

        yield return new WaitForSeconds(0.21f);
        exitmatchbutton.SetActive(true);
        sharebuttonimage.gameObject.SetActive(true);
        yield return null;
        // The screenshot is taken after the buttons appear, and stats are saved only after all of
        // the changes above.
        StartCoroutine(CaptureScreenshot());
        ValberixGames.Save();
    }
    private Texture2D texturewinscreen;
    private IEnumerator CaptureScreenshot() {
        // Waiting for the end of the frame lets the capture include the fully rendered screen.
        yield return new WaitForEndOfFrame();
        texturewinscreen = Sharing.CaptureScreenshot();
    }
    public void ShareScreenshot() {
        // Sharing works only once the capture coroutine has stored a texture.
        if (texturewinscreen != null) Sharing.ShareTexture2D(texturewinscreen, "screenshot", "This match :)", "");
    }
    public void ShareGameURL() {
        Sharing.ShareURL("https://play.google.com/store/apps/details?id=com.example.crashking", ""); // The first parameter is the URL to share
    }

    public void ToMainMenu(){
        // An ad shows when matchesplayed is a multiple of 3, e.g. after the 3rd and 6th matches.
        if (ValberixGames.ps.matchesplayed % 3 == 0) ValberixGames.ShowAd();
        mainmenugo.SetActive(true);
    }

    public void QuitMatch() {
        // The local mana is zeroed before ending, so a quit that ends in a loss gives no
        // experience.
        objrefs.gamemanager.GetTeam(true).mana = 0;
        objrefs.gamemanager.EndMatch();
    }

    /// <summary>
    /// Every failed card play ends here; it only plays a sound and changes no state.
    /// </summary>
    public void DoError() {
        objrefs.audiomanager.PlaySfx(1); //error sound
    }
}
