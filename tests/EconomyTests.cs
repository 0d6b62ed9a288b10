// Coins, lives and the map's features through the player's scenes: the coin shop, the store and
// restore, the free coins, booster combos, hearts, the daily gift, the lucky wheel, quests, potions, the sale-off
// offer, gift boxes and level rewards, and the rating prompt; then the rules they rest on. Times move as the game stores them: the stamps in PlayerPrefs
// are set back, as if the time had passed with the game closed, and the game is started again.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static GameRun;

public class EconomyTests
{
    /// <summary>
    /// Shorthand for the map's static controller. The tests read it only after Visit or OnMap has
    /// loaded the map.
    /// </summary>
    static LevelSelectController Map { get { return LevelSelectController._instance; } }

    /// <summary>
    /// The balance as stored, read from PlayerPrefs. It shows a grant as soon as the grant is
    /// saved, and 0 if the key was never written.
    /// </summary>
    static int Coins { get { return PlayerPrefs.GetInt("Coin", 0); } }

    // Coins in the wallet of a player past the first start (which empties it).
    static void Wallet(int coins)
    {
        PlayerPrefs.SetInt("FirstBonusCoin", 1);
        PlayerPrefs.SetInt("Coin", coins);
    }

    // Play on Home: the map (visited before, so its first-visit scroll does not run) with the popup it opened by
    // itself, if any.
    static string Visit(GameRun run)
    {
        PlayerPrefs.SetInt("Chapter_0", 1);
        // Two seconds after Play gives the map time to open, together with any popup it opens by
        // itself, before the dump.
        return run.Run("call VGAdsController.Play", "wait 2", "show");
    }

    // The map with the lucky wheel it opens by itself (its free spin is due) closed.
    static string OnMap(GameRun run)
    {
        Visit(run);
        // Callers count on a free spin being due, so the wheel must be the popup the session
        // opened. If another popup took the session, this fails before the close call is made.
        Assert.Equal(PopupSessionType.LuckyWheel, PopupSessionManager.currOpenPopupType);
        return run.Run("call LevelSelectController.CloseLuckyWheelPage", "wait 1", "show");
    }

    // The gift box from its start: it comes in, a tap opens it, each tap shows the next reward, the last one closes it.
    static string OpenBox(GameRun run, int rewards)
    {
        // 1.5 s for the box to arrive, a tap at the screen centre to open it, and 1.5 s for the
        // first reward, which goes into the dump.
        run.Run("wait 1.5", "touch 360 640", "wait 1.5");
        string shown = run.Run("show");
        // The loop runs rewards − 1 times. With 2 rewards it taps once more and appends the second
        // reward, and with 1 it adds nothing.
        for (int i = 1; i < rewards; i++)
            shown += run.Run("touch 360 640", "wait 0.5", "show");
        // The last tap closes the box. The 3.5 s lets it leave, so the caller's next step starts
        // with no box on screen.
        run.Run("touch 360 640", "wait 3.5");
        return shown;
    }

    // ---- coins ----

    [Fact]
    public void TheBalanceShowsAndTheShopSellsThroughTheStoreWhichGrantsNothingUnpaid()
    {
        var run = Boot();
        Wallet(250);
        // The 250 is written before the map loads, so the shop label must show the stored balance.
        Assert.Contains("Shop/Coins \"250\"", OnMap(run));

        string shop = run.Run("call CartController.OpenBuyCoinPopup", "wait 1", "show");
        Assert.Contains("BuyCoin/Frame/RemoveAds/Price \"$1.99\"", shop);
        Assert.Contains("BuyCoin/Frame/Packs/320Coins/Price \"$2.99\"", shop);
        Assert.Contains("BuyCoin/Frame/WatchVideo/Coins \"1\"", shop);

        // Both buys go to the store, which answers each unpaid. Logged returns the log these steps
        // produce.
        string log = Logged(run, "call ItemButtonController[1].Purchase", "call ItemButtonController[2].Purchase", "wait 2");
        Assert.Contains("purchase answered unpaid: " + IAPController.GETREMOVEADS, log);
        Assert.Contains("purchase answered unpaid: " + IAPController.GETCOIN320, log);
        // An unpaid answer must leave the wallet and the remove-ads flag unchanged, and the shop
        // stays open.
        Assert.Equal(250, Coins);
        Assert.Equal(0, PlayerPrefs.GetInt("Purchased", 0));
        Assert.True(Map.shop.buyCoinController.gameObject.activeSelf);
    }

    // The free-coin button's popup, with the publisher's install offers (its server folder, and the config giving
    // their coins): Install pays once an app.
    [Fact]
    public void TheFreeCoinsPopupOffersAVideoAndTheAppsToInstallEachPayingOnce()
    {
        // Remote config sets 50 coins per install, and WEB_SERVERS_FOLDER points the app list at
        // the local stub folder. Both settings apply only inside the lambda.
        WithRemoteConfig("{\"number_coin_install_app\": 50}", () => With("WEB_SERVERS_FOLDER", Path.Combine("stubs", "web"), () =>
        {
            var run = Boot();
            Assert.Contains("Canvas/FreeCoinButton", OnMap(run));
            string popup = run.Run("call GetFreeCoinController.OpenFreeCoinPopup", "wait 2", "show");
            Assert.Contains("FreeCoins/Frame/Items/Video/Button", popup);
            Assert.DoesNotContain("Video/Button (disabled)", popup);
            Assert.Contains("List/InstallApp(Clone)/Name \"Sample Chess\"", popup);

            // Installing pays the 50 at once, shows it on the coin item, and disables that app's
            // Install button.
            string paid = run.Run("call InstallAppItem[1].InstallNow", "wait 1", "show");
            Assert.Equal(50, Coins);
            Assert.Contains("CoinItem/Coins \"50\"", paid);
            Assert.Contains("InstallApp(Clone)/Install (disabled)", paid);
            // The relaunch keeps the stored state. The installed app must be gone from the list,
            // with the next app in its place.
            string next = Relaunch(() => { }).Run("call VGAdsController.Play", "wait 2", "call GetFreeCoinController.OpenFreeCoinPopup", "wait 2", "show");
            Assert.DoesNotContain("Sample Chess", next);
            Assert.Contains("InstallApp(Clone)/Name \"Sample Cards\"", next);
        }));
    }

