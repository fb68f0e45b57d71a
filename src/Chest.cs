/*
 * Drives one chest slot on the menu. The slot shows either an empty placeholder or one of three
 * chest models, plus an overlay for the chest's lock state. Init picks the model from a ChestInfo;
 * StartUnlock, UnlockEarly and ShowOnlyChest change the state, and Update counts an unlocking
 * chest down from its saved start time. Every state change goes through UpdateState, which also
 * replays a grow-in animation. Open turns the chest into rewards and resets the slot to empty.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System;
using BeautifulTransitions.Scripts.Transitions.Components.GameObject;
using System.Collections;
using EasyMobile;

public class Chest : MonoBehaviour 
{
    public GameObject[] chestsmodels;
    public GameObject[] chestslids;
    public GameObject nonego;
    public GameObject lockedgo;
    public GameObject unlockinggo; 
    public GameObject unlockedgo;
    public TextMeshPro diamondsunlocktext ;
    public TextMeshProUGUI timeforunlocktextlocked ;
    public TextMeshProUGUI timeforunlocktextunlocked ;
    public AnimationCurve animcurvchestscalespawn;
    
    [HideInInspector]
    public ChestInfo chestinfo;

    GameObject thechest;

    // The chest's full size, read before its first grow; each new grow stops the one before it.
    float fullscale;
    Coroutine growcor;

	void Start () 
    {
	
	}
	
	void Update ()
    { 
        timeforunlocktextlocked.text = ValberixGames.FormatTime((int)chestinfo.timeneededforunlock, true);
                 
        if (chestinfo != null && chestinfo.chesttype != (int)ChestInfo.ChestType.None && chestinfo.state == (int)ChestInfo.ChestState.Unlocking)
        {
            // Elapsed time comes from the wall clock against the saved start, not from summed
            // frame times, so it does not depend on how many frames this component has run.
            TimeSpan timepassed = DateTime.Now - chestinfo.timeofstartunlock;
            chestinfo.currenttimepassed = (float)timepassed.TotalSeconds;
            timeforunlocktextunlocked.text = ValberixGames.FormatTime((int)(chestinfo.timeneededforunlock - chestinfo.currenttimepassed), true);
            diamondsunlocktext.text = GetDiamondsNeededForUnlock().ToString();
            // Once the chest is Unlocked this block no longer matches, so the switch and its grow
            // animation happen once.
            if (chestinfo.currenttimepassed >= chestinfo.timeneededforunlock)
            {
                chestinfo.state = (int)ChestInfo.ChestState.Unlocked;
                UpdateState();
            }
        }
	}

	/// <summary>
	/// Models are indexed by chesttype minus one (Common 0, Rare 1, Epic 2). An empty slot shows
	/// only nonego and returns before UpdateState, so it gets no grow animation and thechest keeps
	/// whatever it last held.
	/// </summary>
	public void Init(ChestInfo chestinfo)
	{
        this.chestinfo = chestinfo; 

        for (int i = 0; i < chestsmodels.Length; i++)
            chestsmodels[i].SetActive(false);

        switch(chestinfo.chesttype)
        {
            case (int)ChestInfo.ChestType.None:
                nonego.SetActive(true);
                lockedgo.SetActive(false);
                unlockinggo.SetActive(false);
                unlockedgo.SetActive(false);
                return;
            case (int)ChestInfo.ChestType.Common:
                thechest = chestsmodels[0];
                break;
            case (int)ChestInfo.ChestType.Rare:
                thechest = chestsmodels[1];
                break;
            case (int)ChestInfo.ChestType.Epic:
                thechest = chestsmodels[2];
                break;
        }

        UpdateState();
        thechest.SetActive(true);
	}

    /// <summary>
    /// Hides all four overlays, then shows the one for the current state. WaitingForTouch shows
    /// none, leaving just the model. Unlocked also enables the model's TransitionScale component.
    /// </summary>
    void UpdateState()
    {
        nonego.SetActive(false);
        lockedgo.SetActive(false);
        unlockinggo.SetActive(false);
        unlockedgo.SetActive(false);
        switch (chestinfo.state)
        {
            case (int)ChestInfo.ChestState.Locked:
                lockedgo.SetActive(true);
                break;
            case (int)ChestInfo.ChestState.Unlocking:
                unlockinggo.SetActive(true);
                break;
            case (int)ChestInfo.ChestState.Unlocked:
                unlockedgo.SetActive(true);
                thechest.GetComponent<TransitionScale>().enabled = true;
                break;
        case (int)ChestInfo.ChestState.WaitingForTouch:
                break;
        }
        // Reading the scale only before the first grow keeps a later call from picking up a size
        // that a cut-off grow left part way.
        if (growcor == null)
            fullscale = transform.localScale.x;
        else
            StopCoroutine(growcor);
        growcor = StartCoroutine(Grow());
    }

    int GetDiamondsNeededForUnlock()
    {
        // One diamond per started 600 seconds left, rounded up. Example: a Common chest (9000 s)
        // that is 1000 s in has 8000 s left; 8000 / 600 = 13.3, so it costs 14 diamonds.
        return Mathf.CeilToInt((chestinfo.timeneededforunlock - chestinfo.currenttimepassed) / 600);
    }

    public void StartUnlock()
    {
        chestinfo.state = (int)ChestInfo.ChestState.Unlocking;
        chestinfo.timeofstartunlock = DateTime.Now;
        UpdateState();
    }

    public void UnlockEarly()
    {
        // The cost uses currenttimepassed as Update last set it. For a chest that never started
        // unlocking that value stays 0, so the full time is charged.
        if (ValberixGames.ps.diamonds >= GetDiamondsNeededForUnlock())
        {
            ValberixGames.ps.SpendDiamonds(GetDiamondsNeededForUnlock());
            chestinfo.state = (int)ChestInfo.ChestState.Unlocked;
            UpdateState();

            // cancel continute waiting notif
            Notifications.CancelAllPendingLocalNotifications();
        }
        else
        {
            GameObject.Find("MainMenuCanvas").GetComponent<MainMenu>().NotEnoughDiamonds();
        }
    }

    public void Open()
    {
        int chesttypetoshow = 0;
        Vector2 goldrange = new Vector2();
        switch (chestinfo.chesttype)
        {
            case (int)ChestInfo.ChestType.Common:
                chesttypetoshow = 1;
                goldrange = ValberixGames.chestgoldratios[0];
                break;
            case (int)ChestInfo.ChestType.Rare:
                chesttypetoshow = 2;
                goldrange = ValberixGames.chestgoldratios[1];
                break;
            case (int)ChestInfo.ChestType.Epic:
                chesttypetoshow = 3;
                goldrange = ValberixGames.chestgoldratios[2];
                break;
        }

        // Clearing first leaves only this chest's two gifts for ShowGoods to present.
        ValberixGames.giftstobuy.Clear();
        ValberixGames.giftstobuy.Add(new GiftInfo(0, 3, 0, chesttypetoshow));
        // Random.Range with ints excludes its maximum, so a range of (10, 20) gives 10 to 19 gold.
        ValberixGames.giftstobuy.Add(new GiftInfo(2, UnityEngine.Random.Range((int)goldrange.x, (int)goldrange.y), 0, 8));

        GameObject.Find("MainMenuCanvas").GetComponent<MainMenu>().ShowGoods();

        // Setting the type to None and rerunning Init turns the slot back into an empty one.
        chestinfo.chesttype = (int)ChestInfo.ChestType.None;
        Init(chestinfo);
        
    }

    public void ShowOnlyChest()
    {
        chestinfo.state = (int)ChestInfo.ChestState.WaitingForTouch;
        UpdateState();
    }

    IEnumerator Grow()
    {
        float speed = 2.5f;
        float t = 0;
        float targetscale = fullscale;
        // t grows by 2.5 per second, so the grow lasts about 0.4 s. The curve's value times
        // fullscale gives a uniform scale on all three axes.
        while (t < 1)
        {
            t += Time.deltaTime * speed;
            float scale = animcurvchestscalespawn.Evaluate(t) * targetscale;
            transform.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }
    }
}
