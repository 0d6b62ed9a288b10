// The economy's popups and their wiring in the map and board scenes (coins, hearts, daily gift,
// lucky wheel, quests, potions, sale-off, gifts, rating, free coins), run after each scene's own
// builder. The builders make the controllers (closed); this wires their insides: the texts the jobs
// read, the arrays the code indexes, the prefabs it instantiates, and real curves for the popups'
// scale tweens. A field a builder already set is kept.
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public static partial class Scenes
{
    static void MapEconomy()
    {
        var map = UnityEngine.Object.FindObjectOfType<LevelSelectController>();
        if (map == null)
            return;
        Economy.GiftBox();
        // Popups are made beside the cart, under its parent, when the map has a cart; with no cart
        // they go under the map controller itself.
        Transform canvas = map.shop != null ? map.shop.transform.parent : map.transform;

        // The map's cart is wired first so its coin shop, claim and double-coin popups exist
        // before the heart and gift popups below.
        CartController shop = map.shop;
        if (shop != null)
        {
            Economy.Shop(shop);
            // The cart takes the map's more-hearts popup only when the builder left its own slot
            // empty; a popup the cart already holds is kept.
            if (shop.MoreHeartPopup == null)
                shop.MoreHeartPopup = map.moreHeartPopup;
        }
        // Each `??=` makes a popup only when the map field is still null, then wires that popup's
        // insides whether it was just made or came from the builder.
        Economy.MoreHearts(map.moreHeartPopup ??= Closed<MoreHeartPopupController>("MoreHearts", canvas));
        Economy.BuyHearts(map.buyHeartPopup ??= Closed<BuyHeartPopupController>("BuyHearts", canvas));
        Economy.DailyGift(map.dailyGiftController ??= Closed<DailyGiftPopupController>("DailyGift", canvas));
        // The lucky wheel is three levels deep: the page, its Content child, and the
        // FortuneWheelManager under Content, so each level must exist before the next is made.
        map.luckyWheelPage ??= Closed("LuckyWheel", canvas, typeof(RectTransform));
        map.luckyWheelContent ??= Make("Content", map.luckyWheelPage.transform, typeof(RectTransform));
        // A Content object supplied by the builder may lack a RectTransform, so one is added
        // before the wheel manager is parented to it.
        if (map.luckyWheelContent.GetComponent<RectTransform>() == null)
            map.luckyWheelContent.AddComponent<RectTransform>();
        Economy.Wheel(map.luckyWheelUIManager ??= Make("Wheel", map.luckyWheelContent.transform, typeof(FortuneWheelManager)).GetComponent<FortuneWheelManager>());
        Economy.Quests(map.questPopupController ??= Closed<QuestController>("Quests", canvas));
        Economy.Potions(map.potionController ??= Closed<PotionController>("Potions", canvas));
        Economy.SaleOff(map.saleOffPopup ??= Closed<SaleOffPopupController>("SaleOff", canvas));
        Economy.Rating(map.ratingGameController ??= Closed<RatingGameController>("Rating", canvas));
        // Free coins has no map field: a new controller is made on every call and fully wired by
        // FreeCoins, which overwrites its fields rather than keeping them.
        Economy.FreeCoins(Closed<GetFreeCoinController>("FreeCoins", canvas));
        // Tutorials are wired only when the scene has a MapTutorialController; without one the
        // map's economy still works.
        var tutorial = UnityEngine.Object.FindObjectOfType<MapTutorialController>();
        if (tutorial != null)
            Economy.Tutorials(tutorial);
    }

    /// <summary>
    /// The board scene has no map, so the aim booster offer and the cart are found directly, and
    /// each is wired only if present.
    /// </summary>
    static void GameEconomy()
    {
        // GiftBox returns at once when the gift icons are already in place, so calling it from
        // both scenes wires the shared GiftManager only once.
        Economy.GiftBox();
        var shop = UnityEngine.Object.FindObjectOfType<CartController>();
        var aim = UnityEngine.Object.FindObjectOfType<GiftController>();
        if (aim != null)
        {
            // The offer is wired before the cart link below, because AimBooster is what makes
            // giftPopup when the builder gave none.
            Economy.AimBooster(aim);
            // The cart closes (and shows again) the same aim booster popup the gift controller opens.
            if (shop != null)
                shop.AimBoosterPopup = aim.giftPopup;
        }
        if (shop != null)
        {
            // In the board scene the more-hearts popup is made under the cart itself, since there
            // is no map canvas to hold it.
            Economy.Shop(shop);
            shop.MoreHeartPopup ??= Closed<MoreHeartPopupController>("MoreHearts", shop.transform);
            Economy.MoreHearts(shop.MoreHeartPopup);
        }
    }

    // The parts of the economy's popups.
    static class Economy
    {
        // GiftManager (kept across scenes, made by the boot scene): the reward icons by the index
        // SetGiftIcon gives each type, the box that opens on taps (a Spine skeleton with a "body"
        // child), the open effect, one reward's display (icon and amount) and the closing smoke.
        internal static void GiftBox()
        {
            // GiftManager.instance outlives scene loads, so this runs against the same manager
            // however many scenes call it.
            GiftManager gifts = GiftManager.instance;
            // Nine or more icons means a previous scene already did this work, so nothing else is
            // touched. A missing manager also skips everything.
            if (gifts == null || (gifts.giftIconSprs != null && gifts.giftIconSprs.Length >= 9))
                return;
            // Nine reward icons named Gift0 to Gift8; SetGiftIcon picks one by the index it
            // assigns to each gift type.
            gifts.giftIconSprs = Sprites("Gift", 9);
            // The box prefab needs a SkeletonAnimation playing "idle" and a child named "body",
            // since those are what the gift code looks up on it.
            gifts.boxAnimPrefab = Asset(gifts.boxAnimPrefab, StubEngine.Prefab("GiftBox", box =>
            {
                box.AddComponent<SkeletonAnimation>().AnimationName = "idle";
                Make("body", box.transform);
            }));
            // The open effect and the closing smoke are bare prefabs with no components; only
            // their presence is needed.
            gifts.giftPrefab = Asset(gifts.giftPrefab, StubEngine.Prefab("GiftOpenEffect", null));
            // One reward's display: the sprite shows the icon and the Amount child's TextMesh
            // shows the count.
            gifts.gift = Asset(gifts.gift, StubEngine.Prefab("Gift", gift =>
            {
                gift.AddComponent<SpriteRenderer>();
                Make("Amount", gift.transform, typeof(TextMesh), typeof(MeshRenderer));
            }));
            gifts.giftSmoke = Asset(gifts.giftSmoke, StubEngine.Prefab("GiftSmoke", null));
        }

        // A prefab asset in place of the blank live object the boot scene's placeholder gave.
        static GameObject Asset(GameObject old, GameObject prefab)
        {
            // The old object is destroyed so the blank live copy does not stay in the scene once
            // the field points at the prefab.
            if (old != null)
                UnityEngine.Object.Destroy(old);
            return prefab;
        }

        // The cart: the coin balance, the coin shop, the claim and double-reward popups, and the
        // backgrounds of the gift box.
        internal static void Shop(CartController shop)
        {
            Transform t = shop.transform;
            // An empty array counts as unset, just like null; either case is replaced by a single
            // Coins label under the cart.
            if (shop.coinNumbers == null || shop.coinNumbers.Length == 0)
                shop.coinNumbers = new[] { Label("Coins", t) };
            shop.bg ??= Closed("ShopBackground", t, typeof(RectTransform));
            shop.giftBg ??= Closed("GiftBackground", t, typeof(RectTransform));
            shop.tapToOpenImg ??= Closed("TapToOpen", t, typeof(RectTransform));
            shop.waitDialog ??= Closed("Wait", t, typeof(RectTransform));
            shop.connectFailed ??= Closed("ConnectFailed", t, typeof(RectTransform));
            shop.AimBoosterPopup ??= Closed("AimBooster", t, typeof(RectTransform));
            // The coin shop controller is made or reused and fully wired here; BuyCoin then points
            // at that controller's own GameObject, so both fields name the same popup.
            CoinShop(shop.buyCoinController ??= Closed<BuyCoinController>("BuyCoin", t));
            shop.BuyCoin ??= shop.buyCoinController.gameObject;
            ClaimCoins(shop.claimCoinPopup ??= Closed<ClaimCoinPopupController>("ClaimCoin", t));
            DoubleCoins(shop.doubleCoinPopup ??= Closed<DoubleCoinPopupController>("DoubleCoin", t));
        }

        // The coin shop: remove-ads (or 100 coins once ads are removed), the coin packs, free
        // coins by video, and restore purchases.
        static void CoinShop(BuyCoinController coins)
        {
            Transform t = coins.transform;
            // The ease-in-out curve drives the popup's scale tween; an existing curve from the
            // builder is kept.
            coins.animCurve ??= Curve();
            coins.popupBG ??= Closed("PopupBackground", t, typeof(RectTransform));
            coins.backgroundBG ??= Make("Frame", t, typeof(RectTransform));
            // The title, coin balance and every store button go under the Frame, not directly
            // under the controller.
            Transform frame = coins.backgroundBG.transform;
            coins.titleBG ??= Make("Title", frame, typeof(RectTransform));
            coins.titleText ??= Make("TitleText", frame, typeof(RectTransform));
            coins.coinItem ??= Make("CoinItem", frame, typeof(RectTransform));
            // Remove-ads and 100 coins are each a store button tied to their IAPController product
            // id; the price label on each is left for the button to fill.
            coins.buyRemoveAdsBtn ??= StoreItem("RemoveAds", frame, IAPController.GETREMOVEADS).gameObject;
            coins.buy100CoinsBtn ??= StoreItem("100Coins", frame, IAPController.GETCOIN100).gameObject;
            // The packs are built only when there is no container yet, so a builder-supplied
            // container is used with whatever packs it already holds.
            if (coins.buyCoinsContainer == null)
            {
                coins.buyCoinsContainer = Make("Packs", frame, typeof(RectTransform));
                string[] packs = { IAPController.GETCOIN320, IAPController.GETCOIN680, IAPController.GETCOIN1200,
                                   IAPController.GETCOIN2500, IAPController.GETCOIN6500 };
                int[] amounts = { IAPController.COIN320, IAPController.COIN680, IAPController.COIN1200,
                                  IAPController.COIN2500, IAPController.COIN6500 };
                // packs and amounts are parallel arrays: index i pairs a product id with its coin
                // amount, and the amount names the button, so a pack of N coins is called
                // "NCoins".
                for (int i = 0; i < packs.Length; i++)
                {
                    ItemButtonController pack = StoreItem(amounts[i] + "Coins", coins.buyCoinsContainer.transform, packs[i]);
                    var item = pack.gameObject.AddComponent<BuyCoinItem>();
                    // Each pack also gets a BuyCoinItem whose buyCoinBtn is an animated child
                    // called Button, made in addition to the store button's own Button.
                    item.buyCoinBtn = Make("Button", pack.transform, typeof(RectTransform), typeof(Animator));
                }
            }
            coins.watchVideoBtn ??= Make("WatchVideo", frame, typeof(RectTransform), typeof(Image), typeof(Button), typeof(WatchVideoCheker)).GetComponent<Button>();
            coins.watchVideoCoinsTxt ??= Label("Coins", coins.watchVideoBtn.transform);
            // Restore purchases: it refreshes the shop's item buttons.
            coins.gameObject.AddComponent<GetCoinHandler>().itemButtonList = new System.Collections.Generic.List<ItemButtonController>(coins.GetComponentsInChildren<ItemButtonController>(true));
        }

        // A store button: its product and the price label it fills in.
        static ItemButtonController StoreItem(string name, Transform parent, string product)
        {
            // The product id is set on the button, and the name label shows the same string as the
            // object's name.
            var item = Make(name, parent, typeof(RectTransform), typeof(Button), typeof(ItemButtonController)).GetComponent<ItemButtonController>();
            item.itemID = product;
            item.textItemName = Label("Name", item.transform);
            item.textItemName.text = name;
            item.textItemPrice = Label("Price", item.transform);
            return item;
        }

        static void ClaimCoins(ClaimCoinPopupController claim)
        {
            Transform t = claim.transform;
            claim.animCurve ??= Curve();
            claim.coinNumberTxt ??= Label("Amount", t);
            claim.coinEffect ??= Closed("CoinEffect", t, typeof(RectTransform));
            claim.coinEffectTarget ??= Make("CoinEffectTarget", t, typeof(RectTransform)).transform;
            // The claim backdrop is made beside the popup, under its parent, not inside it.
            claim.backgroundBG ??= Closed("ClaimBackground", t.parent, typeof(RectTransform));
        }

        static void DoubleCoins(DoubleCoinPopupController twice)
        {
            Transform t = twice.transform;
            twice.animCurve ??= Curve();
            twice.contentTxt ??= Label("Content", t);
            twice.txtNumGift ??= Label("Reward", t);
            twice.txtDoubleNumGift ??= Label("DoubleReward", t);
            twice.imgGift ??= Picture("RewardIcon", t);
            twice.imgDoubleGift ??= Picture("DoubleRewardIcon", t);
            twice.coinEffect ??= Closed("CoinEffect", t, typeof(RectTransform));
            twice.coinEffectTarget ??= Make("CoinEffectTarget", t, typeof(RectTransform)).transform;
            // As with the claim popup, the double-reward backdrop goes under the popup's parent.
            twice.backgroundBG ??= Closed("DoubleBackground", t.parent, typeof(RectTransform));
        }

        // The aim booster offer in game: for coins or by video, and its close button.
        internal static void AimBooster(GiftController offer)
        {
            // The gift popup comes first because t, its transform, holds the booster picture, the
            // close button and both buy buttons.
            offer.giftPopup ??= Closed("AimBoosterGift", offer.transform, typeof(RectTransform));
            Transform t = offer.giftPopup.transform;
            offer.bg ??= Closed("Background", offer.transform, typeof(RectTransform));
            offer.btnEnableGiftClick ??= Make("GiftButton", offer.transform, typeof(RectTransform), typeof(Button));
            offer.btnDisableGiftClick ??= Make("GiftButtonOff", offer.transform, typeof(RectTransform), typeof(Button));
            offer.animCurve ??= Curve();
            offer.imgBooster ??= Picture("Booster", t).gameObject;
            offer.closeBtn ??= Make("Close", t, typeof(RectTransform), typeof(Button));
            // Each buy button is built together with its child: the coin button's price label is
            // typed as the aim booster price, and the video button's checker is set for the aim
            // booster.
            if (offer.btnCoin == null)
            {
                offer.btnCoin = Make("BuyWithCoins", t, typeof(RectTransform), typeof(Image), typeof(Button));
                Make("Price", offer.btnCoin.transform, typeof(RectTransform), typeof(Text), typeof(PriceItem)).GetComponent<PriceItem>().type = PriceItem.PRICEITEMTYPE.BUYAIMBOOSTER;
            }
            if (offer.btnVideo == null)
            {
                offer.btnVideo = Make("WatchVideo", t, typeof(RectTransform), typeof(Image), typeof(Button));
                offer.btnVideo.AddComponent<WatchVideoCheker>().video_for = WatchVideoCheker.VIDEO_FOR.NEED_ABOOSTER;
            }
        }

        // More hearts: the time to the next life, refill with coins, a life by video.
        internal static void MoreHearts(MoreHeartPopupController hearts)
        {
            Transform t = hearts.transform;
            hearts.animCurve ??= Curve();
            hearts.backgroundBG ??= Closed("Background", t, typeof(RectTransform));
            // The two heart sprites only need names; they are plain new Sprites and carry no
            // image.
            hearts.iconHeartAvailable ??= new Sprite { name = "HeartAvailable" };
            hearts.iconHeartNotAvailable ??= new Sprite { name = "HeartNotAvailable" };
            hearts.timeRemaining ??= Label("TimeLeft", t);
            hearts.heartCount ??= Label("Hearts", t);
            hearts.buyHeartBtn ??= Make("Refill", t, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            // The refill price label is a child of the refill button, so the button must exist
            // first.
            hearts.fillHeartPrice ??= Label("Price", hearts.buyHeartBtn.transform);
            hearts.iconHeartWatchVideo ??= Picture("VideoHeart", t);
            hearts.watchVideoBtn ??= Make("WatchVideo", t, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            hearts.heartWatchVideoTxt ??= Label("Text", hearts.watchVideoBtn.transform);
            // These two texts are set on every call, so they overwrite any text on a label the
            // builder supplied.
            hearts.heartWatchVideoTxt.text = "+1";
            hearts.videoNotAvailable ??= Label("NoVideo", t);
            hearts.videoNotAvailable.text = "No video";
        }

        // Hearts from the store: five to seven lives until bought, then unlimited lives.
        internal static void BuyHearts(BuyHeartPopupController hearts)
        {
            Transform t = hearts.transform;
            hearts.animCurve ??= Curve();
            hearts.backgroundBG ??= Closed("Background", t, typeof(RectTransform));
            hearts.expandHeartItem ??= HeartItem("ExpandHearts", t, IAPController.EXPANDLIVES);
            hearts.maxHeartItem ??= HeartItem("UnlimitedHearts", t, IAPController.UNLIMITEDLIVESALLTIME);
        }

        static GameObject HeartItem(string name, Transform parent, string product)
        {
            var item = Make(name, parent, typeof(RectTransform), typeof(Button), typeof(BuyHeartItemController)).GetComponent<BuyHeartItemController>();
            item.itemID = product;
            item.priceTxt = Label("Price", item.transform);
            return item.gameObject;
        }

        // The daily gift calendar: one cell a day made from the prefab, the countdown while
        // nothing is ready, the reminder switch and the hand at the gift to claim.
        internal static void DailyGift(DailyGiftPopupController daily)
        {
            Transform t = daily.transform;
            daily.animCurve ??= Curve();
            daily.backgroundBG ??= Closed("Background", t, typeof(RectTransform));
            daily.countdownTimeObj ??= Make("Countdown", t, typeof(RectTransform));
            daily.timeCountdownTxt ??= Label("Time", daily.countdownTimeObj.transform);
            daily.notificationToggle ??= Make("Reminder", t, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
            daily.handObj ??= Closed("Hand", t, typeof(RectTransform)).transform;
            // The day list is a ScrollRect whose content is a Content child; contrainerList
            // defaults to that content so new day cells go inside the scroll area.
            daily.listItems ??= Make("Days", t, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
            daily.listItems.content ??= Make("Content", daily.listItems.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            daily.contrainerList ??= daily.listItems.content;
            // The day cell prefab is made only when none was given; each day of the calendar is
            // instantiated from it.
            daily.dailyGiftUIPrefab ??= StubEngine.Prefab("Day", day =>
            {
                day.AddComponent<RectTransform>();
                var cell = day.AddComponent<DailyGiftItemUI>();
                cell.dayTxt = Label("Day", day.transform);
                cell.dayImg = Picture("DayImage", day.transform);
                cell.giftImg = Picture("GiftIcon", day.transform);
                cell.giftNumber = Label("Amount", day.transform);
                // giftStatus is indexed by the cell's state, in the order Claim (with a button),
                // Received, Next.
                cell.giftStatus = new[]
                {
                    Make("Claim", day.transform, typeof(RectTransform), typeof(Button)),
                    Make("Received", day.transform, typeof(RectTransform)),
                    Make("Next", day.transform, typeof(RectTransform))
                };
                cell.verticalBar = Picture("Bar", day.transform);
                // Three day sprites named Day0 to Day2 and two bar sprites named Bar0 and Bar1;
                // the cell picks among them by index.
                cell.daySprs = Sprites("Day", 3);
                cell.unknowGift = new Sprite { name = "UnknownGift" };
                cell.verticalBars = Sprites("Bar", 2);
            });
        }

        // The lucky wheel: six slots, the free and video spin buttons, the countdown to the next
        // free spin, the reminder switch and the hand.
        internal static void Wheel(FortuneWheelManager wheel)
        {
            Transform t = wheel.transform;
            // Border and turn-button sprite arrays with fewer than two entries are replaced whole,
            // so a one-entry array becomes two fresh sprites.
            if (wheel.wheelCircleBorderSpr == null || wheel.wheelCircleBorderSpr.Length < 2)
                wheel.wheelCircleBorderSpr = Sprites("WheelBorder", 2);
            if (wheel.turnBtnSpr == null || wheel.turnBtnSpr.Length < 2)
                wheel.turnBtnSpr = Sprites("TurnButton", 2);
            wheel.turnButton ??= Make("Turn", t, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            wheel.turnButtonVideo ??= Make("TurnByVideo", t, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            wheel.homeButton ??= Make("Close", t, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            wheel.circle ??= Make("Circle", t, typeof(RectTransform));
            wheel.wheelCircleBorder ??= Picture("Border", t);
            wheel.nextSpinTimeTxt ??= Label("NextSpin", t);
            wheel.notificationToggle ??= Make("Reminder", t, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
            wheel.hand ??= Closed("Hand", t, typeof(RectTransform));
            // The six slots are built only when the list is null or empty; a list that already has
            // any slot is kept as it is.
            if (wheel.wheelGifts == null || wheel.wheelGifts.Count == 0)
            {
                wheel.wheelGifts = new System.Collections.Generic.List<WheelGiftItemUI>();
                for (int i = 0; i < 6; i++)
                {
                    // Slots go under the rotating circle, named Slot1 to Slot6, each with an Icon
                    // picture and an Amount label.
                    var slot = Make("Slot" + (i + 1), wheel.circle.transform, typeof(RectTransform), typeof(WheelGiftItemUI)).GetComponent<WheelGiftItemUI>();
                    slot.giftImage = Picture("Icon", slot.transform);
                    slot.giftNumber = Label("Amount", slot.transform);
                    wheel.wheelGifts.Add(slot);
                }
            }
        }

        // The quests: three slots (completed, in progress, waiting for the next quest) and the
        // hand at a quest to claim.
        internal static void Quests(QuestController quests)
        {
            Transform t = quests.transform;
            quests.animCurve ??= Curve();
            quests.popupBG ??= Closed("PopupBackground", t, typeof(RectTransform));
            quests.backgroundBG ??= Make("Frame", t, typeof(RectTransform));
            quests.titleBG ??= Make("Title", quests.backgroundBG.transform, typeof(RectTransform));
            quests.titleText ??= Make("TitleText", quests.backgroundBG.transform, typeof(RectTransform));
            quests.loadingTxt ??= Make("Loading", quests.backgroundBG.transform, typeof(RectTransform));
            quests.handObj ??= Closed("Hand", t, typeof(RectTransform)).transform;
            // Fewer than six bubble icons means the whole array is replaced by QuestBubble0 to
            // QuestBubble5.
            if (quests.questBubbleIcons == null || quests.questBubbleIcons.Length < 6)
                quests.questBubbleIcons = Sprites("QuestBubble", 6);
            // The three quest slots are rebuilt when the container or the items are missing; an
            // existing container is reused and gets three new items.
            if (quests.questItemsContainer == null || quests.questItems == null || quests.questItems.Length == 0)
            {
                quests.questItemsContainer ??= Make("Items", quests.backgroundBG.transform, typeof(RectTransform));
                quests.questItems = new QuestItem[3];
                for (int i = 0; i < 3; i++)
                    quests.questItems[i] = Quest("Quest" + (i + 1), quests.questItemsContainer.transform);
            }
        }

        static QuestItem Quest(string name, Transform parent)
        {
            var quest = Make(name, parent, typeof(RectTransform), typeof(QuestItem)).GetComponent<QuestItem>();
            Transform t = quest.transform;
            quest.questTitle = Make("Title", t, typeof(RectTransform));
            quest.questTitleTxt = Label("Text", quest.questTitle.transform);
            quest.questTarget = Make("Target", t, typeof(RectTransform));
            quest.questBubbleImg = Picture("Bubble", quest.questTarget.transform);
            quest.currentFill = Picture("Progress", quest.questTarget.transform);
            quest.currentTxt = Label("Count", quest.questTarget.transform);
            quest.questGift = Make("Gift", t, typeof(RectTransform));
            quest.rewardBubbleImg = Picture("Icon", quest.questGift.transform);
            quest.rewardNumberTxt = Label("Amount", quest.questGift.transform);
            quest.giftBtn = Make("Button", t, typeof(RectTransform), typeof(Button));
            quest.buttonAcceptTxt = Label("Text", quest.giftBtn.transform);
            quest.waitingTitle = Make("Waiting", t, typeof(RectTransform));
            quest.waitingTime = Make("WaitingTime", t, typeof(RectTransform));
            quest.waitingTimeTxt = Label("Time", quest.waitingTime.transform);
            // Each quest slot starts hidden.
            quest.gameObject.SetActive(false);
            return quest;
        }

        // The potions: four to brew (red, yellow, blue, star collectors), the one brewing with its
        // time, speed-up and claim, the balance, and the not-enough offer.
        internal static void Potions(PotionController potions)
        {
            Transform t = potions.transform;
            potions.animCurve ??= Curve();
            // Reward sprites are replaced whole when there are fewer than six.
            if (potions.rewards == null || potions.rewards.Length < 6)
                potions.rewards = Sprites("PotionReward", 6);
            potions.popupBG ??= Closed("PopupBackground", t, typeof(RectTransform));
            potions.backgroundBG ??= Make("Frame", t, typeof(RectTransform));
            // A Frame supplied by the builder may lack a RectTransform, so one is added before
            // children are parented to it.
            if (potions.backgroundBG.GetComponent<RectTransform>() == null)
                potions.backgroundBG.AddComponent<RectTransform>();
            Transform frame = potions.backgroundBG.transform;
            potions.titleBG ??= Make("Title", frame, typeof(RectTransform));
            potions.titleText ??= Make("TitleText", frame, typeof(RectTransform));
            potions.blanceBtn ??= Make("Balance", frame, typeof(RectTransform), typeof(Button));
            potions.loadingTxt ??= Closed("Loading", frame, typeof(RectTransform));
            potions.currentPotion ??= Make("Current", frame, typeof(RectTransform));
            Transform current = potions.currentPotion.transform;
            potions.nothing ??= Make("Nothing", current, typeof(RectTransform));
            potions.potionInProgress ??= Brewing("Brewing", current, false).gameObject;
            // The current potion's gift, time and claim button are taken from the brewing panel's
            // PotionInProgress, so potionInProgress must carry that script.
            potions.currentPotionGift ??= potions.potionInProgress.GetComponent<PotionInProgress>().rewardIcon.gameObject;
            potions.currentPotionTime ??= potions.potionInProgress.GetComponent<PotionInProgress>().timeDisplay.gameObject;
            potions.currentPotionBtn ??= potions.potionInProgress.GetComponent<PotionInProgress>().btnClaim;
            if (potions.potionItemsContainer == null || potions.potionItems == null || potions.potionItems.Length < 4)
            {
                potions.potionItemsContainer ??= Make("Potions", frame, typeof(RectTransform));
                // The four potions are made in Red, Yellow, Blue, Star order, and potionItems is
                // indexed in that order.
                string[] kinds = { "Red", "Yellow", "Blue", "Star" };
                potions.potionItems = new PotionItem[kinds.Length];
                for (int i = 0; i < kinds.Length; i++)
                    potions.potionItems[i] = Potion(kinds[i], potions.potionItemsContainer.transform);
            }
            if (potions.balancePopup == null || potions.itemsCount == null || potions.itemsCount.Length < 4)
            {
                potions.balancePopup ??= Closed("BalancePopup", t, typeof(RectTransform));
                // The balance labels use a different order, Blue, Red, Yellow, Star: itemsCount[0]
                // is the blue count and itemsCount[1] the red.
                string[] collected = { "Blue", "Red", "Yellow", "Star" };
                potions.itemsCount = new Text[collected.Length];
                for (int i = 0; i < collected.Length; i++)
                    potions.itemsCount[i] = Label(collected[i], potions.balancePopup.transform);
            }
            potions.waitingPopup ??= Closed("Waiting", t, typeof(RectTransform));
            potions.connectFailPopup ??= Closed("ConnectFailed", t, typeof(RectTransform));
            // A second brewing panel, made closed, is the popup shown for a potion already in
            // work.
            potions.potionInWorkingPopup ??= Brewing("InWorking", t, true).gameObject;
            // The not-enough offer is built with its buttons and lack labels only when missing;
            // the shortfall's own buttons fill the controller's fields unless those are already
            // set.
            if (potions.notEnoughBubbles == null)
            {
                PotionInProgress shortfall = Shortfall(t);
                potions.notEnoughBubbles = shortfall.gameObject;
                potions.btnWatchVideosNEB ??= shortfall.btnWatchVideo;
                potions.btnBuysNED ??= shortfall.btnBuy;
                potions.lackAmount ??= Label("Lack", shortfall.transform);
                potions.lackItem ??= Picture("LackItem", shortfall.transform);
            }
        }

        // The not-enough offer: the potion's reward, the bubbles lacking, and the shortfall bought
        // by video or coins (the label is the buttons' first child). It carries the brewing
        // panel's script for the reward, so its other parts are there, closed.
        static PotionInProgress Shortfall(Transform parent)
        {
            // The panel starts closed and is shown only when bubbles are lacking.
            GameObject panel = Closed("NotEnough", parent, typeof(RectTransform));
            var shortfall = panel.AddComponent<PotionInProgress>();
            Transform t = panel.transform;
            shortfall.rewardIcon = Picture("RewardIcon", t);
            shortfall.rewardNumber = Label("Reward", t);
            shortfall.btnWatchVideo = Make("WatchVideo", t, typeof(RectTransform), typeof(Button));
            Label("Text", shortfall.btnWatchVideo.transform).text = "Watch";
            shortfall.btnBuy = Make("Buy", t, typeof(RectTransform), typeof(Button));
            Label("Text", shortfall.btnBuy.transform).text = "Buy";
            GameObject unused = Closed("Brewing", t, typeof(RectTransform));
            // The brewing fields the offer does not use all point at one label inside the hidden
            // Brewing child, so the script has something to write to.
            shortfall.title = shortfall.description = shortfall.tileText = shortfall.timeDisplay = Label("Text", unused.transform);
            shortfall.progressBar = Picture("Progress", unused.transform);
            // Claim button and claim hand are the same hidden object here.
            shortfall.btnClaim = shortfall.handClaim = unused;
            return shortfall;
        }

        static PotionItem Potion(string name, Transform parent)
        {
            // One potion to brew: its button, the bubbles needed with their icon, the brew time,
            // the reward with its icon, and a hand that starts closed.
            var potion = Make(name, parent, typeof(RectTransform), typeof(PotionItem)).GetComponent<PotionItem>();
            Transform t = potion.transform;
            potion.potionBtn = Make("Button", t, typeof(RectTransform), typeof(Button));
            potion.Amount = Label("Needed", t);
            potion.collectItem = Picture("Collect", t);
            potion.time = Label("Time", t);
            potion.giftItem = Picture("RewardIcon", t);
            potion.gift = Label("Reward", t);
            potion.hand = Closed("Hand", t, typeof(RectTransform));
            return potion;
        }

        // A brewing potion's panel: its reward, time left and progress, "Finish" by video or coins
        // (the label is the buttons' first child), and Claim when ready.
        static PotionInProgress Brewing(string name, Transform parent, bool closed)
        {
            GameObject panel = Make(name, parent, typeof(RectTransform));
            // Only the in-work popup passes true; the panel inside Current is left active.
            if (closed)
                panel.SetActive(false);
            var brewing = panel.AddComponent<PotionInProgress>();
            Transform t = panel.transform;
            brewing.title = Label("Title", t);
            brewing.description = Label("Description", t);
            // tileText shares the title label, so writing to either changes the same text.
            brewing.tileText = brewing.title;
            brewing.rewardIcon = Picture("RewardIcon", t);
            brewing.rewardNumber = Label("Reward", t);
            brewing.progressBar = Picture("Progress", t);
            brewing.timeDisplay = Label("Time", t);
            brewing.btnWatchVideo = Make("WatchVideo", t, typeof(RectTransform), typeof(Button));
            // The labels under Watch and Buy get no text here; the script fills them in as the
            // buttons' first child.
            Label("Text", brewing.btnWatchVideo.transform);
            brewing.btnBuy = Make("Buy", t, typeof(RectTransform), typeof(Button));
            Label("Text", brewing.btnBuy.transform);
            brewing.btnClaim = Make("Claim", t, typeof(RectTransform), typeof(Button));
            brewing.handClaim = Closed("Hand", t, typeof(RectTransform));
            return brewing;
        }

        // The free coins: the balance, and the items that grow in one after another: coins by video,
        // rate for coins while the rating pays (isRateAvaileble), and the publisher's apps to install
        // for coins, made from the prefab when the items open.
        internal static void FreeCoins(GetFreeCoinController free)
        {
            Transform t = free.transform;
            // Unlike the other popups, every field is assigned outright, so anything already set
            // on the controller is replaced.
            free.animCurve = Curve();
            free.popupBG = Closed("PopupBackground", t, typeof(RectTransform));
            free.backgroundBG = Make("Frame", t, typeof(RectTransform));
            Transform frame = free.backgroundBG.transform;
            free.titleBG = Make("Title", frame, typeof(RectTransform));
            free.titleText = Make("TitleText", frame, typeof(RectTransform));
            free.coinItem = Make("CoinItem", frame, typeof(RectTransform));
            // The balance is a CoinLabel on a Text under CoinItem; no field keeps it.
            Make("Coins", free.coinItem.transform, typeof(RectTransform), typeof(Text), typeof(CoinLabel));
            free.freeCoinsContainer = Make("Items", frame, typeof(RectTransform));
            // The Video item's button gets a WatchVideoCheker, so it is shown or hidden by video
            // availability.
            FreeCoinItem("Video", free.freeCoinsContainer.transform).AddComponent<WatchVideoCheker>();
            // FreeCoinItem returns the button, so its parent is the Rate item itself; that item is
            // shown only while PelneVia.pelneVia.isRateAvaileble() returns true at build time.
            FreeCoinItem("Rate", free.freeCoinsContainer.transform).transform.parent.gameObject.SetActive(PelneVia.pelneVia.isRateAvaileble());
            var install = Make("InstallApps", free.freeCoinsContainer.transform, typeof(RectTransform), typeof(InstallAppController)).GetComponent<InstallAppController>();
            install.ListParent = Make("List", install.transform, typeof(RectTransform)).transform;
            // Install items are made from this prefab under ListParent once the items open; each
            // needs an icon, a loading marker, a name, a description, a coin label and an Install
            // button.
            install.ItemPrefab = StubEngine.Prefab("InstallApp", app =>
            {
                app.AddComponent<RectTransform>();
                var item = app.AddComponent<InstallAppItem>();
                item.icon = Picture("Icon", app.transform);
                item.Loading = Make("Loading", app.transform, typeof(RectTransform));
                item.appname = Label("Name", app.transform);
                item.description = Label("Description", app.transform);
                item.coin = Label("Coins", app.transform);
                item.GetButton = Make("Install", app.transform, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
            });
        }

        // A free-coins item; its button is returned.
        static GameObject FreeCoinItem(string name, Transform parent)
        {
            var item = Make(name, parent, typeof(RectTransform), typeof(GetFreeCoinItem)).GetComponent<GetFreeCoinItem>();
            // The assignment both stores the button on the item and returns it.
            return item.freeCoinBtn = Make("Button", item.transform, typeof(RectTransform), typeof(Image), typeof(Button));
        }

        // The timed sale-off offer: its picture, countdown and price.
        internal static void SaleOff(SaleOffPopupController sale)
        {
            Transform t = sale.transform;
            sale.animCurve ??= Curve();
            sale.backgroundBG ??= Closed("Background", t, typeof(RectTransform));
            sale.saleOffPopupBG ??= Picture("Picture", t);
            sale.saleOffTime ??= Label("Time", t);
            // The Buy button is made inline with no field of its own; only its Price label is
            // kept.
            sale.saleOffBtnTxt ??= Label("Price", Make("Buy", t, typeof(RectTransform), typeof(Button)).transform);
        }

        // The rating prompt: the stars, and the feedback form it turns into below five stars.
        internal static void Rating(RatingGameController rating)
        {
            Transform t = rating.transform;
            rating.ratingPopup ??= Make("Stars", t, typeof(RectTransform));
            // The feedback form starts closed and the star prompt open; the backdrop goes under
            // the controller's parent.
            rating.feedBackPopup ??= Closed("Feedback", t, typeof(RectTransform));
            rating.background ??= Closed("Background", t.parent, typeof(RectTransform));
        }

        // The potion and quest tutorials: one step a tap (potion: open, brew, claim; quest: open,
        // claim), each a prefab shown over the map with the hand at its button.
        internal static void Tutorials(MapTutorialController tutorial)
        {
            // Steps and hand positions are set together, only when there are no steps, so step i
            // pairs with position i: three potion steps, three positions.
            if (tutorial.potionTutorialSteps == null || tutorial.potionTutorialSteps.Length == 0)
            {
                tutorial.potionTutorialSteps = Steps("PotionStep", 3);
                tutorial.handPotionTutPositions = new[] { new Vector2(-200f, -500f), new Vector2(0f, -100f), new Vector2(0f, -300f) };
            }
            if (tutorial.questTutorialSteps == null || tutorial.questTutorialSteps.Length == 0)
            {
                // Two quest steps pair with two hand positions, in the order open, claim.
                tutorial.questTutorialSteps = Steps("QuestStep", 2);
                tutorial.handQuestTutPositions = new[] { new Vector2(200f, -500f), new Vector2(150f, 200f) };
            }
        }

        static GameObject[] Steps(string name, int count)
        {
            var steps = new GameObject[count];
            for (int i = 0; i < count; i++)
                steps[i] = StubEngine.Prefab(name + (i + 1), step => step.AddComponent<RectTransform>());
            return steps;
        }

        internal static AnimationCurve Curve()
        {
            // EaseInOut runs from 0 at time 0 to 1 at time 1 with flat ends, so a tween starts and
            // ends slowly; by symmetry it gives 0.5 at time 0.5.
            return AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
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
