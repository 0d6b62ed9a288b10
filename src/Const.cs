/// <summary>
/// Holds the game's compile-time constants in one class: board and timing numbers, integer codes
/// for bubble kinds, types, behaviours, modifiers and animations, string keys for screens,
/// analytics events, user properties, popups and remote settings, and JSON default payloads for
/// those settings. The class has no methods or state, and other code reads its values directly as
/// Const.NAME. Because every member is a C# const, each value is copied into the code that uses it
/// when that code is compiled, so changing a value only takes effect where the dependent code is
/// rebuilt. Many key strings are paired with a _DEFAULT member that gives that key's fallback
/// value.
/// </summary>
public class Const
{
	/// <summary>
	/// MAX_LEVEL is an int like the two chapter counts below it, so any arithmetic between them is
	/// integer arithmetic, with division rounding toward zero.
	/// </summary>
	public const int MAX_LEVEL = 600;
	public const int LEVELS_PER_CHAPTER = 20;
	public const int CHAPTER_COUNT = 15;

	/// <summary>
	/// The next five board values are plain numbers with no units stated here; the float ones need
	/// the f suffix because C# does not implicitly turn a double literal into a float constant.
	/// </summary>
	public const int MAXROW 	= 10;
	public const int MAXOFFSET 	= 4;
	public const float STEP_ANGLE = 0.6f;
	public const float M_PULLSTEPY =0.03f;
	public const float BOUNDX = 2.8f;
	
	/// <summary>
	/// These durations are floats, and the value used at a win (0.1) is half the normal swap value
	/// (0.2).
	/// </summary>
	public const float SWAPTIME = 0.2f;
	public const float SWAPTIME_AT_WIN = 0.1f;
	public const float POPUP_SHOW_TIME= 0.4f;
	public const float POPUP_INSHOWING_TIME = 0.6f; 
	public const float TOPY = 4.8f;

	/// <summary>
	/// DOTTIME is an int, unlike the float durations above it, so mixing it with them in an
	/// expression promotes it to float.
	/// </summary>
	public const int DOTTIME = 150;

	/// <summary>
	/// Colour bubble codes are the non-negative ids 0 to 4 and 6 to 9, and no member here takes 5;
	/// each value in this group is distinct, so a switch over them has no clashing cases.
	/// </summary>
	public const int BUBBLE_BLUE = 0;
	public const int BUBBLE_GREEN = 3;
	public const int BUBBLE_RED = 1;
	public const int BUBBLE_YELLOW = 2;
	public const int BUBBLE_MAGENTA = 4;
	public const int BUBBLE_ELECTRIC = 6;
	public const int BUBBLE_CLOUDY = 7;
	public const int BUBBLE_BLACK = 8;
	public const int BUBBLE_SPIRAL = 9;
	/// <summary>
	/// The special bubble codes below are all negative and, taken together, use each of -1 through
	/// -16 exactly once, which keeps them apart from the non-negative colour codes above.
	/// </summary>
	public const int BUBBLE_GHOSH = -3;
	public const int BUBBLE_MORGANA = -1;
	public const int BUBBLE_DUMMY = -2;
	public const int BUBBLE_FROG = -4;
	public const int BUBBLE_FROBBLE = -10;
	public const int BUBBLE_BAT = -6;
	public const int BUBBLE_SLEEPY = -7;
	public const int BUBBLE_3PLUS=-5;
	public const int BUBBLE_MICE = -8;
	public const int BUBBLE_BIRD = -9;
	public const int BUBBLE_MONSTER = -11;
	public const int BUBBLE_GEAR = -12;
	public const int BUBBLE_DRAGON = -13;
	public const int BUBBLE_DRAGON_BULLET = -14;
	public const int BUBBLE_BOMB =-15;
	public const int BUBBLE_ICE = -16;

	/// <summary>
	/// Effect codes are 1, 2, 3, 4 and 8, with no member for 5 to 7.
	/// </summary>
	public const int BUBLE_EFFECT_LAVA = 1;
	public const int BUBLE_EFFECT_RAINBOW = 2;
	public const int BUBLE_EFFECT_FIRE = 3;
	public const int BUBLE_EFFECT_CLOUDY = 4;
	public const int BUBBLE_EFFECT_COLOR = 8;

	
	/// <summary>
	/// Type codes share a number range with the bubble codes above but form a separate set. For
	/// example, BUBBLE_TYPE_DUMMY is 3 while BUBBLE_GREEN is also 3, so a number alone does not say
	/// which set it came from.
	/// </summary>
	public const int BUBBLE_TYPE_NORMAL = 1;
	public const int BUBBLE_TYPE_NORMAL2 = 8;
	public const int BUBBLE_TYPE_GHOSH = 4;
	public const int BUBBLE_TYPE_DUMMY = 3;
	public const int BUBBLE_TYPE_CLOUDY = 9;
	public const int BUBBLE_TYPE_ELECTRIC = 15;
	public const int BUBBLE_TYPE_SPIRAL = 10;
	public const int BUBBLE_TYPE_DESTROY = 6;
	public const int BUBBLE_TYPE_SLEEPY = 17;
	public const int BUBBLE_TYPE_FROBBLE = 14;
	public const int BUBBLE_TYPE_PLUS3 = 18;
	public const int BUBBLE_TYPE_MONSTER = 19;
	public const int BUBBLE_TYPE_GEAR = 21;
	public const int BUBBLE_TYPE_DRAGON = 23;
	public const int BUBBLE_TYPE_ICE = 24;
	public const int BUBBLE_TYPE_BOMB = 26;
	public const int BUBBLE_TYPE_ENEMY = 2;
	
