/*
 * Wraps a single UnityIAPStoreListener behind a singleton that survives scene loads. Awake creates
 * the listener and starts store initialization, and purchases, product registration, the init
 * check and local prices all go through it. InitIAPPackagesData separately parses a JSON package
 * list into iapPackageDatas once and records its version id in PlayerPrefs. GetLocalPrice ties the
 * two together, using a parsed price when the store has none. Prices can only fall back that way
 * after InitIAPPackagesData has succeeded.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IAPController : MonoBehaviour
{

	public static IAPController Instance;
	/// <summary>
	/// The first Awake creates this and every instance shares it. Calling a store method before
	/// then hits a null reference.
	/// </summary>
	private static UnityIAPStoreListener m_Singleton;

	public const string GETREMOVEADS 		= "com.dalsato.bubbleshooter.bubblejourney.removeads";
	public const string GETCOIN100 			= "com.dalsato.bubbleshooter.bubblejourney.100coins";
	public const string GETCOIN320			= "com.dalsato.bubbleshooter.bubblejourney.320coins";
	public const string GETCOIN680			= "com.dalsato.bubbleshooter.bubblejourney.680coins";
	public const string GETCOIN1200  		= "com.dalsato.bubbleshooter.bubblejourney.1200coins";
	public const string GETCOIN2500 		= "com.dalsato.bubbleshooter.bubblejourney.2500coins";
	public const string GETCOIN6500 		= "com.dalsato.bubbleshooter.bubblejourney.6500coins";
	public const string EXPANDLIVES 		= "com.vg.bubblejourney.iap.expand5livesto7lives";
	public const string UNLIMITEDLIVES1H 	= "com.vg.bubblejourney.iap.unlimitedlives1h";
	public const string UNLIMITEDLIVES3H 	= "com.vg.bubblejourney.iap.unlimitedlives3h";
	public const string UNLIMITEDLIVESALLTIME = "com.vg.bubblejourney.iap.unlimitedlivesalltime";

	public const int 	COIN250 			= 250;
	public const int 	COIN100 			= 100;
	public const int 	COIN320 			= 320;
	public const int 	COIN680 			= 680;
	public const int 	COIN1200  			= 1200;
	public const int 	COIN2500 			= 2500;
	public const int 	COIN6500 			= 6500;
	
	public List<IAPItem>		listProducts;

	public string googleProductKey;

	/// <summary>
	/// PlayerPrefs keys that hold the last saved package JSON and its version id.
	/// </summary>
	public const string CURRENT_IAP_PACKAGES_DATA = "current_iap_packages_data";
	public const string CURRENT_IAP_DATA_VERSION = "current_iap_data_version";

	[HideInInspector]
	public string currentDataVersion;
	[HideInInspector]
	public List<IAPPackageData> iapPackageDatas = new List<IAPPackageData> ();

	/// <summary>
	/// Set only after a full parse succeeds. It stops the list from being parsed again and gates
	/// GetPriceFromPackageID.
	/// </summary>
	private bool isInitedData;

	void Awake()
	{
		if (Instance == null) {
			Instance = this;
			m_Singleton = new UnityIAPStoreListener();
			m_Singleton.InitializeIAP();
			GameObject.DontDestroyOnLoad (this.gameObject);
		} else {
			GameObject.DestroyImmediate (this.gameObject);
		}
	}


	/// <summary>
	/// Before the store takes over, any live GameManager or LevelSelectController is told it is
	/// losing focus because of IAP. An IAP_Prepare event carrying the id is sent through PelneVia, and
	/// then the purchase starts.
	/// </summary>
	public void PurchaseItem(string id)
	{
		if (GameManager.m_instance != null) {
			GameManager.m_instance.setLostFocusBecause (VGMonoBehaviour.LOST_FOCUS_BECAUSE.IN_IAP);
		}
		if (LevelSelectController._instance != null) {
			LevelSelectController._instance.setLostFocusBecause (VGMonoBehaviour.LOST_FOCUS_BECAUSE.IN_IAP);
		}
		if (PelneVia.pelneVia != null) {
			PelneVia.pelneVia.SendEvent ("IAP_Prepare", "package", id);
		}
		
		m_Singleton.BuyProductID(id);
	}

	public void ClearTransactions()
	{
	}

	public void RestoreTransactions(IPurchaseListener listener)
	{
		m_Singleton.RestoreTransactions(listener.onTransactionsRestored);
	}


	public bool IsStoreInited(){
		return m_Singleton.IsInitialized ();
	}

	public void AddNewProduct(string productId, string productTypeStr) {
		ProductType productType;

		// An unrecognised type string, including null, falls back to Consumable.
		switch (productTypeStr) { 
		case "Consumable":
			productType = ProductType.Consumable;
			break; 
		case "NonConsumable":
			productType = ProductType.NonConsumable;
			break;
		case "Subscription":
			productType = ProductType.Subscription;
			break;
		default:
			productType = ProductType.Consumable;
			break;
		}

		m_Singleton.IntializeNewProduct (productId, productType);
	}

	public string GetLocalPrice (string productID) {
		if (string.IsNullOrEmpty (productID)) {
			return string.Empty;
		}

		string lp = m_Singleton.GetLocalPrice (productID);
		// The fallback applies only when the store gives no price and the package list holds a
		// non-zero price. For example, a store miss on a package listed at 0.99 returns "$0.99".
		// Otherwise the store's empty or null value is returned unchanged.
		if (string.IsNullOrEmpty (lp) && GetPriceFromPackageID (productID) != 0f) {
			lp = "$" + GetPriceFromPackageID (productID).ToString ();
		}

		return lp;
	}

	#region IAP PACKAGES DATA

	public void InitIAPPackagesData () {
		if (isInitedData) {
			return;
		}
		// Reads the list stored under "iap_packages", passing a built-in JSON package list as the
		// default value.
		string savedPackageData = PlayerPrefUtils.getStringValue ("iap_packages", "{\"id\":\"01\",\"packages\":{\"pck1\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.100coins\",\"price\":0.99},\"pck2\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.1200coins\",\"price\":9.99},\"pck3\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.320coins\",\"price\":2.99},\"pck4\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.680coins\",\"price\":4.99},\"pck5\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.2500coins\",\"price\":19.99},\"pck6\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.6500coins\",\"price\":49.99},\"pck7\":{\"name\":\"com.vg.bubblejourney.iap.expand5livesto7lives\",\"price\":9.99},\"pck8\":{\"name\":\"com.dalsato.bubbleshooter.bubblejourney.removeads\",\"price\":1.99},\"pck9\":{\"name\":\"com.vg.bubblejourney.iap.specialoffer\",\"price\":0.99},\"pck10\":{\"name\":\"com.vg.bubblejourney.iap.specialoffer2\",\"price\":1.99},\"pck11\":{\"name\":\"com.vg.bubblejourney.iap.unlimitedlives1h\",\"price\":0.99},\"pck12\":{\"name\":\"com.vg.bubblejourney.iap.unlimitedlives3h\",\"price\":1.99},\"pck13\":{\"name\":\"com.vg.bubblejourney.iap.unlimitedlivesalltime\",\"price\":19.99},\"pck14\":{\"name\":\"com.vg.bubblejourney.iap.offer_out_of_coins\",\"price\":0.99}}}");
		if (string.IsNullOrEmpty (savedPackageData)) {
			return;
		}

		try {
			// A failed cast, a missing key or a bad price jumps to the catch and leaves
			// isInitedData false.
			Dictionary<string,object> dic = (Dictionary<string,object>)MiniJSON.Json.Deserialize (savedPackageData);
			currentDataVersion = dic ["id"].ToString ();
			string oldDataVersion = PlayerPrefs.GetString (CURRENT_IAP_DATA_VERSION, string.Empty);
			Dictionary<string,object> packages = (Dictionary<string,object>)dic ["packages"];
			foreach (Dictionary<string,object> package in packages.Values) {
				IAPPackageData pd = new IAPPackageData ();
				pd.packageID = (string)package ["name"];
				pd.packagePrice = float.Parse (package ["price"].ToString ());
				iapPackageDatas.Add (pd);
			}
		
			// The saved version and package JSON are rewritten only when the version id has
			// changed.
			if (oldDataVersion != currentDataVersion) {
				PlayerPrefs.SetString (CURRENT_IAP_DATA_VERSION, currentDataVersion);
				PlayerPrefs.SetString (CURRENT_IAP_PACKAGES_DATA, savedPackageData);
			}

			isInitedData = true;
		} catch (Exception e) {
			Debug.Log ("IAP Packages Data Error : " + e.Message);
		}
	}

	public float GetPriceFromPackageID (string packageID) {
		if (isInitedData) {
			// Find returns the first match, so a package name listed twice uses its earlier price.
			IAPPackageData pd = iapPackageDatas.Find (x => x.packageID == packageID);
			if (pd != null) {
				return pd.packagePrice;
			}
		}
		// Unknown ids and an uninitialised list both return 0, which GetLocalPrice treats as no
		// price.
		return 0;
	}

	public bool IsInited {
		get { 
			return isInitedData;
		}
	}

	#endregion IAP PACKAGES DATA
}
