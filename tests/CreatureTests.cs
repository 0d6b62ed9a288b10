using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class CreatureTests
{
    readonly ITestOutputHelper log;
    public CreatureTests(ITestOutputHelper log) { this.log = log; }

    [Theory]
    [InlineData(4)]
    [InlineData(7)]
    [InlineData(9)]
    [InlineData(11)]
    [InlineData(14)]
    [InlineData(16)]
    [InlineData(19)]
    [InlineData(22)]
    [InlineData(24)]
    [InlineData(27)]
    [InlineData(33)]
    [InlineData(5)]
    [InlineData(6)]
    [InlineData(8)]
    [InlineData(10)]
    [InlineData(12)]
    [InlineData(13)]
    [InlineData(15)]
    [InlineData(17)]
    [InlineData(18)]
    [InlineData(20)]
    [InlineData(21)]
    [InlineData(23)]
    [InlineData(25)]
    [InlineData(26)]
    [InlineData(28)]
    [InlineData(30)]
    [InlineData(32)]
    [InlineData(37)]
    [InlineData(38)]
    [InlineData(39)]
    [InlineData(40)]
    public void Scratch(int level)
    {
        var err = new System.IO.StringWriter();
        var old = Console.Error;
        Console.SetError(err);
        try
        {
            var run = Open(level);
            log.WriteLine(Dump());
            for (int i = 0; i < 40 && GameManager.m_instance.state == GameManager.GAMESTATE.PLAYING; i++)
            {
                string[] shot = Shooter.Next(Shooter.AtShield);
                run.Run(shot);
                run.Run("wait 4");
                log.WriteLine("shot " + i + ": " + shot[0] + " " + shot[2] + " -> target " + BubbleBoard.m_instatance.getTargetCount1() + " alive " + Play.Alive().Count + " state " + GameManager.m_instance.state + " moves " + BubbleBoard.m_instatance.getBallCount());
                if (Environment.GetEnvironmentVariable("W5_DUMP") == "1") log.WriteLine(Dump());
            }
            run.Run("wait 10");
            log.WriteLine("END state " + GameManager.m_instance.state);
            log.WriteLine(run.Run("show").Split('\n').Where(l => !l.Contains("Bubble(Clone)") && !l.StartsWith("UI/Boosters") && !l.StartsWith("Buckets") && (!l.StartsWith("UI/Popups") || l.Contains("Complete") || l.Contains("GameOver"))).Aggregate("", (x, y) => x + y + "\n"));
        }
        finally
        {
            Console.SetError(old);
            foreach (var l in err.ToString().Split('\n').Where(l => l.Contains("xception")).GroupBy(l => l.Length > 300 ? l.Substring(0, 300) : l))
                log.WriteLine("ERR x" + l.Count() + " " + l.Key);
        }
    }

    // A shipped level open and playing (as Play.Level), with the extra-bubbles offer that comes after Morgana flew in
    // declined too.
    static GameRun Open(int level)
    {
        GameRun run = Play.Level(level);
        if (BubbleBoard.m_instatance.m_mode == GlobalData.GameMode.HIT)
            run.Run("wait 2", "call ExtraBubbleStartGameController.closePopup", "wait 1");
        return run;
    }

    string Dump()
    {
        var sb = new System.Text.StringBuilder();
        foreach (Bubble b in Play.Alive().OrderByDescending(b => Math.Round(b.transform.position.y, 1)).ThenBy(b => b.transform.position.x))
        {
            Enemy e = b.getEnemy();
            sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "({0:0.00},{1:0.00}) c{2} t{3} {4}{5}\n", b.transform.position.x, b.transform.position.y, b.color, b.typeId, e == null ? "" : e.getType().ToString(), b.isroot ? " root" : "");
        }
        var board = BubbleBoard.m_instatance;
        sb.AppendLine("fired " + (board.firedBall ? Play.Fired.color : -99) + " waiting " + (board.waitBall ? Play.Waiting.color : -99) + " target " + board.getTargetCount1() + " state " + GameManager.m_instance.state);
        sb.AppendLine(Fields(board, "state", "bubbleSwapping", "touchArea", "flyingBall", "iskillprocessed", "isOnFireBall", "m_morgana") + " eff " + (board.effball != null && board.effball.isEffectApllying));
        return sb.ToString();
    }

    static string Fields(object o, params string[] names)
    {
        var sb = new System.Text.StringBuilder();
        foreach (string n in names)
        {
            var f = o.GetType().GetField(n, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            object v = f == null ? "?" : f.GetValue(o);
            if (v is UnityEngine.Object uo) v = uo ? uo.name + (v is Morgana m ? ":" + m.state : "") : "none";
            sb.Append(n + "=" + v + " ");
        }
        return sb.ToString();
    }
}

// Test helper: the next shot of a plain player. It follows the ball along each of a fan of directions (bouncing off
// the walls) to the first bubble it meets, and takes the direction whose landing joins the biggest group of the ball's
// colour (with the waiting ball too, swapping first); `worth` adds what a level's goal prefers.
static class Shooter
{
    const float Launcher = -1.6f, Wall = 3.27f, Hit = 0.45f, R = 7.2f / 11f;

    public static string[] Next(Func<Bubble, int, float> worth = null)
    {
        List<Bubble> alive = Play.Alive();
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
