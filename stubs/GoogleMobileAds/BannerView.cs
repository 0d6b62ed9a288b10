// Stand-in for Google Mobile Ads BannerView: only the members the game calls; the banner loads a frame after LoadAd (with no
// network it fails to load instead); Show puts it on the screen as an object of its own, kept across scenes (so the
// player's `show` lists it), Hide takes it off and Destroy removes it.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        private readonly string adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdClosed;

        public event EventHandler<EventArgs> OnAdLeavingApplication;

        // The banner on the screen: active while shown.
        private GameObject view;

        public void LoadAd(AdRequest request)
        {
            StubEngine.Later(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    if (OnAdFailedToLoad != null)
                    {
                        OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
                    }
                    return;
                }
                if (OnAdLoaded != null)
                {
                    OnAdLoaded(this, EventArgs.Empty);
                }
            });
        }

        public void Show()
        {
            if (view == null)
            {
                view = new GameObject("[banner] admob " + adUnitId);
                UnityEngine.Object.DontDestroyOnLoad(view);
            }
            view.SetActive(true);
            Debug.Log("[ads] admob banner shown: " + adUnitId);
        }

        public void Hide()
        {
            if (view != null)
            {
                view.SetActive(false);
            }
        }

        public void Destroy()
        {
            if (view != null)
            {
                UnityEngine.Object.Destroy(view);
            }
        }
    }
}
