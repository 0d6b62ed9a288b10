/*
 * Holds the text fields of a push notification, filled from a key/value dictionary and printable
 * to the log for checking.
 */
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


    /// <summary>
    /// A null dictionary leaves all fields as they were. Missing keys and null values become null,
    /// and other values are stored through ToString. Any exception is logged with the current level
    /// appended instead of propagating.
    /// </summary>
    public void getNotificationInfo(Dictionary<string, object> notificationData)
    {
        try
        {
            if (notificationData == null )
            {
                return;
            }

            title = GetValue(notificationData, "title");
            message = GetValue(notificationData, "message");
            small_icon = GetValue(notificationData, "small_icon");
            large_icon = GetValue(notificationData, "large_icon");
            color = GetValue(notificationData, "color");
            screen = GetValue(notificationData, "screen");
            sound = GetValue(notificationData, "sound");
        }
        catch (Exception e)
        {
            Debug.LogException(new Exception(e.Message + "- level:" + GlobalData.GetCurrentLevel2()));
        }

    }


    private static string GetValue(Dictionary<string, object> data, string key)
    {
        object value;
        // TryGetValue avoids a KeyNotFoundException for absent keys.
        return data.TryGetValue(key, out value) && value != null ? value.ToString() : null;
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
