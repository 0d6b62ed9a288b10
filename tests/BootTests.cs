/*
 * Two start-up checks driven through GameRun: the loading scene's timing into Home, and Home's
 * Play opening the map while setting the popup-session trigger.
 */
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void LoadingSceneShowsFourSecondsThenHome()
    {
        // At 3.9 s the loading scene must still be the active one.
        var run = GameRun.Start("wait 3.9");
        Assert.Equal(VGSceneManager.LOADING_SCENE, SceneManager.GetActiveScene().name);
        Assert.Contains("LoadingController", run.Run("show"));

        // Another 0.2 s takes the run past 4 s, so Home must be active by then.
        string home = run.Run("wait 0.2", "show");
        Assert.Equal(VGSceneManager.HOME_SCENE, SceneManager.GetActiveScene().name);
        Assert.Contains("HomeController", home);
        Assert.DoesNotContain("LoadingController", home);
        Assert.Contains("VGSceneManager", home);
        Assert.True(VGSceneManager.instance.TriggerHomeScene);
    }

    [Fact]
    public void PlayOnHomeOpensTheLevelMap()
    {
        var run = GameRun.Start("wait 5");
        Assert.False(VGSceneManager.instance.TriggerPopupSession);

        run.Run("call VGAdsController.Play");
        Assert.Equal(VGSceneManager.LEVEL_SELECT_SCENE, SceneManager.GetActiveScene().name);
        Assert.True(VGSceneManager.instance.TriggerPopupSession); // before the map's popups take it

        string map = run.Run("wait 1", "show");
        Assert.Contains("LevelSelectController", map);
        Assert.DoesNotContain("HomeController", map);
    }
}
