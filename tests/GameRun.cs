// Test helpers: a fresh run of the player, as a user would start it, with its own PlayerPrefs folder; what the tests
// share (the game's log, stored stamps set back, settings); a level of the board scene and the shots of a plain player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun
{
    public readonly StringWriter Output = new StringWriter();
    public readonly Player Player;

    // The project folder. The game reads its files relative to it, as the player does when run from there.
    public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourcePath()), ".."));

    static GameRun()
    {
        Environment.SetEnvironmentVariable("UNITY_PROJECT_PATH", Root);
        Directory.SetCurrentDirectory(Root);
    }

    static string SourcePath([System.Runtime.CompilerServices.CallerFilePath] string path = null)
    {
        return path;
    }

    public GameRun()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("game-test").FullName);
        StubEngine.Reset();
        NewStart();
        Player = new Player(Output);
    }

    // The game's statics as a new start of the game leaves them.
    static void NewStart()
    {
        LevelSelectController.NewUnlockedLevel = LevelSelectController.LastVisit = -1;
        LevelSelectController.CurrentID = LevelSelectController.newButtonID = -1;
        LevelSelectController.needShowPlayDialog = LevelSelectController.needUpdateMoveSquirrelIcon = false;
        LevelSelectController.NewButton = LevelSelectController.LastButton = LevelSelectController.HighestButton = null;
        PopupSessionManager.currOpenPopupType = PopupSessionType.None;
        PopupSessionManager.listPopupAlreadyOpened.Clear();
        GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.NONE;
        GlobalData.SelectedBoosters.Clear();
        GlobalData.startGameWithBooster = GlobalData.StartGame_With_Booster.NONE;
        GameManager.isReallyFailed = false;
        GlobalData.numberTurnWheelByVideo = 0;
        CartController.isWatchVideoforDoubleReward = CartController.isDoubleRewardReady = false;
        PotionInProgress.finishCountDown = false;
    }

    // Starts the player from LoadingScene and runs the given commands.
    public static GameRun Start(params string[] commands)
    {
        return StartWith(() => { }, commands);
    }

    // As Start, with what `stored` sets kept on the phone from an earlier session.
    public static GameRun StartWith(Action stored, params string[] commands)
    {
        var run = new GameRun();
        stored();
        run.Player.Start();
        run.Run(commands);
        return run;
    }

    // The game started again on the same phone (the same PlayerPrefs), after `change` edits what is stored, at Home.
    public static GameRun Relaunch(Action change)
    {
        string folder = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        return StartWith(() =>
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            StubEngine.Reset();
            change();
        }, "wait 5");
    }

    // A fresh player at Home with these PlayerPrefs (as the game stores them).
    public static GameRun Boot(params (string key, int value)[] prefs)
    {
        var run = Start("wait 5");
        foreach (var (key, value) in prefs)
            PlayerPrefs.SetInt(key, value);
        return run;
    }

    // The level chosen and GameScene loaded through the transition scene, as the map's Play does.
    public static void Open(int level)
    {
        StubEngine.RunOnMain(() =>
        {
            GlobalData.SetCurrentLevel(level);
            LoadingSceneController.AsyncLoadScene(VGSceneManager.MAIN_GAME_SCENE, true);
        });
    }

    // Runs the commands and returns what they printed.
    public string Run(params string[] commands)
    {
        var text = Output.GetStringBuilder();
        int from = text.Length;
        foreach (string command in commands)
            Player.Execute(command);
        return text.ToString(from, text.Length - from);
    }

    // What the game logged (standard error) while the commands ran.
    public static string Logged(GameRun run, params string[] commands)
    {
        return Logged(() => run.Run(commands));
    }

    public static string Logged(Action body)
    {
        TextWriter error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try { body(); }
        finally { Console.SetError(error); }
        return log.ToString();
    }

    // Sets a stored tick stamp back by that many seconds, as if they had passed with the game closed.
    public static void Pass(string key, long seconds)
    {
        PlayerPrefs.SetString(key, (long.Parse(PlayerPrefs.GetString(key)) - seconds * TimeSpan.TicksPerSecond).ToString());
    }

    // Runs the body with the setting (an environment variable) set, and clears it after.
    public static void With(string setting, string value, Action body)
    {
        Environment.SetEnvironmentVariable(setting, value);
        try { body(); }
        finally { Environment.SetEnvironmentVariable(setting, null); }
    }

    // Runs the body with the remote-config console holding these values (a JSON object, key → value).
    public static void WithRemoteConfig(string json, Action body)
    {
        string config = Path.Combine(Directory.CreateTempSubdirectory("config").FullName, "remote-config.json");
        File.WriteAllText(config, json);
        With("FIREBASE_REMOTE_CONFIG_FILE", config, body);
    }
}

