/*
 * Loads Facebook Audience Network rewarded video. Each initVideo call builds a new ad for the
 * Android id and registers it on the given VideoController's object. It maps the load, completion
 * and click events to the base class's loaded, finished and skipped handlers.
 */
using UnityEngine;
using System;
using AudienceNetwork;

public class FBVideoController : IVideoController {

	private AudienceNetwork.RewardedVideoAd rewardedVideoAd;
	private string adUnitId = "unused";

    public FBVideoController(string _androidVideoId,string _iosVideoId)
	{
		androidVideoId	= _androidVideoId;
		iosVideoId		= _iosVideoId;
		networkName		= "Facebook";
	}
	public override void initVideo(VideoController instance = null)
	{
		try{
#if UNITY_IOS
			adUnitId = iosVideoId;
#else
			adUnitId = androidVideoId;
#endif
			this.rewardedVideoAd = new RewardedVideoAd(adUnitId);

			this.rewardedVideoAd.Register(instance.gameObject);

			this.rewardedVideoAd.RewardedVideoAdDidLoad += VideoLoaded;
			this.rewardedVideoAd.RewardedVideoAdComplete += VideoPlayFinished;
			this.rewardedVideoAd.RewardedVideoAdDidClick += VideoSkiped;

			this.rewardedVideoAd.LoadAd();
		}
		catch(System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	public override void showVideo()
	{
	}
}