	/// <summary>
	/// Each behaviour and type pair is a small code within its own creature, and values repeat
	/// across pairs: BUBBLE_TYPE_MORGANA, BUBBLE_TYPE_BIRD and BUBBLE_TYPE_ENEMY are all 2, and
	/// three behaviours are 0, so these codes only tell cases apart when read together with the
	/// creature they belong to.
	/// </summary>
	public const int BUBBLE_BEHAVIOR_MORGANA = 1;
	public const int BUBBLE_TYPE_MORGANA = 2;
	public const int BUBBLE_BEHAVIOR_FROG = 0;
	public const int BUBBLE_TYPE_FROG = 1;

	public const int BUBBLE_BEHAVIOR_MICE = 0;
	public const int BUBBLE_TYPE_MICE = 0;

	public const int BUBBLE_BEHAVIOR_BIRD = 0;
	public const int BUBBLE_TYPE_BIRD = 2;

	/// <summary>
	/// Modifier codes run from 1 to 5 with no gaps.
	/// </summary>
	public const int BUBBLE_MODIFYER_BAT = 1;
	public const int BUBBLE_MODIFYER_CHAMELEON = 2;	
	public const int BUBBLE_MODIFYER_ICE = 3;
    public const int BUBBLE_MODIFYER_CARNIVOUS_ROOT = 4;
	public const int BUBBLE_MODIFYER_CARNIVOUS_LEAF = 5;

    /// <summary>
    /// Animation codes run from 1 to 30, each used once with no gaps, so a new code can take 31
    /// without clashing with any of these.
    /// </summary>
    public const int ANIMATION_NORMAL_EXPLOSION = 1;
	public const int ANIMATION_CLOUD_EXPLOSION = 2;
	public const int ANIMATION_LAVA_EXPLOSION = 3;
	public const int ANIMATION_LAVA_EFFECT = 4;
	public const int ANIMATION_LIGHT_EXPLOSION =5;
	public const int ANIMATION_LIGHT_EFFECT = 6;
	public const int ANIMATION_SLEEPY_EXPLOSION = 7;
	public const int ANIMATION_BUCKET_EXPLOSION = 8;
	public const int ANIMATION_SCORE = 9;
	public const int ANIMATION_START_EFFECT = 10;
	public const int ANIMATION_SHINY_EFFECT = 11;
	public const int ANIMATION_TEN_BUBBLE= 12;
	public const int ANIMATION_BUBBLE_LIGHTING = 13;
	public const int ANIMATION_GLASS_TEN_BUBBLE = 14;
	public const int ANIMATION_MORGANA_LIGHTING = 15;
    public const int ANIMATION_BAT = 16;
    public const int ANIMATION_MORPHINGWAND_GLOW = 17;
    public const int ANIMATION_MORPHINGWAND_FLASH = 18;
    public const int ANIMATION_SPIRAL_EXPLOSION = 19;
    public const int ANIMATION_PLUS3_EXPLOSION = 20;
    public const int ANIMATION_BUBBLE_IN_FIRE_EXPLOSION = 21;
	public const int ANIMATION_FIRE_BALL_EXPLOSION = 22;
	public const int ANIMATION_RAINBOW_EXPLOSION = 23;
	public const int ANIMATION_STAR_SPIRAL = 24;
	public const int ANIMATION_MORGANA_BROKE_SHIELD = 25;
	public const int ANIMATION_MONSTER_APPEAR = 26;
	public const int ANIMATION_MONSTER_IDLE = 27;
	public const int ANIMATION_MONSTER_EXPLOSION = 28;
	public const int ANIMATION_GEARRABBIT = 29;
	public const int ANIMATION_BOMB_LIGHTING = 30;

	/// <summary>
	/// From here on the members are strings used as keys and names. Comparisons on them go by
	/// value, so renaming a constant is harmless, but changing its text means anything saved or
	/// recorded under the old text no longer matches.
	/// </summary>
	public const string UNLOCK_BOOSTER_NOTICE = "unlock_booster_notice";

	public const string LEVEL_RATED_GAME ="level_rated";
    /// <summary>
    /// IN_PROGRESS_QUEST ends with a hyphen and is a leading part of IN_PROGRESS_QUEST_STARTTIME:
    /// appending "starttime" to it gives exactly "in-progress-quest-starttime", so a key built from
    /// the prefix with that suffix is the same key as the start-time one.
    /// </summary>
    public const string IN_PROGRESS_QUEST = "in-progress-quest-";
    public const string IN_PROGRESS_QUEST_STARTTIME = "in-progress-quest-starttime";

