// Stand-in for Audience Network RewardedVideoAd: only the members the game calls; a video loads a frame after LoadAd (the game never shows one).
using UnityEngine;

namespace AudienceNetwork
{
    public class RewardedVideoAd
    {
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidLoad;
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdComplete;
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidClick;

        public RewardedVideoAd(string placementId)
        {
        }

        public void Register(GameObject gameObject)
        {
        }

        public void LoadAd()
        {
            StubEngine.Later(() =>
            {
                if (RewardedVideoAdDidLoad != null)
                {
                    RewardedVideoAdDidLoad();
                }
            });
        }
    }
}
