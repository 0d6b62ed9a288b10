using UnityEngine;
using System.Collections.Generic;
using System;
using Mp.Obdalix.Utils;

[Serializable]
public class NotificationData
{
    public string title { get; set; }
    public string message { get; set; }
    public string small_icon { get; set; }
    public string large_icon { get; set; }
    public string color { get; set; }
    public string screen { get; set; }
    public string sound { get; set; }


    public void getNotificationInfo(Dictionary<string, object> notificationData)
    {
        try
        {
            if (notificationData == null )
            {
                return;
            }

            title = notificationData["title"].ToString();
            message = notificationData["message"].ToString();
            small_icon = notificationData["small_icon"].ToString();
            large_icon = notificationData["large_icon"].ToString();
            color = notificationData["color"].ToString();
            screen = notificationData["screen"].ToString();
            sound = notificationData["sound"].ToString();
        }
        catch (Exception e)
        {
            Debug.LogException(new Exception(e.Message + "- level:" + GlobalData.GetCurrentLevel2()));
        }

    }


    public void showData()
    {
        Debug.Log("===============title:" + title);
        Debug.Log("===============message:" + message);
        Debug.Log("===============small_icon:" + small_icon);
        Debug.Log("===============large_icon:" + large_icon);
        Debug.Log("===============color:" + color);
        Debug.Log("===============screen:" + screen);
        Debug.Log("===============sound:" + sound);
    }
  
}
