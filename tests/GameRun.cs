// Test helper: a fresh run of the player, as a user would start it, with its own PlayerPrefs folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun
{
    public readonly StringWriter Output = new StringWriter();
    public readonly Player Player;

    // The game reads its files relative to the project folder, as the player does when run from there.
    static GameRun()
    {
        string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourcePath()), ".."));
        Environment.SetEnvironmentVariable("UNITY_PROJECT_PATH", root);
        Directory.SetCurrentDirectory(root);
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
        GlobalData.numberTurnWheelByVideo = 0;
        CartController.isWatchVideoforDoubleReward = CartController.isDoubleRewardReady = false;
        PotionInProgress.finishCountDown = false;
    }

    // Starts the player from LoadingScene and runs the given commands.
    public static GameRun Start(params string[] commands)
    {
        var run = new GameRun();
        run.Player.Start();
        run.Run(commands);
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
}
