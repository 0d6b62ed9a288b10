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

    [Fact]
    public void NumbersWrittenAsTextReadAndTheTopRowIsTheLowestY()
    {
        string project = Directory.CreateTempSubdirectory("level-test").FullName;
        string levels = Path.Combine(project, "Assets", "LoadScreen", "Resources", "levels");
        Directory.CreateDirectory(levels);
        File.WriteAllText(Path.Combine(levels, "041.json"),
            "{\"level\":{\"mode\":\"wheel\",\"moves\":\"12\",\"gaps\":\"1\",\"targets\":[\"10\",20,\"30\"],\"randomColors\":\"2\",\"mapSizeY\":\"5\"," +
            "\"graph\":[{\"type\":\"1\",\"x\":\"3\",\"y\":\"4\",\"color\":\"1\"},{\"type\":\"26\",\"x\":4,\"y\":2,\"bombTimer\":\"5\",\"modifiers\":[\"3\"]}]}}");
        Environment.SetEnvironmentVariable("UNITY_PROJECT_PATH", project);
        MapData map;
        try
        {
            map = GlobalData.GetLevelData(41);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_PROJECT_PATH", null);
            Directory.Delete(project, true);
        }
        Assert.Equal(GlobalData.GameMode.WHEEL, map.mode);
        Assert.Equal(new[] { 12, 1, 2, 5 }, new[] { map.moves, map.gaps, map.randomColors, map.mapSizeY });
        Assert.Equal(new[] { 10, 20, 30 }, map.targets);
        Assert.Equal(new[] { 3, 4, 1 }, new[] { map.bubbleData[0].x, map.bubbleData[0].y, map.bubbleData[0].color });
        Assert.Equal(new[] { 3 }, map.bubbleData[1].modifiers);
        Assert.Equal(5, map.bubbleData[1].bombTimer);
        Assert.Equal(2, map.getTopY());
    }
}