    /// <summary>
    /// Screen and label names follow. Several end with an underscore, so they act as prefixes:
    /// appending 12 to GamplayScreen gives "Gameplay_Level_12". LoseScreen is the only one here
    /// that uses a space instead of an underscore.
    /// </summary>
    public const string paramUID = "UID";
    public const string FreeCoin = "Free_Coins_Screen";
    public const string BuyCoin = "Buy_Coins_Screen";
    public const string ShopScreen = "Shop_Screen";
    public const string GamplayScreen = "Gameplay_Level_";
    public const string WinScreen = "Win_Screen";
    public const string LoseScreen = "Lose Screen";
    public const string Home = "Home_Screen";
    public const string LevelMap = "Level_Screen";
    public const string LevelAd = "Level_Ad_Screen";
    public const string HomeFullScreen = "Home_FullScreen";
    public const string lbGamePlayRating = "Gameplay_Rating";
    public const string lbFreeCoinRating = "Free_coins_Rating";
    public const string lbBuyItem = "Buy_Item_";
    public const string lbFreeCoinInstall = "Free_Coins_Install_";
    /// <summary>
    /// lbBuyCoinCompleted holds a {0} composite-format placeholder, so
    /// string.Format(lbBuyCoinCompleted, 320) gives "Buy_320_Coins_Completed". If the label is used
    /// without formatting, the braces stay in the text.
    /// </summary>
    public const string lbBuyCoinCompleted = "Buy_{0}_Coins_Completed";
    public const string lbClickLevelAds = "Click_Level_Ad";
    public const string lbClickMoreApp = "Click_More_App";
    public const string lbClickFullScreen = "Click_Full_Screen";
   

    //Color Name
    public const string BLUE = "Blue";
    /// <summary>
    /// These colour names start with a capital letter, while the bubble fields in the potion and
    /// quest defaults below use lowercase ("red", "star"). Matching one against the other therefore
    /// needs a case-insensitive comparison.
    /// </summary>
    public const string GREEN = "Green";
    public const string RED = "Red";
    public const string YELLOW = "Yellow";
    public const string MAGENTA = "Magenta";
   
    public const string STAR = "Star";


    /// <summary>
    /// Several reward strings are the same as keys in the JSON defaults below: "fire", "rainbow",
    /// "lava", "fairy" and "10_extra_bubble" appear as booster names and gift types there. The
    /// ITEM_NAME values differ from them, for example "fireball" against "fire" and "10_extra_move"
    /// against "10_extra_bubble", so the two sets cannot be swapped for each other.
    /// </summary>
    public const string reward_coin = "coin";
    public const string reward_extra_bubble = "extra_bubble";
    public const string reward_fairy = "fairy";
    public const string reward_fire = "fire";
    public const string reward_lava = "lava";
    public const string reward_rainbow = "rainbow";
    public const string reward_heart = "heart";
    public const string reward_10_extra_bubble = "10_extra_bubble";
    public const string reward_remove_ads = "remove_ad";
    public const string reward_extend_heart = "extend_heart";

    /// <summary>
    /// Setting key names; the ones whose defaults appear below are paired through a matching
    /// RM_..._DEFAULT member, and CONTINUTE_2_NEXT_LEVEL is spelled this way in both its name and
    /// its value.
    /// </summary>
    public const string SHOW_FULL_SCREEN_OPEN_APP = "show_full_screen_open_app";
    public const string SHOW_INTERSTITIAL_BETWEEN_LEVEL = "show_interstitial_between_level";
    public const string SHOW_BANNER_AD = "show_banner_ad";
    public const string SHOW_VIDEO_AD_LEVEL_LOSE = "show_video_ad_level_lose";
    public const string SHOW_VIDEO_AD_LEVEL_WIN = "show_video_ad_level_win";
    public const string NUMBER_COIN_WATCH_VIDEO = "number_coin_watch_video";
    public const string NUMBER_COIN_RATING_APP = "number_coin_rating_app";
    public const string NUMBER_COIN_INSTALL_APP = "number_coin_install_app";
    public const string NUMBER_SCREEN_SHOW_FULLSCREEN_AD = "number_screen_show_fullscreen_ad";
    public const string NUMBER_FAIL_SHOW_VIDEO_AD = "number_fail_show_video_ad";
    public const string NUMBER_COMPLETE_SHOW_VIDEO_AD = "number_complete_show_video_ad";
    public const string SHOW_TUTORIAL_NOT_IN_LEVEL = "show_tutorial_not_in_level";
    public const string SHOW_NEED_BOOSTER_NOT_IN_LEVEL = "show_need_booster_not_in_level";
    public const string CONTINUTE_2_NEXT_LEVEL = "continute_2_next_level";


    //Name Of remote

