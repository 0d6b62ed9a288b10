/*
 * Shows one quest card with a staged pop-in animation, either as an active quest with progress and
 * reward or as a waiting card with a countdown. Init decides the mode by comparing the quest's
 * stored start-waiting tick count against QuestManager.interval_quest, then fills the UI through
 * SetQuestUIData. The button handler either claims the reward through GetGift or accepts the quest
 * through AcceptQuest. While waiting, the CountingTime coroutine ticks once per second and calls
 * Init again when the wait is over, so the card switches to the active layout in place.
 * QuestItemData and QuestItemInprogress are the serializable records that QuestManager keeps in
 * its lists.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestItem : MonoBehaviour
{
    /// <summary>
    /// Set by Init from the remaining wait and read by the delayed animation callback to choose
    /// which child elements to reveal.
    /// </summary>
    public QuestType questType;
    public QuestItemData questData;
    public GameObject questTitle;
    public GameObject questTarget;
    public GameObject questGift;
    public GameObject giftBtn;
    public bool emptyQuest;
    public float scaleTime = 0.75f;
    public float scaleDelay = 0.15f;

    public GameObject waitingTitle;
    public GameObject waitingTime;

    //UI properties
    public Text questTitleTxt;
    public Image questBubbleImg;
    public Image currentFill;
    public Text currentTxt;
    public Image rewardBubbleImg;
    public Text rewardNumberTxt;
    public Text buttonAcceptTxt;
    public Text waitingTimeTxt;

    // Init Quest item data
    public void Init(float delay, AnimationCurve animCurve, QuestItemData data = null)
    {
        SetQuestUIData(data);
        this.transform.localScale = Vector3.zero;

        long now = System.DateTime.Now.Ticks;
        // Remaining wait in ticks. For example, with interval_quest 3600 and a wait that started
        // 1000 s ago, 3600 s minus 1000 s leaves 2600 s, so the card waits. A start time of 0
        // makes the elapsed time huge and the result negative, so the card is active at once.
        long timeRemaining = QuestManager.instance.interval_quest * TimeSpan.TicksPerSecond - (now - GetQuestStartWaitingTime(data.level));
        if (timeRemaining <= 0)
        {
            questType = QuestType.Normal;
        }
        else
        {
            questType = QuestType.Waiting;
            // The result is above a full interval only when the start time lies in the future, as
            // set by AddQuestProgress when it queues a wait behind others. For example, a start
            // 600 s ahead gives 4200 s against a 3600 s interval, so the card stays inactive.
            if (timeRemaining > QuestManager.instance.interval_quest * TimeSpan.TicksPerSecond)
            {
                this.gameObject.SetActive(false);
                return;
            }
        }

        // All children start collapsed so the staggered tweens below grow them from nothing. The
        // gift panel is flattened on Y only because it later unfolds with DOScaleY.
        if (questTitle != null)
            questTitle.transform.localScale = Vector3.zero;
        if (questTarget != null)
            questTarget.transform.localScale = Vector3.zero;
        if (questGift != null)
            questGift.transform.localScale = new Vector3(1, 0, 1);
        if (giftBtn != null)
            giftBtn.transform.localScale = Vector3.zero;
        if (waitingTitle != null)
            waitingTitle.transform.localScale = Vector3.zero;
        if (waitingTime != null)
            waitingTime.transform.localScale = Vector3.zero;

        // The true argument makes DOTween ignore Time.timeScale, so the reveal still plays while
        // the game is paused. The children start growing halfway through the card's own scale-up.
        DOVirtual.DelayedCall(delay, () =>
        {
            this.gameObject.SetActive(true);
            this.transform.DOScale(1, scaleTime).SetEase(Ease.OutBack);
            DOVirtual.DelayedCall(scaleTime / 2, () =>
            {
                switch (questType)
                {
                    case QuestType.Normal:
                        // Each child starts one step later. With scaleDelay 0.15 the title,
                        // target, gift and button begin at 0.15, 0.30, 0.45 and 0.60 s.
                        questTitle.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay);
                        questTarget.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 2);
                        questGift.transform.DOScaleY(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 3);
                        giftBtn.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 4);
                        break;
                    case QuestType.Waiting:
                        waitingTitle.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay);
                        waitingTime.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 2);
                        // Stops any earlier countdown so that re-running Init never leaves two
                        // timers writing the same label.
                        this.StopAllCoroutines();
                        this.StartCoroutine(CountingTime());
                        break;
                    case QuestType.Empty:
                        break;
                }
            }, true);
        }, true);
    }

    /// <summary>
    /// A full progress bar means the quest is complete, so the button claims the reward. The claim
    /// is skipped while the quest popup is still opening, and accepting is blocked while the map
    /// tutorial runs.
    /// </summary>
    public void OnConfirmBtnClick()
    {
        if (currentFill.fillAmount == 1)
        {
            if (!LevelSelectController._instance.questPopupController.isOpening) StartCoroutine(GetGift());
        }
        else
        {
            if (!MapTutorialController.instance.onTutorialProcess)
                AcceptQuest();
        }
    }

    /// <summary>
    /// The order matters. Progress is deleted and the next quest is requested before the gift
    /// screen runs, and getGiftProcessing stays true until the non-tutorial branch finishes. The
    /// tutorial branch hands the gift to MapTutorialController and does not reset the flag here.
    /// </summary>
    public IEnumerator GetGift()
    {
        List<GiftData> giftDatas = new List<GiftData>();
        GiftData giftData = new GiftData(string.Empty, questData.reward, questData.rewardNumber);
        giftDatas.Add(giftData);
        
        // A missing key defaults to 1, so double reward is on unless the stored value is 0 or
        // less.
        bool doubleReward = PlayerPrefs.GetInt("quest_double_reward", 1) > 0 ? true : false;

        QuestManager.instance.DeleteQuestProgress(questData.level);
        PelneVia.pelneVia.AddQuestNotification(QuestManager.instance.interval_quest, QuestManager.instance.notificationData);
        QuestItemData newQuestData = QuestController.instance.GetNextQuestItemData(questData);
        QuestController.instance.getGiftProcessing = true;

        string[] keys = { "action", "item", "number" };
        string[] values = { "claim", questData.reward, questData.rewardNumber.ToString() };
        PelneVia.pelneVia.SendEventWithMoreParam("quest", keys, values);

        if (MapTutorialController.instance.onTutorialProcess)
        {
            MapTutorialController.instance.StartCoroutine(MapTutorialController.instance.GetTutorialQuestGift(giftDatas, this.questData));
            MapTutorialController.instance.TriggerNextStep();
            MapTutorialController.instance.TriggerReadyForNextStep();
        }
        else
        {
            // Waits for the whole gift-opening sequence to finish before the quest list is
            // refreshed and the notification check runs.
            yield return GiftManager.instance.StartCoroutine(GiftManager.instance.StartGetGiftsProcess(CartController.cartcontroller.giftBg, CartController.cartcontroller.tapToOpenImg, giftDatas, doubleReward));

            QuestController.instance.ShowAllQuestItem();
            LevelSelectController._instance.StartCoroutine(LevelSelectController._instance.CheckQuestNotify());
            QuestController.instance.getGiftProcessing = false;
        }
    }

    private void GetCoin(int bonusCoin)
    {
        LevelSelectController._instance.AddCoinBonus(bonusCoin, this.gameObject.transform.position);
    }

    // Accept new quest data
    public void AcceptQuest()
    {
        QuestManager.instance.AddQuestProgress(questData.level, false);
        LevelSelectController._instance.questPopupController.CloseQuestPopup();
        PelneVia.pelneVia.SendEvent("quest", "action", "start");
    }

    /// <summary>
    /// The start time is read once. Each pass recomputes the remaining wait from the clock, so a
    /// slow frame cannot make the countdown drift.
    /// </summary>
    private IEnumerator CountingTime()
    {
        long startTime = GetQuestStartWaitingTime(questData.level);

        while (true)
        {
            long usedTime = System.DateTime.Now.Ticks - startTime;
            long timeRemaining = QuestManager.instance.interval_quest * TimeSpan.TicksPerSecond - usedTime;
            if (timeRemaining <= 0)
            {
                // When the wait is over, Init is re-run with no delay on the same data. It now
                // finds a non-positive remaining time and rebuilds the card in Normal mode.
                Init(0, QuestController.instance.animCurve, questData);
                yield break;
            }

            waitingTimeTxt.text = ConvertLongToTime(timeRemaining);
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Coroutines stop when the card is disabled. A hidden card's countdown does not keep running,
    /// and Init starts it again when needed.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
    }

    // Set UI for quest item
    private void SetQuestUIData(QuestItemData data)
    {
        this.questData = data;
        questTitleTxt.text = data.message;
        SetQuestBubbleIcon(data.bubbleType);
        GiftManager.instance.SetGiftIcon(null, rewardBubbleImg, data.reward);
        rewardNumberTxt.text = "x " + data.rewardNumber.ToString();
        currentTxt.text = GetQuestBubbleInProgress(data.level) + "/" + data.bubbleNumber;
        // The fill ratio is progress over target. For example, 3 of 10 gives 0.3 and the label
        // "Let's Go", while 10 of 10 gives exactly 1 and the label "Claim". OnConfirmBtnClick
        // relies on the same exact comparison.
        currentFill.fillAmount = ((float)GetQuestBubbleInProgress(data.level) / (float)data.bubbleNumber);
        buttonAcceptTxt.text = (currentFill.fillAmount == 1) ? "Claim" : "Let's Go";
    }

    private void SetQuestBubbleIcon(string bubbleType)
    {
        // Maps the configured bubble name to a fixed index in QuestController.questBubbleIcons,
        // from 0 for red to 5 for animal. Any other name leaves the current sprite unchanged.
        switch (bubbleType)
        {
            case "red":
                this.questBubbleImg.sprite = QuestController.instance.questBubbleIcons[0];
                break;
            case "blue":
                this.questBubbleImg.sprite = QuestController.instance.questBubbleIcons[1];
                break;
            case "yellow":
                this.questBubbleImg.sprite = QuestController.instance.questBubbleIcons[2];
                break;
            case "line-blast":
                this.questBubbleImg.sprite = QuestController.instance.questBubbleIcons[3];
                break;
            case "devil":
                this.questBubbleImg.sprite = QuestController.instance.questBubbleIcons[4];
                break;
            case "animal":
                this.questBubbleImg.sprite = QuestController.instance.questBubbleIcons[5];
                break;
        }
    }

    /// <summary>
    /// Returns 0 when no in-progress entry exists for the level, so a quest that has not been
    /// started shows 0 of its target.
    /// </summary>
    private int GetQuestBubbleInProgress(string level)
    {
        int count = 0;
        if (QuestManager.instance.listQuestItemInprogress.Count > 0)
        {
            QuestItemInprogress inprogressItem = QuestManager.instance.listQuestItemInprogress.Find(x => x.level == level);
            if (inprogressItem != null)
            {
                count = inprogressItem.currentBubbleNumber;
            }
        }

        return count;
    }

    private long GetQuestStartWaitingTime(string level)
    {
        QuestItemInprogress questItemInprogress = QuestManager.instance.listQuestItemInprogress.Find(x => x.level == level);
        return questItemInprogress.startWaitingTime;
    }

    /// <summary>
    /// The input is in ticks of 100 ns. Only the Hours, Minutes and Seconds fields are shown, so
    /// 5400 s of remaining time appears as "01:30:00".
    /// </summary>
    private string ConvertLongToTime(long time)
    {
        System.TimeSpan t = new System.TimeSpan(time);
        return t.Hours.ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
    }
}

[Serializable]
public class QuestItemData : IComparable
{
    public string level;
    public string bubbleType;
    public int bubbleNumber;
    public string message;
    public string reward;
    public int rewardNumber;

    /// <summary>
    /// Orders quest definitions by their level parsed as an integer, so "5" sorts before "12",
    /// which a plain string comparison would not do.
    /// </summary>
    public int CompareTo(object obj)
    {
        QuestItemData data = obj as QuestItemData;
        if (int.Parse(data.level) < int.Parse(this.level))
            return 1;
        else if (int.Parse(data.level) > int.Parse(this.level))
            return -1;
        else return 0;
    }
}

[Serializable]
public class QuestItemInprogress : IComparable
{
    public string level;
    public string bubbleType;
    public int currentBubbleNumber;
    public long startWaitingTime;

    /// <summary>
    /// Orders in-progress entries by start-waiting time, earliest first. QuestManager sorts its
    /// list with this after each add or delete.
    /// </summary>
    public int CompareTo(object obj)
    {
        QuestItemInprogress data = obj as QuestItemInprogress;
        if (data.startWaitingTime < this.startWaitingTime)
            return 1;
        else if (data.startWaitingTime > this.startWaitingTime)
            return -1;
        else return 0;
    }
}
