// The scenes of the game, built in code (the scene files are not part of the scripts). Each builder
// makes the scene's objects with the game's components and wires by hand only what the code needs
// to be specific; the engine stand-in gives every other serialized reference a blank placeholder.
using System;
using UnityEngine;

public static partial class Scenes
{
    public static void Register()
    {
        StubEngine.RegisterScene(VGSceneManager.LOADING_SCENE, LoadingScene);
        StubEngine.RegisterScene(VGSceneManager.HOME_SCENE, HomeScene);
        StubEngine.RegisterScene(VGSceneManager.LEVEL_SELECT_SCENE, () => { LevelSelect(); MapEconomy(); });
        StubEngine.RegisterScene(VGSceneManager.MAIN_GAME_SCENE, () => { GameScene(); GameEconomy(); });
        StubEngine.RegisterScene(VGSceneManager.TRANSITION_SCENE, TransitionScene);
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    // The boot scene: the loading screen, and the managers the game keeps across scenes
    // (each keeps itself with DontDestroyOnLoad in its Awake).
    static void LoadingScene()
    {
        Make("LoadingController", null, typeof(LoadingController));
        Make("VGSceneManager", null, typeof(VGSceneManager));
        Make("PelneVia", null, typeof(PelneVia), typeof(NotificationController));
        Make("AudioClipManager", null, typeof(AudioClipManager)).GetComponent<AudioClipManager>().musics = Clips(8);
        Make("LivesManager", null, typeof(LivesManager));
        Make("VideoController", null, typeof(VideoController), typeof(VungleController));
        Make("VgAds", null, typeof(VgAds), typeof(FBNativeAd));
        Make("VgAdmob", null, typeof(VgAdmob));
        Make("VgFAN", null, typeof(VgFAN));
        Make("IAPController", null, typeof(IAPController));
        Make("PopupSessionManager", null, typeof(PopupSessionManager));
        Make("GiftManager", null, typeof(GiftManager));
        Make("DownloadImageUtils", null, typeof(DownloadImageUtils));
        Make("CoinControl", null, typeof(CoinControl));
        Make("CurrencyManager", null, typeof(CurrencyManager));
        Make("DailyGiftManager", null, typeof(DailyGiftManager));
        Make("LuckyWheelManager", null, typeof(LuckyWheelManager));
        Make("QuestManager", null, typeof(QuestManager));
        Make("SaleOffManager", null, typeof(SaleOffManager));
        Make("OutOffMoveSaleOffManager", null, typeof(OutOffMoveSaleOffManager));
    }

    static AudioClip[] Clips(int count)
    {
        var clips = new AudioClip[count];
        for (int i = 0; i < count; i++)
            clips[i] = new AudioClip();
        return clips;
    }

    static void HomeScene()
    {
        GameObject home = Make("HomeController", null, typeof(VGAdsController));
        var controller = home.GetComponent<VGAdsController>();
        controller.MoreApp = Make("MoreApp", home.transform, typeof(MoreApp));
        controller.FullScreen = Make("FullScreen", home.transform);
        Make("Image", controller.FullScreen.transform, typeof(UnityEngine.UI.Image));
        controller.FullScreen.SetActive(false);
        controller.MoreApp.SetActive(false);
    }

    static void TransitionScene()
    {
        Make("LoadingSceneController", null, typeof(LoadingSceneController));
    }
}
