using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Around the board: out of moves and the game over, the in-game boosters, pause, quit, the back key, the
// help clip, the hint and the start offer, and the checks of a won or lost last move.
public class GameFlowTests
{
    [Fact]
    public void OutOfMovesOffersMovesForCoinsThenDecliningEndsTheGameLosesALifeAndReplaysWithABooster()
    {
        var run = Play.Level(2);
        StubEngine.RunOnMain(() => PelneVia.pelneVia.AddCoin(500, false));
        OutOfMoves(run, 25);
        string offer = run.Run("show");
        Assert.Equal(GameManager.GAMESTATE.LOSE, GameManager.m_instance.state);
        Assert.Contains("UI/Popups/OutOfMoves/Popup/Offer/Gift1/Count \"x5\"", offer);
        int price = int.Parse(UnityEngine.Object.FindObjectOfType<OutOffMoveController>().txtPrice.text);
        int coins = CoinControl.instance.getCurrentCoins();

        string resumed = run.Run("call OutOffMoveController.BuyExtraMoveBuyCoin BuyMoves", "wait 4", "show");
        Assert.Equal(GameManager.GAMESTATE.PLAYING, GameManager.m_instance.state);
        Assert.Contains("BottomBar/BallNumber \"5\"", resumed);
        Assert.DoesNotContain("OutOfMoves/Popup", resumed);
        Assert.Equal(coins - price, CoinControl.instance.getCurrentCoins());

        OutOfMoves(run, 5);
        int lives = PlayerPrefs.GetInt("current_lives");
        string over = run.Run("call OutOffMoveController.CloseAddExtraBubble", "wait 3", "show");
        Assert.Contains("UI/Popups/GameOverPopup/Score \"" + Play.Score + "\"", over);
        Assert.Equal(lives - 1, PlayerPrefs.GetInt("current_lives"));

        run.Run("call GameOverPopupController.WatchVideoToReplayWithBooster", "wait 9", "call TutorialController.Play", "wait 2");
        Assert.Equal(VGSceneManager.MAIN_GAME_SCENE, SceneManager.GetActiveScene().name);
        Assert.Equal(25, BubbleBoard.m_instatance.getBallCount());
        Assert.True(BubbleBoard.m_instatance.isUsingSuperAim);       // the aim booster the video gave
    }

    [Fact]
    public void TheBallBoostersRainbowFireAndLavaChangeTheBallAndWhatItHits()
    {
        var run = Play.Level(2);
        StubEngine.RunOnMain(() => PelneVia.pelneVia.AddCoin(2000, false));
        Assert.Equal(1, Use(run, 1));                       // rainbow
        Assert.Equal(2, Play.Fired.getEffectID());
        Assert.Contains("BubbleBoard/Ball(Clone)/RainbowBubble(Clone)", run.Run("show"));
        Assert.Equal(2, PlayerPrefs.GetInt("rainbow"));

        // The fire ball burns straight up through every row and the top row's bubble there.
        run.Run("touch 360 440", "wait 1", "touch 360 440", "wait 1");   // swapped away and back
        Assert.Equal(2, Play.Fired.getEffectID());
        Use(run, 2);
        Assert.Equal(3, Play.Fired.getEffectID());
        Assert.Equal(3, PlayerPrefs.GetInt("rainbow"));     // the rainbow it replaced is given back
        run.Run("drag 360 900 360 1000", "wait 4");
        Assert.Empty(Play.Alive(b => Math.Abs(b.transform.position.x) < 0.3f));
        Assert.True(BubbleBoard.m_instatance.getTargetCount1() >= 1);

        // The lava ball burns the bubbles round where it lands, whatever their colour.
        Use(run, 3);
        Assert.Equal(1, Play.Fired.getEffectID());
        int alive = Play.Alive().Count;
        run.Run(Play.AtLowest(-1.64f), "wait 4");
        Assert.True(Play.Alive().Count <= alive - 3);
        Assert.Equal(0, Play.Fired.getEffectID());
    }

