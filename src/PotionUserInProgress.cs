/*
 * Holds one in-progress potion entry for a user as public fields, filled either one by one or
 * through the ten-argument constructor. ToDictionary flattens them into a string-keyed map whose
 * keys are hyphenated lowercase forms of the field names, so endTime becomes "end-time".
 */
using System.Collections.Generic;
using UnityEngine;

public class PotionUserInProgress
{
    public string bubble;
    public string endTime;
    public string finishedCondition;
    public int finishedNumber;
    public int number;
    public string reward;
    public int rewardNumber;
    public string startTime;
    public int timeWaiting;
    public string typeLevel;

    /// <summary>
    /// Leaves every string null and every int zero, so fields can be assigned one by one afterward.
    /// </summary>
    public PotionUserInProgress() { }

    public PotionUserInProgress(string bubble, string endTime, string finishedCondition, int finishedNumber, int number, 
        string reward, int rewardNumber, string startTime, int timeWaiting, string typeLevel)
    {
        this.bubble = bubble;
        this.endTime = endTime;
        this.finishedCondition = finishedCondition;
        this.finishedNumber = finishedNumber;
        this.number = number;
        this.reward = reward;
        this.rewardNumber = rewardNumber;
        this.startTime = startTime;
        this.timeWaiting = timeWaiting;
        this.typeLevel = typeLevel;
    }

    /// <summary>
    /// Builds a new dictionary on each call; the ints are boxed as object, and a null string is
    /// stored as a null value rather than left out.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, object> ToDictionary()
    {
        return new System.Collections.Generic.Dictionary<string, object>
        {
            { "bubble", bubble },
            { "end-time", endTime },
            { "finished-condition", finishedCondition },
            { "finished-number", finishedNumber },
            { "number", number },
            { "reward", reward },
            { "reward-number", rewardNumber },
            { "start-time", startTime },
            { "time-waiting", timeWaiting },
            { "type-level", typeLevel }
        };
    }
}