    // Its close, a handler that returns its time, is tapped as any other; a purchase still cannot be called.
    [Fact]
    public void TheFreeCoinsPopupClosesWithItsBackground()
    {
        var run = Boot();
        OnMap(run);
        Assert.Contains("Canvas/FreeCoins/Frame", run.Run("call GetFreeCoinController.OpenFreeCoinPopup", "wait 2", "show"));
        // Closing through the controller must remove the whole FreeCoins canvas.
        Assert.DoesNotContain("Canvas/FreeCoins", run.Run("call GetFreeCoinController.CloseFreeCoinPopup", "wait 2", "show"));

        // With no IAPController active, the purchase call only logs, and the wallet stays 0.
        Assert.Contains("no active IAPController", Logged(run, "call IAPController.PurchaseItem " + IAPController.GETCOIN320, "wait 1"));
        Assert.Equal(0, Coins);
    }

    // The screen hears back and redraws its items (a price label gone stale comes back).
    [Fact]
    public void RestoreOnTheCoinShopAsksTheStoreAndTheScreenHearsBack()
    {
        var run = Boot();
        OnMap(run);
        run.Run("call CartController.OpenBuyCoinPopup", "wait 1");
        var removeAds = Map.shop.buyCoinController.buyRemoveAdsBtn.GetComponent<ItemButtonController>();
        // The price label is blanked on the main thread. Only the restore reply redrawing the
        // items brings back $1.99.
        StubEngine.RunOnMain(() => removeAds.textItemPrice.text = "");

        string log = Logged(run, "call GetCoinHandler.Button_RestoreTransactions", "wait 1");
        Assert.Contains("[iap] restore asked: nothing restored", log);
        Assert.Equal("$1.99", removeAds.textItemPrice.text);
    }

    [Fact]
    public void ABoosterComboCostsItsPriceForItsCountAndTooFewCoinsOpenTheShop()
    {
        var run = Boot();
        // Level 19 completed and every booster's unlock notice seen make the dialog offer all five
        // boosters.
        PlayerPrefs.SetInt("Max_Level_Complete", 19);
        PlayerPrefs.SetString("unlock_booster_notice", "{\"lava\":1,\"fairy\":1,\"rainbow\":1,\"extra_bubble_10\":1,\"fire\":1}");
        Wallet(790);
        OnMap(run);
        string popup = run.Run("call SelectLevel[1].OnLevelClick", "wait 1", "call BoosterItem[1].OnClickBTN", "wait 1", "show");
        Assert.Equal(CoinManager.BoosterType.LAVA, Map.boosters[0].type);
        Assert.Contains("BuyBooster/Combo1/Count \"x 3\"", popup);
        Assert.Contains("BuyBooster/Combo3/Price \"750\"", popup);

        // Prices traced from the balances: 790 − 90 = 700 for one lava, 700 − 490 = 210 for the ×9
        // combo (lava 10), and 210 − 210 = 0 for fairy ×3.
        run.Run("call CartController.BuyBooster", "wait 1");                   // one, at its own price
        Assert.Equal(700, Coins);
        Assert.Equal(1, PlayerPrefs.GetInt("Lava"));
        run.Run("call BuyBoosterController.BuyComboX9", "wait 1");
        Assert.Equal(210, Coins);
        Assert.Equal(1 + 9, PlayerPrefs.GetInt("Lava"));
        run.Run("call BoosterItem[2].OnClickBTN", "call BuyBoosterController.BuyComboX3", "wait 1");
        Assert.Equal(0, Coins);
        Assert.Equal(3, PlayerPrefs.GetInt("Fairy"));

        // With 0 coins, the ×3 combo of the third booster grants nothing and opens the coin shop.
        run.Run("call BoosterItem[3].OnClickBTN", "call BuyBoosterController.BuyComboX3", "wait 1");
        Assert.Equal(0, PlayerPrefs.GetInt("10ExtralBubbles"));
        Assert.True(Map.shop.buyCoinController.gameObject.activeSelf);
    }

