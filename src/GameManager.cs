/*
 * Runs one match from start to end. InitializeMatch, called from OnEnable, builds new left and
 * right Team objects, resets the strongholds and cameras, and starts the AdvanceTime coroutine.
 * AdvanceTime ticks matchtime once per real second, switches the energy rate, adds stronghold mana
 * on every second tick, and calls EndMatch when time runs out. Update refills energy while
 * matching is true. FixedUpdate sends the local team's unit transforms in non-AI games. The units
 * list is the shared roster that Unit searches and removes itself from. The friendly and enemy
 * helpers turn "friendly" into left or right through localplayerteamleft, so that flag must be set
 * before they are used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using EasyMobile;

public class GameManager : MonoBehaviour
{
    //---------Storing instantiated objects---------

    [HideInInspector]
    public List<Unit> units = new List<Unit>();

    //--------------Timekeeping variables--------------

    public GameObject vcgamel;
    public GameObject vcgamer;

    //--------------Teams and states-------------

    [HideInInspector] public bool localplayerteamleft = true;

    // statuses
    [HideInInspector] public bool matching;

    //------Resources and strongholds--------

    public GameObject[] strongholds;

    /// <summary>
    /// Energy gained per second while matching. AdvanceTime switches it between energymultnormal
    /// and energymultfast.
    /// </summary>
    float energymult = ValberixGames.energymultnormal;

    /// <summary>
    /// Both teams are replaced with new objects on every InitializeMatch, so a Team reference kept
    /// from an earlier match no longer equals either of these.
    /// </summary>
    private Team teamleft;
    private Team teamright;

    public ObjectReferences objrefs; 
    public AI ai;

    [HideInInspector]
    public bool gamewon;
    [HideInInspector]
    public float matchtime;

    /// <summary>
    /// One message object is reused on every FixedUpdate; its list is cleared and refilled before
    /// each send.
    /// </summary>
    TalvizoNetworking.UnitsInfosMessage unitsinfosmessage = new TalvizoNetworking.UnitsInfosMessage();
    /// <summary>
    /// Sequence number stamped as mid on each sent message. It restarts at zero whenever the object
    /// is enabled.
    /// </summary>
    int unitsinfomessageid;

    public GameObject bonusmanatextPrefab;

    [HideInInspector]
    public AudioSource audiosource;

    // Start is called before the first frame update
    void Start()
    {
        audiosource = GetComponent<AudioSource>();
    }

    private void OnEnable()
    {
        // Every enable starts a new match, so the message counter restarts with it.
        unitsinfomessageid = 0;
        // Initialize new match when battle scene is loaded
        InitializeMatch();
    }

    // Update is called once per frame
    void Update()
    {
        if (matching)
        {
            // Each frame adds deltaTime times energymult, then clamps to the range 0 to 7. For
            // example, at a rate of 0.5 a team at 6.8 reaches the cap in under half a second.
            teamleft.energy += Time.deltaTime * energymult;
            teamright.energy += Time.deltaTime * energymult;

            // This clamp is the only lower bound on energy, because UseEnergy subtracts without
            // one.
            teamleft.energy = Mathf.Clamp(teamleft.energy, 0, 7);
            teamright.energy = Mathf.Clamp(teamright.energy, 0, 7);
        }
    }

    private void FixedUpdate()
    {
        // An AI game has no peer, so no transform sync is sent.
        if (ValberixGames.isAIgame)
            return;

        unitsinfosmessage.unitsinfoformessage.Clear();
        // Set info of teammate units(to send)
        for (int i = 0; i < units.Count; i++)
        {
            // Only units on the local player's team are reported.
            if (units[i].team.teamtype == GetTeam(true).teamtype)
            {
                TalvizoNetworking.UnitInfoForMessage unitinfoformessage = new TalvizoNetworking.UnitInfoForMessage();
                unitsinfosmessage.unitsinfoformessage.Add(unitinfoformessage);
                unitinfoformessage.unitid = units[i].unitid;
                unitinfoformessage.posx = units[i].transform.position.x;
                unitinfoformessage.posy = units[i].transform.position.y;
                unitinfoformessage.posz = units[i].transform.position.z;
                // Local euler angles are sent as three floats rather than the quaternion.
                Vector3 rot = units[i].transform.localRotation.eulerAngles;
                unitinfoformessage.rotx = rot.x;
                unitinfoformessage.roty = rot.y;
                unitinfoformessage.rotz = rot.z;
            }
        }

        // convert to byte and send via networking; the receiver drops messages older than the last mid
        unitsinfosmessage.mid = unitsinfomessageid;
        // The message is serialized to JSON, then to UTF-8 bytes, on every fixed step, even when
        // the list is empty.
        byte[] byteArray = Encoding.UTF8.GetBytes(JsonUtility.ToJson(unitsinfosmessage));
        objrefs.lestatnetworking.SendNetworkingMessage(byteArray, false);
        unitsinfomessageid++;
    }

    Coroutine advancetimecor;

    // Update match time and add energy
    IEnumerator AdvanceTime()
    {
        // Advance one second at a time
        while (true)
        {
            // A realtime wait, so the match clock keeps its pace whatever Time.timeScale is.
            yield return new WaitForSecondsRealtime(1);
            // A match that ended early (quit, the other player leaving) stops its clock here, so
            // it does not end a second time.
            if (!matching)
                yield break;
            matchtime += 1;
            // Check energy multiplier
            if (matchtime >= ValberixGames.matchtimeextraenergy)
            {
                // From matchtimeextraenergy onward, energy fills at the fast rate. The clock sound
                // plays only on the tick where matchtime equals matchtimestartclocksfx, and only
                // if that tick falls inside this branch.
                energymult = ValberixGames.energymultfast;
                if (matchtime == ValberixGames.matchtimestartclocksfx)
                    audiosource.Play();
                // End match / overtime lose
                if (matchtime > ValberixGames.matchmaxtime)
                {
                    // The match ends on the first tick past matchmaxtime. For example, with a
                    // maximum of 180 it ends when matchtime becomes 181.
                    EndMatch();
                    yield break;
                }
            }
            else
            {
                energymult = ValberixGames.energymultnormal;
            }

            // Check if 2 seconds passed!
            if (matchtime % 2 == 0)
            {
                // On even seconds each side gains its stronghold count times strongholdmanavalue.
                // For example, three friendly strongholds give three times that value every two
                // seconds, and neutral ones give nothing.
                GetTeam(true).mana += GetStrongholdCount(true) * ValberixGames.strongholdmanavalue;
                GetTeam(false).mana += GetStrongholdCount(false) * ValberixGames.strongholdmanavalue;
                // Show bonus mana logo
                for (int i = 0; i < strongholds.Length; i++)
                {
                    if (strongholds[i].GetComponent<Stronghold>().teamtype == GetTeam(true).teamtype)
                    {
                        // The floating bonus text appears four units above each friendly
                        // stronghold, and never above enemy ones.
                        Instantiate(bonusmanatextPrefab, strongholds[i].transform.position + new Vector3(0, 4, 0), Quaternion.identity);
                    }
                }
            }
        }
    }

    public void InitializeMatch()
    {
        // Initialize match vars and teams
        matchtime = 0;
        // matching must be true before AdvanceTime's first tick, or the clock stops at once.
        matching = true;
        gamewon = false;
        teamleft = new Team(Team.TeamType.Left);
        teamright = new Team(Team.TeamType.Right);
        // Initial energy points
        teamleft.energy = 4;
        // Both teams start at 4 energy, out of the 7 that Update allows.
        teamright.energy = 4;

        // Randomize for AI
        if (ValberixGames.isAIgame)
            localplayerteamleft = Random.value < 0.5f;

        // Set virtual camera depending on player team
        if (localplayerteamleft)
        {
            // Exactly one of the two camera objects stays active. It is chosen by
            // localplayerteamleft, which AI games pick at random just above and other games keep
            // from its earlier value.
            vcgamel.SetActive(true);
            vcgamer.SetActive(false);
        }
        else
        {
            vcgamel.SetActive(false);
            vcgamer.SetActive(true);
        }

        // Initialize strongholds
        for (int i = 0; i < strongholds.Length; i++)
        {
            // Each stronghold goes back to its default owner, so mana counting starts from the
            // scene's default layout.
            strongholds[i].GetComponent<Stronghold>().InitSH();
        }
        
        objrefs.gamecanvas.gameObject.SetActive(true);
        
        // Plays music track 1 or 2 with even odds.
        objrefs.audiomanager.PlayMusic(Random.value < 0.5 ? 1 : 2);
        // The running clock is stopped by its handle, so a second InitializeMatch never leaves two
        // clocks running.
        if (advancetimecor != null)
            StopCoroutine(advancetimecor);
        
        // The handle is kept so the next InitializeMatch can stop this clock.
        advancetimecor = StartCoroutine(AdvanceTime());
        // Start AI match if AI game mode
        if (ValberixGames.isAIgame)
        {
            // The AI starts only after the teams, strongholds and clock exist.
            ai.StartPlaying();
        }
    }

    public void EndMatch()
    {
        // Stop AI game
        if (ValberixGames.isAIgame)
        {
            ai.StopPlaying();
        }

        // Stops the clock sound that AdvanceTime may have started.
        audiosource.Stop();
        matching = false;
        matchtime = ValberixGames.matchmaxtime;

        // Remove all game units from list
        while (units.Count > 0)
        {
            // Units are destroyed directly instead of through Unit.GetDefeated, so no defeat
            // effects or achievement progress happen here.
            Destroy(units[0].gameObject);
            units.RemoveAt(0);
        }

        gamewon = false;
        // A win needs positive mana that is at least the enemy's. For example, 10 against 10 is a
        // win, and 0 against 0 is a loss.
        if (GetTeam(true).mana > 0 && GetTeam(true).mana >= GetTeam(false).mana)
            gamewon = true;

        objrefs.gamecanvas.ShowEndMatch();
    }

    public Team GetTeam(bool friendly)
    {
        if (friendly)
        {
            if (localplayerteamleft)
                return teamleft;
            else
                return teamright;
        }
        else
        {
            if (localplayerteamleft)
                return teamright;
            else
                return teamleft;
        }
    }

    public float GetEnergy(bool friendly)
    {
        if (friendly)
        {
            if (localplayerteamleft)
                return teamleft.energy;
            else
                return teamright.energy;
        }
        else
        {
            if (localplayerteamleft)
                return teamright.energy;
            else
                return teamleft.energy;
        }
    }

    /// <summary>
    /// The amount is subtracted with no lower bound.
    /// </summary>
    public void UseEnergy(float amount, bool friendly)
    {
        if (localplayerteamleft)
        {
            if (friendly)
                teamleft.energy -= amount;
            else
                teamright.energy -= amount;
        }
        else
        {
            if (friendly)
                teamright.energy -= amount;
            else
                teamleft.energy -= amount;
        }
    }

    public int GetUnitCount(bool friendly)
    {
        // Units are matched by Team reference, not teamtype, so a unit holding a Team object other
        // than this match's teamleft or teamright counts for neither side.
        int leftunitcount = 0;
        int rightunitcount = 0;
        for (int i = 0; i < units.Count; i++)
        {
            Team unitTeam = units[i].team;

            if (unitTeam == teamleft)
                leftunitcount++;
            else if (unitTeam == teamright)
                rightunitcount++;
        }

        if (friendly)
        {
            if (localplayerteamleft)
                return leftunitcount;
            else
                return rightunitcount;
        }
        else
        {
            if (localplayerteamleft)
                return rightunitcount;
            else
                return leftunitcount;
        }
    }

    public int GetStrongholdCount(bool friendly)
    {
        // Neutral strongholds are counted in neither.
        int friendlycount = 0;
        int enemycount = 0;
        for (int i = 0; i < strongholds.Length; i++)
        {
            //Check for friendly team type
            if(strongholds[i].GetComponent<Stronghold>().teamtype == GetTeam(true).teamtype)
            {
                friendlycount++;
            }

            //Check for enemy team type
            if (strongholds[i].GetComponent<Stronghold>().teamtype == GetTeam(false).teamtype)
            {
                enemycount++;
            }
        }

        if (friendly)
            return friendlycount;
        else
            return enemycount;
    }
}
