/*
 * Plain data classes for remote settings: a rating threshold, coin rewards for rating, video and
 * login, and an ad link and image. DataInfo and RewardInfo create their nested objects in their
 * constructors, so a new instance has no null children, and string fields start empty rather than
 * null.
 */
using System;

public class NumberLevelPassedToRate{

	/// <summary>
	/// Kept as a string, not a number, so any reader has to parse it.
	/// </summary>
	public string rate_condition = "5";
}

[Serializable]
public class RateReward
{
	public int coin;
	public string url = string.Empty;
}

public class VideoReward{

	public int coin;
}

public class LevelAds{
	
	public string url = string.Empty;
	public string image = string.Empty;
}

[Serializable]
public class DataInfo{

	public  DataInfo(){
		levelAds = new LevelAds ();
		number_level_passed_to_rate = new NumberLevelPassedToRate ();
	}

	public LevelAds levelAds { get; set;}
	public string thumbnailUrl { get; set;}
	public string appUrl { get; set;}
	public NumberLevelPassedToRate number_level_passed_to_rate { get; set;}
}

[Serializable]
public class RewardInfo{
	
	public RateReward rate_reward;
	public VideoReward video_reward;
	public FbLoginReward fb_reward;

	public RewardInfo(){

		rate_reward = new RateReward ();
		video_reward = new VideoReward ();
		fb_reward = new FbLoginReward ();
	}
}

[Serializable]
public class FbLoginReward{
	public int coin;
	public string name = string.Empty;
}
