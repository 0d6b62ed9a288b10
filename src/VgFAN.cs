/*
 * Drives the Audience Network side of the ads from one persistent instance, and mirrors VgAdmob so
 * that VgAds can treat both alike. The banner coroutine waits for the remote data fetch, builds an
 * AdView and sets bannerState from delegates assigned on the view. The interstitial is tracked by
 * interstitialState, which runs from Loading to Loaded, then Opended, possibly Clicked, and
 * finally Closed. Hiding a banner disposes it, and closing an interstitial disposes it and loads
 * the next. Clicks send analytics events tagged with the level and the network facebook.
 */
using AudienceNetwork;
using AudienceNetwork.Utility;
using System;
using UnityEngine;

public class VgFAN : MonoBehaviour
{
    public enum Banner_State
    {
        Loaded,
        LoadFailed,
        Loading,
        Clicked,
        None
    }

    /// <summary>
    /// Opended is set just before Show and is the only state in which isInterstitialIsOpening is
    /// true; a click moves it on to Clicked.
    /// </summary>
    public enum Interstitial_State
    {
        Loaded,
        LoadFailed,
        Loading,
        Clicked,
        Opended,
        Closed,
        None
    }

    private AdView bannerView;

    private InterstitialAd interstitialAd;

    public static VgFAN instance;

    public VgFAN.Banner_State bannerState = VgFAN.Banner_State.None;

    public VgFAN.Interstitial_State interstitialState = VgFAN.Interstitial_State.None;

    public bool _isInterstitialopen = false;

    public bool isInterstitialLoading = false;

    /// <summary>
    /// Screen passed to the last ShowInterstitial that reached Show. It is sent with the click
    /// event and then cleared.
    /// </summary>
    public static string openInterstitalAtScreen = string.Empty;

    private static FBInterstitialAdBridgeCallback sb;

