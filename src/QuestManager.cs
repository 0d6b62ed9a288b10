/*
 * Keeps a single persistent quest registry that loads quest definitions from stored JSON and
 * tracks each quest's progress and waiting start time in both memory and PlayerPrefs. getQuestInfo
 * parses the config, getListQuest builds QuestItemData records, and GetListQuestInprogress
 * rebuilds the in-progress list from PlayerPrefs and tops it up to maxQuestsCount. Two PlayerPrefs
 * keys per level, "in-progress-quest-" for the bubble count and "in-progress-quest-starttime" for
 * the start ticks, are created, updated and removed by AddQuestProgress, UpdateQuestProgress and
 * DeleteQuestProgress. QuestItem reads listQuestItemInprogress and interval_quest directly to
 * decide whether a quest is waiting.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class QuestManager : MonoBehaviour
{
    public List<QuestItemData> listQuestItemData;
    public List<QuestItemInprogress> listQuestItemInprogress;
    /// <summary>
    /// Length of a quest's waiting period in seconds. Callers multiply it by
    /// TimeSpan.TicksPerSecond to compare it with stored tick values.
    /// </summary>
    public long interval_quest;
    public NotificationData notificationData { get; set; }
    public static QuestManager instance;

    public int maxQuestsCount = 3;

    /// <summary>
    /// Singleton setup. The first instance survives scene loads, and any later copy is destroyed
    /// immediately, so the lists are created only once.
    /// </summary>
    public void Awake()
    {
        if (instance == null)
        {
            instance = this;
            notificationData = new NotificationData();
            listQuestItemData = new List<QuestItemData>();
            listQuestItemInprogress = new List<QuestItemInprogress>();

            DontDestroyOnLoad(this.gameObject);
        }
        else DestroyImmediate(this.gameObject);
    }

    /// <summary>
    /// Reads the cached quest JSON. An empty value leaves the lists as they are. Any parse or key
    /// error is logged together with the current level instead of being thrown.
    /// </summary>
    public void getQuestInfo()
    {
        string result = PlayerPrefUtils.getQuestData();
        try
        {
            if (string.IsNullOrEmpty(result))
            {
                return;
            }

            Dictionary<string, object> data = Json.Deserialize(result) as Dictionary<string, object>;
            this.interval_quest = int.Parse(data["interval_quest"].ToString());
            Dictionary<string, object> notification = data["notification"] as Dictionary<string, object>;
            List<System.Object> questData = data["quest"] as List<System.Object>;
            notificationData.getNotificationInfo(notification);
            getListQuest(questData);
        }
        catch (Exception ex)
        {
            Debug.LogException(new Exception(ex.Message + "- level:" + GlobalData.GetCurrentLevel2()));
        }
    }

    /// <summary>
    /// Rebuilds the definition list from the JSON entries in config order. Text fields are trimmed
    /// before storage, and a missing key or non-numeric count throws into the catch below.
    /// </summary>
    private void getListQuest(List<System.Object> lstQuestData)
    {
        try
        {
            if (lstQuestData == null || lstQuestData.Count <= 0)
            {
                return;
            }

            listQuestItemData = new List<QuestItemData>();

            foreach (Dictionary<string, object> d in lstQuestData)
            {
                QuestItemData item = new QuestItemData();
                item.level = d["level"].ToString();
                item.bubbleType = d["bubble"].ToString();
                item.bubbleNumber = int.Parse(d["number"].ToString());
                item.reward = d["reward"].ToString().Trim();
                item.rewardNumber = int.Parse(d["reward-number"].ToString().Trim());
                item.message = d["message"].ToString().Trim();
                listQuestItemData.Add(item);
            }

            GetListQuestInprogress(listQuestItemData);
        }
        catch (Exception ex)
        {
            Debug.LogException(new Exception(ex.Message + "- level:" + GlobalData.GetCurrentLevel2()));
        }
    }

    /// <summary>
    /// Two passes. The first restores an entry for every level that has a stored count key, taking
    /// start ticks from the second key or 0 when absent. The second chooses up to maxQuestsCount
    /// quests, with already-started ones first and then unstarted ones in config order. For
    /// example, with five quests and only level 4 started, levels 4, 1 and 2 are chosen. Only the
    /// progress entries created along the way persist.
    /// </summary>
    public void GetListQuestInprogress(List<QuestItemData> listQuestItemData)
    {
        for (int i = 0; i < listQuestItemData.Count; i++)
        {
            if (PlayerPrefs.HasKey("in-progress-quest-" + listQuestItemData[i].level))
            {
                QuestItemInprogress questItemInprogress = new QuestItemInprogress();
                questItemInprogress.level = listQuestItemData[i].level;
                questItemInprogress.bubbleType = listQuestItemData[i].bubbleType;
                questItemInprogress.currentBubbleNumber = PlayerPrefs.GetInt("in-progress-quest-" + listQuestItemData[i].level);
                if (PlayerPrefs.HasKey("in-progress-quest-starttime" + listQuestItemData[i].level))
                {
                    questItemInprogress.startWaitingTime = long.Parse(PlayerPrefs.GetString("in-progress-quest-starttime" + listQuestItemData[i].level));
                }
                else
                {
                    questItemInprogress.startWaitingTime = 0;
                }

                listQuestItemInprogress.Add(questItemInprogress);
            }
        }

        List<QuestItemData> newQuestItemInProgress = new List<QuestItemData>();
        
        if (listQuestItemInprogress.Count > 0)
        {
            for (int j = 0; j < listQuestItemInprogress.Count; j++)
            {
                QuestItemData newQuestData = listQuestItemData.Find(x => x.level == listQuestItemInprogress[j].level);
                if (newQuestData != null)
                {
                    newQuestItemInProgress.Add(newQuestData);

                    if (newQuestItemInProgress.Count == maxQuestsCount) { break; }
                }
            }
        }

        if (newQuestItemInProgress.Count < maxQuestsCount)
        {
            for (int i = 0; i < listQuestItemData.Count; i++)
            {
                if (!newQuestItemInProgress.Contains(listQuestItemData[i]))
                {
                    newQuestItemInProgress.Add(listQuestItemData[i]);
                    // Adds the entry with no waiting time, so its start ticks stay 0 and QuestItem
                    // treats it as immediately available.
                    AddQuestProgress(listQuestItemData[i].level); //Không add quest waiting

                    if (newQuestItemInProgress.Count == maxQuestsCount){ break; }
                }
            }
        }
    }

    // Add quest process when accept new quest
    public void AddQuestProgress(string level, bool addQuestWaitingTime = false)
    {
        if (!PlayerPrefs.HasKey("in-progress-quest-" + level))
        {
            PlayerPrefs.SetInt("in-progress-quest-" + level, 0);
            QuestItemData currentQuestItem = listQuestItemData.Find(x => x.level == level);

            QuestItemInprogress newQuestItem = new QuestItemInprogress();

            // Add quest waiting time accroding to previous time
            if (addQuestWaitingTime)
            {
                long now = System.DateTime.Now.Ticks;
                long maxRemainingTime = 0;
                if (listQuestItemInprogress.Count > 0)
                {
                    for (int j = 0; j < listQuestItemInprogress.Count; j++)
                    {
                        long remainingTime = QuestManager.instance.interval_quest * TimeSpan.TicksPerSecond - (now - listQuestItemInprogress[j].startWaitingTime);
                        if (maxRemainingTime < remainingTime)
                        {
                            maxRemainingTime = remainingTime;
                        }
                    }
                }
                now += maxRemainingTime;

                // For first time run app and create new quest
                if (!PlayerPrefs.HasKey("in-progress-quest-starttime" + level))
                {
                    PlayerPrefs.SetString("in-progress-quest-starttime" + level, now.ToString());
                }
                newQuestItem.startWaitingTime = now;
            }

            newQuestItem.level = currentQuestItem.level;
            newQuestItem.bubbleType = currentQuestItem.bubbleType;
            newQuestItem.currentBubbleNumber = 0;

            listQuestItemInprogress.Add(newQuestItem);
        }

        listQuestItemInprogress.Sort();
    }

    // Update bubble quest in process
    public void UpdateQuestProgress(string level, int currentBubble)
    {
        try
        {
            if (PlayerPrefs.HasKey("in-progress-quest-" + level))
            {
                int bubbleNumber = PlayerPrefs.GetInt("in-progress-quest-" + level) + currentBubble;
                QuestItemData currentQuestItem = listQuestItemData.Find(x => x.level == level);
                QuestItemInprogress questItemInprogress = listQuestItemInprogress.Find(x => x.level == level);

                // If quest is in waiting time
                long now = System.DateTime.Now.Ticks;
                if (now < questItemInprogress.startWaitingTime + QuestManager.instance.interval_quest * TimeSpan.TicksPerSecond)
                {
                    return;
                }

                if (bubbleNumber > currentQuestItem.bubbleNumber)
                {
                    bubbleNumber = currentQuestItem.bubbleNumber;
                }
                questItemInprogress.currentBubbleNumber = bubbleNumber;

                PlayerPrefs.SetInt("in-progress-quest-" + level, bubbleNumber);
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    // Delete quest item and process
    public void DeleteQuestProgress(string level)
    {
        if (PlayerPrefs.HasKey("in-progress-quest-" + level))
        {
            QuestItemInprogress questItemInprogress = listQuestItemInprogress.Find(x => x.level == level);
            if (questItemInprogress != null) { listQuestItemInprogress.Remove(questItemInprogress); }
            PlayerPrefs.DeleteKey("in-progress-quest-" + level);

            if (PlayerPrefs.HasKey("in-progress-quest-starttime" + level))
            {
                PlayerPrefs.DeleteKey("in-progress-quest-starttime" + level);
            }
        }

        listQuestItemInprogress.Sort();
    }
}