// Test helper: a level of the board scene reached as Play on the map reaches it, and what the board holds.
static class Play
{
    // The level open and playing: its hint closed and the extra-bubbles offer declined.
    public static GameRun Level(int level, params (string key, int value)[] prefs)
    {
        return Open(GameRun.Boot(prefs), level);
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
        GameRun run = GameRun.Boot(prefs);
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
}

// Test helper: the next shot of a plain player. It follows the ball along each of a fan of directions (bouncing off
// the walls) to the first bubble it meets, and takes the direction whose landing joins the biggest group of the ball's
// colour (with the waiting ball too, swapping first); `worth` adds what a level's goal prefers.
static class Shooter
{
    const float Launcher = -1.6f, Wall = 3.27f, Hit = 0.36f, R = 7.2f / 11f;

    // A shot that left the board as it was (the ball went by): its direction is not taken again until the board changes.
    static string lastBoard;
    static float lastAngle;
    static readonly List<float> missed = new List<float>();

    public static string[] Next(Func<Bubble, int, float> worth = null)
    {
        List<Bubble> alive = Play.Alive();
        string board = string.Join(";", alive.Select(b => b.color + "@" + b.transform.position));
        if (board == lastBoard)
            missed.Add(lastAngle);
        else
            missed.Clear();
        float best = float.MinValue, bestAngle = 90f;
        bool bestSwap = false;
        float ceiling = BubbleBoard.m_instatance.topLine.transform.position.y;
        foreach (bool swap in new[] { false, true })
        {
            GameObject loaded = swap ? BubbleBoard.m_instatance.waitBall : BubbleBoard.m_instatance.firedBall;
            if (!loaded) continue;
            Ball ball = loaded.GetComponent<Ball>();
            for (float angle = 12f; angle <= 168f; angle += 1.5f)
            {
                if (missed.Any(a => Mathf.Abs(a - angle) < 2f))
                    continue;
                Bubble hit;
                Vector2 end = Follow(angle, alive, ceiling, out hit);
                if (hit == null && BubbleBoard.m_instatance.isOnWheelMode())
                    continue;   // the wheel has no ceiling: a ball that meets nothing is lost
                float value = Value(end, ball.color, alive) + (worth != null && hit != null ? worth(hit, ball.color) : 0f) - (swap ? 0.01f : 0f);
                if (value > best)
                {
                    best = value;
                    bestAngle = angle;
                    bestSwap = swap;
                }
            }
        }
        lastBoard = board;
        lastAngle = bestAngle;
        float a = bestAngle * Mathf.Deg2Rad;
        Vector2 at = new Vector2(0f, Launcher) + 3f * new Vector2(Mathf.Cos(a), Mathf.Sin(a));
        return new[] { bestSwap ? "touch 360 440" : "wait 0", "wait 0.5", Play.At(at.x, at.y) };
    }

    // HIT: a shield bubble Morgana is in, with a ball of her colour.
    public static float AtShield(Bubble hit, int colour)
    {
        var morgana = hit.getEnemy() as Morgana;
        return morgana != null && hit.getMorganaFill() && colour == morgana.getMorganaColor() ? 100f : 0f;
    }

    // Where the ball's centre stops: by the first bubble it comes within reach of, or at the ceiling.
    static Vector2 Follow(float angle, List<Bubble> alive, float ceiling, out Bubble hit)
    {
        float a = angle * Mathf.Deg2Rad;
        Vector2 p = new Vector2(0f, Launcher), d = new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * 0.04f;
        hit = null;
        int bounces = 0;
        for (int i = 0; i < 1000; i++)
        {
            p += d;
            if (Mathf.Abs(p.x) > Wall)
            {
                if (++bounces > 1) return p;
                d.x = -d.x;
                p.x = Mathf.Sign(p.x) * Wall;
            }
            if (p.y >= ceiling - R / 2f) return p;
            foreach (Bubble b in alive)
                if (Vector2.Distance(p, b.transform.position) < Hit)
                {
                    hit = b;
                    return p;
                }
        }
        return p;
    }

    // The ball's colour next to where it lands: the group it joins (3 or more pop), and a little for height.
    static float Value(Vector2 end, int colour, List<Bubble> alive)
    {
        var group = new List<Bubble>();
        foreach (Bubble b in alive)
            if (b.color == colour && Vector2.Distance(end, b.transform.position) < R * 1.3f)
                group.Add(b);
        for (int i = 0; i < group.Count; i++)
            foreach (Bubble o in alive)
                if (o.color == colour && !group.Contains(o) && Vector2.Distance(o.transform.position, group[i].transform.position) < R * 1.15f)
                    group.Add(o);
        float value = group.Count >= 2 ? 10f + group.Count : group.Count;
        return value + end.y * 0.01f;
    }
}
