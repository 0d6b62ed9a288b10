// Stand-in for Google Mobile Ads RewardBasedVideoAd: only the members the game calls; a video loads a frame after LoadAd, and a shown video starts, is watched to the end (OnAdRewarded) and closes a frame later, taking the app's focus till then.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;

        private bool loaded;
        private bool loading;
        private string adUnitId;

        private RewardBasedVideoAd()
        {
        }

        // The one SDK object; StubEngine.Reset starts a fresh one, as a new start of the game would.
        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RewardBasedVideoAd();
                    StubEngine.Resetting += Forget;
                }
                return instance;
            }
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdStarted;

        public event EventHandler<EventArgs> OnAdRewarded;

        public event EventHandler<EventArgs> OnAdClosed;

        public event EventHandler<EventArgs> OnAdLeavingApplication;

        private static void Forget()
        {
            StubEngine.Resetting -= Forget;
            instance = null;
        }

        // A request made while one is on its way is answered by that one.
        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            if (loading)
            {
                return;
            }
            loading = true;
            StubEngine.Later(() =>
            {
                loading = false;
                loaded = true;
                if (OnAdLoaded != null)
                {
                    OnAdLoaded(this, EventArgs.Empty);
                }
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Debug.Log("[ads] admob rewarded video shown: " + adUnitId);
            if (OnAdOpening != null)
            {
                OnAdOpening(this, EventArgs.Empty);
            }
            if (OnAdStarted != null)
            {
                OnAdStarted(this, EventArgs.Empty);
            }
            StubEngine.FocusTakenUntilLater(() =>
            {
                Debug.Log("[ads] admob rewarded video watched to the end: " + adUnitId);
                if (OnAdRewarded != null)
                {
                    OnAdRewarded(this, EventArgs.Empty);
                }
                if (OnAdClosed != null)
                {
                    OnAdClosed(this, EventArgs.Empty);
                }
            });
        }
    }
}
