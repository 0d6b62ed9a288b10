/*
 * Acts as Unity IAP's store listener. InitializeIAP registers every product listed in
 * IAPController with its Android and iOS IDs and starts the store. The store then calls
 * OnInitialized, which keeps the controller and Apple extensions that IsInitialized, BuyProductID,
 * GetLocalPrice and IntializeNewProduct depend on. ProcessPurchase validates each receipt, sends
 * analytics, sends sale-off products to their own managers, and otherwise maps the product ID to
 * coins, ad removal or lives, which it passes to GiftManager. Calls made before initialization
 * finishes are logged and ignored.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Collections.Generic;

public class UnityIAPStoreListener : IStoreListener
{
	private IStoreController m_Controller;
	private IAppleExtensions m_AppleExtensions;

	private int m_SelectedItemIndex = -1; // -1 == no product

	private static Dictionary<string, int> po;

	/// <summary>
	/// Unity IAP calls this once the store is ready, and IsInitialized becomes true only after both
	/// references below are stored.
	/// </summary>
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{

		// Store the controller 
		m_Controller = controller; 

		// Store reference to extensions 
		m_AppleExtensions = extensions.GetExtension<IAppleExtensions>(); 

		// For debugging, print out that information 
		Debug.Log("Available items:"); 
		// Logs only the products the store marks as purchasable, as one dash-joined line for each
		// product.
		foreach (var item in controller.products.all) { 
			if (item.availableToPurchase) { 
				Debug.Log(string.Join(" - ", 
					new [] {
						item.metadata.localizedTitle, 
						item.metadata.localizedDescription, 
						item.metadata.isoCurrencyCode,
						item.metadata.localizedPrice.ToString(), // "local price" (numeric)
						item.metadata.localizedPriceString, // "display price" (price with local currency sign, for "display")
					}
				));
			} 
		}
	}






	/// <summary>
	/// Returns Complete on every path, including a rejected receipt, so the transaction is never
	/// left pending and a rejected receipt grants nothing.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args) { 
		Debug.Log("Purchase OK: " + args.purchasedProduct.definition.id);
		Debug.Log("Receipt: " + args.purchasedProduct.receipt);

		// Starts true and is cleared only when the validator throws, so any receipt that Validate
		// accepts unlocks content.
		bool validPurchase = true;

		// Prepare the validator with the secrets we prepared in the Editor
		// obfuscation window.
		var validator = new CrossPlatformValidator(
			GooglePlayTangle.Data(), // Your Google Play key
			AppleTangle.Data(), // Your Apple key
			Application.identifier // Your Bundle ID
		);

		// Only IAPSecurityException is caught here, so any other exception from Validate leaves
		// ProcessPurchase without granting anything.
		try {  
			// On Google Play, result has a single product ID.
			// On Apple stores, receipts contain multiple products.
			var result = validator.Validate(args.purchasedProduct.receipt);
			// For informational purposes, we list the receipt(s)
			Debug.Log("Receipt is valid. Contents:");
			foreach (IPurchaseReceipt productReceipt in result) {
				Debug.Log(productReceipt.productID);
				Debug.Log(productReceipt.purchaseDate);
				Debug.Log(productReceipt.transactionID);
			}
		} catch (IAPSecurityException) {
			Debug.Log("Invalid receipt, not unlocking content");
			validPurchase = false;
		}

		if (validPurchase) {
			bool isGetCoin = false;
			bool isGetLive = false;
			int coinValue = 0;
			int heartValue = 0;
			// Collects every reward from this purchase so that GiftManager can show them together
			// in one sequence.
			List<GiftData> listGiftsData = new List<GiftData>();

			// The price comes from IAPController's package table rather than from store metadata,
			// and it feeds the revenue total below.
			float productPrice = IAPController.Instance.GetPriceFromPackageID(args.purchasedProduct.definition.id);
			if(PelneVia.pelneVia != null)
			{
				PelneVia.pelneVia.SendFirstTimePurchaseDate();
			}
			// Parallel arrays: each name pairs with the value at the same index.
			string[] paramNames = new string[] { "package" , "level", "price" };
			string[] paramValues = new string[] { args.purchasedProduct.definition.id, GlobalData.GetCurrentLevel().ToString(), 
				IAPController.Instance.GetPriceFromPackageID(args.purchasedProduct.definition.id).ToString()};
			PelneVia.pelneVia.SendEventWithMoreParam("IAP_Successful", paramNames, paramValues);


			// Track total revenue
			PelneVia.pelneVia.UpdateIAPInfo(new IAPInfo(System.DateTime.Now.ToString("yyyyMMddHHmmss"),productPrice));

			// Sale-off products are checked before the normal product table. A match grants its
			// reward through the manager and returns at once, which skips the coin and life
			// rewards. This check only runs while the level select screen exists.
			if(LevelSelectController._instance != null)
			{
				if(SaleOffManager.instance != null)
				{
					if (args.purchasedProduct.definition.id == SaleOffManager.saleOffProductID) {
						SaleOffManager.instance.OnPurchaseSaleOffSuccessful ();
						return PurchaseProcessingResult.Complete;
					}
				}
			}

			// The out-of-moves offer is matched only while a board exists and its manager is
			// present.
			if(BubbleBoard.m_instatance != null && OutOffMoveSaleOffManager.instance != null)
			{
				if (args.purchasedProduct.definition.id == OutOffMoveSaleOffManager.instance.saleOffData.productId) {
					OutOffMoveSaleOffManager.instance.OnPurchaseSaleOffSuccessful ();
					return PurchaseProcessingResult.Complete;
				}
			}


			// An ID that is not listed leaves both flags false, so nothing is granted beyond the
			// analytics already sent.
			switch (args.purchasedProduct.definition.id) {
			case "com.dalsato.bubbleshooter.bubblejourney.100coins":
				coinValue = 100;
				isGetCoin = true;
				break;
			case "com.dalsato.bubbleshooter.bubblejourney.320coins":
				coinValue = 320;
				isGetCoin = true;
				break;
			case "com.dalsato.bubbleshooter.bubblejourney.680coins":
				coinValue = 680;
				isGetCoin = true;
				break;
			case "com.dalsato.bubbleshooter.bubblejourney.1200coins":
				coinValue = 1200;
				isGetCoin = true;
				break;
			case "com.dalsato.bubbleshooter.bubblejourney.2500coins":
				coinValue = 2500;
				isGetCoin = true;
				break;
			case "com.dalsato.bubbleshooter.bubblejourney.6500coins":
				coinValue = 6500;
				isGetCoin = true;
				break;
			// Removing ads also grants 250 coins, which go into the same gift list as a normal
			// coin pack.
			case "com.dalsato.bubbleshooter.bubblejourney.removeads":
				coinValue = 250;
				// A Purchased value of 1 marks ads as removed. The banner is hidden only on the
				// first purchase, and a repeat purchase still grants the coins.
				int lastPurchased = PlayerPrefs.GetInt ("Purchased", 0); // Set 0 if not found
				if (lastPurchased == 0) {
					PlayerPrefs.SetInt ("Purchased", 1);
					VgAds.instance.HideBanner ();
				}
				isGetCoin = true;
				break;
			// heartValue stays 0 here, because the reward for this product is built below with a
			// fixed amount of 2.
			case "com.vg.bubblejourney.iap.expand5livesto7lives":
				isGetLive = true;
				break;
			case "com.vg.bubblejourney.iap.unlimitedlives1h":
				// The 1h and 3h packs store their durations in seconds: 3600 and 10800.
				heartValue = 3600;
				isGetLive = true;
				break;
			case "com.vg.bubblejourney.iap.unlimitedlives3h":
				heartValue = 10800;
				isGetLive = true;
				break;
			case "com.vg.bubblejourney.iap.unlimitedlivesalltime":
				// The all-time pack uses -1 instead of a duration.
				heartValue = -1;
				isGetLive = true;
				break;
			}


			// Closes the coin popup first, then starts the gift coroutine on GiftManager using the
			// cart's gift background and tap image.
			if (isGetCoin) {
				CartController.cartcontroller.CloseBuyCoinPopup();
				GiftData coinGiftData = new GiftData("coin", "coin", coinValue);
				listGiftsData.Add(coinGiftData);

				if(args.purchasedProduct.definition.id == "com.dalsato.bubbleshooter.bubblejourney.removeads")
				{
					GiftData removeAdGiftData = new GiftData("remove_ad", "remove_ad", 1);
					listGiftsData.Add(removeAdGiftData);
				}

				GiftManager.instance.StartCoroutine(GiftManager.instance.StartGetGiftsProcess(CartController.cartcontroller.giftBg, CartController.cartcontroller.tapToOpenImg, listGiftsData, false));
			}

			// Life rewards are granted here only while the level select screen exists.
			if (isGetLive && LevelSelectController._instance != null) {
				LevelSelectController._instance.buyHeartPopup.ClosePopup();

				GiftData heartGiftData = null;
				if(args.purchasedProduct.definition.id == "com.vg.bubblejourney.iap.expand5livesto7lives")
				{
					heartGiftData = new GiftData("extend_heart", "extend_heart", 2);
				}
				else
				{
					heartGiftData = new GiftData("heart", "heart", heartValue);
				}
				// Coin and life rewards never both land in the list for one ID, because each case
				// sets only one flag.
				listGiftsData.Add(heartGiftData);

				GiftManager.instance.StartCoroutine(GiftManager.instance.StartGetGiftsProcess(CartController.cartcontroller.giftBg, CartController.cartcontroller.tapToOpenImg, listGiftsData, false));
			}
		}
		Debug.Log("---PurchaseProcessingResult.Complete---");
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Only logs; nothing is rewarded and no UI changes when a purchase fails.
	/// </summary>
	public void OnPurchaseFailed(Product item, PurchaseFailureReason r) {
		Debug.Log("Purchase failed: " + item.definition.id);
		Debug.Log(r);
	}

	/// <summary>
	/// Also serves as the failure callback for FetchAdditionalProducts in IntializeNewProduct.
	/// </summary>
	public void OnInitializeFailed (InitializationFailureReason error) {
		Debug.Log ("Billing failed to initialize!"); 
		switch (error) { 
		case InitializationFailureReason.AppNotKnown: 
			Debug.LogError ("Is your App correctly uploaded on the relevant publisher console?");
			break; 
		case InitializationFailureReason.PurchasingUnavailable: 
			// Ask the user if billing is disabled in device settings. 
			Debug.Log ("Billing disabled!");
			break; 
		case InitializationFailureReason.NoProductsAvailable: 
			// Developer configuration error; check product metadata. 
			Debug.Log ("No products available for purchase!");
			break;
		}
	}


	/// <summary>
	/// Must run once before any purchase, because IsInitialized stays false until the store calls
	/// OnInitialized.
	/// </summary>
	public void InitializeIAP() { 

		Debug.Log("Initializing Unity IAP - should be called once"); 


		var module = StandardPurchasingModule.Instance();

		// Debug builds use Unity's mock billing system instead of a real store.
		module.useMockBillingSystem = Debug.isDebugBuild;

		var builder  = ConfigurationBuilder.Instance(module);

		builder.Configure<IGooglePlayConfiguration>().SetPublicKey(IAPController.Instance.googleProductKey);

		// Every product, including ad removal and the unlimited-lives packs, is registered as
		// Consumable under its shared productID, mapped to its Google Play and Apple IDs.
		for (int i = 0; i < IAPController.Instance.listProducts.Count; i++) {
			builder.AddProduct(IAPController.Instance.listProducts[i].productID, ProductType.Consumable, new IDs {
				{IAPController.Instance.listProducts[i].androidProductID, GooglePlay.Name},
				{IAPController.Instance.listProducts[i].iosProductID, AppleAppStore.Name}
			});
		}

		UnityPurchasing.Initialize (this, builder);

	}


	/// <summary>
	/// Needs m_Controller from OnInitialized. The single new definition is fetched and added to the
	/// existing catalogue.
	/// </summary>
	public void IntializeNewProduct(string productId, ProductType productType) {
		HashSet<ProductDefinition> newProducts = new HashSet<ProductDefinition> ();

		newProducts.Add (new ProductDefinition (productId, productType));

		m_Controller.FetchAdditionalProducts (newProducts, OnProductsFetched, OnInitializeFailed);
	}



	/// <summary>
	/// Asks the store to restore through the extension kept in OnInitialized; the answer goes to
	/// the caller's callback after it is logged.
	/// </summary>
	public void RestoreTransactions(Action<bool> callback)
	{
		if (IsInitialized ()) {
			m_AppleExtensions.RestoreTransactions (success => {
				OnTransactionsRestored (success);
				callback (success);
			});
		} else {
			Debug.Log ("RestoreTransactions FAIL. Not initialized.");
		}
	}

	private void OnTransactionsRestored(bool success)
	{
		Debug.Log("Transactions restored.");
	}

	private void OnDeferred(Product item)
	{
		Debug.Log ("Purchase deferred: " + item.definition.id);
	}

	/// <summary>
	/// True only after OnInitialized has stored both the controller and the Apple extension.
	/// </summary>
	public bool IsInitialized() {
		return m_Controller != null && m_AppleExtensions != null;
	}

	private void OnProductsFetched() {
		Debug.Log("Added new product!");
	}


	/// <summary>
	/// InitiatePurchase only starts the flow; the result arrives later in ProcessPurchase or
	/// OnPurchaseFailed.
	/// </summary>
	public void BuyProductID(string productId)
	{
		if (IsInitialized()) {
			Product product = m_Controller.products.WithID(productId);
			if (product != null && product.availableToPurchase) {
				Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));
				m_Controller.InitiatePurchase(product);
			}else {
				Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		} else {
			Debug.Log ("BuyProductID FAIL. Not initialized.");
		}
	}

	/// <summary>
	/// Returns the store's formatted price, or string.Empty if the store is not ready or the ID is
	/// unknown.
	/// </summary>
	public string GetLocalPrice(string productID){
		string localPrice = string.Empty;
		if (IsInitialized ()) {
			if (m_Controller.products.WithID (productID) != null) {
				localPrice = m_Controller.products.WithID (productID).metadata.localizedPriceString;
			}
		}
		return localPrice;
	}

}