    /// <summary>
    /// Keeps the first instance across scene loads and destroys later copies, so instance stays
    /// tied to one object.
    /// </summary>
    private void Awake()
    {
        if (VgFAN.instance == null)
        {
            UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
            VgFAN.instance = this;
            UnityEngine.Input.multiTouchEnabled = false;
        }
        else if (VgFAN.instance != this)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    /// <summary>
    /// Resets both states and starts the first banner load.
    /// </summary>
    private void Start()
    {
        try
        {
            this.bannerState = VgFAN.Banner_State.None;
            this.interstitialState = VgFAN.Interstitial_State.None;
            base.StartCoroutine(this.RequestBanner());
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Uses the same guard as VgAdmob.RequestBanner. Loading is set before waiting on
    /// PelneVia.isFetchingFirebaseData, so calls made during the wait return early, and canShowBanner
    /// is checked only after the wait.
    /// </summary>
    public System.Collections.IEnumerator RequestBanner()
    {
        if (this.bannerLoading() || this.bannerLoaded())
        {
            yield break;
        }

        this.bannerState = VgFAN.Banner_State.Loading;
        while (PelneVia.isFetchingFirebaseData == true)
        {
            yield return null;
        }
       
        if (!VgAds.instance.canShowBanner())
        {
            this.bannerState = VgFAN.Banner_State.None;
            yield break;
        }
        string placementId = "unused";

        placementId = "YOUR_FAN_BANNER_PLACEMENT_ID";


        // Creates a banner view 50 high and registers it with this object. Load results come back
        // through the delegates assigned below, which set bannerState.
        if (this.bannerView)
        {
            this.bannerView.Dispose();
        }
        this.bannerView = new AdView(placementId, AdSize.BANNER_HEIGHT_50);
        this.bannerView.Register(base.gameObject);
        Debug.Log("Ad view ad unit id: " + placementId);
        this.bannerView.AdViewDidLoad = delegate
        {
            this.bannerState = VgFAN.Banner_State.Loaded;
            Debug.Log("Ad view loaded.");
        };
        this.bannerView.AdViewDidFailWithError = delegate (string error)
        {
            Debug.Log("Ad view failed to load with error: " + error);
            this.bannerState = VgFAN.Banner_State.LoadFailed;
        };
        this.bannerView.AdViewWillLogImpression = delegate
        {
            Debug.Log("Ad view logged impression.");
        };
        // Marks focus lost on whichever of the game and level-select controllers exists, and sends
        // banner_clicked with the level and the network facebook. It leaves the state Clicked, so
        // bannerLoaded is false from then on.
        this.bannerView.AdViewDidClick = delegate
        {
            Debug.Log("Ad view clicked.");
            if (GameManager.m_instance != null)
            {
                GameManager.m_instance.setLostFocusBecause(VGMonoBehaviour.LOST_FOCUS_BECAUSE.OPEN_BANNER);
            }
            if (LevelSelectController._instance != null)
            {
                LevelSelectController._instance.setLostFocusBecause(VGMonoBehaviour.LOST_FOCUS_BECAUSE.OPEN_BANNER);
            }
            string[] parameters = new string[]
            {
            "level",
            "network"
            };
            string[] values = new string[]
            {
            GlobalData.GetCurrentLevel2(),
            "facebook"
            };
            PelneVia.pelneVia.SendEventWithMoreParam("banner_clicked", parameters, values);
            this.bannerState = VgFAN.Banner_State.Clicked;
        };
        this.bannerView.LoadAd();
    }

    /// <summary>
    /// Shows a loaded banner half a second after telling BubbleBoard. Its y position is
    /// AdUtility.height() minus the 50 banner height, so it sits at the bottom: a height of 640
    /// places it at 590.
    /// </summary>
    public void ShowBanner()
    {
        try
        {
            if (this.bannerLoaded())
            {
                BubbleBoard.getInstance().LoadedBanner();
                LeanTween.delayedCall(0.5f, () =>
                {
                    this.bannerView.Show(AdUtility.height() - 50);
                });
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    public bool bannerLoaded()
    {
        bool result;
        if (this.bannerState == VgFAN.Banner_State.Loaded)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public bool bannerLoading()
    {
        bool result;
        if (this.bannerState == VgFAN.Banner_State.Loading)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Hiding disposes the view and resets the state to None, so a banner must be requested and
    /// loaded again before it can be shown.
    /// </summary>
    public void HideBanner()
    {
        try
        {
            if (this.bannerView)
            {
                this.bannerView.Dispose();
                this.bannerState = VgFAN.Banner_State.None;
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log("vg HideBanner " + ex.Message);
        }
    }

    /// <summary>
    /// True only when the ad object exists and its load delegate has set Loaded.
    /// </summary>
    public bool isInterstitialIsLoaded()
    {
        bool result;
        if (this.interstitialAd != null && this.interstitialState == VgFAN.Interstitial_State.Loaded)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public bool isInterstitialIsOpening()
    {
        bool result;
        if (this.interstitialAd != null && this.interstitialState == VgFAN.Interstitial_State.Opended)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Skips buyers (Purchased pref non-zero), a load in progress and an ad that is already loaded.
    /// Any previous ad is disposed first. Then Loading is set, and the new ad is registered with
    /// this object before its delegates are attached and LoadAd runs. After a close the state is
    /// Closed, so the call from InterstitialClosed passes the guard.
    /// </summary>
    public void RequestInterstitial()
    {
        try
        {
            int value = PlayerPrefs.GetInt("Purchased", 0);
            string text = "unused";
            if (value != 0)
            {
                return;
            }
           
                text = "YOUR_FAN_INTERSTITIAL_PLACEMENT_ID";

            if (this.interstitialState == VgFAN.Interstitial_State.Loading || this.isInterstitialIsLoaded())
            {
                return;
            }
            if (this.interstitialAd != null)
            {
                this.interstitialAd.Dispose();
            }
            this.interstitialState = VgFAN.Interstitial_State.Loading;
            this.interstitialAd = new InterstitialAd(text);
            this.interstitialAd.Register(base.gameObject);
            this.interstitialAd.InterstitialAdDidLoad = delegate
            {
                Debug.Log("Interstitial ad loaded.");
                this.interstitialState = VgFAN.Interstitial_State.Loaded;
            };
            this.interstitialAd.InterstitialAdDidFailWithError = delegate (string error)
            {
                Debug.Log("Interstitial ad failed to load with error: " + error);
                this.interstitialState = VgFAN.Interstitial_State.LoadFailed;
            };
            this.interstitialAd.InterstitialAdWillLogImpression = delegate
            {
                Debug.Log("================Interstitial ad logged impression.");
            };
            this.interstitialAd.interstitialAdDidClose += new FBInterstitialAdBridgeCallback(this.InterstitialClosed);
            this.interstitialAd.InterstitialAdDidClick += new FBInterstitialAdBridgeCallback(this.InterstitialClicked);
            this.interstitialAd.InterstitialAdWillClose += new FBInterstitialAdBridgeCallback(this.InterstitialWillClose);
            this.interstitialAd.LoadAd();
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Clears the recorded screen first, then returns if the player has purchased or nothing is
    /// loaded. Opended is set before Show, so isInterstitialIsOpening is true from this point.
    /// Music is paused here and resumed in InterstitialClosed.
    /// </summary>
    public void ShowInterstitial(string screen)
    {
        int value = PlayerPrefs.GetInt("Purchased", 0);
        VgFAN.openInterstitalAtScreen = string.Empty;
        if (value != 0 || !this.isInterstitialIsLoaded())
        {
            return;
        }
        try
        {
            AudioClipManager.instance.PauseMusic();
            VgFAN.openInterstitalAtScreen = screen;
            this.interstitialState = VgFAN.Interstitial_State.Opended;
            this.interstitialAd.Show();
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log("vg ShowInterstitial : " + ex.Message);
        }
    }

    public void InterstitialWillClose()
    {
        try
        {
            Debug.Log("================Interstitial ad will close.");
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Marks the ad Closed and disposes it. Shows the level-select loading background unless that
    /// screen is going to the game, then starts the next load and resumes music.
    /// </summary>
    public void InterstitialClosed()
    {
        try
        {
            this.interstitialState = VgFAN.Interstitial_State.Closed;
            Debug.Log("================Interstitial ad did close.");
            this.interstitialAd.Dispose();
            if (LevelSelectController._instance != null && LevelSelectController._instance.levelState != LevelSelectController.LEVEL_STATE.GOING_TO_GAME)
            {
                LevelSelectController._instance.showLoadingBgAndAutoClose();
            }
            this.RequestInterstitial();
            if (AudioClipManager.instance != null)
            {
                AudioClipManager.instance.PlayMusic();
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Sets Clicked and sends interstitial_clicked with the recorded screen, the level and the
    /// network facebook. The screen is cleared only when the event is sent.
    /// </summary>
    public void InterstitialClicked()
    {
        try
        {
            this.interstitialState = VgFAN.Interstitial_State.Clicked;
            if (PelneVia.pelneVia != null)
            {
                string[] parameters = new string[]
                {
                "action",
                "level",
                "network"
                };
                string[] values = new string[]
                {
                VgFAN.openInterstitalAtScreen,
                GlobalData.GetCurrentLevel2(),
                "facebook"
                };
                PelneVia.pelneVia.SendEventWithMoreParam("interstitial_clicked", parameters, values);
                VgFAN.openInterstitalAtScreen = string.Empty;
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Disposes whichever native ad objects still exist when this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (this.bannerView)
        {
            this.bannerView.Dispose();
        }
        if (this.interstitialAd != null)
        {
            this.interstitialAd.Dispose();
        }
    }
}
