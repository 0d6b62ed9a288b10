/*
 * Stores the player's coin balance and running coin totals in PlayerPrefs, behind one instance
 * that persists across scene loads. Callers read the balance through getCurrentCoins and change it
 * only through updateCurrentCoins. That method adds the change to the totals that match the reason
 * and then to the balance. Every read defaults to 0 for a key that has never been written, and
 * each change is saved right away with no caching.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CoinControl : MonoBehaviour
{
    public static CoinControl instance;

    void Awake()
    {
        // The first instance claims the static slot and is kept across scene loads. Any later
        // copy, such as one in a reloaded scene, is destroyed at once, so every caller shares the
        // same object.
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else if (instance != this)
        {
            DestroyImmediate(gameObject);
        }
    }

    private void saveCoins(string key, int coins)
    {
        PlayerPrefs.SetInt(key, coins);
    }

    private int getCoins(string key)
    {
        return PlayerPrefs.GetInt(key, 0);
    }

    private void saveTotalCoins(int totalCoin)
    {
        saveCoins("Total_Coins", totalCoin);
    }
    private void saveTotalBuyCoins(int totalBuyCoin)
    {
        saveCoins("Total_Buy_Coins", totalBuyCoin);
    }
    private void saveTotalUsedCoins(int totalUsedCoin)
    {
        saveCoins("Total_Used_Coins", totalUsedCoin);
    }
    private void saveTotalRewardCoins(int totalRewardCoin)
    {
        saveCoins("Total_Reward_Coins", totalRewardCoin);
    }

    private void saveCurrCoins(int currCoins)
    {
        saveCoins(CoinManager.KEY_COIN, currCoins);
    }

    private int getTotalCoins()
    {
        return getCoins("Total_Coins");
    }

    private int getTotalBuyCoins()
    {
        return getCoins("Total_Buy_Coins");
    }

    private int getTotalRewardCoins()
    {
        return getCoins("Total_Reward_Coins");
    }
    private int getTotalUsedCoins()
    {
        return getCoins("Total_Used_Coins");
    }

    private int getCurrCoins()
    {
        return getCoins(CoinManager.KEY_COIN);
    }

    public int getCurrentCoins()
    {
        return getCurrCoins();
    }

    public void updateCurrentCoins(int coinChange, CoinManager.CoinChange reason, bool isSetUserproperty = true)
    {
        // A zero change returns before anything is written, so no total or balance key is touched.
        if (coinChange == 0)
        {
            return;
        }
        // COIN_BUY and COIN_REWARD both add to Total_Coins and to their own total. COIN_USED adds
        // only to the used total, and NO_REASON updates no total at all. For example, a balance of
        // 50 plus a COIN_BUY of 100 raises Total_Coins and Total_Buy_Coins by 100 each and leaves
        // the balance at 150.
        if (reason == CoinManager.CoinChange.COIN_BUY)
        {

            int coin1 = getTotalCoins() + coinChange;
            int coinbuy = getTotalBuyCoins() + coinChange;
            saveTotalCoins(coin1);
            saveTotalBuyCoins(coinbuy);

            if (PelneVia.pelneVia != null && isSetUserproperty)
            {
            }
        }
        else if (reason == CoinManager.CoinChange.COIN_REWARD)
        {
            int coin1 = getTotalCoins() + coinChange;
            int coinReward = getTotalRewardCoins() + coinChange;
            saveTotalCoins(coin1);
            saveTotalRewardCoins(coinReward);

            if (PelneVia.pelneVia != null && isSetUserproperty)
            {
            }
        }
        else if (reason == CoinManager.CoinChange.COIN_USED)
        {
            // The change is added with whatever sign the caller passes, so the used total moves in
            // the same direction as the balance below.
            int coinUsed = getTotalUsedCoins() + coinChange;
            saveTotalUsedCoins(coinUsed);

            if (PelneVia.pelneVia != null && isSetUserproperty)
            {
            }
        }

        // Every non-zero change reaches the balance, whatever the reason. This is a plain int
        // addition with no clamping, so the balance can go below zero.
        int currCoin = getCurrCoins();
        currCoin += coinChange;
        saveCurrCoins(currCoin);

        if (PelneVia.pelneVia != null && isSetUserproperty)
        {
        }

    }
}
