/*
 * Holds one sale-off store offer for a level (product id and type, price text, image URL and
 * gifts), parsed from a JSON "data" list of groups keyed by a comma list of "levels". Unlike the
 * out-of-moves table there is no default level. Each matching group overwrites the fields, so the
 * last match wins. The offer counts as valid only when product id, image and price are non-empty
 * and there is at least one gift.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class OutOffMoveSaleOffData : object
{
	public OutOffMoveSaleOffData(){}
	
	public OutOffMoveSaleOffData(int _level, List<GiftData> _lstGift, string _productId, string _productType, string _image, string _price) {
		this.level = _level;
		this.productId = _productId;
        this.productType = _productType;
		this.image = _image;
		this.price = _price;
		this.lstGift = _lstGift;
	}

	public int level
	{
		get; set;
	}
	
	public string productId
	{
		get; set;
	}

    public string productType
    {
        get; set;
    }

	public string image
	{
		get; set;
	}
	
	public string price
	{
		get; set;
	}

	public List<GiftData> lstGift
	{
		get; set;
	}

	/// <summary>
	/// Empty input returns false at once. A missing key or bad cast throws, is logged and returns
	/// false. The level is stored before parsing, so it stays set even when parsing fails.
	/// </summary>
	public bool getOutOffSaleOff (string saleOffData, int _level) {
		if (string.IsNullOrEmpty (saleOffData)) {
			return false;
		}

		try {
			this.level = _level;
			Dictionary<string, object> dictData = Json.Deserialize (saleOffData) as Dictionary<string, object>;

			List<object> data = (List<object>)dictData ["data"];
			foreach (Dictionary<string, object> group in data) {
				string levels = group ["levels"].ToString ();
				if (!hasLevel (this.level.ToString (), levels)) {
					continue;
				}
				this.productId = group ["product_id"].ToString ();
				this.productType = group ["product_type"].ToString ();
				this.price = group ["price"].ToString ();
				this.image = group ["image"].ToString ();

				List<object> gifts = group ["gifts"] as List<object>;
				this.lstGift = getGiftList (gifts);
			}
		} catch(System.Exception ex) {
			Debug.Log (ex.Message);
			return false;
		}

		// This check also rejects the result when no group matched on a fresh instance, because
		// the fields then stay null.
		if (string.IsNullOrEmpty(this.productId) || string.IsNullOrEmpty(this.image) || string.IsNullOrEmpty(this.price)
			|| this.lstGift == null || this.lstGift.Count <= 0) {
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Uses the same exact, untrimmed comma-list match as OutOffMoveData.
	/// </summary>
	private bool hasLevel (string level, string levelList) {
		string[] arr = levelList.Split (new char[]{ ',' });
		foreach (string item in arr) {
			if (level.Equals (item)) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Logs every field and gift. It walks lstGift without a null check, so it needs a parsed
	/// offer.
	/// </summary>
	private void showOut () {
		Debug.Log("=======================================level:" + this.level);
		Debug.Log("=======================================productId:" + this.productId);
        Debug.Log("=======================================productType:" + this.productType);
		Debug.Log("=======================================image:" + this.image);
		Debug.Log("=======================================price:" + this.price);
		foreach (GiftData gift in this.lstGift) {
			Debug.Log("=======================================giftType:" + gift.giftType);
			Debug.Log("=======================================giftNumber:" + gift.giftNumber);
		}
	}
	
	/// <summary>
	/// Returns null for a missing or empty list. A bad entry stops parsing, and earlier gifts are
	/// kept.
	/// </summary>
	private List<GiftData> getGiftList (List<object> data) {
		if (data == null || data.Count <= 0) {
			return null;
		}
		
		List<GiftData> lst = new List<GiftData>();
		try {
			foreach (Dictionary<string, object> gift in data) {
				string rType = gift ["type"].ToString ();
				int rNumber = int.Parse (gift ["number"].ToString ());
				
				GiftData giftData = new GiftData (string.Empty, rType, rNumber);
				lst.Add (giftData);
			}
		} catch (System.Exception ex) {
			Debug.Log ("======================getGiftList:" + ex.Message);
		}
		return lst;
	}
}
