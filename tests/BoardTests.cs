using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The board scene: a level loaded from its file, aiming and shooting, drops, the ceiling, the win (J5–J8), and the
// rules they rest on (matching, orphans, scoring and stars, the goal count).
public class BoardTests
{
    [Fact]
    public void PlayOnTheMapLoadsTheLevelItsGoalAndStarsAndTheTickedBoosters()
    {
        var run = Play.Boot(("Lava", 1), ("Fairy", 1), ("10ExtralBubbles", 1));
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
        run.Run(Play.AtOwnColour());
        run.Run("wait 4");
        Assert.True(Play.Alive().Count <= alive - 2, "a group of three or more pops");
        Assert.True(BubbleBoard.m_instatance.getHitTimeCount() >= 1);
        int streak = BubbleBoard.m_instatance.getHitTimeCount();
        run.Run(Play.AtOwnColour());
        run.Run("wait 4");
        Assert.Equal(streak + 1, BubbleBoard.m_instatance.getHitTimeCount());
        Assert.True(Play.Score > before);
        Assert.Contains("UI/TopBar/Score \"" + Play.Score + "\"", run.Run("show"));

        // A shot let go below the launcher is no shot.
        string moves = "BottomBar/BallNumber \"" + BubbleBoard.m_instatance.getBallCount() + "\"";
        Assert.Contains(moves, run.Run("drag 360 900 360 180", "wait 2", "show"));
    }

    [Fact]
    public void ABallSticksToTheCeilingAsARootOverItsStar()
    {
        var run = Play.Level(1);
        run.Run("drag 360 900 687 1070", "wait 3");   // at the free right end of the top row
        Bubble top = Play.Alive().OrderByDescending(b => b.transform.position.x).First();
        Assert.Equal(3.27f, top.transform.position.x, 1);
        Assert.Equal(4.1f, top.transform.position.y, 1);
        Assert.True(top.isroot);
        Assert.Contains("UI/TopBar/Target \"3/6\"", run.Run("show"));   // its star is covered again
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
        run.Run(Play.AtOwnColour());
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

// Test helper: a level of the board scene reached as Play on the map reaches it, and what the board holds.
static class Play
{
    const float Launcher = -1.6f;

    // A fresh player at Home with these PlayerPrefs (as the game stores them).
    public static GameRun Boot(params (string key, int value)[] prefs)
    {
        GlobalData.SelectedBoosters.Clear();
        GlobalData.startGameWithBooster = GlobalData.StartGame_With_Booster.NONE;
        GameManager.isReallyFailed = false;
        var run = GameRun.Start("wait 5");
        foreach (var (key, value) in prefs)
            PlayerPrefs.SetInt(key, value);
        return run;
    }

    // The level open and playing: its hint closed and the extra-bubbles offer declined.
    public static GameRun Level(int level, params (string key, int value)[] prefs)
    {
        return Open(Boot(prefs), level);
    }

    public static GameRun Open(GameRun run, int level)
    {
        GameRun.Open(level);
        run.Run("wait 8", "call TutorialController.Play", "wait 3", "call ExtraBubbleStartGameController.closePopup", "wait 1");
        Assert.Equal(GameManager.GAMESTATE.PLAYING, GameManager.m_instance.state);
        return run;
    }

    // The level unlocked and opened from the map as a user does: its button tapped, then Play.
    public static GameRun FromMap(int level, params (string key, int value)[] prefs)
    {
        GameRun run = Boot(prefs);
        PlayerPrefs.SetInt("LevelUnlocked-" + level, 1);
        run.Run("call VGAdsController.Play", "wait 2", "call LevelSelectController.CloseLuckyWheelPage", "wait 1",
            "call SelectLevel[" + level + "].OnLevelClick", "wait 1", "call LevelSelectController.PlayGame");
        return run;
    }

    // Level files of the test (001, 002, …) in a project folder of their own, until disposed.
    public static IDisposable Levels(params string[] files)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(GameRun).TypeHandle);   // sets the game's folder
        string game = Environment.GetEnvironmentVariable("UNITY_PROJECT_PATH");
        string project = Directory.CreateTempSubdirectory("board-test").FullName;
        string levels = Path.Combine(project, "Assets", "Levels", "Resources", "levels");
        Directory.CreateDirectory(levels);
        for (int i = 0; i < files.Length; i++)
            File.WriteAllText(Path.Combine(levels, (i + 1).ToString("000") + ".json"), files[i]);
        Environment.SetEnvironmentVariable("UNITY_PROJECT_PATH", project);
        return new Restore(project, game);
    }

    sealed class Restore : IDisposable
    {
        readonly string project, game;
        public Restore(string project, string game) { this.project = project; this.game = game; }
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_PROJECT_PATH", game);
            Directory.Delete(project, true);
        }
    }

    // The balls in the launcher (null when there is none).
    public static Ball Fired { get { return BallOf(BubbleBoard.m_instatance.firedBall); } }
    public static Ball Waiting { get { return BallOf(BubbleBoard.m_instatance.waitBall); } }
    static Ball BallOf(GameObject go) { return go ? go.GetComponent<Ball>() : null; }
    public static int Score { get { return int.Parse(GameManager.m_instance.scoretxt.text); } }

    public static List<Bubble> Alive(Func<Bubble, bool> where = null)
    {
        return BubbleBoard.m_instatance.bubbleList.Where(b => b && b.getAlive() && b.gameObject.activeSelf && (where == null || where(b))).ToList();
    }

    // A drag from the top of the board to a world point: the ball flies towards it when the finger lifts.
    public static string At(float x, float y)
    {
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag 360 900 {0:0} {1:0}", 360 + 100 * x, 640 + 100 * y);
    }

    // At the lowest bubble near this column, from just below it.
    public static string AtLowest(float x)
    {
        Bubble low = Alive(b => Math.Abs(b.transform.position.x - x) < 0.5f).OrderBy(b => b.transform.position.y).First();
        return At(low.transform.position.x, low.transform.position.y - 0.2f);
    }

    // At the lowest bubble of the fired ball's colour that the ball reaches straight and that has one of its colour
    // beside it (swapping first when only the waiting ball's colour has one).
    public static string[] AtOwnColour()
    {
        Bubble target = Reachable(Fired.color);
        string swap = "wait 0";
        if (target == null && Waiting != null)
        {
            target = Reachable(Waiting.color);
            swap = "touch 360 440";
        }
        return new[] { swap, "wait 0.5", At(target.transform.position.x, target.transform.position.y - 0.2f) };
    }

    static Bubble Reachable(int colour)
    {
        List<Bubble> alive = Alive();
        return alive.Where(b => b.color == colour && alive.Any(o => o != b && o.color == colour && Near(o, b)) && Clear(b, alive))
            .OrderBy(b => b.transform.position.y).FirstOrDefault();
    }

    static bool Near(Bubble a, Bubble b) { return Vector2.Distance(a.transform.position, b.transform.position) < 0.75f; }

    // Nothing else within a bubble's reach of the line from the launcher to it.
    static bool Clear(Bubble target, List<Bubble> alive)
    {
        Vector2 from = new Vector2(0f, Launcher), to = target.transform.position, d = to - from;
        foreach (Bubble o in alive)
        {
            if (o == target) continue;
            Vector2 p = (Vector2)o.transform.position - from;
            float t = Vector2.Dot(p, d) / d.sqrMagnitude;
            if (t > 0f && t < 1f && Mathf.Abs(p.x * d.y - p.y * d.x) / d.magnitude < 0.62f) return false;
        }
        return true;
    }
}
