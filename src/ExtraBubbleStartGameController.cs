/*
 * Runs the pre-game popup that offers extra bubbles for coins or for watching a video. showPopup
 * reads the offer into ExtraBubbleStartGameData, pauses the game and fills in the popup.
 * BuyExtraBubble charges coins and calls getExtraBubble, which animates a gift, adds the bubbles
 * to the board and then calls closePopup. closePopup hides the popup only when no gift is being
 * collected and the game is not paused, so the state must be back to playing first.
 * ExtraBubbleStartGameData parses the offer from a JSON string held in player prefs.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class ExtraBubbleStartGameController : MonoBehaviour {

    /// <summary>
    /// Set in Start, so it stays null until this object has started once.
    /// </summary>
    public static ExtraBubbleStartGameController instance;

    /// <summary>
    /// Leaves early while a gift is being collected or the game is already paused, so repeat calls
    /// don't stack. The video button works only if the offer allows videos (video &gt; 0) and one
    /// is available. The toggle follows the show_extra_bubble_popup pref, read with a default of 1
    /// (on).
    /// </summary>
    public void showPopup()
    {
        data = new ExtraBubbleStartGameData();
        data.getData();
        if (data == null)
        {
            return;
        }
        if (GameManager.getInstance().isGettingGift)
        {
            return;
        }
        if (GameManager.m_instance.state == GameManager.GAMESTATE.PAUSE)
        {
            return;
        }
        GameManager.m_instance.state = GameManager.GAMESTATE.PAUSE;
        this.gameObject.SetActive(true);
        this.gameObject.transform.localScale = Vector3.one;
        gift.SetActive(false);
        popup.GetComponent<Animator>().enabled = true;
        popup.SetActive(true);
        bg.SetActive(true);
        if (data.video <= 0 || !VideoController.instance.isVideoAvailableForNeedABooster())
        {
            btnVideo.GetComponent<Image>().color = Color.grey;
            btnVideo.GetComponent<Button>().interactable = false;
        }
        else
        {
            btnVideo.GetComponent<Image>().color = Color.white;
            btnVideo.GetComponent<Button>().interactable = true;
        }
        txtNumBubble.text = "+" + data.bubble.ToString();
        txtPrice.text = data.price.ToString();

        int number = PlayerPrefUtils.getIntValue("show_extra_bubble_popup", 1);
        if (number == 1)
        {
            notificationToggle.isOn = true;
        }
        else
        {
            notificationToggle.isOn = false;
        }
    }

    /// <summary>
    /// Stores the toggle as 1 or 0 in show_extra_bubble_popup.
    /// </summary>
    public void OnToggleNotifyChange()
    {
        if (notificationToggle.isOn)
        {
            PlayerPrefUtils.setIntValue("show_extra_bubble_popup", 1);
        }
        else
        {
            PlayerPrefUtils.setIntValue("show_extra_bubble_popup", 0);
        }
    }

    /// <summary>
    /// The scale-out tween hides the background, popup and gift only when it finishes, then resumes
    /// play.
    /// </summary>
    public void closePopup()
    {
        if (GameManager.getInstance().isGettingGift == true)
        {
            return;
        }
        if (GameManager.m_instance.state == GameManager.GAMESTATE.PAUSE)
        {
            return;
        }
        this.gameObject.transform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InBack).OnComplete(delegate
        {
            bg.SetActive(false);
            this.gameObject.SetActive(false);
            popup.SetActive(false);
            gift.SetActive(false);
            GameManager.m_instance.setOnPlaying();
        });
    }

    /// <summary>
    /// Chain of steps: the popup's animator is disabled so the tween controls its scale; the popup
    /// tweens and hides; the gift grows, waits 1 s and shrinks; then the board gets data.bubble - 1
    /// extra bubbles and closePopup runs. The try only catches errors while the chain is being set
    /// up, not inside the later callbacks.
    /// </summary>
    public void getExtraBubble()
    {
        try{
        gift.transform.localScale = Vector3.zero;
        this.gift.SetActive(true);
        txtNumBubbleGift.text = "+" + data.bubble.ToString();
        popup.GetComponent<Animator>().enabled = false;
        popup.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.InBack).OnComplete(delegate
        {
            popup.SetActive(false);
            gift.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack).OnComplete(delegate
            {
                LeanTween.delayedCall(1f, () =>
                {
                    gift.transform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InBack).OnComplete(delegate
                    {
                        if (BubbleBoard.getInstance() != null)
                        {
                            BubbleBoard.getInstance().AddExtralBubble(data.bubble - 1);
                        }
                        this.closePopup();
                    });
                });
            });
        });
        }catch(System.Exception ex){
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Only starts the video and logs the extra_move event; no bubbles are granted here.
    /// </summary>
    public void WatchVideoToGetExtraBubbles()
    {
        if (VideoController.instance.isVideoAvailable())
        {
            VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.EXTRA_BUBBLE_AT_START_GAME);
            string[] paramsName = { "level", "action" };
            string[] paramValue = { GlobalData.GetCurrentLevel2(), "by_video_start_game" };
            PelneVia.pelneVia.SendEventWithMoreParam("extra_move", paramsName, paramValue);
        }
    }

    /// <summary>
    /// A zero or negative price costs nothing. Without enough coins, the buy-coin popup opens and
    /// the background stays up. With a positive price, the coins are deducted, the event is logged
    /// and the game is set to playing before getExtraBubble; with price 0, the state is left as it
    /// is.
    /// </summary>
    public void BuyExtraBubble()
    {
        int price = 0;
        if (data.price > 0)
        {
            price = data.price;
        }
        int currentCoin = CoinControl.instance.getCurrentCoins();
        if (currentCoin < price)
        {
            CartController.cartcontroller.OpenBuyCoinPopup(true);
            bg.SetActive(true);
        }
        else
        {
            if (data.price > 0)
            {
                string[] paramsName = { "level", "action" };
                string[] paramValue = { GlobalData.GetCurrentLevel2(), "by_coin_start_game" };
                PelneVia.pelneVia.SendEventWithMoreParam("extra_move", paramsName, paramValue);

                // Example: 250 coins and a price of 100 shows 150 on the cart.
                currentCoin -= price;
                CoinControl.instance.updateCurrentCoins(price * -1, CoinManager.CoinChange.COIN_USED,true);
                CartController.cartcontroller.SetcoinNumber(currentCoin);
                GameManager.getInstance().setOnPlaying();
            }
            this.getExtraBubble();
        }
    }

    public GameObject bg;
    public GameObject imgBooster;
    public GameObject closeBtn;
    public GameObject btnCoin;
    public GameObject btnVideo;
    public GameObject popup;
    public GameObject gift;
    private ExtraBubbleStartGameData data;
    public Toggle notificationToggle;
    public Text txtNumBubble;
    public Text txtPrice;
    public Text txtNumBubbleGift;

    // Use this for initialization
    void Start()
    {
        instance = this;
    }
}

/// <summary>
/// Offer values for the popup; fields that are never read stay null or 0.
/// </summary>
[Serializable]
public class ExtraBubbleStartGameData
{
    public string action { get; set; }
    public int bubble { get; set; }
    public int video { get; set; }
    public int price { get; set; }

    /// <summary>
    /// Reads booster_at_start_game, passing a built-in default offer (5 bubbles, video 1, price
    /// 100) to the pref lookup. Values go through ToString and int.Parse, so quoted numbers work. A
    /// parse or cast error is logged, and fields read before it keep their values.
    /// </summary>
    public void getData()
    {
        try
        {

            string data = PlayerPrefUtils.getStringValue("booster_at_start_game", "{ \"action\": \"extra_bubble\", \"extra_bubble\": { \"bubble\": \"5\", \"video\": \"1\", \"price\": \"100\" } }");
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            var dict = Json.Deserialize(data) as Dictionary<string, object>;
            if (dict.ContainsKey("action"))
            {
                action = dict["action"].ToString();
            }
            if (dict.ContainsKey("extra_bubble"))
            {
                var dictChild = dict["extra_bubble"] as Dictionary<string, object>;
                if (dictChild.ContainsKey("bubble"))
                {
                    bubble = int.Parse(dictChild["bubble"].ToString());
                }
                if (dictChild.ContainsKey("video"))
                {
                    video = int.Parse(dictChild["video"].ToString());
                }
                if (dictChild.ContainsKey("price"))
                {
                    price = int.Parse(dictChild["price"].ToString());
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    /// <summary>
    /// Logs the parsed offer for debugging.
    /// </summary>
    public void showOut()
    {
        Debug.Log("=======================================action:" + action);
        Debug.Log("=======================================bubble:" + bubble);
        Debug.Log("=======================================video:" + video);
        Debug.Log("=======================================price:" + price);
    }
}
