/*
 * Keeps the player's lives in PlayerPrefs. Lives go up to LMConfig.BASIC_LIFE_SLOTS plus the extra
 * slots won (at most LMConfig.MAX_EXTRA_LIFE_SLOTS). While below that, one life comes back every
 * LMConfig.REFILL_LIFE_SECONDS, counted from a stored DateTime.Now tick stamp, so the time passed
 * while the game was closed counts too. Unlimited-lives time is stored as the tick stamp where it
 * ends (DateTime.MaxValue for ever); during it no life is lost.
 */
using System;
using UnityEngine;

public class LivesManager : MonoBehaviour
{
    public static LivesManager instance = null;

    public const string CURRENT_LIVES = "current_lives";
    /// <summary>
    /// Ticks of the moment the running refill started; while lives are full it is kept at "now".
    /// </summary>
    public const string LAST_REFILL_TIMESTAMP = "last_refill_life_timestamp";
    public const string UNLIMITED_LIVES_END_TIMESTAMP = "unlimited_lives_end_timestamp";
    public const string EXTRA_LIFE_SLOTS = "extra_life_slots";

    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Brings the stored lives up to date with the current config; a life noted to be lost because
    /// the game was left in the middle of a level is taken now.
    /// </summary>
    public void Init()
    {
        UpdateLives();
        if (PelneVia.pelneVia != null && PelneVia.pelneVia.IsLoseLifeOnApplicationQuit())
        {
            PelneVia.pelneVia.NoteToLoseLifeOnApplicationQuit(0);
            if (CanLooseLife())
            {
                LooseOneLife();
            }
        }
    }

    private int GetMaxLives()
    {
        return LMConfig.BASIC_LIFE_SLOTS + Mathf.Min(PlayerPrefs.GetInt(EXTRA_LIFE_SLOTS, 0), LMConfig.MAX_EXTRA_LIFE_SLOTS);
    }

    private int GetCurrentLives()
    {
        return UpdateLives();
    }

    public bool CanPlay()
    {
        return IsInUnlimitedLivesTime() || GetCurrentLives() > 0;
    }

    public bool CanLooseLife()
    {
        return !IsInUnlimitedLivesTime() && GetCurrentLives() > 0;
    }

    public void LooseOneLife()
    {
        int lives = UpdateLives();
        if (lives <= 0)
        {
            return;
        }
        // From full lives the refill timer starts now (UpdateLives keeps the stamp at now while full).
        PlayerPrefs.SetInt(CURRENT_LIVES, lives - 1);
    }

    public void AddOneLife()
    {
        int lives = UpdateLives();
        if (lives < GetMaxLives())
        {
            PlayerPrefs.SetInt(CURRENT_LIVES, lives + 1);
            UpdateLives();
        }
    }

    public bool IsMaxLives()
    {
        return GetCurrentLives() >= GetMaxLives();
    }

    public bool CanRefillLives()
    {
        return !IsMaxLives();
    }

    public void RefillAllLives()
    {
        PlayerPrefs.SetInt(CURRENT_LIVES, GetMaxLives());
        SetTimestamp(LAST_REFILL_TIMESTAMP, DateTime.Now.Ticks);
    }

    public string GetCurrentLivesMsg()
    {
        return GetCurrentLives().ToString();
    }

    /// <summary>
    /// The unlimited time left while in it ("Full" when it is for ever), "Full" when lives are
    /// full, else the time until the next life.
    /// </summary>
    public string GetTimeLeftMsg()
    {
        if (IsInUnlimitedLivesTime())
        {
            long end = GetTimestamp(UNLIMITED_LIVES_END_TIMESTAMP, 0);
            if (end == DateTime.MaxValue.Ticks)
            {
                return LMConfig.TEXT_FULL_LIVES;
            }
            long secondsLeft = (end - DateTime.Now.Ticks + TimeSpan.TicksPerSecond - 1) / TimeSpan.TicksPerSecond;
            return SecondsToTimeFormatter((int)Math.Min(secondsLeft, int.MaxValue));
        }
        if (IsMaxLives())
        {
            return LMConfig.TEXT_FULL_LIVES;
        }
        return SecondsToTimeFormatter(GetSecondsToNextLife());
    }

