/*
 * Runs the quest popup: opening animation, choosing which quests to show, placing them in slots by
 * state, and closing. OpenQuestPopup checks the connection, then chains three scale tweens that
 * end in ShowAllQuestItem. ShowAllQuestItem builds the shown list from QuestManager's in-progress
 * and available quests, then fills the QuestItem slots in four priority passes.
 * GetNextQuestItemData replaces a finished quest in that same list. isOpening and isClosing mark
 * the animation windows.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class QuestController : MonoBehaviour
{

    public static QuestController instance;
    public QuestItem[] questItems;
    public bool isOpening { get; private set; }
    public bool isClosing { get; private set; }
    public GameObject popupBG;
    public GameObject backgroundBG, questItemsContainer, titleBG, titleText, loadingTxt;
    public Transform handObj;
    public AnimationCurve animCurve;

    public Sprite[] questBubbleIcons;
    public Sprite[] questRewardIcon;

    [HideInInspector]
    public bool getGiftProcessing = false;

    public float scaleTime = 0.75f;
    public float scaleDelay = 0.15f;

    List<QuestItemData> listShowingQuestItems = new List<QuestItemData>();
    void Awake()
    {
        instance = this;
    }

    public void OpenQuestPopup()
    {
        if (handObj.gameObject.activeSelf)
        {
            handObj.gameObject.SetActive(false);
        }

        try
        {
            // check internet before open
            if (!PelneVia.pelneVia.IsInternetConnection())
            {
                CartController.cartcontroller.ShowConnectionFailed(0f);
                // When offline, the popup session type is cleared so that another popup can open.
                if (PopupSessionManager.currOpenPopupType != PopupSessionType.None)
                    PopupSessionManager.currOpenPopupType = PopupSessionType.None;
                return;
            }
            backgroundBG.transform.localScale = Vector3.zero;
            titleBG.transform.localScale = Vector3.zero;
            titleText.transform.localScale = Vector3.zero;
            popupBG.SetActive(true);
            this.gameObject.SetActive(true);
            questItemsContainer.SetActive(false);

            // Background, title panel and title text scale in one after another, and the quest
            // slots are built only after the last tween completes.
            backgroundBG.transform.DOScale(1, scaleTime).SetEase(animCurve).OnComplete(() =>
                {
                    titleBG.transform.DOScale(1, scaleTime).SetEase(animCurve).OnComplete(() =>
                        {
                            titleText.transform.DOScale(1, scaleTime).SetEase(animCurve).OnComplete(() =>
                                {
                                    ShowAllQuestItem();
                                });
                        });
                });
        
            if (PelneVia.pelneVia != null)
                PelneVia.pelneVia.SendEvent("Quest_Open", "1", "1");
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public void ShowAllQuestItem()
    {       
        isOpening = true;
        if (handObj.gameObject.activeSelf)
        {
            handObj.gameObject.SetActive(false);
        }

        // Quest data is loaded on demand when QuestManager has none yet.
        if (QuestManager.instance.listQuestItemData == null || QuestManager.instance.listQuestItemData.Count <= 0)
        {
            QuestManager.instance.getQuestInfo();
        }
        questItemsContainer.SetActive(true);
        loadingTxt.SetActive(false);
        listShowingQuestItems.Clear();

        // Quests already in progress come first, in progress order and capped at maxQuestsCount.
        // In-progress entries with no matching quest data are skipped.
        if (QuestManager.instance.listQuestItemInprogress.Count > 0)
        {
            for (int i = 0; i < QuestManager.instance.listQuestItemInprogress.Count; i++)
            {
                QuestItemData questItem = QuestManager.instance.listQuestItemData.Find(x => x.level == QuestManager.instance.listQuestItemInprogress[i].level);
                if (questItem != null)
                {
                    listShowingQuestItems.Add(questItem);
                    if (listShowingQuestItems.Count == QuestManager.instance.maxQuestsCount)
                        break;
                }
            }
        }       
        //Add new quest
        if (listShowingQuestItems.Count < QuestManager.instance.maxQuestsCount)
        {
            // Any free places are filled with quests not yet shown, in data order, and each one is
            // registered as in progress.
            for (int i = 0; i < QuestManager.instance.listQuestItemData.Count; i++)
            {
                if (!listShowingQuestItems.Contains(QuestManager.instance.listQuestItemData[i]))
                {
                    listShowingQuestItems.Add(QuestManager.instance.listQuestItemData[i]);
                    QuestManager.instance.AddQuestProgress(QuestManager.instance.listQuestItemData[i].level);
                    if (listShowingQuestItems.Count == QuestManager.instance.maxQuestsCount)
                        break;
                }
            } 
        }

        // Uses QuestItemData's own comparison, so slot order inside each pass follows that
        // ordering.
        listShowingQuestItems.Sort();

        int indx = 0;
        long currentTime = DateTime.Now.Ticks;

        // Four passes fill the slots: wait over with enough bubbles (collectable), wait over
        // without enough bubbles, still waiting within one interval, and a remaining time longer
        // than the interval. Each quest matches exactly one pass, so indx never goes past the slot
        // count. Only the first questItems.Length quests are considered.
        if (indx < questItems.Length)
        {
            for (int i = 0; i < questItems.Length && i < listShowingQuestItems.Count; i++)
            {
                long remainingTime = GetRemainingTime(currentTime, listShowingQuestItems[i].level);
                if (remainingTime <= 0 && 
                    GetQuestBubbleInProgress(listShowingQuestItems[i].level) >= listShowingQuestItems[i].bubbleNumber)
                {
                    // The stagger delay grows by half a scaleDelay per slot. Slot 2 starts after
                    // 0.15 × 2 / 2 = 0.15 s.
                    questItems[indx].Init(scaleDelay * indx / 2, animCurve, listShowingQuestItems[i]);
                    indx++;
                }
            }
        }
        
        if (indx < questItems.Length)
        {
            for (int i = 0; i < questItems.Length && i < listShowingQuestItems.Count; i++)
            {               
                long remainingTime = GetRemainingTime(currentTime, listShowingQuestItems[i].level);
                if (remainingTime <= 0 &&
                    GetQuestBubbleInProgress(listShowingQuestItems[i].level) < listShowingQuestItems[i].bubbleNumber)
                {
                    questItems[indx].Init(scaleDelay * indx / 2, animCurve, listShowingQuestItems[i]);
                    indx++;
                }
            }
        }
        
        if (indx < questItems.Length)
        {
            for (int i = 0; i < questItems.Length && i < listShowingQuestItems.Count; i++)
            {
                long remainingTime = GetRemainingTime(currentTime, listShowingQuestItems[i].level);
                if (remainingTime > 0 && remainingTime <= QuestManager.instance.interval_quest* TimeSpan.TicksPerSecond)
                {                    
                    questItems[indx].Init(scaleDelay * indx / 2, animCurve, listShowingQuestItems[i]);
                    indx++;
                }
            }
        }

        if (indx < questItems.Length)
        {
            for (int i = 0; i < questItems.Length && i < listShowingQuestItems.Count; i++)
            {
                long remainingTime = GetRemainingTime(currentTime, listShowingQuestItems[i].level);
                if (remainingTime > 0 && remainingTime > QuestManager.instance.interval_quest * TimeSpan.TicksPerSecond)
                {
                    questItems[indx].Init(scaleDelay * indx / 2, animCurve, listShowingQuestItems[i]);
                    indx++;
                }
            }
        }

        // Waits for the last stagger plus four scale durations, ignoring time scale. With 3 slots
        // that is 0.15 × 2 / 2 + 0.75 × 4 = 3.15 s.
        DOVirtual.DelayedCall(scaleDelay * (questItems.Length-1) / 2 + scaleTime*4, () =>
         {
             // show hand help to press first collect possible
             for (int i = 0; i < questItems.Length; i++)
             {
                 // A full fill bar marks a collectable quest. The hand is placed by the first such
                 // slot's accept button.
                 if (questItems[i].currentFill.fillAmount == 1)
                 {
                     if (!handObj.gameObject.activeSelf)
                         handObj.gameObject.SetActive(true);
                     handObj.position = questItems[i].buttonAcceptTxt.transform.position- (new Vector3(-0.45f, 0.4f, 0));
                     break;
                 }
             }
             // Cleared only after the items are placed, and the tutorial step goes on from here.
             isOpening = false;
             if (MapTutorialController.instance.onTutorialProcess)
                 MapTutorialController.instance.TriggerReadyForNextStep();
         }, true);
    }

    public void CloseQuestPopup()
    {
        // Closing is ignored while a gift is being collected or the tutorial is running.
        if (getGiftProcessing)
        {
            return;
        }

        if(MapTutorialController.instance.onTutorialProcess)
        {
            return;
        }

        this.StopAllCoroutines();

        isClosing = true;
        // The popup is deactivated and isClosing is cleared only when the shrink tween completes.
        backgroundBG.transform.DOScale(0, scaleTime).SetEase(Ease.InBack).OnComplete(() => {
            if (PopupSessionManager.currOpenPopupType != PopupSessionType.None)
                PopupSessionManager.currOpenPopupType = PopupSessionType.None;
            popupBG.SetActive(false);
            this.gameObject.SetActive(false);
            isClosing = false;
        });
    }


    public QuestItemData GetNextQuestItemData(QuestItemData completedQuest)
    {
        // Takes the first quest in data order that is not shown and puts it in place of the
        // completed one. When every quest is already shown, this returns null and the completed
        // quest stays in the list.
        for (int i = 0; i < QuestManager.instance.listQuestItemData.Count; i++)
        {
            if (!listShowingQuestItems.Contains(QuestManager.instance.listQuestItemData[i]))
            {
                listShowingQuestItems.Remove(completedQuest);
                listShowingQuestItems.Add(QuestManager.instance.listQuestItemData[i]);
                QuestManager.instance.AddQuestProgress(QuestManager.instance.listQuestItemData[i].level, true);
                return QuestManager.instance.listQuestItemData[i];
            }
        }
        return null;
    }

    long GetQuestStartWaitingTime(string level)
    {
        QuestItemInprogress questItemInprogress = QuestManager.instance.
                                      listQuestItemInprogress.Find(x => x.level == level);
        // The level must have an in-progress entry, because the Find result is used without a null
        // check.
        return questItemInprogress.startWaitingTime;
    }

    int GetQuestBubbleInProgress(string level)
    {
        int bubbleNumber = 0;
        // Levels with no in-progress entry count as zero bubbles.
        if (QuestManager.instance.listQuestItemInprogress.Count > 0)
        {
            QuestItemInprogress questItemInprogress = QuestManager.instance.
                                        listQuestItemInprogress.Find(x => x.level == level);
            if (questItemInprogress != null)
            {
                bubbleNumber = questItemInprogress.currentBubbleNumber;
            }
        }
        return bubbleNumber;
    }

    long GetRemainingTime(long currentTime,string levelQuest)
    {
        // Remaining ticks are the interval minus the time since waiting began. With a 3600 s
        // interval and a start 1000 s ago, 2600 s remain, in ticks. The result is zero or negative
        // once the wait is over.
        return (QuestManager.instance.interval_quest * TimeSpan.TicksPerSecond)- (currentTime - GetQuestStartWaitingTime(levelQuest));
    }
}
