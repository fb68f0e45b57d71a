/*
 * Links two players through Google Play Games real-time multiplayer and mirrors the opponent's
 * moves locally. CreateQuickMatch opens a one-opponent quick game, signing in first if needed.
 * Once the room connects, OnRoomConnected picks the local player's side and starts the match, or
 * falls back to a computer match on failure. Reliable messages carry single player actions as JSON
 * and unreliable ones carry unit position snapshots; both are read into reused message objects.
 * Leaving the room, losing focus or a peer dropping out ends the match.
 */
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using System;
using System.Text;


public class TalvizoNetworking : MonoBehaviour, RealTimeMultiplayerListener
{
    public enum ActionType { CreateUnit, Move, LevelUp, Spell, Emote, Attacking } // PlayerActionsMessage.action values
    public ObjectReferences objrefs;
    /// <summary>
    /// Set just before a deliberate LeaveRoom so OnLeftRoom can tell it from a dropped connection;
    /// CreateQuickMatch clears it.
    /// </summary>
    bool leavingroomnicely;
    int timestosignin;
    bool showingWaitingRoom = false;

    /// <summary>
    /// Serializable so JsonUtility can read and write it. Holds one unit's position, Euler rotation
    /// and targets within a snapshot.
    /// </summary>
    [System.Serializable]
    public class UnitInfoForMessage
    {
        public int unitid;
        public float posx, posy, posz, rotx, roty, rotz;
        public List<int> unitidstoattack = new List<int>();
    }

    /// <summary>
    /// A batch of unit snapshots; mid orders batches so that older ones arriving late can be
    /// dropped.
    /// </summary>
    [System.Serializable]
    public class UnitsInfosMessage
    {
        public int mid;
        public List<UnitInfoForMessage> unitsinfoformessage = new List<UnitInfoForMessage>();
    }

    /// <summary>
    /// One discrete action, sent reliably. Which fields matter depends on action: spid and lvl for
    /// new units, spells and upgrades, and the position for moves.
    /// </summary>
    [System.Serializable]
    public class PlayerActionsMessage
    {
        public int action; // an ActionType
        public int unitid;
        public float thex, they, thez;
        public int spid;
        public int lvl = 1;
        public List<int> uidstoattk = new List<int>(); // if it's an attack, add units to attack
    }

    private string myparticipantid = "0";

    /// <summary>
    /// Reused for every incoming message, so a field missing from the JSON keeps its value from the
    /// previous message.
    /// </summary>
    UnitsInfosMessage unitsinfosmessage = new UnitsInfosMessage();
    PlayerActionsMessage playeractionsmessage = new PlayerActionsMessage();

