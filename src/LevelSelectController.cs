/*
 * Runs the level-select map scene. Start builds the map and places the squirrel marker and shine
 * on the current level button. The GoMapProcess coroutine then grants any pending unlock-level
 * reward, waits for the reward and coin flags to clear, and scrolls the map into place. Static
 * fields such as NewUnlockedLevel, LastVisit, CurrentID, QueuedLevel and needShowPlayDialog keep
 * their values across scene loads, so they carry state into this scene. Update waits until
 * positioning, the icon move and rewards are done, then opens auto popups by priority, and only
 * with no popup open does it show the play dialog queued by ShowPlayDialog. Polling coroutines
 * keep the lives, potion, quest, sale and lucky-wheel UI current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class LevelSelectController : VGMonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened controller; NextChapter reloads the
	/// map through it.
	/// </summary>
	public static LevelSelectController _instance;

	/// <summary>
	/// Copied into LastVisit by SetPositionCam once the squirrel move has finished.
	/// </summary>
	public static int newButtonID = -1;
	/// <summary>
	/// -1 means no level was just unlocked; any other value makes GoMapProcess position the map
	/// through SetPositionCam instead of a plain focus.
	/// </summary>
	public static int NewUnlockedLevel = -1;
	/// <summary>
	/// Level ID of the last visited button, or -1 for none; used to pick the starting button and
	/// the reward level to check.
	/// </summary>
	public static int LastVisit = -1;
	/// <summary>
	/// ID of the button under the squirrel marker; LoadMap and SetPositionCam test it against the
	/// 20-level window that starts at GlobalData.minLevel.
	/// </summary>
	public static int CurrentID = -1;

	public CartController shop;
	public LevelAdsController levelAdsController;
	public QuestController questPopupController;
    public PotionController potionController;
    public ChapterSelectionController chapterController;

    [Header("LUCKY WHEEL POPUP")]
    public GameObject luckyWheelPage;
    public GameObject luckyWheelContent;
    public FortuneWheelManager luckyWheelUIManager;
    public Text luckyWheelTime;
    public GameObject spinNowText;
    /// <summary>
    /// Holds the running timer instance so RemoveUpdateLuckyWheelTime stops that exact coroutine.
    /// </summary>
    private IEnumerator luckyWheelTimeCoroutine;

    [Header("DAILY GIFT POPUP")]
    public DailyGiftPopupController dailyGiftController;

    public BranchPairSetup mapLoader;
	public Button btFreeCoin, btnShop, btnLevelAds;
	public GameObject BackButton;

	public GameObject FadeInScene;
	public GameObject ConfirmPlayMenu, ConfirmPlayPopup;
	public Text LevelText;
	public Text goalText;
    public Text PlayDialogRemailCoinText;
    public Text FreeCoinRemainCoinText;
    /// <summary>
    /// Star objects on the play dialog; Update turns on the first QueuedStar of them and reads
    /// indexes 0 to 2, so at least three are needed.
    /// </summary>
    public GameObject[] HighestStars;

    /// <summary>
    /// Level queued by ShowPlayDialog and consumed by Update and PlayGame.
    /// </summary>
    static private int QueuedLevel;
	/// <summary>
	/// Stars saved for the queued level; read from PlayerPrefs with a default of 0.
	/// </summary>
	static private int QueuedStar;
	/// <summary>
	/// Set by ShowPlayDialog; Update clears it when it opens the dialog, and while it is set
	/// OpenBuyHeartPopup does nothing.
	/// </summary>
	static public bool needShowPlayDialog;

	public GameObject SquirrelIcon;
	public GameObject Shine;

	public GameObject IconPos;

	/// <summary>
	/// Target button of the squirrel move in MovingIcon; it is read after the move for the final
	/// shine and icon placement.
	/// </summary>
	public static GameObject NewButton;
	/// <summary>
	/// LastButton is where MovingIcon starts the squirrel and is read outside its try block, so it
	/// must be set before that coroutine runs; HighestButton is looked up from HighestID the first
	/// time it is needed.
	/// </summary>
	public static GameObject LastButton, HighestButton;

	public static Vector3 newButtonPos, LastButtonPos;
	/// <summary>
	/// When set together with a new unlock, SetPositionCam clears it and plays the squirrel move.
	/// </summary>
	static public bool needUpdateMoveSquirrelIcon = false;
	static public bool replayOnUnlockedNewLevel;
	/// <summary>
	/// Part of the replay condition in GoMapProcess; GetRewardLevelGift resets it to false.
	/// </summary>
	static public bool finishRewardLevel = false;

	/// <summary>
	/// Update consumes this once and plays the fade-in.
	/// </summary>
	static public bool needPlayFadeIn;

	/// <summary>
	/// Blocks a second focusViewToCurrentObject while one is animating; MovingIcon also waits for
	/// it to clear.
	/// </summary>
	bool inFocusToButtonPos;
	public static Vector3 LastVisitLoc;

	/// <summary>
	/// Until true, Update skips all popup and play-dialog handling.
	/// </summary>
	private bool FinishedPositioning;
	/// <summary>
	/// False only while MovingIcon runs; Update returns early then.
	/// </summary>
	private bool FinishedMoveSquirrelIcon = true;

	public RectTransform rt;
    public Sprite[] spritesChapter;
    public Sprite chapterBGLocked;
    public Sprite chapterBGUnlocked;
    public Sprite chapterDesBGLocked;
    public Sprite chapterDesBGUnlocked;
    public Sprite chapterImgLocked;
    public BoosterItem[] boosters;
    public Image[] imageMode;

    public GameObject finalGateEffect;

    [HideInInspector]
    public bool gettingLevelReward = false, claimingCoin = false;

    [HideInInspector]
    public bool ignoreLevelReward;

    public Button PlayButton;

    [Header("COIN EXTEND")]
	public float squirrelIconMoveDelay = 0.5f;
    public CanvasScaler mapCanvasScaler;

    /// <summary>
    /// Calls RecoverItem on every ticked booster; ClosePlayDialog runs this when the dialog is
    /// dismissed.
    /// </summary>
    public void UpdateBoosterItem() {
        foreach (BoosterItem item in boosters) {
            if (item.isTicked) {
                item.RecoverItem();
            }
        }
    }

    /// <summary>
    /// Refreshes every booster's displayed values just before the play dialog opens.
    /// </summary>
    public void UpdateValues()
    {
       foreach (BoosterItem item in boosters)
        {
            item.SetValues();

        }
    }
    public GameObject questNotifyObj;
    public Text questNotifyNumber;

    public GameObject potionNotifyObj;
    public Text potionNotifyNumber;
    /// <summary>
    /// Kept so RemovePotionNotify and EnablePotionNotify can stop the check that is running.
    /// </summary>
    private IEnumerator potionNotifyCoroutine;

    [Header("LOCK MAP")]
    public ScrollRect mapScrollRect;
    public GraphicRaycaster mapPopupRaycast;

    [Header("HEARTS CONTROL")]
    public GameObject livesCount;
    public MoreHeartPopupController moreHeartPopup;
    public BuyHeartPopupController buyHeartPopup;
    public Text currentLivesTxt;
    public Text livesTimmerTxt;
    public Button openBuyLiveBtn;

    [Header("SALE OFF CONTROL")]
    public SaleOffPopupController saleOffPopup;

    public GameObject mapSaleOffBtn;
    public Image mapSaleOffIcon;
    public Text mapSaleOffText;
    /// <summary>
    /// Makes the body of InitSaleOffUI run at most once per controller.
    /// </summary>
    private bool isInitedUI;

    /// <summary>
    /// GOING_TO_GAME makes Update return at once; showLevelAtPlayGame sets it when a fullscreen ad
    /// is shown before loading the game.
    /// </summary>
    public enum LEVEL_STATE
    {
        NORMAL = 0,
        GOING_TO_GAME = 1
    }

    public LEVEL_STATE levelState;
    public GameObject loadingBg;

    public NotifceUnLockBoosterController noticeUnlockBoosterController;

    public RatingGameController ratingGameController;


    /// <summary>
    /// Highest reached level ID, default 1; it chooses the starting button and gates the quest
    /// badge and NextChapter.
    /// </summary>
    public static int HighestID = 1;

    void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// The order matters: the map is built by SetLastPos and LoadMap with focusView false before
	/// GoMapProcess asks mapLoader for buttons, and focusing is left to that coroutine.
	/// </summary>
	void Start()
	{
		Resources.UnloadUnusedAssets();
		setLostFocusBecause(LOST_FOCUS_BECAUSE.NONE);
		FirebaseAnalytics.SetCurrentScreen("select_level", GetType().Name);
        levelState = LEVEL_STATE.NORMAL;

        ratingGameController.init();

        // Clears boosters picked on an earlier play dialog.
        GlobalData.SelectedBoosters.Clear();
        AudioClipManager.instance.PlayMusic(5);
        // The free-coin button is shown only while a free coin is available.
        btFreeCoin.gameObject.SetActive(PelneVia.pelneVia.CheckFreeCoinAvailable());
        FinishedPositioning = false;
		mapLoader.SetLastPos();
		LoadMap(focusView: false);

		MapTutorialController.instance.InitFunctionBoosterData();
        StartCoroutine(GoMapProcess());

        //Init live UI
        if (PlayerPrefUtils.getHeartFunction() > 0) {
            livesCount.SetActive(true);
        } else {
            livesCount.SetActive(false);
        }
    }

    /// <summary>
    /// Sets up the badges and timers, chooses the button the marker starts on, grants an unlock
    /// reward if one is due, waits out reward and coin flags, and then positions the map.
    /// </summary>
    IEnumerator GoMapProcess() {
        int PlayerCoin = CoinControl.instance.getCurrentCoins();
        PlayDialogRemailCoinText.text = PlayerCoin.ToString();
        FreeCoinRemainCoinText.text = PlayerCoin.ToString();
        // Each of these coroutines runs independently; the potion and lucky-wheel ones are stored
        // so they can be stopped later.
        VgAds.instance.HideBanner();
        StartCoroutine(CheckQuestNotify());
        potionNotifyCoroutine = CheckPotionNotify();
        StartCoroutine(this.potionNotifyCoroutine);
        //update the LuckyWheel time info
        luckyWheelTimeCoroutine = UpdateLuckyWheelTimeInfo();
        StartCoroutine(luckyWheelTimeCoroutine);

        //Update live UI info
        RefreshLivesUIInfo();
        StartCoroutine(UpdateLivesInfo());

        //Init the sale off UI
        StartCoroutine(InitSaleOffUI());

        // Button choice: with no new unlock and no last visit, the highest button; with no new
        // unlock but a last visit, that button; with a new unlock, the last visited button, from
        // which MovingIcon later moves the squirrel. Only the first two branches switch the
        // button's sprite to Icons[1].
        GameObject currentBtn = null;
        if (NewUnlockedLevel == -1)
        {
            if (LastVisit == -1)
            {
                if (HighestButton == null)
                {
                    HighestButton = mapLoader.GetButton(HighestID);
                }
                currentBtn = SetCurrent(HighestButton);
                currentBtn.GetComponent<Image>().sprite = mapLoader.Icons[1];

            }
            else
            {
                LastButton = mapLoader.GetButton(LastVisit);
                currentBtn = SetCurrent(LastButton);
                currentBtn.GetComponent<Image>().sprite = mapLoader.Icons[1];
            }
        }
        else
        {
            LastButton = mapLoader.GetButton(LastVisit);
            currentBtn = SetCurrent(LastButton);
        }
     
        // Stays null when SetCurrent received no button, which skips both focus calls below.
        RectTransform currentBtnRect = null;
        if (currentBtn != null) {
            currentBtnRect = currentBtn.GetComponent<RectTransform>();
        }

        //kiem tra unlockedNewLevel Rewards
        if (PelneVia.pelneVia != null) {
            // Level checked for a reward: the highest button's ID with no new unlock, otherwise
            // LastVisit; a queued play dialog overrides both with QueuedLevel.
            int tempCheckLevel = 0;
            if (NewUnlockedLevel == -1) {
                if (HighestButton == null) {
                    HighestButton = mapLoader.GetButton(HighestID);
                }
                tempCheckLevel = HighestButton.GetComponent<SelectLevel>().ID;
            } else {
                tempCheckLevel = LastVisit;
            }

            if (needShowPlayDialog) {
                tempCheckLevel = QueuedLevel;
            }

            // The stored "LastRewardLevel" (0 when absent) is passed through GetNextRewardLevel to
            // get the threshold.
            int lastRewardLevel = PelneVia.pelneVia.GetNextRewardLevel(PlayerPrefs.GetInt("LastRewardLevel", 0));

            bool startedLevelReward = false;
            // A reward starts when the checked level is past the threshold, or in the replay case
            // where it equals the threshold while the replay, move and finish flags are all set.
            // Example: checked level 12 and threshold 10 pass to GetRewardLevelGift(11); an equal
            // level passes itself.
            if (tempCheckLevel > lastRewardLevel || (replayOnUnlockedNewLevel && needUpdateMoveSquirrelIcon && tempCheckLevel == lastRewardLevel && finishRewardLevel)) {
                if (!PelneVia.pelneVia.IsLevelRewarded(tempCheckLevel) && PelneVia.pelneVia.listUnlockLevelRewards.Count > 0) {

                    if (tempCheckLevel != lastRewardLevel) {
                        GetRewardLevelGift(tempCheckLevel - 1, currentBtnRect);
                    } else {
                        GetRewardLevelGift(tempCheckLevel, currentBtnRect);
                    }
                    startedLevelReward = true;
                }
            }

            // With no reward started and an empty reward list, later reward handling is skipped
            // through ignoreLevelReward.
            if (!startedLevelReward && PelneVia.pelneVia.listUnlockLevelRewards.Count <= 0) { 
                ignoreLevelReward = true;
            }
        }

        // Positioning waits here so the map is not scrolled under the reward box.
        while (gettingLevelReward || claimingCoin) {
            yield return null;
        }

        // Without a new unlock the map is focused now and positioning is marked done; with one,
        // SetPositionCam decides when FinishedPositioning becomes true.
        if (FinishedPositioning == false) {
            if (NewUnlockedLevel == -1) {
                if (currentBtnRect != null) {
                    StartCoroutine(focusViewToCurrentObject(currentBtnRect));
                }
                FinishedPositioning = true;
            } else {
                StartCoroutine(SetPositionCam());
            }
        }
    }

    /// <summary>
    /// Sets gettingLevelReward, which holds GoMapProcess and Update until StartOpenLevelRewardBox
    /// clears it. Places the map at the current button, hides the gift box on the reward's button,
    /// records the level as rewarded, logs a tracking event, then plays the gift box.
    /// </summary>
    void GetRewardLevelGift(int level, RectTransform currentBtn)
    {
        finishRewardLevel = false;

        gettingLevelReward = true;
        UnlockLevelReward levelReward = PelneVia.pelneVia.GetCurrentRewardLevelData(level);

        SelectLevel tempSelectLevel = mapLoader.GetButton(levelReward.level).GetComponent<SelectLevel>();

        if (currentBtn != null) {
            FocusViewImmediately(currentBtn);
        }
        if (tempSelectLevel != null)
        {
            if (tempSelectLevel.giftBox != null) {
                tempSelectLevel.giftBox.SetActive(false);
            }
        }

        // Saved before the box sequence starts, so the level is already recorded while the
        // animation plays.
        PelneVia.pelneVia.SaveRewardedLevel(levelReward.level);

        List<GiftData> giftDatas = new List<GiftData>();
        GiftData giftData = new GiftData("", levelReward.rewardType, levelReward.rewardNumber);
        giftDatas.Add(giftData);
        //tracking
        string[] paramNames = { "level", "item", "number" };
        // Tracking values in the same order as paramNames: current level, reward type, reward
        // amount.
        string[] paramValues = { GlobalData.GetCurrentLevel().ToString(), levelReward.rewardType, levelReward.rewardNumber.ToString() };
        PelneVia.pelneVia.SendEventWithMoreParam("unlock_level_get_reward", paramNames, paramValues);
        StartCoroutine(StartOpenLevelRewardBox(giftDatas, levelReward.doubleReward));
    }

    /// <summary>
    /// Waits for the GiftManager sequence to finish, then clears claimingCoin and
    /// gettingLevelReward so that waiting coroutines and Update continue.
    /// </summary>
    IEnumerator StartOpenLevelRewardBox(List<GiftData> giftDatas, bool doubleReward)
    {
        yield return GiftManager.instance.StartCoroutine(GiftManager.instance.StartGetGiftsProcess(CartController.cartcontroller.giftBg, CartController.cartcontroller.tapToOpenImg, giftDatas, doubleReward));
        if (claimingCoin)
        {
            claimingCoin = false;
        }
        gettingLevelReward = false;
    }



    /// <summary>
    /// The squirrel sits 0.75 world units above a button; the shine uses a 0.015 offset.
    /// </summary>
    private Vector3 ICON_OFFSET = new Vector3(0, 0.75f, 0);

    /// <summary>
    /// Puts the shine and squirrel on the given button and records it as IconPos and CurrentID; a
    /// null button returns null and changes nothing.
    /// </summary>
    GameObject SetCurrent(GameObject Current)
	{
		if (Current == null) return null;

		Shine.SetActive(true);
		Shine.transform.position = Current.transform.position + new Vector3(0, 0.015f, 0);

		SquirrelIcon.SetActive(true);
		SquirrelIcon.transform.position = Current.transform.position + ICON_OFFSET;
		IconPos = Current;
		CurrentID = Current.GetComponent<SelectLevel>().ID; 

		return Current;
	}

	/// <summary>
	/// Scrolls the map so the button is in view, with a long intro animation the first time a
	/// chapter is shown. Returns at once if a focus is already running, and waits for reward and
	/// coin flags before moving.
	/// </summary>
	public IEnumerator focusViewToCurrentObject(RectTransform obj)
	{
		if (inFocusToButtonPos) yield break;
		inFocusToButtonPos = true;
		while (gettingLevelReward || claimingCoin)
		{
			yield return null;
		}
		// Lowest scroll position. Example: map height 4000 and reference height 1920 give minY
		// -2000, then -2000 - (2000 - 1920) = -2080.
		float minY = -mapLoader.currentMapInfo.totalMapHeight / 2;
		minY -= Mathf.Abs(minY) - mapCanvasScaler.referenceResolution.y;
		float lastItemPosY = mapLoader.currentMapInfo.positionButtons[mapLoader.currentMapInfo.positionButtons.Length - 1].y;
		// Offset from the last button. Example: minY -2080, last button at y 1800, target at y 500
		// gives -2080 - (500 - 1800) = -780, which the clamps below keep within minY to 0.
		float y = minY - (obj.anchoredPosition.y - lastItemPosY);
		if (y > 0)
		{
			y = 0;
		}
		if (y < minY)
		{
			y = minY;
		}

        bool firstUnlocked = false;
        int chapterIndex = GlobalData.currentMap;

        //if this map is not unlocked yet
        if (PlayerPrefs.GetInt("Chapter_" + chapterIndex, 0) != 1) {
            firstUnlocked = true;
            PlayerPrefs.SetInt("Chapter_" + chapterIndex, 1);
        }
        if (firstUnlocked) {
            //First: focus view in bottom of map, do animation and focus view to desired location
            rt.anchoredPosition = Vector2.zero;

            // Scrolls from the top (0) to minY over 2.5 s; the second leg toward the button runs
            // only if it is more than 200 units away, and only that branch starts the sale
            // auto-popup.
            rt.DOAnchorPos(new Vector2(0, minY), 2.5f, false).SetDelay(0.25f).OnComplete(() => {
                if (Mathf.Abs(minY - y) > 200) {
                    var t = 1.5f * Mathf.Abs((minY - y) / minY);
                    DOVirtual.DelayedCall(0.25f, () => {
                        rt.DOAnchorPos(new Vector2(0, y), 1, false).SetEase(Ease.InQuad).OnComplete(() => {
                            inFocusToButtonPos = false;

                            StartCoroutine(AutoOpenSaleOffPopup());
                        });
                    });
                } else {
                    inFocusToButtonPos = false;
                }
            });
            //then do animation for each button
            DOVirtual.DelayedCall(0.25f, () => {
                var buttons = mapLoader.buttons;
                for (int i = 0; i < buttons.Count; i++) {
                    var tempBtn = buttons[i].transform;
                    tempBtn.DOScale(1.75f, 0.25f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InQuad).SetDelay(0.1f * i).OnComplete(() => {
                        tempBtn.localScale = Vector3.one;
                    });
                }
            }, true);

        } else {
            //If this is not map first visit, focus view to desired location
            rt.anchoredPosition = new Vector3(0, y, 0);
            inFocusToButtonPos = false;

            StartCoroutine(AutoOpenSaleOffPopup());
        }
    }

    /// <summary>
    /// Opens the unlock-booster notice and yields until it closes; with no controller it finishes
    /// at once.
    /// </summary>
    public IEnumerator openNoticeUnlockBooster()
    {
        if (noticeUnlockBoosterController != null)
        {
            noticeUnlockBoosterController.OpenNotice();
            while (noticeUnlockBoosterController.isOpening)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Same scroll maths as focusViewToCurrentObject, with no animation, flags or waiting;
    /// GetRewardLevelGift uses it so the map is in place behind the reward box.
    /// </summary>
    public void FocusViewImmediately(RectTransform obj)
    {
        float minY = -mapLoader.currentMapInfo.totalMapHeight / 2;
        minY -= Mathf.Abs(minY) - mapCanvasScaler.referenceResolution.y;
        float lastItemPosY = mapLoader.currentMapInfo.positionButtons[mapLoader.currentMapInfo.positionButtons.Length - 1].y;
        float y = minY - (obj.anchoredPosition.y - lastItemPosY);
        if (y > 0)
        {
            y = 0;
        }
        if (y < minY)
        {
            y = minY;
        }

        rt.anchoredPosition = new Vector3(0, y, 0);
    }

    /// <summary>
    /// Used after a new unlock. Locks scrolling and map popups, focuses a button, optionally plays
    /// the squirrel move, and marks positioning finished only if that move completed.
    /// </summary>
    IEnumerator SetPositionCam()
	{
		LockMapAction(true);

		GameObject Current = null;
		// The window covers 20 levels from minLevel. Example: minLevel 21 covers IDs 21 to 40, so
		// CurrentID 45 focuses level 21 and CurrentID 30 focuses LastVisit.
		if (CurrentID < GlobalData.minLevel || CurrentID >= GlobalData.minLevel + 20)
		{
			Current = mapLoader.GetButton(GlobalData.minLevel, true);
		}
		else
		{
			Current = mapLoader.GetButton(LastVisit, true);
		}
		StartCoroutine(focusViewToCurrentObject(Current.GetComponent<RectTransform>()));
        // The flags are cleared before the move so it plays once.
        if (needUpdateMoveSquirrelIcon)
        {
            needUpdateMoveSquirrelIcon = false;
            replayOnUnlockedNewLevel = false;
            yield return StartCoroutine(MovingIcon());
        }

        // On success the unlock is consumed and the new button becomes the last visit.
        FinishedPositioning = FinishedMoveSquirrelIcon;
        if (FinishedPositioning)
		{
			NewUnlockedLevel = -1;
			LastVisit = newButtonID;
        }
    }

    /// <summary>
    /// Animates the squirrel from LastButton to NewButton after focusing and coin claiming end,
    /// then re-enables map input.
    /// </summary>
    IEnumerator MovingIcon()
    {
        SquirrelIcon.transform.position = LastButton.transform.position + ICON_OFFSET;
        FinishedMoveSquirrelIcon = false;
        Shine.SetActive(false);
        while (inFocusToButtonPos || claimingCoin)
        {
            yield return null;
        }

        yield return new WaitForSeconds(squirrelIconMoveDelay);

        // If starting the tween throws, the move is marked finished and the coroutine stops
        // without moving the shine or unlocking the map.
        try
        {
            LeanTween.move(SquirrelIcon, NewButton.transform.position + ICON_OFFSET, 1);
        }
        catch (Exception e)
        {
            FinishedMoveSquirrelIcon = true;
            Debug.Log(e.Message);
            yield break;
        }

        // Waits 2 s, longer than the 1 s tween, then snaps the squirrel and shine onto NewButton
        // so they end exactly there.
        yield return new WaitForSeconds(2.0f);
        FinishedMoveSquirrelIcon = true;
        Shine.SetActive(true);
        Shine.transform.position = NewButton.transform.position + new Vector3(0, 0.015f, 0);

        SquirrelIcon.SetActive(true);
        SquirrelIcon.transform.position = NewButton.transform.position + ICON_OFFSET;

        LockMapAction(false);
    }

    /// <summary>
    /// Rebuilds the map buttons and shows the marker only if CurrentID falls within this chapter's
    /// 20-level window; otherwise the marker is hidden and the view goes to the chapter's first
    /// level.
    /// </summary>
    public void LoadMap(bool focusView = true)
    {
        mapLoader._StartLoad();
        if (CurrentID < GlobalData.minLevel || CurrentID >= GlobalData.minLevel + 20)
        {
            Shine.SetActive(false);
            SquirrelIcon.SetActive(false);
            if (focusView)
            {
                var tempBtn = mapLoader.GetButton(GlobalData.minLevel, true);
                StartCoroutine(focusViewToCurrentObject(tempBtn.GetComponent<RectTransform>()));
            }
        }
        else
        {  
            Shine.SetActive(true);
            SquirrelIcon.SetActive(true);
            if (focusView)
            {
                var tempBtn = mapLoader.GetButton(CurrentID, true);
                StartCoroutine(focusViewToCurrentObject(tempBtn.GetComponent<RectTransform>()));
            }
        }
    }

    /// <summary>
    /// Plays the fade-in clip, then waits for 0.667 s.
    /// </summary>
    IEnumerator PlayFadeIn()
    {
        FadeInScene.GetComponent<Animation>().Play("FadeIn");
        yield return new WaitForSeconds(0.667f);
    }

    /// <summary>
    /// Frame gate. Nothing runs while going to the game. Escape and fade-in are handled, then it
    /// returns until the icon move, rewards, coin claim, positioning, sale popup and unlock notice
    /// are all clear. After that come tutorials, one auto popup and finally the queued play dialog.
    /// </summary>
    void Update()
    {
        if (levelState == LEVEL_STATE.GOING_TO_GAME)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            UpdateBackClick();
        }

        if (needPlayFadeIn)
        {
            needPlayFadeIn = false;
            StartCoroutine(PlayFadeIn());
        }

        if (!FinishedMoveSquirrelIcon)
            return;

        if (gettingLevelReward) return;
        if (claimingCoin) return;

        if (!FinishedPositioning)
            return;

        if (saleOffPopup.isOpening) {
            return;
        }

        // Opens the unlock-booster notice when one is due; while it is open, nothing below runs.
        if (!noticeUnlockBoosterController.isOpening && noticeUnlockBoosterController.checkUnlockBooster())
        {
            noticeUnlockBoosterController.OpenNotice();
        }

        if (noticeUnlockBoosterController.isOpening)
        {
            return;
        }

        //TUTORIAL POTION IF NECESSARY
        if (MapTutorialController.instance != null && MapTutorialController.instance.CheckShowPotionTutorial() && !MapTutorialController.instance.onTutorialProcess && VGSceneManager.instance.TriggerPopupSession)
        {
            VGSceneManager.instance.TriggerPopupSession = false;
            MapTutorialController.instance.OpenTutorialUnLockedPopup(MapTutorialType.Potion);
        }

        //TUTORIAL QUEST IF NECESSARY: the first time a quest can be claimed
        if (MapTutorialController.instance != null && !MapTutorialController.instance.onTutorialProcess && PopupSessionManager.Instance.CheckQuestPopup() && MapTutorialController.instance.CheckShowQuestTutorial())
        {
            VGSceneManager.instance.TriggerPopupSession = false;
            MapTutorialController.instance.OpenTutorialUnLockedPopup(MapTutorialType.Quest);
        }

        //Check tutorial here
        if (MapTutorialController.instance != null && MapTutorialController.instance.onTutorialProcess)
        {
            return;
        }

        //from Play game to LevelSelect
        //Check show Rating game first
        if (ratingGameController.checkRatingGame() && VGSceneManager.instance.TriggerPopupSession)
        {
            VGSceneManager.instance.TriggerPopupSession = false;
            ratingGameController.OpenRatingGame();
        }
        //CHECK IF NEED SHOW QUEST POPUP
        else if (PopupSessionManager.Instance.CheckQuestPopup() || GlobalData.autoOpenPopup == GlobalData.Auto_Open_Popup.QUEST)
        {
            //tracking -> move to popup
            VGSceneManager.instance.TriggerPopupSession = false;
            PopupSessionManager.currOpenPopupType = PopupSessionType.Quest;
            PopupSessionManager.listPopupAlreadyOpened.Add(PopupSessionType.Quest);
            GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.NONE;
            questPopupController.OpenQuestPopup();
        }
        else if (PopupSessionManager.Instance.CheckPotionPopup() || GlobalData.autoOpenPopup == GlobalData.Auto_Open_Popup.POTION) {
            //tracking -> move to popup
            VGSceneManager.instance.TriggerPopupSession = false;
            PopupSessionManager.currOpenPopupType = PopupSessionType.Potion;
            PopupSessionManager.listPopupAlreadyOpened.Add(PopupSessionType.Potion);
            GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.NONE;
            potionController.OpenPotionPopup();
        }
        else if (PopupSessionManager.Instance.CheckDailyGiftPopup())
        {
            VGSceneManager.instance.TriggerPopupSession = false;
            PopupSessionManager.currOpenPopupType = PopupSessionType.DailyGift;
            PopupSessionManager.listPopupAlreadyOpened.Add(PopupSessionType.DailyGift);
            GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.NONE;
            dailyGiftController.OpenDailyGiftPopup();
        }
        else if (PopupSessionManager.Instance.CheckLuckyWheelPopup() || GlobalData.autoOpenPopup == GlobalData.Auto_Open_Popup.LUCKY_WHEEL)
        {
            //kiem tra de tracking -> move to popup
            VGSceneManager.instance.TriggerPopupSession = false;
            PopupSessionManager.currOpenPopupType = PopupSessionType.LuckyWheel;
            PopupSessionManager.listPopupAlreadyOpened.Add(PopupSessionType.LuckyWheel);
            GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.NONE;
            OpenLuckyWheelPage();
        }
        else if (GlobalData.autoOpenPopup == GlobalData.Auto_Open_Popup.SALE_OFF && SaleOffManager.instance.IsInited && !SaleOffManager.instance.IsSaleOffEnd())
        {
            VGSceneManager.instance.TriggerPopupSession = false;
            GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.NONE;
            saleOffPopup.OpenSaleOffPopup();
        }

        // The play dialog waits until no rating, session popup or potion popup is showing.
        if (ratingGameController.isOpening || PopupSessionManager.currOpenPopupType != PopupSessionType.None || potionController.gameObject.activeInHierarchy)
        {
            return;
        }
        //Level select -> GameScene
        if (needShowPlayDialog)
		{
			needShowPlayDialog = false;

            GameObject tempIconPos = mapLoader.GetButton(QueuedLevel);
            UpdateValues();
            IconPos = tempIconPos;
            CurrentID = IconPos.GetComponent<SelectLevel>().ID;
            LastVisit = CurrentID;

            Shine.SetActive(true);
            Shine.transform.position = tempIconPos.transform.position + new Vector3(0, 0.015f, 0);
            SquirrelIcon.SetActive(true);
            SquirrelIcon.transform.position = tempIconPos.transform.position + ICON_OFFSET;

            LevelText.text = QueuedLevel.ToString();

            // Modes are indexed from zero, so level 1 reads modeList[0].
            GlobalData.gameMode = mapLoader.gameModeList.modeList[QueuedLevel - 1];
            ActiveGamemodeText();

            for (int i = 0; i < 3; i++)
            {
                HighestStars[i].SetActive(i < QueuedStar);
            }

            //check to show more heart or confirm play dialog
            if (LivesManager.instance.CanPlay() || PlayerPrefUtils.getHeartFunction() < 1)
            {
                ConfirmPlayMenu.GetComponent<ConfirmPlayPopupController>().OpenConfirmPlayPopup(CurrentID);
            }
            else
            {
                moreHeartPopup.OpenMoreHeartPopup();
            }
        }
    }

    /// <summary>
    /// Needs four imageMode entries. All are hidden, then the one for the mode is shown with its
    /// goal text; an unlisted mode leaves all hidden and goalText unchanged.
    /// </summary>
    private void ActiveGamemodeText()
    {
        imageMode[0].gameObject.SetActive(false);
        imageMode[1].gameObject.SetActive(false);
        imageMode[2].gameObject.SetActive(false);
        imageMode[3].gameObject.SetActive(false);

        switch (GlobalData.gameMode)
        {
            case GlobalData.GameMode.CLASSIC:
                imageMode[0].gameObject.SetActive(true);

                goalText.text = "Clear the top";
                break;
            case GlobalData.GameMode.HIT:
                imageMode[1].gameObject.SetActive(true);

                goalText.text = "Defeat Morgana";
                break;
            case GlobalData.GameMode.SAVE:
                imageMode[2].gameObject.SetActive(true);

                goalText.text = "Save the animals";
                break;
            case GlobalData.GameMode.WHEEL:
                imageMode[3].gameObject.SetActive(true);

                goalText.text = "Free the ghost";
                break;
            default:
                Debug.Log("not mode");
                break;
        }
    }

    /// <summary>
    /// Escape closes the first open layer in a fixed order: level ads, unlock notice, rating, shop,
    /// play dialog, chapter selection. With none open, it logs a back event and loads the home
    /// scene.
    /// </summary>
    public void UpdateBackClick()
	{
        if (levelAdsController.levelAds.activeSelf)
		{
			levelAdsController.CloseLevelAds();
		}
		else if (noticeUnlockBoosterController != null && noticeUnlockBoosterController.gameObject.activeSelf)
        {
			noticeUnlockBoosterController.ClosePopup();
		}
		else if (ratingGameController != null && ratingGameController.gameObject.activeSelf)
		{
			ratingGameController.ClosePopup();
		}
		else if (shop.bg.activeSelf)
		{
			shop.BackPress();
		}
		else if (ConfirmPlayMenu.activeSelf)
		{
			ClosePlayDialog();
		}
        else if (chapterController.gameObject.activeSelf)
        {
            chapterController.CloseChapterSelection();
        }
        else
        {
            string[] paramNames = { "screen", "level" };
            string[] paramValues = { "select_level", GlobalData.GetCurrentLevel2() };
            PelneVia.pelneVia.SendEventWithMoreParam("back", paramNames, paramValues);
            SceneManager.LoadScene("HomeScene");
        }
    }

    /// <summary>
    /// Click sound, 0.3 s, fade out, 0.2 s, then the game scene loads asynchronously.
    /// </summary>
    IEnumerator PlayGameCorountine()
    {
        AudioClipManager.instance._clickgeneric();
        yield return new WaitForSeconds(0.3f);
        FadeInScene.GetComponent<Animation>().Play("FadeOut");
        yield return new WaitForSeconds(0.2f);
        LoadingSceneController.AsyncLoadScene("GameScene", true);
    }

    /// <summary>
    /// Stores the queued level as the current level before loading, and disables the Play button so
    /// repeated taps do not start a second load.
    /// </summary>
    public void PlayGame()
    {
		GlobalData.SetCurrentLevel(QueuedLevel);

        StartCoroutine(PlayGameCorountine());

        PlayButton.interactable = false;
        
        showLevelAtPlayGame();
    }

    /// <summary>
    /// Shows a fullscreen ad before the game when the setting is "-1" (every level) or lists
    /// QueuedLevel. Levels are compared as strings. Exceptions are only logged, and the scene load
    /// already started in PlayGame continues either way.
    /// </summary>
    void showLevelAtPlayGame()
    {

        try
        {
            if (PelneVia.pelneVia != null)
            {
                string tempStringLevel = PlayerPrefUtils.getValueFromString("play_button", AdsConstant.LEVEL_SHOW_FULLSCREEN, AdsConstant.LEVEL_SHOW_FULLSCREEN_VALUE);
                if ("-1".Equals(tempStringLevel))
                {
                    levelState = LEVEL_STATE.GOING_TO_GAME;
                    ShowFullScreenFC("play_button");
                }
                else
                {
                    List<string> listLevels = PelneVia.pelneVia.parseString2List(tempStringLevel);
                    if (listLevels != null && listLevels.Contains(QueuedLevel.ToString()))
                    {
                        levelState = LEVEL_STATE.GOING_TO_GAME;
                        ShowFullScreenFC("play_button");
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Waits for the close time returned by the confirm popup before deactivating it and
    /// re-enabling the map buttons; ticked boosters are restored right away.
    /// </summary>
    public void ClosePlayDialog()
    {
        float delayTime = ConfirmPlayMenu.GetComponent<ConfirmPlayPopupController>().CloseConfirmPlayPopup();

        AudioClipManager.instance._clickgeneric();
        StartCoroutine(HideDialog(delayTime));
        UpdateBoosterItem();
    }

    IEnumerator HideDialog(float time)
    {
        yield return new WaitForSeconds(time);
        ConfirmPlayMenu.SetActive(false);
        SetInteractable(true);
    }

    /// <summary>
    /// Queues a play dialog for Update. Levels of 300 or more are clamped to 300, so 305 opens
    /// level 300; stars come from "LevelStar-" plus the level.
    /// </summary>
    static public void ShowPlayDialog(int level)
    {
		int tempLevel = level;
		if (tempLevel >= 300)
		{
			
			tempLevel = 300;
		}
		needShowPlayDialog = true;
		QueuedLevel = tempLevel;
		CurrentID = QueuedLevel;	
		QueuedStar = PlayerPrefs.GetInt("LevelStar-" + QueuedLevel);
	}

	/// <summary>
	/// Toggles the map's corner buttons, which the play dialog flow turns back on through
	/// HideDialog.
	/// </summary>
	public void SetInteractable(bool on)
	{
        btnLevelAds.interactable = on;
        btnShop.interactable = on;
        btFreeCoin.interactable = on;
        BackButton.GetComponent<Button>().interactable = on;
    }

	/// <summary>
	/// BackToHome is called by name after 0.3 s, so renaming that method would break this without a
	/// compile error.
	/// </summary>
	public void BackToHomeScene()
	{
        AudioClipManager.instance.TapButton();
        Invoke("BackToHome", 0.3f);
        AudioClipManager.instance._clickgeneric();
    }

    private void BackToHome()
    {
        AudioClipManager.instance.TapButton();
        SceneManager.LoadScene("HomeScene");
    }

    /// <summary>
    /// During a tutorial, tapping the badge also advances the tutorial step.
    /// </summary>
    public void OpenQuestPopup() {
        //if player quick on quest notification
        if (MapTutorialController.instance.onTutorialProcess) {
            MapTutorialController.instance.TriggerNextStep();
        }
        questPopupController.OpenQuestPopup();
    }

    public void OpenPotionPopup() {
        //if player quick on quest notification
        if (MapTutorialController.instance.onTutorialProcess) {
            MapTutorialController.instance.TriggerNextStep();
        }
        potionController.OpenPotionPopup();
    }

    public void OpenSetting() {
        PelneVia.pelneVia.OpenDeviceSettings();
    }
    public List<GameObject> coinObjList = new List<GameObject>();
    public Transform coinEffectStart;
    public Transform coinEffectTarget;
    public GameObject coinPrefab;


    /// <summary>
    /// Reuses the first pooled coin object if there is one, otherwise makes a new one; the result
    /// is always activated.
    /// </summary>
    private GameObject GetCoinEffect()
    {
        GameObject coinEffect = null;
        if (coinObjList.Count > 0)
        {
            coinEffect = coinObjList[0];
            coinObjList.Remove(coinEffect);
        }
        else
        {
            coinEffect = GameObject.Instantiate(coinPrefab);
        }
        coinEffect.SetActive(true);
        return coinEffect;
    }

    /// <summary>
    /// Credits the coins to the wallet at once; the label animation that follows is only visual.
    /// startPos is not read.
    /// </summary>
    public void AddCoinBonus(int bonusCoin, Vector3 startPos)
    {
        int startCoin = CoinControl.instance.getCurrentCoins();
        int target = startCoin + bonusCoin;

        //Add coin to our wallet
        CoinControl.instance.updateCurrentCoins(bonusCoin, CoinManager.CoinChange.COIN_REWARD, true);

        StartCoroutine(AddCoinProcess(bonusCoin, startCoin));
    }

    /// <summary>
    /// Counts the free-coin label up from startCoin to the new total over 1 s. Example: start 100,
    /// bonus 50, halfway gives (int)125. The cart total is set to the target after the loop.
    /// </summary>
    private IEnumerator AddCoinProcess(int bonusCoin, int startCoin)
    {
        int start = startCoin;
        int target = startCoin + bonusCoin;
        int coinNum = 0;
        float duration = 1.0f;
        float timer = 0.0f;
        while (timer < duration)
        {
            float progress = timer / duration;
            coinNum = (int)Mathf.Lerp(start, target, progress);
            FreeCoinRemainCoinText.text = coinNum.ToString();
            yield return null;
            timer += Time.deltaTime;
        }
        CartController.cartcontroller.SetcoinNumber(target);
    }

    /// <summary>
    /// Counts in-progress quests whose bubble count matches their quest data's bubbleNumber. The
    /// badge shows that count only once HighestID reaches the quest unlock level. It finishes
    /// within one call, with no waiting.
    /// </summary>
    public IEnumerator CheckQuestNotify() {
        if (QuestManager.instance.listQuestItemInprogress.Count == 0) {
            questNotifyObj.SetActive(false);
            yield break;
        }

        List<QuestItemData> tempNeedCheckItems = QuestManager.instance.listQuestItemData;
        List<QuestItemInprogress> tempQuestInProcess = QuestManager.instance.listQuestItemInprogress;

        int count = 0;
        for (int i = 0; i < tempQuestInProcess.Count; i++) {
            var tempQuestData = tempNeedCheckItems.Find(x => x.level == tempQuestInProcess[i].level);
            if (tempQuestData != null) {
                if (tempQuestData.bubbleNumber == tempQuestInProcess[i].currentBubbleNumber) {
                    count++;
                }
            }
        }
        if (count > 0) {
            if (HighestID >= MapTutorialController.instance.levelToUnlockQuest) {
                questNotifyObj.SetActive(true);
                questNotifyNumber.text = count.ToString();
            }
            yield break;
        }
        questNotifyObj.SetActive(false);
    }

    /// <summary>
    /// No "Potion" index means no badge. "FinishQuickly" shows it at once. Otherwise the start time
    /// is saved as ticks on the first run, and the check polls every 0.5 s until PotionTime seconds
    /// have passed.
    /// </summary>
    public IEnumerator CheckPotionNotify() {
        int potionIndex = PlayerPrefs.GetInt("Potion", -1);

        potionNotifyObj.SetActive(false);
        if (potionIndex == -1) {
            yield break;
        }

        bool tempFinishQuickly = PlayerPrefs.GetInt("FinishQuickly", 0) == 1 ? true : false;
        if (tempFinishQuickly) {
            potionNotifyObj.SetActive(true);
            potionNotifyNumber.text = "1";
            yield break;
        }

        long tempCurrentTime = DateTime.Now.Ticks;
        long tempStartTime = tempCurrentTime;
        string tempTimeStamp = PlayerPrefs.GetString("START_GET_POTION", string.Empty);
        if (string.IsNullOrEmpty(tempTimeStamp)) {
            PlayerPrefs.SetString("START_GET_POTION", tempCurrentTime.ToString());
        } else {
            tempStartTime = long.Parse(tempTimeStamp);
        }

        int tempPotionTime = PlayerPrefs.GetInt("PotionTime", 0);
        // One second is 10,000,000 ticks, so a PotionTime of 600 waits 6,000,000,000 ticks after
        // the saved start.
        while (tempCurrentTime < tempStartTime + tempPotionTime * 10000000L) {
            tempCurrentTime = DateTime.Now.Ticks;
            yield return new WaitForSeconds(0.5f);
        }
        //Verify potion time left
        potionNotifyObj.SetActive(true);
        potionNotifyNumber.text = "1";
    }

    /// <summary>
    /// Does nothing when hearts are off or lives are unlimited. Otherwise it refreshes the lives
    /// text every 0.5 s forever and shows the buy-lives button once lives are full and not in
    /// unlimited time; it never hides the button.
    /// </summary>
    public IEnumerator UpdateLivesInfo() {
        if (PlayerPrefUtils.getHeartFunction() < 1 || PelneVia.pelneVia.GetUnlimitedLivesAllTime()) {
            yield break;
        }

        while (true) {
            //update live msg
            currentLivesTxt.text = LivesManager.instance.GetCurrentLivesMsg();
            livesTimmerTxt.text = LivesManager.instance.GetTimeLeftMsg();

            //check to show open buylive btn
            if (!openBuyLiveBtn.gameObject.activeInHierarchy && LivesManager.instance.IsMaxLives() && !LivesManager.instance.IsInUnlimitedLivesTime()) {
                openBuyLiveBtn.gameObject.SetActive(true);
            }

            yield return new WaitForSeconds(.5f);
        }
    }

    /// <summary>
    /// One-off refresh that, unlike the loop, can hide the buy-lives button.
    /// </summary>
    public void RefreshLivesUIInfo() {
        //update live msg
        currentLivesTxt.text = LivesManager.instance.GetCurrentLivesMsg();
        livesTimmerTxt.text = LivesManager.instance.GetTimeLeftMsg();

        //check to show open buylive btn
        if (PelneVia.pelneVia.GetUnlimitedLivesAllTime() || !LivesManager.instance.CanGetUnlimitedLives()) {
            openBuyLiveBtn.gameObject.SetActive(false);
        }
    }

    public void RemovePotionNotify() {
        StopCoroutine(potionNotifyCoroutine);
        potionNotifyObj.SetActive(false);
    }

    /// <summary>
    /// Stops the timed check and shows the badge with a count of 1 directly.
    /// </summary>
    public void EnablePotionNotify() {
        StopCoroutine(potionNotifyCoroutine);
        potionNotifyObj.SetActive(true);
        potionNotifyNumber.text = "1";
    }

    //this code for start check Potion Notify
    public void StartCheckPotionNotify() {
        potionNotifyCoroutine = CheckPotionNotify();
        StartCoroutine(potionNotifyCoroutine);
    }

    /// <summary>
    /// Turns map scrolling and the map popup raycaster off together, so taps and drags on the map
    /// are ignored while locked.
    /// </summary>
    public void LockMapAction(bool isLock) {
        if (isLock) {
            mapScrollRect.enabled = false;
            mapPopupRaycast.enabled = false;
        } else {
            mapScrollRect.enabled = true;
            mapPopupRaycast.enabled = true;
        }
    }

    public int GetQueuedLevel() {
        return QueuedLevel;
    }

    /// <summary>
    /// Ignored when unlimited lives cannot be obtained or a play dialog is queued; otherwise it
    /// opens the refill popup if refilling is possible, or the buy popup.
    /// </summary>
    public void OpenBuyHeartPopup() {
        if (!LivesManager.instance.CanGetUnlimitedLives() || needShowPlayDialog) {
            return;
        }
        if (LivesManager.instance.CanRefillLives()) {
            moreHeartPopup.OpenMoreHeartPopup();
        } else {
            buyHeartPopup.OpenBuyHeartPopup();
        }
    }

    /// <summary>
    /// Runs only after SaleOffManager is initialised and only once. Polls every second until both
    /// textures exist, builds sprites from the full textures with a centre pivot, then starts the
    /// countdown.
    /// </summary>
    public IEnumerator InitSaleOffUI() {
        if (!SaleOffManager.instance.IsInited || isInitedUI) {
            yield break;
        }
        isInitedUI = true;
        while (SaleOffManager.instance.saleIconImage == null || SaleOffManager.instance.detailImage == null) {
            yield return new WaitForSeconds(1f);
        }

        Sprite saleIconSpr = Sprite.Create(SaleOffManager.instance.saleIconImage,
            new Rect(0, 0,  SaleOffManager.instance.saleIconImage.width,  SaleOffManager.instance.saleIconImage.height), new Vector2(0.5f, 0.5f));

        Sprite saleDetailSpr = Sprite.Create(SaleOffManager.instance.detailImage,
            new Rect(0, 0, SaleOffManager.instance.detailImage.width, SaleOffManager.instance.detailImage.height), new Vector2(0.5f, 0.5f));

        mapSaleOffIcon.sprite = saleIconSpr;
        mapSaleOffIcon.gameObject.SetActive(true);
        saleOffPopup.saleOffPopupBG.sprite = saleDetailSpr;

        StartCoroutine(UpdateSaleTimeInfo());
    }

    public void OpenSaleOffPopup() {
        saleOffPopup.OpenSaleOffPopup();
    }

    /// <summary>
    /// After 1 s, and only outside tutorials, it consumes TriggerHomeScene to open the sale popup
    /// once, if the sale is live and no session popup is open.
    /// </summary>
    public IEnumerator AutoOpenSaleOffPopup() {
        yield return new WaitForSeconds(1f);
        if (MapTutorialController.instance.onTutorialProcess) {
            yield break;
        }
        if (VGSceneManager.instance != null && VGSceneManager.instance.TriggerHomeScene && SaleOffManager.instance.IsInited
            && !SaleOffManager.instance.IsSaleOffEnd() && PopupSessionManager.currOpenPopupType == PopupSessionType.None) {
            VGSceneManager.instance.TriggerHomeScene = false;
            saleOffPopup.OpenSaleOffPopup();
        }
    }

    public override void pauseGame()
    {

    }


    public void showLoadingBgAndAutoClose() {
        StartCoroutine(showLoadingBgAndAutoClose(1f));
    }
    private bool isCoroutineExecuting = false;
    /// <summary>
    /// Calls made while the overlay is showing are ignored; the overlay hides itself after
    /// delayTime.
    /// </summary>
    IEnumerator showLoadingBgAndAutoClose(float delayTime) {

        if (isCoroutineExecuting) {
            yield break;
        }
        isCoroutineExecuting = true;
        if (!loadingBg.activeSelf) {
            loadingBg.SetActive(true);
        }
        yield return new WaitForSeconds(delayTime);

        loadingBg.SetActive(false);
        isCoroutineExecuting = false;
    }
    /// <summary>
    /// Updates the countdown every 0.5 s and hides the sale button once the sale has ended.
    /// </summary>
    private System.Collections.IEnumerator UpdateSaleTimeInfo() {
        while (true) {
            //kiem tra sale off con han ko
            if (SaleOffManager.instance.CheckSaleOffEnd()) {
                DisableSaleOffBtn();
                yield break;
            }

            mapSaleOffText.text = SaleOffManager.instance.GetSaleOffTimeLeftMsg();

            yield return new WaitForSeconds(.5f);
        }
    }

    public void DisableSaleOffBtn() {
        mapSaleOffBtn.SetActive(false);
    }

    /// <summary>
    /// Update sets currOpenPopupType to LuckyWheel before calling this, so with no gifts the type
    /// is cleared here; otherwise it would keep blocking the play dialog.
    /// </summary>
    public void OpenLuckyWheelPage()
    {
        if (LuckyWheelManager.Instance.luckyWheelGifts == null || LuckyWheelManager.Instance.luckyWheelGifts.Count <= 0)
        {
            if (PopupSessionManager.currOpenPopupType != PopupSessionType.None)
            {
                PopupSessionManager.currOpenPopupType = PopupSessionType.None;
            }
            return;
        }
        luckyWheelPage.SetActive(true);

        luckyWheelUIManager.InitLuckyWheelUI(LuckyWheelManager.Instance.luckyWheelGifts);

        // Slides the content in to x 0 with an overshoot; closing slides it to -500 and clears the
        // popup type on completion.
        luckyWheelContent.GetComponent<RectTransform>().DOAnchorPosX(0, 0.35f).SetEase(Ease.OutBack);
    }

    public void CloseLuckyWheelPage()
    {
        luckyWheelContent.GetComponent<RectTransform>().DOAnchorPosX(-500, 0.35f).SetEase(Ease.InBack).OnComplete(() =>
        {
            if (PopupSessionManager.currOpenPopupType != PopupSessionType.None)
            {
                PopupSessionManager.currOpenPopupType = PopupSessionType.None;
            }
            luckyWheelPage.SetActive(false);
        });
    }

    public void RemoveUpdateLuckyWheelTime()
    {
        StopCoroutine(luckyWheelTimeCoroutine);
    }

    public void StartUpdateLuckyWheelTime()
    {
        luckyWheelTimeCoroutine = UpdateLuckyWheelTimeInfo();
        StartCoroutine(luckyWheelTimeCoroutine);
    }

    /// <summary>
    /// Shows a countdown until the next free spin, or "spin now" at once when the time is up or a
    /// video spin is available. The wait is intervalTime seconds in ticks minus time since
    /// GetSpinWaitingTime. Example: intervalTime 3600 gives 36,000,000,000 ticks.
    /// </summary>
    private IEnumerator UpdateLuckyWheelTimeInfo()
    {
        long currentTime = DateTime.Now.Ticks;
        long remainingTime = LuckyWheelManager.Instance.intervalTime * 10000000L - (currentTime - LuckyWheelManager.Instance.GetSpinWaitingTime());
        if (remainingTime <= 0 || LuckyWheelManager.Instance.canTurnWheelByVideo())
        {
            luckyWheelTime.gameObject.SetActive(false);
            spinNowText.SetActive(true);
            yield break;
        }

        luckyWheelTime.gameObject.SetActive(true);
        spinNowText.SetActive(false);

        long startTime = LuckyWheelManager.Instance.GetSpinWaitingTime();
        while (true)
        {
            long usedTime = DateTime.Now.Ticks - startTime;
            long timeRemaining = LuckyWheelManager.Instance.intervalTime * 10000000L - usedTime;
            // The saved waiting time is deleted only when the interval has really expired, not
            // when a video spin is what ended the wait.
            if (timeRemaining <= 0 || LuckyWheelManager.Instance.canTurnWheelByVideo())
            {
                if (timeRemaining <= 0) {
                    LuckyWheelManager.Instance.DeleteSpinWaitingTime();
                }
                luckyWheelTime.gameObject.SetActive(false);
                spinNowText.SetActive(true);
                yield break;
            }
            // The label refreshes once a second.
            luckyWheelTime.text = luckyWheelUIManager.ConvertLongToTime(timeRemaining);
            yield return new WaitForSeconds(1.0f);
        }
    }

    public void OpenDailyGiftPopup() {
        dailyGiftController.OpenDailyGiftPopup();
    }

    public void OpenChapterSelection() {
        chapterController.OpenChapterSelection();
    }

    /// <summary>
    /// Moves to the next chapter and reloads the map, for chapter indexes 0 to 14 only.
    /// </summary>
    public void NextChapter()
    {
        int temMaxChapter = 15;
        int tempNextChapter = GlobalData.currentMap + 1;
        if (tempNextChapter > temMaxChapter - 1)
        {
            return;
        }
        // Next chapter n opens only when HighestID exceeds 20 times n. Example: HighestID 35
        // allows chapter 1 (40 < 55) but not chapter 2 (60 >= 55).
        if ((tempNextChapter + 1) * 20 >= HighestID + 20)
        {
            return;
        }
        GlobalData.currentMap = tempNextChapter;
        _instance.LoadMap();
    }
}