    [Fact]
    public void InGameTheBalanceShowsAndTheAimBoosterCostsItsCoinsOrOpensTheShop()
    {
        // The extra PlayerPrefs pairs put 90 coins in the wallet before the level starts.
        var run = Play.Level(2, ("FirstBonusCoin", 1), ("Coin", 90));
        Assert.Contains("UI/TopBar/Coins \"90\"", run.Run("show"));

        string offer = run.Run("call GiftController.showAimBoosterPopup false", "wait 1", "show");
        Assert.Contains("AimBoosterGift/BuyWithCoins/Price \"80\"", offer);
        // The aim booster costs 80: 90 − 80 = 10. The board switches to super aim, and the gift
        // popup closes.
        run.Run("call BoosterItem[1].BuyAimBooster", "wait 1");
        Assert.Equal(10, Coins);
        Assert.True(BubbleBoard.m_instatance.isUsingSuperAim);
        Assert.False(GiftController.instance.giftPopup.activeSelf);
        Assert.Contains("UI/TopBar/Coins \"10\"", run.Run("show"));

        // With 10 left, the same purchase falls short. The balance stays, and the cart's coin shop
        // opens.
        run.Run("call CartController.reshowAimBoosterPopup", "call BoosterItem[1].BuyAimBooster", "wait 1");
        Assert.Equal(10, Coins);
        Assert.True(CartController.cartcontroller.buyCoinController.gameObject.activeSelf);
    }

    // ---- lives ----

    [Fact]
    public void LostLivesShowOnTheMapComeBackInTimeAndWithNoneLeftPlayIsRefusedTillRefilled()
    {
        var run = Boot();
        // Hearts are on, and five losses empty the lives.
        PlayerPrefs.SetInt("heart_function", 1);
        Wallet(100);
        for (int i = 0; i < 5; i++)
            StubEngine.RunOnMain(LivesManager.instance.LooseOneLife);
        // The refill stamp is set back 2400 s. The asserts fit one life per 1800 s: 2400 brings
        // one back and leaves 1200 s of the next, read from the mm:ss timer.
        Pass(LivesManager.LAST_REFILL_TIMESTAMP, 1800 + 600);
        Assert.Contains("Lives/Count \"1\"", OnMap(run));
        Assert.InRange(TimeSpan.ParseExact(Map.livesTimmerTxt.text, @"mm\:ss", null).TotalSeconds, 1190, 1200);

        // Losing that life leaves 0. Tapping a level then opens the 120-coin refill instead of the
        // play dialog.
        StubEngine.RunOnMain(LivesManager.instance.LooseOneLife);
        string refused = run.Run("wait 1", "call SelectLevel[1].OnLevelClick", "wait 1", "show");
        Assert.Contains("Lives/Count \"0\"", refused);
        Assert.Contains("MoreHearts/Refill/Price \"120\"", refused);
        Assert.False(Map.ConfirmPlayMenu.activeSelf);

        // With 100 coins the refill falls short, so the shop opens and the lives stay 0.
        run.Run("call MoreHeartPopupController.FillFullLives", "wait 1");
        Assert.True(Map.shop.buyCoinController.gameObject.activeSelf);
        Assert.Equal("0", LivesManager.instance.GetCurrentLivesMsg());

        // 130 coins cover it: 130 − 120 = 10, five lives, and the hearts popup closes.
        PlayerPrefs.SetInt("Coin", 130);
        string refilled = run.Run("call CartController.CloseBuyCoinPopup", "call MoreHeartPopupController.FillFullLives", "wait 1.5", "show");
        Assert.Equal(10, Coins);
        Assert.Contains("Lives/Count \"5\"", refilled);
        Assert.DoesNotContain("MoreHearts", refilled);
    }

    // ---- daily gift ----

    [Fact]
    public void TheDailyGiftCountsDownThenGivesOneGiftADayAndTheNextTheDayAfter()
    {
        var run = Boot();
        OnMap(run);
        string first = run.Run("call LevelSelectController.OpenDailyGiftPopup", "wait 1", "show");
        // On the first open no gift is due. A countdown from 23:29 shows, and there is no Claim
        // button.
        Assert.Contains("DailyGift/Countdown/Time \"23:29:", first);
        Assert.DoesNotContain("Day(Clone)/Claim", first);

        // 84600 s is 23.5 h. Setting the stamp that far back plus a minute makes the gift due on
        // relaunch.
        run = Relaunch(() => Pass(DailyGiftManager.LAST_DAILYGIFT_TIMESTAMP, 84600 + 60));
        Assert.Contains("Day(Clone)/Claim/Hand", Visit(run));
        // ClaimGift's output and the box's dump are joined, so +10 is found wherever it shows.
        string gift = run.Run("call DailyGiftItemUI[1].ClaimGift") + OpenBox(run, 1);
        Assert.Contains("Gift(Clone)/Amount \"+10\"", gift);
        string claimed = run.Run("show");
        Assert.Equal(10, Coins);
        Assert.Contains("DailyGift/Countdown/Time \"23:29:", claimed);
        Assert.Contains("Day(Clone)/Received", claimed);
        Assert.DoesNotContain("Day(Clone)/Claim", claimed);

        // A relaunch with no time passed must not open the daily gift by itself.
        run = Relaunch(() => { });
        Assert.DoesNotContain("Canvas/DailyGift", Visit(run));

        // Another 23.5 h on, the day index is 2. Claiming the second item adds 10 more, 20 in all.
        run = Relaunch(() => Pass(DailyGiftManager.LAST_DAILYGIFT_TIMESTAMP, 84600 + 60));
        Visit(run);
        Assert.Equal(2, DailyGiftManager.Instance.currentGiftDay);
        Assert.True(Map.dailyGiftController.dailyGiftItemsUI[1].giftStatus[0].activeSelf);
        run.Run("call DailyGiftItemUI[2].ClaimGift");
        OpenBox(run, 1);
        Assert.Equal(20, Coins);
    }

