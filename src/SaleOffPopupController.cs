/*
 * Shows the limited-time sale popup with the product's local price. While open, a coroutine
 * refreshes the remaining time every half second, and it closes the popup and disables the sale
 * button when SaleOffManager reports the sale has ended. Purchase requests need an internet
 * connection.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SaleOffPopupController : MonoBehaviour
{
    public Text saleOffTime;
    public Text saleOffBtnTxt;
    public Image saleOffPopupBG;
    public GameObject backgroundBG;
    public AnimationCurve animCurve;

    public bool isOpening;
    private bool isClosing;
    public float scaleTime = 0.75f;

    public void OpenSaleOffPopup()
    {
        if (isOpening) return;
        // The button keeps its existing text unless IAPController reports a non-empty local price
        // for the sale product.
        if (IAPController.Instance != null && !string.IsNullOrEmpty(IAPController.Instance.GetLocalPrice(SaleOffManager.instance.GetSaleOffProductID())))
        {
            saleOffBtnTxt.text = "Only " + IAPController.Instance.GetLocalPrice(SaleOffManager.instance.GetSaleOffProductID());
        }

        this.gameObject.transform.localScale = Vector3.zero;
        this.gameObject.SetActive(true);
        backgroundBG.SetActive(true);
        isOpening = true;
        this.gameObject.transform.DOScale(1, scaleTime).SetEase(animCurve);
        StartCoroutine(UpdateTimeRemaining());
    }

    public void ClosePopup()
    {
        if (isClosing) return;
        isClosing = true;

        // The countdown is stopped before the close tween, so it cannot call ClosePopup again
        // while closing.
        StopAllCoroutines();
        this.gameObject.transform.DOScale(0, scaleTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            isClosing = false;
            isOpening = false;
            backgroundBG.SetActive(false);
            this.gameObject.SetActive(false);
        });
    }

    public IEnumerator UpdateTimeRemaining()
    {
        while (true)
        {
            if (SaleOffManager.instance.CheckSaleOffEnd())
            {
                LevelSelectController._instance.DisableSaleOffBtn();
                ClosePopup();
                yield break;
            }

            saleOffTime.text = SaleOffManager.instance.GetSaleOffTimeLeftMsg();
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Without an internet connection the tap is ignored with no message to the player.
    /// </summary>
    public void PurChaseSaleOffItem()
    {
        if (!PelneVia.pelneVia.IsInternetConnection())
        {
            return;
        }

        SaleOffManager.instance.PurchaseSaleOffItem();
    }
}
