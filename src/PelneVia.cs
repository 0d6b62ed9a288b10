/*
 * Acts as the game's single persistent service object. It starts Firebase (anonymous sign-in,
 * Realtime Database, Remote Config, Analytics), pulls ad and cross-promotion data from web
 * endpoints, and offers helpers for level rewards, lives flags and push-notification entries. With
 * a network at start it signs in or reuses the stored user id, registers Remote Config defaults
 * and fetches; FetchComplete then copies the values into PlayerPrefs and static fields before the
 * quest, lucky wheel, level reward, sale-off, IAP, daily gift and lives managers are set up from
 * those prefs. Without a network it skips Firebase and sets up most of the same managers from
 * prefs saved by earlier runs. PlayerPrefs is the state shared across runs and with those
 * managers, so keys written here must keep their names.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using System;
using System.Text;
using UnityEngine.UI;
using System.Collections;

using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Unity.Editor;
using System.Threading.Tasks;
//Remote fetch
using Firebase.RemoteConfig;

/// <summary>
/// Lives on one GameObject that survives scene loads; other code reaches it through the static
/// pelneVia field, which Awake fills.
/// </summary>
public class PelneVia : MonoBehaviour {
    /// <summary>
    /// Filled by GetFullScreen from the full-screen endpoint's response; keeps its inspector value
    /// when that request fails.
    /// </summary>
    public DataInfo dataInfo;//store setting for full screen ad and banner
    /// <summary>
    /// Filled through the ref argument of Parse.GetInstallApp in GetFreeCoin; Rate and
    /// isRateAvaileble read its rate_reward.url, so it needs a rate_reward before those run.
    /// </summary>
    public RewardInfo rewardInfo;
    /// <summary>
    /// Singleton set in Awake; a later instance destroys itself, so this keeps pointing at the
    /// first one.
    /// </summary>
    public static PelneVia pelneVia;

    /// <summary>
    /// Only APPID_ANDROID is read in this class: PlatformDependent copies it into appId on every
    /// platform, and the other three ids are not read here.
    /// </summary>
    public string APPID_ANDROID;
    public string APPID_IOS;
    public string APPID_WP;
    public string unityAppID;

    //URL lay dang bai moi de hien trong screen free coin
    const string urlFreeScreen = "http://fenrodex.example/product/index.php/global_advertise/get_android_ad";
    //URL lay app de hien Them
    const string urlMoreApp = "http://fenrodex.example/product/index.php/global_advertise/get_more_app";
    //URL lay rate url
    const string urlRate = "http://fenrodex.example/product/index.php/global_advertise/get_vote_url";
    //URL get all data from WP
    const string urlGetFreeCoin = "http://fenrodex.example/product/index.php/coins/get_free_coins";
    //so luong app dc download
    public int finishLoadedAds = 0;
    /// <summary>
    /// Filled by GetRateUrl on success; Rate opens rewardInfo.rate_reward.url, not this field.
    /// </summary>
    public string RateURL;
    //Cac app khac trong publisher
    public List<MoreVo> MoreApp;
    /// <summary>
    /// Replaced by GetFreeCoin with the parsed install offers; IconInstallAppList gets one null
    /// entry per offer so the indices line up.
    /// </summary>
    public List<InstallItem> InstallApp;
    /// <summary>
    /// Grows by one null slot per install offer in GetFreeCoin; nothing in this class fills the
    /// slots.
    /// </summary>
    public List<Sprite> IconInstallAppList;
    /// <summary>
    /// Decoded in IELoadImageFullScreen; null until that download succeeds.
    /// </summary>
    public Texture2D FullSceenImage;
    /// <summary>
    /// Sent as the appId form field by every web request coroutine; set only by PlatformDependent,
    /// which Start calls before StartPelneVia.
    /// </summary>
    private string appId;
    // Firebase DatabaseReference.
    private DatabaseReference mDatabaseRef;
    public List<SmartMoreApp> smartMoreApps = new List<SmartMoreApp>();
    FirebaseAuth auth;
    /// <summary>
    /// Starts as UnavailableOther, is overwritten by CheckDependencies in Start, and is written
    /// again in the continuation of the dependency repair.
    /// </summary>
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    /// <summary>
    /// PlayerPrefs key for the Firebase user id; it is written only after AddNewUser's database
    /// write completes, and a non-empty value makes InitializeFirebase skip anonymous sign-in.
    /// </summary>
    public const string USER_ID = "userId";
    /// <summary>
    /// This session's user id: the stored one or the one returned by anonymous sign-in.
    /// DeletePotionNotification reads this field, while the lucky wheel and daily gift methods read
    /// the stored pref instead.
    /// </summary>
    public string _userId = string.Empty;
    /// <summary>
    /// Unlock-level rewards expanded to one entry per level and sorted ascending by
    /// LoadAllUnlockLevelRewardsData; the lookup methods below rely on that order.
    /// </summary>
    public List<UnlockLevelReward> listUnlockLevelRewards = new List<UnlockLevelReward>();

    public static int CURRENT_SCORE;
    public static int CURRENT_STAR;
    /// <summary>
    /// In this class these three are set only from Remote Config after a successful fetch and are
    /// never saved, so after an offline start they stay at 0.
    /// </summary>
    public static int show_full_screen_open_app;
    public static int number_coin_rating_app;
    public static int number_coin_install_app;
    /// <summary>
    /// Comma-separated level lists from Remote Config, split into strings; null until a fetch
    /// supplies a non-empty value, and the three level checks below each treat null as their
    /// default case.
    /// </summary>
    public static List<string> list_show_tutorial_not_in_level;
    public static List<string> list_show_need_booster_not_in_level;
    public static List<string> list_continute_2_next_level;

    /// <summary>
    /// Set true by OpenDeviceSettings once the settings activity has been started; this class does
    /// not reset it.
    /// </summary>
    public bool isWaitConnectInternet;
    public bool finishFetchingData;

    StringBuilder levelRewardList = new StringBuilder("");

    // capture instances that are created within scene
    void Awake()
    {
        // The first instance marks its GameObject persistent across scene loads, becomes the
        // singleton and turns off multi-touch for the whole app. Any later copy, such as one in a
        // scene that is loaded again, destroys its own GameObject.
        if (pelneVia == null)
        {
            DontDestroyOnLoad(gameObject);
            pelneVia = this;
            Input.multiTouchEnabled = false;
        }
        else if (pelneVia != this)
            Destroy(gameObject);
    }

    /// <summary>
    /// Chooses between the online path and the offline path at launch. Online, the manager
    /// initializers run later from FetchComplete; offline they run right here against saved prefs.
    /// </summary>
    private void Start()
    {
        // reset state
        GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.NONE;
        // Must run before StartPelneVia, because the request coroutines post appId, which is set
        // here.
        PlatformDependent();

        // Connectivity is judged only by Application.internetReachability; a reachable network
        // with no working internet still takes this branch.
        if (IsInternetConnection())
        {
            //running check and fix Firebase Dependencies
            dependencyStatus = FirebaseApp.CheckDependencies();
            // When dependencies are missing, the repair runs asynchronously and InitializeFirebase
            // is called from its continuation only if the recheck reports Available. Otherwise no
            // Remote Config fetch starts, so FetchComplete and the initializers it calls do not
            // run this session.
            if (dependencyStatus != DependencyStatus.Available)
            {
                FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
                {
                    dependencyStatus = FirebaseApp.CheckDependencies();
                    if (dependencyStatus == DependencyStatus.Available)
                    {
                        InitializeFirebase();
                    }
                    else
                    {
                        Debug.LogError(
                          "Could not resolve all Firebase dependencies: " + dependencyStatus);
                    }
                });
            }
            else
            {
                // Dependencies already available: initialize directly on this path.
                InitializeFirebase();
            }

            // Starts the ad and cross-promotion downloads without waiting for Firebase, since they
            // use only the web endpoints.
            StartPelneVia();

            // send event day
            SendEventDailyExits();
            // set user propertuy
            SetTotalOpenProperty();
        }
        else
        {
            // Offline start: managers read whatever earlier runs saved in PlayerPrefs. Unlike
            // FetchComplete, this path does not call initSaleOffData.
            initQuestData();
            initLuckyWheelData();
            initLevelRewardData();
            initIAPPackage();
            // reset data : lives
            UpdateLivesConfig();
            initDailyGiftData ();
        }


    }

    /// <summary>
    /// Launches the full-screen ad, more-apps and free-coin requests as three independent
    /// coroutines; they can finish in any order and each writes its own fields.
    /// </summary>
    public void StartPelneVia()
    {
        StartCoroutine(GetFullScreen());
        StartCoroutine(GetMoreApp());
        StartCoroutine(GetFreeCoin());
    }

    #region Firebase initialize

    /// <summary>
    /// Sets up the signed-in user, the database root and Remote Config, then starts the fetch whose
    /// continuation, FetchComplete, copies the values to prefs. isFetchingFirebaseData is raised
    /// here and lowered only at the end of FetchComplete, so it stays true if the fetch never
    /// completes.
    /// </summary>
    private void InitializeFirebase()
    {
        isFetchingFirebaseData = true;
        // With no stored id, signs in anonymously and registers the user; the id reaches
        // PlayerPrefs only through AddNewUser after its database write succeeds, so if that write
        // does not happen the next launch signs in anonymously again.
        if (PlayerPrefs.GetString(USER_ID, string.Empty).Equals(string.Empty))
        {
            auth = FirebaseAuth.DefaultInstance;
            auth.SignInAnonymouslyAsync().ContinueWith(task =>
            {
                // A cancelled or faulted sign-in leaves _userId empty for this session;
                // DeletePotionNotification then only logs.
                if (task.IsCanceled)
                {
                    Debug.LogError("SignInAnonymouslyAsync was canceled.");
                    return;
                }
                if (task.IsFaulted)
                {
                    Debug.LogError("SignInAnonymouslyAsync encountered an error: " + task.Exception);
                    return;
                }

                Firebase.Auth.FirebaseUser newUser = task.Result;
                Debug.LogFormat("User signed in successfully: {0} ({1})",
                    newUser.DisplayName, newUser.UserId);
                // The new uid is used both as the database key and as the stored userid field;
                // name, facebook id, email and avatar are sent as null.
                _userId = newUser.UserId;

                //add new user into firebase
                AddNewUser(_userId, null, _userId, null, null, null);
            });
        }
        else
        {
            // Reuses the id saved by an earlier successful AddNewUser.
            string _user = PlayerPrefs.GetString(USER_ID, string.Empty);
            _userId = _user;
        }

        // A failure here is only logged and leaves mDatabaseRef null, in which case AddNewUser
        // returns without writing.
        try
        {
            // Sets the database URL used for editor runs before RootReference is read.
            FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://YOUR_PROJECT_ID.firebaseio.com/");
            mDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference;
        }
        catch (Exception e)
        {
            Debug.Log("Initialize database error : " + e.Message);
        }

        // Values GetValue returns for keys that have no activated fetched value. The JSON strings
        // are repeated word for word as fallbacks in SetParameterFromFireBase and, for
        // unlock_level_get_reward, in LoadAllUnlockLevelRewardsData; a change to one copy has to
        // be made in all of them to keep offline and online behaviour the same.
        Dictionary<string, System.Object> defaults = new Dictionary<string, System.Object>();
        defaults.Add("show_full_screen_open_app", 0);
        defaults.Add("show_interstitial_between_level", 1);
        defaults.Add("show_banner_ad", 1);
        defaults.Add("show_video_ad_level_lose", 0);
        defaults.Add("show_video_ad_level_win", 0);
        defaults.Add("number_coin_watch_video", 1);
        defaults.Add("number_coin_rating_app", 0);
        defaults.Add("number_coin_install_app", 0);
        defaults.Add("number_screen_show_fullscreen_ad", 0);
        defaults.Add("number_fail_show_video_ad", 0);
        defaults.Add("number_complete_show_video_ad", 1);
        defaults.Add("postion_double_reward", 0);
        defaults.Add("quest_double_reward", 1);
        defaults.Add("video_for_add_coin", 1);
        defaults.Add("video_for_need_booster", 1);
        defaults.Add("video_for_refill_a_heart", 0);
        defaults.Add("number_coin_need_a_booster", 80);
        // Important app configurations
        defaults.Add("android_app_url", "https://play.google.com/store/apps/details?id=com.dalsato.bubbleshooter.bubblejourney");
        defaults.Add("ios_app_url", string.Empty);
        defaults.Add("android_app_version", string.Empty);
        defaults.Add("ios_app_version", string.Empty);
        //add data default
        defaults.Add("out_of_move_data", "{   \"data\": [     {       \"levels\": \"0\",       \"times\": [         {           \"numbers\": \"0\",           \"coin\": \"140\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"1\",           \"coin\": \"80\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"2\",           \"coin\": \"100\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"3\",           \"coin\": \"120\",           \"video\": \"0\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         }       ]     }   ] }");
		defaults.Add("out_of_move_saleoff_data", "{     \"data\": [       {         \"levels\": \"14,15,16\",         \"product_id\": \"com.vg.bubblejourney.iap.specialoffer\",         \"product_type\": \"Consumable\",         \"image\": \"https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/oomsaleof1.jpg?alt=media&token=YOUR_TOKEN\",         \"price\": \"1.99\",         \"gifts\": [           {             \"type\": \"coin\",             \"number\": 10           },           {             \"type\": \"lava\",             \"number\": 1           },           {             \"type\": \"extra_bubble\",             \"number\": 10           }         ]       },       {         \"levels\": \"2\",         \"product_id\": \"com.vg.bubblejourney.iap.specialoffer\",         \"product_type\": \"Consumable\",         \"image\": \"https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/oomsaleof2.jpg?alt=media&token=YOUR_TOKEN\",         \"price\": \"2.99\",         \"gifts\": [           {             \"type\": \"extra_bubble\",             \"number\": 10           },           {             \"type\": \"coin\",             \"number\": 10           },           {             \"type\": \"lava\",             \"number\": 1           }         ]       }     ]   }");
        defaults.Add ("heart_function", 0);
        defaults.Add ("basic_life", 5);
        defaults.Add ("extra_life", 2);
        // Refill times are seconds held as floats: 1800 is 30 minutes and 3600 one hour;
        // UpdateLivesConfig truncates the refill value to whole seconds.
        defaults.Add ("refill_a_life_second", 1800f);
        defaults.Add ("refill_a_life_watch_second", 3600f);
        defaults.Add("unlock_function_booster", "{   \"fire\": 13,   \"rainbow\": 7,   \"lava\": 5,   \"fairy\": 11,   \"10_extra_bubble\": 19,   \"quest\": 1,   \"potion\": 2 }");
        defaults.Add("rating_game", string.Empty);
        //add potion default
        defaults.Add("potion_data", "{   \"notification\": {     \"title\": \"Bubble Journey\",     \"message\": \"Your magic potion is ready to use! Use it to beat that tricky level!\",     \"small_icon\": \"url\",     \"large_icon\": \"url\",     \"color\": \"white\",     \"screen\": \"potion\",     \"sound\": \"0\"   },   \"potion\": [     {       \"level\": \"1\",       \"bubble\": \"red\",       \"finished-condition\": \"coin\",       \"finished-number\": \"50\",       \"number\": \"80\",       \"reward\": \"lava\",       \"reward-number\": \"1\",       \"time-waiting\": \"3600\"     },     {       \"level\": \"2\",       \"bubble\": \"yellow\",       \"finished-condition\": \"coin\",       \"finished-number\": \"55\",       \"number\": \"160\",       \"reward\": \"rainbow\",       \"reward-number\": \"1\",       \"time-waiting\": \"3600\"     },     {       \"level\": \"3\",       \"bubble\": \"blue\",       \"finished-condition\": \"coin\",       \"finished-number\": \"55\",       \"number\": \"200\",       \"reward\": \"fire\",       \"reward-number\": \"1\",       \"time-waiting\": \"4500\"     },     {       \"level\": \"4\",       \"bubble\": \"star\",       \"finished-condition\": \"coin\",       \"finished-number\": \"70\",       \"number\": \"40\",       \"reward\": \"rainbow\",       \"reward-number\": \"2\",       \"time-waiting\": \"7200\"     }   ] }");
        defaults.Add("quest_data", "{   \"notification\": {     \"title\": \"New Quest available\",     \"message\": \"A new quest just arrived for you!\",     \"small_icon\": \"url\",     \"large_icon\": \"url\",     \"color\": \"white\",     \"screen\": \"potion\",     \"sound\": \"\"   },   \"interval_quest\":14400,   \"quest\": [     {       \"level\": \"1\",       \"bubble\": \"red\",       \"message\": \"Burst 80 red bubbles\",       \"number\": \"80\",       \"reward\": \"coin\",       \"reward-number\": \"15\"     },     {       \"level\": \"2\",       \"bubble\": \"blue\",       \"message\": \"Burst 80 blue bubbles\",       \"number\": \"80\",       \"reward\": \"coin\",       \"reward-number\": \"20\"     },     {       \"level\": \"3\",       \"bubble\": \"yellow\",       \"message\": \"Burst 80 yellow bubbles\",       \"number\": \"80\",       \"reward\": \"coin\",       \"reward-number\": \"25\"     },     {       \"level\": \"4\",       \"bubble\": \"animal\",       \"message\": \"Save the 40 animals\",       \"number\": \"40\",       \"reward\": \"coin\",       \"reward-number\": \"25\"     },     {       \"level\": \"5\",       \"bubble\": \"devil\",       \"message\": \"Defeat devil\",       \"number\": \"10\",       \"reward\": \"coin\",       \"reward-number\": \"30\"     }   ] }");
        defaults.Add("booster_at_start_game", "{ \"action\": \"extra_bubble\", \"extra_bubble\": { \"bubble\": \"5\", \"video\": \"1\", \"price\": \"100\" } }");
        defaults.Add("lucky_wheel", "{   \"interval_time\": 3600,   \"number_can_turn_wheel_by_video\": 2,   \"notification\": {     \"title\": \"Lucky wheel available\",     \"message\": \"Come and spin your lucky wheel!\",     \"small_icon\": \"url\",     \"large_icon\": \"url\",     \"color\": \"white\",     \"screen\": \"lucky_wheel\",     \"sound\": \"\"   },   \"gifts\": [     {       \"type\": \"coin\",       \"number\": 2,       \"double\": 1,       \"rate\": 30     },     {       \"type\": \"coin\",       \"number\": 4,       \"double\": 1,       \"rate\": 25     },     {       \"type\": \"coin\",       \"number\": 6,       \"double\": 1,       \"rate\": 18     },     {       \"type\": \"coin\",       \"number\": 8,       \"double\": 1,       \"rate\": 14     },     {       \"type\": \"coin\",       \"number\": 10,       \"double\": 1,       \"rate\": 8     },     {       \"type\": \"coin\",       \"number\": 12,       \"double\": 1,       \"rate\": 5     }   ] }");
        defaults.Add("daily_gift", "{\"interval\":84600,\"days\":[{\"day\":\"1,2,3,4,8,9,10,11,12,13,14,15,16,17,18,19,20\",\"gift_type\":\"coin\",\"gift_number\":\"10\",\"double_reward\":0},{\"day\":\"5,6,7\",\"gift_type\":\"coin\",\"gift_number\":\"15\",\"double_reward\":1}]}");
        //unlock level rewards
        defaults.Add("unlock_level_get_reward", "{   \"data\": [     {       \"level\": \"3\",       \"double-reward\": 1,       \"reward-number\": 20,       \"reward-type\": \"coin\"     },     {       \"level\": \"5\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"lava\"     },     {       \"level\": \"7\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"rainbow\"     },     {       \"level\": \"12\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"fairy\"     },     {       \"level\": \"13\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"fire\"     },     {       \"level\": \"19\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"10_extra_bubble\"     },     {       \"level\": \"29,39,49,59,69,79,89,99,109,119,129,139,149,159,169,179,189,199\",       \"double-reward\": 1,       \"reward-number\": 10,       \"reward-type\": \"coin\"     }   ] }");
		defaults.Add ("sale_off", "{\"id\":\"01\",\"exist_time\":172800,\"product_id\":\"com.vg.bubblejourney.iap.specialoffer\",\"product_type\":\"Consumable\",\"icon\":{\"image\":\"https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/icon1.png?alt=media&token=YOUR_TOKEN\",\"text\":\"80% OFF\"},\"detail\":{\"text\":\"Welcom Pack\",\"image\":\"https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/popup2.png?alt=media&token=YOUR_TOKEN\"},\"gift\":{\"item1\":{\"type\":\"coin\",\"name\":\"Coin\",\"number\":1},\"item2\":{\"type\":\"rainbow\",\"name\":\"Rainbow\",\"number\":2},\"item3\":{\"type\":\"heart\",\"name\":\"Unlimited Life\",\"number\":3600}}}");
		defaults.Add ("iap_packages", "{\"id\":\"01\",\"packages\":{\"pck1\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.100coins\",\"price\":0.99},\"pck2\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.1200coins\",\"price\":9.99},\"pck3\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.320coins\",\"price\":2.99},\"pck4\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.680coins\",\"price\":4.99},\"pck5\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.2500coins\",\"price\":19.99},\"pck6\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.6500coins\",\"price\":49.99},\"pck7\":{\"name\":\"com.vg.bubblejourney.iap.expand5livesto7lives\",\"price\":9.99},\"pck8\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.removeads\",\"price\":1.99},\"pck9\":{\"name\":\"com.vg.bubblejourney.iap.specialoffer\",\"price\":0.99},\"pck10\":{\"name\":\"com.vg.bubblejourney.iap.specialoffer2\",\"price\":1.99},\"pck11\":{\"name\":\"com.vg.bubblejourney.iap.unlimitedlives1h\",\"price\":0.99},\"pck12\":{\"name\":\"com.vg.bubblejourney.iap.unlimitedlives3h\",\"price\":1.99},\"pck13\":{\"name\":\"com.vg.bubblejourney.iap.unlimitedlivesalltime\",\"price\":19.99},\"pck14\":{\"name\":\"com.vg.bubblejourney.iap.offer_out_of_coins\",\"price\":0.99}}}");
        defaults.Add("ad_priority", "{   \"banner\": \"1\",   \"fullscreen\": \"1\",   \"video\": \"unity,admob,vungle\" }");
        defaults.Add ("level_show_fullscreen", "{   \"play_button\": \"-1\",   \"game_focus\": \"-1\",   \"win\": \"-1\",   \"lose\": \"-1\" }");

        // In debug builds developer mode is switched on before the defaults and the fetch, so
        // repeated test fetches are not held back by the throttling that FetchComplete logs.
        if (Debug.isDebugBuild)
        {
            ConfigSettings configSettings = FirebaseRemoteConfig.Settings;
            configSettings.IsDeveloperMode = true;
            FirebaseRemoteConfig.Settings = configSettings;
        }

        // Defaults are registered before FetchAsync so GetValue has values even when the fetch
        // fails.
        FirebaseRemoteConfig.SetDefaults(defaults);

        // A zero cache expiration treats any cached values as stale, so every launch asks the
        // server again, subject to throttling. FetchComplete runs as the continuation whether the
        // task succeeds, faults or is cancelled.
        Task FetchTask = FirebaseRemoteConfig.FetchAsync(System.TimeSpan.Zero);
        FetchTask.ContinueWith(FetchComplete);

        //send submessage to notification manager
        if (NotificationController.notification != null)
        {
            // Hands off to the notification controller once Firebase is set up, if that controller
            // exists yet.
            NotificationController.notification.SubMessageFromFireBase();
        }
    }

    /// <summary>
    /// True from the start of InitializeFirebase until FetchComplete has run all initializers;
    /// static so other code can poll it without the instance.
    /// </summary>
    public static bool isFetchingFirebaseData = false;

    /// <summary>
    /// Reads each activated Remote Config value and stores it, mostly through the
    /// getDataAndSave2Local helpers, which write to PlayerPrefs only when the value is non-empty.
    /// One try surrounds all reads, so anything thrown outside those helpers skips the keys after
    /// it; the helpers catch their own parse errors, so one malformed number does not stop the
    /// rest.
    /// </summary>
    private void SetParameterFromFireBase()
    {
        try
        {
            // These three values go only into static fields and are not saved, unlike the rest.
            show_full_screen_open_app = (int)FirebaseRemoteConfig.GetValue("show_full_screen_open_app").LongValue;

            // Example: a fetched "0" is parsed and saved under the same key; an empty string
            // leaves the saved value, or 1 if none was saved, in place.
            getDataAndSave2LocalInt(
                FirebaseRemoteConfig.GetValue("show_interstitial_between_level").StringValue,
                "show_interstitial_between_level", 1);

            getDataAndSave2LocalInt(
                FirebaseRemoteConfig.GetValue("show_banner_ad").StringValue,
                "show_banner_ad", 1);

            getDataAndSave2LocalInt(
                FirebaseRemoteConfig.GetValue("number_coin_watch_video").StringValue,
                "number_coin_watch_video", 1);

            number_coin_rating_app = (int)FirebaseRemoteConfig.GetValue("number_coin_rating_app").LongValue;
            number_coin_install_app = (int)FirebaseRemoteConfig.GetValue("number_coin_install_app").LongValue;

            getDataAndSave2LocalInt(FirebaseRemoteConfig.GetValue("postion_double_reward").StringValue, "postion_double_reward", 0);
			getDataAndSave2LocalInt(FirebaseRemoteConfig.GetValue("quest_double_reward").StringValue, "quest_double_reward", 1);

            // Parsed from comma-separated strings such as "4,8" into ["4","8"]; none of these
            // three keys has an entry in the defaults dictionary, and an empty value yields a null
            // list.
            list_show_tutorial_not_in_level = parseDataAndSave2Local(FirebaseRemoteConfig.GetValue("show_tutorial_not_in_level").StringValue, "show_tutorial_not_in_level");
            list_show_need_booster_not_in_level = parseDataAndSave2Local(FirebaseRemoteConfig.GetValue("show_need_booster_not_in_level").StringValue, "show_need_booster_not_in_level");
            list_continute_2_next_level = parseDataAndSave2Local(FirebaseRemoteConfig.GetValue("continute_2_next_level").StringValue, "continute_2_next_level");
            //fetch data configuration
            getDataAndSave2LocalInt(FirebaseRemoteConfig.GetValue("video_for_add_coin").StringValue, "video_for_add_coin", 1);
            getDataAndSave2LocalInt(FirebaseRemoteConfig.GetValue("video_for_need_booster").StringValue, "video_for_need_booster", 1);
            getDataAndSave2LocalInt(FirebaseRemoteConfig.GetValue("video_for_refill_a_heart").StringValue, "video_for_refill_a_heart", 0);
            getDataAndSave2LocalInt(FirebaseRemoteConfig.GetValue("number_coin_need_a_booster").StringValue, "number_coin_need_a_booster", 80);

            // String values are saved verbatim with no JSON check, so a malformed server string
            // replaces the saved one.
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("android_app_url").StringValue, "android_app_url", "https://play.google.com/store/apps/details?id=com.dalsato.bubbleshooter.bubblejourney");
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("ios_app_url").StringValue, "ios_app_url", string.Empty);
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("ios_app_version").StringValue, "ios_app_version", string.Empty);
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("android_app_version").StringValue, "android_app_version", string.Empty);
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("out_of_move_data").StringValue, "out_of_move_data", "{   \"data\": [     {       \"levels\": \"0\",       \"times\": [         {           \"numbers\": \"0\",           \"coin\": \"140\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"1\",           \"coin\": \"80\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"2\",           \"coin\": \"100\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"3\",           \"coin\": \"120\",           \"video\": \"0\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         }       ]     }   ] }");
			getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("out_of_move_saleoff_data").StringValue, "out_of_move_saleoff_data", "{     \"data\": [       {         \"levels\": \"14,15,16\",         \"product_id\": \"com.vg.bubblejourney.iap.specialoffer\",         \"product_type\": \"Consumable\",         \"image\": \"https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/oomsaleof1.jpg?alt=media&token=YOUR_TOKEN\",         \"price\": \"1.99\",         \"gifts\": [           {             \"type\": \"coin\",             \"number\": 10           },           {             \"type\": \"lava\",             \"number\": 1           },           {             \"type\": \"extra_bubble\",             \"number\": 10           }         ]       },       {         \"levels\": \"2\",         \"product_id\": \"com.vg.bubblejourney.iap.specialoffer\",         \"product_type\": \"Consumable\",         \"image\": \"https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/oomsaleof2.jpg?alt=media&token=YOUR_TOKEN\",         \"price\": \"2.99\",         \"gifts\": [           {             \"type\": \"extra_bubble\",             \"number\": 10           },           {             \"type\": \"coin\",             \"number\": 10           },           {             \"type\": \"lava\",             \"number\": 1           }         ]       }     ]   }");
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("unlock_function_booster").StringValue, "unlock_function_booster", "{   \"fire\": 13,   \"rainbow\": 7,   \"lava\": 5,   \"fairy\": 11,   \"10_extra_bubble\": 19,   \"quest\": 1,   \"potion\": 2 }");
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("rating_game").StringValue, "rating_game", string.Empty);

            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("potion_data").StringValue, "potion_data", "{   \"notification\": {     \"title\": \"Bubble Journey\",     \"message\": \"Your magic potion is ready to use! Use it to beat that tricky level!\",     \"small_icon\": \"url\",     \"large_icon\": \"url\",     \"color\": \"white\",     \"screen\": \"potion\",     \"sound\": \"0\"   },   \"potion\": [     {       \"level\": \"1\",       \"bubble\": \"red\",       \"finished-condition\": \"coin\",       \"finished-number\": \"50\",       \"number\": \"80\",       \"reward\": \"lava\",       \"reward-number\": \"1\",       \"time-waiting\": \"3600\"     },     {       \"level\": \"2\",       \"bubble\": \"yellow\",       \"finished-condition\": \"coin\",       \"finished-number\": \"55\",       \"number\": \"160\",       \"reward\": \"rainbow\",       \"reward-number\": \"1\",       \"time-waiting\": \"3600\"     },     {       \"level\": \"3\",       \"bubble\": \"blue\",       \"finished-condition\": \"coin\",       \"finished-number\": \"55\",       \"number\": \"200\",       \"reward\": \"fire\",       \"reward-number\": \"1\",       \"time-waiting\": \"4500\"     },     {       \"level\": \"4\",       \"bubble\": \"star\",       \"finished-condition\": \"coin\",       \"finished-number\": \"70\",       \"number\": \"40\",       \"reward\": \"rainbow\",       \"reward-number\": \"2\",       \"time-waiting\": \"7200\"     }   ] }");
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("quest_data").StringValue, "quest_data", "{   \"notification\": {     \"title\": \"New Quest available\",     \"message\": \"A new quest just arrived for you!\",     \"small_icon\": \"url\",     \"large_icon\": \"url\",     \"color\": \"white\",     \"screen\": \"potion\",     \"sound\": \"\"   },   \"interval_quest\":14400,   \"quest\": [     {       \"level\": \"1\",       \"bubble\": \"red\",       \"message\": \"Burst 80 red bubbles\",       \"number\": \"80\",       \"reward\": \"coin\",       \"reward-number\": \"15\"     },     {       \"level\": \"2\",       \"bubble\": \"blue\",       \"message\": \"Burst 80 blue bubbles\",       \"number\": \"80\",       \"reward\": \"coin\",       \"reward-number\": \"20\"     },     {       \"level\": \"3\",       \"bubble\": \"yellow\",       \"message\": \"Burst 80 yellow bubbles\",       \"number\": \"80\",       \"reward\": \"coin\",       \"reward-number\": \"25\"     },     {       \"level\": \"4\",       \"bubble\": \"animal\",       \"message\": \"Save the 40 animals\",       \"number\": \"40\",       \"reward\": \"coin\",       \"reward-number\": \"25\"     },     {       \"level\": \"5\",       \"bubble\": \"devil\",       \"message\": \"Defeat devil\",       \"number\": \"10\",       \"reward\": \"coin\",       \"reward-number\": \"30\"     }   ] }");
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("booster_at_start_game").StringValue, "booster_at_start_game", "{ \"action\": \"extra_bubble\", \"extra_bubble\": { \"bubble\": \"5\", \"video\": \"1\", \"price\": \"100\" } }");
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("lucky_wheel").StringValue, "lucky_wheel", "{   \"interval_time\": 3600,   \"number_can_turn_wheel_by_video\": 2,   \"notification\": {     \"title\": \"Lucky wheel available\",     \"message\": \"Come and spin your lucky wheel!\",     \"small_icon\": \"url\",     \"large_icon\": \"url\",     \"color\": \"white\",     \"screen\": \"lucky_wheel\",     \"sound\": \"\"   },   \"gifts\": [     {       \"type\": \"coin\",       \"number\": 2,       \"double\": 1,       \"rate\": 30     },     {       \"type\": \"coin\",       \"number\": 4,       \"double\": 1,       \"rate\": 25     },     {       \"type\": \"coin\",       \"number\": 6,       \"double\": 1,       \"rate\": 18     },     {       \"type\": \"coin\",       \"number\": 8,       \"double\": 1,       \"rate\": 14     },     {       \"type\": \"coin\",       \"number\": 10,       \"double\": 1,       \"rate\": 8     },     {       \"type\": \"coin\",       \"number\": 12,       \"double\": 1,       \"rate\": 5     }   ] }");
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("daily_gift").StringValue, "daily_gift", "{\"interval\":84600,\"days\":[{\"day\":\"1,2,3,4,8,9,10,11,12,13,14,15,16,17,18,19,20\",\"gift_type\":\"coin\",\"gift_number\":\"10\",\"double_reward\":0},{\"day\":\"5,6,7\",\"gift_type\":\"coin\",\"gift_number\":\"15\",\"double_reward\":1}]}");

            //set data lives configuration
            getDataAndSave2LocalInt (FirebaseRemoteConfig.GetValue ("basic_life").StringValue, "basic_life", 5);
            getDataAndSave2LocalInt (FirebaseRemoteConfig.GetValue ("extra_life").StringValue, "extra_life", 2);
            getDataAndSave2LocalFloat (FirebaseRemoteConfig.GetValue ("refill_a_life_second").StringValue, "refill_a_life_second", 1800f);
            getDataAndSave2LocalFloat (FirebaseRemoteConfig.GetValue ("refill_a_life_watch_second").StringValue, "refill_a_life_watch_second", 3600f);
            // refill_life_price has no entry in the defaults dictionary, so when the fetched
            // string is empty the saved value or 120 is used.
            getDataAndSave2LocalInt(FirebaseRemoteConfig.GetValue("refill_life_price").StringValue, "refill_life_price", 120);
            getDataAndSave2LocalInt(FirebaseRemoteConfig.GetValue("heart_function").StringValue, "heart_function", 0);
            //unlock level reward data
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("unlock_level_get_reward").StringValue, "unlock_level_get_reward", "{   \"data\": [     {       \"level\": \"3\",       \"double-reward\": 1,       \"reward-number\": 20,       \"reward-type\": \"coin\"     },     {       \"level\": \"5\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"lava\"     },     {       \"level\": \"7\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"rainbow\"     },     {       \"level\": \"12\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"fairy\"     },     {       \"level\": \"13\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"fire\"     },     {       \"level\": \"19\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"10_extra_bubble\"     },     {       \"level\": \"29,39,49,59,69,79,89,99,109,119,129,139,149,159,169,179,189,199\",       \"double-reward\": 1,       \"reward-number\": 10,       \"reward-type\": \"coin\"     }   ] }");

            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("sale_off").StringValue, "sale_off", "{\"id\":\"01\",\"exist_time\":172800,\"product_id\":\"com.vg.bubblejourney.iap.specialoffer\",\"product_type\":\"Consumable\",\"icon\":{\"image\":\"https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/icon1.png?alt=media&token=YOUR_TOKEN\",\"text\":\"80% OFF\"},\"detail\":{\"text\":\"Welcom Pack\",\"image\":\"https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/popup2.png?alt=media&token=YOUR_TOKEN\"},\"gift\":{\"item1\":{\"type\":\"coin\",\"name\":\"Coin\",\"number\":1},\"item2\":{\"type\":\"rainbow\",\"name\":\"Rainbow\",\"number\":2},\"item3\":{\"type\":\"heart\",\"name\":\"Unlimited Life\",\"number\":3600}}}");
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("iap_packages").StringValue, "iap_packages", "{\"id\":\"01\",\"packages\":{\"pck1\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.100coins\",\"price\":0.99},\"pck2\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.1200coins\",\"price\":9.99},\"pck3\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.320coins\",\"price\":2.99},\"pck4\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.680coins\",\"price\":4.99},\"pck5\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.2500coins\",\"price\":19.99},\"pck6\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.6500coins\",\"price\":49.99},\"pck7\":{\"name\":\"com.vg.bubblejourney.iap.expand5livesto7lives\",\"price\":9.99},\"pck8\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.removeads\",\"price\":1.99},\"pck9\":{\"name\":\"com.vg.bubblejourney.iap.specialoffer\",\"price\":0.99},\"pck10\":{\"name\":\"com.vg.bubblejourney.iap.specialoffer2\",\"price\":1.99},\"pck11\":{\"name\":\"com.vg.bubblejourney.iap.unlimitedlives1h\",\"price\":0.99},\"pck12\":{\"name\":\"com.vg.bubblejourney.iap.unlimitedlives3h\",\"price\":1.99},\"pck13\":{\"name\":\"com.vg.bubblejourney.iap.unlimitedlivesalltime\",\"price\":19.99},\"pck14\":{\"name\":\"com.vg.bubblejourney.iap.offer_out_of_coins\",\"price\":0.99}}}");
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("ad_priority").StringValue, "ad_priority", "{   \"banner\": \"1\",   \"fullscreen\": \"1\",   \"video\": \"unity,admob,vungle\" }");
            getDataAndSave2LocalString(FirebaseRemoteConfig.GetValue("level_show_fullscreen").StringValue, "level_show_fullscreen", "{   \"play_button\": \"-1\",   \"game_focus\": \"-1\",   \"win\": \"-1\",   \"lose\": \"-1\" }");
        }
        catch (Exception e)
        {
            // Logs and returns; FetchComplete still runs the initializers with whatever was saved
            // before the exception.
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Continuation of the Remote Config fetch. The task-state log is informational; what happens
    /// next depends on LastFetchStatus, and only Success activates and saves the new values. On
    /// every status the managers are then initialized from PlayerPrefs, so a failed or throttled
    /// fetch leaves them on values saved by earlier runs.
    /// </summary>
    private void FetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }

        // LastFetchStatus describes the most recent fetch, so it, not the task flags above,
        // decides whether values are activated.
        switch (FirebaseRemoteConfig.Info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                // Activation must come before SetParameterFromFireBase; without it GetValue keeps
                // returning the previously active values or the defaults.
                FirebaseRemoteConfig.ActivateFetched();
                Debug.Log(string.Format("Remote data loaded and ready."));
                SetParameterFromFireBase();
                break;
            case LastFetchStatus.Failure:
                // Failures are only logged; other failure reasons fall through without a message.
                switch (FirebaseRemoteConfig.Info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("Fetch throttled until " + FirebaseRemoteConfig.Info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }

        // These initializers run in the same order on every status; each reads config that
        // SetParameterFromFireBase may have just saved.
        Debug.Log("---Init Data---");
        initDailyGiftData();
        initQuestData();
        initLuckyWheelData();
        initLevelRewardData();
        initSaleOffData();
        initIAPPackage();
        //reset data : lives Configuration
        UpdateLivesConfig();

        // Cleared last, after all managers have been initialized.
        isFetchingFirebaseData = false;
    }
    #endregion

    /// <summary>
    /// Caps rendering at 60 frames per second and uses the Android id as the request appId
    /// regardless of platform.
    /// </summary>
    void PlatformDependent()
    {
        Application.targetFrameRate = 60;
        appId = APPID_ANDROID;
    }

    /// <summary>
    /// Posts appId to the full-screen endpoint and, if a thumbnail URL comes back, downloads that
    /// image. finishLoadedAds rises by 3 on each branch: on error 1 + 2; on success without a
    /// thumbnail 1 + 1 + 1; with a thumbnail 1 + 1 here and 1 more when IELoadImageFullScreen
    /// finishes. With GetMoreApp's single step, the counter reaches 4 once both requests and the
    /// image download are done.
    /// </summary>
    IEnumerator GetFullScreen()
    {
        WWWForm form = new WWWForm();
        form.AddField("appId", appId);
        WWW www = new WWW(urlFreeScreen, form);
        yield return www;
        finishLoadedAds ++;
        if (www.error == null)
        {
            Parse parse = new Parse();
            dataInfo = parse.GetFullScreen(www.text);
            if (dataInfo != null && !string.IsNullOrEmpty(dataInfo.thumbnailUrl))
            {
                try
                {
                    // Started as a separate coroutine, so this one ends before the image arrives;
                    // FullSceenImage stays null until then.
                    StartCoroutine(IELoadImageFullScreen(dataInfo.thumbnailUrl));
                }
                catch{
                    // Keeps the total of 3 for this coroutine when the image coroutine cannot be
                    // started.
                    finishLoadedAds ++;
                }
            }
            else
                finishLoadedAds ++;
            finishLoadedAds ++;
        } else
        {
            finishLoadedAds ++;
            finishLoadedAds ++;
        }
    }

    /// <summary>
    /// Downloads an image and decodes it into FullSceenImage, adding one to finishLoadedAds once
    /// the download ends, whether or not it succeeded.
    /// </summary>
    IEnumerator IELoadImageFullScreen(string URL)
    {
        if (string.IsNullOrEmpty(URL))
        {
            URL = null;
        }

        // Spaces are escaped as %20 so URLs containing spaces still resolve; other characters are
        // used as given.
        URL = URL.Replace(" ", "%20");
        WWW imgurl = new WWW(URL);
        yield return imgurl;
        finishLoadedAds ++;
        if (imgurl.error == null && imgurl.isDone)
        {
            // The 1x1 size is only a starting size; LoadImage resizes the texture to the decoded
            // image. A failed download leaves the previous FullSceenImage.
            FullSceenImage = new Texture2D(1, 1, TextureFormat.RGB24, false);
            FullSceenImage.LoadImage(imgurl.bytes);
        }
        // Releases the request's resources whether or not the image was used.
        imgurl.Dispose();
    }

    /// <summary>
    /// Posts appId to the more-apps endpoint; finishLoadedAds counts this request even when it
    /// fails, and MoreApp is replaced only on success.
    /// </summary>
    IEnumerator GetMoreApp()
    {
        WWWForm form = new WWWForm();
        form.AddField("appId", appId);
        WWW www = new WWW(urlMoreApp, form);
        yield return www;
        finishLoadedAds ++;
        if (www.error == null)
        {
            Parse parse = new Parse();
            MoreApp = parse.GetMoreApp(www.text);// do parse
        }
    }

    /// <summary>
    /// Posts appId to the rating endpoint and stores the parsed link in RateURL on success; on
    /// error RateURL keeps its value.
    /// </summary>
    IEnumerator GetRateUrl()
    {
        WWWForm form = new WWWForm();
        form.AddField("appId", appId);
        WWW www = new WWW(urlRate, form);
        yield return www;
        if (www.error == null)
        {
            Parse parse = new Parse();
            RateURL = parse.GetRateUrl(www.text);
        }
    }

    /// <summary>
    /// Posts appId to the free-coin endpoint; on success Parse fills InstallApp and, through the
    /// ref argument, rewardInfo.
    /// </summary>
    IEnumerator GetFreeCoin()
    {
        WWWForm form = new WWWForm();
        form.AddField("appId", appId);
        WWW www = new WWW(urlGetFreeCoin, form);
        yield return www;
        if (www.error == null)
        {
            Parse parse = new Parse();
            string SubMessage = string.Empty;
            InstallApp = parse.GetInstallApp(www.text, ref rewardInfo, ref SubMessage);
            // Adds one empty icon slot per install offer, appended to whatever the list already
            // holds.
            for (int i = 0; i < InstallApp.Count; i++)
            {
                IconInstallAppList.Add(null);
            }
        }
    }

    /// <summary>
    /// Opens the rating link from the free-coin response, not RateURL.
    /// </summary>
    public void Rate()
    {
        Application.OpenURL(rewardInfo.rate_reward.url);
    }

    public bool checkAllAppInstall()
    {
        return false;
    }

    /// <summary>
    /// True only when there is a network, the Rated pref is still 0, the free-coin response
    /// supplied a rating link and Remote Config set a positive coin reward. After an offline start
    /// number_coin_rating_app is 0, so this returns false for the rest of that session.
    /// </summary>
    public bool isRateAvaileble()
    {
        if (IsInternetConnection() && PlayerPrefs.GetInt("Rated", 0) == 0 && !string.IsNullOrEmpty(rewardInfo.rate_reward.url) && number_coin_rating_app > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks in order network, installs, rating, then video availability; the first true wins, and
    /// with no network nothing else is consulted.
    /// </summary>
    public bool CheckFreeCoinAvailable()
    {
        if (!IsInternetConnection())
        {
            return false;
        }

        if (checkAllAppInstall())
        {
            return true;
        }

        if (isRateAvaileble())
        {
            return true;
        }

        if (VideoController.instance.isVideoAvailable())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Records the first purchase time in UTC once; later calls find the pref set and send nothing.
    /// The '/' in the format is the culture's date separator, so the stored text follows the device
    /// locale.
    /// </summary>
    public void SendFirstTimePurchaseDate()
    {
        string date = PlayerPrefs.GetString("First_Purchase_Date");
        if (string.IsNullOrEmpty(date))
        {
            DateTime now = DateTime.UtcNow;
            string dateTimeString = now.ToString("yyyy/MM/dd HH mm:ss");
            PlayerPrefs.SetString("First_Purchase_Date", dateTimeString);
            SendProperty("First_Purchase_Date", dateTimeString);
        }
    }

    /// <summary>
    /// Any non-zero Purchased pref counts as a purchase.
    /// </summary>
    public static bool isAppPurchase()
    {
        int Purchased = PlayerPrefs.GetInt("Purchased", 0);
        if (Purchased != 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts calls, which Start makes only on its online path: a stored 4 becomes 5, is saved and
    /// sent as the user property "5".
    /// </summary>
    public void SetTotalOpenProperty()
    {
        try
        {
            int total_open = PlayerPrefs.GetInt("Total_Open", 0);
            total_open++;
            PlayerPrefs.SetInt("Total_Open", total_open);
            SendProperty("Total_Open", total_open + "");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Computes whole days since the first recorded day and since the day stored on the previous
    /// call, then logs them. Both stored days parse to midnight, so the current time minus them
    /// includes today's hours and the cast truncates: a first day three calendar days back gives 3.
    /// If either stored string fails to parse, the exception is logged and CURRENT_DAY is not
    /// updated.
    /// </summary>
    public void SendEventDailyExits()
    {
        try
        {
            DateTime dt = DateTime.Now;
            // MMMMM gives the full month name, and both this formatting and ParseExact below use
            // the current culture's month names.
            string current_day = dt.ToString("yyyy MMMMM dd");

            string first_day = PlayerPrefs.GetString("FIRSTDAY", "NONE");
            string last_day = PlayerPrefs.GetString("CURRENT_DAY", "NONE");

            int day_back = 0;
            int day_from_last_opened = 0;

            //check day back
            if (first_day == "NONE")
            {
                // First call: only FIRSTDAY is set here; both counts stay 0 and CURRENT_DAY is
                // written at the end.
                PlayerPrefs.SetString("FIRSTDAY", current_day);
                day_back = 0;
            }
            else
            {
                DateTime temp_fisrt_day = DateTime.ParseExact(first_day, "yyyy MMMMM dd", null);
                TimeSpan lifetime_day = dt - temp_fisrt_day;
                day_back = (int)lifetime_day.TotalDays;

                DateTime temp_current_day = DateTime.ParseExact(last_day, "yyyy MMMMM dd", null);
                TimeSpan temp_last_day = dt - temp_current_day;
                day_from_last_opened = (int)temp_last_day.TotalDays;//0 tức là ngày hiện tại
            }
            //Send data to Anlytics
            string curLevel = GlobalData.GetCurrentLevel2();
            // Logs Day_Back with both counts through the static instance, then again below with
            // only day_back under the key day, so each call records two Day_Back events.
            pelneVia.SendEventWithMoreParam("Day_Back", new string[]{"day","day_from_last_opened"}, new string[]{day_back.ToString(), day_from_last_opened.ToString()});
            SendEvent("Day_Back", "day", day_back.ToString());
            PlayerPrefs.SetString("CURRENT_DAY", current_day);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Logs a single-parameter Analytics event; exceptions from the SDK are caught and logged with
    /// this object as context.
    /// </summary>
    public void SendEvent(string eventName,
        string key = "Social",
        string value = "Click")
    {
        try
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(eventName, key, value);
        }
        catch (Exception e)
        {
            Debug.LogException(e, this);
        }
    }

    /// <summary>
    /// Pairs keys[i] with values[i] into Analytics parameters. Null, empty or unequal-length arrays
    /// return without logging anything; for example two keys with one value sends no event.
    /// </summary>
    public void SendEventWithMoreParam(string eventName, string[] keys, string[] values)
    {

        try
        {
            if (keys == null || values == null || keys.Length == 0 || values.Length == 0 || keys.Length != values.Length)
            {
                return;
            }
            else
            {
                Firebase.Analytics.Parameter[] parameters = new Firebase.Analytics.Parameter[keys.Length];
                for (int i = 0; i < keys.Length; i++)
                {
                    parameters[i] = new Firebase.Analytics.Parameter(keys[i], values[i]);
                }
                Firebase.Analytics.FirebaseAnalytics.LogEvent(eventName, parameters);
            }

        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Sets an Analytics user property; both arguments default to the same values as SendEvent.
    /// </summary>
    public void SendProperty(string key = "Social",
        string value = "Click")
    {
        try
        {
            Firebase.Analytics.FirebaseAnalytics.SetUserProperty(key, value);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Get data & save to local
    /// </summary>
    /// <returns>The data and save2 local int.</returns>
    /// <param name="data">Data.</param>
    /// <param name="key">Key.</param>
    /// <param name="defalutValue">Defalut value.</param>
    public int getDataAndSave2LocalInt(string data, string key, int defalutValue)
    {
        // The result is 0 when parsing fails: "12" is saved and returned as 12, an empty or null
        // string returns the saved value or defalutValue without writing, and "abc" throws inside
        // int.Parse, is logged and returns 0 with the saved value untouched.
        int _value = 0;
        try
        {
            if (String.IsNullOrEmpty(data))
            {
                _value = PlayerPrefs.GetInt(key, defalutValue);
            }
            else
            {
                _value = int.Parse(data);
                PlayerPrefs.SetInt(key, _value);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return _value;
    }

    /// <summary>
    /// Float counterpart of getDataAndSave2LocalInt with the same rules; float.Parse reads the
    /// number with the current culture's decimal separator, and a failure returns 0f.
    /// </summary>
    public float getDataAndSave2LocalFloat(string data, string key, float defalutValue)
    {
        float _value = 0f;
        try
        {
            if (String.IsNullOrEmpty(data))
            {
                _value = PlayerPrefs.GetFloat(key, defalutValue);
            }
            else
            {
                _value = float.Parse(data);
                PlayerPrefs.SetFloat(key, _value);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);			
        }
        return _value;
    }

    /// <summary>
    /// String counterpart: non-empty data is saved as is; empty or null data returns the saved
    /// string or the default; any exception is ignored and an empty string is returned.
    /// </summary>
    public string getDataAndSave2LocalString(string data, string key, string defalutValue)
    {
        string _value = string.Empty;
        try
        {
            if (String.IsNullOrEmpty(data))
            {
                _value = PlayerPrefs.GetString(key, defalutValue);
            }
            else
            {
                _value = data;
                PlayerPrefs.SetString(key, _value);
            }
        }
        catch (Exception)
        {
        }
        return _value;
    }

    /// <summary>
    /// Reports reachability only, over LAN or carrier data; it does not test that any server
    /// answers.
    /// </summary>
    public bool IsInternetConnection()
    {
        bool isINternet = false;
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork
            || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            isINternet = true;
        }
        return isINternet;
    }

    // open internet settings
    public static bool IS_OPEN_SETTINGS_INTERNET = false;

    /// <summary>
    /// Opens the Android system settings app through JNI, then records in two flags that settings
    /// were opened. Any exception is caught and only its message is logged.
    /// </summary>
    public void OpenDeviceSettings()
    {
        try
        {
            bool openDefaultSetting = false;
            string package = "com.android.settings";

            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // The running activity from UnityPlayer gives access to the package manager and is
            // used to start the intent.
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject launchIntent = null;

            try
            {
                launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", package);
            }
            catch (System.Exception)
            {
                openDefaultSetting = true;
            }

            currentActivity.Call("startActivity", launchIntent);

            // Both flags are raised only once startActivity returns without an exception.
            IS_OPEN_SETTINGS_INTERNET = true;
            isWaitConnectInternet = true;

            // JNI wrappers are disposed explicitly to release their Java references instead of
            // waiting for finalizers.
            up.Dispose();
            up = null;
            currentActivity.Dispose();
            currentActivity = null;
            packageManager.Dispose();
            packageManager = null;
            launchIntent.Dispose();
            launchIntent = null;
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// The displayed total is computed from the balance before the update: with 100 coins,
    /// AddCoin(-30) records a COIN_USED change of -30 and shows 70. A zero amount changes no
    /// balance but still refreshes the display.
    /// </summary>
    public void AddCoin(int coin, bool updateUI = true)
    {
        int curCoin = CoinControl.instance.getCurrentCoins();
        int coinResult = curCoin + coin;
        if (coin > 0)
        {
            CoinControl.instance.updateCurrentCoins(coin, CoinManager.CoinChange.COIN_REWARD, true);
        }
        else if (coin < 0)
        {
            CoinControl.instance.updateCurrentCoins(coin, CoinManager.CoinChange.COIN_USED, true);
        }

        if (updateUI)
        {
            CartController.cartcontroller.SetcoinNumber(coinResult);
        }
    }

    /// <summary>
    /// Animates the counter from start to start+coins after a half-second pause, one step every 0.1
    /// s on every coinNumbers text: 5 coins from 100 shows 101 up to 105 over 0.5 s.
    /// </summary>
    IEnumerator IEIncCoins(int coins, int start)
    {
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < coins; i++)
        {
            start++;
            for (int j = 0; j < CartController.cartcontroller.coinNumbers.Length; j++)
            {
                CartController.cartcontroller.coinNumbers[j].text = start.ToString();
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    // add user into firebase
    public void AddNewUser(string _UID, string userName, string userid, string facebookid, string email, string avatar)
    {
        // Without a database reference the user is neither written nor remembered in PlayerPrefs.
        if (mDatabaseRef == null)
        {
            return;
        }
        // Serialized with JsonUtility and written as raw JSON, replacing whatever was stored at
        // users/<_UID>.
        User user = new User(userName, userid, facebookid, email, avatar);
        string json = JsonUtility.ToJson(user);
        Debug.Log("Attempting to add user ...");

        mDatabaseRef.Child("users").Child(_UID).SetRawJsonValueAsync(json).ContinueWith(task =>
        {

            if (task.Exception != null)
            {
                Debug.Log(task.Exception.ToString());
            }
            else if (task.IsCompleted)
            {
                Debug.Log("add user success !!");

                // The id is stored only if none is saved yet, so an existing stored id is not
                // overwritten here.
                if (PlayerPrefs.GetString(USER_ID, string.Empty).Equals(string.Empty))
                {
                    PlayerPrefs.SetString(USER_ID, _UID);
                    PlayerPrefs.Save();
                }
            }
            else if (task.IsCanceled)
            {
                Debug.Log("canceled add user !!");
            }
            else if (task.IsFaulted)
            {
                Debug.Log("add user faulted !!");
            }
        });
    }

    #region Unity analytics
    //IAP log event info
    public void UpdateIAPInfo(IAPInfo iapInfo)
    {

        //----- total purchase
        float totalPurchase = PlayerPrefs.GetFloat("Total_Purchase", 0);
        // Adds this purchase's money to the stored Total_Purchase and sends the sum as a user
        // property.
        totalPurchase = totalPurchase + iapInfo.money;
        SendProperty("Total_Purchase", totalPurchase.ToString());
    }
    #endregion

    #region send data to push Notification Potion
    /// <summary>
    /// Removes the node push-potion-notification/&lt;_userId&gt; using the session's user id; with
    /// no id it only logs.
    /// </summary>
    public void DeletePotionNotification()
    {
        if (!string.IsNullOrEmpty(_userId))
        {
            mDatabaseRef.Child("push-potion-notification").Child(_userId).RemoveValueAsync().ContinueWith(task =>
            {

                if (task.Exception != null)
                {
                    Debug.Log(task.Exception.ToString());
                }
                else if (task.IsCompleted)
                {
                    Debug.Log("delete level score success !!");
                }
                else if (task.IsCanceled)
                {
                    Debug.Log("canceled delete level score !!");
                }
                else if (task.IsFaulted)
                {
                    Debug.Log("delete level score faulted !!");
                }
            });
        }
        else
        {
            Debug.Log("User not exist. Can't delete level score");
        }
    }

    /// <summary>
    /// Queues a potion push entry under a new push key in push-potion-notification. It needs a
    /// messaging token from NotificationController; with none the method returns without writing.
    /// </summary>
    public void AddPotionNotification(NotificationData notificationData, string timeWaiting)
    {
        //get cloud messs token id
        string template_id = string.Empty;
        if (NotificationController.notification != null)
        {
            template_id = NotificationController.notification.getCloundMessageTokenId();
        }
        if (string.IsNullOrEmpty(template_id))
        {
            return;
        }

        Dictionary<string, object> userDic = new Dictionary<string, object>();
        Dictionary<string, object> timestamp = new Dictionary<string, object>();
        userDic["title"] = notificationData.title;
        userDic["message"] = notificationData.message;
        userDic["small_icon"] = notificationData.small_icon;
        userDic["large_icon"] = notificationData.large_icon;
        userDic["color"] = notificationData.color;
        userDic["screen"] = notificationData.screen;
        userDic["sound"] = notificationData.sound;

        // The {".sv": "timestamp"} map is the Realtime Database placeholder that the server
        // replaces with its own time in milliseconds, so the stored time does not depend on the
        // device clock.
        timestamp[".sv"] = "timestamp";
        userDic["time"] = timestamp;
        userDic["time-waiting"] = timeWaiting;
        userDic["tokenid"] = template_id;
        Dictionary<string, object> entryValues = userDic;

        // Push().Key creates a new unique, time-ordered key locally, so every call adds a separate
        // entry.
        string key = mDatabaseRef.Push().Key;

        Dictionary<string, object> values = new Dictionary<string, object>();
        // UpdateChildrenAsync with a path key writes only that child and leaves the other entries
        // under the node alone.
        values["push-potion-notification/" + key] = entryValues;

        mDatabaseRef.UpdateChildrenAsync(values).ContinueWith(task =>
        {
            if (task.Exception != null)
            {
                Debug.Log(task.Exception.ToString());
            }
            else if (task.IsCompleted)
            {
                Debug.Log("AddPotionNotification success !!");
            }
            else if (task.IsCanceled)
            {
                Debug.Log("canceled AddPotionNotification !!");

            }
            else if (task.IsFaulted)
            {
                Debug.Log("AddPotionNotification faulted !!");

            }
        });
    }

    public void GetCurrentQuestBubble(string level)
    {
        PlayerPrefs.GetInt("in-progress-quest-" + level);
    }

    /// <summary>
    /// Same shape as AddPotionNotification plus the device language, with time-waiting stored as a
    /// number rather than a string; entries go under push-quest-notification with a new push key on
    /// each call.
    /// </summary>
    public void AddQuestNotification(long wattingTime, NotificationData notificationData)
    {
        string template_id = string.Empty;
        if (NotificationController.notification != null)
        {
            template_id = NotificationController.notification.getCloundMessageTokenId();
        }
        if (string.IsNullOrEmpty(template_id))
        {
            return;
        }
        Dictionary<string, object> userDic = new Dictionary<string, object>();
        Dictionary<string, object> timestamp = new Dictionary<string, object>();
        timestamp[".sv"] = "timestamp";
        userDic["title"] = notificationData.title;
        userDic["message"] = notificationData.message;
        userDic["small_icon"] = notificationData.small_icon;
        userDic["large_icon"] = notificationData.large_icon;
        userDic["color"] = notificationData.color;
        userDic["screen"] = notificationData.screen;
        userDic["sound"] = notificationData.sound;
        userDic["device-language"] = Application.systemLanguage.ToString();
        userDic["time"] = timestamp;
        userDic["tokenid"] = template_id;
        userDic["time-waiting"] = wattingTime;

        Dictionary<string, object> entryValues = userDic;
        string key = mDatabaseRef.Push().Key;

        Dictionary<string, object> values = new Dictionary<string, object>();
        values["push-quest-notification/" + key] = entryValues;
        mDatabaseRef.UpdateChildrenAsync(values).ContinueWith(task =>
        {
            if (task.Exception != null)
            {
                Debug.Log(task.Exception.ToString());
            }
            else if (task.IsCompleted)
            {
                Debug.Log("AddPotionNotification success !!");
            }
            else if (task.IsCanceled)
            {
                Debug.Log("canceled AddPotionNotification !!");

            }
            else if (task.IsFaulted)
            {
                Debug.Log("AddPotionNotification faulted !!");

            }
        });

    }

    #endregion

    #region Unlock level reward

    /// <summary>
    /// Rebuilds listUnlockLevelRewards from the saved unlock_level_get_reward JSON, or the built-in
    /// copy passed as its default. Each entry's comma-separated level list becomes one reward per
    /// level: with the default data the last entry expands to 18 coin rewards for levels 29, 39 up
    /// to 199, giving 24 entries in all. If parsing throws midway, the entries read so far stay in
    /// the list unsorted.
    /// </summary>
    public void LoadAllUnlockLevelRewardsData()
    {
        //will be config on firebase
        string data = PlayerPrefUtils.getStringValue("unlock_level_get_reward", "{   \"data\": [     {       \"level\": \"3\",       \"double-reward\": 1,       \"reward-number\": 20,       \"reward-type\": \"coin\"     },     {       \"level\": \"5\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"lava\"     },     {       \"level\": \"7\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"rainbow\"     },     {       \"level\": \"12\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"fairy\"     },     {       \"level\": \"13\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"fire\"     },     {       \"level\": \"19\",       \"double-reward\": 1,       \"reward-number\": 1,       \"reward-type\": \"10_extra_bubble\"     },     {       \"level\": \"29,39,49,59,69,79,89,99,109,119,129,139,149,159,169,179,189,199\",       \"double-reward\": 1,       \"reward-number\": 10,       \"reward-type\": \"coin\"     }   ] }");

        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        // Clearing before reloading keeps repeated calls from duplicating levels.
        if (listUnlockLevelRewards.Count > 0)
        {
            listUnlockLevelRewards.Clear();
        }
        try
        {
            Dictionary<string, object> json = Json.Deserialize(data) as Dictionary<string, object>;
            List<object> lvRewardData = (List<object>)json["data"];
            foreach (Dictionary<string, object> lvReward in lvRewardData)
            {
                string levels = lvReward["level"].ToString();
                // Any value other than 1 means no double reward.
                bool doubleReward = int.Parse(lvReward["double-reward"].ToString()) == 1 ? true : false;
                int rewardNum = int.Parse(lvReward["reward-number"].ToString());
                string rewardType = lvReward["reward-type"].ToString();

                string[] _levels = levels.Split(new char[] { ',' });
                foreach (string lv in _levels)
                {
                    UnlockLevelReward lvR = new UnlockLevelReward();
                    // int.Parse accepts leading and trailing white space, so " 5" from "3, 5"
                    // parses; an empty piece from "3,,5" throws and ends the load.
                    lvR.level = int.Parse(lv);
                    lvR.doubleReward = doubleReward;
                    lvR.rewardNumber = rewardNum;
                    lvR.rewardType = rewardType;
                    listUnlockLevelRewards.Add(lvR);
                }
            }

            //sort
            listUnlockLevelRewards.Sort(
                delegate (UnlockLevelReward p, UnlockLevelReward q)
                {
                    // Ascending by level; GetNextRewardLevel and GetHighestRewardLevel depend on
                    // this order.
                    return p.level.CompareTo(q.level);
                }
            );

        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Exact-match linear search; true only for levels listed in the config.
    /// </summary>
    public bool IsLevelHasReward(int level)
    {
        if (listUnlockLevelRewards.Count > 0)
        {
            for (int i = 0; i < listUnlockLevelRewards.Count; i++)
            {
                if (listUnlockLevelRewards[i].level == level)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Relies on ascending order: returns the first reward level above the given one, or the given
    /// level itself when none is higher. With the default data, 7 gives 12 and 199 gives 199.
    /// </summary>
    public int GetNextRewardLevel(int level)
    {
        if (listUnlockLevelRewards.Count > 0)
        {
            for (int i = 0; i < listUnlockLevelRewards.Count; i++)
            {
                if (listUnlockLevelRewards[i].level > level)
                {
                    return listUnlockLevelRewards[i].level;
                }
            }
        }

        return level;
    }

    /// <summary>
    /// Finds the highest reward level not above the given level and returns its entry: level 15
    /// gives 13 (fire). Below the first reward level, lastRewardLevel stays 0 and the lookup
    /// returns null.
    /// </summary>
    public UnlockLevelReward GetCurrentRewardLevelData(int level)
    {
        if (listUnlockLevelRewards.Count > 0)
        {
            int lastRewardLevel = 0;
            for (int i = 0; i < listUnlockLevelRewards.Count; i++)
            {
                if (listUnlockLevelRewards[i].level <= level && listUnlockLevelRewards[i].level > lastRewardLevel)
                {
                    lastRewardLevel = listUnlockLevelRewards[i].level;
                }
            }

            return GetLevelRewardData(lastRewardLevel);
        }

        return null;
    }

    /// <summary>
    /// The next reward after the last one claimed; with nothing claimed, the saved 0 gives the
    /// first reward level, 3 with the default data.
    /// </summary>
    public int GetCurrentRewardLevel()
    {
        int lastReward = PlayerPrefs.GetInt("LastRewardLevel", 0);

        return GetNextRewardLevel(lastReward);
    }

    //get level reward data
    public UnlockLevelReward GetLevelRewardData(int level)
    {
        if (listUnlockLevelRewards.Count > 0)
        {
            // Find returns null when no entry has this level.
            return listUnlockLevelRewards.Find(x => x.level == level);
        }

        return null;
    }

    //get highest reward level
    public int GetHighestRewardLevel()
    {
        // Last element after sorting, 199 with the default data; 0 when the list is empty.
        if (listUnlockLevelRewards.Count > 0)
        {
            return listUnlockLevelRewards[listUnlockLevelRewards.Count - 1].level;
        }

        return 0;
    }

    //save reward
    public void SaveRewardedLevel(int level)
    {
        // Two records: the last claimed level, which GetCurrentRewardLevel reads, and a per-level
        // flag that IsLevelRewarded checks.
        PlayerPrefs.SetInt("LastRewardLevel", level);
        //save reward because receive reward
        PlayerPrefs.SetInt("LevelRewarded_" + level, 1);
    }

    #endregion

    /// <summary>
    /// Returns false only for levels in the configured list; matching is exact on strings, so "07"
    /// does not match "7". A null list, as after an offline start, shows the tutorial everywhere.
    /// </summary>
    public bool isShowTutorialInLevel(string currentLevel)
    {
        bool result = true;
        try
        {
            if (list_show_tutorial_not_in_level == null || list_show_tutorial_not_in_level.Capacity <= 0)
            {
                return true;
            }

            if (list_show_tutorial_not_in_level.Contains(currentLevel))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        return result;
    }

    /// <summary>
    /// Same rule as isShowTutorialInLevel, applied to the need-booster prompt.
    /// </summary>
    public bool isShowNeedAboosterInLevel(string currentLevel)
    {
        bool result = true;
        try
        {
            if (list_show_need_booster_not_in_level == null || list_show_need_booster_not_in_level.Capacity <= 0)
            {
                return true;
            }

            if (list_show_need_booster_not_in_level.Contains(currentLevel))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        return result;
    }

    /// <summary>
    /// Opposite default: true only for listed levels, false when the list is missing.
    /// </summary>
    public bool isContinute2NextLevel(string currentLevel)
    {
        bool result = true;
        try
        {
            if (list_continute_2_next_level == null || list_continute_2_next_level.Capacity <= 0)
            {
                return false;
            }

            if (list_continute_2_next_level.Contains(currentLevel))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        return result;
    }

    /// <summary>
    /// Saves non-null data under preKey, then returns parseString2List(data): "3,5" gives
    /// ["3","5"], and null or empty data gives null.
    /// </summary>
    public List<string> parseDataAndSave2Local(string data, string preKey)
    {
        List<string> _listResult = null;
        try
        {
            string strResult = string.Empty;
            if (data != null)
            {
                strResult = data;
                // save data to prefer
                PlayerPrefs.SetString(preKey, data);
            }
            else
            {
                strResult = PlayerPrefs.GetString(preKey);
            }

            _listResult = parseString2List(data);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        return _listResult;
    }

    //parse string to list
    public List<string> parseString2List(string data)
    {
        // Splits on commas without trimming: "3, 5" gives "3" and " 5", so a later Contains("5")
        // would not match.
        List<string> _listResult = null;
        try
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }

            string[] _arrData = data.Split(new char[] { ',' });
            if (_arrData.Length > 0)
            {
                _listResult = new List<string>();
            }

            foreach (string str in _arrData)
            {
                _listResult.Add(str);
            }

        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        return _listResult;
    }

    /// <summary>
    /// Reads a Remote Config value as a long, converts it to T and saves its text; if that throws,
    /// the saved text or defaultValue's text is converted instead. With T as int and a fetched 12,
    /// 12 is returned and "12" saved. A conversion error inside the catch is not caught and reaches
    /// the caller.
    /// </summary>
    public T ParseFirebaseConfigData<T>(string key, T defaultValue)
    {
        T _value = default(T);
        try
        {
            _value = (T)Convert.ChangeType(FirebaseRemoteConfig.GetValue(key).LongValue, typeof(T));
            PlayerPrefs.SetString(key, _value.ToString());
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            _value = (T)Convert.ChangeType(PlayerPrefs.GetString(key, defaultValue.ToString()), typeof(T));
        }
        return _value;
    }

    /// <summary>
    /// Same lookup as GetCurrentRewardLevelData, then checks that level's LevelRewarded_ flag:
    /// after SaveRewardedLevel(13), levels 13 to 18 report true with the default data. Below the
    /// first reward level the key LevelRewarded_0 is read.
    /// </summary>
    public bool IsLevelRewarded(int level)
    {
        if (listUnlockLevelRewards.Count > 0)
        {
            int lastRewardLevel = 0;
            for (int i = 0; i < listUnlockLevelRewards.Count; i++)
            {
                if (listUnlockLevelRewards[i].level <= level && listUnlockLevelRewards[i].level > lastRewardLevel)
                {
                    lastRewardLevel = listUnlockLevelRewards[i].level;
                }
            }

            return PlayerPrefs.GetInt("LevelRewarded_" + lastRewardLevel, 0) == 1 ? true : false;
        }
        else
        {
            return false;
        }
    }

    #region manage :lives
    /// <summary>
    /// Copies saved lives settings into LMConfig, truncating the refill seconds to an int (1800.9
    /// becomes 1800), and only then calls LivesManager.Init so it sees the new values. An exception
    /// before Init is logged and Init is skipped.
    /// </summary>
    public void UpdateLivesConfig()
    {
        try
        {
            LMConfig.BASIC_LIFE_SLOTS = PlayerPrefUtils.getBasicLife();
            LMConfig.MAX_EXTRA_LIFE_SLOTS = PlayerPrefUtils.getExtraLife();
            LMConfig.REFILL_LIFE_SECONDS = (int) PlayerPrefUtils.getReifillALifeSecond();
            LivesManager.instance.Init();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void SaveLastTimeWatchVideoForHeart()
    {
        // Saved as local-time ticks in a string because PlayerPrefs has no 64-bit integer type.
        PlayerPrefs.SetString("LastTimeWatchVideoForHeart", System.DateTime.Now.Ticks.ToString());
    }

    public long GetLastTimeWatchVideoForHeart()
    {
        // Returns 0 when no time was saved; a non-numeric stored string makes long.Parse throw.
        return long.Parse(PlayerPrefs.GetString("LastTimeWatchVideoForHeart", "0"));
    }

    // expand heart from 5 to 7
    public void SetExpandHeart()
    {
        PlayerPrefs.SetInt("ExpandHeart5to7", 1);
    }

    public bool GetExpandHeart()
    {
        // Only the value 1 counts as set.
        return PlayerPrefs.GetInt("ExpandHeart5to7", 0) == 1 ? true : false;
    }

    //unlimited lives
    public void SetUnlimitedLivesAllTime()
    {
        PlayerPrefs.SetInt("UnlimitedLivesAllTime", 1);
    }

    public bool GetUnlimitedLivesAllTime()
    {
        return PlayerPrefs.GetInt("UnlimitedLivesAllTime", 0) == 1 ? true : false;
    }

    //lose a life
    public void NoteToLoseLifeOnApplicationQuit(int value)
    {
        // Stores the given value as is; IsLoseLifeOnApplicationQuit treats only 1 as true, so
        // passing 0 clears the note.
        PlayerPrefs.SetInt("LoseOneLifeOnNextOpenApp", value);
    }

    public bool IsLoseLifeOnApplicationQuit()
    {
        return PlayerPrefs.GetInt("LoseOneLifeOnNextOpenApp", 0) == 1 ? true : false;
    }
    #endregion

    #region app indexing
    #region start app indexing
    /// <summary>
    /// Creates the Java indexing helper with the current activity and fixed app strings, keeps it
    /// in ajo for StopAppIndexing, and calls its create and start hooks. Failures, including a
    /// missing Java class, are logged by message only.
    /// </summary>
    void StartAppIndexing()
    {
        try
        {
            // Get the current unity activity
            AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            object[] parameters = { currentActivity, "android-app://com.dalsato.bubbleshooter.bubblejourney/httpdalmerel.example", "Bubble Journey: Bubble Shooter", "You're looking for a good and exciting game, you definitely can not ignore Bubble shooter game." };
            ajo = new AndroidJavaObject("com.eppz.myplugin.AppIndexingActivity");
            ajo.Call("OnCreateCall", parameters);
            ajo.Call("OnStartCall");
            Debug.Log("Appindexing successful.");
        }

        catch (Exception e)
        {
            Debug.Log("StartAppIndexing : " + e.Message);
        }
    }
    #endregion

    #region stop app indexing
    /// <summary>
    /// Calls the stop hook on the helper created by StartAppIndexing; if none was created it only
    /// logs.
    /// </summary>
    void StopAppIndexing()
    {
        try
        {
            if (ajo != null)
            {
                ajo.Call("OnStopCall");
                Debug.Log("StopAppIndexing successful");
            }
            else
            {
                Debug.Log("ajo null!!");
            }
        }
        catch (Exception e)
        {
            Debug.Log("StopAppIndexing : " + e.Message);
        }
    }
    #endregion
    /// <summary>
    /// Java helper kept between StartAppIndexing and StopAppIndexing.
    /// </summary>
    public AndroidJavaObject ajo;
    #endregion

    #region Quest
    /// <summary>
    /// Delegates to the quest singleton; called from both FetchComplete and the offline path of
    /// Start.
    /// </summary>
    void initQuestData()
    {
        QuestManager.instance.getQuestInfo();
    }
    #endregion

    #region lucky wheel api
    void initLuckyWheelData()
    {
        LuckyWheelManager.Instance.InitLuckyWheelData();
    }
    #endregion

    #region init level reward
    void initLevelRewardData()
    {
        LoadAllUnlockLevelRewardsData();
    }
    #endregion

    /// <summary>
    /// Called only from FetchComplete in this class.
    /// </summary>
    void initSaleOffData()
    {
		SaleOffManager.instance.InitSaleOffData ();
    }

    void initIAPPackage()
    {
		// Skips the call when no IAPController instance exists yet.
		if (IAPController.Instance != null) {
			IAPController.Instance.InitIAPPackagesData ();
		}
    }

	void initDailyGiftData(){
		DailyGiftManager.Instance.InitDailyGiftData ();
	}

    #region push notification lucky wheel
    /// <summary>
    /// Removes this user's lucky wheel entry. Uses the id saved in PlayerPrefs rather than the
    /// _userId field, so it does nothing until AddNewUser has stored an id.
    /// </summary>
    public void DeleteLuckyWheelNotification()
    {
        try
        {
            string _userId = PlayerPrefUtils.getStringValue(USER_ID, string.Empty);
            if (string.IsNullOrEmpty(_userId))
            {
                return;
            }

            mDatabaseRef.Child("push-lucky-wheel-notification").Child(_userId).RemoveValueAsync().ContinueWith(task =>
            {

                if (task.Exception != null)
                {
                    Debug.Log(task.Exception.ToString());
                }
                else if (task.IsCompleted)
                {
                    Debug.Log("Delete Lucky Wheel Notification Success !!");
                }
                else if (task.IsCanceled)
                {
                    Debug.Log("Canceled Delete Lucky Wheel Notification !!");
                }
                else if (task.IsFaulted)
                {
                    Debug.Log("Delete Lucky Wheel Notification Faulted !!");
                }
            });
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Writes one entry per user at push-lucky-wheel-notification/&lt;user id&gt;, so a new call
    /// replaces the previous entry instead of adding one. Returns early without a saved user id or
    /// a messaging token.
    /// </summary>
    public void AddLuckyWheelNotification(string timeWaiting, NotificationData notificationData)
    {
        string _userId = PlayerPrefUtils.getStringValue(USER_ID, string.Empty);
        if (string.IsNullOrEmpty(_userId))
        {
            return;
        }

        //get cloud messs token id
        string template_id = string.Empty;
        if (NotificationController.notification != null)
        {
            template_id = NotificationController.notification.getCloundMessageTokenId();
        }
        if (string.IsNullOrEmpty(template_id))
        {
            return;
        }

        Dictionary<string, object> userDic = new Dictionary<string, object>();
        Dictionary<string, object> timestamp = new Dictionary<string, object>();
        timestamp[".sv"] = "timestamp";
        userDic["title"] = notificationData.title;
        userDic["message"] = notificationData.message;
        userDic["small_icon"] = notificationData.small_icon;
        userDic["large_icon"] = notificationData.large_icon;
        userDic["color"] = notificationData.color;
        userDic["screen"] = notificationData.screen;
        userDic["sound"] = notificationData.sound;
        userDic["time"] = timestamp;
        userDic["time-waiting"] = timeWaiting;
        userDic["tokenid"] = template_id;

        Dictionary<string, object> entryValues = userDic;

        Dictionary<string, object> values = new Dictionary<string, object>();
        values["push-lucky-wheel-notification/" + _userId] = entryValues;

        mDatabaseRef.UpdateChildrenAsync(values).ContinueWith(task =>
        {
            if (task.Exception != null)
            {
                Debug.Log(task.Exception.ToString());
            }
            else if (task.IsCompleted)
            {
                Debug.Log("AddLuckyWheelNotification Success !!");
            }
            else if (task.IsCanceled)
            {
                Debug.Log("Canceled AddLuckyWheelNotification !!");

            }
            else if (task.IsFaulted)
            {
                Debug.Log("AddLuckyWheelNotification Faulted !!");
            }
        });
    }
    #endregion

    #region push notification daily gift
    /// <summary>
    /// Daily gift counterpart of DeleteLuckyWheelNotification, keyed the same way by the saved user
    /// id.
    /// </summary>
    public void DeleteDailyGiftNotification(){
        try
        {
            string _userId = PlayerPrefUtils.getStringValue(USER_ID, string.Empty);
            if (string.IsNullOrEmpty(_userId))
            {
                return;
            }

            mDatabaseRef.Child("push-daily-gift-notification").Child(_userId).RemoveValueAsync().ContinueWith(task =>
            {

                if (task.Exception != null)
                {
                    Debug.Log(task.Exception.ToString());
                }
                else if (task.IsCompleted)
                {
                    Debug.Log("Delete Daily Gift Notification Success !!");
                }
                else if (task.IsCanceled)
                {
                    Debug.Log("Canceled Delete Daily Gift Notification !!");
                }
                else if (task.IsFaulted)
                {
                    Debug.Log("Delete Daily Gift Notification Faulted !!");
                }
            });
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Writes a per-user daily gift entry holding only language, server time, waiting time and
    /// token; the title and message fields used by the other notifications are not included.
    /// </summary>
    public void AddDailyGiftNotification(string timeWaiting)
    {
        string _userId = PlayerPrefUtils.getStringValue(USER_ID, string.Empty);
        if (string.IsNullOrEmpty(_userId))
        {
            return;
        }

        //get cloud messs token id
        string template_id = string.Empty;
        if (NotificationController.notification != null)
        {
            template_id = NotificationController.notification.getCloundMessageTokenId();
        }
        if (string.IsNullOrEmpty(template_id))
        {
            return;
        }

        Dictionary<string, object> userDic = new Dictionary<string, object>();
        Dictionary<string, object> timestamp = new Dictionary<string, object>();
        timestamp[".sv"] = "timestamp";
        userDic["device-language"] = Application.systemLanguage.ToString();
        userDic["time"] = timestamp;
        userDic["time-waiting"] = timeWaiting;
        userDic["tokenid"] = template_id;

        Dictionary<string, object> entryValues = userDic;

        Dictionary<string, object> values = new Dictionary<string, object>();
        values["push-daily-gift-notification/" + _userId] = entryValues;

        mDatabaseRef.UpdateChildrenAsync(values).ContinueWith(task =>
        {
            if (task.Exception != null)
            {
                Debug.Log(task.Exception.ToString());
            }
            else if (task.IsCompleted)
            {
                Debug.Log("AddDailyGiftNotification Success !!");
            }
            else if (task.IsCanceled)
            {
                Debug.Log("Canceled AddDailyGiftNotification !!");

            }
            else if (task.IsFaulted)
            {
                Debug.Log("AddDailyGiftNotification Faulted !!");
            }
        });
    }
    #endregion

    static bool isQuitting = false;

    /// <summary>
    /// Stops app indexing before marking the app as quitting.
    /// </summary>
    void OnApplicationQuit()
    {
        StopAppIndexing();
        isQuitting = true;
    }
}
