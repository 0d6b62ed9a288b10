/*
 * Shows the store's localized price for one heart package, and on purchase logs a prepare event
 * before asking IAPController to buy itemID.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyHeartItemController : MonoBehaviour {
	public string itemID;
	public Text priceTxt;

	public void Start() {
		// When the store has no price for itemID yet, the text keeps its prefab value.
		if(IAPController.Instance != null && !string.IsNullOrEmpty(IAPController.Instance.GetLocalPrice(itemID))) {
			priceTxt.text = IAPController.Instance.GetLocalPrice(itemID);
		}
	}

	public void Purchase() {
        if (!PelneVia.pelneVia.IsInternetConnection())
            return;
		if(PelneVia.pelneVia != null) {
			PelneVia.pelneVia.SendEvent("Life_IAP_Prepare", "Package", itemID);
		}
		IAPController.Instance.PurchaseItem (itemID);
	}

	
}