    [Fact]
    public void SuperAimFairyMorphingWandAndTenMoreBubbles()
    {
        var run = Play.Level(2);
        StubEngine.RunOnMain(() => PelneVia.pelneVia.AddCoin(5000, false));
        DrawLine line = DrawLine.instance;
        run.Run(Play.At(-3.2f, -1.1f), "wait 3");
        Assert.InRange(line.topLineParticle.transform.position.x, -1.5f, 0f);
        Use(run, 7);                                         // +10
        Assert.Equal(34, BubbleBoard.m_instatance.getBallCount());

        run.Run("call BoosterItem[4].OnClickBTN", "wait 1", "call BuyBoosterController.BuyComboX3", "wait 1", "call BoosterItem[4].OnClickBTN", "wait 0.5");
        Assert.Equal(GameManager.GAMESTATE.PAUSE, GameManager.m_instance.state);   // the aim line sweeps
        run.Run("wait 4");
        Assert.Equal(GameManager.GAMESTATE.PLAYING, GameManager.m_instance.state);
        Assert.True(BubbleBoard.m_instatance.isUsingSuperAim);
        // Aimed low at the left wall: the bounce runs on to the right wall (the short line ends 6 units from the
        // launcher, near the middle).
        run.Run(Play.At(-3.2f, -1.1f));
        Assert.True(line.topLineParticle.transform.position.x > 3f);
        run.Run("wait 4");

        // The morphing wand: No gives it back; after Yes the colour of the bubble picked goes to another colour.
        Use(run, 6, "wait 1");
        Assert.Contains("UI/Popups/MorphingConfirm", run.Run("show"));
        Assert.Equal(2, PlayerPrefs.GetInt("MorphingWand"));
        run.Run("call StateController.ConfirmMorphingWand false", "wait 1");
        Assert.Equal(3, PlayerPrefs.GetInt("MorphingWand"));
        Assert.DoesNotContain("MorphingGlow", run.Run("show"));
        Use(run, 6, "wait 1");
        int[] before = Play.Alive().Select(b => b.color).Distinct().ToArray();
        run.Run("call StateController.ConfirmMorphingWand true", "wait 1");
        int[] after = Play.Alive().Select(b => b.color).Distinct().ToArray();
        Assert.Equal(before.Length - 1, after.Length);
        Assert.DoesNotContain("MorphingConfirm", run.Run("show"));

        // The fairy turns a bubble into a special one when the board next moves.
        Use(run, 5, "wait 1");
        for (int i = 0; i < 12 && !Play.Alive(b => b.typeId == 15 || b.typeId == 17 || b.typeId == 18).Any(); i++)
            run.Run(Play.AtLowest(-1.64f), "wait 4");
        Assert.NotEmpty(Play.Alive(b => b.typeId == 15 || b.typeId == 17 || b.typeId == 18));
    }

    [Fact]
    public void PauseResumeTheBackKeyAndQuitWhichCostsALifeAndGoesToTheMap()
    {
        var run = Play.Level(2);
        run.Run("drag 360 900 40 640", "wait 3");           // a shot: leaving now costs a life
        Assert.Contains("UI/Popups/PausePopup", run.Run("call StateController.PauseOn", "wait 1", "show"));
        Assert.Equal(GameManager.GAMESTATE.PAUSE, GameManager.m_instance.state);
        run.Run("drag 360 900 360 1000", "wait 2");          // no shot while paused
        Assert.Equal(24, BubbleBoard.m_instatance.getBallCount());
        Assert.DoesNotContain("PausePopup", run.Run("call StateController.PauseOn", "wait 1", "show"));
        Assert.Equal(GameManager.GAMESTATE.PLAYING, GameManager.m_instance.state);

        Assert.Contains("UI/Popups/PausePopup", run.Run("key escape", "wait 1", "show"));
        Assert.DoesNotContain("PausePopup", run.Run("key escape", "wait 1", "show"));

        // Back from another app: paused.
        Assert.Contains("UI/Popups/PausePopup", run.Run("focus 0", "wait 1", "focus 1", "wait 2", "show"));
        int lives = PlayerPrefs.GetInt("current_lives");
        run.Run("call QuitLevelPopupController.OpenQuitLevelPopup", "wait 1");
        Assert.Contains("UI/Popups/QuitLevelPopup", run.Run("show"));
        run.Run("call QuitLevelPopupController.QuitToMainMenu", "wait 3");
        Assert.Equal(VGSceneManager.LEVEL_SELECT_SCENE, SceneManager.GetActiveScene().name);
        Assert.Equal(lives - 1, PlayerPrefs.GetInt("current_lives"));
    }

    [Fact]
    public void TheHintOnItsLevelsTheStartOfferAndTheHelpClip()
    {
        var run = GameRun.Boot();
        GameRun.Open(2);
        run.Run("wait 8");
        Assert.Contains("UI/Tutorial/PopupTutorial/Text", run.Run("show"));
        Assert.Equal(GameManager.GAMESTATE.TUTOR, GameManager.m_instance.state);   // play waits for the hint
        string offer = run.Run("call TutorialController.Play", "wait 3", "show");
        Assert.Contains("UI/Popups/ExtraBubbles/Popup/Bubbles \"+5\"", offer);
        Assert.Contains("UI/Popups/ExtraBubbles/Popup/Price \"100\"", offer);
        run.Run("drag 360 900 360 1000", "wait 2");           // the offer covers the board
        Assert.Equal(25, BubbleBoard.m_instatance.getBallCount());
        StubEngine.RunOnMain(() => PelneVia.pelneVia.AddCoin(100, false));
        run.Run("call ExtraBubbleStartGameController.BuyExtraBubble", "wait 4");
        Assert.Contains("BottomBar/BallNumber \"30\"", run.Run("show"));
        Assert.Equal(0, CoinControl.instance.getCurrentCoins());

        // The help clip: the first time only; a tap on it asks to watch, No goes back to play.
        run.Run("call BubbleBoard.HelpBonusBtn", "wait 3");
        Assert.Equal(GameManager.GAMESTATE.HELP, GameManager.m_instance.state);
        Assert.Contains("UI/HelpClip/watchDialog", run.Run("touch 360 900", "wait 1", "show"));
        run.Run("call HelpClip.NoBtn", "wait 1");
        Assert.Equal(GameManager.GAMESTATE.PLAYING, GameManager.m_instance.state);
        run.Run("call BubbleBoard.HelpBonusBtn", "wait 1");
        Assert.Equal(GameManager.GAMESTATE.PLAYING, GameManager.m_instance.state);

        // A level without a hint starts straight away.
        GameRun.Open(10);
        run.Run("wait 8");
        Assert.DoesNotContain("PopupTutorial", run.Run("show"));
        Assert.Equal(GameManager.GAMESTATE.PLAYING, GameManager.m_instance.state);
    }

