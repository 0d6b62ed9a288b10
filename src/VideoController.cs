/*
 * Plays rewarded videos and grants their rewards. At start it builds one adapter per network named
 * in the ad_priority setting's "video" list (unity, admob, facebook, vungle), in that order, and
 * starts loading them; Vungle is driven through the VungleController object. WatchVideo remembers
 * what the video is for in video_type and plays it through the first network in the list that has
 * one loaded, telling the screen that the focus the video takes is lost to it (so its return shows
 * no interstitial). When a network reports the video finished, FinishVideoAds grants the reward of
 * that type once and sets video_type back to NONE, so a failure or close reported after it grants
 * and undoes nothing. A failure or skip before it clears what the callers wait on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VideoController : MonoBehaviour
{
    public static VideoController instance = null;

    public enum VIDEO_TYPE
    {
        NONE,
        COIN,
        HEART,
        EXTRA_BUBBLE,
        EXTRA_BUBBLE_AT_START_GAME,
        AIM_BOOSTER,
        DOUBLE_REWARDED,
        TURN_WHEEL_LUCKY_WHEEL,
        COMPLETE_POTION,
        NEXT_LEVEL_WITH_BOOSTER,
        GAME_OVER_REPLAY_WITH_BOOSTER
    }

    public VIDEO_TYPE video_type = VIDEO_TYPE.NONE;

    private const string NETWORK_VUNGLE = "vungle";

    /// <summary>
    /// Network names in priority order; the adapters of all but Vungle are in videoAdNetworks.
    /// </summary>
    private List<string> lstPriority = new List<string>();
    private Dictionary<string, IVideoController> videoAdNetworks = new Dictionary<string, IVideoController>();
    private Coroutine videoStateCheck;
    private bool isMusicPaused;

    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        InitVideoAdNetworks();
    }

    private void InitVideoAdNetworks()
    {
        string priority = new NativeController().getAdPriority();
        foreach (string item in priority.Split(','))
        {
            string name = item.Trim().ToLower();
            if (string.IsNullOrEmpty(name) || lstPriority.Contains(name))
            {
                continue;
            }
            IVideoController network = null;
            switch (name)
            {
                case "unity":
                    network = new UnityVideoController(PelneVia.pelneVia.unityAppID, PelneVia.pelneVia.unityAppID);
                    break;
                case "admob":
                    network = new AdmobVideoController("YOUR_ADMOB_REWARDED_VIDEO_UNIT_ID", "YOUR_ADMOB_REWARDED_VIDEO_UNIT_ID");
                    break;
                case "facebook":
                    network = new FBVideoController("YOUR_FACEBOOK_REWARDED_VIDEO_PLACEMENT_ID", "YOUR_FACEBOOK_REWARDED_VIDEO_PLACEMENT_ID");
                    break;
                case NETWORK_VUNGLE:
                    if (VungleController._instance != null && !VungleController.isInit)
                    {
                        VungleController._instance.InitVungle();
                        VungleController.isInit = true;
                    }
                    break;
                default:
                    continue;
            }
            lstPriority.Add(name);
            if (network != null)
            {
                videoAdNetworks[name] = network;
                network.initVideo(this);
            }
        }
    }

    private bool isNetworkLoaded(string name)
    {
        if (name == NETWORK_VUNGLE)
        {
            return VungleController._instance != null && VungleController.isInit && Vungle.isAdvertAvailable();
        }
        return videoAdNetworks[name].isVideoLoaded();
    }

    /// <summary>
    /// The first network, in priority order, with a video loaded; null when there is none.
    /// </summary>
    private string getLoadedNetwork()
    {
        for (int i = 0; i < lstPriority.Count; i++)
        {
            if (isNetworkLoaded(lstPriority[i]))
            {
                return lstPriority[i];
            }
        }
        return null;
    }

    public bool isVideoAvailable()
    {
        if (PelneVia.pelneVia == null || !PelneVia.pelneVia.IsInternetConnection())
        {
            return false;
        }
        return getLoadedNetwork() != null;
    }

    public bool isVideoAvailableForAddCoin()
    {
        return PlayerPrefs.GetInt(Const.VIDEO_FOR_ADD_COIN, Const.RM_VIDEO_FOR_ADD_COIN_DEFAULT) > 0 && isVideoAvailable();
    }

    public bool isVideoAvailableForNeedABooster()
    {
        return PlayerPrefs.GetInt(Const.VIDEO_FOR_NEED_BOOSTER, Const.RM_VIDEO_FOR_NEED_BOOSTER_DEFAULT) > 0 && isVideoAvailable();
    }

    public bool isVideoAvailableForRillAHeart()
    {
        return PlayerPrefs.GetInt(Const.RM_VIDEO_FOR_REFILL_A_HEART, Const.RM_VIDEO_FOR_REFILL_A_HEART_DEFAULT) > 0 && isVideoAvailable();
    }

    public void WatchVideo(VIDEO_TYPE type)
    {
        video_type = type;
        if (CartController.cartcontroller != null)
        {
            CartController.cartcontroller.showWaitDialog(true);
        }

        string name = isVideoAvailable() ? getLoadedNetwork() : null;
        if (name == null)
        {
            doCallBackAdFailed();
            return;
        }
        if (GameManager.m_instance != null)
        {
            GameManager.m_instance.setLostFocusBecause(VGMonoBehaviour.LOST_FOCUS_BECAUSE.WATCH_VIDEO);
        }
        if (LevelSelectController._instance != null)
        {
            LevelSelectController._instance.setLostFocusBecause(VGMonoBehaviour.LOST_FOCUS_BECAUSE.WATCH_VIDEO);
        }

        if (videoStateCheck != null)
        {
            StopCoroutine(videoStateCheck);
            videoStateCheck = null;
        }
        if (name == NETWORK_VUNGLE)
        {
            VungleController._instance.StartVideo();
        }
        else
        {
            IVideoController network = videoAdNetworks[name];
            network.showVideo();
            // The adapter's watchdog reports a show that never started as failed and reloads.
            videoStateCheck = StartCoroutine(network.CheckVideoState());
        }
    }

    public void VideoStarted()
    {
        if (CartController.cartcontroller != null)
        {
            CartController.cartcontroller.showWaitDialog(false);
        }
        if (AudioClipManager.instance != null && !isMusicPaused)
        {
            isMusicPaused = true;
            AudioClipManager.instance.PauseMusic();
        }
    }

    public void FinishVideoAds(string network)
    {
        VIDEO_TYPE type = video_type;
        if (type == VIDEO_TYPE.NONE)
        {
            return;
        }
        video_type = VIDEO_TYPE.NONE;
        ResumeAfterVideo();

        PelneVia.pelneVia.SendEvent(Const.EVENT_WATCH_REWARD_VIDEO, Const.VIDEO_NETWORK, network);
        try
        {
            GrantReward(type);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    private void GrantReward(VIDEO_TYPE type)
    {
        switch (type)
        {
            case VIDEO_TYPE.COIN:
                // The coins are added when the player claims them from the popup.
                CartController.cartcontroller.OpenClaimCoinPopup(PlayerPrefs.GetInt(Const.NUMBER_COIN_WATCH_VIDEO, Const.RM_NUMBER_COIN_WATCH_VIDEO_DEFAULT));
                break;
            case VIDEO_TYPE.HEART:
                LivesManager.instance.AddOneLife();
                PelneVia.pelneVia.SaveLastTimeWatchVideoForHeart();
                PelneVia.pelneVia.SendEvent(Const.EVENT_REFILL_ONE_LIVE, "Social", "Click");
                MoreHeartPopupController moreHeartPopup = FindObjectOfType<MoreHeartPopupController>();
                if (moreHeartPopup != null)
                {
                    moreHeartPopup.RefreshUI();
                }
                break;
            case VIDEO_TYPE.EXTRA_BUBBLE:
                OutOffMoveController.instance.GetGiftSucessfull();
                break;
            case VIDEO_TYPE.EXTRA_BUBBLE_AT_START_GAME:
                // As when the extra bubbles are bought: play resumes, then the popup hands them over.
                GameManager.getInstance().setOnPlaying();
                ExtraBubbleStartGameController.instance.getExtraBubble();
                break;
            case VIDEO_TYPE.AIM_BOOSTER:
                GameManager.getInstance().GetGift();
                break;
            case VIDEO_TYPE.DOUBLE_REWARDED:
                CartController.isDoubleRewardReady = true;
                CartController.isWatchVideoforDoubleReward = false;
                break;
            case VIDEO_TYPE.TURN_WHEEL_LUCKY_WHEEL:
                LevelSelectController._instance.luckyWheelUIManager.TurnWheelByVideo();
                break;
            case VIDEO_TYPE.COMPLETE_POTION:
                PotionController.instance.FinishQuickly();
                break;
            case VIDEO_TYPE.NEXT_LEVEL_WITH_BOOSTER:
                GlobalData.startGameWithBooster = GlobalData.StartGame_With_Booster.AIM_BOOSTER;
                StateController.state.NextLevel();
                break;
            case VIDEO_TYPE.GAME_OVER_REPLAY_WITH_BOOSTER:
                GlobalData.startGameWithBooster = GlobalData.StartGame_With_Booster.AIM_BOOSTER;
                StateController.state.RestartButton();
                break;
        }
    }

    /// <summary>
    /// A video skipped, failed or not there. After a finished video (video_type is then NONE)
    /// this does nothing.
    /// </summary>
    public void doCallBackAdFailed()
    {
        VIDEO_TYPE type = video_type;
        if (type == VIDEO_TYPE.NONE)
        {
            return;
        }
        video_type = VIDEO_TYPE.NONE;
        ResumeAfterVideo();

        if (type == VIDEO_TYPE.DOUBLE_REWARDED)
        {
            CartController.isWatchVideoforDoubleReward = false;
        }
        if (CartController.cartcontroller != null)
        {
            // Shows the connection-failed notice if no video is available by then.
            CartController.cartcontroller.ShowConnectionFailed();
        }
    }

    private void ResumeAfterVideo()
    {
        if (CartController.cartcontroller != null)
        {
            CartController.cartcontroller.showWaitDialog(false);
        }
        if (isMusicPaused)
        {
            isMusicPaused = false;
            if (AudioClipManager.instance != null)
            {
                AudioClipManager.instance.PlayMusic();
            }
        }
    }
}
