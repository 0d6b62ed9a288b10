/*
 * Controls the "more hearts" popup, where the player can watch a video for a heart or spend coins
 * to refill all lives. Opening scales the popup in, refreshes its buttons, and starts a coroutine
 * that updates the countdown text every half second. That coroutine closes the popup once lives
 * are full. isOpening and isClosing are cleared together only when the close tween completes, so a
 * reopen is ignored until then.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MoreHeartPopupController : MonoBehaviour
{
    public AnimationCurve animCurve;

    public GameObject backgroundBG;

    public Sprite iconHeartAvailable;
    public Sprite iconHeartNotAvailable;

    public Text timeRemaining;

    public Image iconHeartWatchVideo;
    public Text heartWatchVideoTxt;
    public Button watchVideoBtn;
    public Text videoNotAvailable;

    public Text heartCount;
    public Button buyHeartBtn;
    public Text fillHeartPrice;

    public float scaleTime = 0.75f;

    private bool isOpening = false;
    private bool isClosing = false;

    public void OpenMoreHeartPopup()
    {
        if (isOpening)
        {
            return;
        }
        // Setting the scale to zero before activating keeps the popup from appearing at full size
        // for a frame.
        gameObject.transform.localScale = Vector3.zero;
        gameObject.SetActive(true);
        backgroundBG.SetActive(true);
        isOpening = true;
        RefreshUI();
        StartCoroutine(UpdateTimeRemaining());
        gameObject.transform.DOScale(1f, scaleTime).SetEase(animCurve);
    }

    public void ClosePopup()
    {
        if (isClosing)
        {
            return;
        }
        isClosing = true;
        // Stops the countdown coroutine so it cannot call ClosePopup again during the close
        // animation.
        StopAllCoroutines();
        gameObject.transform.DOScale(0f, scaleTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            isClosing = false;
            isOpening = false;
            backgroundBG.SetActive(false);
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Does nothing unless CartController.cartcontroller exists and a heart video is available. Any
    /// reward is left to VideoController.
    /// </summary>
    public void WatchVideoForHeart()
    {
        if (CartController.cartcontroller != null)
        {
            if (VideoController.instance.isVideoAvailableForRillAHeart())
            {
                VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.HEART);
            }
        }
    }

    /// <summary>
    /// Loops until stopped. ClosePopup, or deactivating the object, is what ends it.
    /// </summary>
    public IEnumerator UpdateTimeRemaining()
    {
        while (true)
        {
            timeRemaining.text = LivesManager.instance.GetTimeLeftMsg();
            if (LivesManager.instance.IsMaxLives())
            {
                ClosePopup();
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Ignored while closing. With enough coins, lives are refilled, the price is subtracted
    /// through a negative AddCoin, and the popup closes.
    /// </summary>
    public void FillFullLives()
    {
        if (isClosing)
        {
            return;
        }
        int coin = CoinControl.instance.getCurrentCoins();
        var fillHeartPriceInt = PlayerPrefUtils.getRefillLifePrice();
        if (coin >= fillHeartPriceInt)
        {
            if (PelneVia.pelneVia != null)
            {
                PelneVia.pelneVia.SendEvent("Life_Refill_All", "Social", "Click");
            }
            LivesManager.instance.RefillAllLives();
            PelneVia.pelneVia.AddCoin(fillHeartPriceInt * -1, true);
            ClosePopup();
        }
        else
        {
            if(CartController.cartcontroller != null)
            {
                // Waits one scale time before opening the buy-coins popup.
                DOVirtual.DelayedCall(scaleTime, () =>
                {
                    CartController.cartcontroller.OpenBuyCoinPopup(true);
                });
            }
        }
    }

    public void RefreshUI()
    {
        var heartForWatchVideoFunction = PlayerPrefUtils.getHeartFunction();
        // The video option is offered only when all four hold: a video is available, the heart
        // function value is positive, the "number_coin_watch_video" pref (default 1) is positive,
        // and the cooldown has passed.
        if (VideoController.instance.isVideoAvailableForRillAHeart()
             && heartForWatchVideoFunction > 0
            && PlayerPrefs.GetInt("number_coin_watch_video", 1) > 0
            && CheckVideoAvailable())
        {
            iconHeartWatchVideo.sprite = iconHeartAvailable;
            heartWatchVideoTxt.gameObject.SetActive(true);
            watchVideoBtn.gameObject.SetActive(true);
            videoNotAvailable.gameObject.SetActive(false);
        }
        else
        {
            iconHeartWatchVideo.sprite = iconHeartNotAvailable;
            heartWatchVideoTxt.gameObject.SetActive(false);
            watchVideoBtn.gameObject.SetActive(false);
            videoNotAvailable.gameObject.SetActive(true);
        }

        fillHeartPrice.text = PlayerPrefUtils.getRefillLifePrice().ToString();
        // The button state and label follow CanRefillLives. When it is true, the label shows
        // "Full" instead of the current lives message.
        if (LivesManager.instance.CanRefillLives())
        {
            buyHeartBtn.interactable = true;
            heartCount.text = "Full";
        }
        else
        {
            buyHeartBtn.interactable = false;
            heartCount.text = LivesManager.instance.GetCurrentLivesMsg();
        }
    }

    /// <summary>
    /// DateTime ticks are 100 ns, so 10,000,000 ticks make one second. With a 300 s cooldown, the
    /// limit is 3,000,000,000 ticks, and the check passes once more than 300 s have passed since
    /// the stored time.
    /// </summary>
    private bool CheckVideoAvailable()
    {
        var lastTimeVideo = PelneVia.pelneVia.GetLastTimeWatchVideoForHeart();
        var heartTimestamp = System.DateTime.Now.Ticks - lastTimeVideo;
        if (heartTimestamp > PlayerPrefUtils.getReifillALifeWatchSecond() * 10000000f)
        {
            return true;
        }
        return false;
    }
}
