/*
 * Confirms a diamond purchase at ValberixGames.pricetobuy. With enough diamonds it spends them and
 * shows the goods; otherwise it reports the shortfall. Either button closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConfirmationCanvas : MonoBehaviour
{
    public ObjectReferences objrefs;

    void Start()
    {

    }

    void Update()
    {

    }

    public void Confirm()
    {
        if (ValberixGames.ps.diamonds >= ValberixGames.pricetobuy)
        {
            ValberixGames.ps.SpendDiamonds(ValberixGames.pricetobuy);
            objrefs.mainmenucanvas.ShowGoods();
        }
        else
        {
            objrefs.mainmenucanvas.NotEnoughDiamonds();
        }

        gameObject.SetActive(false);
    }

    public void Cancel()
    {
        gameObject.SetActive(false);
    }
}