    public const string RM_OUT_OF_MOVE_DATA = "out_of_move_data";
    /// <summary>
    /// A single entry, for levels "0", lists four tries numbered "0" to "3" with coin 140, 80, 100
    /// and 120 and video "1", "1", "1" and "0", and each try gifts 5 extra_bubble. Every number is
    /// a JSON string, so readers must parse it to an int.
    /// </summary>
    public const string RM_OUT_OF_MOVE_DATA_DEFAULT = "{   \"data\": [     {       \"levels\": \"0\",       \"times\": [         {           \"numbers\": \"0\",           \"coin\": \"140\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"1\",           \"coin\": \"80\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"2\",           \"coin\": \"100\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"3\",           \"coin\": \"120\",           \"video\": \"0\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         }       ]     }   ] }";
    public const string RM_OUT_OF_MOVE_SALEOFF_DATA = "out_of_move_saleoff_data";
    /// <summary>
    /// Two offers, for levels "14,15,16" and "2". Their level fields are comma-separated strings
    /// that must be split. Each offer lists three gifts, and in the gifts the numbers are JSON
    /// numbers, not strings, unlike price.
    /// </summary>
    public const string RM_OUT_OF_MOVE_SALEOFF_DATA_DEFAULT = "{     \"data\": [       {         \"levels\": \"14,15,16\",         \"product_id\": \"com.vg.bubblejourney.iap.specialoffer\",         \"product_type\": \"Consumable\",         \"image\": \"https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/oomsaleof1.jpg?alt=media&token=YOUR_TOKEN\",         \"price\": \"1.99\",         \"gifts\": [           {             \"type\": \"coin\",             \"number\": 10           },           {             \"type\": \"lava\",             \"number\": 1           },           {             \"type\": \"extra_bubble\",             \"number\": 10           }         ]       },       {         \"levels\": \"2\",         \"product_id\": \"com.vg.bubblejourney.iap.specialoffer\",         \"product_type\": \"Consumable\",         \"image\": \"https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/oomsaleof2.jpg?alt=media&token=YOUR_TOKEN\",         \"price\": \"2.99\",         \"gifts\": [           {             \"type\": \"extra_bubble\",             \"number\": 10           },           {             \"type\": \"coin\",             \"number\": 10           },           {             \"type\": \"lava\",             \"number\": 1           }         ]       }     ]   }";
    public const string RM_POTION_DATA = "potion_data";
    /// <summary>
    /// A notification object plus four potion entries for levels "1" to "4". Each entry names a
    /// bubble, a finished condition of "coin" with a target, a number, a reward with a count and a
    /// time-waiting of 3600, 3600, 4500 or 7200, and all of these are quoted strings.
    /// </summary>
    public const string RM_POTION_DATA_DEFAULT = "{   \"notification\": {     \"title\": \"Bubble Journey\",     \"message\": \"Your magic potion is ready to use! Use it to beat that tricky level!\",     \"small_icon\": \"url\",     \"large_icon\": \"url\",     \"color\": \"white\",     \"screen\": \"potion\",     \"sound\": \"0\"   },   \"potion\": [     {       \"level\": \"1\",       \"bubble\": \"red\",       \"finished-condition\": \"coin\",       \"finished-number\": \"50\",       \"number\": \"80\",       \"reward\": \"lava\",       \"reward-number\": \"1\",       \"time-waiting\": \"3600\"     },     {       \"level\": \"2\",       \"bubble\": \"yellow\",       \"finished-condition\": \"coin\",       \"finished-number\": \"55\",       \"number\": \"160\",       \"reward\": \"rainbow\",       \"reward-number\": \"1\",       \"time-waiting\": \"3600\"     },     {       \"level\": \"3\",       \"bubble\": \"blue\",       \"finished-condition\": \"coin\",       \"finished-number\": \"55\",       \"number\": \"200\",       \"reward\": \"fire\",       \"reward-number\": \"1\",       \"time-waiting\": \"4500\"     },     {       \"level\": \"4\",       \"bubble\": \"star\",       \"finished-condition\": \"coin\",       \"finished-number\": \"70\",       \"number\": \"40\",       \"reward\": \"rainbow\",       \"reward-number\": \"2\",       \"time-waiting\": \"7200\"     }   ] }";
    public const string RM_QUEST_DATA = "quest_data";
    /// <summary>
    /// interval_quest is an unquoted number (14400), while every field inside the five quest
    /// entries is a string. The bubble values "animal" and "devil" have no matching colour-name
    /// constant above.
    /// </summary>
    public const string RM_QUEST_DATA_DEFAULT = "{   \"notification\": {     \"title\": \"New Quest available\",     \"message\": \"A new quest just arrived for you!\",     \"small_icon\": \"url\",     \"large_icon\": \"url\",     \"color\": \"white\",     \"screen\": \"potion\",     \"sound\": \"\"   },   \"interval_quest\":14400,   \"quest\": [     {       \"level\": \"1\",       \"bubble\": \"red\",       \"message\": \"Burst 80 red bubbles\",       \"number\": \"80\",       \"reward\": \"coin\",       \"reward-number\": \"15\"     },     {       \"level\": \"2\",       \"bubble\": \"blue\",       \"message\": \"Burst 80 blue bubbles\",       \"number\": \"80\",       \"reward\": \"coin\",       \"reward-number\": \"20\"     },     {       \"level\": \"3\",       \"bubble\": \"yellow\",       \"message\": \"Burst 80 yellow bubbles\",       \"number\": \"80\",       \"reward\": \"coin\",       \"reward-number\": \"25\"     },     {       \"level\": \"4\",       \"bubble\": \"animal\",       \"message\": \"Save the 40 animals\",       \"number\": \"40\",       \"reward\": \"coin\",       \"reward-number\": \"25\"     },     {       \"level\": \"5\",       \"bubble\": \"devil\",       \"message\": \"Defeat devil\",       \"number\": \"10\",       \"reward\": \"coin\",       \"reward-number\": \"30\"     }   ] }";

    public const string RM_AD_PRIORITY = "ad_priority";
    /// <summary>
    /// banner and fullscreen are string flags, and video is one comma-separated string of three
    /// network names, so reading that order needs a split on commas.
    /// </summary>
    public const string RM_AD_PRIORITY_DEFAULT = "{   \"banner\": \"1\",   \"fullscreen\": \"1\",   \"video\": \"unity,admob,vungle\" }";

