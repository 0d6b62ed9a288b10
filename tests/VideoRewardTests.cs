/*
 * Runs scripted game steps to check that a coin video's reward shows in the claim popup and
 * reaches the saved coin balance only after the popup closes.
 */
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
        // Three coins per video, so the popup should read x3 and the balance should grow by three.
        PlayerPrefs.SetInt(Const.NUMBER_COIN_WATCH_VIDEO, 3);
        int coins = PlayerPrefs.GetInt("Coin");

        run.Run("call CartController.WatchVideoToGetCoin", "wait 0.5");
        Assert.Equal("x3", UnityEngine.Object.FindObjectOfType<ClaimCoinPopupController>().coinNumberTxt.text);
        Assert.Equal(coins, PlayerPrefs.GetInt("Coin"));

        run.Run("call ClaimCoinPopupController.ClosePopup", "wait 2.5");
        Assert.Equal(coins + 3, PlayerPrefs.GetInt("Coin"));
    }

}
