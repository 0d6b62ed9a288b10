/*
 * Holds the shared coin and booster constants: the PlayerPrefs key for the balance, analytics
 * category and action strings, enums for reasons and booster types, and parallel price, name and
 * description tables. The arrays are static and not readonly, so any code can replace or change
 * their entries at runtime.
 */
using UnityEngine;

public struct CoinManager
{
    public static CoinManager action;
    /// <summary>
    /// Because None is -1, X3, X9 and X18 take the values 0 to 2. These are the same positions as
    /// the three entries in COMBO_PRICE and COMBO_ITEMS.
    /// </summary>
    public enum BoosterCombo
    {
        None=-1,
        X3,
        X9,
        X18
    }

    /// <summary>
    /// NO_REASON is 0, so a default CoinChange counts only toward the current balance in
    /// CoinControl.updateCurrentCoins.
    /// </summary>
    public enum CoinChange
    {
        NO_REASON=0,
        COIN_REWARD,
        COIN_BUY,
        COIN_USED,
    }

    /// <summary>
    /// CoinControl reads and writes the current balance under this key.
    /// </summary>
    public const string KEY_COIN = "Coin";
    public const string KEY_PROMOTION = "Promotion";
    public static string KEY_RATE;
    public const string KEY_INSTALL = "installed-";
    public static int FREECOIN_INSTALL_APP = 5;
    public static int FREECOIN_WATCH_VIDEO = 1;

    public const string GETFREECOIN_CATEGORY = "get-free-coin-event";
    public const string BUYCOIN_CATEGORY = "buy-coins-popup";
    public const string SHOP_CATEGORY = "Shop";
    public const string ADS_CATEGORY = "Advertisment";
    public const string VIEWVIDEO_CATELORY = "View Video";
    public const string SOCIAL_CATEGORY = "Social";
    public const string RATING_CATEGORY = "Rating";
    public const string MORE_APP_CATEGORY = "More App";
    public const string IAP_CATEGORY = "BuyCoins";
    public const string DAILYTASK_CATEGORY = "DailyTask";

    public const string DAILYTASK_ACTION = "Completed Day ";
    public const string BUY_IAP_ACTION = "Buy";
    public const string BUY_IAP_BEFORE = "Before";
    public const string BUY_IAP_COMPLETE = "Complete";
    public const string DOWNLOAD_ACTION = "Download";
    public const string CLICK_ACTION = "Click";
    public const string VIEW_ACTION = "View";
    public const string VIEW_ACTION_EXTRA = "Extra Move";
    public const string VIEW_ACTION_EXTRA_COIN = "Extra Coins";
    public const string BUY_ITEM_ACTION = "Buy Item";
    public const string SHARE_ACTION = "Share";
    public const string LOGIN_ACTION = "Login";
    public const string INVITE_FRIEND_ACTION = "Invite Friend";

    public const int FREECOIN_RATING = 5;

    /// <summary>
    /// Has nine entries, one for each BoosterType member. KEYITEM and ITEMDESC have ten, and the
    /// tenth is "none".
    /// </summary>
    public static int[] BOOSTER_PRICE = { 90, 90, 90, 90, 90, 90, 90, 90, 90 };

    public static string[] KEYITEM = { "rainbow", "superaim", "superswap", "Lava", "10ExtralBubbles", "Fairy", "FireBubble", "MorphingWand", "4ExtralBubbles", "none" };

    /// <summary>
    /// Paired by index with COMBO_ITEMS: 3 items for 210, 9 for 490 and 18 for 750. That works out
    /// to 70, about 54.4 and about 41.7 per item.
    /// </summary>
    public static int[] COMBO_PRICE = { 210, 490, 750 };
    public static int[] COMBO_ITEMS = { 3, 9, 18 };

    public static string[] ITEMDESC = { "Use the Rainbow bubble to combine the match with any color!"
        , "Extends the aiming line for more accurate shots."
        , "See next two bubbles"
        , "Shoot a Lava Bubble to burn away 3 bubbles of any type!"
        , "Start with 10 extra bubbles!"
        , "A fairy will appear in the level replacing color bubbles with helper bubbles."
        , "Destroy everything in its way!"
        , "Switch the color of the selected bubbles for a different one"
        , "4ExtralBubbles"
        , "none"};
    public enum BoosterType
    {
        /// <summary>
        /// The order matches the first nine KEYITEM strings: RAINBOW is "rainbow", LAVA is "Lava",
        /// and _4EXTRAL is "4ExtralBubbles".
        /// </summary>
        RAINBOW, SUPERAIM, SUPERSWAP, LAVA, _10EXTRAL, FAIRY, FIREBUBBLE, MORPHING_WAND, _4EXTRAL
    };

    public const string POPUP_HIDE_ANIMATION = "ClosePopUp 1";
    public const string POPUP_SHOW_ANIMATION = "PopUpAnim 2";
    
    public const string PROMOTION_RAINBOW = "Promo_Rainbow";
    public const string PROMOTION_SUPERAIM = "Promo_SuperAim";
    public const string PROMOTION_SUPERSWAP = "Promo_SuperSwap";
    public const string PROMOTION_DRAGONEGG = "Promo_DragonEgg";
    public const string PROMOTION_LANTERN = "Promo_Lantern";
}