    public const string IOS_VERSION_NUMBER = "ios_app_version";
    public const string ANDROID_VERSION_NUMBER = "android_app_version";
    public const string RM_NUMBER_COIN_NEED_A_BOOSTER = "number_coin_need_a_booster";
    /// <summary>
    /// Numeric defaults are typed per key: this one and the refill price are ints, while the two
    /// refill timings further down are floats, and reading each key as the wrong type gives the
    /// wrong value.
    /// </summary>
    public const int RM_NUMBER_COIN_NEED_A_BOOSTER_DEFAULT = 80;
    public const string POTION_DOUBLE_REWARD = "postion_double_reward";
    public const string QUEST_DOUBLE_REWARD = "quest_double_reward";
    public const string HEART_FUNCTION = "heart_function";
    public const string BASIC_LIFE = "basic_life";
    public const string EXTRA_LIFE = "extra_life";
    public const string REFILL_A_LIFE_SECOND = "refill_a_life_second";
    public const string REFILL_A_LIFE_WATCH_SECOND = "refill_a_life_watch_second";
    public const string REFILL_LIFE_PRICE = "refill_life_price";
    /// <summary>
    /// RM_REFILL_LIFE_PRICE_DEFAUTL is spelled this way in the name, so references must use that
    /// spelling.
    /// </summary>
    public const int RM_REFILL_LIFE_PRICE_DEFAUTL = 120;
    public const string RM_VIDEO_FOR_REFILL_A_HEART = "video_for_refill_a_heart";
    public const int RM_VIDEO_FOR_REFILL_A_HEART_DEFAULT = 0;
    public const string RM_ANDROID_APP_URL = "android_app_url";
    public const string RM_IOS_APP_URL = "ios_app_url";
    public const string RM_LEVEL_SHOW_FULLSCREEN = "level_show_fullscreen";
    public const string SALE_OFF = "sale_off";
    public const string VIDEO_FOR_ADD_COIN = "video_for_add_coin";
    public const string VIDEO_FOR_NEED_BOOSTER = "video_for_need_booster";
    public const string IAP_PACKAGES = "iap_packages";
    
    public const string RM_UNLOCK_FUNCTION_BOOSTER = "unlock_function_booster";
    public const string RM_BOOSTER_AT_START_GAME = "booster_at_start_game";
    public const string LEVEL_REWARD_DATA = "unlock_level_get_reward";
    public const string RM_RATING_GAME = "rating_game";

    public const string RM_LUCKY_WHEEL = "lucky_wheel";
    public const string RM_DAILY_GIFT = "daily_gift";

    /// <summary>
    /// The 0/1 defaults here are ints and not bools, so code that tests them compares against a
    /// number.
    /// </summary>
    public const int RM_VIDEO_FOR_NEED_BOOSTER_DEFAULT = 1;
    public const int RM_VIDEO_FOR_ADD_COIN_DEFAULT = 1;
    public const int RM_POTION_DOUBLE_REWARD_DEFAULT = 0;
    public const int RM_QUEST_DOUBLE_REWARD_DEFAULT = 1;
    public const int RM_NUMBER_COIN_WATCH_VIDEO_DEFAULT = 1;
    public const int RM_SHOW_BANNER_AD_DEFAULT = 1;
    public const int RM_HEART_FUNCTION_DEFAULT = 0;
    public const int RM_SHOW_INTERSTITIAL_BETWEEN_LEVEL_DEFAULT = 1;
    public const string RM_ANDROID_APP_URL_DEFAULT = "https://play.google.com/store/apps/details?id=com.dalsato.bubbleshooter.bubblejourney";
    public const string RM_IOS_APP_URL_DEFAULT = "";
    public const int RM_BASIC_LIFE_DEFAULT = 5;
    public const int RM_EXTRA_LIFE_DEFAULT = 2;
    /// <summary>
    /// These are float constants (1800f, 3600f), unlike the int defaults around them.
    /// </summary>
    public const float RM_REFILL_A_LIFE_SECOND_DEFAULT = 1800f;
    public const float RM_REFILL_A_LIFE_WATCH_SECOND_DEFAULT = 3600f;
    /// <summary>
    /// Adding string constants together is itself a constant expression that C# joins at compile
    /// time, so splitting the JSON across lines only changes layout. It maps booster and feature
    /// names to the numbers 13, 7, 5, 11, 19, 1 and 2.
    /// </summary>
    public const string RM_UNLOCK_FUNCTION_BOOSTER_DEFAULT =
            "{" +
                "   \"fire\": 13," +
                "   \"rainbow\": 7," +
                "   \"lava\": 5," +
                "   \"fairy\": 11," +
                "   \"10_extra_bubble\": 19," +
                "   \"quest\": 1," +
                "   \"potion\": 2" +
            " }";
    public const string RM_RATING_GAME_DEFAULT = "";
    /// <summary>
    /// The action value "extra_bubble" is also the key of the nested object that holds bubble "5",
    /// video "1" and price "100", so code can use the action to look up its settings.
    /// </summary>
    public const string RM_BOOSTER_AT_START_GAME_DEFAULT =
    "{ \"action\": \"extra_bubble\"," +
    " \"extra_bubble\": {"+
        " \"bubble\": \"5\","+
        " \"video\": \"1\","+
        " \"price\": \"100\""+
        " }"+
    " }";

