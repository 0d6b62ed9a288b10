/*
 * Runs the free-coin popup's opening and closing animations with DOTween. Opening zeroes the scale
 * of four panel parts and grows them back one after another, each starting scaleDelay later than
 * the previous one. The coin-item container stays hidden until those four have started, then each
 * GetFreeCoinItem inside it is handed its own delay and the shared curve. Closing shrinks only the
 * background and deactivates the popup when that tween completes.
 */
using DG.Tweening;
using UnityEngine;

public class GetFreeCoinController : MonoBehaviour
{
   
    public GameObject popupBG;
    public GameObject backgroundBG;
    public GameObject freeCoinsContainer;

    public GameObject titleBG;
    public GameObject titleText;

    public GameObject coinItem;

    public AnimationCurve animCurve;
    public float scaleTime = 0.75f;
    public float scaleDelay = 0.15f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// prevPopup is not read here. With the defaults (0.15 s delay), the background starts at 0,
    /// titleBG at 0.15, titleText at 0.3 and coinItem at 0.45.
    /// </summary>
    public void OpenFreeCoinPopup(GameObject prevPopup = null)
    {
        // Scales are forced to zero before activation so the popup never shows a frame at full
        // size before the tweens start.
        backgroundBG.transform.localScale = Vector3.zero;
        titleBG.transform.localScale = Vector3.zero;
        titleText.transform.localScale = Vector3.zero;
        coinItem.transform.localScale = Vector3.zero;

        popupBG.SetActive(true);
        gameObject.SetActive(true);
        freeCoinsContainer.SetActive(false);
        backgroundBG.transform.DOScale(1f, scaleTime).SetEase(animCurve);
        titleBG.transform.DOScale(1f, scaleTime).SetEase(animCurve).SetDelay(scaleDelay);
        titleText.transform.DOScale(1f, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 2);
        coinItem.transform.DOScale(1f, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 3);
        // The true argument includes inactive children; it is needed because the container was
        // just deactivated above.
        var freeCoinItems = freeCoinsContainer.GetComponentsInChildren<GetFreeCoinItem>(true);
        if (freeCoinItems.Length > 0)
        {
            // Fires at scaleDelay * 4 (0.6 s by default), right after coinItem has started. If
            // there are no items, nothing is scheduled and the container stays hidden.
            DOVirtual.DelayedCall(scaleDelay * 4, () =>
            {
                freeCoinsContainer.SetActive(true);
                var delay = 0f;
                for (var i = 0; i < freeCoinItems.Length; i++)
                {
                    // Items are staggered by half a delay each: with 0.15 s, item 0 waits 0 s,
                    // item 1 waits 0.075 s and item 2 waits 0.15 s.
                    var delayTemp = scaleDelay * i / 2;
                    freeCoinItems[i].Init(delayTemp, animCurve);
                    delay += delayTemp;
                }
            });
        }
    }

    /// <summary>
    /// Returns the tween length so the caller can wait that long before acting.
    /// </summary>
    public float CloseFreeCoinPopup()
    {
        backgroundBG.transform.DOScale(0f, scaleTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            popupBG.SetActive(false);
            gameObject.SetActive(false);
        });
        return scaleTime;
    }
}