    // ---- lucky wheel ----

    [Fact]
    public void AFreeSpinGrantsTheSlotItLandsOnThenTheNextWaitsWhileVideoSpinsLastTheirCount()
    {
        var run = Boot();
        Visit(run);
        FortuneWheelManager wheel = Map.luckyWheelUIManager;
        Assert.True(wheel.turnButton.interactable);

        // The free spin turns for 4.5 s, the double-coin offer is declined, and the box then shows
        // the prize.
        run.Run("call FortuneWheelManager.TurnWheel", "wait 4.5", "call DoubleCoinPopupController.ClosePopup", "wait 1");
        OpenBox(run, 1);
        // The slot is matched against the wheel's final rotation. Example: z 300 gives (360 − 300)
        // % 360 = 60, and exactly one slot's sectorsAngle must be within 0.5 of it.
        float rest = (360f - wheel.circle.transform.eulerAngles.z) % 360f;
        WheelGiftItemUI landed = wheel.wheelGifts.Single(slot => Mathf.Abs(slot.sectorsAngle - rest) < 0.5f);
        Assert.Equal(landed.giftItem.number, Coins);
        // After the free spin the button locks, and the text counts down from just under an hour.
        Assert.False(wheel.turnButton.interactable);
        Assert.StartsWith("Next FREE\n00:59:", wheel.nextSpinTimeTxt.text);

        // Two video spins are taken. Afterwards GlobalData counts 2, the video button hides, and
        // the timer stays.
        for (int spin = 1; spin <= 2; spin++)
        {
            Assert.True(wheel.turnButtonVideo.gameObject.activeSelf);
            run.Run("call FortuneWheelManager.WatchVideo2TurnWheel", "wait 5", "call DoubleCoinPopupController.ClosePopup", "wait 1");
            OpenBox(run, 1);
        }
        Assert.Equal(2, GlobalData.numberTurnWheelByVideo);
        Assert.False(wheel.turnButtonVideo.gameObject.activeSelf);
        Assert.True(wheel.nextSpinTimeTxt.gameObject.activeInHierarchy);

        // Setting the wait stamp back 3600 s and reopening the page unlocks the free spin.
        Pass(LuckyWheelManager.CURRENT_SPIN_WAITING_TIME, 3600);
        run.Run("call LevelSelectController.CloseLuckyWheelPage", "wait 1", "call LevelSelectController.OpenLuckyWheelPage", "wait 1");
        Assert.True(wheel.turnButton.interactable);
    }

    [Fact]
    public void TheWheelLandsOnlyOnSlotsWithARate()
    {
        var run = Boot();
        // Only the 8-coin slot keeps a rate, so the free spin and the video spin must each add
        // exactly 8.
        foreach (LuckyWheelGift gift in LuckyWheelManager.Instance.luckyWheelGifts)
            gift.rate = gift.number == 8 ? 100 : 0;
        Visit(run);
        for (int spin = 0; spin < 2; spin++)
        {
            int before = Coins;
            run.Run(spin == 0 ? "call FortuneWheelManager.TurnWheel" : "call FortuneWheelManager.WatchVideo2TurnWheel", "wait 5",
                    "call DoubleCoinPopupController.ClosePopup", "wait 1");
            OpenBox(run, 1);
            Assert.Equal(before + 8, Coins);
        }
    }

    // ---- quests ----

    [Fact]
    public void AFinishedQuestIsClaimedThroughItsTutorialTheFirstTimeAndDoubledByVideoAfter()
    {
        var run = Boot();
        OnMap(run);
        // A saved 80 finishes quest 1. On relaunch the map runs the quest tutorial, and the badge
        // counts one.
        run = Relaunch(() => PlayerPrefs.SetInt("in-progress-quest-1", 80));
        string tutorial = Visit(run);
        Assert.Contains("MapTutorial/QuestStep1(Clone)", tutorial);
        Assert.Contains("QuestBadge/Number \"1\"", tutorial);

        // Six seconds let the popup and the tutorial's second step appear.
        string quests = run.Run("call LevelSelectController.OpenQuestPopup", "wait 6", "show");
        Assert.Contains("MapTutorial/QuestStep2(Clone)", quests);
        Assert.Contains("Quest1/Target/Count \"80/80\"", quests);
        Assert.Contains("Quest1/Button/Text \"Claim\"", quests);
        // Claiming pays 15, ends the tutorial, deletes quest 1's progress key and writes
        // in-progress-quest-starttime4.
        run.Run("call QuestItem[1].OnConfirmBtnClick");
        OpenBox(run, 1);
        Assert.Equal(15, Coins);
        Assert.False(MapTutorialController.instance.onTutorialProcess);
        Assert.False(PlayerPrefs.HasKey("in-progress-quest-1"));
        Assert.True(PlayerPrefs.HasKey("in-progress-quest-starttime4"));

        run = Relaunch(() => PlayerPrefs.SetInt("in-progress-quest-2", 80));
        string again = Visit(run);
        Assert.DoesNotContain("QuestStep", again);
        Assert.Contains("Canvas/Quests", again);
        // Without the tutorial, the quests popup opens by itself. Watching the double-coin video
        // brings the reward to 40, on top of the earlier 15.
        run.Run("wait 6", "call QuestItem[1].OnConfirmBtnClick", "wait 1", "call DoubleCoinPopupController.WatchVideoForDoubleCoin", "wait 3");
        OpenBox(run, 1);
        Assert.Equal(15 + 40, Coins);

        // Fewer quests than the popup's places: those there are show.
        WithRemoteConfig("{\"quest_data\": {\"notification\": {}, \"interval_quest\": 14400, \"quest\": [{\"level\": \"1\", \"bubble\": \"red\", \"message\": \"Burst 80 red bubbles\", \"number\": \"80\", \"reward\": \"coin\", \"reward-number\": \"15\"}]}}", () =>
        {
            var fresh = Boot();
            OnMap(fresh);
            // Remote config with one quest: the popup must still show that quest's target.
            Assert.Contains("Quest1/Target/Count", fresh.Run("call LevelSelectController.OpenQuestPopup", "wait 6", "show"));
        });
    }

