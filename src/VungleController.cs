/*
 * Wraps the Vungle plugin for rewarded video. InitVungle must run first to initialise the SDK with
 * the platform app ids and attach the start, finish and cache handlers; after that, StartVideo
 * plays an ad only if one is available. Starting hides the wait dialog and pauses music, and
 * finishing reports to VideoController and resumes music.
 */
using UnityEngine;
using DG.Tweening;
using CallBackUtils;

public class VungleController : MonoBehaviour
{
    public string androidAppID;
    public string iosAppID;

    public static bool isInit = false;

    public static VungleController _instance = null;

    void Awake()
    {
        // Each Awake overwrites _instance, so the most recently woken object wins.
        _instance = this;
    }

    public void InitVungle()
    {
        Vungle.init(androidAppID, iosAppID, "");
        Vungle.onAdStartedEvent += adStarted;
        Vungle.onAdFinishedEvent += adFinished2;
        Vungle.onCachedAdAvailableEvent += onCachedAdAvailable;
    }

    public void StartVideo()
    {
        // When no ad is available the call does nothing and the wait dialog stays as it was.
        if (Vungle.isAdvertAvailable())
        {
            CartController.cartcontroller.showWaitDialog(false);
            Vungle.playAd(true, "", 6);
        }
    }

    public void adStarted()
    {
        Debug.Log("Vungle start");
        CartController.cartcontroller.showWaitDialog(false);
        if (AudioClipManager.instance!=null)
        {
            AudioClipManager.instance.PauseMusic();
        }
    }

    /* These delegate functions are called when an Ad starts and finishes */
    public void adFinished()
    {
        VideoController.instance.FinishVideoAds("Vungle");
        GameManager.m_instance.setHelpOnOff(false);
        GameManager.getInstance().setOnPlaying();
    }

    public void adFinished2(AdFinishedEventArgs ag)
    {
        VideoController.instance.FinishVideoAds("Vungle");
        if (AudioClipManager.instance != null)
        {
            AudioClipManager.instance.PlayMusic();
        }
    }

    public void onCachedAdAvailable()
    {
    }

    public void MinusCoin(int coin)
    {
        int currCoins = CoinControl.instance.getCurrentCoins();
        currCoins -= coin;
        // Passes the negated amount, so MinusCoin(10) records a change of -10 marked as coins
        // used.
        CoinControl.instance.updateCurrentCoins(coin * -1, CoinManager.CoinChange.COIN_USED, true);
    }
}
