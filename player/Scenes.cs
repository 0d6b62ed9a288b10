// The scenes of the game, built in code (the scene files are not part of the scripts). Each builder
// makes the scene's objects with the game's components and wires by hand only what the code needs
// to be specific; the engine stand-in gives every other serialized reference a blank placeholder.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    public static void Register()
    {
        StubEngine.RegisterScene(VGSceneManager.LOADING_SCENE, LoadingScene);
        StubEngine.RegisterScene(VGSceneManager.HOME_SCENE, HomeScene);
        StubEngine.RegisterScene(VGSceneManager.LEVEL_SELECT_SCENE, () => { LevelSelect(); MapEconomy(); });
        StubEngine.RegisterScene(VGSceneManager.MAIN_GAME_SCENE, () => { GameScene(); GameEconomy(); GameCreatures(); });
        StubEngine.RegisterScene(VGSceneManager.TRANSITION_SCENE, TransitionScene);
        // The level-scan tool's scene, played as the editor plays it (`dotnet run --project player ReadMap`).
        StubEngine.RegisterScene("ReadMap", () => Make("ReadMap", null, typeof(ReadMap)));
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    static Text Label(string name, Transform parent)
    {
        return Make(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
    }

    static Image Picture(string name, Transform parent)
    {
        return Make(name, parent, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
    }

    // An object that starts closed (a popup, a mark that shows later).
    static GameObject Closed(string name, Transform parent, params Type[] components)
    {
        GameObject go = Make(name, parent, components);
        go.SetActive(false);
        return go;
    }

    static T Closed<T>(string name, Transform parent) where T : Component
    {
        return Closed(name, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();
    }

    // A booster button (the map's confirm dialog and the board's bar).
    static BoosterItem Booster(CoinManager.BoosterType kind, Transform parent)
    {
        var item = Make(kind.ToString().TrimStart('_'), parent, typeof(RectTransform), typeof(Button), typeof(BoosterItem)).GetComponent<BoosterItem>();
        item.type = kind;
        item.activeObject = Make("Active", item.transform, typeof(RectTransform));
        item.lockObject = Make("Locked", item.transform, typeof(RectTransform), typeof(Button));
        item.count = Label("Count", item.activeObject.transform);
        item.num = Make("Number", item.activeObject.transform, typeof(RectTransform));
        item.plus = Make("Plus", item.activeObject.transform, typeof(RectTransform));
        item.tick = Closed("Tick", item.activeObject.transform, typeof(RectTransform));
        item.price = Label("Price", item.transform);
        item.desc = Label("Description", item.transform);
        item.activeSprite = new Sprite { name = kind.ToString() };
        return item;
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
        Make("IAPController", null, typeof(IAPController)).GetComponent<IAPController>().listProducts = Products(
            IAPController.GETREMOVEADS, IAPController.GETCOIN100, IAPController.GETCOIN320, IAPController.GETCOIN680,
            IAPController.GETCOIN1200, IAPController.GETCOIN2500, IAPController.GETCOIN6500, IAPController.EXPANDLIVES,
            IAPController.UNLIMITEDLIVES1H, IAPController.UNLIMITEDLIVES3H, IAPController.UNLIMITEDLIVESALLTIME);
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

    // The store's product list (the Inspector's listProducts): each product under the same id in both stores.
    static System.Collections.Generic.List<IAPItem> Products(params string[] ids)
    {
        var list = new System.Collections.Generic.List<IAPItem>();
        foreach (string id in ids)
            list.Add(new IAPItem { productID = id, androidProductID = id, iosProductID = id });
        return list;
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
        var moreApp = controller.MoreApp.GetComponent<MoreApp>();
        moreApp.ListParent = Make("List", controller.MoreApp.transform).transform;
        moreApp.ItemPrefab = StubEngine.Prefab("MoreAppItem", MoreAppItem);
        controller.FullScreen = Make("FullScreen", home.transform);
        Make("Image", controller.FullScreen.transform, typeof(Image));
        controller.SmartMoreApp = Make("SmartMoreApp", home.transform, typeof(SmartMoreAppsController));
        controller.FullScreen.SetActive(false);
        controller.MoreApp.SetActive(false);
        controller.SmartMoreApp.SetActive(false);

        // The native ad panel: NativeController fills it from the loaded native ad, or hides it.
        var native = Make("NativeAd", home.transform, typeof(NativeController)).GetComponent<NativeController>();
        native.title = Make("Title", native.transform, typeof(Text)).GetComponent<Text>();
        native.CallToActionText = Make("CallToAction", native.transform, typeof(Text)).GetComponent<Text>();

        // The language buttons.
        Make("Vietnamese", home.transform, typeof(I2.Loc.SetLanguage)).GetComponent<I2.Loc.SetLanguage>()._Language = "Vietnamese";
        Make("English", home.transform, typeof(I2.Loc.SetLanguage)).GetComponent<I2.Loc.SetLanguage>()._Language = "English";
    }

    // One app of the more-apps list: its picture, the loading mark over it (child 1, removed once the picture is in),
    // title, description and the star the rating is drawn with.
    static void MoreAppItem(GameObject item)
    {
        var entry = item.AddComponent<Item>();
        entry.image = Make("Image", item.transform, typeof(Image)).GetComponent<UnityEngine.UI.Image>();
        Make("Loading", item.transform);
        entry.Title = Make("Title", item.transform, typeof(Text)).GetComponent<Text>();
        entry.Description = Make("Description", item.transform, typeof(Text)).GetComponent<Text>();
        entry.Star = Make("Star", item.transform, typeof(RectTransform));
    }

    static void TransitionScene()
    {
        Make("LoadingSceneController", null, typeof(LoadingSceneController));
    }
}
