/*
 * Refreshes every shop item button when the coin screen starts, and again after transactions are
 * cleared or a restore reports back. Clear and restore requests go to IAPController.Instance, and
 * onTransactionsRestored refreshes the items whether or not the restore succeeded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Purchasing;


public class GetCoinHandler : MonoBehaviour, IPurchaseListener
{
	/// <summary>
	/// Every entry must be non-null, because each one is asked to redraw itself in turn.
	/// </summary>
	public List<ItemButtonController> itemButtonList;

	void Start()
	{
		UpdateShopItems();
	}

	private void UpdateUI()
	{	
	}

	private void UpdateShopItems()
	{
		foreach (var item in itemButtonList)
		{
			item.UpdateDisplay();
		}
	}

	private void PurchaseItem(string id)
	{
	}


	public void onTransactionsRestored(bool success) {
		if (success) {
			UpdateUI ();
			UpdateShopItems ();
		} else {
			// control something went wrong with restoring tranactions
			UpdateShopItems();
		}
	}

	public void Button_UseGold (int amount)
	{	
		UpdateUI ();
	}

	public void Button_ClearTransactions()
	{		
		IAPController.Instance.ClearTransactions();
		UpdateUI();
		UpdateShopItems();
	}

	public void Button_RestoreTransactions()
	{
		IAPController.Instance.RestoreTransactions (this);
	}

	public void Button_ReloadLevel()
	{
		// Loads the scene at build index 0.
		SceneManager.LoadScene(0);
	}
}