    /// <summary>
    /// Six coin gifts of 2, 4, 6, 8, 10 and 12 each have "double": 1 and rates of 30, 25, 18, 14, 8
    /// and 5, which add up to 100. interval_time (3600) and the count of video turns (2) sit beside
    /// the notification object.
    /// </summary>
    public const string RM_LUCKY_WHEEL_DEFAULT =
            "{" +
            "   \"interval_time\": 3600," +
            "   \"number_can_turn_wheel_by_video\": 2," +
            "   \"notification\": {" +
            "     \"title\": \"Lucky wheel available\"," +
            "     \"message\": \"Come and spin your lucky wheel!\"," +
            "     \"small_icon\": \"url\"," +
            "     \"large_icon\": \"url\"," +
            "     \"color\": \"white\"," +
            "     \"screen\": \"lucky_wheel\"," +
            "     \"sound\": \"\"" +
            "   }," +
            "   \"gifts\": [" +
            "     {" +
            "       \"type\": \"coin\"," +
            "       \"number\": 2," +
            "       \"double\": 1," +
            "       \"rate\": 30" +
            "     }," +
            "     {" +
            "       \"type\": \"coin\"," +
            "       \"number\": 4," +
            "       \"double\": 1," +
            "       \"rate\": 25" +
            "     }," +
            "     {" +
            "       \"type\": \"coin\"," +
            "       \"number\": 6," +
            "       \"double\": 1," +
            "       \"rate\": 18" +
            "     }," +
            "     {" +
            "       \"type\": \"coin\"," +
            "       \"number\": 8," +
            "       \"double\": 1," +
            "       \"rate\": 14" +
            "     }," +
            "     {" +
            "       \"type\": \"coin\"," +
            "       \"number\": 10," +
            "       \"double\": 1," +
            "       \"rate\": 8" +
            "     }," +
            "     {" +
            "       \"type\": \"coin\"," +
            "       \"number\": 12," +
            "       \"double\": 1," +
            "       \"rate\": 5" +
            "     }" +
            "   ]" +
            " }";

    /// <summary>
    /// Seven reward entries. The level field is a string that may be a comma-separated list: the
    /// last entry lists 29, 39 and so on up to 199 in steps of 10, which is 18 levels, each given
    /// 10 coin. The first six each name one level.
    /// </summary>
    public const string RM_LEVEL_REWARD_DATA_DEFAULT =
            "{" +
            "   \"data\": [" +
            "     {" +
            "       \"level\": \"3\"," +
            "       \"double-reward\": 1," +
            "       \"reward-number\": 20," +
            "       \"reward-type\": \"coin\"" +
            "     }," +
            "     {" +
            "       \"level\": \"5\"," +
            "       \"double-reward\": 1," +
            "       \"reward-number\": 1," +
            "       \"reward-type\": \"lava\"" +
            "     }," +
            "     {" +
            "       \"level\": \"7\"," +
            "       \"double-reward\": 1," +
            "       \"reward-number\": 1," +
            "       \"reward-type\": \"rainbow\"" +
            "     }," +
            "     {" +
            "       \"level\": \"12\"," +
            "       \"double-reward\": 1," +
            "       \"reward-number\": 1," +
            "       \"reward-type\": \"fairy\"" +
            "     }," +
            "     {" +
            "       \"level\": \"13\"," +
            "       \"double-reward\": 1," +
            "       \"reward-number\": 1," +
            "       \"reward-type\": \"fire\"" +
            "     }," +
            "     {" +
            "       \"level\": \"19\"," +
            "       \"double-reward\": 1," +
            "       \"reward-number\": 1," +
            "       \"reward-type\": \"10_extra_bubble\"" +
            "     }," +
            "     {" +
            "       \"level\": \"29,39,49,59,69,79,89,99,109,119,129,139,149,159,169,179,189,199\"," +
            "       \"double-reward\": 1," +
            "       \"reward-number\": 10," +
            "       \"reward-type\": \"coin\"" +
            "     }" +
            "   ]" +
            " }";

    /// <summary>
    /// The gift object uses the keys item1, item2 and item3, not an array, so a reader must look
    /// items up by name. The heart item's number (3600) sits beside the name "Unlimited Life" and
    /// is not a count like the other two.
    /// </summary>
    public const string RM_SALE_OFF_DEFAULT=
            "{" +
            "\"id\":\"01\"," +
            "\"exist_time\":172800," +
            "\"product_id\":\"com.vg.bubblejourney.iap.specialoffer\"," +
            "\"product_type\":\"Consumable\"," +
            "\"icon\":{" +
                "\"image\":\"https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/icon1.png?alt=media&token=YOUR_TOKEN\"," +
                "\"text\":\"80% OFF\"" +
            "}," +
            "\"detail\":{" +
                "\"text\":\"Welcom Pack\"," +
                "\"image\":\"https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/popup2.png?alt=media&token=YOUR_TOKEN\"" +
                "}," +
            "\"gift\":{" +
                "\"item1\":{" +
                    "\"type\":\"coin\"," +
                    "\"name\":\"Coin\"," +
                    "\"number\":1" +
                "}," +
                "\"item2\":{" +
                    "\"type\":\"rainbow\"," +
                    "\"name\":\"Rainbow\"," +
                    "\"number\":2" +
                "}," +
                "\"item3\":{" +
                    "\"type\":\"heart\"," +
                    "\"name\":\"Unlimited Life\"," +
                    "\"number\":3600" +
                "}" +
            "}" +
            "}";

