/*
 * Keeps one sale-off manager alive across scenes. It loads the offer for the current level,
 * downloads the offer's image and registers its product with the IAP store. Levels at or below
 * Max_Level_Complete are skipped, and canShowSaleOff is true only when that check passes and the
 * image has arrived. After a successful purchase it closes the out-of-moves popup and hands the
 * sale-off gifts to GiftManager.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;

public class OutOffMoveSaleOffManager : MonoBehaviour
{
	public static OutOffMoveSaleOffManager instance;

	//OutOffMoveSaleOffData
	public OutOffMoveSaleOffData saleOffData = new OutOffMoveSaleOffData();

	/// <summary>
	/// Set by the image download callback, and reset at the start of every InitSaleOffData call.
	/// </summary>
	private bool isDownloaded { get; set;}

	public Texture2D image { get; set;}

	void Awake () {
		// The first instance survives scene loads; any later copy destroys itself immediately.
		if (OutOffMoveSaleOffManager.instance == null) {
			DontDestroyOnLoad (this.gameObject);
			instance = this;
		} else if (OutOffMoveSaleOffManager.instance != this) {
			DestroyImmediate(this.gameObject);
		}
	}
	
	public void InitSaleOffData () {
		try {
			this.isDownloaded = false;
			// Replaying a level at or below the highest completed one shows no sale-off. With 10
			// completed, level 10 returns here and level 11 continues.
			int currentLevelSwitch = PlayerPrefs.GetInt("Max_Level_Complete");
			if(GlobalData.GetCurrentLevel() <= currentLevelSwitch)
				return;
			
			var saleOffDataTmp = PlayerPrefUtils.getOutOffMoveSaleOffData();
			// A fresh instance on each call keeps fields from a previous level's offer out of this
			// one.
			this.saleOffData = new OutOffMoveSaleOffData();
			bool result = this.saleOffData.getOutOffSaleOff (saleOffDataTmp, GlobalData.GetCurrentLevel ());
			if(!result) {
				return;
			}
			
			//Load AssetImage
			StartCoroutine(DownloadImageUtils.Instance.LoadImageFromURL( this.saleOffData.image, SetSaleOffImage, string.Empty));
			
			StartCoroutine(this.AddSaleOffProduct());
		} catch (System.Exception ex) {
			Debug.Log("==============================================OutOffMoveSaleOffManager.InitSaleOffData:" +  ex.Message);
		}
	}

	private IEnumerator AddSaleOffProduct () {
		if (IAPController.Instance == null) {
			yield break;
		}

		// Waits frame by frame until the store reports that it is initialized, then adds the
		// product.
		while(!IAPController.Instance.IsStoreInited()) {
			yield return null;
		}

		IAPController.Instance.AddNewProduct(this.saleOffData.productId, this.saleOffData.productType);
	}

	private void SetSaleOffImage (WWW www)
	{
		this.image = www.texture;

		this.isDownloaded = true;
	}
	
	public bool canShowSaleOff () {
		int currentLevelSwitch = PlayerPrefs.GetInt("Max_Level_Complete");
		if(GlobalData.GetCurrentLevel() <= currentLevelSwitch) {
			return false;
		}
		return this.isDownloaded;
	}
	
	public void PurchaseSaleOffItem () {
		IAPController.Instance.PurchaseItem(this.saleOffData.productId);
	}

	/// <summary>
	/// CloseAddExtraBubble also marks the level as really failed. The gift-opening sequence then
	/// runs as a coroutine on GiftManager's instance, using the sale-off gift list.
	/// </summary>
	public void OnPurchaseSaleOffSuccessful() {
		OutOffMoveController.instance.CloseAddExtraBubble();

		GiftManager.instance.StartCoroutine(GiftManager.instance.StartGetGiftsProcess
		                                     (CartController.cartcontroller.giftBg,
		 CartController.cartcontroller.tapToOpenImg,
		                                      this.saleOffData.lstGift, false));

		if (BubbleBoard.getInstance() != null) {
			BubbleBoard.getInstance().UpdateBoosterItem();
		}
	}
}