    [Fact]
    public void BubblesPoppedInALevelCountTowardTheQuestOfTheirColour()
    {
        var run = Play.Level(1);
        int colour = Play.Fired.color;
        run.Run(Shooter.Next());
        run.Run("wait 3");
        Assert.Equal(GameManager.GAMESTATE.WIN, GameManager.m_instance.state);
        InGameQuestCounter counter = InGameQuestCounter.instance;
        // The fired ball's colour picks its counter. The win needs a group of three or more, so
        // the counter reads at least 3.
        int popped = new[] { counter.blueBubbleNumber, counter.redBubbleNumber, counter.yellowBubbleNumber }[colour];
        Assert.True(popped >= 3);
        string[] quests = { "2", "1", "3" };   // the quests of blue, red and yellow bubbles
        // At the win the saved progress is still 0, so the count is held in the level until it is
        // left.
        Assert.Equal(0, PlayerPrefs.GetInt("in-progress-quest-" + quests[colour]));

        // Leaving through the popup's first action saves the count to that colour's quest only.
        // The next colour's quest stays 0.
        run.Run("wait 10", "call StateController.DoAction 0", "wait 3");
        Assert.Equal(popped, PlayerPrefs.GetInt("in-progress-quest-" + quests[colour]));
        Assert.Equal(0, PlayerPrefs.GetInt("in-progress-quest-" + quests[(colour + 1) % 3]));
    }

    [Fact]
    public void TheBubblesOfALostGameCountWhenItIsReplayed()
    {
        var run = Play.FromMap(2);
        // Tutorial and extra-bubble popups are cleared first. The 25 shots at the left wall then
        // use level 2's 25 moves.
        run.Run("wait 8", "call TutorialController.Play", "wait 3", "call ExtraBubbleStartGameController.closePopup", "wait 1");
        for (int i = 0; i < 25; i++)
            run.Run("drag 360 900 40 640", "wait 2");
        // Declining extra bubbles ends the game lost, with red bubbles counted.
        run.Run("wait 3", "call OutOffMoveController.CloseAddExtraBubble", "wait 3");
        int red = InGameQuestCounter.instance.redBubbleNumber;
        Assert.True(red > 0);

        // Action 1 on the lost popup replays the level, and saves the red count to quest 1.
        run.Run("call StateController.DoAction 1", "wait 3");
        Assert.Equal(red, PlayerPrefs.GetInt("in-progress-quest-1"));
    }

    [Fact]
    public void QuestProgressStopsAtItsTargetAndDoesNotCountWhileTheQuestWaits()
    {
        var run = Boot();
        OnMap(run);
        QuestManager quests = QuestManager.instance;
        // Two updates of 50 stop at quest 1's target of 80 instead of reaching 100.
        StubEngine.RunOnMain(() => { quests.UpdateQuestProgress("1", 50); quests.UpdateQuestProgress("1", 50); });
        Assert.Equal(80, PlayerPrefs.GetInt("in-progress-quest-1"));

        StubEngine.RunOnMain(() =>
        {
            // Quest 2 is removed and added back with true. In that state an update of 10 must save
            // nothing.
            quests.DeleteQuestProgress("2");
            quests.AddQuestProgress("2", true);
            quests.UpdateQuestProgress("2", 10);
        });
        Assert.Equal(0, PlayerPrefs.GetInt("in-progress-quest-2"));
    }

    // ---- potions ----

