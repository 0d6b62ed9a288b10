/*
 * Counts the bubbles removed during one level, by kind, and then pushes those totals into the
 * quest progress of every in-progress quest. UpdateBubbleCount is fed one integer code per bubble
 * and maps it to a named counter. SaveBubbleCounter later reads the in-progress list from
 * QuestManager.instance. For each quest, it passes the counter that matches the quest's bubbleType
 * string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InGameQuestCounter : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened counter is the one other code reaches.
    /// </summary>
    public static InGameQuestCounter instance = null;

    public int redBubbleNumber = 0;
    public int blueBubbleNumber = 0;
    public int yellowBubbleNumber = 0;
    public int animalBubbleNumber = 0;
    public int devilBubbleNumber = 0;
    public int lineBlastBubbleNumber = 0;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Counters are reset only here, so each run of the component starts from zero and keeps
        // accumulating until the object is recreated.
        redBubbleNumber = 0;
        blueBubbleNumber = 0;
        yellowBubbleNumber = 0;
        animalBubbleNumber = 0;
        devilBubbleNumber = 0;
        lineBlastBubbleNumber = 0;
    }


    /// <summary>
    /// Unlisted codes are ignored. Codes -9, -8 and -4 all fall into the single animal counter, so
    /// two different kinds of animal bubble add up together.
    /// </summary>
    public void UpdateBubbleCount(int color)
    {
        switch (color)
        {
            case 0:
                blueBubbleNumber++;
                break;
            case 1:
                redBubbleNumber++;
                break;
            case 2:
                yellowBubbleNumber++;
                break;
            case 6:
                lineBlastBubbleNumber++;
                break;
            case -1:
                devilBubbleNumber++;
                break;
            case -9:
                animalBubbleNumber++;
                break;
            case -8:
                animalBubbleNumber++;
                break;
            case -4:
                animalBubbleNumber++;
                break;
        }
    }

    /// <summary>
    /// Each quest receives the full count gathered since Start, not just the change since the last
    /// save. Calling this twice sends the same totals again.
    /// </summary>
    public void SaveBubbleCounter()
    {
        try
        {
            // Without PelneVia.pelneVia nothing is saved at all, and the counters keep their
            // values.
            if (PelneVia.pelneVia == null)
            {
                return;
            }
            List<QuestItemInprogress> inProgressList = QuestManager.instance.listQuestItemInprogress;
            if (PelneVia.pelneVia != null && inProgressList.Count > 0)
            {
                for (var i = 0; i < inProgressList.Count; i++)
                {
                    // Quest types with no matching case, and the codes that have no quest string,
                    // are silently skipped.
                    switch (inProgressList[i].bubbleType)
                    {
                        case "red":
                            QuestManager.instance.UpdateQuestProgress(inProgressList[i].level, redBubbleNumber);
                            break;
                        case "blue":
                            QuestManager.instance.UpdateQuestProgress(inProgressList[i].level, blueBubbleNumber);
                            break;
                        case "yellow":
                            QuestManager.instance.UpdateQuestProgress(inProgressList[i].level, yellowBubbleNumber);
                            break;
                        case "line-blast":
                            QuestManager.instance.UpdateQuestProgress(inProgressList[i].level, lineBlastBubbleNumber);
                            break;
                        case "devil":
                            QuestManager.instance.UpdateQuestProgress(inProgressList[i].level, devilBubbleNumber);
                            break;
                        case "animal":
                            QuestManager.instance.UpdateQuestProgress(inProgressList[i].level, animalBubbleNumber);
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }
}
