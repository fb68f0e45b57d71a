using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// The goods screen: grants everything in ValberixGames.giftstobuy at once, then shows the gifts
/// one by one, a tap to open each chest and a tap to go on.
/// </summary>
public class GoodsCanvas : MonoBehaviour
{
    public ObjectReferences objrefs;
    public ChestToOpen chesttoopen;
    public TextMeshProUGUI goodstext;

    Coroutine showgiftscor;

    /// <summary>
    /// Called by MainMenu.ShowGoods right after it activates this object.
    /// </summary>
    public void Init()
    {
        // Everything is granted before the show, so nothing bought is lost if the player quits
        // before tapping through.
        List<GiftInfo> gifts = new List<GiftInfo>(ValberixGames.giftstobuy);
        List<string> gifttexts = new List<string>();
        for (int i = 0; i < gifts.Count; i++)
        {
            gifttexts.Add(Grant(gifts[i]));
        }

        if (showgiftscor != null)
        {
            StopCoroutine(showgiftscor);
        }
        showgiftscor = StartCoroutine(ShowGifts(gifts, gifttexts));
    }

    /// <summary>
    /// Gives one gift to ps and returns the line that tells what came out. Gift types: 0 cards,
    /// 1 an emote, 2 gold, 3 diamonds (already added by the caller, only shown).
    /// </summary>
    string Grant(GiftInfo gift)
    {
        switch (gift.gifttype)
        {
            case 0:
                CardInfo[,] cardsowned = ValberixGames.ps.cardsowned;
                string names = "";
                for (int i = 0; i < gift.amount; i++)
                {
                    // Random slots are drawn until one holds a card that exists.
                    CardInfo card;
                    do
                    {
                        card = cardsowned[UnityEngine.Random.Range(0, cardsowned.GetLength(0)), UnityEngine.Random.Range(0, cardsowned.GetLength(1))];
                    } while (!card.exists);
                    card.amountowned++;
                    names += (i == 0 ? "" : ", ") + card.cardname;
                }
                return gift.amount + " cards: " + names;
            case 1:
                ValberixGames.ps.emotesowned[gift.auxnum] = true;
                return "Emote " + gift.auxnum;
            case 2:
                ValberixGames.ps.gold += gift.amount;
                return "+" + gift.amount + " gold";
            default:
                // 3: diamonds, already added by the caller
                return "+" + gift.amount + " diamonds";
        }
    }

    IEnumerator ShowGifts(List<GiftInfo> gifts, List<string> gifttexts)
    {
        for (int i = 0; i < gifts.Count; i++)
        {
            goodstext.text = "";
            chesttoopen.Init(gifts[i].chesttype);

            // One frame first, so the tap that opened this screen or the last gift doesn't count.
            yield return null;
            while (!Input.GetMouseButtonDown(0))
            {
                yield return null;
            }
            yield return StartCoroutine(chesttoopen.Open());
            goodstext.text = gifttexts[i];

            yield return null;
            while (!Input.GetMouseButtonDown(0))
            {
                yield return null;
            }
        }

        // Deactivating ends this coroutine, so it comes last.
        ValberixGames.Save();
        objrefs.mainmenucanvas.UpdateEmotes();
        gameObject.SetActive(false);
    }
}