    [Fact]
    public void APotionBrewsFromCollectedBubblesIsFinishedByVideoAndGivesItsReward()
    {
        var run = Boot();
        // The tutorial flag is set, so the potion popup opens without it.
        PlayerPrefs.SetInt("show_potion_tutorial", 1);
        PlayerPrefs.SetInt("Red", 85);
        OnMap(run);
        // The stored data is edited so potion 0 finishes by two videos instead of 50 coins. The
        // match depends on the exact spacing in the stored string.
        PlayerPrefs.SetString("potion_data", PlayerPrefUtils.getPotionData().Replace("\"coin\",       \"finished-number\": \"50\"", "\"watch\",       \"finished-number\": \"2\""));

        // With 85 red, potion 1 lacks 160 and nothing starts, so Potion stays −1.
        string lacking = run.Run("call LevelSelectController.OpenPotionPopup", "wait 3", "call PotionController.clickShapingBtn 1", "wait 3", "show");
        Assert.Contains("Potions/NotEnough/Lack \"160\"", lacking);
        Assert.Equal(-1, PlayerPrefs.GetInt("Potion", -1));

        // Potion 0 takes 80 red (85 → 5) and starts brewing for just under an hour.
        string brewing = run.Run("call PotionController.CloseNotEnoughPopup", "wait 1", "call PotionController.clickShapingBtn 0", "wait 6", "show");
        Assert.Equal(5, PlayerPrefs.GetInt("Red"));
        Assert.Contains("Current/Brewing/Time \"00:59:", brewing);
        Assert.Contains("Current/Brewing/WatchVideo/Text \"Finish 2\"", brewing);

        // Each video lowers the count, 2 → 1 → finished, and the badge then shows one potion
        // ready.
        run.Run("call PotionInProgress.WatchToFinishQuicklyPotion", "wait 2");
        Assert.Contains("Current/Brewing/WatchVideo/Text \"Finish 1\"", run.Run("show"));
        string ready = run.Run("call PotionInProgress.WatchToFinishQuicklyPotion", "wait 2", "show");
        Assert.Contains("Current/Brewing/Title \"Finished\"", ready);
        Assert.Contains("PotionBadge/Number \"1\"", ready);

        // The claim grants one lava and clears the stored potion back to −1.
        run.Run("call PotionController.Claim");
        Assert.Contains("Gift(Clone)/Amount \"+1\"", OpenBox(run, 1));
        Assert.Equal(1, PlayerPrefs.GetInt("Lava"));
        Assert.Equal(-1, PlayerPrefs.GetInt("Potion"));
    }

    [Fact]
    public void TooFewBubblesOfferToFinishForThatPotionsNumber()
    {
        var run = Boot();
        PlayerPrefs.SetInt("show_potion_tutorial", 1);
        PlayerPrefs.SetInt("Red", 10);
        Wallet(100);
        OnMap(run);
        run.Run("call LevelSelectController.OpenPotionPopup", "wait 3", "call PotionController.clickShapingBtn 0", "wait 3");

        // With 10 red, finishing the collection asks 49. Buying costs 49 coins: 100 − 49 = 51.
        string watched = run.Run("call PotionController.WatchToFinishQuicklyCollected", "wait 2", "show");
        Assert.Contains("NotEnough/WatchVideo/Text \"Finish 49\"", watched);
        run.Run("call PotionController.BuyToFinishQuicklyCollected", "wait 2");
        Assert.Equal(100 - 49, Coins);
    }

    [Fact]
    public void ThePotionTutorialWalksThroughOneFreePotionOnce()
    {
        var run = Boot();
        // With level 2 unlocked, the map starts the potion tutorial.
        PlayerPrefs.SetInt("LevelUnlocked-2", 1);
        Assert.Contains("MapTutorial/PotionStep1(Clone)", Visit(run));
        run.Run("call LevelSelectController.OpenPotionPopup", "wait 4", "call PotionController.clickShapingBtn 1", "wait 7");
        Assert.Contains("MapTutorial/PotionStep3(Clone)", run.Run("show"));
        // In the tutorial the quick finish costs no coins (the wallet stays 0), and the claim
        // gives one rainbow.
        run.Run("call PotionInProgress.BuyToFinishQuicklyPotion", "wait 1", "call PotionController.Claim", "wait 1");
        OpenBox(run, 1);
        // A tap after the box ends the tutorial.
        run.Run("touch 360 640", "wait 1");
        Assert.False(MapTutorialController.instance.onTutorialProcess);
        Assert.Equal(1, PlayerPrefs.GetInt("rainbow"));
        Assert.Equal(0, Coins);

        // On relaunch the tutorial does not run again.
        run = Relaunch(() => { });
        Assert.DoesNotContain("PotionStep", Visit(run));
    }

    // ---- sale-off ----

    [Fact]
    public void TheTimedOfferShowsItsCountdownSellsThroughTheStoreAndEndsAtItsTime()
    {
        var run = Boot();
        // Visit's dump and the opened popup are joined, so both the map button's timer and the
        // popup's must read 47:59.
        string offer = Visit(run) + run.Run("call LevelSelectController.CloseLuckyWheelPage", "wait 1", "call LevelSelectController.OpenSaleOffPopup", "wait 1", "show");
        Assert.Contains("SaleOffButton/Time \"47:59:", offer);
        Assert.Contains("SaleOff/Time \"47:59:", offer);
        Assert.Contains("SaleOff/Buy/Price \"Only $0.99\"", offer);
        Assert.True(Map.mapSaleOffIcon.gameObject.activeSelf);

        // The store answers unpaid, and the wallet stays 0.
        string log = Logged(run, "call SaleOffPopupController.PurChaseSaleOffItem", "wait 2");
        Assert.Contains("purchase answered unpaid: com.vg.bubblejourney.iap.specialoffer", log);
        Assert.Equal(0, Coins);

        // The end stamp is stored as seconds since the Unix epoch, 3 s ahead. After relaunch the
        // button shows under 10 s left.
        DateTime end = DateTime.UtcNow.AddSeconds(3);
        run = Relaunch(() => PlayerPrefs.SetString("saleoff_timestamp_01", (end - new DateTime(1970, 1, 1)).TotalSeconds.ToString()));
        Assert.Contains("SaleOffButton/Time \"00:00:0", Visit(run));
        // The offer ends by the real clock, so the thread sleeps past the end plus 300 ms. One
        // game second later the button is hidden.
        System.Threading.Thread.Sleep(end - DateTime.UtcNow + TimeSpan.FromMilliseconds(300));
        run.Run("wait 1");
        Assert.False(Map.mapSaleOffBtn.activeSelf);

        // On the next launch the offer is not set up, and its icon stays hidden.
        run = Relaunch(() => { });
        Visit(run);
        Assert.False(SaleOffManager.instance.IsInited);
        Assert.False(Map.mapSaleOffIcon.gameObject.activeSelf);
    }