    /// <summary>
    /// Fourteen packages are keyed pck1 to pck14 inside an object, not an array, and are not sorted
    /// by price (pck2 at 9.99 comes before pck3 at 2.99). Prices are unquoted JSON numbers.
    /// </summary>
    public const string RM_IAP_PACKAGES_DEFAULT =
            "{" +
                "\"id\":\"01\"," +
                "\"packages\":" +
                   "{" +
                       "\"pck1\":{" +
                           "\"name\":\"com.dalsato.bubbleshooter.bubblejourney.100coins\"," +
                           "\"price\":0.99" +
                       "}," +
                       "\"pck2\":{" +
                           "\"name\":\"com.dalsato.bubbleshooter.bubblejourney.1200coins\"," +
                           "\"price\":9.99" +
                       "}," +
                       "\"pck3\":{" +
                           "\"name\":\"com.dalsato.bubbleshooter.bubblejourney.320coins\"," +
                           "\"price\":2.99" +
                       "}," +
                       "\"pck4\":{" +
                           "\"name\":\"com.dalsato.bubbleshooter.bubblejourney.680coins\"," +
                           "\"price\":4.99" +
                       "}," +
                       "\"pck5\":{" +
                           "\"name\":\"com.dalsato.bubbleshooter.bubblejourney.2500coins\","+
                           "\"price\":19.99"+
                       "}," +
                       "\"pck6\":{" +
                           "\"name\":\"com.dalsato.bubbleshooter.bubblejourney.6500coins\"," +
                           "\"price\":49.99" +
                       "}," +
                       "\"pck7\":{" +
                           "\"name\":\"com.vg.bubblejourney.iap.expand5livesto7lives\"," +
                           "\"price\":9.99" +
                       "}," +
                       "\"pck8\":{" +
                           "\"name\":\"com.dalsato.bubbleshooter.bubblejourney.removeads\"," +
                           "\"price\":1.99" +
                       "}," +
                       "\"pck9\":{" +
                           "\"name\":\"com.vg.bubblejourney.iap.specialoffer\"," +
                           "\"price\":0.99" +
                       "}," +
                       "\"pck10\":{" +
                           "\"name\":\"com.vg.bubblejourney.iap.specialoffer2\"," +
                           "\"price\":1.99" +
                       "}," +
                       "\"pck11\":{" +
                           "\"name\":\"com.vg.bubblejourney.iap.unlimitedlives1h\"," +
                           "\"price\":0.99" +
                       "}," +
                       "\"pck12\":{" +
                           "\"name\":\"com.vg.bubblejourney.iap.unlimitedlives3h\"," +
                           "\"price\":1.99" +
                       "}," +
                       "\"pck13\":{" +
                           "\"name\":\"com.vg.bubblejourney.iap.unlimitedlivesalltime\"," +
                           "\"price\":19.99" +
                       "}," +
                       "\"pck14\":{" +
                           "\"name\":\"com.vg.bubblejourney.iap.offer_out_of_coins\"," +
                           "\"price\":0.99" +
                       "}" +
                   "}" +
            "}";

    /// <summary>
    /// All four placement keys default to the string "-1".
    /// </summary>
    public const string RM_LEVEL_SHOW_FULLSCREEN_DEFAULT =
            "{" +
                "   \"play_button\": \"-1\"," +
                "   \"game_focus\": \"-1\"," +
                "   \"win\": \"-1\"," +
                "   \"lose\": \"-1\"" +
            " }";

    /// <summary>
    /// SHOW_FULLSCREEN is defined as RM_LEVEL_SHOW_FULLSCREEN_DEFAULT, so both always hold the same
    /// text, and changing that default changes this one too.
    /// </summary>
    public const string SHOW_FULLSCREEN = RM_LEVEL_SHOW_FULLSCREEN_DEFAULT;

    /// <summary>
    /// The two day lists, "1,2,3,4,8,…,20" and "5,6,7", together cover days 1 to 20 with no day in
    /// both lists. gift_number is a string ("10", "15") while double_reward and interval are
    /// numbers.
    /// </summary>
    public const string RM_DAILY_GIFT_DEFAULT =
            "{"+
            "\"interval\":84600," +
            "\"days\":[" +
            "{" +
            "\"day\":\"1,2,3,4,8,9,10,11,12,13,14,15,16,17,18,19,20\"," +
            "\"gift_type\":\"coin\"," +
            "\"gift_number\":\"10\"," +
            "\"double_reward\":0" +
            "}," +
            "{" +
            "\"day\":\"5,6,7\"," +
            "\"gift_type\":\"coin\"," +
            "\"gift_number\":\"15\"," +
            "\"double_reward\":1" +
            "}" +
            "]" +
            "}";

    /// <summary>
    /// Event names start here. Some values match strings in other groups: EVENT_DAILY_GIFT equals
    /// RM_DAILY_GIFT, EVENT_POTION equals POPUP_POTION and EVENT_QUEST equals POPUP_QUEST. A string
    /// alone therefore does not show which group it was taken from.
    /// </summary>
    public const string EVENT_LOSE = "Lose";
	public const string EVENT_LEVEL_START2 = "Start_Level";

	public const string EVENT_DAY_BACK = "Day_Back";
	public const string EVENT_LIVE_OPEN_MORE_HEART_FULL = "Life_Open_More_Heart_Full";
	public const string EVENT_LIVE_OPEN_MORE_HEART_NOT_FULL= "Life_Open_More_Heart_Not_Full";
	public const string EVENT_REFILL_ONE_LIVE = "Life_Refill_One";
	public const string EVENT_REFILL_ALL_LIVE = "Life_Refill_All";
	public const string EVENT_LIVE_IAP_PREPARE = "Life_IAP_Prepare";
	public const string EVENT_LIVE_IAP_SUCCESSFUL = "Life_IAP_Successfull";

