/*
 * Fills one day cell of the daily gift calendar. It compares the cell's day with the current gift
 * day and the ready flag to choose the status marker, day sprite, gift icon and connector bar.
 * Taps are forwarded to the popup controller's claim flow.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DailyGiftItemUI : MonoBehaviour {

    public Text dayTxt;
    public Image dayImg;
    public Image giftImg;
    public Text giftNumber;
    public GameObject[] giftStatus;//0 current-gift 1- received 2- next-gift
    public Image verticalBar;

    public Sprite[] daySprs;
    public Sprite unknowGift;
    public Sprite[] verticalBars;

    [HideInInspector]
    public DailyGiftItem giftItem;

    public void InitDailyGiftItemUI(DailyGiftItem giftItem,int currentDay,bool readyForDailyGift)
    {
        this.giftItem = giftItem;
        foreach(var obj in giftStatus)
        {
            obj.SetActive(false);
        }
        GiftManager.instance.SetGiftIcon(null, giftImg, giftItem.giftType);


        dayTxt.text = "Day\n" + giftItem.day;
        giftNumber.text = giftItem.giftNumber+"x";

        // The current day shows as claimable only while a gift is ready; once claimed, the same
        // day falls through to the received branch below.
        if(giftItem.day == currentDay && readyForDailyGift)
        {
            giftStatus[0].SetActive(true);
            dayImg.sprite = daySprs[0];
            verticalBar.sprite = verticalBars[1];
        }
        else if(giftItem.day > currentDay)
        {
            // Only the very next day gets the next-gift marker; later days just hide their count
            // and icon.
            if(giftItem.day == currentDay+1)
            {
                giftStatus[2].SetActive(true);
            }
            dayImg.sprite = daySprs[2];
            giftNumber.text = string.Empty;           
            giftImg.sprite = unknowGift;
            verticalBar.sprite = verticalBars[1];
        }       
        else
        {
            giftStatus[1].SetActive(true);
            dayImg.sprite = daySprs[1];
            verticalBar.sprite = verticalBars[0];
        }
        // The last day has no following cell, so its connector bar is hidden.
        if (giftItem.day == DailyGiftManager.Instance.dailyGiftItems.Count)
            verticalBar.gameObject.SetActive(false);
    }

    public void ClaimGift()
    {
        LevelSelectController._instance.dailyGiftController.GetDailyGift(giftItem);
    }
}
