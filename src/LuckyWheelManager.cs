/*
 * Holds the lucky-wheel settings in one persistent instance. InitLuckyWheelData parses a JSON
 * configuration into the spin interval, the video-spin limit, the notification data and a list of
 * weighted gifts. The start of the current wait is kept in PlayerPrefs as local-clock ticks:
 * SetSpinWaitingTime writes it and DeleteSpinWaitingTime clears it. PopupSessionManager compares
 * that start against intervalTime to decide when the wheel popup is due.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

public class LuckyWheelManager : MonoBehaviour
{
	public static LuckyWheelManager Instance;

	public const string CURRENT_LUCKY_WhEEL_DATA = "current_lucky_wheel_data";
	public const string CURRENT_SPIN_WAITING_TIME = "current_spin_waiting_time";
	public const string LUCKY_WHEEL_NOTIFICATION = "lucky_wheel_notification";

	public NotificationData notificationData {
		get;
		set;
	}

	[HideInInspector]
	public List<LuckyWheelGift> luckyWheelGifts = new List<LuckyWheelGift> ();
	[HideInInspector]
	public int intervalTime = 1800;
	public int numberCanTurnWheelByVideo;

	#region Getter

	public bool isInitedData {
		get;
		private set;
	}

	#endregion

	#region Unity Callbacks
	/// <summary>
	/// The first instance becomes Instance and survives scene loads, and any later copy is
	/// destroyed at once, so Instance keeps pointing at the first one.
	/// </summary>
	private void Awake ()
	{
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			DestroyImmediate (gameObject);
		}
	}

	#endregion

	public void InitLuckyWheelData ()
	{
		try {
			// Parsing runs again on each call until it has succeeded once.
			if (isInitedData) {
				return;
			}

			// The configuration string comes from PlayerPrefUtils, with the inline JSON passed as
			// its default.
			string luckyWheelDataStr = PlayerPrefUtils.getStringValue ("lucky_wheel", @"{
  ""interval_time"": 3600,
  ""number_can_turn_wheel_by_video"": 2,
  ""notification"": {
    ""title"": ""Lucky wheel available"",
    ""message"": ""Come and spin your lucky wheel!"",
    ""small_icon"": ""url"",
    ""large_icon"": ""url"",
    ""color"": ""white"",
    ""screen"": ""lucky_wheel"",
    ""sound"": """"
  },
  ""gifts"": [
    {
      ""type"": ""coin"",
      ""number"": 2,
      ""double"": 1,
      ""rate"": 30
    },
    {
      ""type"": ""coin"",
      ""number"": 4,
      ""double"": 1,
      ""rate"": 25
    },
    {
      ""type"": ""coin"",
      ""number"": 6,
      ""double"": 1,
      ""rate"": 18
    },
    {
      ""type"": ""coin"",
      ""number"": 8,
      ""double"": 1,
      ""rate"": 14
    },
    {
      ""type"": ""coin"",
      ""number"": 10,
      ""double"": 1,
      ""rate"": 8
    },
    {
      ""type"": ""coin"",
      ""number"": 12,
      ""double"": 1,
      ""rate"": 5
    }
  ]
}");
			notificationData = new NotificationData ();
			Dictionary<string, object> luckyWheelData = Json.Deserialize (luckyWheelDataStr) as Dictionary<string, object>;
			// intervalTime is in seconds; PopupSessionManager multiplies it by 10,000,000 to
			// compare it with tick counts.
			intervalTime = int.Parse (luckyWheelData ["interval_time"].ToString ());
			numberCanTurnWheelByVideo = int.Parse (luckyWheelData["number_can_turn_wheel_by_video"].ToString ());
			Dictionary<string, object> notification = luckyWheelData ["notification"] as Dictionary<string, object>;
			notificationData.getNotificationInfo (notification);
			List<object> gifts = (List<object>)luckyWheelData ["gifts"];
			luckyWheelGifts.Clear ();

			foreach (Dictionary<string, object> gift in gifts) {
				LuckyWheelGift newGift = new LuckyWheelGift ();
				newGift.type = (string)gift ["type"];
				newGift.number = int.Parse (gift ["number"].ToString ());
				// Only a value of exactly 1 turns doubleReward on; 0 or any other number leaves it
				// off.
				newGift.doubleReward = int.Parse (gift ["double"].ToString ()) == 1 ? true : false;
				// Rates are stored as given; the default ones (30, 25, 18, 14, 8 and 5) add up to
				// 100.
				newGift.rate = float.Parse (gift ["rate"].ToString ());
				luckyWheelGifts.Add (newGift);
			}
			// This flag is set last, so a failure anywhere above is logged and leaves it false.
			isInitedData = true;
		} catch (Exception ex) {
			Debug.LogException (ex);
		}
	}

	public long GetSpinWaitingTime ()
	{
		// Returns the stored start ticks, or 0 when no wait has been started, which makes the
		// popup check treat the wait as long over.
		return long.Parse (PlayerPrefs.GetString (CURRENT_SPIN_WAITING_TIME, "0"));
	}

	public void SetSpinWaitingTime ()
	{
		// These are local-time ticks in 100-nanosecond units, the same clock the popup check
		// reads.
		long curTime = DateTime.Now.Ticks;

		// Writes only when no start is stored, so repeated calls keep the first start time until
		// DeleteSpinWaitingTime clears it.
		if (!PlayerPrefs.HasKey (CURRENT_SPIN_WAITING_TIME)) {
			PlayerPrefs.SetString (CURRENT_SPIN_WAITING_TIME, curTime.ToString ());
		}
	}

	public void DeleteSpinWaitingTime ()
	{
		if (PlayerPrefs.HasKey (CURRENT_SPIN_WAITING_TIME)) {
			PlayerPrefs.DeleteKey (CURRENT_SPIN_WAITING_TIME);
		}
	}

	public void SetLuckyWheelNotification (bool isOn)
	{
		int value = isOn ? 1 : 0;
		PlayerPrefs.SetInt (LUCKY_WHEEL_NOTIFICATION, value);

		if (!isOn) {
			PelneVia.pelneVia.DeleteLuckyWheelNotification ();
		}
	}

	public bool GetNotificationSetting ()
	{
		// Defaults to 1, so notifications count as on until SetLuckyWheelNotification stores 0.
		return PlayerPrefs.GetInt (LUCKY_WHEEL_NOTIFICATION, 1) == 1 ? true : false;
	}

	public bool canTurnWheelByVideo ()
	{
		if (VideoController.instance == null) {
			return false;
		}

		// With a limit of 2, counts 0 and 1 pass and a third video spin is refused; a video must
		// also be available.
		if (GlobalData.numberTurnWheelByVideo < Instance.numberCanTurnWheelByVideo && VideoController.instance.isVideoAvailable ()) {
			return true;
		}
		return false;
	}
}

[Serializable]
public class LuckyWheelGift
{
	public string type;
	public int number;
	public bool doubleReward;
	public float rate;
}
