/*
 * Base class for native ad sources. It holds the network name, the platform ids and a state that
 * moves from None to Loading, then to Loaded or LoadFailed, and to Click once tapped; subclasses
 * set it through the small setter methods.
 */
using UnityEngine;

public class INativeAd : MonoBehaviour {
    public string networkName;
    public string androidId;
    public string iosId;

    public enum NativeAdState {None, Loading, Loaded, LoadFailed, Click  }
    public NativeAdState nativeAdState = NativeAdState.None;

    public virtual void LoadNativeAd()
    {

    }

    public virtual bool isAdLoaded()
    {
        return this.nativeAdState == NativeAdState.Loaded;
    }

    /// <summary>
    /// False when PelneVia reports no connection or an app purchase, so buyers never load native ads.
    /// </summary>
    public bool canUsedNativeAd()
    {
        if(!PelneVia.pelneVia.IsInternetConnection())
        {
            return false;
        }

        if (PelneVia.isAppPurchase())
            return false;

        return true;
    }

    public void NativeAdLoaing()
    {
        this.nativeAdState = NativeAdState.Loading;
    }

    public void NativeAdLoaded()
    {
        this.nativeAdState = NativeAdState.Loaded;
    }

    public void NativeAdLoadFailed()
    {
        this.nativeAdState = NativeAdState.LoadFailed;
    }

    public void NativeAdClick()
    {
        this.nativeAdState = NativeAdState.Click;
    }
}