    private int GetSecondsToNextLife()
    {
        UpdateLives();
        long elapsed = DateTime.Now.Ticks - GetTimestamp(LAST_REFILL_TIMESTAMP, DateTime.Now.Ticks);
        long left = LMConfig.REFILL_LIFE_SECONDS * TimeSpan.TicksPerSecond - elapsed;
        return (int)Math.Max(0, (left + TimeSpan.TicksPerSecond - 1) / TimeSpan.TicksPerSecond);
    }

    /// <summary>
    /// An hour or more shows as whole hours ("3 hrs"), less as minutes and seconds ("29:59").
    /// </summary>
    public string SecondsToTimeFormatter(int seconds)
    {
        if (seconds >= 3600)
        {
            return (seconds / 3600) + " " + LMConfig.TEXT_HOURS_LEFT;
        }
        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }

    public bool IsInUnlimitedLivesTime()
    {
        return DateTime.Now.Ticks < GetTimestamp(UNLIMITED_LIVES_END_TIMESTAMP, 0);
    }

    public bool CanGetUnlimitedLives()
    {
        return !IsInUnlimitedLivesTime();
    }

    /// <summary>
    /// Adds the seconds to the unlimited time left (or starts it now); int.MaxValue means for ever.
    /// </summary>
    public void GetUnlimitedLives(int seconds)
    {
        long end = GetTimestamp(UNLIMITED_LIVES_END_TIMESTAMP, 0);
        if (seconds == int.MaxValue || end == DateTime.MaxValue.Ticks)
        {
            end = DateTime.MaxValue.Ticks;
        }
        else
        {
            end = Math.Max(end, DateTime.Now.Ticks) + seconds * TimeSpan.TicksPerSecond;
        }
        SetTimestamp(UNLIMITED_LIVES_END_TIMESTAMP, end);
    }

    public bool CanGetExtraLifeSlot()
    {
        return PlayerPrefs.GetInt(EXTRA_LIFE_SLOTS, 0) < LMConfig.MAX_EXTRA_LIFE_SLOTS;
    }

    public void GetExtraLifeSlot(int number)
    {
        UpdateLives();
        int slots = Mathf.Min(PlayerPrefs.GetInt(EXTRA_LIFE_SLOTS, 0) + number, LMConfig.MAX_EXTRA_LIFE_SLOTS);
        PlayerPrefs.SetInt(EXTRA_LIFE_SLOTS, slots);
    }

    /// <summary>
    /// Adds the lives refilled since the stored stamp and moves the stamp on by the time they
    /// used; with full lives the stamp is set to now. Returns the lives.
    /// </summary>
    private int UpdateLives()
    {
        int max = GetMaxLives();
        long now = DateTime.Now.Ticks;
        int lives = PlayerPrefs.GetInt(CURRENT_LIVES, max);
        long lastRefill = GetTimestamp(LAST_REFILL_TIMESTAMP, now);
        if (lives < max)
        {
            long refillTicks = LMConfig.REFILL_LIFE_SECONDS * TimeSpan.TicksPerSecond;
            if (refillTicks <= 0)
            {
                lives = max;
            }
            else
            {
                long refilled = Math.Min(max - lives, Math.Max(0, now - lastRefill) / refillTicks);
                lives += (int)refilled;
                lastRefill += refilled * refillTicks;
            }
        }
        if (lives >= max)
        {
            lastRefill = now;
        }
        PlayerPrefs.SetInt(CURRENT_LIVES, lives);
        SetTimestamp(LAST_REFILL_TIMESTAMP, lastRefill);
        return lives;
    }

    private long GetTimestamp(string key, long defaultValue)
    {
        string value = PlayerPrefs.GetString(key, string.Empty);
        return string.IsNullOrEmpty(value) ? defaultValue : long.Parse(value);
    }

    private void SetTimestamp(string key, long ticks)
    {
        PlayerPrefs.SetString(key, ticks.ToString());
    }
}
