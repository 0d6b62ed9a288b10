// The platform services joined to the running game: ads, rewarded video, remote config and analytics,
// reminders and pushes, cross-promotion, language, level tools and purchases; each seen in the scenes, the prefs
// and the game's log.
using System;
using System.IO;
using System.Linq;
using Firebase.Database;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static GameRun;

public class ServicesTests
{
    // What a video button of the game asks for a heart, and the log of it.
    static string WatchHeartVideo(GameRun run)
    {
        // Logged collects the game's log while the action runs. The one-second wait happens inside
        // that collection, so lines the video request writes during that second are included in
        // the returned text.
        return Logged(() =>
        {
            StubEngine.RunOnMain(() => VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.HEART));
            run.Run("wait 1");
        });
    }

    // What a shop button of the game asks of the store.
    static void Purchase(string id)
    {
        // Sends the purchase through StubEngine.RunOnMain, the same way a heart video is
        // requested. The outcome can only be read afterwards from the log and the prefs.
        StubEngine.RunOnMain(() => IAPController.Instance.PurchaseItem(id));
    }

    [Fact]
    public void AdsLoadAtStartAndAnInterstitialShowsWhenFocusReturnsOnTheMap()
    {
        var run = new GameRun();
        run.Player.Start();
        // Collects only what the first five seconds of boot write. That window must include a
        // loaded line from each banner network and each interstitial network.
        string boot = Logged(run, "wait 5");
        Assert.Contains("HandleAdLoaded event received", boot);          // AdMob banner
        Assert.Contains("Ad view loaded.", boot);                         // Audience Network banner
        Assert.Contains("HandleInterstitialLoaded event received", boot);
        Assert.Contains("Interstitial ad loaded.", boot);
        // By the end of boot, the native ad on the home screen must have filled in its title.
        Assert.Contains("HomeController/NativeAd/Title \"[ad] YOUR_FACEBOOK_NATIVE_PLACEMENT_ID\"", run.Run("show"));

        run.Run("call VGAdsController.Play", "wait 1");
        // Cleared first, so the check below proves that this focus return set the screen name and
        // that no earlier show did.
        VgAdmob.openInterstitalAtScreen = string.Empty;
        // On the map, losing focus, getting it back and waiting half a second must show an AdMob
        // interstitial tagged level_focus.
        string log = Logged(run, "focus 0", "focus 1", "wait 0.5");
        Assert.Contains("[ads] admob interstitial shown", log);
        Assert.Equal("level_focus", VgAdmob.openInterstitalAtScreen);

        // An event level_show_fullscreen names ("-1": every level): Play on the map.
        log = Logged(run, "call LevelSelectController.PlayGame", "wait 0.1");
        Assert.Contains("[ads] admob interstitial shown", log);
        Assert.Equal("play_button", VgAdmob.openInterstitalAtScreen);
    }

    // The banner, asked for when the ads start, shows once a level's play begins; none for a player who removed the ads.
    [Fact]
    public void TheBannerShowsWhenALevelsPlayBeginsButNotAfterRemoveAds()
    {
        // The steps that reach play on level 1: open the map, close the lucky wheel, choose the
        // level, press play, pass the tutorial and close the extra-bubbles offer. The scene is
        // then dumped.
        string[] play = { "wait 5", "call VGAdsController.Play", "wait 1", "call LevelSelectController.CloseLuckyWheelPage", "wait 1",
            "call SelectLevel[1].OnLevelClick", "wait 1", "call LevelSelectController.PlayGame", "wait 8", "call TutorialController.Play",
            "wait 3", "call ExtraBubbleStartGameController.closePopup", "wait 1", "show" };
        Assert.Contains("[banner] admob YOUR_ADMOB_BANNER_UNIT_ID", GameRun.Start(play).Output.ToString());
        // Runs the same steps after StartWith's action sets Purchased to 1. No banner line may
        // appear at all.
        Assert.DoesNotContain("[banner]", StartWith(() => PlayerPrefs.SetInt("Purchased", 1), play).Output.ToString());
    }

    [Fact]
    public void EveryReturnShowsAnInterstitialButNotTheAdsOwnNorOnALevelNotListed()
    {
        // Starts on the map with the ads running. Each of the four player focus returns below must
        // show an interstitial.
        var run = GameRun.Start("wait 5", "call VGAdsController.Play", "wait 1");
        // The ad takes the focus and gives it back when it closes: that return shows none, the player's next one does.
        for (int i = 0; i < 4; i++)
            Assert.Contains("interstitial shown", Logged(run, "focus 0", "focus 1", "wait 0.5"));

        // game_focus names levels: only on those, by the last level played.
        PlayerPrefs.SetString("level_show_fullscreen", "{\"play_button\":\"-1\",\"game_focus\":\"5,7\",\"win\":\"-1\",\"lose\":\"-1\"}");
        // The config stored above limits game_focus to levels 5 and 7, and the last level played
        // decides. Level 6 shows no interstitial and level 7 shows one.
        GlobalData.SetCurrentLevel(6);
        Assert.DoesNotContain("interstitial shown", Logged(run, "focus 0", "focus 1", "wait 0.5"));
        GlobalData.SetCurrentLevel(7);
        Assert.Contains("interstitial shown", Logged(run, "focus 0", "focus 1", "wait 0.5"));
    }

    // A rewarded video takes the focus too; its return shows no interstitial over the reward.
    [Fact]
    public void TheReturnFromAVideoShowsNoInterstitial()
    {
        var run = GameRun.Start("wait 5", "call VGAdsController.Play", "wait 1");
        // Plays the coin video on the cart page. Its completion line must appear, and no
        // interstitial may show within the same second.
        string log = Logged(run, "call CartController.WatchVideoToGetCoin", "wait 1");
        Assert.Contains("[ads] unity video watched to the end", log);
        Assert.DoesNotContain("interstitial shown", log);
    }

    [Fact]
    public void InterstitialComesFromThePreferredNetworkElseTheOther()
    {
        var run = GameRun.Start("wait 5");
        // A fullscreen priority of 2 puts Facebook first. It is stored after boot and read when
        // each show is called.
        PlayerPrefs.SetString("ad_priority", "{\"banner\":\"1\",\"fullscreen\":\"2\",\"video\":\"unity\"}");
        // Facebook first; while its ad is open it has none loaded, so the next show falls back to AdMob.
        string log = Logged(() => StubEngine.RunOnMain(() => { VgAds.instance.ShowInterstitial("game_win"); VgAds.instance.ShowInterstitial("game_lose"); }));
        Assert.Contains("[ads] facebook interstitial shown", log);
        Assert.Contains("[ads] admob interstitial shown", log);
        // Both shows run in a single call. The order of the two log lines proves that Facebook
        // served first.
        Assert.True(log.IndexOf("facebook interstitial") < log.IndexOf("admob interstitial"));
        // Each network records the screen name of its own show, so game_win went to Facebook and
        // game_lose went to AdMob.
        Assert.Equal("game_win", VgFAN.openInterstitalAtScreen);
        Assert.Equal("game_lose", VgAdmob.openInterstitalAtScreen);

        // Both ads reload once closed; with AdMob preferred it is AdMob's.
        run.Run("wait 0.5");
        // A fullscreen priority of 1 prefers AdMob, so Facebook must not appear in this log at
        // all.
        PlayerPrefs.SetString("ad_priority", "{\"banner\":\"1\",\"fullscreen\":\"1\",\"video\":\"unity\"}");
        log = Logged(() => StubEngine.RunOnMain(() => VgAds.instance.ShowInterstitial("game_win")));
        Assert.Contains("[ads] admob interstitial shown", log);
        Assert.DoesNotContain("facebook", log);
    }

    [Fact]
    public void NoAdOnceRemoveAdsIsBought()
    {
        // As the purchase code sets it: Purchased=1 and the banner hidden.
        var run = GameRun.Start("wait 5", "call VGAdsController.Play", "wait 1");
        // Sets directly what a remove-ads purchase leaves behind, without buying anything.
        PlayerPrefs.SetInt("Purchased", 1);
        StubEngine.RunOnMain(VgAds.instance.HideBanner);
        // Once Purchased is 1, neither a focus return nor a direct win-screen show may produce an
        // interstitial.
        Assert.DoesNotContain("interstitial shown", Logged(() =>
        {
            run.Run("focus 0", "focus 1", "wait 0.5");
            StubEngine.RunOnMain(() => VgAds.instance.ShowInterstitial("game_win"));
        }));

        // The next start loads no banner, interstitial or native ad.
        run = StartWith(() => PlayerPrefs.SetInt("Purchased", 1));
        // A boot with Purchased set to 1 must log none of the banner, interstitial or native-ad
        // loads that the first test expects.
        string boot = Logged(run, "wait 5");
        Assert.DoesNotContain("HandleAdLoaded", boot);
        Assert.DoesNotContain("Ad view loaded", boot);
        Assert.DoesNotContain("Interstitial", boot);
        Assert.DoesNotContain("NativeAd", run.Run("show"));
    }

    // The reward of each type: VideoRewardTests.
    [Fact]
    public void AVideoForAHeartPlaysThroughTheFirstNetworkAndGivesALife()
    {
        var run = GameRun.Start("wait 5");
        // Losing one life takes the count from 5 to 4, which leaves a life for the video to
        // restore.
        StubEngine.RunOnMain(LivesManager.instance.LooseOneLife);
        Assert.Equal(4, PlayerPrefs.GetInt(LivesManager.CURRENT_LIVES));
        string log = WatchHeartVideo(run);
        Assert.Contains("[ads] unity video shown", log);
        Assert.Contains("[analytics] watch_rewarded_video video_network=Unity", log);
        // The reward brings the count back to 5 and stores the time the heart video was watched.
        Assert.Equal(5, PlayerPrefs.GetInt(LivesManager.CURRENT_LIVES));
        Assert.NotEqual("", PlayerPrefs.GetString("LastTimeWatchVideoForHeart"));

        // Under the UNITY_OFFLINE setting no video is available. The request shows nothing, and
        // the lives stay at 4.
        With("UNITY_OFFLINE", "1", () =>
        {
            run = GameRun.Start("wait 5");
            StubEngine.RunOnMain(LivesManager.instance.LooseOneLife);
            Assert.False(VideoController.instance.isVideoAvailable());
            log = WatchHeartVideo(run);
            Assert.DoesNotContain("video shown", log);
            Assert.Equal(4, PlayerPrefs.GetInt(LivesManager.CURRENT_LIVES));
        });
    }

    [Fact]
    public void VideoNetworksAreTriedInTheOrderOfAdPriority()
    {
        // The order stored by the last session's remote config is read when the video networks start.
        var run = StartWith(() => PlayerPrefs.SetString("ad_priority", "{\"banner\":\"1\",\"fullscreen\":\"1\",\"video\":\"admob,unity\"}"),
            "wait 5");
        // The stored order puts admob first, so the heart video must come from AdMob and not from
        // Unity. The life is still granted, bringing the count back to 5.
        StubEngine.RunOnMain(LivesManager.instance.LooseOneLife);
        string log = WatchHeartVideo(run);
        Assert.Contains("[analytics] watch_rewarded_video video_network=Admob", log);
        Assert.DoesNotContain("unity video shown", log);
        Assert.Equal(5, PlayerPrefs.GetInt(LivesManager.CURRENT_LIVES));
    }

    [Fact]
    public void StartCopiesRemoteConfigSignsInAndLogsEvents()
    {
        var run = new GameRun();
        run.Player.Start();
        // The boot is started by hand, and its first five seconds are collected, so the start-up
        // analytics events appear in this log.
        string log = Logged(run, "wait 5");
        string prefs = run.Run("prefs");
        // The fetched remote config is copied into prefs. ad_priority is kept as formatted JSON
        // text, and the life and banner values are kept as numbers.
        Assert.Contains("ad_priority={   \"banner\": \"1\",   \"fullscreen\": \"1\",   \"video\": \"unity,admob,vungle\" }", prefs);
        Assert.Contains("basic_life=5", prefs);
        Assert.Contains("show_banner_ad=1", prefs);
        // A first open logs day 0 and one open in total.
        Assert.Contains("[analytics] Day_Back day=0 day_from_last_opened=0", log);
        Assert.Contains("[analytics] user_property Total_Open=1", log);

        // Sign-in stores a non-empty user id, and a user record under that id is written to the
        // stubbed database.
        string userId = PlayerPrefs.GetString(PelneVia.USER_ID);
        Assert.NotEqual("", userId);
        Assert.Contains("\"userid\":\"" + userId + "\"", FirebaseDatabase.StubDump("users/" + userId));
    }

    [Fact]
    public void RemoteValuesReplaceStoredOnesOnlineAndStoredOnesServeOffline()
    {
        // Prefs set before each boot. basic_life is 3, which differs from the remote value of 5.
        // refill_life_price has no remote default.
        Action stored = () =>
        {
            PlayerPrefs.SetInt("basic_life", 3);
            PlayerPrefs.SetInt("refill_life_price", 99);   // no remote default: an empty remote value keeps it
        };
        StartWith(stored, "wait 5");
        // Online, the fetched 5 replaces the stored 3 in both the prefs and LMConfig. The price
        // stays at 99.
        Assert.Equal(5, PlayerPrefs.GetInt("basic_life"));
        Assert.Equal(5, LMConfig.BASIC_LIFE_SLOTS);
        Assert.Equal(99, PlayerPrefs.GetInt("refill_life_price"));

        With("UNITY_OFFLINE", "1", () =>
        {
            StartWith(stored, "wait 5");
            // Offline, the stored 3 is kept and sets the life slots. No sign-in happens, so the
            // user id stays empty.
            Assert.Equal(3, PlayerPrefs.GetInt("basic_life"));
            Assert.Equal(3, LMConfig.BASIC_LIFE_SLOTS);
            Assert.Equal("", PlayerPrefs.GetString(PelneVia.USER_ID));
        });
    }

    // The console's values (the config file the setting names) replace the game's defaults at the fetch.
    [Fact]
    public void TheConsolesHeartFunctionOpensTheHeartsPopupForAPlayerWithoutLives()
    {
        // With heart_function set to 1 in the console values, a player with 0 lives who taps level
        // 1 must get the hearts popup.
        WithRemoteConfig("{\"heart_function\": 1}", () =>
        {
            var run = StartWith(() => PlayerPrefs.SetInt(LivesManager.CURRENT_LIVES, 0), "wait 5", "call VGAdsController.Play", "wait 1",
                "call LevelSelectController.CloseLuckyWheelPage", "wait 1");
            Assert.Contains("Canvas/MoreHearts", run.Run("call SelectLevel[1].OnLevelClick", "wait 1", "show"));
        });
    }

    [Fact]
    public void RemindersAreRecordedAndRemovedAndAPushNamesThePopup()
    {
        var run = GameRun.Start("wait 5");
        string userId = PlayerPrefs.GetString(PelneVia.USER_ID);
        // Scheduling the next daily gift writes a reminder under the user id. The 0.1-second wait
        // runs before the database is dumped.
        StubEngine.RunOnMain(DailyGiftManager.Instance.SetTimeForNextDailyGift);
        run.Run("wait 0.1");
        string reminder = FirebaseDatabase.StubDump("push-daily-gift-notification/" + userId);
        // The waiting time is stored as the string 84600, and the token id starts with local-.
        Assert.Contains("\"time-waiting\":\"84600\"", reminder);
        Assert.Contains("\"tokenid\":\"local-", reminder);

        StubEngine.RunOnMain(PelneVia.pelneVia.DeleteDailyGiftNotification);
        run.Run("wait 0.1");
        // Deleting the reminder leaves nothing at that path, so the dump reads as the text null.
        Assert.Equal("null", FirebaseDatabase.StubDump("push-daily-gift-notification/" + userId));

        // A push naming lucky_wheel queues that popup to open. It also logs the opening with the
        // current level, 01, and focus_game=no.
        string log = Logged(run, "push screen=lucky_wheel");
        Assert.Equal(GlobalData.Auto_Open_Popup.LUCKY_WHEEL, GlobalData.autoOpenPopup);
        Assert.Contains("[analytics] notification_opened level=01 screen=lucky_wheel focus_game=no", log);
        // After a push naming shop, the queued popup reads NONE.
        run.Run("push screen=shop");
        Assert.Equal(GlobalData.Auto_Open_Popup.NONE, GlobalData.autoOpenPopup);
    }

    // The publisher's server (the folder shipped in stubs/web) fills the more-apps list, the level ad and the rate URL.
    [Fact]
    public void ThePublishersAnswersFillTheMoreAppsTheLevelAdAndTheRateUrl()
    {
        // Points the web requests at the stub folder for the whole block, so the answers below
        // come from its files.
        With("WEB_SERVERS_FOLDER", Path.Combine(Root, "stubs", "web"), () =>
        {
            var run = GameRun.Start("wait 5");
            string shown = run.Run("call VGAdsController.MoreAppShow", "wait 1", "show");
            Assert.Contains("HomeController/MoreApp/List/MoreAppItem(Clone)/Title \"Sample Garden\"", shown);
            Assert.Contains("HomeController/MoreApp/List/MoreAppItem(Clone)/Title \"Sample Rally\"", shown);
            // No item still shows its loading child, so the pictures arrived before the dump.
            Assert.DoesNotContain("MoreAppItem(Clone)/Loading", shown);   // the pictures came in
            // InstallApp holds two entries, one for each title above.
            Assert.Equal(2, PelneVia.pelneVia.InstallApp.Count);

            // Closes the list, goes to the map and opens the level ad. Its panel must be active,
            // with a picture set.
            run.Run("call MoreApp.CloseMoreApp", "call VGAdsController.Play", "wait 1", "call LevelAdsController.OpenLevelAds", "wait 1");
            var levelAds = UnityEngine.Object.FindObjectOfType<LevelAdsController>();
            Assert.True(levelAds.levelAds.activeSelf);
            Assert.NotNull(levelAds.levelAdsImage.sprite);
            // Clicking the level ad opens the store page it names. Rating the app opens a
            // different store page.
            run.Run("call LevelAdsController.ClickLevelAds");
            Assert.Equal("https://play.google.com/store/apps/details?id=com.example.samplerally", Application.StubLastOpenedUrl);
            run.Run("call CartController.GetRewardRateApp");
            Assert.Equal("https://play.google.com/store/apps/details?id=com.example.samplebubbles", Application.StubLastOpenedUrl);
        });
    }

    [Fact]
    public void ARemoteImageIsDownloadedOnceThenReadFromTheCache()
    {
        var run = GameRun.Start("wait 5");
        // Writes a four-byte file to a new temporary folder and loads it by file URL under the key
        // 01.
        string picture = Path.Combine(Directory.CreateTempSubdirectory("promo").FullName, "popup.png");
        File.WriteAllBytes(picture, new byte[] { 137, 80, 78, 71 });
        string url = "file://" + picture;
        WWW first = null, second = null;
        DownloadImageUtils.Instance.StartCoroutine(DownloadImageUtils.Instance.LoadImageFromURL(url, www => first = www, "01"));
        run.Run("wait 0.5");
        // The first load is read from the source URL itself.
        Assert.Null(first.error);
        Assert.Equal(url, first.url);

        // With the source file deleted, the second load must still succeed. It now reads a copy
        // under persistentDataPath that has the same four bytes.
        File.Delete(picture);
        DownloadImageUtils.Instance.StartCoroutine(DownloadImageUtils.Instance.LoadImageFromURL(url, www => second = www, "01"));
        run.Run("wait 0.5");
        Assert.Null(second.error);
        Assert.StartsWith("file:///" + Application.persistentDataPath, second.url);
        Assert.Equal(4, second.bytes.Length);
    }

    [Fact]
    public void ALanguageButtonSwitchesTheTextsWhenTheLanguageExists()
    {
        var run = GameRun.Start("wait 5");
        // The game boots in English, and the level-one help text is read from the English texts.
        Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Equal("Tap where you want the bubble to go. Three or more of one colour pop.", I2.Loc.ScriptLocalization.Get("help_lv_1"));

        // The first SetLanguage found applies Vietnamese. This changes the texts and saves the
        // language in prefs under I2 Language.
        run.Run("call I2.Loc.SetLanguage.ApplyLanguage");
        Assert.Equal("Vietnamese", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Equal("Chạm vào nơi bạn muốn bắn bóng. Ba bóng cùng màu trở lên sẽ vỡ.", I2.Loc.ScriptLocalization.Get("help_lv_1"));
        Assert.Contains("I2 Language=Vietnamese", run.Run("prefs"));

        // A button set to a language that has no texts leaves the current language at Vietnamese.
        var button = GameObject.Find("English").GetComponent<I2.Loc.SetLanguage>();
        button._Language = "Klingon";
        button.ApplyLanguage();
        Assert.Equal("Vietnamese", I2.Loc.LocalizationManager.CurrentLanguage);
    }

    [Fact]
    public void LevelToolsReadTheShippedLevelFiles()
    {
        var run = GameRun.Start("wait 5");
        // Creating the object starts all three level tools. The short wait runs inside the
        // collection, so their reading and logging are included.
        var tools = new GameObject("LevelTools", typeof(GameModeList), typeof(MapDataList), typeof(ReadMap));
        string log = Logged(run, "wait 0.1");
        // Levels 1–600 are shipped: each tool reads them all; ReadMap logs the types it first sees in 401–600.
        Assert.Equal(600, tools.GetComponent<GameModeList>().modeList.Count);
        Assert.Equal(600, tools.GetComponent<MapDataList>().dataList.Count);
        Assert.Equal(tools.GetComponent<GameModeList>().modeList, tools.GetComponent<MapDataList>().dataList.Select(d => d.mode));
        Assert.Contains("Level  401: 1", log);
        // No exception may be logged while all the level files are read.
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void TheStoreStartsWithTheProductsAndAPurchaseIsAnsweredUnpaid()
    {
        var run = GameRun.Start("wait 5");
        // After boot the store is ready and has a price for each package. An unknown id gets an
        // empty price.
        Assert.True(IAPController.Instance.IsStoreInited());
        Assert.Equal("$0.99", IAPController.Instance.GetLocalPrice(IAPController.GETCOIN100));   // iap_packages
        Assert.Equal("", IAPController.Instance.GetLocalPrice("no.such.product"));

        // The stub store answers unpaid. Analytics records the prepare step, the store logs a
        // failure, and the coins stay at 0.
        string log = Logged(() => { Purchase(IAPController.GETCOIN100); run.Run("wait 0.1"); });
        Assert.Contains("[analytics] IAP_Prepare package=" + IAPController.GETCOIN100, log);
        Assert.Contains("Purchase failed: " + IAPController.GETCOIN100, log);
        Assert.Equal(0, PlayerPrefs.GetInt("Coin"));
    }

    [Fact]
    public void APaidPurchaseGrantsNothingWhileTheReceiptCheckRefusesIt()
    {
        var run = GameRun.Start("wait 5");
        // StubStore.Paid makes the store answer paid. The finally block resets it, so later tests
        // get the unpaid store again.
        StubStore.Paid = true;
        try
        {
            int coins = PlayerPrefs.GetInt("Coin");
            string log = Logged(() =>
            {
                Purchase(IAPController.GETREMOVEADS);
                run.Run("wait 0.5");
                Purchase(IAPController.UNLIMITEDLIVESALLTIME);
                run.Run("wait 0.5");
            });
            // The store reports the remove-ads purchase as OK, but the receipt check logs it as
            // invalid. No success event is sent, and Purchased, the coins and unlimited lives are
            // left unchanged.
            Assert.Contains("Purchase OK: " + IAPController.GETREMOVEADS, log);
            Assert.Contains("Invalid receipt, not unlocking content", log);
            Assert.DoesNotContain("IAP_Successful", log);
            Assert.Equal(0, PlayerPrefs.GetInt("Purchased"));
            Assert.Equal(coins, PlayerPrefs.GetInt("Coin"));
            Assert.False(PlayerPrefs.HasKey(LivesManager.UNLIMITED_LIVES_END_TIMESTAMP));
        }
        finally { StubStore.Paid = false; }
    }
}
