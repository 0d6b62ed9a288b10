/*
 * Acts as the hub for the coin shop and booster popups. Start publishes the instance through the
 * static cartcontroller field, zeroes the coin pref on first launch and fills every coin label.
 * BuyItem and BuyAimBooster read the balance from CoinControl and open the coin shop when it is
 * too low; otherwise they subtract the price, update the labels and log analytics. The shared bg
 * overlay is shown with most popups and hidden by their close paths, and BackPress closes the
 * first active popup in a fixed order. Video requests go through VideoController, and
 * enablePlaying and ShowConnectionFailed reset its video_type when no video can run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
public class CartController : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Start, so code that reads it before this Start has run does not see this
    /// instance.
    /// </summary>
    public static CartController cartcontroller = null;
    public enum CARTPOUP
    {
        NOTENOUGHTCOIN = 0,
        BUYBOOSTER = 1,
        BUYCOIN = 2,
        OUTOFBUBBLE = 3,
    }
    public LevelSelectController levelSelectController;
    public PotionController potions;
    public QuestController quest;
    int PrevOfFreeCoin = -1;
    public GameObject bg;
    public GameObject BuyBoosterPopup;
    public GameObject BuyCoin;
    public GameObject connectFailed;
    public GameObject AimBoosterPopup;
    public Text[] coinNumbers;
    int rainbowCount = 0;
    int superAimCount = 0;
    int superSwapCount = 0;
    int dragonEggCount = 0;
    int antiBadboonCount = 0;
    int antiDeathCount = 0;
    int antiLaternDrainCount = 0;
    public Text _price;
    public Text _desc;
    public Image _icon;
    public BuyCoinController buyCoinController;
    public ClaimCoinPopupController claimCoinPopup;
    public DoubleCoinPopupController doubleCoinPopup;
    public GameObject giftBg;
    public GameObject tapToOpenImg;
    public OutOffMoveController outOffMoveController;
    public MoreHeartPopupController MoreHeartPopup;
    public ExtraBubbleStartGameController extraBubbleStartGameController;
    public static bool isWatchVideoforDoubleReward;
    public static bool isDoubleRewardReady;
    /// <summary>
    /// Reset to -1 by CloseBuyBoosterPopup; when it equals 1, BuyItem calls the item's OnClickBTN
    /// right after a successful purchase.
    /// </summary>
    private int preBuyBooster = -1;
    public GameObject waitDialog;
    bool isConfirmBuyCoin;
    void Start()
    {
        cartcontroller = this;
        // FirstBonusCoin marks the first run: that run sets the Coin pref to 0 once and sets the
        // flag to 1, so later launches keep the saved balance.
        int x = PlayerPrefs.GetInt("FirstBonusCoin", 0);
        if (x == 0)
        {
            PlayerPrefs.SetInt("Coin", 0);
            PlayerPrefs.SetInt("FirstBonusCoin", 1);
        }
        int currentCoins = CoinControl.instance.getCurrentCoins();
        // levelSelectController is looked up on the main camera only in the LevelSelect scene;
        // elsewhere it keeps its inspector value, which OpenBuyCoinPopup checks for null.
        if (SceneManager.GetActiveScene().name == "LevelSelect")
        {
            levelSelectController = Camera.main.GetComponent<LevelSelectController>();
        }
        SetcoinNumber(currentCoins);

        // Out-of-move sale data is set up only when GameManager.getInstance returns an instance.
        if (GameManager.getInstance() != null)
        {
            OutOffMoveSaleOffManager.instance.InitSaleOffData();
        }
    }

    public void deleteNotUsedPopup(GameObject[] notUsedPopups)
    {

        try
        {
            for (int i = 0; i < notUsedPopups.Length; i++)
            {
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Writes the given balance into each non-null label in coinNumbers, and in level select into
    /// the play dialog and free-coin labels too. It never changes the balance, so callers pass the
    /// value they already updated.
    /// </summary>
    public void SetcoinNumber(int coins)
    {
        for (int i = 0; i < coinNumbers.Length; i++)
        {
            if (coinNumbers[i] != null)
            {
                coinNumbers[i].text = "" + coins;
            }
        }
        if (LevelSelectController._instance != null)
        {
            LevelSelectController._instance.PlayDialogRemailCoinText.text = "" + coins;
            LevelSelectController._instance.FreeCoinRemainCoinText.text = "" + coins;
        }
    }


    /// <summary>
    /// With no video available this does nothing and sends no event.
    /// </summary>
    public void WatchVideoToGetMoreBubbles()
    {
        if (VideoController.instance.isVideoAvailable())
        {
            VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.EXTRA_BUBBLE);

            string[] param_keys = { "level", "action" };
            string[] param_values = { GlobalData.GetCurrentLevel2(), "by_video_end_game" };
            PelneVia.pelneVia.SendEventWithMoreParam("extra_move", param_keys, param_values);
        }
    }

    /// <summary>
    /// Needs a connection. When no coin video is ready, enablePlaying hides bg and the wait dialog
    /// and clears video_type.
    /// </summary>
    public void WatchVideoToGetCoin()
    {
        if (!PelneVia.pelneVia.IsInternetConnection())
            return;
        if (VideoController.instance.isVideoAvailableForAddCoin())
        {
            VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.COIN);
        }
        else
        {
            enablePlaying();
        }
    }

    /// <summary>
    /// GiftController.showOffAimBoosterPopup is called before the video starts; with no connection,
    /// no video or no GiftController nothing happens.
    /// </summary>
    public void WatchVideoToGetAimBooster()
    {
        if (!PelneVia.pelneVia.IsInternetConnection())
            return;
        if (VideoController.instance.isVideoAvailableForNeedABooster() && GiftController.instance != null)
        {
            GiftController.instance.showOffAimBoosterPopup();
            VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.AIM_BOOSTER);
        }
    }

    /// <summary>
    /// Undoes the waiting state: bg and the wait dialog are hidden and video_type goes back to
    /// NONE.
    /// </summary>
    public void enablePlaying()
    {
        bg.SetActive(false);
        VideoController.instance.video_type = VideoController.VIDEO_TYPE.NONE;
        showWaitDialog(false);
    }

    public void showWaitDialog(bool ison)
    {
        waitDialog.SetActive(ison);
    }


    public void OpenSetting()
    {
        PelneVia.pelneVia.OpenDeviceSettings();
    }

    /// <summary>
    /// Opens the rate reward URL from PelneVia's rewardInfo only when IsInternetConnection reports
    /// a route.
    /// </summary>
    public void GetRewardRateApp()
    {
        if (IsInternetConnection())
        {
            Application.OpenURL(PelneVia.pelneVia.rewardInfo.rate_reward.url);
        }
    }

    /// <summary>
    /// Shows the confirm-play menu and scales its popup to full size over 0.4 s; the starting scale
    /// is whatever the popup was left at.
    /// </summary>
    void OpenPlayPopupAnim()
    {
        levelSelectController.ConfirmPlayMenu.SetActive(true);
        levelSelectController.ConfirmPlayPopup.SetActive(true);
        LeanTween.scale(levelSelectController.ConfirmPlayPopup, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
    }
    /// <summary>
    /// Reachability only tells whether a carrier or LAN route exists, not whether a server answers;
    /// NotReachable gives false.
    /// </summary>
    public static bool IsInternetConnection()
    {
        bool result = false;
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||
            Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            result = true;
        }
        return result;
    }

    IEnumerator StartAnnounceDefeated(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        bg.SetActive(false);
    }

    int countlose = 0;
    public void ShowAddExtraBubblePopup()
    {
        countlose++;
        outOffMoveController.ShowAddExtraBubblePopup();
    }

    /// <summary>
    /// buyBoosterItem is cleared by BuyBooster once used, so a second press on the same open popup
    /// buys nothing; selectedItem keeps the last item shown.
    /// </summary>
    BoosterItem buyBoosterItem;
    BoosterItem selectedItem;
    /// <summary>
    /// The item's type indexes CoinManager.ITEMDESC for the description. With f = 0 the show goes
    /// through LeanTween.delayedCall and not inline, and the popup grows from zero to 0.9 scale.
    /// </summary>
    public void ShowBuyBoosterPopup(BoosterItem _item)
    {
        BuyBoosterPopup.GetComponent<BuyBoosterController>().StartPopup( _item);
        this.selectedItem = _item;
        this.buyBoosterItem = _item;
        _icon.sprite = _item.activeSprite;
        _desc.text = CoinManager.ITEMDESC[(int)_item.type];

        float f = 0;
        bg.SetActive(true);
        LeanTween.delayedCall(f, () =>
        {
            BuyBoosterPopup.transform.localScale = Vector3.zero;
            BuyBoosterPopup.SetActive(true);
            LeanTween.scale(BuyBoosterPopup, new Vector3(0.9f, 0.9f, 0.9f), 0.4f).setEase(LeanTweenType.easeOutBack);
        });
    }

    /// <summary>
    /// Buys one unit at the booster's own price: combo None and no cost override.
    /// </summary>
    public void BuyBooster()
    {
        if (buyBoosterItem != null)
        {
            BuyItem(buyBoosterItem, CoinManager.BoosterCombo.None, 0);
            buyBoosterItem = null;
        }
    }
    /// <summary>
    /// Play resumes through setOnPlaying before the shrink starts; bg is hidden only once the popup
    /// has reached zero scale.
    /// </summary>
    public void CloseBuyBoosterPopup()
    {
        preBuyBooster = -1;
        if (GameManager.getInstance() != null)
        {
            GameManager.getInstance().setOnPlaying();
        }
        BuyBoosterPopup.transform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InBack).OnComplete(() => {
            BuyBoosterPopup.SetActive(false);
            bg.SetActive(false);
        });
    }
    /// <summary>
    /// Ignored while LevelSelectController.needShowPlayDialog is set in level select; otherwise it
    /// plays the click sound and hands off to BuyCoinController.
    /// </summary>
    public void OpenBuyCoinPopup(bool popupbefore = true)
    {
        if (levelSelectController != null && LevelSelectController.needShowPlayDialog)
        {
            return;
        }
        AudioClipManager.instance._clickgeneric();
        buyCoinController.OpenBuyCoinPopup(popupbefore);
    }

    /// <summary>
    /// Same guard as OpenBuyCoinPopup, but it passes false for popupbefore.
    /// </summary>
    public void OpenBuyCoinPopupNoPopupBefore()
    {
        if (levelSelectController != null && LevelSelectController.needShowPlayDialog)
        {
            return;
        }
        AudioClipManager.instance._clickgeneric();
        buyCoinController.OpenBuyCoinPopup(false);
    }

    public void CloseBuyCoinPopup()
    {
        buyCoinController.CloseBuyCoinPopup();
    }
    public void UpdateCoinNumber(int coins)
    {
        SetcoinNumber(coins);
    }

    /// <summary>
    /// The shrink tween and the delayedCall both last 0.4 s, so the dialog and bg are hidden as the
    /// shrink ends. In game it also clears isGettingGift and resumes play.
    /// </summary>
    public void CloseConnectFailed()
    {
        LeanTween.scale(this.connectFailed, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInBack);
        LeanTween.delayedCall(0.4f, () =>
        {
            connectFailed.SetActive(false);
            bg.SetActive(false);
            if (GameManager.m_instance != null)
            {
                GameManager.m_instance.isGettingGift = (false);
                GameManager.getInstance().setOnPlaying();
            }
        });
    }
    /// <summary>
    /// Logs an exception in place of throwing when connectFailed is unassigned.
    /// </summary>
    public void HideConnectFailed()
    {
        if(connectFailed == null)
        {
            Debug.LogException(new System.Exception("connectFailed is null") );
        }
        else
        connectFailed.SetActive(false);
    }

    /// <summary>
    /// Waits one second and shows the dialog only if a video is still unavailable then, so a video
    /// that becomes ready during the wait prevents it. It also hides the wait dialog and clears
    /// video_type.
    /// </summary>
    public void ShowConnectionFailed()
    {
        LeanTween.delayedCall(1f, () =>
        {
            if (!VideoController.instance.isVideoAvailable())
            {
                showWaitDialog(false);
                connectFailed.transform.localScale =  Vector3.zero;
                connectFailed.SetActive(true);
                LeanTween.scale(connectFailed, Vector3.one, 0.4f).setEase(LeanTweenType.easeInBack);
                VideoController.instance.video_type = VideoController.VIDEO_TYPE.NONE;
            }
        });
    }

    /// <summary>
    /// Unlike the overload without a parameter, this shows the dialog after delay seconds without
    /// checking videos, the wait dialog or video_type.
    /// </summary>
    public void ShowConnectionFailed(float delay)
    {
        LeanTween.delayedCall(delay , () =>
        {
            connectFailed.transform.localScale = Vector3.zero;
            connectFailed.SetActive(true);
            LeanTween.scale(connectFailed, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
        });
    }

    /// <summary>
    /// Closes only the first active popup in this order: connection failed, claim coin, coin shop,
    /// booster, potions, quest, more hearts, gift, extra bubble. When none is open nothing happens.
    /// </summary>
    public void BackPress()
    {
        if (connectFailed.activeSelf)
        {
            CloseConnectFailed();
        }
        else if (claimCoinPopup.gameObject.activeSelf)
        {
            claimCoinPopup.ClosePopup();
        }
        else if (BuyCoin.activeSelf)
        {
            CloseBuyCoinPopup();
        }
        else if (BuyBoosterPopup.activeSelf)
        {
            CloseBuyBoosterPopup();
        }
        else if (potions != null && potions.gameObject.activeSelf)
        {
            potions.BackPress();
        }
        else if (quest != null && quest.gameObject.activeSelf)
        {
            quest.CloseQuestPopup();
        }
        else if (MoreHeartPopup != null && MoreHeartPopup.gameObject != null && MoreHeartPopup.gameObject.activeSelf)
        {
            MoreHeartPopup.ClosePopup();
        }
        else if (GiftController.instance != null && GiftController.instance.giftPopup.activeSelf)
        {
            GiftController.instance.showOffAimBoosterPopup();
        }
        else if (extraBubbleStartGameController != null && extraBubbleStartGameController.gameObject.activeSelf)
        {
            extraBubbleStartGameController.closePopup();
        }
    }
    /// <summary>
    /// A single buy logs number 1 and BOOSTER_PRICE by item type; a combo logs COMBO_ITEMS and
    /// COMBO_PRICE by combo index. level is the last level played, from PlayerPrefUtils.
    /// </summary>
    public void LogSuccessBuyItem(BoosterItem item, CoinManager.BoosterCombo combo = CoinManager.BoosterCombo.None, string screen  = "ingame")
    {
        string item_Value = getItemName(item.type);
        string level_value = PlayerPrefUtils.getLastLevelPlay();
        string action_value = "buyed";
        string number_value = combo == CoinManager.BoosterCombo.None ? "1" : CoinManager.COMBO_ITEMS[(int)combo].ToString();
        string price_value = combo == CoinManager.BoosterCombo.None ? CoinManager.BOOSTER_PRICE[(int)item.type].ToString() : CoinManager.COMBO_PRICE[(int)combo].ToString() ;
        string[] keys = { "action", "screen", "item", "number", "level", "price" };
        string[] values = { action_value, screen, item_Value, number_value, level_value, price_value };

        PelneVia.pelneVia.SendEventWithMoreParam("buy_booster", keys, values);
    }

    /// <summary>
    /// Shared by BuyItem and BuyAimBooster: set on an attempt and cleared 0.5 s later, so taps
    /// inside that window are dropped.
    /// </summary>
    bool isBuyClicked = false;

    /// <summary>
    /// The price is the booster price, or the combo price when a combo is given, and a positive
    /// ccost overrides both: a combo priced 300 costs 300 with ccost 0 and 150 with ccost 150.
    /// </summary>
    public void BuyItem(BoosterItem item, CoinManager.BoosterCombo combo = CoinManager.BoosterCombo.None , int ccost = 0)
    {
        if (!isBuyClicked)
        {
            isBuyClicked = true;
            LeanTween.delayedCall(0.5f, () =>
            {
                isBuyClicked = false;
            });
            int index = (int)item.type;
            int price = 0;
            if (combo != CoinManager.BoosterCombo.None)
            {

                price = CoinManager.COMBO_PRICE[(int)combo];
            }
            else
            {
                price = CoinManager.BOOSTER_PRICE[index];
            }

            if (ccost > 0)
                price = ccost;


            // KEYITEM by type gives the PlayerPrefs key that holds the owned count of that
            // booster.
            string key = CoinManager.KEYITEM[index];
            int playerCoins = CoinControl.instance.getCurrentCoins();
            bool bBoughtedItem = false;
            // Too few coins opens the coin shop and buys nothing, and bBoughtedItem stays false,
            // so no select_level event follows.
            if (playerCoins < price)
            {
                OpenBuyCoinPopup();
            }
            else
            {
                // The local copy is lowered only for the labels; CoinControl receives the negative
                // price as a COIN_USED change.
                playerCoins -= price;

                CoinControl.instance.updateCurrentCoins(price * -1, CoinManager.CoinChange.COIN_USED);
                SetcoinNumber(playerCoins);
                // The in_game event is skipped when a positive ccost was passed.
                if (GameManager.getInstance() != null && ccost <= 0)
                {
                    LogSuccessBuyItem(item, combo, "in_game");
                }
                // _4EXTRAL is not stored as a count: OutOffMoveController grants it at once, and
                // the booster popup is not closed on this path.
                if (item.type == CoinManager.BoosterType._4EXTRAL)
                {
                    OutOffMoveController.instance.GetGiftSucessfull();
                }
                else
                {
                    // A single buy adds 1 and a combo adds its COMBO_ITEMS entry, e.g. 2 owned
                    // plus a combo of 5 saves 7; item.SetValues runs after the save.
                    int itemCount = PlayerPrefs.GetInt(key, 0);
                    if (combo != CoinManager.BoosterCombo.None)
                        itemCount += CoinManager.COMBO_ITEMS[(int)combo];
                    else
                        itemCount += 1;

                    PlayerPrefs.SetInt(key, itemCount);
                    item.SetValues();
                    if (preBuyBooster == 1)
                    {
                        item.OnClickBTN();
                    }
                    LeanTween.delayedCall(0.2f, () =>
                    {
                        CloseBuyBoosterPopup();
                    });
                }
                bBoughtedItem = true;
                // A successful purchase sets CanLoseLife back to true if it was false.
                if (GameManager.m_instance != null && !GameManager.m_instance.CanLoseLife)
                {
                    GameManager.m_instance.CanLoseLife = true;
                }
            }
            // The select_level event is sent whenever LevelSelectController._instance is set, in
            // addition to any in_game event above.
            if (LevelSelectController._instance != null && bBoughtedItem)
            {
                LogSuccessBuyItem(item, combo, "select_level");
            }
        }
    }

    public void OpenClaimCoinPopup(int coinNum)
    {
        claimCoinPopup.OpenClaimCoinPopup(coinNum);
    }
    public void CloseClaimPopup()
    {
        claimCoinPopup.ClosePopup();
    }

    public void OpenDoubleCoinPopup(GiftData giftData)
    {
        doubleCoinPopup.OpenDoubleCoinPopup(giftData);
    }

    /// <summary>
    /// The price is ccost alone. With ccost 0 any balance passes and the popup hides with no charge
    /// and no gift. With a positive ccost and enough coins the cost is deducted, play resumes and
    /// GetGift runs 0.2 s later. With too few coins the coin shop opens and bg stays shown.
    /// </summary>
    public void BuyAimBooster(int ccost = 0)
    {
        if (!isBuyClicked)
        {
            isBuyClicked = true;
            LeanTween.delayedCall(0.5f, () =>
            {
                isBuyClicked = false;
            });
            int price = 0;


            if (ccost > 0)
                price = ccost;


            int playerCoins = CoinControl.instance.getCurrentCoins();
            if (playerCoins < price)
            {
                OpenBuyCoinPopup();
                bg.SetActive(true);
            }
            else
            {
                AimBoosterPopup.SetActive(false);

                if (ccost > 0)
                {
                    playerCoins -= price;

                    CoinControl.instance.updateCurrentCoins(price * -1, CoinManager.CoinChange.COIN_USED);
                    SetcoinNumber(playerCoins);
                    GameManager.getInstance().setOnPlaying();
                    bg.SetActive(false);
                    LeanTween.delayedCall(0.2f, () =>
                    {
                        GameManager.getInstance().GetGift();
                    });

                }
            }
        }
    }

    /// <summary>
    /// Shows the aim booster popup and bg again after BuyAimBooster has hidden them.
    /// </summary>
    public void reshowAimBoosterPopup()
    {
        AimBoosterPopup.SetActive(true);
        bg.SetActive(true);
    }
    /// <summary>
    /// Maps booster types to the analytics names used by LogSuccessBuyItem; any other type,
    /// _4EXTRAL among them, gives an empty string.
    /// </summary>
    public string getItemName(CoinManager.BoosterType itemType)
    {
        if (itemType == CoinManager.BoosterType.LAVA)
            return "lava";
        else if (itemType == CoinManager.BoosterType._10EXTRAL)
            return "10_extra_move";
        else if (itemType == CoinManager.BoosterType.FAIRY)
            return "fairy";
        else if (itemType == CoinManager.BoosterType.RAINBOW)
            return "rainbow";
        else if (itemType == CoinManager.BoosterType.FIREBUBBLE)
            return "fireball";
        else
            return string.Empty;
    }
}