    // A row of two colours in pairs with one move: a shot cannot clear it.
    static readonly string OneMove = "{\"level\":{\"mode\":\"classic\",\"moves\":1,\"gaps\":11,\"targets\":[100,200,300],\"randomColors\":2,"
        + "\"mapSizeY\":1,\"graph\":[" + "0,0,1,1,0,0,1,1,0,0,1".Split(',').Select((c, x) =>
            "{\"type\":\"1\",\"x\":" + x + ",\"y\":0,\"color\":" + c + "}").Aggregate((a, b) => a + "," + b) + "]}}";

    [Fact]
    public void OutOfMovesTheSaleOffPackIsOfferedOnItsLevelOnly()
    {
        // GameRun points the game at the project's level files when first used: before the test's levels.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(GameRun).TypeHandle);
        using (Play.Levels(OneMove, OneMove, OneMove))
        {
            // The offer's picture, which the game asks for when the level starts, from this machine.
            var run = GameRun.Boot();
            // A file written to a fresh temp folder. Its path replaces the image entry in the
            // stored offer data, so the game loads the picture from disk.
            string picture = Path.Combine(Directory.CreateTempSubdirectory("offer").FullName, "offer.png");
            File.WriteAllBytes(picture, new byte[] { 137, 80, 78, 71 });
            PlayerPrefs.SetString("out_of_move_saleoff_data", Regex.Replace(PlayerPrefs.GetString("out_of_move_saleoff_data"),
                "\"image\": *\"[^\"]*\"", "\"image\": \"file://" + picture + "\""));
            // On level 2 the drag spends the only move. Six seconds later the out-of-moves popup
            // shows the sale pack.
            Play.Open(run, 2);
            string offer = run.Run("drag 360 900 360 1000", "wait 6", "show");
            Assert.Contains("OutOfMoves/Popup/SaleOff/Price \"Only $0.99\"", offer);
            Assert.True(OutOffMoveController.instance.saleoffPopup.activeInHierarchy);
            // The pack's purchase goes to the store, which answers unpaid.
            string log = Logged(run, "call OutOffMoveController.PurChaseSaleOffItem", "wait 2");
            Assert.Contains("purchase answered unpaid: com.vg.bubblejourney.iap.specialoffer", log);

            // Level 3 shows the plain out-of-moves popup, without the pack.
            Play.Open(run, 3);
            run.Run("drag 360 900 360 1000", "wait 6");
            Assert.True(OutOffMoveController.instance.popup.activeInHierarchy);
            Assert.False(OutOffMoveController.instance.saleoffPopup.activeInHierarchy);
        }
    }

    // ---- gift box and level rewards ----

    [Fact]
    public void ReachingARewardLevelGivesItsRewardOnceDoubledByVideo()
    {
        var run = Boot();
        for (int level = 2; level <= 4; level++)
            PlayerPrefs.SetInt("LevelUnlocked-" + level, 1);
        PlayerPrefs.SetInt("show_potion_tutorial", 1);
        // With levels up to 4 unlocked, the reward of 20 is paid at once and offered doubled to
        // 40.
        string offer = Visit(run);
        Assert.Contains("DoubleCoin/Reward \"20x\"", offer);
        Assert.Contains("DoubleCoin/DoubleReward \"40x\"", offer);
        Assert.Equal(20, Coins);

        // The video brings the total to 40, the box shows +40, and LevelRewarded_3 is set.
        run.Run("call DoubleCoinPopupController.WatchVideoForDoubleCoin", "wait 3");
        Assert.Contains("Gift(Clone)/Amount \"+40\"", OpenBox(run, 1));
        Assert.Equal(40, Coins);
        Assert.Equal(1, PlayerPrefs.GetInt("LevelRewarded_3"));

        // On relaunch that flag keeps the offer away, and the balance stays 40.
        run = Relaunch(() => { });
        Assert.DoesNotContain("DoubleCoin", Visit(run));
        Assert.Equal(40, Coins);
    }

    [Fact]
    public void EveryRewardIsGrantedAtOnceThenShownOneATapInTheBox()
    {
        var run = Boot();
        OnMap(run);
        // Two gifts, 5 coins and 2 fire. Both are saved as soon as the process starts, before any
        // tap.
        var gifts = new System.Collections.Generic.List<GiftData> { new GiftData("", "coin", 5), new GiftData("", "fire", 2) };
        StubEngine.RunOnMain(() => GiftManager.instance.StartCoroutine(GiftManager.instance.StartGetGiftsProcess(Map.shop.giftBg, Map.shop.tapToOpenImg, gifts, false)));
        Assert.Equal(5, Coins);
        Assert.Equal(2, PlayerPrefs.GetInt("FireBubble"));

        // Two rewards: +5 shows first, then +2, and +5 does not show again after it. Afterwards
        // the box body is gone.
        string shown = OpenBox(run, 2);
        int first = shown.IndexOf("Gift(Clone)/Amount \"+5\"");
        int second = shown.IndexOf("Gift(Clone)/Amount \"+2\"");
        Assert.True(first >= 0 && second > first);
        Assert.DoesNotContain("Gift(Clone)/Amount \"+5\"", shown.Substring(second));
        Assert.DoesNotContain("GiftBox(Clone)/body", run.Run("show"));
    }

