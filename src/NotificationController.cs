using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#if UNITY_IOS
using UnityEngine.iOS;
#endif
using Assets.SimpleAndroidNotifications;
using Firebase.Messaging;

public class NotificationController : MonoBehaviour {
	public static NotificationController notification; 
    string cloudMessageTokenid = string.Empty;

	void Awake(){
		notification = this;
	}

	public void StopNotification(int id)
	{
        NotificationManager.Cancel(id);
	}

    public void SubMessageFromFireBase()
    {
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        FirebaseMessaging.TokenReceived += OnTokenReceived;
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        try
        {
            //From data
            Debug.Log("Received a new message");
            var notification = e.Message.Notification;
            IDictionary<string, string> data = e.Message.Data;

            string screen = string.Empty;
            if (data != null && data.Count > 0 && data.ContainsKey("screen"))
            {
                screen = data["screen"];
                if (screen.Equals("lucky_wheel"))
                {
                    GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.LUCKY_WHEEL;
                }
                else if (screen.Equals("potion"))
                {
                    GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.POTION;
                }
                else if (screen.Equals("quest"))
                {
                    GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.QUEST;
                }
                else if (screen.Equals("sale_off"))
                {
                    GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.SALE_OFF;
                }
                else if (screen.Equals("daily_task"))
                {
                    GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.DAILY_TASK;
                }
                else GlobalData.autoOpenPopup = GlobalData.Auto_Open_Popup.NONE;
            }

            //Event
            var isClickedFromBackground = "no";
            if (notification != null)
                isClickedFromBackground = "yes";

            var level = PlayerPrefUtils.getLastLevelPlay();
            string[] keys = new string[] { "level", "screen", "focus_game" };
            string[] values = new string[] { level, screen, isClickedFromBackground };
            PelneVia.pelneVia.SendEventWithMoreParam("notification_opened", keys, values);
        }
        catch(Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        cloudMessageTokenid = token.Token;
        Debug.Log("Received Registration Token");
    }

    public string getCloundMessageTokenId()
    {
        return cloudMessageTokenid;
    }

    public void OnDestroy()
    {
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
    }
}
