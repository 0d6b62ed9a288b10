/*
 * Shop button that starts a purchase of its itemID through IAPController when online, and copies
 * the local price into its label when it is enabled or refreshed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemButtonController : MonoBehaviour {

	public Text textItemName;
	public Text textItemPrice;
	public string itemID;
	public int coins;
	
	public void Purchase(){

		if (!PelneVia.pelneVia.IsInternetConnection ()) {
			return;
		}
		Debug.Log ("ItemButtonController : Purchase");

		IAPController.Instance.PurchaseItem (itemID);
	}

	public void UpdateDisplay(){
		if (IAPController.Instance != null && 
			!string.IsNullOrEmpty(IAPController.Instance.GetLocalPrice (itemID))) {
			textItemPrice.text = IAPController.Instance.GetLocalPrice (itemID);
		}
	}

	void OnEnable(){
		if (IAPController.Instance != null && 
			!string.IsNullOrEmpty(IAPController.Instance.GetLocalPrice (itemID))) {
			textItemPrice.text = IAPController.Instance.GetLocalPrice (itemID);
		}
	}

}