    [Fact]
    public void EachRewardTypeGrantsWhatItNames()
    {
        var run = Boot();
        PlayerPrefs.SetInt("heart_function", 1);
        OnMap(run);
        // Each type is granted through GetLevelReward. The keys differ from the type names, for
        // example fire → FireBubble and 10_extra_bubble → 10ExtralBubbles.
        Action<string, int> grant = (type, number) => StubEngine.RunOnMain(() => GiftManager.instance.GetLevelReward(type, number));
        foreach (string type in new[] { "coin", "rainbow", "fire", "lava", "fairy", "10_extra_bubble" })
            grant(type, 2);
        Assert.Equal(new[] { 2, 2, 2, 2, 2, 2 }, new[] { "Coin", "rainbow", "FireBubble", "Lava", "Fairy", "10ExtralBubbles" }.Select(k => PlayerPrefs.GetInt(k)));

        grant("remove_ad", 1);
        Assert.Equal(1, PlayerPrefs.GetInt("Purchased"));

        // 5400 s is an hour and a half, and the timer shows 1 hrs without unlimited-all-time. A
        // heart reward of 0 turns on unlimited lives for all time, shown as Full.
        grant("heart", 5400);
        Assert.Contains("Lives/Timer \"1 hrs\"", run.Run("wait 1", "show"));
        Assert.False(PelneVia.pelneVia.GetUnlimitedLivesAllTime());
        grant("heart", 0);
        Assert.True(PelneVia.pelneVia.GetUnlimitedLivesAllTime());
        Assert.Equal("Full", LivesManager.instance.GetTimeLeftMsg());

        // Two grants of 2 slots leave 2, not 4. With slots granted, the buy-heart popup shows the
        // max item instead of the expand item.
        grant("extend_heart", 2);
        grant("extend_heart", 2);
        Assert.Equal(2, PlayerPrefs.GetInt(LivesManager.EXTRA_LIFE_SLOTS));
        run.Run("call BuyHeartPopupController.OpenBuyHeartPopup", "wait 1");
        Assert.True(Map.buyHeartPopup.maxHeartItem.activeSelf);
        Assert.False(Map.buyHeartPopup.expandHeartItem.activeSelf);
    }

    [Fact]
    public void TheDailyStreakGoesOnAfterADayWrapsAfterTheLastAndRestartsAfterAMissedDay()
    {
        // A first boot writes the stored state that the relaunches below start from.
        Boot();
        var run = Relaunch(() =>
        {
            // Day 20 with a day passed wraps to day 1, and the gift is due.
            PlayerPrefs.SetInt(DailyGiftManager.CURRENT_GIFT_DAY, 20);
            Pass(DailyGiftManager.LAST_DAILYGIFT_TIMESTAMP, 84600 + 60);
        });
        Assert.Equal(1, DailyGiftManager.Instance.currentGiftDay);
        Assert.True(DailyGiftManager.Instance.readyForDailyGift);

        run = Relaunch(() =>
        {
            // Day 6 with two days passed (a day missed) resets to 0, with nothing due. The popup
            // counts down from 23:29 again.
            PlayerPrefs.SetInt(DailyGiftManager.READY_FOR_DAILY_GIFT, 0);
            PlayerPrefs.SetInt(DailyGiftManager.CURRENT_GIFT_DAY, 6);
            Pass(DailyGiftManager.LAST_DAILYGIFT_TIMESTAMP, 2 * 84600 + 60);
        });
        Assert.Equal(0, DailyGiftManager.Instance.currentGiftDay);
        Assert.False(DailyGiftManager.Instance.readyForDailyGift);
        OnMap(run);
        Assert.Contains("DailyGift/Countdown/Time \"23:29:", run.Run("call LevelSelectController.OpenDailyGiftPopup", "wait 1", "show"));
    }

    // ---- rating ----

    [Fact]
    public void TheRatingPromptOpensAfterItsLevelUntilTheGameIsRated()
    {
        var run = Boot();
        // The prompt's settings come from the server (the game's own default, "", keeps it off).
        PlayerPrefs.SetString("rating_game", "{\"email\":\"\",\"title\":\"Feedback\",\"body\":\"\",\"level\":\"5\"}");
        // A last level of 4 is below the setting's 5, so no prompt opens.
        PlayerPrefs.SetInt("last_level_play", 4);
        Visit(run);
        Assert.False(Map.ratingGameController.isOpening);

        // At level 5 the prompt opens in place of the lucky wheel, and level_rated is saved as 5.
        run = Relaunch(() => PlayerPrefs.SetInt("last_level_play", 5));
        string prompt = Visit(run);
        Assert.Contains("Rating/Stars", prompt);
        Assert.DoesNotContain("LuckyWheel/Content", prompt);
        Assert.Equal("5", PlayerPrefs.GetString("level_rated"));

        // Rating closes the prompt and sets level_rated to −1, so later launches do not open it.
        run.Run("call RatingGameController.ratingGame", "wait 1");
        Assert.False(Map.ratingGameController.gameObject.activeSelf);
        Assert.Equal("-1", PlayerPrefs.GetString("level_rated"));

        run = Relaunch(() => { });
        Visit(run);
        Assert.False(Map.ratingGameController.isOpening);
    }
}
