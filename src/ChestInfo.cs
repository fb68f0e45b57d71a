/*
 * Holds one chest slot's saved data: its type, its lock state, the unlock start time, and the
 * seconds needed and passed. The constructor sets the unlock time by type; state stays at 0, which
 * is Locked.
 */
using UnityEngine;
using TMPro;
using System;
using BeautifulTransitions.Scripts.Transitions.Components.GameObject;

public class ChestInfo
{
    public enum ChestType { None, Common, Rare, Epic } // values of chesttype; None is an empty slot
    public enum ChestState { Locked, Unlocking, Unlocked, WaitingForTouch } // values of state
    public int chesttype; 
    public int state;
    public DateTime timeofstartunlock;
    public float currenttimepassed;
    public float timeneededforunlock;

    /// <summary>
    /// Times are in seconds: 9000 is 2.5 hours, 14400 is 4 hours and 25200 is 7 hours.
    /// </summary>
    public ChestInfo(int chesttypenum)
    {
        chesttype = chesttypenum;
        switch (chesttype)
        {
            case (int)ChestType.None:
                timeneededforunlock = 7;
                break;
            case (int)ChestType.Common:
                timeneededforunlock = 9000;
                break;
            case (int)ChestType.Rare:
                timeneededforunlock = 14400;
                break;
            case (int)ChestType.Epic:
                timeneededforunlock = 25200;
                break;
        }
    }
}
