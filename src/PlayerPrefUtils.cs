/*
 * Static getters and setters over Unity PlayerPrefs for game settings. Each getter reads one key
 * and falls back to a built-in default when the key is absent, so the game has values before
 * anything has been stored. Most reads go through getIntValue, getFloatValue or getStringValue,
 * and a few call PlayerPrefs directly with the same effect. Several keys hold whole JSON documents
 * whose defaults are embedded here, and getValueFromString pulls one top-level field out of such a
 * document. The setters log a failed write instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class PlayerPrefUtils : MonoBehaviour
{
	/// <summary>
	/// Returns the stored int unchanged, or 1 when nothing is stored.
	/// </summary>
	public static int getShowBannerAd(){
		
		int show = getIntValue ("show_banner_ad", 1);
		return show;
	}

    /// <summary>
    /// Unlike the other flags here, this one defaults to 0 when the key is missing.
    /// </summary>
    public static int getHeartFunction()
    {
        return (getIntValue("heart_function", 0));
    }

	/// <summary>
	/// Returns 5 when unset.
	/// </summary>
	public static int getBasicLife(){

		return getIntValue ("basic_life", 5);
	}

	/// <summary>
	/// Returns 2 when unset.
	/// </summary>
	public static int getExtraLife(){
		
		return getIntValue ("extra_life", 2);
	}

	/// <summary>
	/// Reads PlayerPrefs directly rather than through getIntValue; the result is the same, 120 when
	/// unset.
	/// </summary>
	public static int getRefillLifePrice(){
		
		return PlayerPrefs.GetInt ("refill_life_price", 120);
	}

	/// <summary>
	/// Stored as a float; the default of 1800 seconds is 30 minutes.
	/// </summary>
	public static float getReifillALifeSecond(){

		return getFloatValue ("refill_a_life_second", 1800);
	}

	/// <summary>
	/// Same pattern with a default of 3600 seconds, one hour.
	/// </summary>
	public static float getReifillALifeWatchSecond(){

		return getFloatValue ("refill_a_life_watch_second", 3600);
	}

	/// <summary>
	/// The value comes from the key number_coin_need_a_booster, with a default of 80.
	/// </summary>
	public static int getNumberBuyAimBooster(){
		return getIntValue ("number_coin_need_a_booster", 80);
	}

	/// <summary>
	/// Falls back to a built-in store link when nothing is stored, whereas the iOS getter below
	/// falls back to an empty string.
	/// </summary>
	public static string getAndroidAppUrl(){

		return getStringValue ("android_app_url", "https://play.google.com/store/apps/details?id=com.dalsato.bubbleshooter.bubblejourney");
	}

	/// <summary>
	/// Returns an empty string when no version has been stored.
	/// </summary>
	public static string getAndroidVersionNumber(){

		return getStringValue ("android_app_version", string.Empty);
	}

	public static string getIosVersionNumber(){
		
		return getStringValue ("ios_app_version", string.Empty);
	}

	public static string getIosAppUrl(){

		return getStringValue ("ios_app_url", string.Empty);
	}

	/// <summary>
	/// The default is a JSON document with a data array; each entry has a levels string and a times
	/// list of per-attempt options with coin, video and gifts. The numbers inside are quoted
	/// strings, so readers must convert them.
	/// </summary>
	public static string getOutOffMoveData(){
		
		return PlayerPrefs.GetString ("out_of_move_data", 
			"{   \"data\": [     {       \"levels\": \"0\",       \"times\": [         {           \"numbers\": \"0\",           \"coin\": \"140\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"1\",           \"coin\": \"80\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"2\",           \"coin\": \"100\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"3\",           \"coin\": \"120\",           \"video\": \"0\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         }       ]     }   ] }");
	}

	/// <summary>
	/// The default holds a notification block and a potion array, and every numeric field in each
	/// entry is a quoted string.
	/// </summary>
	public static string getPotionData(){

		return PlayerPrefs.GetString ("potion_data", 
			"{   \"notification\": {     \"title\": \"Bubble Journey\",     \"message\": \"Your magic potion is ready to use! Use it to beat that tricky level!\",     \"small_icon\": \"url\",     \"large_icon\": \"url\",     \"color\": \"white\",     \"screen\": \"potion\",     \"sound\": \"0\"   },   \"potion\": [     {       \"level\": \"1\",       \"bubble\": \"red\",       \"finished-condition\": \"coin\",       \"finished-number\": \"50\",       \"number\": \"80\",       \"reward\": \"lava\",       \"reward-number\": \"1\",       \"time-waiting\": \"3600\"     },     {       \"level\": \"2\",       \"bubble\": \"yellow\",       \"finished-condition\": \"coin\",       \"finished-number\": \"55\",       \"number\": \"160\",       \"reward\": \"rainbow\",       \"reward-number\": \"1\",       \"time-waiting\": \"3600\"     },     {       \"level\": \"3\",       \"bubble\": \"blue\",       \"finished-condition\": \"coin\",       \"finished-number\": \"55\",       \"number\": \"200\",       \"reward\": \"fire\",       \"reward-number\": \"1\",       \"time-waiting\": \"4500\"     },     {       \"level\": \"4\",       \"bubble\": \"star\",       \"finished-condition\": \"coin\",       \"finished-number\": \"70\",       \"number\": \"40\",       \"reward\": \"rainbow\",       \"reward-number\": \"2\",       \"time-waiting\": \"7200\"     }   ] }");
	}

	/// <summary>
	/// This default mixes styles: interval_quest is a bare number, while the numbers inside each
	/// quest are strings, so a reader must handle both.
	/// </summary>
	public static string getQuestData(){

		return PlayerPrefs.GetString ("quest_data", 
			"{   \"notification\": {     \"title\": \"New Quest available\",     \"message\": \"A new quest just arrived for you!\",     \"small_icon\": \"url\",     \"large_icon\": \"url\",     \"color\": \"white\",     \"screen\": \"potion\",     \"sound\": \"\"   },   \"interval_quest\":14400,   \"quest\": [     {       \"level\": \"1\",       \"bubble\": \"red\",       \"message\": \"Burst 80 red bubbles\",       \"number\": \"80\",       \"reward\": \"coin\",       \"reward-number\": \"15\"     },     {       \"level\": \"2\",       \"bubble\": \"blue\",       \"message\": \"Burst 80 blue bubbles\",       \"number\": \"80\",       \"reward\": \"coin\",       \"reward-number\": \"20\"     },     {       \"level\": \"3\",       \"bubble\": \"yellow\",       \"message\": \"Burst 80 yellow bubbles\",       \"number\": \"80\",       \"reward\": \"coin\",       \"reward-number\": \"25\"     },     {       \"level\": \"4\",       \"bubble\": \"animal\",       \"message\": \"Save the 40 animals\",       \"number\": \"40\",       \"reward\": \"coin\",       \"reward-number\": \"25\"     },     {       \"level\": \"5\",       \"bubble\": \"devil\",       \"message\": \"Defeat devil\",       \"number\": \"10\",       \"reward\": \"coin\",       \"reward-number\": \"30\"     }   ] }");
	}

	/// <summary>
	/// In this default, levels is a comma-separated list and the gift numbers are bare integers,
	/// unlike the quoted numbers in the other documents.
	/// </summary>
	public static string getOutOffMoveSaleOffData(){

		return PlayerPrefs.GetString ("out_of_move_saleoff_data", 
			"{     \"data\": [       {         \"levels\": \"14,15,16\",         \"product_id\": \"com.vg.bubblejourney.iap.specialoffer\",         \"product_type\": \"Consumable\",         \"image\": \"https://firebasestorage.googleapis.com/v0/b/your-project-id.appspot.com/o/oomsaleof1.jpg?alt=media&token=YOUR_DOWNLOAD_TOKEN\",         \"price\": \"1.99\",         \"gifts\": [           {             \"type\": \"coin\",             \"number\": 10           },           {             \"type\": \"lava\",             \"number\": 1           },           {             \"type\": \"extra_bubble\",             \"number\": 10           }         ]       },       {         \"levels\": \"2\",         \"product_id\": \"com.vg.bubblejourney.iap.specialoffer\",         \"product_type\": \"Consumable\",         \"image\": \"https://firebasestorage.googleapis.com/v0/b/your-project-id.appspot.com/o/oomsaleof2.jpg?alt=media&token=YOUR_DOWNLOAD_TOKEN\",         \"price\": \"2.99\",         \"gifts\": [           {             \"type\": \"extra_bubble\",             \"number\": 10           },           {             \"type\": \"coin\",             \"number\": 10           },           {             \"type\": \"lava\",             \"number\": 1           }         ]       }     ]   }");
	}

	/// <summary>
	/// The default maps each feature to an integer. For example, getValueFromString with key fire
	/// and this key and default returns 13.
	/// </summary>
	public static string getUnlockFunctionBooster(){

		return PlayerPrefs.GetString ("unlock_function_booster", "{   \"fire\": 13,   \"rainbow\": 7,   \"lava\": 5,   \"fairy\": 11,   \"10_extra_bubble\": 19,   \"quest\": 1,   \"potion\": 2 }");
	}

	/// <summary>
	/// There is no default document, so an unset key yields an empty string, which
	/// getValueFromString treats as having no fields.
	/// </summary>
	public static string getRatingGameData(){
		return PlayerPrefs.GetString ("rating_game", string.Empty);
	}

	/// <summary>
	/// Pads to two digits: a stored 7 gives 07 and 12 gives 12; with nothing stored the result is
	/// 01.
	/// </summary>
	public static string getLastLevelPlay(){
		int lastLevel = PlayerPrefs.GetInt ("last_level_play", 1);
		return lastLevel < 10 ? "0" + lastLevel : lastLevel.ToString ();
	}

	/// <summary>
	/// Reads keySaveData, falling back to defaultData, parses it as a JSON object and returns the
	/// top-level field key as text. Every failure path returns an empty string, so callers cannot
	/// tell a missing field from unparsable data.
	/// </summary>
	public static string getValueFromString(string key, string keySaveData, string defaultData)
    {
        try
        {
			string jsonData = getStringValue(keySaveData, defaultData);
			// Null or empty text counts as no data and is never passed to the parser.
			if (string.IsNullOrEmpty (jsonData)){
				return string.Empty;
			}
			
            // If the text is valid JSON but not an object, the cast gives null and ContainsKey
            // throws; the catch below turns that into an empty result.
            var jsonObject = Json.Deserialize(jsonData) as Dictionary<string, object>;
			
            if (jsonObject.ContainsKey(key))
            {
                return jsonObject[key].ToString();
            }
        }
        catch (Exception ex){
            
            // Logs the exception and falls through to the empty-string return rather than
            // rethrowing.
            Debug.LogException(ex);
        }
        return string.Empty;
    }

	/// <summary>
	/// Returns 1 when unset.
	/// </summary>
	public static int getShowInterstitialBetweenLevel(){
		int show = getIntValue ("show_interstitial_between_level", 1);
		return show;
	}

	/// <summary>
	/// The int default is 0 when the caller omits it.
	/// </summary>
	public static int getIntValue(string key, int defaultValue = 0){
		
		return PlayerPrefs.GetInt (key, defaultValue);
	}

	public static float getFloatValue(string key, float defaultValue){
		
		return PlayerPrefs.GetFloat (key, defaultValue);
	}

	public static string getStringValue(string key, string defaultValue){
		
		return PlayerPrefs.GetString (key, defaultValue);
	}

	/// <summary>
	/// Nothing here calls PlayerPrefs.Save, so the value is written to disk only when Unity saves
	/// preferences.
	/// </summary>
	public static void setStringValue(string key, string value){

		try {
			PlayerPrefs.SetString (key, value);
		}
		catch (Exception){
			// The caught exception is not logged; a new one naming the key and value is logged in
			// its place.
			Debug.LogException (new Exception ("setString value fail with key:" + key + ", value:" + value));
		}
	}

	/// <summary>
	/// Same failure handling as setStringValue.
	/// </summary>
	public static void setIntValue(string key, int value){

		try {
			PlayerPrefs.SetInt (key, value);
		}
		catch (Exception){
			Debug.LogException (new Exception ("setIntValue value fail with key:" + key + ", value:" + value));
		}
	}
}
