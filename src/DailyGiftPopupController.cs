/*
 * Shows the daily gift calendar as a scaling popup. Each open creates one cell per day the first
 * time, refreshes every cell from DailyGiftManager, scrolls to the current day and points a hand
 * at a claimable gift. A claim is recorded and logged, GiftManager's reward sequence is awaited,
 * and then the popup reopens to redraw. While nothing is ready, a coroutine counts down and
 * reopens the popup when the interval ends. isOpening and isClosing block repeated opens and
 * closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.SimpleAndroidNotifications;

public class DailyGiftPopupController : MonoBehaviour {

    public AnimationCurve animCurve;
    public GameObject backgroundBG;
    public GameObject countdownTimeObj;
    public Text timeCountdownTxt;
    public Toggle notificationToggle;
    public Transform handObj;

    public ScrollRect listItems;
    public Transform contrainerList;
    public GameObject dailyGiftUIPrefab;
    public List<DailyGiftItemUI> dailyGiftItemsUI = new List<DailyGiftItemUI>();

    private bool isOpening = false;
    private bool isClosing = false;
    public float scaleTime = 0.75f;

    public void OpenDailyGiftPopup()
    {
        if (isOpening)
            return;
        // With no calendar data there is nothing to show, so the popup session is released and the
        // popup stays closed.
        if(DailyGiftManager.Instance.dailyGiftItems.Count <= 0)
        {
            if(PopupSessionManager.currOpenPopupType != PopupSessionType.None)
                PopupSessionManager.currOpenPopupType = PopupSessionType.None;
            return;
        }       

        // Catches an interval that ran out while the popup was closed, so the calendar shows the
        // new day as claimable.
        if (DailyGiftManager.Instance.CheckCurrentDayEnd() && !DailyGiftManager.Instance.readyForDailyGift)
        {
            DailyGiftManager.Instance.AutoSetCurrentGift();
        }

        if (handObj.gameObject.activeSelf)
            handObj.gameObject.SetActive(false);

        // Cells are instantiated once and reused on later opens; index i of dailyGiftItemsUI
        // matches index i of the sorted gift list.
        var needCreateItem = true;
        if (dailyGiftItemsUI.Count > 0)
            needCreateItem = false;

        DailyGiftItemUI currentDailyGiftUI = null;
        for (int i = 0; i < DailyGiftManager.Instance.dailyGiftItems.Count; i++)
        {
            if(needCreateItem)
            {
                var dailyGiftUIObj = Instantiate(dailyGiftUIPrefab).GetComponent<DailyGiftItemUI>();
                dailyGiftUIObj.gameObject.transform.SetParent(contrainerList);
                dailyGiftUIObj.gameObject.transform.localScale = Vector3.one;
                dailyGiftItemsUI.Add(dailyGiftUIObj);
            }

            dailyGiftItemsUI[i].InitDailyGiftItemUI(DailyGiftManager.Instance.dailyGiftItems[i], DailyGiftManager.Instance.currentGiftDay, DailyGiftManager.Instance.readyForDailyGift);
            if (DailyGiftManager.Instance.readyForDailyGift && DailyGiftManager.Instance.dailyGiftItems[i].day == DailyGiftManager.Instance.currentGiftDay)
                currentDailyGiftUI =dailyGiftItemsUI[i];           
        }
        notificationToggle.isOn = DailyGiftManager.Instance.GetNotificationSetting();

        gameObject.transform.localScale = Vector3.zero;
        gameObject.SetActive(true);
        backgroundBG.SetActive(true);

        isOpening = true;
        gameObject.transform.DOScale(1, scaleTime).SetEase(animCurve).OnComplete(()=> {
            // Runs after the scale tween completes; day 0 maps to the first cell.
            var currentId = DailyGiftManager.Instance.currentGiftDay - 1 >= 0 ? DailyGiftManager.Instance.currentGiftDay - 1 : 0;
            SnapTo(dailyGiftItemsUI[currentId].GetComponent<RectTransform>());

            if (DailyGiftManager.Instance.readyForDailyGift&&currentDailyGiftUI != null)
            {
                handObj.gameObject.SetActive(true);
                // The hand is placed at an offset from the current gift's marker, then parented to
                // it so it moves with the cell when the list scrolls.
                handObj.position =  currentDailyGiftUI.giftStatus[0].transform.position - new Vector3(-0.45f,0.4f,0);
                handObj.transform.SetParent(currentDailyGiftUI.giftStatus[0].transform);
            }
        });

        if (DailyGiftManager.Instance.readyForDailyGift)
        {
            countdownTimeObj.SetActive(false);
        }
        else
        {
            countdownTimeObj.SetActive(true);
            StartCoroutine(UpdateTimeRemaining());
        }
    }

    public void SnapTo(RectTransform target)
    {
        Canvas.ForceUpdateCanvases();
        // Moves the content so the target lands where the content's origin sat, measured in the
        // scroll view's local space; ForceUpdateCanvases first brings layout positions up to date.
        listItems.content.anchoredPosition =
                (Vector2)listItems.transform.InverseTransformPoint(listItems.content.position)
                - (Vector2)listItems.transform.InverseTransformPoint(target.position);
    }

    public void ClosePopup()
    {
        if (isClosing)
            return;
        isClosing = true;

        // Stops the countdown and any claim coroutine, since both end by reopening the popup.
        StopAllCoroutines();
        gameObject.transform.DOScale(0, scaleTime).SetEase(Ease.InBack).OnComplete(()=>
        {
            if (PopupSessionManager.currOpenPopupType != PopupSessionType.None)
                PopupSessionManager.currOpenPopupType = PopupSessionType.None;
            isClosing = false;
            isOpening = false;
            backgroundBG.SetActive(false);
            gameObject.SetActive(false);
        });
    }

    public void GetDailyGift(DailyGiftItem giftItem)
    {
        StartCoroutine(GetDailyGiftProcess(giftItem));
    }

    public void OnToggleNotifyChange()
    {
        var value = notificationToggle.isOn ? 1 : 0;
        PlayerPrefs.SetInt(DailyGiftManager.DAILY_GIFT_NOTIFICATION, value);
        // Turning notifications off cancels the scheduled reminder; turning them on schedules
        // nothing until the next claim.
        if (!notificationToggle.isOn)
        {
            PelneVia.pelneVia.DeleteDailyGiftNotification();
        }
    }

    public IEnumerator GetDailyGiftProcess(DailyGiftItem giftItem)
    {
        var giftDatas = new List<GiftData>();
        var giftData = new GiftData(string.Empty, giftItem.giftType, giftItem.giftNumber);
        giftDatas.Add(giftData);
        // The claim is recorded before the reward animation, so the interval clock starts now and
        // the ready flag is already cleared when the popup reopens.
        DailyGiftManager.Instance.SetTimeForNextDailyGift();

        string[] keys = new string[] { "action", "item", "number", "day" };
        string[] values = new string[] { "claim", giftItem.giftType, giftItem.giftNumber.ToString(), giftItem.day.ToString() };
        PelneVia.pelneVia.SendEventWithMoreParam("daily_gift", keys, values);

        yield return GiftManager.instance.StartCoroutine(GiftManager.instance.StartGetGiftsProcess(CartController.cartcontroller.giftBg, CartController.cartcontroller.tapToOpenImg, giftDatas, giftItem.doubleReward));

        // isOpening is cleared so the open guard does not reject the reopen below, which redraws
        // the claimed day as received.
        isOpening = false;
        OpenDailyGiftPopup();
    }

    public IEnumerator UpdateTimeRemaining()
    {
        // Refreshes the countdown twice a second until the interval ends, then advances the day
        // and reopens the popup to show it.
        while (!DailyGiftManager.Instance.CheckCurrentDayEnd())
        {
            var hours = DailyGiftManager.Instance.GetDailyGiftTimeLeftMsg();
            timeCountdownTxt.text = hours;
            yield return new WaitForSeconds(0.5f);
        }

        DailyGiftManager.Instance.AutoSetCurrentGift();
        isOpening = false;
        OpenDailyGiftPopup();
    }
}
