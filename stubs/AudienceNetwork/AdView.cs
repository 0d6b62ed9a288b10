// Stand-in for Audience Network AdView: only the members the game calls; the banner loads a frame after LoadAd (with no network
// it fails to load instead); Show puts it on the screen as an object of its own, kept across scenes (so the player's `show`
// lists it), Dispose takes it away, and it tests true until disposed.
using UnityEngine;

namespace AudienceNetwork
{
    public class AdView
    {
        private readonly string placementId;
        private bool disposed;

        public FBAdViewBridgeCallback AdViewDidLoad;
        public FBAdViewBridgeCallback AdViewWillLogImpression;
        public FBAdViewBridgeErrorCallback AdViewDidFailWithError;
        public FBAdViewBridgeCallback AdViewDidClick;

        public AdView(string placementId, AdSize size)
        {
            this.placementId = placementId;
        }

        // The banner on the screen while shown.
        private GameObject view;

        public static implicit operator bool(AdView adView)
        {
            return adView != null && !adView.disposed;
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
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    if (AdViewDidFailWithError != null)
                    {
                        AdViewDidFailWithError("Network Error");
                    }
                    return;
                }
                if (AdViewDidLoad != null)
                {
                    AdViewDidLoad();
                }
            });
        }

        public void Show(double y)
        {
            if (disposed)
            {
                return;
            }
            if (view == null)
            {
                view = new GameObject("[banner] facebook " + placementId);
                Object.DontDestroyOnLoad(view);
            }
            Debug.Log("[ads] facebook banner shown at y=" + y + ": " + placementId);
            if (AdViewWillLogImpression != null)
            {
                AdViewWillLogImpression();
            }
        }

        public void Dispose()
        {
            disposed = true;
            if (view != null)
            {
                Object.Destroy(view);
            }
        }
    }
}
