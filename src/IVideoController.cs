/*
 * Shared base for rewarded-video adapters: it holds a network's ids and current VideoState, and
 * its setters record outcomes and forward them to the VideoController singleton. Subclasses
 * override initVideo, showVideo and isVideoLoaded, then call these setters from their ad
 * callbacks.
 */
using UnityEngine;
using System.Collections;
public class IVideoController
{
	public string networkName;
	public string 	androidVideoId;
	public string 	iosVideoId;
	/// <summary>
	/// Changed only by the setters below and by subclasses; isVideoLoaded and isVideoPlaying just
	/// read it.
	/// </summary>
	public VideoState videoState;

	public enum VideoState {
		None, Loading, Loaded, LoadFailed, Playing, PlayFinished, PlayFailed, Showed, Skiped, Click
	}

	public IVideoController()
    {
    }

	public virtual void initVideo(VideoController instance = null){
    }

	public virtual void showVideo(){
    }

    public virtual bool isVideoLoaded()
    {
        return videoState == VideoState.Loaded;
    }
    public virtual IEnumerator CheckVideoState()
    {
        yield break;
    }

    public bool isVideoPlaying(){
        return videoState == VideoState.Playing;
    }

    public bool canUsedRewardVideo()
    {
        if (!PelneVia.pelneVia.IsInternetConnection())
            return false;

        return true;
    }
    public void VideoLoaded(){
        videoState = VideoState.Loaded;
    }
    public void VideoLoadFailed(){
        videoState = VideoState.LoadFailed;
    }
    public void VideoPlayFinished(){
        videoState = VideoState.PlayFinished;
        // Passes networkName, so a subclass must set it before any view can finish.
        VideoController.instance.FinishVideoAds(networkName);
    }

    /// <summary>
    /// Skipped and play-failed views both reach doCallBackAdFailed, so the controller gets the same
    /// call for either.
    /// </summary>
    public void VideoSkiped(){
        videoState =VideoState.Skiped;
        VideoController.instance.doCallBackAdFailed();
    }

    public void VideoStarted(){
        videoState = VideoState.Playing;
        VideoController.instance.VideoStarted();
    }

    public void VideoPlayFailed(){
        videoState = VideoState.PlayFailed;
        VideoController.instance.doCallBackAdFailed();
    }
}
