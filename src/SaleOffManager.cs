/*
 * Runs one time-limited in-app sale at a time. InitSaleOffData parses the sale configuration and
 * decides whether a new sale id replaces the stored one. It saves the chosen sale's JSON, its end
 * time and the list of ids already run, all in PlayerPrefs keyed by sale id. Once a sale is
 * active, it downloads the icon and detail textures, registers the product with IAPController
 * after the store initialises, and offers end checks and a countdown string. After a purchase, the
 * gift items are turned into GiftData and handed to GiftManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

[System.Serializable]
public class SaleOffData {
	/// <summary>
	/// Names the PlayerPrefs keys that hold this sale's end time and saved JSON.
	/// </summary>
	public string id;
	/// <summary>
	/// Lifetime in seconds, added to the current Unix time to get the end time.
	/// </summary>
	public int existTime;
	public string productID;
	public string productType;

	public string iconImageUrl;
	public string iconText;
	public string detailImageUrl;
	public string detailText;

	public List<SaleOffGiftItem> saleOffGiftItems = new List<SaleOffGiftItem> ();
}

[System.Serializable]
public class SaleOffGiftItem {
	public string itemType;
	public string itemName;
	public int itemNumber;
}

public class SaleOffManager : MonoBehaviour
{
	private bool isInited = false;
	public static SaleOffManager instance;

	/// <summary>
	/// Keeps its initial value until InitSaleOffData finds an active sale and copies that sale's
	/// product id here.
	/// </summary>
	public static string saleOffProductID = "default_saleoff_value";
	public Texture2D saleIconImage;
	public Texture2D detailImage;

	private const string SALEOFF_TIMESTAMP = "saleoff_timestamp";
	private const string CURRENT_SALE_ID = "current_saleoff_id";
	private const string SALEOFF_DATA_LOCAL = "saleoff_data_local";
	private const string EXIST_LIST_SALEOFF = "Exist_SaleOff";
	/// <summary>
	/// End time as Unix seconds in string form. The end checks and the countdown parse it, so
	/// InitSaleOffData must have set it first.
	/// </summary>
	private string saleOffTimeStamp;
	/// <summary>
	/// Starts as an empty object with a null id, which InitSaleOffData treats as no active sale.
	/// </summary>
	private SaleOffData saleOffData = new SaleOffData();

	private void Awake ()
	{
		// The first instance persists across scenes, and a different later copy is destroyed.
		if (instance == null) {
			DontDestroyOnLoad(gameObject);
			instance = this;
		} else if (instance != this) {
			DestroyImmediate(gameObject);
		}
	}

	//Parse from PlayerPref SaleOff data
	public void InitSaleOffData ()
	{
		try {
			if (isInited) {return;}

			string saleOffDataStr = PlayerPrefUtils.getStringValue ("sale_off", @"{
    ""id"": ""01"",
    ""exist_time"": 172800,
    ""product_id"": ""com.vg.bubblejourney.iap.specialoffer"",
    ""product_type"": ""Consumable"",
    ""icon"": {
        ""image"": ""https://storage.example/icon1.png"",
        ""text"": ""80% OFF""
    },
    ""detail"": {
        ""text"": ""Welcom Pack"",
        ""image"": ""https://storage.example/popup2.png""
    },
    ""gift"": {
        ""item1"": {
            ""type"": ""coin"",
            ""name"": ""Coin"",
            ""number"": 1
        },
        ""item2"": {
            ""type"": ""rainbow"",
            ""name"": ""Rainbow"",
            ""number"": 2
        },
        ""item3"": {
            ""type"": ""heart"",
            ""name"": ""Unlimited Life"",
            ""number"": 3600
        }
    }
}");
			SaleOffData saleOffDataServer = GetSaleOffDataFromJson (saleOffDataStr);

			string currentSaleID = PlayerPrefs.GetString (CURRENT_SALE_ID);

			// Becomes true when no sale is stored, when the stored id differs from the
			// configuration's id after trimming, or when the stored sale's end time has passed.
			bool isInitSaleOffServerData = false;

			//No sale off data
			if (string.IsNullOrEmpty(currentSaleID) || !currentSaleID.Trim().Equals(saleOffDataServer.id.Trim())) {
				isInitSaleOffServerData = true;
			} else {
				string saleOffTimeStampStr = PlayerPrefs.GetString ("saleoff_timestamp_" + currentSaleID);
				if (double.Parse (saleOffTimeStampStr) - GetCurrentTimeInSeconds () > 0) { //Current time in seconds
					isInitSaleOffServerData = false;
				} else {
					isInitSaleOffServerData = true;
				}
			}

			//Update data with new sale off
			if (isInitSaleOffServerData) {
				// Each sale id runs at most once per device, because an id already in the list is
				// never restarted. Example: if the stored sale "01" has expired and the
				// configuration still says "01", nothing is adopted and no sale shows.
				if (saleOffDataServer != null && !ExistSaleOff(saleOffDataServer.id)) {
					saleOffData = saleOffDataServer; //Get Server Data
					// saleOffData must be assigned before this call, because SetSaleOffTimer reads
					// existTime from it.
					SetSaleOffTimer (saleOffDataServer.id); //Set existed time
					SaveSaleOffDataLocal (saleOffDataStr, saleOffData.id);
					SaveExistListSaleOffWithNewSaleOff (saleOffDataServer.id);
				}
			} else { //Use current data
				string saleOffTimeStampStr = PlayerPrefs.GetString ("saleoff_timestamp_" + currentSaleID);
				// The end time is checked again before the saved JSON of the current sale is
				// reused.
				if (double.Parse (saleOffTimeStampStr) - GetCurrentTimeInSeconds () > 0) {
					string saleOffDataLocal = GetSaleOffDataLocal (currentSaleID);
					saleOffData = GetSaleOffDataFromJson (saleOffDataLocal);
				}
			}

			// If no sale was adopted or reused, the id is still null, so isInited stays false and
			// the next call repeats the whole decision.
			if (saleOffData != null && !string.IsNullOrEmpty (saleOffData.id)) {
				saleOffProductID = saleOffData.productID;
				saleOffTimeStamp = PlayerPrefs.GetString ("saleoff_timestamp_" + saleOffData.id);

				StartCoroutine (DownloadImageUtils.Instance.LoadImageFromURL (saleOffData.iconImageUrl, SetSaleIconImage, saleOffData.id));
				StartCoroutine (DownloadImageUtils.Instance.LoadImageFromURL (saleOffData.detailImageUrl, SetDetailIconImage, saleOffData.id));

				// Runs as a coroutine so it can wait for the store to finish initialising.
				StartCoroutine (AddSaleOffProduct ());

				isInited = true;
			}
		} catch (System.Exception ex) {
			Debug.LogException (ex);
		}
	}

	public SaleOffData GetSaleOffDataFromJson (string saleOffDataStr)
	{
		SaleOffData saleOffData = new SaleOffData();

		try {
			Dictionary<string, object> saleOffDataDict = Json.Deserialize (saleOffDataStr) as Dictionary<string, object>;
			saleOffData.id = (string)saleOffDataDict["id"];
			saleOffData.existTime = int.Parse(saleOffDataDict["exist_time"].ToString());
			saleOffData.productID = (string)saleOffDataDict["product_id"];
			saleOffData.productType = (string)saleOffDataDict["product_type"];

			Dictionary<string, object> iconDict = (Dictionary<string, object>)saleOffDataDict["icon"];
			saleOffData.iconImageUrl = (string)iconDict["image"];
			saleOffData.iconText = (string)iconDict["text"];

			Dictionary<string, object> detailDict = (Dictionary<string, object>)saleOffDataDict["detail"];
			saleOffData.detailImageUrl = (string)detailDict["image"];
			saleOffData.detailText = (string)detailDict["text"];

			Dictionary<string, object> gifsDict = (Dictionary<string, object>)saleOffDataDict["gift"];
			// Gift entries are read from the values of the "gift" object, and their keys are
			// ignored.
			foreach(Dictionary<string, object> data in gifsDict.Values) {
				SaleOffGiftItem item = new SaleOffGiftItem ();
				item.itemType = (string)data["type"];
				item.itemName = (string)data["name"];
				item.itemNumber = int.Parse(data["number"].ToString());
				saleOffData.saleOffGiftItems.Add (item);
			}

		} catch (System.Exception ex) {
			// On a missing key or a wrong type, the error is logged and the partly filled object
			// is still returned, for example with an id but no gifts.
			Debug.Log ("Sale Off Data Error : " + ex.Message);
		}
			
		return saleOffData;
	}

	public bool CheckSaleOffEnd ()
	{
		return double.Parse (saleOffTimeStamp) - GetCurrentTimeInSeconds () <= 0;
	}

	public bool IsInited {
		get {
			return isInited;
		}
	}

	private void SetSaleIconImage (WWW www)
	{
		saleIconImage = www.texture;
	}

	private void SetDetailIconImage (WWW www)
	{
		detailImage = www.texture;
	}

	private IEnumerator AddSaleOffProduct ()
	{
		if (IAPController.Instance == null) {
			yield break;
		}

		// Polls once per frame until the store reports it is initialised; without an IAPController
		// the product is never registered.
		while (!IAPController.Instance.IsStoreInited ()) {
			yield return null;
		}

		IAPController.Instance.AddNewProduct (saleOffData.productID, saleOffData.productType);
	}

	private double GetCurrentTimeInSeconds ()
	{
		// Uses Unix time in UTC, so changing the device time zone does not move the sale's end.
		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		double currentEpochTime = (System.DateTime.UtcNow - epochStart).TotalSeconds;

		return currentEpochTime;
	}

	private void SetSaleOffTimer (string id)
	{
		// Example: with an existTime of 7200 and a current time T, the end is stored as T + 7200.
		saleOffTimeStamp = (GetCurrentTimeInSeconds () + saleOffData.existTime).ToString ();
		PlayerPrefs.SetString ("saleoff_timestamp_" + id, saleOffTimeStamp);
		PlayerPrefs.Save ();
	}

	//Use to get remaining time left
	private double GetSaleOffSecondsLeft ()
	{
		return double.Parse (saleOffTimeStamp) - GetCurrentTimeInSeconds ();
	}

	private string SecondsToTimeFormatter (double seconds)
	{
		System.TimeSpan t = System.TimeSpan.FromSeconds (seconds);
		// Hours come from TotalHours, so they are not capped at 24: 93784 seconds gives
		// "26:03:04".
		return string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
	}

	public bool IsSaleOffEnd() {
		return double.Parse(saleOffTimeStamp) - GetCurrentTimeInSeconds () <= 0;
	}

	public string GetSaleOffTimeLeftMsg()
	{
	    double remainingSecond = 0;
	    // Negative remaining time is clamped to zero, so the countdown reads "00:00:00" once the
	    // sale ends.
	    if (GetSaleOffSecondsLeft() > 0)
	    {
	        remainingSecond = GetSaleOffSecondsLeft();
	    }
        return SecondsToTimeFormatter(remainingSecond); // = Format as hour/min/second
	}

	private void SaveSaleOffDataLocal (string saleOffDataStr, string id) {
		// Stores the JSON under a per-id key and makes this id the current sale.
		PlayerPrefs.SetString ("saleoff_data_local_" + id, saleOffDataStr);
		PlayerPrefs.SetString (CURRENT_SALE_ID, id);
	}

	private string GetSaleOffDataLocal (string id) {
		return PlayerPrefs.GetString ("saleoff_data_local_" + id);
	}

	private void SaveExistListSaleOffWithNewSaleOff (string newSaleOffId) {
		string listSaleOffOld = getExistListSaleOff ();
		string listSaleOffNew = string.Empty;

		if (!string.IsNullOrEmpty (listSaleOffOld)) {
			// Ids are kept as a comma-separated list, for example "01" and then "01,02". There is
			// no duplicate check here, because InitSaleOffData calls this only after ExistSaleOff
			// returns false.
			listSaleOffNew = listSaleOffOld + "," + newSaleOffId;
		} else {
			listSaleOffNew = newSaleOffId;
		}
			
		PlayerPrefs.SetString (EXIST_LIST_SALEOFF, listSaleOffNew);
	}

	private string getExistListSaleOff () {
		return PlayerPrefs.GetString (EXIST_LIST_SALEOFF);
	}

	private bool ExistSaleOff (string saleOffId) {
		string listSaleOff = getExistListSaleOff ();

		if (string.IsNullOrEmpty(listSaleOff)) {
			return false;
		}
			
		string[] arrSaleOff = listSaleOff.Split (',');
		foreach (string saleOffItemId in arrSaleOff) {
			// Compares whole entries without trimming, unlike the id comparison in
			// InitSaleOffData.
			if (saleOffItemId == saleOffId) {
				return true;
			}
		}

		return false;
	}

	public void PurchaseSaleOffItem ()
	{
		IAPController.Instance.PurchaseItem (saleOffData.productID);//Buy
	}

	public void OnPurchaseSaleOffSuccessful() {
		// The sale-off popup is closed before the gifts are shown.
		LevelSelectController._instance.saleOffPopup.ClosePopup ();

		List<GiftData> giftDatas = new List<GiftData> ();
		for (int i = 0; i < saleOffData.saleOffGiftItems.Count; i++) {
			GiftData giftData = new GiftData (saleOffData.saleOffGiftItems [i].itemName, saleOffData.saleOffGiftItems [i].itemType, saleOffData.saleOffGiftItems [i].itemNumber);
			giftDatas.Add (giftData);
		}

		// The coroutine is started on GiftManager rather than on this object, so it runs under
		// GiftManager's lifetime. Each GiftData receives the name, type and number in that order.
		GiftManager.instance.StartCoroutine (GiftManager.instance.StartGetGiftsProcess (CartController.cartcontroller.giftBg, CartController.cartcontroller.tapToOpenImg, giftDatas, false));
	}

	//Public data
	public string GetSaleOffProductID() {
		// When no sale is active, this returns the empty object's product id, which is null.
		if (saleOffData != null) {
			return saleOffData.productID;
		}

		return string.Empty;
	}
}