    [Fact]
    public void ExtraBubblesBoughtAtTheStartTakeTheirPriceOffTheCoinsShown()
    {
        var run = Play.FromMap(2, ("FirstBonusCoin", 1), ("Coin", 1000));
        run.Run("wait 8", "call TutorialController.Play", "wait 3");
        string bought = run.Run("call ExtraBubbleStartGameController.BuyExtraBubble", "wait 4", "show");
        Assert.Contains("UI/TopBar/Coins \"900\"", bought);
    }

    // ---- rules ----

    [Fact]
    public void ALastMoveThatClearsTheGoalWinsAndOneThatDoesNotLoses()
    {
        // The colour at x 3 and 4 (their stars are the two to free), black elsewhere; one move.
        string level = "{\"level\":{\"mode\":\"classic\",\"moves\":1,\"gaps\":2,\"targets\":[10,20,30],\"randomColors\":1,"
            + "\"mapSizeY\":1,\"graph\":[" + string.Join(",", Enumerable.Range(0, 11).Select(x =>
                "{\"type\":\"" + (x == 3 || x == 4 ? 1 : 6) + "\",\"x\":" + x + ",\"y\":0}")) + "]}}";
        using (Play.Levels(level))
        {
            var run = Play.Level(1);
            run.Run(Play.At(-1.0f, 3.5f), "wait 12");
            Assert.Equal(GameManager.GAMESTATE.WIN, GameManager.m_instance.state);
            Assert.Contains("UI/Popups/CompletePopup", run.Run("show"));

            run = Play.Level(1);
            run.Run(Play.At(3.0f, 3.5f), "wait 4");           // among the blacks: nothing pops
            Assert.Equal(GameManager.GAMESTATE.LOSE, GameManager.m_instance.state);
            Assert.Contains("UI/Popups/OutOfMoves/Popup", run.Run("show"));
        }
    }

    [Fact]
    public void ARainbowBallPopsTheGroupOfEachColourItTouches()
    {
        // Top row: A A B B, black, A, then black.
        int[] colours = { 0, 0, 1, 1, -1, 0, -1, -1, -1, -1, -1 };
        string level = "{\"level\":{\"mode\":\"classic\",\"moves\":9,\"gaps\":11,\"targets\":[1000,2000,3000],\"randomColors\":2,"
            + "\"mapSizeY\":1,\"graph\":[" + string.Join(",", colours.Select((c, x) =>
                "{\"type\":\"" + (c < 0 ? 6 : 1) + "\",\"x\":" + x + ",\"y\":0,\"color\":" + Math.Max(c, 0) + "}")) + "]}}";
        using (Play.Levels(level))
        {
            var run = Play.Level(1);
            StubEngine.RunOnMain(() => PelneVia.pelneVia.AddCoin(300, false));
            Use(run, 1);
            run.Run(Play.At(-2.29f, 3.5f), "wait 4");          // under x 1 (A) and x 2 (B)
            Assert.Equal(new[] { 0f }, Play.Alive(b => b.color != 8).Select(b => (float)Math.Round(b.transform.position.x, 2)));
            Assert.Equal(7, Play.Alive().Count);                        // the blacks and the A apart stay
        }
    }

    // Buys three of the n-th in-game booster when none is left (through its buy popup), then uses one.
    static int Use(GameRun run, int n, string wait = "wait 3")
    {
        var item = UnityEngine.Object.FindObjectsOfType<BoosterItem>()[n - 1];
        if (PlayerPrefs.GetInt(CoinManager.KEYITEM[(int)item.type]) == 0)
            run.Run("call BoosterItem[" + n + "].OnClickBTN", "wait 1", "call BuyBoosterController.BuyComboX3", "wait 1");
        run.Run("call BoosterItem[" + n + "].OnClickBTN", wait);
        return n;
    }

    // Shoots at the left wall until no move is left and the offer is up.
    static void OutOfMoves(GameRun run, int moves)
    {
        for (int i = 0; i < moves; i++)
            run.Run("drag 360 900 40 640", "wait 2");
        run.Run("wait 3");
        Assert.Equal(0, BubbleBoard.m_instatance.getBallCount());
    }
}
