/*
 * Reads and credits the player's coin balance through CoinControl and keeps the cart's coin
 * display in step after a credit. It runs as a singleton that survives scene loads: the first
 * instance to wake becomes Instance, and later copies are destroyed at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CurrencyManager : MonoBehaviour
{
	public static CurrencyManager Instance;
	public int currencyLimit;

	void Awake()
	{
		if (Instance == null) {
			Instance = this;
			GameObject.DontDestroyOnLoad (this.gameObject);
		} else {
			GameObject.DestroyImmediate (this.gameObject);
		}
	}

	public int CheckBalance(){
		int balance = CoinControl.instance.getCurrentCoins ();
		return balance;
	}

	/// <summary>
	/// The balance is capped at currencyLimit before the cart display gets it. For example, with
	/// 900 coins, a credit of 200 and a limit of 1000, the cart shows 1000.
	/// </summary>
	public void Credit(int amount){
		int balance = CoinControl.instance.getCurrentCoins ();
		balance += amount;
		if (balance > currencyLimit) {
			balance = currencyLimit;
		}


		CoinControl.instance.updateCurrentCoins (amount, CoinManager.CoinChange.COIN_BUY, 
			true);
		if (CartController.cartcontroller != null) {
			CartController.cartcontroller.UpdateCoinNumber(balance);
		}
	}

	private void Dedit(int amount){
		int balance = CoinControl.instance.getCurrentCoins ();
		balance -= amount;
		PlayerPrefs.SetInt ("Coin", balance);
	}

	public bool IsSufficient(int amount) {
		int balance = CoinControl.instance.getCurrentCoins ();
		return balance >= amount;
	}


	
}
