/*
 * Most tests write small level files with Play.Levels, load one with Play.Level or Play.FromMap,
 * fire with Play.At or Shooter.Next, wait in game time, then read the board through Play.Alive and
 * the creatures' own components. Classic wraps cells made by Cell and Cells into a level, and Row
 * and Xs turn world positions back into grid rows and sorted x lists for the asserts. Several
 * tests reset Dragon.active before loading their levels. Each using block disposes what
 * Play.Levels set up when it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the modes and creatures rest on, on small levels of the test's own: a top row of black
// bubbles (no colour: they never pop) holds what the test needs; one colour, so every ball is of it. Grouped: what
// counts toward a mode's goal, what a ball beside a special bubble does, what each turn does, and what the creatures
// do when hit or cut off.
public class CreatureTests
{
    // ---- what counts toward the goal ----

    [Fact]
    public void HitAWrongColourRecoloursTheShieldAndCountsNothing()
    {
        // Level 7 carries a Morgana, so up to 12 shots are tried until one lands on its fill with
        // a colour other than the shield's.
        var run = Modes.Open(7);
        var morgana = UnityEngine.Object.FindObjectOfType<Morgana>();
        bool wrong = false;
        for (int i = 0; i < 12 && !wrong; i++)
        {
            int shield = morgana.getMorganaColor();
            // The scoring gives 100 to a spot on Morgana's fill for a colour unlike the shield and
            // 0 anywhere else, so Shooter.Next picks such a shot whenever one is open.
            string[] shot = Shooter.Next((at, colour) => at.getMorganaFill() && colour != shield ? 100f : 0f);
            // The colour is read before the shot. A plan that opens with "wait 0" is taken to
            // shoot the loaded ball, and any other plan the waiting one.
            int ball = shot[0] == "wait 0" ? Play.Fired.color : Play.Waiting.color;
            run.Run(shot);
            run.Run("wait 4");
            // A ball of the shield's own colour is a valid hit, so only a wrong-colour shot is
            // checked: the shield must take a third colour, and the target count must stay 0.
            if (ball != shield)
            {
                Assert.NotEqual(shield, morgana.getMorganaColor());
                Assert.NotEqual(ball, morgana.getMorganaColor());
                Assert.Equal(0, BubbleBoard.m_instatance.getTargetCount());
                wrong = true;
            }
        }
        Assert.True(wrong);
    }

    [Fact]
    public void WheelAShotTurnsTheWheelByTheSideItHits()
    {
        // The ghost in a ring of six blacks (they stay).
        string[] ring = { "5,0", "6,0", "4,1", "6,1", "5,2", "6,2" };
        // Wheel mode: type 4 at (5,1), ringed by six type 6 cells, with one colour.
        string wheel = "{\"level\":{\"mode\":\"wheel\",\"moves\":9,\"gaps\":1,\"targets\":[10,20,30],\"randomColors\":1,"
            + "\"mapSizeY\":3,\"graph\":[" + Cell(5, 1, 4) + "," + string.Join(",", ring.Select(c => Cell(int.Parse(c.Split(',')[0]), int.Parse(c.Split(',')[1]), 6))) + "]}}";
        using (Play.Levels(wheel))
        {
            var turns = new List<float>();
            // The level is loaded again for each x, so both shots start from the same ring. At y
            // 1.45 the two xs land beside the ring's right cell and then its left cell.
            foreach (float x in new[] { 1.25f, -0.59f })   // beside the ring's right bubble, then the left one
            {
                var run = Play.Level(1);
                Vector2 centre = UnityEngine.Object.FindObjectOfType<Ghosh>().transform.position;
                // Each non-ghost bubble's angle around the ghost is recorded before the shot.
                Dictionary<Bubble, float> before = Play.Alive(b => !b.isGhosh()).ToDictionary(b => b, b => Modes.Angle(b, centre));
                run.Run(Play.At(x, 1.45f), "wait 4");
                // Mathf.DeltaAngle keeps each change within −180..180, so a bubble crossing the
                // ±180 line is not read as a near-full turn. The mean change is taken as the
                // wheel's turn.
                turns.Add(before.Keys.Average(b => Mathf.DeltaAngle(before[b], Modes.Angle(b, centre))));
            }
            // A negative product means the two sides turned the wheel opposite ways. Each turn
            // must also be between 5 and 60 degrees.
            Assert.True(turns[0] * turns[1] < 0f, "opposite turns: " + string.Join(", ", turns));
            Assert.All(turns, t => Assert.InRange(Mathf.Abs(t), 5f, 60f));
        }
    }

    // ---- a ball beside a special bubble ----

    [Fact]
    public void BesideItAnElectricClearsItsRowASleepyExplodesItsNeighboursAPlus3GivesThreeMovesASpiralAbsorbsThreeBalls()
    {
        // Row 1 black but for the special bubble at x 5 (world 0.33, 3.52); the ball lands below it.
        using (Play.Levels(Classic(Row0 + "," + Row1Around(15)), Classic(Row0 + "," + Row1Around(17)),
                   Classic(Row0 + "," + Row1Around(18)), Classic(Row0 + "," + Row1Around(10)),
                   Classic(Row0 + "," + Cells(6, 1, 0, 1, 2, 3, 6, 7, 8, 9) + "," + Cell(4, 1, 23, 0, ",\"modifiers\":[3]") + "," + Cell(5, 1, 17))))
        {
            // Level 1 (type 15): the ball below it must empty row 1, blacks included.
            var run = Play.Level(1);
            run.Run(Below, "wait 4");
            Assert.Empty(Play.Alive(b => Row(b) == 1));

            // Level 2 (type 17): x 4, 5 and 6 go (0.33 ± 0.65), leaving seven row-1 xs, and row
            // 0's 11 drop to 9.
            run = Play.Level(2);
            run.Run(Below, "wait 4");
            Assert.Equal(new[] { -2.95f, -2.29f, -1.64f, -0.98f, 1.64f, 2.29f, 2.95f }, Xs(1));   // it and its two neighbours
            Assert.Equal(9, Play.Alive(b => Row(b) == 0).Count);                                        // and the two above it

            // Level 3 (type 18): 9 moves, one spent and three added, give 11.
            run = Play.Level(3);
            run.Run(Below, "wait 4");
            Assert.Equal(9 - 1 + 3, BubbleBoard.m_instatance.getBallCount());
            Assert.Contains("BottomBar/BallNumber \"11\"", run.Run("show"));

            // Level 4 (type 10): two balls go in and the count stays the same. The third ends the
            // spiral, which leaves one bubble fewer than at the start.
            run = Play.Level(4);
            Bubble spiral = Play.Alive(b => b.isASpriral()).Single();
            int alive = Play.Alive().Count;
            run.Run(Below, "wait 4", Below, "wait 4");
            Assert.True(spiral.getAlive());
            Assert.Equal(alive, Play.Alive().Count);                 // the balls went in
            run.Run(Below, "wait 4");
            Assert.False(spiral.getAlive());
            Assert.Equal(alive - 1, Play.Alive().Count);

            run = Play.Level(5);                                     // a sleepy beside an iced dragon breaks the ice
            run.Run(Below, "wait 4");
            Assert.Empty(Play.Alive(b => b.isIce()));
        }
    }

    [Fact]
    public void AMonsterTakesTheBallThatLandsBesideItAndFiveMonstersPop()
    {
        // Row 1 is blacks around two type 19 cells at x 4 and 5.
        using (Play.Levels(Classic(Row0 + "," + Cells(6, 1, 0, 1, 2, 3, 6, 7, 8, 9) + "," + Cells(19, 1, 4, 5))))
        {
            var run = Play.Level(1);
            var counts = new List<int>();
            foreach (float dx in new[] { -0.33f, -0.98f, 0.33f })
            {
                // Each shot aims off the lowest monster (the leftmost on a tie), shifted by dx +
                // 0.33 and 0.35 below it.
                Bubble low = Play.Alive(b => b.isMonster()).OrderBy(b => b.transform.position.y).ThenBy(b => b.transform.position.x).First();
                run.Run(Play.At(low.transform.position.x + dx + 0.33f, low.transform.position.y - 0.35f), "wait 4");
                counts.Add(Play.Alive(b => b.isMonster()).Count);
            }
            // Traced monster count: 2 → 3 → 4. The third ball makes five and all of them pop,
            // giving 0, and row 1 keeps its 8 blacks.
            Assert.Equal(new[] { 3, 4, 0 }, counts);
            Assert.Equal(8, Play.Alive(b => Row(b) == 1).Count);
        }
    }

    [Fact]
    public void ABombCountsDownEachShotAndAtZeroTurnsItsRowIntoSpirals()
    {
        // The bomb's cell gets bombTimer 2 through the extra fields Cell appends.
        using (Play.Levels(Classic(Row0 + "," + Row1Around(26, ",\"bombTimer\":2"))))
        {
            var run = Play.Level(1);
            Assert.Contains("BombBubble(Clone)/Counter \"2\"", run.Run("show"));
            // Shots far off on the left, then the right: each lowers the counter by one, 2 → 1 →
            // 0.
            run.Run(Play.At(-3f, 2.9f), "wait 4");
            Assert.Contains("BombBubble(Clone)/Counter \"1\"", run.Run("show"));
            run.Run(Play.At(3f, 2.9f), "wait 4");
            Assert.Empty(Play.Alive(b => b.isBomb()));
            // At zero the bomb is gone, and all 9 bubbles left in row 1 must be spirals.
            Assert.All(Play.Alive(b => Row(b) == 1), b => Assert.True(b.isASpriral()));
            Assert.Equal(9, Play.Alive(b => Row(b) == 1).Count);
        }
    }

    // ---- what each turn does ----

    [Fact]
    public void ACloudHidesItsColourUntilANeighbourPopsIceSpreadsEachTurnAndBreaksBesideAPopTheChameleonRecolours()
    {
        // A pair of the colour at x 2 and 3 on row 1, popped by a ball beside it at x 1; the cloud or the ice at x 4.
        string pairAt2 = Cells(1, 1, 2, 3);
        // Level 1 has a type 9 cloud at x 4. Level 2 has a type 6 cell with modifiers [3] at x 4.
        // Level 3 has row 1 in three colours (x % 3) with modifiers [2] at x 5, using three random
        // colours.
        using (Play.Levels(
            Classic(Row0 + "," + pairAt2 + "," + Cell(4, 1, 9) + "," + Cells(6, 1, 7, 8)),
            Classic(Row0 + "," + pairAt2 + "," + Cells(6, 1, 0, 1, 5, 6, 7, 8) + "," + Cell(4, 1, 6, 0, ",\"modifiers\":[3]")),
            Classic(Row0 + "," + string.Join(",", Enumerable.Range(0, 10).Where(x => x != 5).Select(x => Cell(x, 1, 1, x % 3)))
                + "," + Cell(5, 1, 1, 0, ",\"modifiers\":[2]"), 3)))
        {
            var run = Play.Level(1);
            Bubble cloud = Play.Alive(b => b.isCloudy()).Single();
            // The pop must leave no plain colour-0 bubble in row 1 except the cloud, and the cloud
            // must show its colour.
            run.Run(PopThePair, "wait 4");
            Assert.Empty(Play.Alive(b => Row(b) == 1 && b.color == 0 && b != cloud));
            Assert.False(cloud.isCloudy());

            Dragon.active = 0;
            run = Play.Level(2);
            // A shot far from the ice leaves it unbroken, and the ice spreads from one cell to
            // two.
            run.Run(Play.At(2.8f, 2.9f), "wait 4");                    // far off: the ice spreads
            Assert.Equal(2, Play.Alive(b => b.isIce()).Count);
            // After the pair beside it pops, no ice may remain left of x −0.5 in row 1.
            run.Run(PopThePair, "wait 4");                              // the ice beside the pair breaks
            Assert.DoesNotContain(Play.Alive(b => b.transform.position.x < -0.5f && Row(b) == 1), b => b.isIce());

            run = Play.Level(3);
            // The chameleon's colour is sampled at the start and after a far shot on each side.
            // Each turn must change it.
            Bubble chameleon = Play.Alive(b => b.getEnemy() is Chameleon).Single();
            var colours = new List<int> { chameleon.color };
            foreach (float x in new[] { -2.8f, 2.8f })
            {
                run.Run(Play.At(x, 2.9f), "wait 4");
                colours.Add(chameleon.color);
            }
            Assert.Equal(3, colours.Count);
            Assert.NotEqual(colours[0], colours[1]);
            Assert.NotEqual(colours[1], colours[2]);
        }
    }

    [Fact]
    public void ThePlantsLeavesCannotPopAndWitherWithItsRoot()
    {
        // The root at x 5 with leaves left, right and below it, and one bubble of the colour beside it.
        using (Play.Levels(Classic(Row0 + "," + Cells(6, 1, 0, 1, 2, 3, 7, 8, 9) + "," + Cell(5, 1, 1, 0, ",\"modifiers\":[4]") + ","
            + Cell(4, 1, 1, 0, ",\"modifiers\":[5]") + "," + Cell(6, 1, 1, 0, ",\"modifiers\":[5]") + "," + Cell(5, 2, 1, 0, ",\"modifiers\":[5]")
            + "," + Cell(6, 2, 1))))
        {
            // Four Carnivous components: one root and three leaves, with the root's object shown.
            var run = Play.Level(1);
            Carnivous[] plant = UnityEngine.Object.FindObjectsOfType<Carnivous>();
            Assert.Equal(new[] { false, false, false, true }, plant.Select(p => p.isRoot()).OrderBy(r => r));
            Assert.True(plant.Single(p => p.isRoot()).root.activeSelf);
            // The ball lands beside the colour bubble at (6,2), which touches the root. The root
            // goes, and no Carnivous remains.
            run.Run(Play.At(0.75f, 2.6f), "wait 4");                   // beside the bubble under the root: they pop
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Carnivous>());
            // The three colour-0 bubbles left are the former leaves, now plain.
            Assert.Equal(3, Play.Alive(b => b.color == 0).Count);     // the leaves are plain bubbles now
            Assert.All(Play.Alive(b => b.color == 0), b => Assert.False(b.isCarnivousLeaf()));
        }
    }

    // ---- creatures ----

    [Fact]
    public void TheFrobbleOpensAnEyeEachShotAddsThreeBubblesAtTheThirdAndFallingScoresInABucket()
    {
        using (Play.Levels(Classic(Row0 + "," + Row1Around(14)), Classic(Row0 + "," + Cells(1, 1, 4, 5) + "," + Cell(5, 2, 14))))
        {
            // Level 1: type 14 in row 1 among blacks.
            var run = Play.Level(1);
            var frobble = UnityEngine.Object.FindObjectOfType<Frobble3eyes>();
            var eyes = new List<int>();
            int alive = Play.Alive().Count;
            foreach (Vector2 at in new[] { new Vector2(-2.8f, 2.9f), new Vector2(2.8f, 2.9f), new Vector2(-2.4f, 2.3f) })   // off to the sides
            {
                run.Run(Play.At(at.x, at.y), "wait 4");
                eyes.Add(frobble.getNumOfEyes());
            }
            // One eye opens per shot. At the third, three bubbles named ADDED_3EYES join the
            // board, so the count rises by 3 balls plus 3.
            Assert.Equal(new[] { 1, 2, 3 }, eyes);
            Assert.Equal(alive + 3 + 3, Play.Alive().Count);           // three balls and three new bubbles
            Assert.Equal(3, BubbleBoard.m_instatance.bubbleList.Count(b => b.name == "ADDED_3EYES"));

            run = Play.Level(2);
            frobble = UnityEngine.Object.FindObjectOfType<Frobble3eyes>();
            // Level 2 hangs the frobble at (5,2) from the pair at x 4 and 5. Popping the pair cuts
            // it off, and it must be DEAD half a second later.
            run.Run(Play.At(-0.55f, 2.8f), "wait 0.5");                // the pair it hangs from pops: it falls
            Assert.Equal(Frobble3eyes.FROBBLE.DEAD, frobble.state);
            int score = Play.Score;
            run.Run("wait 3");
            // Its fall must score one bucket's value: 100, 500 or 1000.
            Assert.Contains(Play.Score - score, new[] { 100, 500, 1000 });
            // Unity's bool conversion of an Object reads false once the object is destroyed.
            Assert.False(frobble);                                     // gone at the bottom
        }
    }

    [Fact]
    public void ABatCutOffFliesWithItsBubbleToANewSpotAndHooksItThere()
    {
        // The bat's bubble hangs from a black held by the pair; blacks on the right give it a place to go.
        using (Play.Levels(Classic(Row0 + "," + Cells(1, 1, 4, 5) + "," + Cell(5, 2, 6) + "," + Cell(5, 3, 1, 0, ",\"modifiers\":[1]")
            + "," + Cell(9, 1, 6) + "," + Cell(9, 2, 6))))
        {
            var run = Play.Level(1);
            var bat = UnityEngine.Object.FindObjectOfType<Bat>();
            Bubble carried = Play.Alive(b => b.isBat()).Single();
            // Popping the pair cuts off the black at (5,2) and the bat's bubble below it. Half a
            // second later the bat is flying.
            run.Run(Play.At(-0.55f, 2.8f), "wait 0.5");
            Assert.Equal(Bat.BATSTATE.FLY, bat.state);
            run.Run("wait 4");
            // Four seconds on, the bat rests. Its bubble is alive, sits at the bat's position, and
            // lies within 0.7 of another bubble, so it hangs there.
            Assert.Equal(Bat.BATSTATE.STATIC, bat.state);
            Assert.True(carried.getAlive());
            Assert.Equal((Vector2)carried.transform.position, (Vector2)bat.transform.position);
            Assert.Contains(Play.Alive(b => b != carried), b => Vector2.Distance(b.transform.position, carried.transform.position) < 0.7f);
        }
    }

    [Fact]
    public void AHitDragonHatchesFiresThreeBulletsRelandsSpreadingIceAndLeavesAfterItsThirdHit()
    {
        Dragon.active = 0;
        // Row 1 is blacks except an iced black at x 1. There are blacks at (2,2) and (8,2), and
        // the type 23 dragon at (5,2). One colour, 20 moves.
        using (Play.Levels(Classic(Row0 + "," + Cells(6, 1, Enumerable.Range(0, 10).Where(x => x != 1).ToArray()) + "," + Cell(1, 1, 6, 0, ",\"modifiers\":[3]")
            + "," + Cells(6, 2, 2, 8) + "," + Cell(5, 2, 23), 1, 20)))
        {
            var run = Play.Level(1);
            var dragon = UnityEngine.Object.FindObjectOfType<Dragon>();
            Bubble home = Play.Alive(b => b.isDragon()).Single();
            Vector3 from = home.transform.position;
            int alive = Play.Alive().Count;
            // One shot below the dragon. Until then steps game time until each state is reached.
            run.Run(Play.At(0f, 2.4f));                                  // below it
            Until(run, () => dragon.state == Dragon.DRAGONSTATE.IDLE);
            // On the hit the dragon goes IDLE with three bullets out.
            Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<DragonBullet>().Length);
            // When it takes off, the bullets are gone and have removed at least three bubbles.
            Until(run, () => dragon.state == Dragon.DRAGONSTATE.FLY);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<DragonBullet>());
            Assert.True(Play.Alive().Count <= alive - 3, "three bubbles shot");
            int ice = Play.Alive(b => b.isIce()).Count;
            // Once landed, its bubble is elsewhere, and ice has spread by one cell.
            Until(run, () => dragon.state == Dragon.DRAGONSTATE.STATIC);
            Assert.NotEqual(from, home.transform.position);              // landed elsewhere with its bubble
            Assert.Equal(ice + 1, Play.Alive(b => b.isIce()).Count);

            for (int hit = 2; hit <= 3; hit++)
            {
                // Hits 2 and 3 score only spots on the dragon's bubble. After each, the test waits
                // for IDLE, then for a new landing or for the dragon to leave.
                run.Run(Shooter.Next((at, colour) => at.isDragon() ? 100f : 0f));
                Until(run, () => dragon.state == Dragon.DRAGONSTATE.IDLE);
                Until(run, () => dragon.state == Dragon.DRAGONSTATE.STATIC || !dragon.gameObject.activeSelf);
            }
            Assert.False(dragon.gameObject.activeSelf);                  // flown off after its third hit
            Assert.Empty(Play.Alive(b => b.isDragon()));
        }
    }

    [Fact]
    public void IceSpreadOntoADragonBreaksBesideAPopAndGivesItsBubbleBack()
    {
        Dragon.active = 0;
        using (Play.Levels(Classic(Row0 + "," + Cell(1, 1, 6, 0, ",\"modifiers\":[3]") + "," + Cell(2, 1, 23) + "," + Cells(1, 2, 2, 3), 1, 20)))
        {
            // Opened through the map, so 8 s pass and the extra-bubble popup is closed before the
            // first shot.
            var run = Play.FromMap(1);
            run.Run("wait 8", "call ExtraBubbleStartGameController.closePopup", "wait 1");
            Bubble dragon = Play.Alive(b => b.isDragon()).Single();
            // A shot far off lets the ice spread onto the dragon's bubble.
            run.Run(Play.At(3f, 3.3f), "wait 4");                      // far off: the ice spreads onto the dragon's bubble
            Assert.True(dragon.isIce());
            // Popping the pair below breaks that ice, and the bubble must still hold the Dragon.
            run.Run(Play.At(-1.6f, 2.7f), "wait 4");                   // the pair below it pops
            Assert.False(dragon.isIce());
            Assert.IsType<Dragon>(dragon.getEnemy());
        }
    }

    /// <summary>
    /// Steps 0.1 s of game time up to 100 times (10 s), then asserts, so a state never reached
    /// fails here.
    /// </summary>
    static void Until(GameRun run, Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++)
            run.Run("wait 0.1");
        Assert.True(done());
    }

    [Fact]
    public void AShotTurnsTheGearsChainAndTheRabbitRuns()
    {
        // One gear at (5,2), direction 0, with six chain cells around it.
        const string gears = ",\"gears\":[{\"direction\":0,\"gears\":[[5,2]],\"chains\":[[4,2],[6,2],[4,1],[5,1],[4,3],[5,3]]}]";
        using (Play.Levels(Classic(Row0 + "," + Cells(6, 1, 1, 4, 5) + "," + Cells(6, 2, 4, 6) + "," + Cell(5, 2, 21) + "," + Cells(6, 3, 4, 5), 1, 9, gears)))
        {
            var run = Play.Level(1);
            Bubble gear = Play.Alive(b => b.isGear()).Single();
            // The chain is every non-gear bubble below row 0 within 0.8 of the gear. Six are
            // expected.
            List<Bubble> chain = Play.Alive(b => !b.isGear() && Row(b) > 0 && Vector2.Distance(b.transform.position, gear.transform.position) < 0.8f);
            Dictionary<Bubble, Vector2> before = chain.ToDictionary(b => b, b => (Vector2)b.transform.position);
            var rabbit = UnityEngine.Object.FindObjectOfType<RabbitGear>().GetComponent<Spine.Unity.SkeletonAnimation>();
            // A shot far from the gear.
            run.Run(Play.At(-2.3f, 2.9f));                              // far from it
            var played = new List<string>();
            // The rabbit's animation is sampled 30 times at 0.1 s. Its first two distinct names
            // must be Idle, then run.
            for (int i = 0; i < 30; i++)
                played.Add(run.Run("wait 0.1") + rabbit.AnimationName);
            Assert.Equal(new[] { "Idle", "run" }, played.Distinct().Take(2));
            Assert.Equal(6, chain.Count);
            // Each chain bubble must have moved more than 0.5 onto another's starting spot (within
            // 0.05), so the chain rotated its bubbles among its own places.
            Assert.All(chain, b =>                                      // each moved on to another's place
            {
                Vector2 now = b.transform.position;
                Assert.True(Vector2.Distance(before[b], now) > 0.5f);
                Assert.Contains(before.Values, p => Vector2.Distance(p, now) < 0.05f);
            });
        }
    }

    // ---- levels ----

    static readonly string Row0 = Cells(6, 0, Enumerable.Range(0, 11).ToArray());

    // Beside the pair at row 1, x 2 and 3 (the ball meets the top row and settles at x 1).
    static readonly string PopThePair = Play.At(-2f, 3.3f);

    // Below the special bubble at row 1, x 5.
    static readonly string Below = Play.At(0.33f, 2.9f);

    static string Row1Around(int type, string extra = "")
    {
        // Row 1 holds type 6 at x 0–9 except 5, and the given type at x 5, with extra inside that
        // cell.
        return Cells(6, 1, 0, 1, 2, 3, 4, 6, 7, 8, 9) + "," + Cell(5, 1, type, 0, extra);
    }

    static string Classic(string cells, int colours = 1, int moves = 9, string extra = "")
    {
        // One-colour classic level: 9 moves, gaps 6, targets 10/20/30 and mapSizeY 4 by default.
        // Extra is appended inside the level object after the graph, as the gears list is.
        return "{\"level\":{\"mode\":\"classic\",\"moves\":" + moves + ",\"gaps\":6,\"targets\":[10,20,30],\"randomColors\":" + colours
            + ",\"mapSizeY\":4,\"graph\":[" + cells + "]" + extra + "}}";
    }

    static string Cells(int type, int y, params int[] xs)
    {
        // One cell per x, all of the same type and row.
        return string.Join(",", xs.Select(x => Cell(x, y, type)));
    }

    static string Cell(int x, int y, int type, int colour = 0, string extra = "")
    {
        // Extra is appended inside the cell object, so fields such as modifiers or bombTimer join
        // that one cell.
        return "{\"type\":\"" + type + "\",\"x\":" + x + ",\"y\":" + y + ",\"color\":" + colour + extra + "}";
    }

    // The row of a bubble of these levels (the top row at y 4.1, 0.585 apart).
    static int Row(Bubble b)
    {
        // Example: y 3.52 gives (4.1 − 3.52) / 0.585 ≈ 0.99, which rounds to row 1.
        return (int)Math.Round((4.1f - b.transform.position.y) / 0.585f);
    }

    static float[] Xs(int row)
    {
        // The x positions in a row, rounded to 0.01 and sorted, so they can be compared to a fixed
        // array.
        return Play.Alive(b => Row(b) == row).Select(b => (float)Math.Round(b.transform.position.x, 2)).OrderBy(x => x).ToArray();
    }
}
