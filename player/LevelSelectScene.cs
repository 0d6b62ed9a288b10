// The level map scene (LevelSelect): LevelSelectController on the main camera (CartController finds it there), the
// map page (BranchPairSetup with its level button prefab, reward box, final gate and one layout of twenty
// positions), GameModeList, the chapter list and gallery, the confirm-play dialog with its booster buttons, the buy-booster
// popup, the booster unlock notice, the map tutorial, the new-version prompt and the popups the map opens. Popups
// start closed, as the map's checks of their activeSelf expect; their insides are wired by MapEconomy
// (EconomyPopups.cs), which runs after this builder.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void LevelSelect()
    {
        // Unwired Text/Image/Button fields all get the first such component of the scene: this one, so that none
        // of the texts and buttons wired below is shared.
        Make("Unwired", null, typeof(RectTransform), typeof(Text), typeof(Image), typeof(Button)).SetActive(false);

        // Its Start must run before LevelSelectController's, which lays out the page from the modes.
        var modes = Make("GameModeList", null, typeof(GameModeList)).GetComponent<GameModeList>();

        // The shop's Start (CartController.cartcontroller) must run before LevelSelectController's too, which may
        // start a level reward through it.
        Transform canvas = Make("Canvas", null, typeof(RectTransform), typeof(CanvasScaler), typeof(GraphicRaycaster)).transform;
        GameObject shopObject = Make("Shop", canvas, typeof(RectTransform), typeof(CartController));
        // The map's camera carries its controller: CartController finds it through Camera.main.
        GameObject cam = Make("LevelSelectController", null, typeof(Camera), typeof(LevelSelectController));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 0f, -10f);
        cam.GetComponent<Camera>().orthographicSize = 6.4f;
        var map = cam.GetComponent<LevelSelectController>();
        map.mapCanvasScaler = canvas.GetComponent<CanvasScaler>();
        map.mapCanvasScaler.referenceResolution = new Vector2(720f, 1280f);
        map.mapPopupRaycast = canvas.GetComponent<GraphicRaycaster>();

        // The map page.
        var loader = Make("Map", canvas, typeof(RectTransform), typeof(ScrollRect), typeof(BranchPairSetup)).GetComponent<BranchPairSetup>();
        map.mapLoader = loader;
        loader.gameModeList = modes;
        loader.scrollRect = map.mapScrollRect = loader.GetComponent<ScrollRect>();
        RectTransform content = Make("Content", loader.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        loader.scrollRect.content = map.rt = content;
        loader.background1 = Make("Background1", content, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        loader.background2 = Make("Background2", content, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        loader.mapList = new[] { loader.background1.GetComponent<RectTransform>(), loader.background2.GetComponent<RectTransform>() };
        loader.levelMapInfo = new[] { MapParts.Layout() };
        loader.Icons = MapParts.Sprites("Icon", 2);
        loader.finalGate = Make("FinalGate", content, typeof(RectTransform));
        loader.buttonPrefab = StubEngine.Prefab("LevelButton", MapParts.LevelButton);
        loader.levelRewardBox = StubEngine.Prefab("GiftBox", box => box.AddComponent<RectTransform>());
        map.SquirrelIcon = Make("SquirrelIcon", content, typeof(RectTransform));
        map.Shine = Make("Shine", content, typeof(RectTransform));

        // The map's buttons and labels.
        map.BackButton = Make("BackButton", canvas, typeof(RectTransform), typeof(Button));
        map.btFreeCoin = Make("FreeCoinButton", canvas, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        map.btnShop = Make("ShopButton", canvas, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        map.btnLevelAds = Make("LevelAdsButton", canvas, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        map.FreeCoinRemainCoinText = Label("Coins", canvas);
        map.livesCount = Make("Lives", canvas, typeof(RectTransform));
        map.currentLivesTxt = Label("Count", map.livesCount.transform);
        map.livesTimmerTxt = Label("Timer", map.livesCount.transform);
        map.openBuyLiveBtn = Make("BuyLives", map.livesCount.transform, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        map.questNotifyObj = Make("QuestBadge", canvas, typeof(RectTransform));
        map.questNotifyNumber = Label("Number", map.questNotifyObj.transform);
        map.potionNotifyObj = Make("PotionBadge", canvas, typeof(RectTransform));
        map.potionNotifyNumber = Label("Number", map.potionNotifyObj.transform);
        GameObject wheelButton = Make("LuckyWheelButton", canvas, typeof(RectTransform));
        map.luckyWheelTime = Label("Time", wheelButton.transform);
        map.spinNowText = Make("SpinNow", wheelButton.transform, typeof(RectTransform));
        map.mapSaleOffBtn = Make("SaleOffButton", canvas, typeof(RectTransform));
        map.mapSaleOffIcon = Make("Icon", map.mapSaleOffBtn.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        map.mapSaleOffIcon.gameObject.SetActive(false);
        map.mapSaleOffText = Label("Time", map.mapSaleOffBtn.transform);
        map.FadeInScene = Make("FadeInScene", canvas, typeof(RectTransform), typeof(Animation));
        map.loadingBg = Make("LoadingBg", canvas, typeof(RectTransform));
        map.loadingBg.SetActive(false);

        // The confirm-play dialog: level, goal, stars, boosters and Play.
        GameObject dialog = Make("ConfirmPlay", canvas, typeof(RectTransform), typeof(ConfirmPlayPopupController));
        var confirm = dialog.GetComponent<ConfirmPlayPopupController>();
        map.ConfirmPlayMenu = dialog;
        map.ConfirmPlayPopup = Make("Popup", dialog.transform, typeof(RectTransform));
        map.LevelText = Label("Level", dialog.transform);
        map.goalText = Label("Goal", dialog.transform);
        map.PlayDialogRemailCoinText = Label("Coins", dialog.transform);
        map.imageMode = new Image[4];
        string[] goals = { "ClassicGoal", "HitGoal", "SaveGoal", "WheelGoal" };
        for (int i = 0; i < goals.Length; i++)
            map.imageMode[i] = Make(goals[i], dialog.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        map.HighestStars = confirm.stars = new GameObject[3];
        for (int i = 0; i < 3; i++)
            map.HighestStars[i] = Make("Star" + (i + 1), dialog.transform, typeof(RectTransform));
        // The boosters the game applies at the start of a level (GameManager.ShowTutor).
        CoinManager.BoosterType[] kinds = { CoinManager.BoosterType.LAVA, CoinManager.BoosterType.FAIRY, CoinManager.BoosterType._10EXTRAL };
        map.boosters = new BoosterItem[kinds.Length];
        confirm.boosters = new GameObject[kinds.Length];
        for (int i = 0; i < kinds.Length; i++)
        {
            map.boosters[i] = Booster(kinds[i], dialog.transform);
            confirm.boosters[i] = map.boosters[i].gameObject;
        }
        map.PlayButton = Make("Play", dialog.transform, typeof(RectTransform), typeof(Button), typeof(Animator)).GetComponent<Button>();
        confirm.playBtn = map.PlayButton.gameObject;
        confirm.levelRewardTxt = Label("Reward", dialog.transform);
        confirm.animCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        dialog.SetActive(false);

        // The chapter list: fifteen entries made from the prefab on its first opening.
        GameObject chapters = Make("Chapters", canvas, typeof(RectTransform), typeof(ChapterSelectionController));
        var chapterList = chapters.GetComponent<ChapterSelectionController>();
        map.chapterController = chapterList;
        chapterList.chapterContaiter = Make("Container", chapters.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        chapterList.listItems = Make("List", chapterList.chapterContaiter, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
        chapterList.gridLayout = chapterList.listItems.content = Make("Grid", chapterList.listItems.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        chapterList.background = Make("Background", chapters.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        chapterList.chapterIcons = MapParts.Sprites("Chapter", 2);
        chapterList.chapterPrefab = StubEngine.Prefab("Chapter", item =>
        {
            item.AddComponent<RectTransform>();
            item.AddComponent<Image>();
            item.AddComponent<Button>();
            var ui = item.AddComponent<ChapterItemUI>();
            ui.chapterIcon = Make("Icon", item.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            ui.chapterLevel = Label("Levels", item.transform);
        });
        chapters.SetActive(false);

        // The chapter gallery: a tag a chapter, TagWidth apart; its row is placed at the current map when it first opens.
        var gallery = Closed<GalleryChapterController>("Gallery", canvas);
        gallery.rt = Make("Tags", gallery.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        for (int i = 0; i < 15; i++)
        {
            var tag = Make("Chapter" + (i + 1), gallery.rt, typeof(RectTransform), typeof(ItemChapterInfo)).GetComponent<ItemChapterInfo>();
            tag.indexChapter = tag.indexMap = i;
            tag.GetComponent<RectTransform>().anchoredPosition = new Vector2(i * GalleryChapterController.TagWidth, 0f);
        }

        // The popups the map opens, closed.
        var shop = map.shop = shopObject.GetComponent<CartController>();
        shop.BuyBoosterPopup = MapParts.BuyBoosterPopup(shopObject.transform);
        shop._icon = Make("Icon", shop.BuyBoosterPopup.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        shop._desc = Label("Description", shop.BuyBoosterPopup.transform);
        shop.outOffMoveController = Closed<OutOffMoveController>("OutOfMoves", shopObject.transform);
        shop.extraBubbleStartGameController = Closed<ExtraBubbleStartGameController>("ExtraBubbles", shopObject.transform);
        map.moreHeartPopup = shop.MoreHeartPopup = Closed<MoreHeartPopupController>("MoreHearts", canvas);
        map.moreHeartPopup.animCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        map.moreHeartPopup.backgroundBG = Closed("Background", map.moreHeartPopup.transform, typeof(RectTransform));
        map.buyHeartPopup = Closed<BuyHeartPopupController>("BuyHearts", canvas);
        map.questPopupController = shop.quest = Closed<QuestController>("Quests", canvas);
        map.potionController = shop.potions = Closed<PotionController>("Potions", canvas);
        map.dailyGiftController = Closed<DailyGiftPopupController>("DailyGift", canvas);
        map.saleOffPopup = Closed<SaleOffPopupController>("SaleOff", canvas);
        map.ratingGameController = Closed<RatingGameController>("Rating", canvas);
        map.levelAdsController = Make("LevelAds", canvas, typeof(LevelAdsController)).GetComponent<LevelAdsController>();
        map.levelAdsController.levelAds = Closed("Popup", map.levelAdsController.transform, typeof(RectTransform));
        map.luckyWheelPage = Closed("LuckyWheel", canvas, typeof(RectTransform));
        map.luckyWheelContent = Make("Content", map.luckyWheelPage.transform, typeof(RectTransform));
        map.luckyWheelUIManager = Make("Wheel", map.luckyWheelContent.transform, typeof(FortuneWheelManager)).GetComponent<FortuneWheelManager>();

        // The booster unlock notice.
        var notice = map.noticeUnlockBoosterController = Closed<NotifceUnLockBoosterController>("UnlockBoosterNotice", canvas);
        notice.unlocklBooster = Make("Booster", notice.transform, typeof(RectTransform));
        notice.title = Label("Title", notice.unlocklBooster.transform);
        notice.background = Closed("Background", canvas, typeof(RectTransform));

        // The map tutorial (its steps are wired by MapEconomy).
        var tutorial = Make("MapTutorial", canvas, typeof(RectTransform), typeof(MapTutorialController)).GetComponent<MapTutorialController>();
        tutorial.handObj = Make("Hand", tutorial.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        tutorial.handObj.gameObject.SetActive(false);
        tutorial.tutorialBackground = Closed("Background", tutorial.transform, typeof(RectTransform));
        tutorial.tutorialLockedPopup = Closed("LockedPopup", tutorial.transform, typeof(RectTransform));
        tutorial.tutorialUnlockedPopup = Closed("UnlockedPopup", tutorial.transform, typeof(RectTransform));
        tutorial.animCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        // The new-version prompt: it opens itself on Start when the store's version differs.
        var update = Make("NewUpdate", canvas, typeof(RectTransform), typeof(NewUpdateController)).GetComponent<NewUpdateController>();
        update.NewUpdatePopup = Closed("Popup", update.transform, typeof(RectTransform));
        update.background = Closed("Background", update.transform, typeof(RectTransform));
        update.animCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    }

    // The parts of the map scene.
    static class MapParts
    {
        // One page layout: twenty positions from the bottom of the map up, the gate above the last one.
        internal static LevelMapInfo Layout()
        {
            var info = new LevelMapInfo { positionButtons = new Vector3[20], finalGatePos = new Vector3(0f, 950f, 0f) };
            for (int i = 0; i < 20; i++)
                info.positionButtons[i] = new Vector3((i % 4 - 1.5f) * 120f, -850f + 90f * i, 0f);
            return info;
        }

        // The map button: number, three stars and a lock; its tap is SelectLevel.OnLevelClick.
        internal static void LevelButton(GameObject button)
        {
            button.AddComponent<RectTransform>();
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            var level = button.AddComponent<SelectLevel>();
            level.levelText = Label("Number", button.transform);
            level.stars = new GameObject[3];
            for (int i = 0; i < 3; i++)
                level.stars[i] = Make("Star" + (i + 1), button.transform, typeof(RectTransform));
            level.lockIcon = Make("Lock", button.transform, typeof(RectTransform));
            // SetLevel clears it and AddBoxGiftToLevels gives it the reward box; closed, so that no box shows before.
            level.giftBox = Closed("NoGift", button.transform, typeof(RectTransform));
        }

        // The combo offer for one booster: three counts and prices (3, 9, 18).
        internal static GameObject BuyBoosterPopup(Transform parent)
        {
            var popup = Closed<BuyBoosterController>("BuyBooster", parent);
            popup.itemImages = new Image[3];
            popup.itemTotal = new Text[3];
            popup.itemPrices = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                Transform combo = Make("Combo" + (i + 1), popup.transform, typeof(RectTransform)).transform;
                popup.itemImages[i] = Make("Icon", combo, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
                popup.itemTotal[i] = Label("Count", combo);
                popup.itemPrices[i] = Label("Price", combo);
            }
            return popup.gameObject;
        }

        internal static Sprite[] Sprites(string name, int count)
        {
            var sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
                sprites[i] = new Sprite { name = name + i };
            return sprites;
        }
    }
}
