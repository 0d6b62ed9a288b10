/*
 * Fills a booster purchase popup for one booster and passes the chosen combo size to
 * CartController. Each price and count label at index i shows CoinManager's combo tables at the
 * same index.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyBoosterController : MonoBehaviour
{
    public BoosterItem _item;
    public Image[] itemImages;
    public Text[] itemTotal;
    public Text[] itemPrices;

    public void StartPopup(BoosterItem item)
    {
        _item = item;
        for(int i = 0; i < itemImages.Length; i++)
        {
            itemImages[i].sprite = _item.activeSprite;
        }
        for(int i = 0; i < itemPrices.Length; i++)
        {
            // Labels are indexed in step with COMBO_PRICE and COMBO_ITEMS, so label order must
            // match the order of those tables.
            itemPrices[i].text = CoinManager.COMBO_PRICE[i] + "";
        }
        for(int i = 0; i < itemTotal.Length; i++)
        {
            itemTotal[i].text = "x " + CoinManager.COMBO_ITEMS[i] + "";
        }
    }

    public void BuyComboX3()
    {

        // The purchase is skipped when no CartController instance exists.
        if (CartController.cartcontroller != null)
        {
            CartController.cartcontroller.BuyItem(_item, CoinManager.BoosterCombo.X3, 0);
        }
    }

    public void BuyComboX9()
    {

        if (CartController.cartcontroller != null)
        {
            CartController.cartcontroller.BuyItem(_item, CoinManager.BoosterCombo.X9, 0);
        }
    }

    public void BuyComboX18()
    {
        if (CartController.cartcontroller != null)
        {
            CartController.cartcontroller.BuyItem(_item, CoinManager.BoosterCombo.X18, 0);
        }
    }
}
