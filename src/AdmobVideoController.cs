/*
 * Drives Google Mobile Ads rewarded video through the shared RewardBasedVideoAd singleton and
 * reports each event to the IVideoController base state. initVideo requests an ad, and the SDK
 * callbacks mark it loaded, started, finished or skipped. Both the rewarded and the closed
 * callbacks request the next ad at once, so one is ready for the following show. CheckVideoState
 * acts as a watchdog that reloads when a show has not started within five seconds.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;
using GoogleMobileAds.Api;

public class AdmobVideoController : IVideoController {

	private RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// Retry budget for failed loads. Because it starts at 5, no automatic retry happens until the
    /// first successful load resets it to 0.
    /// </summary>
    private int numberCanReloadAdFail = 5;
    public AdmobVideoController(string _androidVideoId,string _iosVideoId)
	{
		androidVideoId	= _androidVideoId;
		iosVideoId		= _iosVideoId;
		networkName		= "Admob";
		// Handlers go on the SDK singleton, so each constructed controller adds another set of
		// subscriptions.
		rewardBasedVideo        = RewardBasedVideoAd.Instance;
		rewardBasedVideo.OnAdLoaded             += HandleRewardBasedVideoLoaded;
		rewardBasedVideo.OnAdFailedToLoad       += HandleRewardBasedVideoFailedToLoad;
		rewardBasedVideo.OnAdOpening            += HandleRewardBasedVideoOpened;
		rewardBasedVideo.OnAdStarted            += HandleRewardBasedVideoStarted;
		rewardBasedVideo.OnAdRewarded           += HandleRewardBasedVideoRewarded;
		rewardBasedVideo.OnAdClosed             += HandleRewardBasedVideoClosed;
		rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
	}
	public override void initVideo(VideoController instance=null)
	{
		try{
            if (!canUsedRewardVideo())
            {
                return;
            }


			this.videoState = VideoState.Loading;
			string videoId = string.Empty;
#if UNITY_IOS
			videoId = iosVideoId;
#else
			videoId = androidVideoId;
#endif
			AdRequest request = new AdRequest.Builder().Build();
			rewardBasedVideo.LoadAd(request,videoId);
		}
		catch(System.Exception e)
		{
			Debug.LogException(e);
		}
	}
	public override void showVideo()
	{
		try{
			if(isVideoLoaded())
			{
				rewardBasedVideo.Show();
			}
		}
		catch(System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	public override IEnumerator CheckVideoState()
	{
		yield return new WaitForSeconds(5f);
		// Neu sau 5s ma chua thay requet show len, khoi tao lai request moi
        if (videoState != VideoState.Playing)
        {
            VideoPlayFailed();
            initVideo();
        }
	}

	/**
     * check ad video is loaded
     */
	public override bool isVideoLoaded()
	{
		// The SDK flag and the local state must agree, so an ad the SDK holds is not shown while
		// videoState is anything but Loaded.
		return (rewardBasedVideo.IsLoaded() && this.videoState == VideoState.Loaded);
	}

	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        numberCanReloadAdFail = 0;
        VideoLoaded();
        Debug.Log("======================admod rewared: video loaded");
    }
    public void HandleRewardBasedVideoFailedToLoad(object sender, EventArgs args)
    {
        // Starting from 0 after a load, the first five failures each trigger a reload and raise
        // the counter to 5; the sixth failure stops retrying.
        if (numberCanReloadAdFail < 5)
        {
            initVideo();
            numberCanReloadAdFail++;
        }
        VideoLoadFailed();
        Debug.Log("======================admod rewared: video loadfail");
    }
    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Debug.Log("======================admod rewared: video opened");
    }
    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        VideoStarted();
        Debug.Log("======================admod rewared: video started");
    }
    public void HandleRewardBasedVideoRewarded(object sender, EventArgs args)
    {
        initVideo();
        VideoPlayFinished();        
        Debug.Log("======================admod rewared: video rewarded");
    }
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        initVideo();
        VideoSkiped();
        Debug.Log("======================admod rewared: video closed");
    }
    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args) {
        Debug.Log("======================admod rewared: video left application");
    }

}
