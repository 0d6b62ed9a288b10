/*
 * Drives the AdMob side of the game's ads: one bottom banner and one interstitial at a time, held
 * by a single instance that persists across scenes. Banner loading runs as a coroutine that waits
 * for the remote data fetch and then builds a BannerView. The view's callbacks move bannerState
 * through Loading, Loaded, LoadFailed or Clicked, and VgAds reads that state to pick a network.
 * Interstitials load on request, show only when loaded, and are destroyed and reloaded when
 * closed. Click callbacks send analytics events tagged with the current level and the network
 * name.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

public class VgAdmob : MonoBehaviour
{
    /// <summary>
    /// Lifecycle of the current banner. Only Loaded lets ShowBanner run, and only Loading or Loaded
    /// stop RequestBanner from building a new view.
    /// </summary>
    public enum Banner_State
    {
        Loaded,
        LoadFailed,
        Loading,
        Clicked,
        None
    }

    private BannerView bannerView;

    private InterstitialAd interstitial;

    public static VgAdmob instance;

    public VgAdmob.Banner_State bannerState = VgAdmob.Banner_State.None;

    /// <summary>
    /// Set by the opened callback and cleared by the closed callback; isInterstitialIsOpening reads
    /// it.
    /// </summary>
    public bool _isInterstitialopen;

    /// <summary>
    /// Stops RequestInterstitial from starting a second load while one is running; both the loaded
    /// and the failed callbacks clear it.
    /// </summary>
    public bool isInterstitialLoading;

    public bool isBannerLoaded;

    /// <summary>
    /// Screen name given to the last ShowInterstitial that reached Show. It is sent with the click
    /// event and then cleared, and being static it is shared by every instance.
    /// </summary>
    public static string openInterstitalAtScreen = string.Empty;

    /// <summary>
    /// Keeps the first instance alive across scene loads and destroys any later copy, so instance
    /// always refers to one object and its ad objects survive scene changes.
    /// </summary>
    private void Awake()
    {
        if (VgAdmob.instance == null)
        {
            UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
            VgAdmob.instance = this;
            Input.multiTouchEnabled = false;
        }
        else if (VgAdmob.instance != this)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    private void Start()
    {
        try
        {
            this.bannerState = VgAdmob.Banner_State.None;
            // Banner loading starts as soon as the object starts; the coroutine itself decides
            // whether the player may see a banner.
            base.StartCoroutine(this.RequestBanner());
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder()
            .Build();
    }

    /// <summary>
    /// Returns at once if a load is running or a banner is ready. The state becomes Loading before
    /// the wait on PelneVia.isFetchingFirebaseData, so a second call made during the wait also returns
    /// early.
    /// </summary>
    public System.Collections.IEnumerator RequestBanner()
    {
        if (this.bannerLoading() || this.bannerLoaded())
        {
            yield break;
        }

        this.bannerState = VgAdmob.Banner_State.Loading;
        while (PelneVia.isFetchingFirebaseData == true)
        {
            yield return null;
        }
        // A paying player, or a show-banner setting of zero or less, ends the coroutine before any
        // view is created.
        if (!VgAds.instance.canShowBanner())
        {
            this.bannerState = VgAdmob.Banner_State.None;
            yield break;
        }
        string adUnitId = "unused";
        
            adUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";
        

        // Creates a standard-size view anchored at the bottom of the screen. The load result
        // arrives later through the handlers attached below, which set bannerState.
        if (this.bannerView != null)
        {
            this.bannerView.Destroy();
        }
        this.bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
        this.bannerView.OnAdLoaded += this.HandleAdLoaded;
        this.bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        this.bannerView.OnAdOpening += this.HandleAdOpened;
        this.bannerView.OnAdClosed += this.HandleAdClosed;
        this.bannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;
        this.bannerView.LoadAd(this.CreateAdRequest());
    }

    /// <summary>
    /// Shows only a loaded banner. It first tells BubbleBoard that a banner is up, then calls Show
    /// half a second later through LeanTween instead of at once.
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
                    this.bannerView.Show();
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
        if (this.bannerState == VgAdmob.Banner_State.Loaded)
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
        if (this.bannerState == VgAdmob.Banner_State.Loading)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public void HideBanner()
    {
        try
        {
            if (this.bannerView != null)
            {
                this.bannerView.Hide();
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log("vg HideBanner " + ex.Message);
        }
    }

    /// <summary>
    /// Marks the banner Loaded, then hides it at once when GameManager.m_instance is null or the
    /// show-banner setting is zero or less. VgAds.ShowBanner can show it later.
    /// </summary>
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received");
        this.bannerState = VgAdmob.Banner_State.Loaded;
        int showBannerAd = PlayerPrefUtils.getShowBannerAd();
        if (GameManager.m_instance == null || showBannerAd <= 0)
        {
            this.HideBanner();
        }
    }

    /// <summary>
    /// LoadFailed is neither Loaded nor Loading, so the next RequestBanner builds a fresh view.
    /// </summary>
    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleAdFailedToLoad:" + args.Message);
        this.bannerState = VgAdmob.Banner_State.LoadFailed;
    }

    /// <summary>
    /// Tells whichever of the game and level-select controllers exists that focus was lost to the
    /// banner, then moves the state to Clicked. From then on bannerLoaded is false, so VgAds will
    /// neither show this banner nor skip a new request for it.
    /// </summary>
    public void HandleAdOpened(object sender, EventArgs args)
    {
        if (GameManager.m_instance != null)
        {
            GameManager.m_instance.setLostFocusBecause(VGMonoBehaviour.LOST_FOCUS_BECAUSE.OPEN_BANNER);
        }
        if (LevelSelectController._instance != null)
        {
            LevelSelectController._instance.setLostFocusBecause(VGMonoBehaviour.LOST_FOCUS_BECAUSE.OPEN_BANNER);
        }
        this.bannerState = VgAdmob.Banner_State.Clicked;
        MonoBehaviour.print("HandleAdOpened event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
    }

    /// <summary>
    /// Sends a banner_clicked event with the current level and the network name admob; the
    /// parameter and value arrays are matched by index.
    /// </summary>
    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeftApplication event received");
        try
        {
            string[] parameters = new string[]
            {
            "level",
            "network"
            };
            string[] values = new string[]
            {
            GlobalData.GetCurrentLevel2(),
            "admob"
            };
            PelneVia.pelneVia.SendEventWithMoreParam("banner_clicked", parameters, values);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// True only when an interstitial object exists and the SDK reports it loaded.
    /// </summary>
    public bool isInterstitialIsLoaded()
    {
        bool result;
        if (this.interstitial != null)
        {
            if (this.interstitial.IsLoaded())
            {
                result = true;
                return result;
            }
        }
        result = false;
        return result;
    }

    public bool isInterstitialIsOpening()
    {
        bool result;
        if (this.interstitial != null && this._isInterstitialopen)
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
    /// Skips buyers (PelneVia.isAppPurchase), an ad that is already loaded and a load in progress.
    /// Otherwise the old ad object is destroyed before the new one replaces it, so at most one
    /// exists. isInterstitialLoading is set before LoadAd so that overlapping calls return early.
    /// </summary>
    public void RequestInterstitial()
    {
        try
        {
            string text = "unused";
            if (PelneVia.isAppPurchase())
            {
                return;
            }
          
                text = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";


                if (this.interstitial != null && this.interstitial.IsLoaded())
                {
                    return;
                }
                if (this.isInterstitialLoading)
                {
                    return;
                }
                if (this.interstitial != null)
                {
                    this.interstitial.Destroy();
                }
                this.isInterstitialLoading = true;
                this.interstitial = new InterstitialAd(text);
                this.interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
                this.interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
                this.interstitial.OnAdOpening += this.HandleInterstitialOpened;
                this.interstitial.OnAdClosed += this.HandleInterstitialClosed;
                this.interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;
                this.interstitial.LoadAd(this.CreateAdRequest());
            
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Clears openInterstitalAtScreen on every call, so a skipped show never leaves an old screen
    /// name behind. Returns when the Purchased pref is non-zero or no ad is loaded. Music is paused
    /// before Show and resumed in HandleInterstitialClosed.
    /// </summary>
    public void ShowInterstitial(string screen)
    {
        int value = PlayerPrefs.GetInt("Purchased", 0);
        VgAdmob.openInterstitalAtScreen = string.Empty;
        if (value != 0 || !this.isInterstitialIsLoaded())
        {
            return;
        }
        try
        {
            AudioClipManager.instance.PauseMusic();
            VgAdmob.openInterstitalAtScreen = screen;
            this.interstitial.Show();
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log("vg ShowInterstitial : " + ex.Message);
        }
    }

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        this.isInterstitialLoading = false;
        MonoBehaviour.print("HandleInterstitialLoaded event received");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        this.isInterstitialLoading = false;
        MonoBehaviour.print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialOpened event received");
        this._isInterstitialopen = true;
    }

    /// <summary>
    /// Clears the open flag and destroys the spent ad. Shows the level-select loading background
    /// unless that screen is already going to the game, then requests the next interstitial and
    /// resumes music.
    /// </summary>
    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        try
        {
            MonoBehaviour.print("HandleInterstitialOpened event closed");
            this._isInterstitialopen = false;
            this.interstitial.Destroy();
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
    /// Sends interstitial_clicked with the screen recorded by ShowInterstitial, the level and the
    /// network admob. It then clears the screen so a later click cannot reuse it; nothing is sent
    /// or cleared when PelneVia.pelneVia is null.
    /// </summary>
    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLeftApplication event received , screen=" + VgAdmob.openInterstitalAtScreen + ", at level:" + GlobalData.GetCurrentLevel2());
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
            VgAdmob.openInterstitalAtScreen,
            GlobalData.GetCurrentLevel2(),
            "admob"
            };
            PelneVia.pelneVia.SendEventWithMoreParam("interstitial_clicked", parameters, values);
            VgAdmob.openInterstitalAtScreen = string.Empty;
        }
    }
}
