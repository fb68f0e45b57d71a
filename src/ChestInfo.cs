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

    public ChestInfo(int chesttypenum)
    {
        chesttype = chesttypenum;
        switch (chesttype)
        {
            case 0:
                timeneededforunlock = 7;
                break;
            case 1:
                timeneededforunlock = 9000;
                break;
            case 2:
                timeneededforunlock = 14400;
                break;
            case 3:
                timeneededforunlock = 25200;
                break;
        }
    }
}
