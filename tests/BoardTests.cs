using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The board scene: a level loaded from its file, aiming and shooting, drops, the ceiling, the win, and the
// rules they rest on (matching, orphans, scoring and stars, the goal count).
public class BoardTests
{
    [Fact]
    public void PlayOnTheMapLoadsTheLevelItsGoalAndStarsAndTheTickedBoosters()
    {
        var run = GameRun.Boot(("Lava", 1), ("Fairy", 1), ("10ExtralBubbles", 1));
        run.Run("call VGAdsController.Play", "wait 2", "call LevelSelectController.CloseLuckyWheelPage", "wait 1",
            "call SelectLevel[1].OnLevelClick", "wait 1");
        // The dialog's booster buttons: lava, fairy, +10.
        run.Run("call BoosterItem[1].OnClickBTN", "call BoosterItem[2].OnClickBTN", "call BoosterItem[3].OnClickBTN",
            "call LevelSelectController.PlayGame", "wait 1");
        Assert.Equal(VGSceneManager.MAIN_GAME_SCENE, SceneManager.GetActiveScene().name);

        string intro = run.Run("show");
        Assert.Contains("UI/Popups/GoalBanner/ClearTheTop", intro);
        Assert.Contains("UI/TopBar/Target \"4/6\"", intro);           // 11 stars, 7 under the top row's bubbles
        Assert.Contains("UI/TopBar/CLASSICGoal", intro);
        Assert.Equal(18, Play.Alive().Count);
        Assert.Equal(new[] { 100f / 600f, 300f / 600f, 1f }.Select(r => -85 + r * 170),
            GameManager.m_instance.StarTargetFlags.Select(f => f.GetComponent<RectTransform>().anchoredPosition.x));

        string started = run.Run("wait 8", "call TutorialController.Play", "wait 4", "show");
        Assert.DoesNotContain("GoalBanner", started);
        Assert.Contains("BottomBar/BallNumber \"30\"", started);       // 20 moves and the +10
        Assert.Equal(1, Play.Fired.getEffectID());                     // the lava ball
        Assert.Single(Play.Alive(), b => b.typeId == 15 || b.typeId == 17 || b.typeId == 18);   // the fairy's
    }

    [Fact]
    public void ADragAimsAndShootsTheBallBouncesSticksAndPopsAndTheLoadedBubblesSwap()
    {
        var run = Play.Level(2);
        Assert.Contains("BottomBar/BallNumber \"25\"", run.Run("show"));
        int fired = Play.Fired.color, waiting = Play.Waiting.color;
        run.Run("touch 360 440", "wait 1");
        Assert.Equal(new[] { waiting, fired }, new[] { Play.Fired.color, Play.Waiting.color });

        // Aimed at the left wall: the line stops on the wall (where it bounces); the ball goes there and comes back.
        Ball ball = Play.Fired;
        run.Run("drag 360 900 40 640");
        Assert.Equal(-3.27f, DrawLine.waypoints[1].x, 1);
        var xs = new List<float>();
        for (int i = 0; i < 40 && ball.isOnFlying(); i++)
        {
            xs.Add(ball.transform.position.x);
            run.Run("wait 0.02");
        }
        Assert.InRange(xs.Min(), -3.3f, -3.1f);
        Assert.True(xs.Last() > xs.Min() + 1f);
        run.Run("wait 3");
        Assert.Contains("BottomBar/BallNumber \"24\"", run.Run("show"));

        // Two pops in a row: three or more of the ball's colour go, and the second scores more a bubble.
        int alive = Play.Alive().Count, before = Play.Score;
        run.Run(Shooter.Next());
        run.Run("wait 4");
        Assert.True(Play.Alive().Count <= alive - 2, "a group of three or more pops");
        Assert.True(BubbleBoard.m_instatance.getHitTimeCount() >= 1);
        int streak = BubbleBoard.m_instatance.getHitTimeCount();
        run.Run(Shooter.Next());
        run.Run("wait 4");
        Assert.Equal(streak + 1, BubbleBoard.m_instatance.getHitTimeCount());
        Assert.True(Play.Score > before);
        Assert.Contains("UI/TopBar/Score \"" + Play.Score + "\"", run.Run("show"));

        // A shot let go below the launcher is no shot.
        string moves = "BottomBar/BallNumber \"" + BubbleBoard.m_instatance.getBallCount() + "\"";
        Assert.Contains(moves, run.Run("drag 360 900 360 180", "wait 2", "show"));
    }

