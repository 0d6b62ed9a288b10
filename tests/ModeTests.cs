/*
 * Plays three shipped levels, one for each mode other than CLASSIC, until each is won, and checks
 * the win state and the complete popup. Every turn follows the same order: fire the shooter's next
 * shot, wait for the board to settle, then read the game's state and the board. Each loop runs
 * while GameManager.m_instance.state stays PLAYING and has a cap on its turns. Modes.Open clears
 * the HIT level's start-up offer before play begins. Modes.Angle gives the polar angles that the
 * wheel test compares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The modes beside CLASSIC, each won from the player on a shipped level (SAVE, HIT, WHEEL).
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
        // The cap of 20 shots ends the loop if the level never finishes. The loop also ends on the
        // first turn after the state leaves PLAYING.
        for (int i = 0; i < 20 && GameManager.m_instance.state == GameManager.GAMESTATE.PLAYING; i++)
        {
            run.Run(Shooter.Next());
            run.Run("wait 4");
            counts.Add(BubbleBoard.m_instatance.getTargetCount());
            // After each settled shot, the board's target count must equal the number of frogs in
            // their dead state. So each freed frog counts as one target.
            Assert.Equal(counts.Last(), frogs.Count(f => f.isOnDead()));
        }
        // Sorting must leave the list unchanged, so the count never drops between shots. For
        // example, 0,0,1,2 passes and 0,1,0 fails.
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
        GameRun run = GameRun.Boot();
        GameRun.Open(16);
        run.Run("wait 2");
        var morgana = UnityEngine.Object.FindObjectOfType<Morgana>();
        Assert.Equal(Morgana.MORGANASTATE.INVISIBLE, morgana.state);
        // Polls in steps of a quarter second, at most 40 times (10 seconds in all), until the
        // fly-in state begins.
        for (int i = 0; i < 40 && GameManager.m_instance.state != GameManager.GAMESTATE.MORGANAFLYING; i++)
            run.Run("wait 0.25");
        run.Run("wait 0.5");
        Assert.Equal(Morgana.MORGANASTATE.FLYTOWARD, morgana.state);     // the game waits for her
        Assert.Equal(GameManager.GAMESTATE.MORGANAFLYING, GameManager.m_instance.state);
        // The offer is closed only after the fly-in has had time to finish. Only then does the
        // state go back to PLAYING.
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
            // Once the count reaches 1, her hook bubble must differ from the bubble she held at
            // the start.
            if (counts.Last() == 1)
                Assert.NotEqual(first, morgana.getHook());      // she moved on to the other shield
        }
        // The distinct non-zero counts must be exactly 1 and then 2, so the shields break one at a
        // time and two break in all.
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
            // Before the shot, records the angle of each living non-ghost bubble around the
            // ghost's starting position.
            Dictionary<Bubble, float> before = Play.Alive(b => !b.isGhosh()).ToDictionary(b => b, b => Modes.Angle(b, centre));
            run.Run(Shooter.Next());
            run.Run("wait 4");
            // A bubble still alive after the shot counts as turned if its angle moved by more than
            // 5 degrees. DeltaAngle wraps around, so a move from 179 to -179 counts as 2 degrees,
            // not 358.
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
        // Only HIT levels show the extra-bubbles offer after the fly-in, so levels in other modes
        // are returned as Play.Level left them.
        if (BubbleBoard.m_instatance.m_mode == GlobalData.GameMode.HIT)
            run.Run("wait 2", "call ExtraBubbleStartGameController.closePopup", "wait 1");
        return run;
    }

    // Where a bubble is around the wheel's centre, in degrees.
    public static float Angle(Bubble b, Vector2 centre)
    {
        Vector2 d = (Vector2)b.transform.position - centre;
        // Atan2 gives an angle from -180 to 180 degrees, measured from the positive x axis. For
        // example, a bubble straight above the centre gives 90.
        return Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
    }
}
