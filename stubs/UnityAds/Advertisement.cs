// Stand-in for Unity Ads (UnityEngine.Advertisements.Advertisement): only the members the game calls; an ad is ready a frame after Initialize, a shown ad is watched to the end (ShowResult.Finished) a frame later, taking the app's focus till then, and the next one is ready the frame after that.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        private static bool initialized;
        private static bool ready;

        static Advertisement()
        {
            StubEngine.Resetting += Forget;
        }

        public static void Initialize(string gameId)
        {
            StubEngine.InitOnce(ref initialized, () => ready = true);
        }

        public static bool IsReady()
        {
            return ready;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Action<ShowResult> callback = showOptions != null ? showOptions.resultCallback : null;
            string placement = placementId ?? "default";
            if (!ready)
            {
                Debug.Log("[ads] unity video not ready: " + placement);
                if (callback != null)
                {
                    callback(ShowResult.Failed);
                }
                return;
            }
            ready = false;
            Debug.Log("[ads] unity video shown: " + placement);
            StubEngine.FocusTakenUntilLater(() =>
            {
                Debug.Log("[ads] unity video watched to the end: " + placement);
                if (callback != null)
                {
                    callback(ShowResult.Finished);
                }
                // The SDK caches the next ad by itself once one has played.
                StubEngine.Later(() => ready = true);
            });
        }

        private static void Forget()
        {
            initialized = false;
            ready = false;
        }
    }
}