    [Fact]
    public void CutOffBubblesDropIntoABucketAndTheCeilingFollowsTheLowestRow()
    {
        var run = Play.Level(2);
        var board = BubbleBoard.m_instatance;
        // Three pops (the second at a blue group off the left wall): the last cuts one bubble off, which drops.
        run.Run("touch 360 440", "wait 1", "drag 360 900 40 640", "wait 4", "drag 360 900 550 830", "wait 0.5");
        Assert.Equal(1, GameManager.m_instance.NumOfDropBubble);
        int score = Play.Score;
        run.Run("wait 4");
        Assert.Equal(0, GameManager.m_instance.NumOfDropBubble);
        Assert.Contains(Play.Score - score, new[] { 500, 800, 1000 });

        // Bubbles stacked below the sixth row push the board up; clearing them brings it back down.
        float ceiling = board.topLine.transform.position.y, highest = ceiling;
        bool down = false;
        for (int i = 0; i < 12 && !down; i++)
        {
            run.Run(Play.AtLowest(-1.64f), "wait 4");
            highest = Math.Max(highest, board.topLine.transform.position.y);
            down = board.topLine.transform.position.y < highest - 0.1f;
        }
        Assert.True(highest >= ceiling + 0.58f, "pushed up a row");
        Assert.True(down, "pulled back down");
    }

    [Fact]
    public void ClearingTheTopWinsSavesTheProgressShootsTheRestAndOffersTheNextLevel()
    {
        var run = Play.Level(1);
        run.Run(Shooter.Next());
        run.Run("wait 3");
        Assert.Equal(GameManager.GAMESTATE.WIN, GameManager.m_instance.state);
        string prefs = run.Run("wait 10", "prefs");
        Assert.Contains("Max_Level_Complete=1", prefs);
        Assert.Contains("LevelUnlocked-2=1", prefs);
        Assert.Contains("levels_score={\"levels_score\":[{\"score\":\"" + Play.Score + "\"", prefs);
        int stars = PlayerPrefs.GetInt("LevelStar-1");
        Assert.InRange(stars, 1, 3);

        string popup = run.Run("show");
        Assert.Contains("BottomBar/BallNumber \"0\"", popup);           // the balls left were shot up for the bonus
        Assert.Contains("UI/Popups/CompletePopup/Score \"" + Play.Score + "\"", popup);
        Assert.Contains("UI/Popups/CompletePopup/VideoCoins \"1 x\"", popup);
        Assert.Equal(stars, UnityEngine.Object.FindObjectOfType<CompletePopupController>().stars.Count(s => s.activeSelf));

        run.Run("call StateController.DoAction 0", "wait 3");
        Assert.Equal(VGSceneManager.LEVEL_SELECT_SCENE, SceneManager.GetActiveScene().name);
        run.Run("call LevelSelectController.PlayGame", "wait 3");
        Assert.Equal(VGSceneManager.MAIN_GAME_SCENE, SceneManager.GetActiveScene().name);
        Assert.Equal(2, GlobalData.GetCurrentLevel());
    }

    // ---- rules ----

    // One colour on the board (each ball is of it), black bubbles (no colour) hanging off it.
    static readonly string HangingBlacks = "{\"level\":{\"mode\":\"classic\",\"moves\":9,\"gaps\":12,\"targets\":[10,20,30],\"randomColors\":1,"
        + "\"mapSizeY\":3,\"graph\":[" + Cell(5, 0, 1) + "," + Cell(4, 1, 1) + "," + Cell(5, 1, 1) + ","
        + Cell(6, 2, 6) + "," + Cell(7, 2, 6) + "," + Cell(8, 2, 6) + "," + Cell(0, 0, 6) + "," + Cell(0, 1, 6) + "]}}";

