// Stand-in for Audience Network NativeAd: only the members the game calls; the ad loads a frame after LoadAd with a plain text creative and no images, and tests true until disposed.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork
{
    public class NativeAd
    {
        private readonly string placementId;
        private bool disposed;

        public FBNativeAdBridgeCallback NativeAdDidLoad;
        public FBNativeAdBridgeErrorCallback NativeAdDidFailWithError;
        public FBNativeAdBridgeCallback NativeAdDidClick;

        public NativeAd(string placementId)
        {
            this.placementId = placementId;
        }

        public string Title { get; private set; }

        public string CallToAction { get; private set; }

        public string IconImageURL { get; private set; }

        public string CoverImageURL { get; private set; }

        public Sprite IconImage { get; private set; }

        public Sprite CoverImage { get; private set; }

        public static implicit operator bool(NativeAd nativeAd)
        {
            return nativeAd != null && !nativeAd.disposed;
        }

        public void RegisterGameObjectForImpression(GameObject gameObject, Button[] callToActionButtons)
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
                Title = "[ad] " + placementId;
                CallToAction = "Install Now";
                IconImageURL = string.Empty;
                CoverImageURL = string.Empty;
                if (NativeAdDidLoad != null)
                {
                    NativeAdDidLoad();
                }
            });
        }

        // The stand-in creative has no image URLs, so there is no image to fetch.
        public IEnumerator LoadIconImage(string url)
        {
            yield break;
        }

        public IEnumerator LoadCoverImage(string url)
        {
            yield break;
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
