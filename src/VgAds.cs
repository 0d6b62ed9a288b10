/*
 * Chooses between AdMob (VgAdmob) and Audience Network (VgFAN) for banners and interstitials, and
 * is the entry point the game calls. A priority stored as JSON in player prefs picks the network:
 * 1 puts AdMob first, and any other number puts Facebook first, with the other network as
 * fallback. When the preferred network has nothing ready, requests go to every network without a
 * loaded ad, so either can serve the next show. The Purchased and show-banner prefs gate
 * everything. adBannerShow remembers whose banner is up so that HideBanner reaches the right
 * network.
 */
using System;
using UnityEngine;

public class VgAds : MonoBehaviour
{
    /// <summary>
    /// These values match the numbers in the priority JSON: 1 is AdMob and 2 is Facebook.
    /// </summary>
    public enum Banner_Priority
    {
        Facebook = 2,
        Admob = 1
    }

    public enum Interstitial_Priority
    {
        Facebook = 2,
        Admob = 1
    }

    public static VgAds instance;

    public int requestBannerRepeatCount;

    /// <summary>
    /// Network whose banner ShowBanner last displayed; HideBanner uses it to choose which network
    /// to hide.
    /// </summary>
    public VgAds.Banner_Priority adBannerShow = VgAds.Banner_Priority.Admob;

    private int count = 1;

