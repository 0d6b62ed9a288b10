using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// Rewarded videos through VideoController and the ad stand-ins (the persistent one of the boot scene).
public class VideoRewardTests
{
    [Fact]
    public void ACoinVideoOpensTheClaimPopupWhoseCloseAddsTheCoins()
    {
        var run = GameRun.Start("wait 5", "call VGAdsController.Play", "wait 1");
        PlayerPrefs.SetInt(Const.NUMBER_COIN_WATCH_VIDEO, 3);
        int coins = PlayerPrefs.GetInt("Coin");

        run.Run("call CartController.WatchVideoToGetCoin", "wait 0.5");
        Assert.Equal("x3", UnityEngine.Object.FindObjectOfType<ClaimCoinPopupController>().coinNumberTxt.text);
        Assert.Equal(coins, PlayerPrefs.GetInt("Coin"));

        run.Run("call ClaimCoinPopupController.ClosePopup", "wait 2.5");
        Assert.Equal(coins + 3, PlayerPrefs.GetInt("Coin"));
    }

    // AdMob reports the close right after the reward: the life is given once and the close undoes nothing.
    [Fact]
    public void AHeartVideoGivesOneLifeOnceThoughAdmobThenReportsTheClose()
    {
        var run = new GameRun();
        PlayerPrefs.SetString("ad_priority", "{\"video\": \"admob,unity\"}");
        run.Player.Start();
        run.Run("wait 5");
        StubEngine.RunOnMain(() =>
        {
            LivesManager.instance.LooseOneLife();
            LivesManager.instance.LooseOneLife();
            VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.HEART);
        });
        run.Run("wait 2");
        Assert.Equal("4", LivesManager.instance.GetCurrentLivesMsg());
        Assert.True(Advertisement.IsReady()); // the Unity video was not the one played
        Assert.NotEqual(0, PelneVia.pelneVia.GetLastTimeWatchVideoForHeart());
        Assert.Equal(VideoController.VIDEO_TYPE.NONE, VideoController.instance.video_type);
    }

    [Fact]
    public void WithNoVideoAvailableNothingIsGranted()
    {
        var run = GameRun.Start("wait 5");
        StubEngine.RunOnMain(LivesManager.instance.LooseOneLife);
        run.Run("call VGAdsController.Play", "wait 1");
        Environment.SetEnvironmentVariable("UNITY_OFFLINE", "1");
        try
        {
            StubEngine.RunOnMain(() => VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.HEART));
            run.Run("wait 2");
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_OFFLINE", null);
        }
        Assert.Equal("4", LivesManager.instance.GetCurrentLivesMsg());
        Assert.Equal(VideoController.VIDEO_TYPE.NONE, VideoController.instance.video_type);
    }
}