	/// <summary>
	/// EVENT_KEY_SCREEN and the SCREEN key further down hold the same text, "screen".
	/// </summary>
	public const string EVENT_BACK = "back";
	public const string EVENT_NOTIFICATION_OPENED = "notification_opened";
	public const string EVENT_KEY_SCREEN = "screen";
    public const string EVENT_KEY_LEVEL = "level";

	/// <summary>
	/// Property names use capitalised words joined by underscores, while many event keys nearby are
	/// lowercase, so lookups must match case exactly.
	/// </summary>
	public const string PROPERTY_MAX_LEVEL_COMPLETE = "Max_Level_Complete";
	public const string PROPERTY_TOTAL_PURCHASE = "Total_Purchase";
	public const string PROPERTY_FIRST_PURCHASE_DATE = "First_Purchase_Date";
	public const string PROPERTY_TOTAL_OPEN = "Total_Open";
	public const string PROPERTY_TOTAL_COINS = "Total_Coins";
	public const string PROPERTY_TOTAL_REWARD_COINS = "Total_Reward_Coins";
	public const string PROPERTY_TOTAL_BUY_COINS = "Total_Buy_Coins";
	public const string PROPERTY_TOTAL_USED_COINS = "Total_Used_Coins";
	public const string PROPERTY_CURRENT_COINS = "Current_Coins";

	public const string EVENT_OVER_REPLAY = "Over_Replay";
    public const string EVENT_QUEST_OPEN = "Quest_Open";
	public const string EVENT_QUEST = "quest";

    public const string EVENT_POTION_OPEN = "Potion_Open";
	public const string EVENT_POTION_BALANCE = "Potion_Balance";

	public const string EVENT_EXTRA_MOVE = "extra_move";
	public const string EVENT_POTION = "potion";
	public const string EVENT_DAILY_GIFT = "daily_gift";
	/// <summary>
	/// EVENT_DAILY_GIFT_DAY ends with an underscore, so appending a day number gives, for example,
	/// "Daily_Gift_Day_5".
	/// </summary>
	public const string EVENT_DAILY_GIFT_DAY = "Daily_Gift_Day_";
	public const string EVENT_CLOSE_NOTIFICATION = "Close_Notification";
	public const string EVENT_TRY_NEW_GAME_OPEN = "Try_New_Game_Open";
	public const string EVENT_TRY_NEW_GAME_CLICK = "Try_New_Game_Click";
	public const string ITEM_NAME_LAVA = "lava";
	public const string ITEM_NAME_FIREBALL = "fireball";
	public const string ITEM_NAME_FAIRY = "fairy";
	public const string ITEM_NAME_RAINBOW = "rainbow";
	public const string ITEM_NAME_10EXTRA_MOVE = "10_extra_move";
	public const string ITEM_NAME_EXTEND_AIM = "extend_aim";

	/// <summary>
	/// EVENT_USED_BOOSTER carries the text "userd_booster" as written, and that text, not the
	/// member name, is what any comparison against it uses.
	/// </summary>
	public const string EVENT_IAP_PREPARE = "IAP_Prepare";
	public const string EVENT_IAP_SUCCESSFUL = "IAP_Successful";
	public const string EVENT_WATCH_REWARD_VIDEO = "watch_rewarded_video";
	public const string EVENT_BUY_BOOSTER = "buy_booster";
	public const string EVENT_USED_BOOSTER = "userd_booster";
	public const string EVENT_BUG = "bug_exception";


    /// <summary>
    /// Parameter keys that go with the purchase and video events above.
    /// </summary>
    public const string IAP_PACKAGE = "package";
    public const string VIDEO_NETWORK = "video_network";

	public const string SYMBOL_PLUS= "+";
	public const string KEY_ACTION = "action";
	public const string LEVELS_SCORE = "levels_score";

    /// <summary>
    /// Screen identifiers use lowercase with underscores, unlike the capitalised screen labels near
    /// the top of the class.
    /// </summary>
    public const string SCREEN = "screen";
    public const string SCREEN_GAME_OVER = "game_over";
    public const string SCREEN_GAME_COMPLETE = "game_complete";
    public const string SCREEN_SELECT_LEVEL = "select_level";
    public const string SCREEN_INGAME = "in_game";

    /// <summary>
    /// Popup keys. POPUP_LUCKY_WHEEL and POPUP_SALE_OFF have the same text as RM_LUCKY_WHEEL and
    /// SALE_OFF, so the same string serves as both a popup name and a settings key.
    /// </summary>
    public const string POPUP_OUT_OFF_MOVE = "out_off_move";
    public const string POPUP_NEED_A_BOOSTER = "need_a_booster";
    public const string POPUP_IAP = "iap";
    public const string POPUP_MORE_HEART = "more_heart";
    public const string POPUP_DOUBLE_REWARD = "double_reward";
    public const string POPUP_LUCKY_WHEEL = "lucky_wheel";
    public const string POPUP_POTION = "potion";
    public const string POPUP_QUEST = "quest";
    public const string POPUP_SALE_OFF = "sale_off";
    public const string POPUP_DAILY_TASK = "daily_task";

}