    private void Awake()
    {
        if (VgAds.instance == null)
        {
            UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
            VgAds.instance = this;
            UnityEngine.Input.multiTouchEnabled = false;
        }
        else if (VgAds.instance != this)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    /// <summary>
    /// The banner and the first interstitial are asked for at start; after that each network asks for
    /// its next interstitial when its ad closes.
    /// </summary>
    private void Start()
    {
        this.RequestBanner();
        this.RequestInterstitial();
    }

    /// <summary>
    /// Needs an internet connection and canShowBanner. Returns if the preferred network already has
    /// a banner loaded. Otherwise it starts a load coroutine, run on this object, for each network
    /// that lacks one; each coroutine returns early if its network is already loading.
    /// </summary>
    public void RequestBanner()
    {
        try
        {
            if (!PelneVia.pelneVia.IsInternetConnection())
            {
                return;
            }
            if (!this.canShowBanner())
            {
                return;
            }
            if (VgAdmob.instance.bannerLoaded() && this.getBannerPriority() == 1)
            {
                return;
            }
            if (VgFAN.instance.bannerLoaded() && this.getBannerPriority() == 2)
            {
                return;
            }
            if (!VgFAN.instance.bannerLoaded())
            {
                base.StartCoroutine(VgFAN.instance.RequestBanner());
            }
            if (!VgAdmob.instance.bannerLoaded())
            {
                base.StartCoroutine(VgAdmob.instance.RequestBanner());
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// False when the Purchased pref is non-zero or the show-banner setting is zero or less. For
    /// example, Purchased 0 with a setting of 1 gives true.
    /// </summary>
    public bool canShowBanner()
    {
        int value = PlayerPrefs.GetInt("Purchased", 0);
        int showBannerAd = PlayerPrefUtils.getShowBannerAd();
        bool result;
        if (value != 0 || showBannerAd <= 0)
        {
            result = false;
        }
        else
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Does nothing when GameManager.m_instance is null or banners are not allowed. With priority
    /// 1, AdMob is tried first and Facebook is the fallback; any other value reverses the order. If
    /// neither network has a loaded banner, nothing is shown and adBannerShow keeps its old value.
    /// </summary>
    public void ShowBanner()
    {
        try
        {
            if (!this.canShowBanner())
            {
                return;
            }
            if (GameManager.m_instance == null)
            {
                return;
            }
            int bannerPriority = this.getBannerPriority();
            if (bannerPriority == 1)
            {
                if (VgAdmob.instance.bannerLoaded())
                {
                    VgAdmob.instance.ShowBanner();
                    this.adBannerShow = VgAds.Banner_Priority.Admob;
                }
                else if (VgFAN.instance.bannerLoaded())
                {
                    VgFAN.instance.ShowBanner();
                    this.adBannerShow = VgAds.Banner_Priority.Facebook;
                }
            }
            else if (VgFAN.instance.bannerLoaded())
            {
                VgFAN.instance.ShowBanner();
                this.adBannerShow = VgAds.Banner_Priority.Facebook;
            }
            else if (VgAdmob.instance.bannerLoaded())
            {
                VgAdmob.instance.ShowBanner();
                this.adBannerShow = VgAds.Banner_Priority.Admob;
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    public void HideBanner()
    {
        try
        {
            if (this.adBannerShow == VgAds.Banner_Priority.Admob)
            {
                VgAdmob.instance.HideBanner();
            }
            else if (this.adBannerShow == VgAds.Banner_Priority.Facebook)
            {
                VgFAN.instance.HideBanner();
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Reads the banner entry of the priority JSON as an integer; the default JSON gives 1. An
    /// empty string from a missing key makes int.Parse throw a FormatException.
    /// </summary>
    public int getBannerPriority()
    {
        return int.Parse(this.getAdPriority("banner"));
    }

    /// <summary>
    /// Only the Purchased pref matters here; the show-banner setting does not limit interstitials.
    /// </summary>
    public bool canShowInterstitial()
    {
        int num = PlayerPrefs.GetInt("Purchased", 0);
        if(num != 0)
        {
            return false;
        }
        return true;
    }

    public bool isInterstitialIsLoaded()
    {
        if (VgAdmob.instance.isInterstitialIsLoaded())
        {
            return true;
        }
        if (VgFAN.instance.isInterstitialIsLoaded())
        {
            return true;
        }
        return false;
    }

    public int getInterstitialPriority()
    {
        return int.Parse(this.getAdPriority("fullscreen"));
    }

    /// <summary>
    /// True while either network's interstitial is marked open.
    /// </summary>
    public bool isInterstitialIsOpening()
    {
        if (VgAdmob.instance.isInterstitialIsOpening())
        {
            return true;
        }
        if (VgFAN.instance.isInterstitialIsOpening())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns early when the network that getInterstitialPriority names already has an interstitial
    /// loaded. Otherwise it asks each network without a loaded ad to load one.
    /// </summary>
    public void RequestInterstitial(bool resumgame = false)
    {
        try
        {
            if (!PelneVia.pelneVia.IsInternetConnection())
            {
                return;
            }
            if (!this.canShowInterstitial())
            {
                return;
            }
            if (VgAdmob.instance.isInterstitialIsLoaded() && this.getInterstitialPriority() == 1)
            {
                return;
            }
            if (VgFAN.instance.isInterstitialIsLoaded() && this.getInterstitialPriority() == 2)
            {
                return;
            }

            if (!VgFAN.instance.isInterstitialIsLoaded())
            {
                VgFAN.instance.RequestInterstitial();
            }
            if (!VgAdmob.instance.isInterstitialIsLoaded())
            {
                VgAdmob.instance.RequestInterstitial();
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Picks the network by the fullscreen priority: with 1, AdMob if it is loaded and otherwise
    /// Facebook; with any other value, Facebook first. The screen name is passed on so the
    /// network's click event can report where the ad was shown.
    /// </summary>
    public void ShowInterstitial(string screen)
    {
        try
        {
        if (!this.canShowInterstitial())
        {
                return;
        }
        this.count++;
        int interstitialPriority = this.getInterstitialPriority();
        if (interstitialPriority == 1)
        {
            if (VgAdmob.instance.isInterstitialIsLoaded())
            {
                        VgAdmob.instance.ShowInterstitial(screen);
            }
                    else if (VgFAN.instance.isInterstitialIsLoaded())
            {

                        VgFAN.instance.ShowInterstitial(screen);
            }
        }
        else if (VgFAN.instance.isInterstitialIsLoaded())
        {

                    VgFAN.instance.ShowInterstitial(screen);
        }
                else if (VgAdmob.instance.isInterstitialIsLoaded())
        {

                    VgAdmob.instance.ShowInterstitial(screen);
        }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Parses the ad_priority JSON string from player prefs, falling back to a default object in
    /// which banner and fullscreen are 1. Returns the value under key as text, so fullscreen gives
    /// 1. A missing key, or any exception while parsing, gives an empty string, and the exception
    /// is logged.
    /// </summary>
    public string getAdPriority(string key)
    {
        string stringValue = PlayerPrefUtils.getStringValue("ad_priority", "{   \"banner\": \"1\",   \"fullscreen\": \"1\",   \"video\": \"unity,admob,vungle\" }");
        try
        {
            var dict = MiniJSON.Json.Deserialize(stringValue) as System.Collections.Generic.Dictionary<string, object>;

            if (dict.ContainsKey(key))
            {
                return dict[key].ToString();
            }

        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
        return string.Empty;
    }
}
