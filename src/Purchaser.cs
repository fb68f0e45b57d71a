using UnityEngine;

namespace CompleteProject
{
    /// <summary>
    /// Buys diamond packs through the app store; sits on the ObjectReferences object.
    /// </summary>
    public class Purchaser : MonoBehaviour
    {
        public ObjectReferences objrefs;

        public void BuyDiamonds(int index)
        {
            UnityEngine.Purchasing.Store.Purchase("diamonds" + index, (bool paid) =>
            {
                if (paid)
                {
                    // Integer bonus as in MainMenu.BuyGold, e.g. 550 at 10% gives 605.
                    int amount = ValberixGames.diamondamounts[index];
                    int total = amount + amount * ValberixGames.diamondbonuspercent[index] / 100;
                    ValberixGames.ps.diamonds += total;

                    ValberixGames.giftstobuy.Clear();
                    ValberixGames.giftstobuy.Add(new GiftInfo(3, total, 0, 7));
                    objrefs.mainmenucanvas.ShowGoods();
                    ValberixGames.Save();
                }
                else
                {
                    objrefs.audiomanager.PlaySfx(1); //Error sound
                }
            });
        }
    }
}
