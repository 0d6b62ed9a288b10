// Stand-in for the Vungle plugin (global class Vungle): only the members the game calls; an ad is cached a frame after init, a played ad starts, is watched to the end a frame later, taking the app's focus till then, and the next one is cached the frame after that.
using System;
using UnityEngine;

public static class Vungle
{
    private static bool initialized;
    private static bool available;

    static Vungle()
    {
        StubEngine.Resetting += Forget;
    }

    public static event Action onAdStartedEvent;

    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    public static event Action onCachedAdAvailableEvent;

    public static void init(string androidAppId, string iosAppId, string windowsAppId)
    {
        StubEngine.InitOnce(ref initialized, Cache);
    }

    public static bool isAdvertAvailable()
    {
        return available;
    }

    public static void playAd(bool incentivized, string user, int orientation)
    {
        if (!available)
        {
            return;
        }
        available = false;
        Debug.Log("[ads] vungle video shown");
        if (onAdStartedEvent != null)
        {
            onAdStartedEvent();
        }
        StubEngine.FocusTakenUntilLater(() =>
        {
            Debug.Log("[ads] vungle video watched to the end");
            if (onAdFinishedEvent != null)
            {
                onAdFinishedEvent(new AdFinishedEventArgs());
            }
            // The SDK caches the next ad by itself once one has played.
            StubEngine.Later(Cache);
        });
    }

    private static void Cache()
    {
        available = true;
        if (onCachedAdAvailableEvent != null)
        {
            onCachedAdAvailableEvent();
        }
    }

    // StubEngine.Reset: a fresh start of the game meets an SDK that is not set up yet.
    private static void Forget()
    {
        initialized = false;
        available = false;
        onAdStartedEvent = null;
        onAdFinishedEvent = null;
        onCachedAdAvailableEvent = null;
    }
}
