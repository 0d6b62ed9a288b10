/*
 * Drives one booster button on the level-select and game screens. Counts live in PlayerPrefs under
 * CoinManager.KEYITEM, and a booster unlocks once the highest completed level reaches a threshold
 * read from stored JSON. A click spends one, or opens the buy popup when none are left. In level
 * select a spent booster joins GlobalData.SelectedBoosters and a second click refunds it; in game
 * it goes to BubbleBoard.UseBooster.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BoosterItem : MonoBehaviour
{
    public GameObject activeObject;
    public GameObject lockObject;
    public CoinManager.BoosterType type;
    public Text price, desc, count;
    public GameObject plus, num, tick;
    public Sprite activeSprite;
    public bool isTicked;

    /// <summary>
    /// _4EXTRAL skips the lock check. isLockBooster returns true when the booster is unlocked, so
    /// that branch shows the active object; a booster with no unlock level is shown locked with its
    /// button disabled.
    /// </summary>
    void Start()
    {
        if (type == CoinManager.BoosterType._4EXTRAL)
            return;
        string levelUnlock = getLevelUnlock();
        if (isLockBooster(levelUnlock))
        {
            activeObject.SetActive(true);
            lockObject.SetActive(false);
            SetValues();
        }
        else
        {
            activeObject.SetActive(false);
            lockObject.SetActive(true);
            lockObject.GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// A count above zero shows the number badge; a count of zero shows the plus sign instead.
    /// </summary>
    public void SetValues()
    {
        if (type != CoinManager.BoosterType._4EXTRAL)
        {
            int num = PlayerPrefs.GetInt(CoinManager.KEYITEM[(int)type], 0);
            if (count != null)
                count.text = num.ToString();

            if (num > 0)
            {
                if (this.num != null)
                    this.num.SetActive(true);
                if (plus != null)
                    plus.SetActive(false);
            }
            else if (plus != null)
            {
                this.num.SetActive(false);
                plus.SetActive(true);
            }

            if (price != null)
                price.text = CoinManager.BOOSTER_PRICE[(int)type].ToString();
        }
    }
    /// <summary>
    /// In GameScene, clicks are ignored while a gift is being received, outside play, or when the
    /// board refuses this booster type.
    /// </summary>
    public void OnClickBTN()
    {
        if (SceneManager.GetActiveScene().name == "GameScene" && GameManager.getInstance().isGettingGift)
            return;
        if (SceneManager.GetActiveScene().name == "GameScene" && (!GameManager.getInstance().isOnPlaying() || !BubbleBoard.getInstance().canUseBooster(type)))
        {
            Debug.Log("RRRRR");
            return;
        }


        int num = PlayerPrefs.GetInt(CoinManager.KEYITEM[(int)type], 0);
        // Clicking an already selected booster in level select gives it back instead of spending
        // another.
        if (SceneManager.GetActiveScene().name == "LevelSelect" && isTicked)
        {
            RecoverItem();
        }
        else
        {
            if (num > 0)
            {
                // The count is lowered and saved before the booster is used or selected;
                // RecoverItem later adds it back if the player deselects it.
                num--;
                count.text = num.ToString();
                PlayerPrefs.SetInt(CoinManager.KEYITEM[(int)type], num);

                string screen = string.Empty;
                string level = PlayerPrefUtils.getLastLevelPlay();
                string itemName = CartController.cartcontroller.getItemName(type);

                if (GameManager.getInstance() != null)
                {
                    screen = "in_game";
                }
                else
                {
                    screen = "select_level";
                }

                string[] param = { "screen", "item", "level" };
                string[] value = { screen, itemName, level };
                PelneVia.pelneVia.SendEventWithMoreParam("userd_booster", param, value);

                if (SceneManager.GetActiveScene().name == "LevelSelect")
                {
                    GlobalData.SelectedBoosters.Add(type);
                    isTicked = true;
                    tick.SetActive(true);
                    this.num.SetActive(false);
                    plus.SetActive(false);
                }
                else
                {
                    BubbleBoard.getInstance().UseBooster(type, this);
                }

                // Once the last one is spent and it was not selected, the plus sign returns,
                // except for SUPERAIM.
                if (num <= 0 && plus != null && !isTicked)
                {
                    this.num.SetActive(false);
                    if (type != CoinManager.BoosterType.SUPERAIM)
                        plus.SetActive(true);
                }
            }
            else
            {
                if (CartController.cartcontroller != null)
                    CartController.cartcontroller.ShowBuyBoosterPopup(this);
            }
        }
    }
    /// <summary>
    /// Undoes a level-select spend: adds one back to the saved count, drops the type from the
    /// selection and clears the tick.
    /// </summary>
    public void RecoverItem()
    {
        int num = PlayerPrefs.GetInt(CoinManager.KEYITEM[(int)type], 0);
        num++;
        count.text = num.ToString();
        PlayerPrefs.SetInt(CoinManager.KEYITEM[(int)type], num);
        GlobalData.SelectedBoosters.Remove(type);
        isTicked = false;

        if (tick != null)
            tick.SetActive(false);

        if (num > 0 && plus != null && null != this.num)
        {
            this.num.SetActive(true);
            plus.SetActive(false);
        }
    }

    public void BuyAimBooster( )
    {
        int aimIndex = PlayerPrefUtils.getNumberBuyAimBooster();

        CartController.cartcontroller.BuyAimBooster(aimIndex);
    }

    /// <summary>
    /// With level 5 required, a Max_Level_Complete of 4 gives false and 5 gives true; the default
    /// is 1. An empty or unparsable value gives false, and parse errors are logged.
    /// </summary>
    public bool isLockBooster(string levelUnlock)
    {
        bool res = false;

        if (string.IsNullOrEmpty(levelUnlock))
        {
            return false;
        }
        try
        {
            int currentLevel = PlayerPrefUtils.getIntValue("Max_Level_Complete", 1);

            int unlockLevel = int.Parse(levelUnlock);

            if (currentLevel >= unlockLevel)
            {
                res = true;
            }
            
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        return res;
    }

    /// <summary>
    /// Reads this type's unlock level from a JSON object keyed by booster name, such as
    /// {"lava":"5"} giving "5"; missing data, an unmapped type or a missing key all give an empty
    /// string.
    /// </summary>
    private string getLevelUnlock()
    {
        string res = string.Empty;

        string serverData = PlayerPrefUtils.getUnlockFunctionBooster();
        if (string.IsNullOrEmpty(serverData))
        {
            return string.Empty;
        }

        try
        {
            string key = getBoosterNameBaseType(type);
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            var dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(serverData);

            res = dic[key].ToString();
        }
        catch (Exception)
        {
        }
        return res;
    }

    /// <summary>
    /// Types not listed here, such as SUPERAIM, get an empty name, so Start shows them locked.
    /// </summary>
    private string getBoosterNameBaseType(CoinManager.BoosterType _type)
    {
        string res = string.Empty;

        if (_type == CoinManager.BoosterType.LAVA)
        {
            res = "lava";
        }
        else if (_type == CoinManager.BoosterType.FAIRY)
        {
            res = "fairy";
        }
        else if (_type == CoinManager.BoosterType.RAINBOW)
        {
            res = "rainbow";
        }
        else if (_type == CoinManager.BoosterType._10EXTRAL)
        {
            res = "10_extra_bubble";
        }
        else if (_type == CoinManager.BoosterType.FIREBUBBLE)
        {
            res = "fire";
        }
        
        return res;
    }
}
