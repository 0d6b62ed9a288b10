/*
 * Keeps the daily gift calendar. It parses a stored JSON schedule, or a built-in default, into one
 * item per day sorted by day, then compares the saved timestamp, day and ready flag with the clock
 * to make a gift claimable, advance the streak or restart it at day 0. InitDailyGiftData must run
 * once before the other members are read. A claim calls SetTimeForNextDailyGift, and
 * AutoSetCurrentGift advances the day once the interval passes. State is held in properties and
 * mirrored to PlayerPrefs through the Set methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class DailyGiftManager : MonoBehaviour {

    public static DailyGiftManager Instance;

    /// <summary>
    /// DateTime ticks are 100 ns, so a second is 10,000,000 ticks and a day is 86,400 seconds.
    /// </summary>
    public const long TICKS_IN_DAY = 864000000000;
    public const long SECONDS_IN_DAY = 86400;
    public const long TICKS_IN_SECOND = 10000000;

    public const string CURRENT_GIFT_DAY = "current_gift_day";
    public const string LAST_DAILYGIFT_TIMESTAMP = "last_dailygift_timestamp";
    public const string READY_FOR_DAILY_GIFT = "ready_for_daily_gift";
    public const string DAILY_GIFT_NOTIFICATION = "daily_gift_notification";
    public const string FIRST_TIME_OPEN_APP_WITH_DAILYGIFT = "first_time_open_app_with_dailygift";
	public const int MAX_SHOW_DAILY_GIFT = 5;

    private long lastDailyGiftTimestamp;
    public bool isInitedData { get; private set; }
    [HideInInspector]
    public List<DailyGiftItem> dailyGiftItems = new List<DailyGiftItem>();
    [HideInInspector]
    public long intervalTime = SECONDS_IN_DAY;
    /// <summary>
    /// 1-based calendar day; 0 means a new or reset streak with no day reached.
    /// </summary>
    public int currentGiftDay { get; private set; }
    public bool readyForDailyGift { get; private set; }

    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    public void InitDailyGiftData()
    {
        try
        {
            // Parses once; a retry after a failed parse starts from an empty list.
            if (isInitedData) return;

            var jsonStr = PlayerPrefUtils.getStringValue("daily_gift", "{\"interval\":84600,\"days\":[{\"day\":\"1,2,3,4,8,9,10,11,12,13,14,15,16,17,18,19,20\",\"gift_type\":\"coin\",\"gift_number\":\"10\",\"double_reward\":0},{\"day\":\"5,6,7\",\"gift_type\":\"coin\",\"gift_number\":\"15\",\"double_reward\":1}]}");
            var dict = Json.Deserialize(jsonStr) as Dictionary<string, object>;
            intervalTime = long.Parse(dict["interval"].ToString());
            var giftList = (List<object>)dict["days"];
            dailyGiftItems.Clear();

            foreach (Dictionary<string, object> gift in giftList)
            {
                var dayStrs = gift["day"].ToString();
                // Each listed day becomes its own item with the group's gift, e.g. "5,6,7" yields
                // days 5, 6 and 7.
                var dayArr = dayStrs.Split(',');
                foreach (var day in dayArr)
                {
                    var item = new DailyGiftItem();
                    item.day = int.Parse(day);
                    item.giftType = gift["gift_type"].ToString();
                    item.giftNumber = int.Parse(gift["gift_number"].ToString());
                    item.doubleReward = int.Parse(gift["double_reward"].ToString()) == 1 ? true : false;
                    dailyGiftItems.Add(item);
                }
            }

            //get a order list
            dailyGiftItems.Sort();

            readyForDailyGift = false;
            long currentTimeStamp = DateTime.Now.Ticks;

            var lastTimeStampStr = PlayerPrefs.GetString(LAST_DAILYGIFT_TIMESTAMP, string.Empty);

            // An unclaimed gift from a past session stays claimable at the saved day, whatever
            // time has passed.
            if (IsReadyForDailyGift())
            {
                readyForDailyGift = true;
                currentGiftDay = PlayerPrefs.GetInt(CURRENT_GIFT_DAY, 0);
                if (!string.IsNullOrEmpty(lastTimeStampStr))
                    lastDailyGiftTimestamp = long.Parse(lastTimeStampStr);
            }
            else if (string.IsNullOrEmpty(lastTimeStampStr))
            {
                //new user
                lastDailyGiftTimestamp = currentTimeStamp;
                // A new user starts at day 0 with the clock running from now, so day 1 becomes
                // claimable one interval later.
                currentGiftDay = 0;
                SetCurrentGiftDay(currentGiftDay);
                SetDailyGiftTimeStamp(currentTimeStamp);
            }
            else
            {
                lastDailyGiftTimestamp = long.Parse(lastTimeStampStr);
                currentGiftDay = PlayerPrefs.GetInt(CURRENT_GIFT_DAY, 0);

                // More than two intervals since the last claim counts as a missed day and restarts
                // both the streak and the clock. With an interval of 86,400 seconds, a 50-hour gap
                // resets while a 30-hour gap advances one day.
                if ((currentTimeStamp - lastDailyGiftTimestamp) > (intervalTime * TICKS_IN_SECOND) * 2)
                {
                    currentGiftDay = 0;
                    lastDailyGiftTimestamp = currentTimeStamp;
                    SetDailyGiftTimeStamp(currentTimeStamp);
                    SetCurrentGiftDay(currentGiftDay);
                }
                else if ((currentTimeStamp - lastDailyGiftTimestamp) > intervalTime * TICKS_IN_SECOND)
                {
                    // Going past the last day wraps to day 1, e.g. with 20 items day 20 advances
                    // to 1.
                    currentGiftDay++;
                    if (currentGiftDay > dailyGiftItems.Count)
                        currentGiftDay = 1;
                    SetReadyForDailyGift(true);
                    SetCurrentGiftDay(currentGiftDay);
                }
            }

            // Add daily gift notification on first time user open app
            if (PlayerPrefs.GetInt(FIRST_TIME_OPEN_APP_WITH_DAILYGIFT, 0) == 0)
            {
                // This first-run schedule ignores the notification setting, unlike
                // SetTimeForNextDailyGift.
                PlayerPrefs.SetInt(FIRST_TIME_OPEN_APP_WITH_DAILYGIFT, 1);
                PelneVia.pelneVia.AddDailyGiftNotification(intervalTime.ToString());
            }

            isInitedData = true;
        }
        catch (Exception ex)
        {
            // Any parse or lookup failure leaves the gift not ready and isInitedData false.
            readyForDailyGift = false;
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Records a claim: restarts the interval clock from now, clears the ready flag and, if
    /// notifications are on, schedules the next reminder.
    /// </summary>
    public void SetTimeForNextDailyGift()
    {
        long currentTimeStamp = DateTime.Now.Ticks;
        SetDailyGiftTimeStamp(currentTimeStamp);
        lastDailyGiftTimestamp = currentTimeStamp;

        SetReadyForDailyGift(false);

        if (GetNotificationSetting())
        {
            PelneVia.pelneVia.AddDailyGiftNotification(intervalTime.ToString());
        }
    }

    /// <summary>
    /// Returns a five-day window sorted by day. Above day 2 it takes the two days before, the day
    /// itself and the two after, so day 6 gives days 4–8; otherwise it takes days 1–5. Day d sits
    /// at index d − 1.
    /// </summary>
    public List<DailyGiftItem> GetCurrentFiveDays()
    {
		var list = new List<DailyGiftItem>();
        if (dailyGiftItems.Count > 0)
        {
            if (currentGiftDay > 2)
            {
                for (int i = currentGiftDay - 1; i >= currentGiftDay - 2; i--)
                {
                    list.Add(dailyGiftItems[i - 1]);
                }
                list.Add(dailyGiftItems[currentGiftDay - 1]);

                for (int i = currentGiftDay + 1; i <= currentGiftDay + 2; i++)
                {
                    list.Add(dailyGiftItems[(i - 1) % dailyGiftItems.Count]);
                }
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    list.Add(dailyGiftItems[i]);
                }
            }
        }
		list.Sort ();
		return list;
    }

    public void SetDailyGiftTimeStamp(long timeStamp)
    {
        PlayerPrefs.SetString(LAST_DAILYGIFT_TIMESTAMP, timeStamp.ToString());
    }

    public void SetCurrentGiftDay(int day)
    {
        PlayerPrefs.SetInt(CURRENT_GIFT_DAY, day);
    }

    public void SetReadyForDailyGift(bool ready)
    {
        readyForDailyGift = ready;
        PlayerPrefs.SetInt(READY_FOR_DAILY_GIFT, ready ? 1 : 0);
    }

    public bool IsReadyForDailyGift()
    {
        return (PlayerPrefs.GetInt(READY_FOR_DAILY_GIFT, 0) == 1) ? true : false;
    }

    public string GetDailyGiftTimeLeftMsg()
    {
        double timeLeft = 0;

        // Seconds left = interval − (now − last claim), with both tick counts converted to
        // seconds; an interval of 86,400 with 86,000 elapsed leaves 400, shown as 00:06:40.
        timeLeft = intervalTime - ((TimeSpan.FromTicks(DateTime.Now.Ticks).TotalSeconds - (TimeSpan.FromTicks(lastDailyGiftTimestamp).TotalSeconds)));

        return SecondsToTimeFormatter(timeLeft);
    }

    public bool CheckCurrentDayEnd()
    {
        // Zero or below means the interval has fully elapsed.
        var timeLeft = intervalTime - ((TimeSpan.FromTicks(DateTime.Now.Ticks).TotalSeconds - (TimeSpan.FromTicks(lastDailyGiftTimestamp).TotalSeconds)));
        if (timeLeft <= 0)
            return true;
        return false;
    }

    /// <summary>
    /// Advances the day and marks it ready without resetting the clock; only a claim restarts it.
    /// </summary>
    public void AutoSetCurrentGift()
    {
        currentGiftDay ++;
        if(currentGiftDay > dailyGiftItems.Count)
        {
            currentGiftDay = 1;
        }
        SetReadyForDailyGift(true);
        SetCurrentGiftDay(currentGiftDay);
    }

    string SecondsToTimeFormatter(double seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        // Using total hours keeps spans longer than a day, e.g. 90,000 seconds formats as
        // 25:00:00.
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    public bool GetNotificationSetting()
    {
        // Notifications count as on until the player switches them off.
        return PlayerPrefs.GetInt(DAILY_GIFT_NOTIFICATION, 1) == 1 ? true : false;
    }
}

[Serializable]
public class DailyGiftItem : IComparable
{
    public int day;
    public string giftType;
    public int giftNumber;
    public bool doubleReward;

    /// <summary>
    /// Orders ascending by day, so Sort puts day 1 first.
    /// </summary>
    public int CompareTo(object obj)
    {
        DailyGiftItem other = obj as DailyGiftItem;
        if (other.day < this.day)
        {
            return 1;
        }
        if (other.day > this.day)
        {
            return -1;
        }
        return 0;
    }
}
