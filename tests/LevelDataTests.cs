using System;
using System.IO;
using System.Linq;
using Xunit;

// Level files read through Resources into MapData (GameRun puts each test in the project folder,
// where the player runs and the game reads some files relative to it).
public class LevelDataTests
{
    public LevelDataTests()
    {
        new GameRun();
    }

    [Fact]
    public void ALevelLoadsItsModeMovesTargetsBubblesGroupsAndGears()
    {
        MapData gears = GlobalData.GetLevelData(26);
        Assert.Equal(GlobalData.GameMode.CLASSIC, gears.mode);
        Assert.Equal(30, gears.moves);
        Assert.Equal(6, gears.gaps);
        Assert.Equal(new[] { 400, 1200, 2400 }, gears.targets);
        Assert.Equal(-1, gears.bubbleData[0].behaviour); // not 0, which reads as a frog
        Assert.Equal(21, gears.bubbleData.Single(b => b.x == 5 && b.y == 2).type);
        Assert.Null(gears.groupsData);
        Assert.True(gears.gearsData.Single().isAGearPos(new UnityEngine.Vector2(5, 2)));
        Assert.True(gears.gearsData.Single().isAChainPos(new UnityEngine.Vector2(4, 3)));

        MapData frogs = GlobalData.GetLevelData(4);
        Assert.Equal(GlobalData.GameMode.SAVE, frogs.mode);
        Assert.Null(frogs.gearsData);
        Assert.All(frogs.groupsData, g => Assert.Equal(0, g.behaviour));
        Assert.Equal(new[] { 0, 1 }, GlobalData.GetLevelData(30).gearsData.Select(g => g.direction));
    }

    // The level-scan tool's scene, started as `dotnet run --project player ReadMap` from a project folder: each tile
    // type of levels 401–600 is logged once, with the level where it first stands.
    [Fact]
    public void TheReadMapSceneLogsEachTileTypeWithTheLevelWhereItFirstAppears()
    {
        string project = Directory.CreateTempSubdirectory("readmap").FullName;
        string levels = Directory.CreateDirectory(Path.Combine(project, "Assets", "LoadScreen", "Resources", "levels")).FullName;
        for (int i = 401; i <= 600; i++)
            File.WriteAllText(Path.Combine(levels, i + ".json"), "{\"level\":{\"graph\":[{\"type\":\"" + (i == 450 ? 77 : 1) + "\"}]}}");
        Directory.SetCurrentDirectory(project);
        try
        {
            var run = new GameRun();
            string log = GameRun.Logged(() => { run.Player.Start("ReadMap"); run.Run("wait 1"); });
            Assert.Contains(" , Level  401: 1\n , Level  401: 1 , Level  450: 77\n", log.Replace("\r", ""));
        }
        finally
        {
            Directory.SetCurrentDirectory(GameRun.Root);
        }
    }
}
