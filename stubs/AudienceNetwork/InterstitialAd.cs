// Stand-in for Audience Network InterstitialAd: only the members the game calls; loads a frame after LoadAd, Show logs the impression and the ad closes a frame later, taking the app's focus till then; a shown ad is spent.
using UnityEngine;

namespace AudienceNetwork
{
    public class InterstitialAd
    {
        private readonly string placementId;
        private bool loaded;
        private bool disposed;

        public FBInterstitialAdBridgeCallback InterstitialAdDidLoad;
        public FBInterstitialAdBridgeCallback InterstitialAdWillLogImpression;
        public FBInterstitialAdBridgeErrorCallback InterstitialAdDidFailWithError;
        public FBInterstitialAdBridgeCallback InterstitialAdDidClick;
        public FBInterstitialAdBridgeCallback InterstitialAdWillClose;
        public FBInterstitialAdBridgeCallback interstitialAdDidClose;

        public InterstitialAd(string placementId)
        {
            this.placementId = placementId;
        }

        public void Register(GameObject gameObject)
        {
        }

        public void LoadAd()
        {
            StubEngine.Later(() =>
            {
                if (disposed)
                {
                    return;
                }
                // Loading never fails in this stub, even offline, unlike the real ad, which can
                // report InterstitialAdDidFailWithError.
                loaded = true;
                if (InterstitialAdDidLoad != null)
                {
                    InterstitialAdDidLoad();
                }
            });
        }

        public void Show()
        {
            if (!loaded || disposed)
            {
                return;
            }
            loaded = false;
            Debug.Log("[ads] facebook interstitial shown: " + placementId);
            if (InterstitialAdWillLogImpression != null)
            {
                InterstitialAdWillLogImpression();
            }
            // The ad closes by itself a frame later in this stub; a real interstitial stays on
            // screen until the user dismisses it.
            StubEngine.FocusTakenUntilLater(() =>
            {
                if (InterstitialAdWillClose != null)
                {
                    InterstitialAdWillClose();
                }
                if (interstitialAdDidClose != null)
                {
                    interstitialAdDidClose();
                }
            });
        }

        public void Dispose()
        {
            disposed = true;
            loaded = false;
        }
    }
}
