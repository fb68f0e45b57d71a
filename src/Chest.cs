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
                 
        if (chestinfo != null && chestinfo.chesttype != 0 && chestinfo.state == 1)
        {
            TimeSpan timepassed = DateTime.Now - chestinfo.timeofstartunlock;
            chestinfo.currenttimepassed = (float)timepassed.TotalSeconds;
            timeforunlocktextunlocked.text = ValberixGames.FormatTime((int)(chestinfo.timeneededforunlock - chestinfo.currenttimepassed), true);
            diamondsunlocktext.text = GetDiamondsNeededForUnlock().ToString();
            if (chestinfo.currenttimepassed >= chestinfo.timeneededforunlock)
            {
                chestinfo.state = 2;
                UpdateState();
            }
        }
	}

	public void Init(ChestInfo chestinfo)
	{
        this.chestinfo = chestinfo; 

        for (int i = 0; i < chestsmodels.Length; i++)
            chestsmodels[i].SetActive(false);

        switch(chestinfo.chesttype)
        {
            case 0:
                nonego.SetActive(true);
                lockedgo.SetActive(false);
                unlockinggo.SetActive(false);
                unlockedgo.SetActive(false);
                return;
            case 1:
                thechest = chestsmodels[0];
                break;
            case 2:
                thechest = chestsmodels[1];
                break;
            case 3:
                thechest = chestsmodels[2];
                break;
        }

        UpdateState();
        thechest.SetActive(true);
	}

    void UpdateState()
    {
        nonego.SetActive(false);
        lockedgo.SetActive(false);
        unlockinggo.SetActive(false);
        unlockedgo.SetActive(false);
        switch (chestinfo.state)
        {
            case 0:
                lockedgo.SetActive(true);
                break;
            case 1:
                unlockinggo.SetActive(true);
                break;
            case 2:
                unlockedgo.SetActive(true);
                thechest.GetComponent<TransitionScale>().enabled = true;
                break;
        case 3:
                break;
        }
        if (growcor == null)
            fullscale = transform.localScale.x;
        else
            StopCoroutine(growcor);
        growcor = StartCoroutine(Grow());
    }

    int GetDiamondsNeededForUnlock()
    {
        return Mathf.CeilToInt((chestinfo.timeneededforunlock - chestinfo.currenttimepassed) / 600);
    }

    public void StartUnlock()
    {
        chestinfo.state = 1;
        chestinfo.timeofstartunlock = DateTime.Now;
        UpdateState();
    }

    public void UnlockEarly()
    {
        if (ValberixGames.ps.diamonds >= GetDiamondsNeededForUnlock())
        {
            ValberixGames.ps.SpendDiamonds(GetDiamondsNeededForUnlock());
            chestinfo.state = 2;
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
        int goldtogive = 0;
        Vector2 goldrange = new Vector2();
        switch (chestinfo.chesttype)
        {
            case 1:
                goldtogive = 1;
                goldrange = ValberixGames.chestgoldratios[0];
                break;
            case 2:
                goldtogive = 2;
                goldrange = ValberixGames.chestgoldratios[1];
                break;
            case 3:
                goldtogive = 3;
                goldrange = ValberixGames.chestgoldratios[2];
                break;
        }

        ValberixGames.giftstobuy.Clear();
        ValberixGames.giftstobuy.Add(new GiftInfo(CardType.Character, 3, 0, goldtogive));
        ValberixGames.giftstobuy.Add(new GiftInfo(CardType.Spell, UnityEngine.Random.Range((int)goldrange.x, (int)goldrange.y), 0, 8));

        GameObject.Find("MainMenuCanvas").GetComponent<MainMenu>().ShowGoods();

        chestinfo.chesttype = 0;
        Init(chestinfo);
        
    }

    public void ShowOnlyChest()
    {
        chestinfo.state = 3;
        UpdateState();
    }

    IEnumerator Grow()
    {
        float speed = 2.5f;
        float t = 0;
        float targetscale = fullscale;
        while (t < 1)
        {
            t += Time.deltaTime * speed;
            float si = animcurvchestscalespawn.Evaluate(t) * targetscale;
            transform.localScale = new Vector3(si, si, si);
            yield return null;
        }
    }
}
