/*
 * Reads the potion configuration JSON from prefs into notification data and a list of PotionData
 * entries. getPotionInfo splits the root object into its "notification" and "potion" parts and
 * passes each on. Parse errors are logged with the current level and not rethrown, so callers get
 * whatever was filled before the failure.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PotionInfo  {

    public NotificationData notificationData { get; set; }
    public List<PotionData> lstPotionDatas { get; set; }
    
    public PotionInfo()
    {
        notificationData = new NotificationData();
        lstPotionDatas = new List<PotionData>();
    }
    public void getPotionInfo()
    {
        string json = PlayerPrefUtils.getPotionData();
        try
        {
            // An empty or missing string leaves the empty defaults set by the constructor.
            if (string.IsNullOrEmpty(json))
                return;
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            var notification = dict["notification"] as Dictionary<string, object>;
            var potion = dict["potion"] as List<object>;

            this.notificationData.getNotificationInfo(notification);
            this.getListPotion(potion);

        }
        catch (Exception ex)
        {
            Debug.LogException(new Exception(ex.Message + "- level:" + GlobalData.GetCurrentLevel2()));
        }
    }
    private void getListPotion(List<object> lstPotionData)
    {
        try
        {
            // An empty or missing potion array keeps the earlier list instead of clearing it.
            if (lstPotionData == null || lstPotionData.Count <= 0)
                return;
            this.lstPotionDatas = new List<PotionData>();

            // Each entry must be a dictionary holding every key read below. A missing key or a
            // non-numeric field ends the loop, and the entries added before it stay in the list.
            foreach (Dictionary<string, object> item in lstPotionData)
            {
                PotionData potionData = new PotionData();
                potionData.level = item["level"].ToString();
                potionData.bubble = item["bubble"].ToString();
                potionData.condition = item["finished-condition"].ToString();
                // Numeric fields are read as text, trimmed and then parsed, so padded values like
                // " 5" are accepted.
                potionData.finish_num = int.Parse(item["finished-number"].ToString().Trim());
                potionData.reward_num = int.Parse(item["reward-number"].ToString().Trim());
                potionData.required_num = int.Parse(item["number"].ToString().Trim());
                potionData.reward = item["reward"].ToString().Trim();
                potionData.time_waiting = int.Parse(item["time-waiting"].ToString().Trim());
                this.lstPotionDatas.Add(potionData);

            }


        }
        catch (Exception ex)
        {
            Debug.LogException(new Exception(ex.Message + "- level:" + GlobalData.GetCurrentLevel2()));
        }
    }
}
[Serializable]
public class PotionData
{
    public string level;
    public string type_level;
    public string bubble;
    public int required_num;
    public string condition;
    public int finish_num ;
    public int time_waiting;
    public string reward;
    public int reward_num;
    
}
