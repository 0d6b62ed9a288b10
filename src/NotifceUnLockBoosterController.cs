/*
 * Announces a booster the first time the player's progress reaches that booster's unlock level.
 * checkUnlockBooster compares the unlock config with the max completed level and a saved JSON
 * record of the notices already shown. The first booster that qualifies fills the popup's title
 * and sprite, and its flag is set in memory. OpenNotice then shows the popup and writes that
 * in-memory record back to PlayerPrefs. The check must run before OpenNotice, or the flag is not
 * saved.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using DG.Tweening;
using UnityEngine.UI;

public class NotifceUnLockBoosterController : MonoBehaviour
{
    public bool isOpening = false;
    public Sprite spriteLava, spriteFire, spriteRainbow, sprite10Extra, spriteFairy;
    public GameObject unlocklBooster;
    public Text title;
    public Image boosterUnlocked;
    public GameObject background;

    /// <summary>
    /// Holds the shown-notice flags between checkUnlockBooster, which loads and updates it, and
    /// OpenNotice, which saves it.
    /// </summary>
    UnlockBoosterNotice unlockBoosterNotice = new UnlockBoosterNotice();

    public void OpenNotice()
    {
        if (isOpening)
        {
            return;
        }
        unlocklBooster.SetActive(true);
        background.SetActive(true);
        gameObject.SetActive(true);
        isOpening = true;
        unlocklBooster.transform.localScale = Vector3.zero;
        unlocklBooster.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack);

        var jsonUnlockBooster = JsonUtility.ToJson(unlockBoosterNotice);

        var noticeStr = PlayerPrefUtils.getStringValue("unlock_booster_notice", "{\"lava\":0,\"fairy\":0,\"rainbow\":0,\"extra_bubble_10\":0,\"fire\":0}");

        // Saves the record as updated by the last check, so the booster shown now is not announced
        // again.
        PlayerPrefUtils.setStringValue("unlock_booster_notice", jsonUnlockBooster);
    }

    /// <summary>
    /// There is no repeat guard. isOpening is cleared only when the tween completes, so OpenNotice
    /// stays blocked until then.
    /// </summary>
    public void ClosePopup()
    {
        unlocklBooster.transform.DOScale(0f, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            isOpening = false;
            gameObject.SetActive(false);
            background.SetActive(false);
            unlocklBooster.SetActive(false);
            isOpening = false;
        });
    }

    /// <summary>
    /// Checks in a fixed order: lava, rainbow, fairy, fire, then 10 extra bubbles, and stops at the
    /// first one that qualifies. At most one notice shows per call.
    /// </summary>
    public bool checkUnlockBooster()
    {
        var isShow = false;
        try
        {
            var boosters = PlayerPrefUtils.getUnlockFunctionBooster();
            var unlock_booster_notice = PlayerPrefUtils.getStringValue("unlock_booster_notice", "{\"lava\":0,\"fairy\":0,\"rainbow\":0,\"extra_bubble_10\":0,\"fire\":0}");
            var data = Json.Deserialize(boosters) as Dictionary<string, object>;
            // A malformed saved record throws here and is caught below, and the method then
            // returns false.
            unlockBoosterNotice = JsonUtility.FromJson<UnlockBoosterNotice>(unlock_booster_notice);
           


            // Defaults to 1 when no level has been recorded, so only boosters that unlock at level
            // 1 or below can qualify.
            int maxLevelIDComplete = PlayerPrefUtils.getIntValue("Max_Level_Complete", 1);
            if (checkUnlockBooster("lava", maxLevelIDComplete, data, unlockBoosterNotice))
            {
                title.text = "Lava Booster";
                boosterUnlocked.sprite = spriteLava;
                unlockBoosterNotice.lava = 1;
                return true;
            }
            if (checkUnlockBooster("rainbow", maxLevelIDComplete, data, unlockBoosterNotice))
            {
                title.text = "Rainbow Booster";
                boosterUnlocked.sprite = spriteRainbow;
                unlockBoosterNotice.rainbow = 1;
                return true;
            }
            if (checkUnlockBooster("fairy", maxLevelIDComplete, data, unlockBoosterNotice))
            {
                title.text = "Fairy Booster";
                boosterUnlocked.sprite = spriteFairy;
                unlockBoosterNotice.fairy = 1;
                return true;
            }
            if (checkUnlockBooster("fire", maxLevelIDComplete, data, unlockBoosterNotice))
            {
                title.text = "FireBall Booster";
                boosterUnlocked.sprite = spriteFire;
                unlockBoosterNotice.fire = 1;
                return true;
            }

            // The config key here is "10_extra_bubble", while the stored flag field is
            // extra_bubble_10.
            if (checkUnlockBooster("10_extra_bubble", maxLevelIDComplete, data, unlockBoosterNotice))
            {
                title.text = "10 Extra Booster";
                boosterUnlocked.sprite = sprite10Extra;
                unlockBoosterNotice.extra_bubble_10 = 1;
                return true;
            }
            return isShow;
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
        return isShow;
        
    }

    /// <summary>
    /// A booster qualifies when its unlock level is at or below maxLevelComplete and its flag is 0
    /// or less. For example, with lava unlocking at 5, max level 12 and lava flag 0, this returns
    /// true; once the flag is 1, it returns false.
    /// </summary>
    bool checkUnlockBooster(string boosterName, int maxLevelComplete, Dictionary<string, object> data, UnlockBoosterNotice unlockBoosterNotice)
    {
        var isShow = false;
        try
        {
            // A key missing from the config throws here. The exception is logged and the booster
            // counts as not unlocked.
            var levelUnlock = int.Parse(data[boosterName].ToString());
            if (levelUnlock > maxLevelComplete)
            {
                return false;
            }
            if (boosterName.Equals("lava") && unlockBoosterNotice.lava <= 0)
            {
                return true;
            }
            if (boosterName.Equals("fairy") && unlockBoosterNotice.fairy <= 0)
            {
                return true;
            }
            if (boosterName.Equals("rainbow") && unlockBoosterNotice.rainbow <= 0)
            {
                return true;
            }
            if (boosterName.Equals("10_extra_bubble") && unlockBoosterNotice.extra_bubble_10 <= 0)
            {
                return true;
            }
            if (boosterName.Equals("fire") && unlockBoosterNotice.fire <= 0)
            {
                return true;
            }
            return isShow;
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
        return isShow;
    }

    /// <summary>
    /// Field names match the keys of the saved JSON, which JsonUtility uses for both reading and
    /// writing. A value of 1 means the notice has been shown.
    /// </summary>
    [System.Serializable]
    public class UnlockBoosterNotice
    {
        public int lava;
        public int fairy;
        public int rainbow;
        public int extra_bubble_10;
        public int fire;
    }
}
