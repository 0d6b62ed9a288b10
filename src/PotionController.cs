/*
 * Runs the potion-brewing popup. It loads collected item counts from PlayerPrefs and animates the
 * panel open in timed stages. It checks whether the player has enough of an item for a chosen
 * potion and either starts it or offers a way to make up the shortfall. Brew state lives only in
 * PlayerPrefs keys ("Potion", "PotionTime", "FinishNumber", "START_GET_POTION"):
 * ActiveCurrentPotion writes them, and GetGift clears them. The isOpening and onCheckingTime flags
 * block user actions while animations or the delayed resource check are running.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PotionController : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so it points at whichever instance woke last.
    /// </summary>
    public static PotionController instance;

    public Sprite[] rewards;
    public PotionItem[] potionItems;

    /// <summary>
    /// True from the start of StartOpenPotionPopup until the balance button finishes scaling in.
    /// OpenBalancePopup and clickShapingBtn ignore input while it is set.
    /// </summary>
    public bool isOpening { get; private set;}

    public bool isClosing { get; private set; }

    public GameObject popupBG;
    public GameObject backgroundBG;
    public GameObject potionItemsContainer;
    public GameObject titleBG;
    public GameObject titleText;
    public GameObject blanceBtn;
    public GameObject loadingTxt;

    public GameObject currentPotion;
    public GameObject currentPotionGift;
    public GameObject currentPotionTime;
    public GameObject currentPotionBtn;
    public GameObject potionInProgress;
    public GameObject nothing;
    public float scaleTime = 0.75f;
    public float scaleDelay = 0.15f;
    public AnimationCurve animCurve;
    public GameObject balancePopup;
    public Text[] itemsCount;

    public GameObject waitingPopup;
    public GameObject connectFailPopup;
    public GameObject potionInWorkingPopup;
    public GameObject notEnoughBubbles;
    public GameObject btnWatchVideosNEB;
    public GameObject btnBuysNED;
    
    /// <summary>
    /// Cached item counts, loaded from PlayerPrefs in Start. UpdateBalance writes them back to
    /// PlayerPrefs and refreshes their labels.
    /// </summary>
    int blue;
    int red;
    int yellow;
    int star;

    PotionInfo potionInfo = new PotionInfo();

    public float checkingTime = 1.2f;

    public Text lackAmount;
    public Image lackItem;

    /// <summary>
    /// Potion index held while the not-enough panel is open, so FinishQuiclyCollected knows what to
    /// start. -1 means none.
    /// </summary>
    int tmpSelectedPotion = -1;

    /// <summary>
    /// Set while the waiting popup and delayed resource check run. Closing, balance and further
    /// potion clicks are refused until a branch of clickShapingBtn clears it.
    /// </summary>
    bool onCheckingTime = false;

    void Awake(){
        instance = this;
    }

    // Use this for initialization
    void Start () {
        // Label slots map as 0 blue, 1 red, 2 yellow, 3 star. UpdateBalance uses the same mapping.
        blue = PlayerPrefs.GetInt("Blue", 0);
        red = PlayerPrefs.GetInt("Red", 0);
        yellow = PlayerPrefs.GetInt("Yellow", 0);
        star = PlayerPrefs.GetInt("Star", 0);

        itemsCount[0].text = blue.ToString();
        itemsCount[1].text = red.ToString();
        itemsCount[2].text = yellow.ToString();
        itemsCount[3].text = star.ToString();

        potionInfo.getPotionInfo();
    }
		
	public void OpenPotionPopup(){
        // The tutorial may open the popup offline. Otherwise a missing connection shows the
        // failure screen and clears the popup session type, so no popup is recorded as open.
        if (!PelneVia.pelneVia.IsInternetConnection() && !MapTutorialController.instance.onTutorialProcess)
        {
            CartController.cartcontroller.ShowConnectionFailed();
            if (PopupSessionManager.currOpenPopupType != PopupSessionType.None)
            {
                PopupSessionManager.currOpenPopupType = PopupSessionType.None;
            }
        }
        else
        {
            gameObject.SetActive(true);
            StartOpenPotionPopup();   
        }
	}

	/// <summary>
	/// Each element starts at zero scale and grows with delays that are multiples of scaleDelay, so
	/// the parts appear one after another. The potion list is only shown in a delayed call after
	/// the current-potion area has animated.
	/// </summary>
	public void StartOpenPotionPopup(){
        isOpening = true;

		backgroundBG.transform.localScale = Vector3.zero;
        titleBG.transform.localScale = Vector3.zero;
        titleText.transform.localScale = Vector3.zero;
        blanceBtn.transform.localScale = Vector3.zero;

        popupBG.SetActive(true);
        potionItemsContainer.SetActive(false);
        currentPotion.transform.localScale = Vector3.zero;

        backgroundBG.SetActive(true);

        backgroundBG.transform.DOScale(1f, scaleTime).SetEase(animCurve);
        titleBG.transform.DOScale(1f, scaleTime).SetEase(animCurve).SetDelay(scaleDelay);
        titleText.transform.DOScale(1f, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 2);

        potionInfo.getPotionInfo();
        // Copies fetched data onto the item views by index. potionItems must have at least as many
        // entries as lstPotionDatas.
        if (potionInfo.lstPotionDatas.Count > 0)
        {
            for (int i = 0; i < potionInfo.lstPotionDatas.Count; i++)
            {
                potionItems[i].data = potionInfo.lstPotionDatas[i];
            }
        }


        // -1 means no potion is brewing. Any other value selects the in-progress layout instead of
        // the empty one.
        int selectedPotion = PlayerPrefs.GetInt("Potion", -1);
        if (selectedPotion != -1)
        {
            // The gift is flattened only on Y so it can later unfold vertically with DOScaleY.
            currentPotionGift.transform.localScale = new Vector3(1f, 0f, 1f);
            currentPotionTime.transform.localScale = Vector3.zero;
            currentPotionBtn.transform.localScale = Vector3.zero;
            nothing.SetActive(false);
            potionInProgress.SetActive(true);
        }
        else
        {
            nothing.SetActive(true);
            nothing.transform.localScale = Vector3.zero;
            potionInProgress.SetActive(false);
        }
        float delay = scaleDelay * 2f;
        currentPotion.transform.DOScale(1f, scaleTime).SetEase(animCurve).SetDelay(delay);

        if (selectedPotion != -1)
        {
            currentPotionGift.transform.DOScaleY(1f, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 3);
            currentPotionTime.transform.DOScale(1f, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 3);
            currentPotionBtn.transform.DOScale(1f, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 4);
            // Sets when the list appears. With the default scaleDelay of 0.15 this is 0.75s when a
            // brew is active and 0.45s otherwise.
            delay = scaleDelay * 5;
        }
        else
        {
            nothing.transform.DOScale(1f, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 3);
            delay = scaleDelay * 3;
        }

        DOVirtual.DelayedCall(delay, () =>
            {
                potionItemsContainer.SetActive(true);

                float k = 0f;
                bool isHandHelped = false;
                for (int i = 0; i < potionItems.Length; i++)
                {
                    // Items are staggered by half a scaleDelay each. With defaults and four items
                    // the delays are 0, 0.075, 0.15 and 0.225, so k sums to 0.45. The balance
                    // button then starts at 0.45 + 0.75 = 1.2s.
                    float potionDelay = scaleDelay * i / 2;
                    potionItems[i].showHandHelp(false);
                    // When nothing is brewing and no tutorial is running, only the first
                    // affordable potion gets the hand hint. isEnoughCollected returning 0 means
                    // affordable.
                    if (selectedPotion == -1 && !isHandHelped && isEnoughCollected(i) == 0 && !MapTutorialController.instance.onTutorialProcess)
                    {
                        potionItems[i].showHandHelp(true);
                        isHandHelped = true;
                    }
                    potionItems[i].Init(potionDelay, animCurve);
                    k += potionDelay;
                   
                }
                blanceBtn.transform.DOScale(1f, scaleTime).SetEase(animCurve).SetDelay(k + scaleTime).OnComplete(() =>
                    {
                        // Only here does the popup count as fully open. The tutorial is told it
                        // may advance at this point.
                        isOpening = false;
                        if (MapTutorialController.instance.onTutorialProcess)
                        {
                            MapTutorialController.instance.TriggerReadyForNextStep();
                        }
                    });

            });

        if (PelneVia.pelneVia != null)
        {
            PelneVia.pelneVia.SendEvent("Potion_Open", "1", "1");
        }
	}

	public void ClosePotionPopup()
    {
        // During the tutorial, or while a resource check is pending, the popup cannot be closed.
        if (MapTutorialController.instance.onTutorialProcess || onCheckingTime)
        {
            return;
        }
        isClosing = true;
        // The rest of the teardown waits for the shrink animation. Deactivating the object earlier
        // would cut the tween off.
        backgroundBG.transform.DOScale(0f, scaleTime).SetEase(Ease.InBack).OnComplete(() => 
            {
                if (PopupSessionManager.currOpenPopupType != PopupSessionType.None)
                {
                    PopupSessionManager.currOpenPopupType = PopupSessionType.None;
                }
                popupBG.SetActive(false);
                gameObject.SetActive(false);
                isClosing = false;
            });
	}

	public void OpenBalancePopup(){
        // Same guards as clickShapingBtn, plus the tutorial lock, so the main panel is never slid
        // away mid-intro or mid-check.
        if (MapTutorialController.instance.onTutorialProcess || onCheckingTime || isOpening)
        {
            return;
        }
		// The main panel slides right to x 500 and is hidden at the end. The side panel slides in
		// to x 0. The Close counterparts reverse this, and the side panel exits to x -500.
		backgroundBG.GetComponent<RectTransform>().DOAnchorPosX(500f, scaleTime).SetEase(Ease.OutBack).OnComplete(() => 
            {
                backgroundBG.SetActive(false);
            });
		balancePopup.SetActive(true);
		balancePopup.GetComponent<RectTransform>().DOAnchorPosX(0f, scaleTime).SetEase(Ease.OutBack);

        if (PelneVia.pelneVia != null)
        {
            PelneVia.pelneVia.SendEvent("Potion_Balance", "1", "1");
        }
	}

	/// <summary>
	/// Reactivates the main panel before sliding it back, because OpenBalancePopup deactivated it.
	/// </summary>
	public void CloseBalancePopup(){
		backgroundBG.SetActive(true);
		backgroundBG.GetComponent<RectTransform>().DOAnchorPosX(0f, scaleTime).SetEase(Ease.OutBack);
		balancePopup.GetComponent<RectTransform>().DOAnchorPosX(-500f, scaleTime).SetEase(Ease.OutBack).OnComplete(() => 
            {
                balancePopup.SetActive(false);
            });
	}

    public void OpenInWokingPopup(){
        backgroundBG.GetComponent<RectTransform>().DOAnchorPosX(500f, scaleTime).SetEase(Ease.OutBack).OnComplete(() => 
            {
                backgroundBG.SetActive(false);
            });
        potionInWorkingPopup.SetActive(true);
        potionInWorkingPopup.GetComponent<RectTransform>().DOAnchorPosX(0f, scaleTime).SetEase(Ease.OutBack);
    }

    public void CloseInWorkingPopup(){
        backgroundBG.SetActive(true);
        backgroundBG.GetComponent<RectTransform>().DOAnchorPosX(0f, scaleTime).SetEase(Ease.OutBack);
        potionInWorkingPopup.GetComponent<RectTransform>().DOAnchorPosX(-500f, scaleTime).SetEase(Ease.OutBack).OnComplete(() => 
            {
                potionInWorkingPopup.SetActive(false);
            });
    }

    /// <summary>
    /// Fills the not-enough panel with the reward count and icon of the chosen potion before
    /// sliding it in.
    /// </summary>
    public void OpenNotEnoughPopup(int index){
        backgroundBG.GetComponent<RectTransform>().DOAnchorPosX(500f, scaleTime).SetEase(Ease.OutBack).OnComplete(() => 
            {
                backgroundBG.SetActive(false);
            });
        notEnoughBubbles.GetComponent<PotionInProgress>().rewardNumber.text = "X " + potionItems[index].data.reward_num.ToString();
        string key = potionItems[index].data.reward;
        GiftManager.instance.SetGiftIcon(null, notEnoughBubbles.GetComponent<PotionInProgress>().rewardIcon, key);
        notEnoughBubbles.SetActive(true);
        notEnoughBubbles.GetComponent<RectTransform>().DOAnchorPosX(0f, scaleTime).SetEase(Ease.OutBack);
    }

    public void CloseNotEnoughPopup(){
        backgroundBG.SetActive(true);
        backgroundBG.GetComponent<RectTransform>().DOAnchorPosX(0f, scaleTime).SetEase(Ease.OutBack);
        notEnoughBubbles.GetComponent<RectTransform>().DOAnchorPosX(-500f, scaleTime).SetEase(Ease.OutBack).OnComplete(() => 
            {
                // The pending selection is dropped only after the slide-out finishes.
                tmpSelectedPotion = -1;
                notEnoughBubbles.SetActive(false);
            });
    }

    /// <summary>
    /// Entry point for choosing a potion. If one is already brewing, it shows the in-working panel
    /// instead, or does nothing during the tutorial. Otherwise it shows a waiting popup and, after
    /// it scales in, either runs the resource check or reports a connection failure.
    /// </summary>
    public void clickShapingBtn(int index){
        if (onCheckingTime || isOpening)
        {
            return;
        }

		int tmpPotion = PlayerPrefs.GetInt("Potion", -1);
		if (tmpPotion != -1) {
            if (MapTutorialController.instance.onTutorialProcess)
            {
                return;
            }
			OpenInWokingPopup ();
			return;
		}
        waitingPopup.SetActive (true);
        // Raised before any delay, so repeated clicks during the wait return early at the guard
        // above.
        onCheckingTime = true;
        waitingPopup.transform.DOScale(1f, scaleTime).SetEase(Ease.OutBack).OnComplete(() => 
            {
        // Connectivity is checked only after the waiting popup has scaled in, not at click time.
        if (PelneVia.pelneVia.IsInternetConnection() || MapTutorialController.instance.onTutorialProcess)
            {
                // The check runs checkingTime seconds later (1.2 by default), so the waiting popup
                // stays visible at least that long.
                LeanTween.delayedCall(checkingTime, () =>
                    {
		       		waitingPopup.SetActive (false);
		        	bool isEnoughResources = isEnoughCollected (index) == 0;
                    // The tutorial starts the potion even without enough items. It also skips
                    // UpdateBalance, so no items are spent.
                    if(isEnoughResources || MapTutorialController.instance.onTutorialProcess) {
		            	ActiveCurrentPotion (index);
                        if(!MapTutorialController.instance.onTutorialProcess)
                        {
                            UpdateBalance();
                        }
                        // Reloads potion info so the notification data reflects the potion just
                        // started.
                        potionInfo.getPotionInfo();

                        PelneVia.pelneVia.AddPotionNotification(potionInfo.notificationData, potionItems[index].data.time_waiting.ToString());
                        onCheckingTime = false;

                        string[] sEventName2 = {"action","condition"};
                        string[] sEventValue2 = {"start", potionItems[index].data.required_num.ToString()};
                        PelneVia.pelneVia.SendEventWithMoreParam("potion", sEventName2, sEventValue2);

		        	} else {
                        // Remembers the choice and its finish count so the watch and buy shortcuts
                        // can complete it later.
                        tmpSelectedPotion = index;
                        PlayerPrefs.SetInt("FinishNumber", potionItems[index].data.finish_num);
                        OpenNotEnoughPopup(index);
                        onCheckingTime=false;

                        string[] sEventName3 = {"action","condition"};
                        string[] sEventValue3 = {"not_enough", GetLackAmount(index).ToString()};
                        PelneVia.pelneVia.SendEventWithMoreParam("potion", sEventName3, sEventValue3);
		        	}  
	        	});    
            }
            else
            {
		        	// When offline, the failure popup appears after a fixed 6 seconds rather than
		        	// after checkingTime.
		        	LeanTween.delayedCall(6, () =>
			        {
                        waitingPopup.SetActive (false);
                        connectFailPopup.transform.localScale = Vector3.zero;
						connectFailPopup.SetActive (true);
                        connectFailPopup.transform.DOScale(1f, scaleTime).SetEase(Ease.OutBack);
                        onCheckingTime = false;
			        });
                } 
            });

		// Runs right after the click, before the delayed check completes.
		if (MapTutorialController.instance.onTutorialProcess) {
			MapTutorialController.instance.TriggerNextStep();
		}

    }

    /// <summary>
    /// Persists the brew state to PlayerPrefs and then reopens the popup, which replays the intro
    /// in its in-progress layout.
    /// </summary>
    void ActiveCurrentPotion(int index){
        PlayerPrefs.SetInt("Potion", index);
        PlayerPrefs.SetInt("PotionTime",potionItems[index].data.time_waiting);

        // Potions with the "watch" condition need at least one finish step. A stored 0 or below is
        // raised to 1.
        if(potionItems[index].data.condition == "watch" && potionItems[index].data.finish_num <= 0){
            potionItems[index].data.finish_num = 1;
        }

        PlayerPrefs.SetInt("FinishNumber", potionItems[index].data.finish_num);

		// The start time is stored as DateTime.Now ticks in a string, because PlayerPrefs has no
		// long type.
		long rawTicks = System.DateTime.Now.Ticks;
		PlayerPrefs.SetString("START_GET_POTION", rawTicks.ToString());

        LevelSelectController._instance.StartCheckPotionNotify();
        OpenPotionPopup();
    }

    /// <summary>
    /// Returns 0 when affordable, the shortfall when not, and -1 for an index outside 0 to 3. It
    /// also writes the shortfall and item sprite into the lack labels. Example: required 10 with 7
    /// red at index 0 returns 3. With 12 red it returns 0, but the label shows "-2".
    /// </summary>
    int isEnoughCollected(int index){
        int required = potionItems[index].data.required_num;
        int collectedAmount = 0;
        int lackNumber = 0;
        switch (index)
        {
            // Potion slots map as 0 red, 1 yellow, 2 blue, 3 star. This differs from the
            // itemsCount label order.
            case 0:
            collectedAmount = red;
            break;
            case 1:
            collectedAmount = yellow;
            break;
            case 2:
            collectedAmount = blue;
            break;
            case 3:
            collectedAmount = star;
            break;
            default:
            return -1;
        }
        lackNumber = required - collectedAmount;
        lackAmount.text = lackNumber.ToString();
        lackItem.sprite = potionItems[index].collectItem.sprite;
        if(collectedAmount >= required){
            return 0;
        }
        return(required - collectedAmount);
    }

    /// <summary>
    /// Same lookup as isEnoughCollected, but clamped at 0 and without touching the UI. Required 5
    /// with 8 collected gives 0, not -3.
    /// </summary>
    int GetLackAmount(int index){
        int required = potionItems[index].data.required_num;
        int collectedAmount = 0;
        int lackNumber = 0;
        switch (index)
        {
            case 0:
            collectedAmount = red;
            break;
            case 1:
            collectedAmount = yellow;
            break;
            case 2:
            collectedAmount = blue;
            break;
            case 3:
            collectedAmount = star;
            break;
            default:
            return -1;
        }
        lackNumber = required - collectedAmount;
        if(lackNumber < 0){
            return 0;
        }
        return lackNumber;
    }

    void UpdateBalance(){
        int index = PlayerPrefs.GetInt("Potion", -1);
        // The cost is parsed from the item's displayed Amount text, not from data.required_num. It
        // relies on "Potion" having just been set by ActiveCurrentPotion.
        int required = int.Parse(potionItems[index].Amount.text);
        switch (index)
        {
            case 0:
            {
                int tmp = red;
                tmp = tmp - required;
                // The balance is clamped at zero. For example, 5 red with a cost of 8 leaves 0.
                tmp = tmp > 0 ? tmp : 0;
                red = tmp;

                PlayerPrefs.SetInt("Red", tmp);
                itemsCount[1].text = tmp.ToString();

            }
            break;
            case 1:
            {
                int tmp = yellow;
                tmp = tmp - required;
                tmp = tmp > 0 ? tmp : 0;
                yellow = tmp;

                PlayerPrefs.SetInt("Yellow", tmp);
                itemsCount[2].text = tmp.ToString();
            }
            break;
            case 2:
            {
                int tmp = blue;
                tmp = tmp - required;
                tmp = tmp > 0 ? tmp : 0;
                blue = tmp;

                PlayerPrefs.SetInt("Blue", tmp);
                itemsCount[0].text = tmp.ToString();
            }
            break;
            case 3:
            {
                int tmp = star;
                tmp = tmp - required;
                tmp = tmp > 0 ? tmp : 0;
                star = tmp;

                PlayerPrefs.SetInt("Star", tmp);
                itemsCount[3].text = tmp.ToString();
            }
            break;
        }

    }

    /// <summary>
    /// If the in-working panel is showing, it is slid away first. The gift sequence then waits
    /// scaleTime + 0.4 (1.15s by default), while the tutorial always uses 1s.
    /// </summary>
    public void Claim(){
        float delayTime = 0f;
        if (potionInWorkingPopup.activeSelf)
        {
        CloseInWorkingPopup();
            delayTime = scaleTime + 0.4f;
        }

            delayTime = MapTutorialController.instance.onTutorialProcess ? 1f : delayTime;
        LeanTween.delayedCall(delayTime, () =>
            {
                if (MapTutorialController.instance.onTutorialProcess)
                {
                    MapTutorialController.instance.TriggerNextStep();
                }
                StartCoroutine(GetGift());
            });


    }

    /// <summary>
    /// Clears every persisted brew key before playing the gift sequence, so the potion is marked
    /// done even if that sequence is interrupted. Afterwards it reopens the popup in its empty
    /// state, or hands control back to the tutorial.
    /// </summary>
    public IEnumerator GetGift()
    {
        LevelSelectController._instance.RemovePotionNotify();
        int index = PlayerPrefs.GetInt("Potion", -1);
        List<GiftData> listGiftManagers = new List<GiftData>();
        GiftData giftManager = new GiftData(string.Empty,
                                                potionItems[index].data.reward,
                                                potionItems[index].data.reward_num);
        listGiftManagers.Add(giftManager);
        nothing.SetActive(true);
        potionInProgress.SetActive(false);
        PlayerPrefs.SetString("START_GET_POTION", string.Empty);
        PlayerPrefs.SetInt("PotionTime",0);
        PlayerPrefs.SetInt("Potion", -1);
        PlayerPrefs.SetInt("FinishQuickly", 0);
        PotionInProgress.finishCountDown = false;
        PelneVia.pelneVia.DeletePotionNotification();

        if (PelneVia.pelneVia != null)
        {
            string[] sEventName2 = {"action","item","number"};
            string[] sEventValue2 = {"claim", potionItems[index].data.reward, potionItems[index].data.reward_num.ToString()};
            PelneVia.pelneVia.SendEventWithMoreParam("potion", sEventName2, sEventValue2);
        }

        // Any positive stored value turns on the double reward for this claim.
        bool doubleReward = PlayerPrefs.GetInt("postion_double_reward", 0) > 0 ? true : false;
        yield return GiftManager.instance.StartCoroutine(GiftManager.instance.StartGetGiftsProcess(CartController.cartcontroller.giftBg, CartController.cartcontroller.tapToOpenImg, listGiftManagers, doubleReward));
        if (MapTutorialController.instance.onTutorialProcess)
        {
            MapTutorialController.instance.TriggerReadyForNextStep();
        }
        else
        {
            OpenPotionPopup();
        }
    }

    void GetCoin(int bonusCoin)
    {
        // Coins fly from the position of the current-gift object's first child.
        LevelSelectController._instance.AddCoinBonus(bonusCoin, currentPotionGift.transform.GetChild(0).position);
    }

    public void WatchToFinishQuicklyCollected(){
        if (CartController.cartcontroller != null)
        {
            VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.COMPLETE_POTION);
        }
    }

    /// <summary>
    /// The coin price equals the remaining finish count in "FinishNumber". If the player has too
    /// few coins, nothing happens.
    /// </summary>
    public void BuyToFinishQuicklyCollected(){
        int price = PlayerPrefs.GetInt("FinishNumber", 0);

        int playerCoin = CoinControl.instance.getCurrentCoins();
        if(playerCoin >= price){

            int remainCoin = playerCoin - price;

            // The price is passed as a negative amount so the coin total is reduced.
            CoinControl.instance.updateCurrentCoins(price*-1, CoinManager.CoinChange.COIN_USED, true);
            FinishQuiclyCollected();
        }
    }

    /// <summary>
    /// The result depends on which panel is visible. The in-progress panels handle their own
    /// shortcut. On the not-enough panel, each call removes one step from "FinishNumber", and the
    /// held potion starts when it reaches 0. For example, 3 becomes 2 and the button reads "Finish
    /// 2".
    /// </summary>
    public void FinishQuickly(){
        if(potionInProgress.activeSelf){
            potionInProgress.GetComponent<PotionInProgress>().FinishQuickly();
        } else if(potionInWorkingPopup.activeSelf){
            potionInWorkingPopup.GetComponent<PotionInProgress>().FinishQuickly();
        } else if(notEnoughBubbles.activeSelf){
            int tmp = PlayerPrefs.GetInt("FinishNumber", 0);
            tmp--;
            PlayerPrefs.SetInt("FinishNumber", tmp);
            if(tmp == 0){
                FinishQuiclyCollected();
            } else {
                btnWatchVideosNEB.transform.GetChild(0).GetComponent<Text>().text = "Finish " + tmp.ToString();
            }
        }
    }

    /// <summary>
    /// Snaps the main panel back to x 0, because OpenNotEnoughPopup had slid it to 500. It then
    /// starts the held potion, which reopens the popup.
    /// </summary>
    void FinishQuiclyCollected(){
        RectTransform bgRect = backgroundBG.GetComponent<RectTransform>();
        bgRect.anchoredPosition = new Vector2(0f, bgRect.anchoredPosition.y);
        ActiveCurrentPotion(tmpSelectedPotion);
        notEnoughBubbles.SetActive(false);
        tmpSelectedPotion = -1;
    }

    /// <summary>
    /// Closes the topmost panel first. While the waiting popup is up, back is ignored so the
    /// pending check is not interrupted.
    /// </summary>
    public void BackPress(){
        if(balancePopup.activeSelf){
            CloseBalancePopup();
        } else if(notEnoughBubbles.activeSelf){
            CloseNotEnoughPopup();
        } else if(potionInWorkingPopup.activeSelf){
            CloseInWorkingPopup();
        } else if(waitingPopup.activeSelf) {
            return;
        } else if(backgroundBG.activeSelf){
            ClosePotionPopup();
        }
    }

}