    [Fact]
    public void AGroupOfThreePopsAndWhatHungOnlyFromItDrops()
    {
        using (Play.Levels(HangingBlacks))
        {
            var run = Play.Level(1);
            Assert.Equal(8, Play.Alive().Count);
            run.Run("drag 360 900 327 900", "wait 0.5");     // under the left one of the pair
            // The ball and the three of its colour pop; the three blacks held by them drop; the pair of blacks on the
            // left wall hangs from its own root.
            Assert.Equal(3, GameManager.m_instance.NumOfDropBubble);
            run.Run("wait 5");
            Assert.Equal(new[] { -3.27f, -2.95f }, Play.Alive().Select(b => (float)Math.Round(b.transform.position.x, 2)).OrderBy(x => x));
            Assert.Equal(0, GameManager.m_instance.NumOfDropBubble);
            Assert.Equal(4 * 15, Play.Score % 100);                  // 15 a popped bubble; the drops 500 to 1000 each
            Assert.InRange(Play.Score - 60, 3 * 500, 3 * 1000);
        }
    }

    // One colour in pairs along the top row, black bubbles (no colour: never a ball's) between them: B c c B c c B c c B c.
    static readonly string Pairs = "{\"level\":{\"mode\":\"classic\",\"moves\":9,\"gaps\":12,\"targets\":[1000,2000,3000],\"randomColors\":1,"
        + "\"mapSizeY\":1,\"graph\":[" + string.Join(",", new[] { 6, 1, 1, 6, 1, 1, 6, 1, 1, 6, 1 }.Select((t, x) => Cell(x, 0, t))) + "]}}";

    [Fact]
    public void TwoOfAColourStayThreePopAndEachPopScoresByTheStreakWhichAMissEnds()
    {
        using (Play.Levels(Pairs))
        {
            var run = Play.Level(1);
            run.Run(Play.At(-2.3f, 3.5f), "wait 4");      // under the pair at x 1, 2: 3 × 15
            Assert.Equal(45, Play.Score);
            run.Run(Play.At(-0.3f, 3.5f), "wait 4");      // under the pair at x 4, 5: 3 × 20, a streak of two
            Assert.Equal(105, Play.Score);
            run.Run(Play.At(3.0f, 3.5f), "wait 4");       // under the last one and a black: two of the colour stay
            Assert.Equal(105, Play.Score);
            Assert.Equal(2, Play.Alive(b => b.transform.position.x > 2.5f && b.color != 8).Count);
            run.Run(Play.At(1.6f, 3.5f), "wait 4");       // under the pair at x 7, 8: 3 × 15 again
            Assert.Equal(150, Play.Score);
        }
    }

    [Fact]
    public void TheGoalCountsFreedStarsANewRootOverAStarTakesOneBackAndTheLastWins()
    {
        // Free top cells at x 0 and 1, black at x 2, the colour at x 3 and 4, black from x 5 on: 9 stars covered.
        using (Play.Levels("{\"level\":{\"mode\":\"classic\",\"moves\":9,\"gaps\":3,\"targets\":[10,20,30],\"randomColors\":1,"
            + "\"mapSizeY\":1,\"graph\":[" + string.Join(",", Enumerable.Range(2, 9).Select(x => Cell(x, 0, x == 3 || x == 4 ? 1 : 6))) + "]}}"))
        {
            var run = Play.Level(1);
            Assert.Contains("UI/TopBar/Target \"2/3\"", run.Run("show"));
            run.Run(Play.At(-2.9f, 4.3f), "wait 3");      // to the free ceiling, where it touches no other of its colour
            Assert.Contains("UI/TopBar/Target \"1/3\"", run.Run("show"));
            Assert.Equal(GameManager.GAMESTATE.PLAYING, GameManager.m_instance.state);
            run.Run(Play.At(-1.0f, 3.5f), "wait 3");      // under x 3 and 4: their two stars freed
            Assert.Equal(GameManager.GAMESTATE.WIN, GameManager.m_instance.state);
        }
    }

    static string Cell(int x, int y, int type, int colour = 0)
    {
        return "{\"type\":\"" + type + "\",\"x\":" + x + ",\"y\":" + y + ",\"color\":" + colour + "}";
    }
}
