/*
 * Drives the computer opponent. StartPlaying records its name and the player's deck level, then
 * runs a coroutine that spawns a random character unit every 4 to 7 seconds for the team
 * GetTeam(false) returns. Each unit appears at a random stronghold that team owns, is added to
 * gamemanager.units, faces one of the castles and is sent toward a random stronghold the team does
 * not own. Spawning is skipped while the team is at ValberixGames.maxunitsperteam, and StopPlaying
 * halts the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI : MonoBehaviour
{
    public ObjectReferences objrefs;
    private int playerselecteddecklevelaverage = 1;
    private string AIname = "InstructorZ";

    private Coroutine playcoroutine;
    private bool running;



    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Stops any running loop before starting a new one, so repeated calls never leave two spawn
    /// loops running.
    /// </summary>
    public void StartPlaying(){
        ValberixGames.opponentname = AIname;
        playerselecteddecklevelaverage = ValberixGames.GetPlayerDeckLevel(ValberixGames.ps.selecteddeck, true);
        if(playcoroutine != null){
            StopCoroutine(playcoroutine);
        }
        playcoroutine = StartCoroutine(Play());
    }
    public void StopPlaying(){
        if(playcoroutine != null){
            StopCoroutine(playcoroutine);
        }
    }

    IEnumerator Play(){
        // The first spawn comes 1.1 seconds after StartPlaying, and later ones follow at random
        // gaps of 4 to 7 seconds.
        yield return new WaitForSeconds(1.1f);

        while(true){
            SpawnUnit();
            yield return new WaitForSeconds(Random.Range(4.0f, 7.0f));
        }
    }
    void SpawnUnit(){
        if(objrefs.gamemanager.GetUnitCount(false) >= ValberixGames.maxunitsperteam){
            return;
        }

        List<Stronghold> possiblespawnpoints = new List<Stronghold>(){};
        for(int i = 0; i < objrefs.gamemanager.strongholds.Length; i ++){
            Stronghold stronghold = objrefs.gamemanager.strongholds[i].GetComponent<Stronghold>();
            // Only strongholds owned by the AI team are spawn points; with none, no unit spawns.
            if(stronghold.teamtype == objrefs.gamemanager.GetTeam(false).teamtype){
                possiblespawnpoints.Add(stronghold);
            }
        }

        if(possiblespawnpoints.Count == 0){
            return;
        }

        Unit unit;
        GameObject obj = Object.Instantiate(objrefs.gamecanvas.unitPrefab, possiblespawnpoints[Random.Range(0, possiblespawnpoints.Count)].transform.position, Quaternion.identity);
        unit = obj.GetComponent<Unit>();
        // Random.Range with int bounds excludes the upper one, so the card id is 0 to 29, which
        // are the character ids CardInfo defines. The level is the player's selected deck level.
        unit.InitUnit(new CardInfo(CardType.Character, Random.Range(0, 30), ValberixGames.GetPlayerDeckLevel(ValberixGames.ps.selecteddeck, true)), objrefs.gamemanager.GetTeam(false));
        // The id is drawn at random from 0 to 1999999999.
        unit.unitid = Random.Range(0, 2000000000);
        objrefs.gamemanager.units.Add(unit);
        // The unit faces the left castle when the local player's team is on the left, and
        // otherwise the right one.
        obj.transform.LookAt((objrefs.gamemanager.localplayerteamleft) ? objrefs.gamecanvas.castleleft.transform : objrefs.gamecanvas.castleright.transform, Vector3.up);

        possiblespawnpoints.Clear();
        for(int i = 0; i < objrefs.gamemanager.strongholds.Length; i ++){
            Stronghold stronghold = objrefs.gamemanager.strongholds[i].GetComponent<Stronghold>();
            if(stronghold.teamtype != objrefs.gamemanager.GetTeam(false).teamtype){
                possiblespawnpoints.Add(stronghold);
            }
        }

        // The destination is a random stronghold the AI team does not own, which can include
        // neutral ones. With none, the unit stays where it spawned.
        if(possiblespawnpoints.Count == 0){
            return;
        }
        MoveUnit(unit, possiblespawnpoints[Random.Range(0, possiblespawnpoints.Count)].transform.position);
    }
    void MoveUnit(Unit unit, Vector3 pos){
        unit.MoveTo(pos);
    }

}
