using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The modes beside CLASSIC, each won from the player on a shipped level (J9 SAVE, J10 HIT, J11 WHEEL).
public class ModeTests
{
    [Fact]
    public void SaveEachFreedFrogCountsAndFreeingTheLastWins()
    {
        var run = Modes.Open(4);
        Assert.Contains("UI/TopBar/Target \"0/2\"", run.Run("show"));
        var frogs = UnityEngine.Object.FindObjectsOfType<Frog>();
        Assert.Equal(2, frogs.Length);
        var counts = new List<int>();
        for (int i = 0; i < 20 && GameManager.m_instance.state == GameManager.GAMESTATE.PLAYING; i++)
        {
            run.Run(Shooter.Next());
            run.Run("wait 4");
            counts.Add(BubbleBoard.m_instatance.getTargetCount());
            Assert.Equal(counts.Last(), frogs.Count(f => f.isOnDead()));
        }
        Assert.Equal(counts.OrderBy(c => c), counts);
        Assert.Equal(2, counts.Last());
        Assert.Equal(GameManager.GAMESTATE.WIN, GameManager.m_instance.state);
        string won = run.Run("wait 10", "show");
        Assert.Contains("UI/TopBar/Target \"2/2\"", won);
        Assert.Contains("UI/Popups/CompletePopup", won);
    }

    [Fact]
    public void ASaveLevelOpensWithItsGoalBanner()
    {
        string intro = Play.FromMap(4).Run("wait 1", "show");
        Assert.Contains("UI/Popups/GoalBanner/SaveTheAnimals", intro);
    }

    [Fact]
    public void HitMorganaFliesInBeforePlayEachShieldOfHerColourBreaksAndTheLastWins()
    {
        GameRun run = Play.Boot();
        GameRun.Open(16);
        run.Run("wait 2");
        var morgana = UnityEngine.Object.FindObjectOfType<Morgana>();
        Assert.Equal(Morgana.MORGANASTATE.INVISIBLE, morgana.state);
        for (int i = 0; i < 40 && GameManager.m_instance.state != GameManager.GAMESTATE.MORGANAFLYING; i++)
            run.Run("wait 0.25");
        run.Run("wait 0.5");
        Assert.Equal(Morgana.MORGANASTATE.FLYTOWARD, morgana.state);     // the game waits for her
        Assert.Equal(GameManager.GAMESTATE.MORGANAFLYING, GameManager.m_instance.state);
        run.Run("wait 5", "call ExtraBubbleStartGameController.closePopup", "wait 1");
        Assert.Equal(GameManager.GAMESTATE.PLAYING, GameManager.m_instance.state);
        Assert.Equal(Morgana.MORGANASTATE.STATIC, morgana.state);
        Bubble first = morgana.getHook();
        Assert.Equal(first.transform.position, morgana.transform.position);

        var counts = new List<int>();
        for (int i = 0; i < 20 && GameManager.m_instance.state == GameManager.GAMESTATE.PLAYING; i++)
        {
            run.Run(Shooter.Next(Shooter.AtShield));
            run.Run("wait 4");
            counts.Add(BubbleBoard.m_instatance.getTargetCount());
            if (counts.Last() == 1)
                Assert.NotEqual(first, morgana.getHook());      // she moved on to the other shield
        }
        Assert.Equal(new[] { 1, 2 }, counts.Distinct().Where(c => c > 0));
        Assert.Equal(GameManager.GAMESTATE.WIN, GameManager.m_instance.state);
        Assert.Contains("UI/Popups/CompletePopup", run.Run("wait 10", "show"));
    }

    [Fact]
    public void WheelEachShotTurnsTheWheelAndClearingItLetsTheGhostFlyOffAndWin()
    {
        var run = Modes.Open(9);
        Ghosh ghost = UnityEngine.Object.FindObjectOfType<Ghosh>();
        Vector2 centre = ghost.transform.position;
        bool turned = false;
        for (int i = 0; i < 30 && GameManager.m_instance.state == GameManager.GAMESTATE.PLAYING; i++)
        {
            Dictionary<Bubble, float> before = Play.Alive(b => !b.isGhosh()).ToDictionary(b => b, b => Modes.Angle(b, centre));
            run.Run(Shooter.Next());
            run.Run("wait 4");
            turned |= before.Keys.Any(b => b.getAlive() && Mathf.Abs(Mathf.DeltaAngle(before[b], Modes.Angle(b, centre))) > 5f);
        }
        Assert.True(turned);
        Assert.Equal(Ghosh.GHOSHSTATE.FLY, ghost.state);
        Assert.Equal(GameManager.GAMESTATE.WIN, GameManager.m_instance.state);
        Assert.Contains("UI/Popups/CompletePopup", run.Run("wait 10", "show"));
    }
}

// Test helper: a shipped level open and playing (as Play.Level), with the extra-bubbles offer that a HIT level makes
// after Morgana flew in declined too.
static class Modes
{
    public static GameRun Open(int level)
    {
        GameRun run = Play.Level(level);
        if (BubbleBoard.m_instatance.m_mode == GlobalData.GameMode.HIT)
            run.Run("wait 2", "call ExtraBubbleStartGameController.closePopup", "wait 1");
        return run;
    }

    // Where a bubble is around the wheel's centre, in degrees.
    public static float Angle(Bubble b, Vector2 centre)
    {
        Vector2 d = (Vector2)b.transform.position - centre;
        return Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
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
