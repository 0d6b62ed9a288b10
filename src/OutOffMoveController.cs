/*
 * Drives the out-of-moves popup shown when a level is lost. ShowAddExtraBubblePopup picks an offer
 * (coin price, video option and gift list) from stored configuration, by level and by how many
 * times this controller has been opened, then fills the gift slots and animates the panels in. The
 * offer is kept in oOMdata and is read again by the coin purchase, the close-after-purchase
 * animation and the reward grant, so ShowAddExtraBubblePopup must run before any of those.
 * GetGiftSucessfull plays the purchased-gift panel and then credits each gift to player prefs,
 * lives, ads or the board. The sale-off panel is filled from OutOffMoveSaleOffManager once its
 * image has downloaded.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OutOffMoveController : MonoBehaviour {
	public static OutOffMoveController instance;
	/// <summary>
	/// Icons are indexed by SetGiftIcon's type id, from 0 to 8, so this array needs at least nine
	/// entries in that order.
	/// </summary>
	public Sprite[] giftIconSprs;
	public Text txtPrice;
	public GameObject popup, popup2;
	public GameObject bg;
	public GameObject StorePopup;
	public GameObject girl;
	public GameObject video;
	public GameObject gift1, gift2;
	public GameObject currCoin;
	public GameObject giftBuyed;
	public Text numGift1, numGift2;
	public Image imgGift1, imgGift2;
	/// <summary>
	/// Holds the offer chosen by the last ShowAddExtraBubblePopup call. It is null until that
	/// method first runs and creates it.
	/// </summary>
	private OutOffMoveData oOMdata;
	public Text numGiftBuyed1, numGiftBuyed2;
	public Text nameBuyed2, nameBuyed1;
	public Image imgGiftBuyed1, imgGiftBuy2;
	public GameObject plusBuyed;
	public GameObject giftBuyed2, giftBuyed1;
	public GameObject saleoffPopup;
	public Image saleOffImage;
	public Text saleOffBtnTxt;
	
	/// <summary>
	/// Counts popup openings, minus refunds for coin purchases the player could not afford. It is
	/// the "numbers" key that picks the offer tier: 1 on the first loss, 2 on the second.
	/// </summary>
	private int countlose = 0;

	// Use this for initialization
	void Start () {
		instance = this;
		// Fills or hides the sale-off panel at once. ShowAddExtraBubblePopup runs this again after
		// its animation, because canShowSaleOff stays false until the image download ends.
		InitSaleOffUI();
	}

	public void CloseAddExtraBubble(){
		#region
		// Shrinks the coin counter first and then the popup. Only when both tweens end does it
		// hide the popup and background and mark the level as really failed.
		currCoin.transform.DOScale(new Vector3(0.0f, 0.0f, 0.0f), 0.4f).SetEase(Ease.InBack).OnComplete( () => {
			popup.transform.DOScale(new Vector3 (0.0f, 0.0f, 0.0f), 0.4f)
				.SetEase (Ease.InBack).OnComplete (() => {
				popup.SetActive(false);
				bg.SetActive(false);
				GameManager.isReallyFailed = true;
			});
		});
		#endregion
	}

	/// <summary>
	/// Fills one or two purchased-gift slots from oOMdata, then chains tweens: hide the coin
	/// counter, keep the popup at full size, hide the offer and sale-off panels, pop the purchased
	/// panel in, hold it for a second, then shrink and hide everything. It reads lstGift[0], so the
	/// offer needs at least one gift.
	/// </summary>
	public void CloseAddExtraBubbleWhenBuyed(){
		#region 
		//data
		GiftData itemData = oOMdata.lstGift[0];
		SetGiftBuyedData(itemData, imgGiftBuyed1, numGiftBuyed1, nameBuyed1);

		if (oOMdata.lstGift.Count > 1) {
			giftBuyed1.SetActive(true);
			giftBuyed2.SetActive(true);
			plusBuyed.SetActive(true);
			SetGiftBuyedData(oOMdata.lstGift[1], imgGiftBuy2, numGiftBuyed2, nameBuyed2);
		} else {
			plusBuyed.SetActive(false);
			giftBuyed2.SetActive(false);
		}
		
		// The panel starts at zero scale so the later OutBack tween grows it into view.
		giftBuyed.transform.localScale = Vector3.zero;
		giftBuyed.SetActive(true);
		currCoin.transform.DOScale(new Vector3(0.0f, 0.0f, 0.0f), 0.4f).SetEase(Ease.InBack).OnComplete( () => {
			popup.transform.DOScale(new Vector3 (1.0f, 1.0f, 1.0f), 0.4f).SetEase (Ease.InBack).OnComplete (() => {
				popup2.SetActive(false);
				saleoffPopup.SetActive(false);
				giftBuyed.transform.DOScale(new Vector3(1, 1 ,1) , 0.4f).SetEase(Ease.OutBack).OnComplete(()=>{
					
					// LeanTween's delayed call keeps the purchased panel on screen for one second
					// before the closing tween starts.
					LeanTween.delayedCall(1.0f, () =>{
						popup.transform.DOScale(new Vector3 (0.0f, 0.0f, 0.0f), 0.4f).SetEase (Ease.InBack).OnComplete (() => {
							giftBuyed.SetActive(false);
							popup.SetActive(false);
							bg.SetActive(false);
						});
					});
				});
			});
		});
		#endregion
	}
	
	public void PurChaseSaleOffItem(){
		// With no connection the purchase is not attempted and nothing is shown to the player.
		if (!PelneVia.pelneVia.IsInternetConnection()) {
			return;
		} else {
			OutOffMoveSaleOffManager.instance.PurchaseSaleOffItem();
		}
	}
	
	/// <summary>
	/// Builds a sprite that covers the whole downloaded texture with a centred pivot. The button
	/// shows the store's localized price when the IAP controller returns one; otherwise it shows
	/// the configured price plus a dollar sign, so price "1.99" gives "Only 1.99$".
	/// </summary>
	public void InitSaleOffUI () {
		if (OutOffMoveSaleOffManager.instance.canShowSaleOff()) {
			// Load image
			Sprite sprite = Sprite.Create(OutOffMoveSaleOffManager.instance.image, new Rect(0, 0,
				OutOffMoveSaleOffManager.instance.image.width,
				OutOffMoveSaleOffManager.instance.image.height), new Vector2(0.5f, 0.5f));
			saleOffImage.sprite = sprite;

			if (IAPController.Instance != null && !string.IsNullOrEmpty(IAPController.Instance.GetLocalPrice(OutOffMoveSaleOffManager.instance.saleOffData.productId))) {
				saleOffBtnTxt.text = "Only " + IAPController.Instance.GetLocalPrice(OutOffMoveSaleOffManager.instance.saleOffData.productId);
			} else {
				saleOffBtnTxt.text = "Only " + OutOffMoveSaleOffManager.instance.saleOffData.price + "$";
			}
			
			saleoffPopup.SetActive(true);
		} else {
			saleoffPopup.SetActive(false);
		}
	}

	public void ShowAddExtraBubblePopup () {
		// The counter is incremented before the lookup, so the first loss asks the configuration
		// for entry 1.
		countlose++;
		
		if(oOMdata == null){
			oOMdata = new OutOffMoveData();
		}

		var dataOOM = PlayerPrefUtils.getOutOffMoveData();
		bool result = oOMdata.getOutOffMoveForNumber (dataOOM, GlobalData.GetCurrentLevel (), countlose);

		// getOutOffMoveForNumber returns false only when parsing throws. The built-in table is
		// therefore used only when the stored data cannot be read.
		if(!result){
			oOMdata.getDefaultData(GlobalData.GetCurrentLevel (), countlose);
		}
		
		//data
		GiftData itemData = oOMdata.lstGift[0];
		SetGiftData(itemData, imgGift1, numGift1);
		
		if (oOMdata.lstGift.Count > 1) {
			gift2.SetActive(true);
			SetGiftData(oOMdata.lstGift[1], imgGift2, numGift2);
		} else {
			gift2.SetActive(false);
		}
		
		
		txtPrice.text = oOMdata.coin.ToString();
		
		// The video option needs both a configured value above zero and an available ad; otherwise
		// the girl graphic takes its place.
		if (oOMdata.video > 0 && VideoController.instance.isVideoAvailable()) {
			video.SetActive(true);
			girl.SetActive(false);
		} else {
			video.SetActive(false);
			girl.SetActive(true);
		}
		
		bg.SetActive(true);
		StorePopup.SetActive(false);
		
		popup.transform.localScale = Vector3.one;
		popup2.SetActive(false);
		popup.SetActive(true);
		// The sale-off and coin panels start at zero scale. popup2 stays hidden until the coin
		// counter has grown in, and then the sale-off panel scales in only if its image is ready.
		saleoffPopup.transform.localScale = Vector3.zero;
		currCoin.transform.localScale = Vector3.zero;
		currCoin.transform.DOScale(new Vector3(1, 1, 1), 0.4f).SetEase(Ease.OutBack).OnComplete(()=>{
			popup2.SetActive(true);
			
			if (OutOffMoveSaleOffManager.instance.canShowSaleOff()) {
				InitSaleOffUI();
				saleoffPopup.transform.DOScale(new Vector3(1, 1, 1), 0.4f).SetEase(Ease.OutBack);
			}
		});
	}

	public void SetGiftData (GiftData giftData, Image imgGift, Text txtGift) {
		SetGiftIcon(imgGift, giftData.giftType);
		SetGiftNumber(giftData.giftType, giftData.giftNumber, txtGift);
	}

	public void SetGiftBuyedData (GiftData giftData, Image imgGift, Text txtGift, Text name) {
		SetGiftIcon(imgGift, giftData.giftType);
		name.text = getNameBooster(giftData.giftType);
		SetGiftNumber(giftData.giftType, giftData.giftNumber, txtGift);
	}

	/// <summary>
	/// Returns the display name for a reward type. Both extra bubble types share one name, and
	/// unknown or empty types read as Coin.
	/// </summary>
	public string getNameBooster(string reward =""){
		string result = string.Empty;
		switch (reward)
		{
			case "coin" :
				result = "Coin";
				break;
			case "rainbow" :
				result = "Rainbow";
				break;
			case "fire" :
				result = "Fireball";
				break;
			case "10_extra_bubble":
			case "extra_bubble":
				result = "Extra Bubble";
				break;
			case "lava" : 
				result = "Lava";
				break;
			case "fairy":
				result = "Fairy";
				break;
			case "heart" : 
				result = "Unlimited Heart";
				break;
			case "remove_ad" : 
				result = "Remove Ads";
				break;
			case "extend_heart" :
				result = "Extend Heart";
				break;
			default:
				result = "Coin";
				break;
		}
		return result;
	}

	/// <summary>
	/// remove_ad and extend_heart show no amount. heart shows "+" plus the formatted seconds when
	/// the number is positive, and "All time" when it is zero or less. Any other type shows a
	/// count, so 5 gives "x5".
	/// </summary>
	public void SetGiftNumber(string giftType, int giftNumber, Text txtNumber) {
		if (giftType.Equals("remove_ad") || giftType.Equals("extend_heart")) {
			txtNumber.text = string.Empty;
		} else if (giftType.Equals("heart")) {
			if (giftNumber > 0) {
				txtNumber.text = "+" + LivesManager.instance.SecondsToTimeFormatter(giftNumber);
			} else {
				txtNumber.text = "All time";
			}
		} else {
			txtNumber.text = "x" + giftNumber;
		}
	}
	
	/// <summary>
	/// Maps the reward type to an icon index; unknown or empty types fall back to the coin icon at
	/// 0. A null image is skipped without error.
	/// </summary>
	public void SetGiftIcon (Image iconImg, string reward = "") {
		int giftTypeId = 0;
		switch (reward)
		{
		case "coin" :
			giftTypeId = 0;
			break;
		case "rainbow" :
			giftTypeId = 1;
			break;
		case "fire" :
			giftTypeId = 2;
			break;
		case "10_extra_bubble":
		case "extra_bubble":
			giftTypeId = 3;
			break;
		case "lava" : 
			giftTypeId = 4;
			break;
		case "fairy":
			giftTypeId = 5;
			break;
		case "heart" : 
			giftTypeId = 6;
			break;
		case "remove_ad" : 
			giftTypeId = 7;
			break;
		case "extend_heart" :
			giftTypeId = 8;
			break;
		default:
			giftTypeId = 0;
			break;
		}
		
		if (iconImg != null) {
			iconImg.sprite = giftIconSprs[giftTypeId];
		}
	}
	
	/// <summary>
	/// The coin price comes from the current offer. When the player has fewer coins than that,
	/// countlose steps back, never below 0, so the next popup increments it again and offers the
	/// same tier. The analytics event and the BuyItem call still run in both cases.
	/// </summary>
	public void BuyExtraMoveBuyCoin(BoosterItem item) { 
		int currentCoins = CoinControl.instance.getCurrentCoins();
		
		if (currentCoins < oOMdata.coin)
		{
			countlose = countlose - 1;
			if (countlose < 0) {
				countlose = 0;
			}
		}
		
		string[] param_keys = {"level", "action"};
		string[] param_values = {GlobalData.GetCurrentLevel2(), "by_coin_end_game"};
		PelneVia.pelneVia.SendEventWithMoreParam("extra_move", param_keys, param_values);
		CartController.cartcontroller.BuyItem(item, CoinManager.BoosterCombo.None, oOMdata.coin);
	}

	/// <summary>
	/// Plays the purchased-gift animation before crediting anything. It then grants every gift in
	/// the current offer and refreshes the board's booster counts, returning early when there is no
	/// offer or no gifts.
	/// </summary>
	public void GetGiftSucessfull() {
		CloseAddExtraBubbleWhenBuyed();

		if(oOMdata == null || oOMdata.lstGift == null || oOMdata.lstGift.Count <= 0){
			return;
		}
		
		foreach (GiftData itemData in oOMdata.lstGift) {
			GetGiftSucessfull(itemData.giftType, itemData.giftNumber);
		}
		
		if (BubbleBoard.getInstance() != null) {
			BubbleBoard.getInstance().UpdateBoosterItem();
		}
	}

	/// <summary>
	/// Credits one reward by its type. Booster types add rewardNumber to a PlayerPrefs counter
	/// keyed by a CoinManager.KEYITEM slot, so 3 fire added to a stored 2 leaves 5.
	/// </summary>
	public float GetGiftSucessfull(string rewardType, int rewardNumber, bool showClaimCoinPopup = false) {
		float coinNumber = 0;
		int ritemnumber= 0;
		switch (rewardType)
		{
			case "coin":
				PelneVia.pelneVia.AddCoin(rewardNumber, false);
				break;
			case "10_extra_bubble":
				ritemnumber = PlayerPrefs.GetInt(CoinManager.KEYITEM[4],0);
				ritemnumber +=rewardNumber;
				PlayerPrefs.SetInt(CoinManager.KEYITEM[4],ritemnumber);
				break;
			case "extra_bubble" :
				if (BubbleBoard.getInstance() != null) {
					// Adds rewardNumber - 1 bubbles straight to the running board, so 5 gives 4.
					// It does nothing when no board exists.
					BubbleBoard.getInstance().AddFinalExtralBubble(rewardNumber - 1);
				}
				break;
			case "fairy":
				ritemnumber = PlayerPrefs.GetInt(CoinManager.KEYITEM[5],0);
				ritemnumber +=rewardNumber;
				PlayerPrefs.SetInt(CoinManager.KEYITEM[5],ritemnumber);
				break;
			case "fire":
				ritemnumber = PlayerPrefs.GetInt(CoinManager.KEYITEM[6],0);
				ritemnumber += rewardNumber;
				PlayerPrefs.SetInt(CoinManager.KEYITEM[6],ritemnumber);
				break;
			case "lava":
				ritemnumber = PlayerPrefs.GetInt(CoinManager.KEYITEM[3],0);
				ritemnumber +=rewardNumber;
				PlayerPrefs.SetInt(CoinManager.KEYITEM[3],ritemnumber);
				break;
			case "rainbow" : 
				ritemnumber = PlayerPrefs.GetInt(CoinManager.KEYITEM[0],0);
				ritemnumber +=rewardNumber;
				PlayerPrefs.SetInt(CoinManager.KEYITEM[0],ritemnumber);
				break;
			case "heart" : 
				// A positive number is a duration passed to LivesManager. Zero or less means lives
				// stay unlimited for good: it is passed as int.MaxValue and also flagged through
				// PelneVia.
				if (rewardNumber > 0) {
					LivesManager.instance.GetUnlimitedLives(rewardNumber);
				} else {
					LivesManager.instance.GetUnlimitedLives(int.MaxValue);

					PelneVia.pelneVia.SetUnlimitedLivesAllTime();
				}
				break;
			case "remove_ad":
				int idAdsRemoved = PlayerPrefs.GetInt("Purchased", 0);
				// Only the first grant sets the Purchased flag and hides the banner; later grants
				// change nothing.
				if (idAdsRemoved == 0){
					PlayerPrefs.SetInt("Purchased", 1);
					VgAds.instance.HideBanner();
				}
				break;
			case "extend_heart":
				// GetExtraLifeSlot(2) is called, and the expansion recorded, only when
				// LivesManager allows another slot; otherwise the reward is dropped.
				if (LivesManager.instance.CanGetExtraLifeSlot()) {
					LivesManager.instance.GetExtraLifeSlot(2);

					PelneVia.pelneVia.SetExpandHeart();
				}
				break;
			default:
				break;
		}
		return coinNumber;
	}
}
