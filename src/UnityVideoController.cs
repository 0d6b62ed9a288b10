/*
 * Adapts Unity Ads to the shared base: initVideo starts the SDK when online, showVideo plays the
 * default ad only if the SDK reports one ready, and VideoEventCallBack maps each ShowResult to a
 * base setter.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityVideoController : IVideoController
{
    int numberCanReloadAdFail = 5;
    public UnityVideoController(string _androidVideoId, string _iosVideoId){
		androidVideoId	= _androidVideoId;
		iosVideoId		= _iosVideoId;
		networkName		= "Unity";
	}

	public override void initVideo(VideoController instance = null){
		try{
			// Offline, this returns before Initialize, and videoState keeps its previous value.
			if (!canUsedRewardVideo())
            {
                return;
            }
			videoState = IVideoController.VideoState.None;
			string key = string.Empty;
#if UNITY_IOS
			key = iosVideoId;
#else
		    key	= androidVideoId;
#endif
			Advertisement.Initialize(key);
			// Loading only marks that Initialize was called; readiness comes from the SDK in
			// isVideoLoaded.
			videoState = IVideoController.VideoState.Loading;
		} catch(System.Exception e){
			Debug.LogException(e);
		}
	}
	
	public override void showVideo(){
		try{            
            Debug.Log("====================== start play video unity");
            if (isVideoLoaded())
            {
                ShowOptions opt = new ShowOptions();
                // The outcome arrives later through this callback, not as a return from Show.
                opt.resultCallback = VideoEventCallBack;
                Advertisement.Show(null, opt);
            }
            Debug.Log("====================== end play video unity");
        }
        catch (System.Exception e){
			Debug.LogException(e);
		}
	}

	public void VideoEventCallBack(ShowResult result){
		try{
			switch(result){
			case ShowResult.Finished:
				VideoPlayFinished();
                Debug.Log("====================== unity video finish");
                break;
			case ShowResult.Skipped:
                Debug.Log("====================== unity video skip");
				VideoSkiped();
				break;
			case ShowResult.Failed:
                Debug.Log("====================== unity video failed");
                VideoLoadFailed();
				break;
			}
		} catch(System.Exception e){
			Debug.LogException(e);
		}
	}

    public override bool isVideoLoaded()
    {
        // Replaces the base state check, so showVideo follows SDK readiness even while videoState
        // is still Loading.
        return Advertisement.IsReady();
    }
}