    /// <summary>
    /// Starting at -1 lets the first snapshot, with any mid of 0 or more, pass; CreateQuickMatch
    /// resets it for each new match.
    /// </summary>
    int lastmid = -1;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Each failure increments the counter and retries while it is 4 or less, giving five tries in
    /// all when started from 0. After the fifth failure the counter is reset and a computer match
    /// starts; on success the quick game is created directly.
    /// </summary>
    public void SignInAgain()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if(success)
            {
            PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, 0, this);
            return;
            }
            timestosignin++;
            if(timestosignin <= 4)
            SignInAgain();
            else
            {
                timestosignin = 0;
                objrefs.mainmenucanvas.ActualStartMatch(true);
            }
        });
    }

    public void CreateQuickMatch()
    {
        leavingroomnicely = false;
        lastmid = -1;
        // Without a Play Games instance and real-time client it signs in instead, and SignInAgain
        // creates the game on success.
        if (PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.RealTime != null)
        {
            // Asks for exactly one opponent (minimum and maximum 1) with variant 0; this object
            // receives the room callbacks.
            PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, 0, this);
        }
        else
        {
            timestosignin = 0;
            SignInAgain();
        }
    }

    public void SendNetworkingMessage(byte[] message, bool reliable)
    {
        if (ValberixGames.isAIgame)
            return;

        // The reliable flag decides how the receiver parses the message: reliable as a
        // PlayerActionsMessage, unreliable as a UnitsInfosMessage.
        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, message);
    }

    public void LeaveTheRoomNicely()
    {
        if (ValberixGames.isAIgame)
            return;

        leavingroomnicely = true;
        PlayGamesPlatform.Instance.RealTime.LeaveRoom();
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Coming back into focus during an online match ends it with the local team's mana zeroed,
        // the same way OnLeftRoom handles an unplanned leave. OnPeersDisconnected zeroes the
        // opponent's mana instead.
        if (hasFocus && !ValberixGames.isAIgame)
        {
            if (objrefs.gamemanager.matching)
            {
                objrefs.gamemanager.GetTeam(true).mana = 0;
                objrefs.gamemanager.EndMatch();
            }
        }
    }

    public void OnRoomSetupProgress(float percent)
    {
        if (!showingWaitingRoom)
        {
            showingWaitingRoom = true;
        }
    }

    public void OnRoomConnected(bool success)
    {
        if (success)
        {
            showingWaitingRoom = false;

            List<Participant> allPlayers = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
            Participant me = PlayGamesPlatform.Instance.RealTime.GetSelf();
            myparticipantid = me.ParticipantId;
            ValberixGames.ps.name = me.DisplayName;

            // The opponent's position in the participant list picks the side. Example: [self,
            // opponent] gives index 1, so the local player is on the left; [opponent, self] gives
            // 0 and the right. If no other participant is found, index stays 0.
            int index = 0;
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (allPlayers[i].ParticipantId != myparticipantid)
                {
                    ValberixGames.opponentname = allPlayers[i].DisplayName;
                    index = i;
                }
            }

            if (index == 0)
                objrefs.gamemanager.localplayerteamleft = false;
            else
                objrefs.gamemanager.localplayerteamleft = true;

            objrefs.mainmenucanvas.ActualStartMatch(false);
        }
        else
        {
            // Like a failed sign-in, a room that fails to connect falls back to a match against
            // the computer.
            objrefs.mainmenucanvas.ActualStartMatch(true);
        }
    }

    public void OnLeftRoom()
    {
        if (!leavingroomnicely)
        {
            objrefs.gamemanager.GetTeam(true).mana = 0;
            objrefs.gamemanager.EndMatch();
        }
    }

    public void OnParticipantLeft(Participant participant)
    {
    }

    public void OnPeersConnected(string[] participantIds)
    {
    }

    public void OnPeersDisconnected(string[] participantIds)
    {
        if (objrefs.gamemanager.matching)
        {
            objrefs.gamemanager.GetTeam(false).mana = 0;
            objrefs.gamemanager.EndMatch();
        }
    }

    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
    {
        if (isReliable)
        {
            JsonUtility.FromJsonOverwrite(System.Text.Encoding.UTF8.GetString(data), playeractionsmessage);

            switch(playeractionsmessage.action)
            {
                case (int)ActionType.CreateUnit:
                    {
                        // New units are placed at the sent position, belong to the opponent's team
                        // and keep the sender's unitid, which later Move, LevelUp and Attacking
                        // messages use to find them.
                        GameObject unitobj = Instantiate(objrefs.gamecanvas.unitPrefab, new Vector3(playeractionsmessage.thex, playeractionsmessage.they, playeractionsmessage.thez), Quaternion.identity);
                        Unit newUnit = unitobj.GetComponent<Unit>();
                        CardInfo newUnitCard = new CardInfo(CardType.Character, playeractionsmessage.spid, playeractionsmessage.lvl);
                        newUnit.InitUnit(newUnitCard, objrefs.gamemanager.GetTeam(false));
                        newUnit.unitid = playeractionsmessage.unitid;
                        objrefs.gamemanager.units.Add(newUnit);
                        unitobj.transform.LookAt(objrefs.gamemanager.localplayerteamleft ? objrefs.gamecanvas.castleleft.transform : objrefs.gamecanvas.castleright.transform, Vector3.up);
                    }
                    return;
                case (int)ActionType.Move:
                    for (int i = 0; i < objrefs.gamemanager.units.Count; i++)
                    {
                        if(objrefs.gamemanager.units[i].unitid == playeractionsmessage.unitid)
                        {
                            objrefs.gamemanager.units[i].MoveTo(new Vector3(playeractionsmessage.thex, playeractionsmessage.they, playeractionsmessage.thez));
                        }
                    }
                    return;
                case (int)ActionType.LevelUp:
                    for (int i = 0; i < objrefs.gamemanager.units.Count; i++)
                    {
                        if(objrefs.gamemanager.units[i].unitid == playeractionsmessage.unitid)
                        {
                            CardInfo upgradecard = new CardInfo(CardType.Upgrade, playeractionsmessage.spid, playeractionsmessage.lvl);
                            // The upgrade card's bonuses are added to the matching unit's stats,
                            // and its spawn particles replay.
                            objrefs.gamemanager.units[i].damage += upgradecard.plusDamage;
                            objrefs.gamemanager.units[i].attackSpeed += upgradecard.plusAttackSpeed;
                            objrefs.gamemanager.units[i].health += upgradecard.plusHealth;
                            objrefs.gamemanager.units[i].speed += upgradecard.plusSpeed;
                            objrefs.gamemanager.units[i].spawnparticles.Play();
                        }
                    }
                    return;
                case (int)ActionType.Spell:
                    {
                        GameObject spellobj = Instantiate(objrefs.gamecanvas.spellPrefab, new Vector3(playeractionsmessage.thex, playeractionsmessage.they, playeractionsmessage.thez), Quaternion.identity);
                        Spell newSpell = spellobj.GetComponent<Spell>();
                        CardInfo newSpellCard = new CardInfo(CardType.Spell, playeractionsmessage.spid, playeractionsmessage.lvl);
                        newSpell.InitSpell(newSpellCard, objrefs.gamemanager.GetTeam(false).teamtype);
                    }
                    return;
                case (int)ActionType.Emote:
                    objrefs.gamecanvas.ActualUseEmote(playeractionsmessage.spid, false);
                    return;
                case (int)ActionType.Attacking:
                    for(int i = 0; i < objrefs.gamemanager.units.Count; i++)
                    {
                        if (objrefs.gamemanager.units[i].unitid == playeractionsmessage.unitid)
                        {
                            objrefs.gamemanager.units[i].CallAttack(playeractionsmessage.uidstoattk);
                        }
                    }
                    return;
            }
        }
        else
        {
            // Clearing first means a snapshot whose JSON has no list applies nothing, rather than
            // replaying the previous one.
            unitsinfosmessage.unitsinfoformessage.Clear();
            JsonUtility.FromJsonOverwrite(System.Text.Encoding.UTF8.GetString(data), unitsinfosmessage);

            // Unreliable messages can arrive out of order, so any snapshot with a lower mid than
            // the last applied one is dropped; an equal mid is applied again.
            if (unitsinfosmessage.mid < lastmid)
                return;
            lastmid = unitsinfosmessage.mid;

            // Each snapshot entry overwrites the position and rotation of every local unit with
            // the same unitid; unknown ids are ignored.
            for (int i = 0; i < unitsinfosmessage.unitsinfoformessage.Count; i++)
            {
                for (int j = 0; j < objrefs.gamemanager.units.Count; j++)
                {
                    if (objrefs.gamemanager.units[j].unitid == unitsinfosmessage.unitsinfoformessage[i].unitid)
                    {
                        objrefs.gamemanager.units[j].transform.position = new Vector3(unitsinfosmessage.unitsinfoformessage[i].posx, unitsinfosmessage.unitsinfoformessage[i].posy, unitsinfosmessage.unitsinfoformessage[i].posz);
                        objrefs.gamemanager.units[j].transform.rotation = Quaternion.Euler(new Vector3(unitsinfosmessage.unitsinfoformessage[i].rotx, unitsinfosmessage.unitsinfoformessage[i].roty, unitsinfosmessage.unitsinfoformessage[i].rotz));
                    }
                }
            }
        }
    }
}
