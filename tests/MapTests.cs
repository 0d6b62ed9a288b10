// The level map through the player's LevelSelect scene: the page of twenty levels, chapters,
// the chapter gallery, the squirrel after a win, the confirm-play dialog and its boosters, Play, the booster unlock
// notice, the new-version prompt and the popup the map opens by itself; then the rules they rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapTests
{
    /// <summary>
    /// This is read again on every use, so after a scene load it gives the LevelSelectController
    /// instance that is current then.
    /// </summary>
    static LevelSelectController Map { get { return LevelSelectController._instance; } }

    // Levels 1 to `unlocked` open, each below it won with 1-3 stars, as GameManager writes them at a win; the map
    // visits, level rewards, notices and the potion tutorial that went with those wins are done.
    static GameRun Player(int unlocked)
    {
        // The prefs below are written at Home, after Boot and before Play, so the map reads them
        // on its first visit.
        var run = GameRun.Boot();
        for (int i = 1; i <= unlocked; i++)
            PlayerPrefs.SetInt("LevelUnlocked-" + i, 1);
        // Stars are i % 3 + 1, so for Player(23) level 21 has 1 star, level 22 has 2 and level 23
        // (not won) has none. The test at the first Fact checks exactly {1, 2, 0}.
        for (int i = 1; i < unlocked; i++)
            PlayerPrefs.SetInt("LevelStar-" + i, i % 3 + 1);
        PlayerPrefs.SetInt("Max_Level_Complete", unlocked - 1);
        // The reward level for the last won level is marked as taken, so the map has no level
        // reward left to hand out.
        PlayerPrefs.SetInt("LastRewardLevel", PelneVia.pelneVia.GetCurrentRewardLevelData(unlocked - 1).level);
        PlayerPrefs.SetInt("LevelRewarded_" + PlayerPrefs.GetInt("LastRewardLevel"), 1);
        PlayerPrefs.SetString("unlock_booster_notice", "{\"lava\":1,\"fairy\":1,\"rainbow\":1,\"extra_bubble_10\":1,\"fire\":1}");
        PlayerPrefs.SetInt("show_potion_tutorial", 1);
        // Page = (unlocked - 1) / 20. For 23 that is pages 0 and 1, for 20 only page 0, for 40
        // pages 0 and 1.
        for (int page = 0; page <= (unlocked - 1) / 20; page++)
            PlayerPrefs.SetInt("Chapter_" + page, 1);
        return run;
    }

    // The map after Play on Home, with the popup it opened by itself (the lucky wheel, due at once) closed.
    static string OnMap(GameRun run)
    {
        // The lucky wheel is asserted before it is closed: it is the one popup this visit opens by
        // itself. The returned `show` listing is what the tests search.
        run.Run("call VGAdsController.Play", "wait 1");
        Assert.Equal(PopupSessionType.LuckyWheel, PopupSessionManager.currOpenPopupType);
        return run.Run("call LevelSelectController.CloseLuckyWheelPage", "wait 1", "show");
    }

    static SelectLevel Button(int level)
    {
        // First throws when no button on the loaded page has that ID.
        return Map.mapLoader.buttons.Select(b => b.GetComponent<SelectLevel>()).First(b => b.ID == level);
    }

    static bool Shown(GameObject go)
    {
        // activeInHierarchy is false when the object or any parent is inactive, so it checks what
        // is really on screen.
        return go.activeInHierarchy;
    }

    [Fact]
    public void ThePageShowsItsTwentyLevelsUnlockedAndStarredFromThePrefsAndFocusesTheHighest()
    {
        // The highest unlocked level is 23, so page 1 (levels 21–40) is loaded and neither of its
        // neighbouring levels is listed.
        string map = OnMap(Player(23));

        Assert.Equal(1, GlobalData.currentMap);
        Assert.Equal(21, GlobalData.minLevel);
        for (int level = 21; level <= 40; level++)
            Assert.Contains("LevelButton(Clone)/Number \"" + level + "\"", map);
        Assert.DoesNotContain("Number \"20\"", map);
        Assert.DoesNotContain("Number \"41\"", map);
        Assert.Equal(new[] { 1, 2, 0 }, new[] { 21, 22, 23 }.Select(l => Button(l).stars.Count(Shown)));
        Assert.True(Button(23).GetComponent<Button>().interactable);
        Assert.False(Button(24).GetComponent<Button>().interactable);
        Assert.True(Shown(Button(24).lockIcon));
        Assert.True(Shown(Button(29).giftBox));
        Assert.True(Shown(Map.mapLoader.finalGate));
        Assert.Equal(23, LevelSelectController.CurrentID);
        // The squirrel stands 0.75 units above the focused button.
        Assert.Equal(Button(23).transform.position + new Vector3(0, 0.75f, 0), Map.SquirrelIcon.transform.position);
    }

    [Fact]
    public void TheChapterListLoadsAnUnlockedPageKeepsTheLockedOnesAndTheBackKeyGoesHome()
    {
        var run = Player(23);
        OnMap(run);

        string list = run.Run("call LevelSelectController.OpenChapterSelection", "wait 1", "show");
        Assert.Contains("Chapter(Clone)/Levels \"Level 21-40\"", list);
        // Two chapters are tappable, matching the Chapter_0 and Chapter_1 prefs that Player(23)
        // writes.
        Assert.Equal(2, Map.chapterController.gridLayout.GetComponentsInChildren<ChapterItemUI>().Count(c => c.GetComponent<Button>().interactable));

        string page = run.Run("call ChapterItemUI[1].OnChapterClick", "wait 1", "show");
        Assert.Contains("Number \"1\"", page);
        Assert.DoesNotContain("Chapters", page);

        // From page 0, two NextChapter calls stop at page 1, because page 2 is locked.
        run.Run("call LevelSelectController.NextChapter", "call LevelSelectController.NextChapter", "wait 1");
        Assert.Equal(1, GlobalData.currentMap);
        Assert.Equal("21", Button(21).levelText.text);

        run.Run("key escape", "wait 1");
        Assert.Equal(VGSceneManager.HOME_SCENE, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheChapterGalleryOpensAtTheCurrentMapAndCloses()
    {
        var run = Player(23);
        OnMap(run);

        Assert.Contains("Canvas/Gallery/Tags/Chapter2", run.Run("call GalleryChapterController.OpenGalleryChapter", "wait 1", "show"));
        var gallery = Object.FindObjectOfType<GalleryChapterController>();
        // With map 1 current, the gallery's panel sits one tag width to the left.
        Assert.Equal(-GalleryChapterController.TagWidth, gallery.rt.anchoredPosition.x);
        Assert.DoesNotContain("Canvas/Gallery", run.Run("call GalleryChapterController.CloseGalleryChapter", "wait 1", "show"));
    }

    [Fact]
    public void AfterAWinTheSquirrelMovesToTheNewLevelAndTheMapIsUsableAgain()
    {
        var run = Player(37);
        // What GameManager writes when level 37 is won, and the way back to the map.
        PlayerPrefs.SetInt("LevelUnlocked-38", 1);
        // These statics and the unlock pref stand in for a won level 37. Loading through the
        // transition scene then plays the squirrel's move.
        LevelSelectController.CurrentID = LevelSelectController.LastVisit = 37;
        LevelSelectController.NewUnlockedLevel = 38;
        LevelSelectController.needUpdateMoveSquirrelIcon = true;
        StubEngine.RunOnMain(() => LoadingSceneController.AsyncLoadScene(VGSceneManager.LEVEL_SELECT_SCENE, true));
        run.Run("wait 1");

        // While the squirrel moves, scrolling is off and the map is held at y = -450, compared to
        // three decimal places.
        Assert.False(Map.mapScrollRect.enabled);
        Assert.Equal(-450f, Map.rt.anchoredPosition.y, 3);
        run.Run("wait 3");
        // After the move the shine sits 0.015 units above button 38. The move ends by restoring
        // input, recording 38 as visited and setting NewUnlockedLevel back to -1.
        Assert.Equal(Button(38).transform.position + new Vector3(0, 0.75f, 0), Map.SquirrelIcon.transform.position);
        Assert.Equal(Button(38).transform.position + new Vector3(0, 0.015f, 0), Map.Shine.transform.position);
        Assert.True(Map.mapScrollRect.enabled);
        Assert.True(Map.mapPopupRaycast.enabled);
        Assert.Equal(38, LevelSelectController.LastVisit);
        Assert.Equal(-1, LevelSelectController.NewUnlockedLevel);
    }

    [Fact]
    public void ALevelTapOpensItsDialogAndPlayLoadsTheGameForItWithTheTickedBooster()
    {
        var run = Player(23);
        // Two lava boosters, so ticking one leaves Lava=1 in the prefs checked at the end.
        PlayerPrefs.SetInt("Lava", 2);
        OnMap(run);

        string dialog = run.Run("call SelectLevel[2].OnLevelClick", "wait 1", "show");
        Assert.Contains("ConfirmPlay/Level \"22\"", dialog);
        Assert.Contains("ConfirmPlay/Goal \"Save the animals\"", dialog);
        // Level 22 has 2 stars (22 % 3 + 1), so the first two of the dialog's three stars show.
        Assert.Equal(new[] { true, true, false }, Map.HighestStars.Select(Shown));

        run.Run("call BoosterItem[1].OnClickBTN");
        Assert.Equal(new[] { CoinManager.BoosterType.LAVA }, GlobalData.SelectedBoosters);
        var scenes = new System.Collections.Generic.List<string>();
        // The handler records every scene loaded from here on; the test expects the transition
        // scene, then GameScene.
        SceneManager.sceneLoaded += (scene, mode) => scenes.Add(scene.name);
        run.Run("call LevelSelectController.PlayGame", "wait 2");
        Assert.Equal(new[] { VGSceneManager.TRANSITION_SCENE, VGSceneManager.MAIN_GAME_SCENE }, scenes);
        string prefs = run.Run("prefs");
        Assert.Contains("last_level_play=22", prefs);
        Assert.Contains("Lava=1", prefs);
    }

    [Fact]
    public void WinningLevelFortyAndTakingNextOpensLevelFortyOneOnItsPage()
    {
        var run = Player(40);
        OnMap(run);
        // SelectLevel[20] on page 1 is level 40.
        run.Run("call SelectLevel[20].OnLevelClick", "wait 1", "call LevelSelectController.PlayGame", "wait 8",
            "call TutorialController.Play", "wait 3", "call ExtraBubbleStartGameController.closePopup", "wait 1");
        // Level 40's goal reached as its shots would reach it (its board is no easy one for a test to clear).
        StubEngine.RunOnMain(() => { while (GameManager.m_instance.state == GameManager.GAMESTATE.PLAYING) BubbleBoard.m_instatance.IncreaseTargetCount(); });
        Assert.Equal(GameManager.GAMESTATE.WIN, GameManager.m_instance.state);

        // After the win screen, action 0 returns to the map, which moves to page 2 and opens the
        // dialog for level 41.
        string dialog = run.Run("wait 10", "call StateController.DoAction 0", "wait 8", "show");
        Assert.Equal(2, GlobalData.currentMap);
        Assert.Contains("ConfirmPlay/Level \"41\"", dialog);
        Assert.Contains("ConfirmPlay/Goal \"Clear the top\"", dialog);
        run.Run("call LevelSelectController.PlayGame", "wait 3");
        Assert.Equal(41, GlobalData.GetCurrentLevel());
        // Level 41 starts with ten live bubbles on its board.
        Assert.Equal(10, Play.Alive().Count);
    }

    [Fact]
    public void NextAfterALevelOpensTheDialogWithTheNextLevelsGoal()
    {
        var run = Player(4);
        OnMap(run);
        run.Run("call SelectLevel[3].OnLevelClick", "wait 1", "call LevelSelectController.PlayGame", "wait 8");

        // NextLevel, called from inside level 3, opens level 4's dialog on the map.
        string dialog = run.Run("call StateController.NextLevel", "wait 4", "show");
        Assert.Contains("ConfirmPlay/Level \"4\"", dialog);
        Assert.Contains("ConfirmPlay/Goal \"Save the animals\"", dialog);
    }

    [Fact]
    public void TheDialogOffersOnlyTheBoostersTheGameAppliesAtTheStart()
    {
        var run = Player(20);
        foreach (string key in new[] { "Lava", "rainbow", "Fairy", "FireBubble", "10ExtralBubbles" })
            PlayerPrefs.SetInt(key, 1);
        OnMap(run);
        run.Run("call SelectLevel[1].OnLevelClick", "wait 1");
        // Every booster in the dialog is tapped with one of each in stock. Only lava, fairy and
        // ten extra bubbles are taken; rainbow and fire are not offered.
        for (int i = 1; i <= Map.boosters.Length; i++)
            run.Run("call BoosterItem[" + i + "].OnClickBTN");

        Assert.Equal(new[] { CoinManager.BoosterType.LAVA, CoinManager.BoosterType.FAIRY, CoinManager.BoosterType._10EXTRAL },
            GlobalData.SelectedBoosters);
    }

    [Fact]
    public void ABoosterUnlockedByProgressIsAnnouncedOnceAndANewStoreVersionIsOffered()
    {
        // Level 5 just won: lava (unlocked at 5) not yet announced.
        var run = Player(6);
        // Every notice flag is 0 and the stored store version is 1.1, so this visit shows both the
        // lava notice and the update prompt.
        PlayerPrefs.SetString("unlock_booster_notice", "{\"lava\":0,\"fairy\":0,\"rainbow\":0,\"extra_bubble_10\":0,\"fire\":0}");
        PlayerPrefs.SetString("android_app_version", "1.1");
        string map = run.Run("call VGAdsController.Play", "wait 2", "show");

        Assert.Contains("UnlockBoosterNotice/Booster/Title \"Lava Booster\"", map);
        Assert.Contains("NewUpdate/Popup", map);
        // Only the lava flag changes to 1, because lava is the one booster unlocked by level 5.
        Assert.Contains("unlock_booster_notice={\"lava\":1,\"fairy\":0,\"rainbow\":0,\"extra_bubble_10\":0,\"fire\":0}", run.Run("prefs"));

        // Closed, the notice lets the map go on: the lucky wheel opens, then a tap on level 1 opens the dialog.
        run.Run("key escape", "call SaleOffPopupController.ClosePopup", "wait 1");
        Assert.Equal(PopupSessionType.LuckyWheel, PopupSessionManager.currOpenPopupType);
        run.Run("call LevelSelectController.CloseLuckyWheelPage", "wait 1", "call SelectLevel[1].OnLevelClick", "wait 1");
        // At six unlocked levels, lava is usable and fairy still locked.
        Assert.True(Shown(Map.boosters[0].activeObject));
        Assert.True(Shown(Map.boosters[1].lockObject));

        // With the installed version stored, there is no update prompt, and lava's notice is not
        // shown again because its flag is already 1.
        PlayerPrefs.SetString("android_app_version", Application.version);
        // The two escapes leave the dialog and then the map for Home, so Play makes a fresh map
        // visit.
        string again = run.Run("key escape", "wait 1", "key escape", "call VGAdsController.Play", "wait 2", "show");
        Assert.DoesNotContain("UnlockBoosterNotice", again);
        Assert.DoesNotContain("NewUpdate/Popup", again);

        PlayerPrefs.SetString("android_app_version", "0.9");                 // older than the installed one
        Assert.DoesNotContain("NewUpdate/Popup", run.Run("key escape", "wait 1", "key escape", "call VGAdsController.Play", "wait 2", "show"));
    }

    [Fact]
    public void OneVisitOpensOneSessionPopupAndANamedPushOpensItsOwn()
    {
        var run = GameRun.Boot();
        run.Run("call VGAdsController.Play", "wait 3");
        Assert.Equal(PopupSessionType.LuckyWheel, PopupSessionManager.currOpenPopupType);
        // Once the wheel has opened, the trigger for a popup session is off.
        Assert.False(VGSceneManager.instance.TriggerPopupSession);

        run.Run("call LevelSelectController.CloseLuckyWheelPage", "wait 2");
        Assert.Equal(PopupSessionType.None, PopupSessionManager.currOpenPopupType);
        // After closing, no popup is current and the wheel is recorded as already opened.
        Assert.Equal(new[] { PopupSessionType.LuckyWheel }, PopupSessionManager.listPopupAlreadyOpened);

        // A named push opens its own popup even after this session's wheel. The push's request is
        // used up, so autoOpenPopup goes back to NONE.
        string map = run.Run("key escape", "wait 1", "push screen=daily_task", "call VGAdsController.Play", "wait 2", "show");
        Assert.Equal(PopupSessionType.DailyGift, PopupSessionManager.currOpenPopupType);
        Assert.Equal(GlobalData.Auto_Open_Popup.NONE, GlobalData.autoOpenPopup);
        Assert.Contains("Canvas/DailyGift", map);
    }

    [Fact]
    public void ASaleOffPushOpensTheSaleOffPopupOnTheMap()
    {
        var run = Player(4);
        OnMap(run);
        Assert.False(Map.saleOffPopup.isOpening);

        // The sale-off countdown starts just under 48 hours.
        Assert.Contains("Canvas/SaleOff/Time \"47:59:", run.Run("push screen=sale_off", "wait 2", "show"));
        Assert.Equal(GlobalData.Auto_Open_Popup.NONE, GlobalData.autoOpenPopup);
    }

    // The rules the map rests on.

    [Fact]
    public void TheHighestUnlockedLevelPicksThePageAndKeepsTheNextChapterLocked()
    {
        var run = Player(20);
        string map = OnMap(run);

        // Level 20 is the last on page 0, so the map stays on page 0 and the next chapter is still
        // locked.
        Assert.Equal(20, LevelSelectController.HighestID);
        Assert.Equal(0, GlobalData.currentMap);
        Assert.Contains("Number \"1\"", map);
        Assert.Contains("Number \"20\"", map);
        Assert.True(Shown(Map.mapLoader.finalGate));

        run.Run("call LevelSelectController.OpenChapterSelection", "wait 1");
        var chapters = Map.chapterController.gridLayout.GetComponentsInChildren<ChapterItemUI>();
        Assert.False(chapters[1].GetComponent<Button>().interactable);
        Assert.False(chapters[2].GetComponent<Button>().interactable);
        // NextChapter cannot move to a locked page, so currentMap stays 0.
        run.Run("key escape", "wait 1", "call LevelSelectController.NextChapter", "wait 1");
        Assert.Equal(0, GlobalData.currentMap);
    }

    [Fact]
    public void StarsShowOnlyOnUnlockedLevelsAndLevelOneIsAlwaysOpen()
    {
        var run = GameRun.Boot();
        // A star pref on a locked level is ignored: level 2 shows no stars and its button stays
        // off.
        PlayerPrefs.SetInt("LevelStar-2", 3);
        OnMap(run);

        Assert.True(Button(1).GetComponent<Button>().interactable);
        Assert.False(Shown(Button(1).lockIcon));
        Assert.False(Button(2).GetComponent<Button>().interactable);
        Assert.Equal(0, Button(2).stars.Count(Shown));

        run.Run("call SelectLevel[1].OnLevelClick", "wait 1");
        Assert.Equal("Clear the top", Map.goalText.text);
        // Level 1 has no stars yet, so no star shows in the dialog.
        Assert.Equal(0, Map.HighestStars.Count(Shown));
    }

    [Fact]
    public void ATickedBoosterIsTakenFromItsCountAndGivenBackOnASecondTapOrWhenTheDialogCloses()
    {
        var run = Player(23);
        PlayerPrefs.SetInt("Lava", 1);
        PlayerPrefs.SetInt("Fairy", 1);
        OnMap(run);
        run.Run("call SelectLevel[3].OnLevelClick", "wait 1");
        BoosterItem lava = Map.boosters[0], fairy = Map.boosters[1];

        // Ticking takes one from the stored count at once: Lava goes 1 to 0, the tick shows and
        // the plus button hides.
        run.Run("call BoosterItem[1].OnClickBTN", "call BoosterItem[2].OnClickBTN");
        Assert.Equal(0, PlayerPrefs.GetInt("Lava"));
        Assert.Equal("0", lava.count.text);
        Assert.True(Shown(lava.tick));
        Assert.False(Shown(lava.plus));
        Assert.Equal(new[] { CoinManager.BoosterType.LAVA, CoinManager.BoosterType.FAIRY }, GlobalData.SelectedBoosters);

        // A second tap gives the booster back and removes it only from the selection.
        run.Run("call BoosterItem[1].OnClickBTN");
        Assert.Equal(1, PlayerPrefs.GetInt("Lava"));
        Assert.True(Shown(lava.num));
        Assert.False(Shown(lava.tick));
        Assert.Equal(new[] { CoinManager.BoosterType.FAIRY }, GlobalData.SelectedBoosters);

        // The third booster is not in stock, so tapping it opens the buy offer and leaves the
        // selection as it was.
        string offer = run.Run("call BoosterItem[3].OnClickBTN", "wait 1", "show");
        Assert.Contains("BuyBooster/Combo1/Count \"x 3\"", offer);
        Assert.Contains("BuyBooster/Combo3/Price \"750\"", offer);
        Assert.Equal(new[] { CoinManager.BoosterType.FAIRY }, GlobalData.SelectedBoosters);

        // Closing the offer and then the dialog gives back the fairy that was still ticked and
        // empties the selection.
        run.Run("key escape", "wait 1", "key escape", "wait 1");
        Assert.False(Map.shop.BuyBoosterPopup.activeSelf);
        Assert.False(Map.ConfirmPlayMenu.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("Fairy"));
        Assert.False(fairy.isTicked);
        Assert.Empty(GlobalData.SelectedBoosters);
    }

}
