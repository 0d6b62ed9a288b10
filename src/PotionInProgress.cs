/*
 * Shows a timed potion gift counting down to a ready-to-claim state, reading its start time,
 * duration, finish price and flags from PlayerPrefs. OnEnable and FinishQuickly both go through
 * InitTimeProgress, which loads the saved state, fills the reward and finish buttons and picks the
 * in-progress or finished layout. Update then calls SetTimeDisplay every frame until the static
 * finishCountDown flag is set. The two finish-quickly actions lower or clear the stored finish
 * count, and FinishQuickly only marks the potion done once that count is zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

public class PotionInProgress : MonoBehaviour
{
    public const long TICKS_IN_SECONDS = TimeSpan.TicksPerSecond;
    public const long TICKS_IN_MINUTES = TimeSpan.TicksPerSecond * 60;
    public const string START_GET_POTION = "START_GET_POTION";
    /// <summary>
    /// Static, so one finished state is shared by every instance; once set, Update stops refreshing
    /// the countdown.
    /// </summary>
    public static bool finishCountDown = false;
    public Text tileText, timeDisplay, rewardNumber;
    public Image rewardIcon, progressBar;
    public GameObject btnWatchVideo;
    public GameObject btnBuy;
    public GameObject btnClaim;
    public GameObject handClaim;
    /// <summary>
    /// Loaded from the "FinishQuickly" pref on enable; when true, InitTimeProgress shows the
    /// finished layout whatever the remaining time.
    /// </summary>
    public static bool finishQuickly;
    public Text title, description;
    long currentTime = 0;
    long deltaTime = 0;
    long timeRemaining = 0;
    /// <summary>
    /// Tick stamp of the last text refresh; starting at 0 makes the first SetTimeDisplay call
    /// redraw at once.
    /// </summary>
    long lastTime = 0;
    /// <summary>
    /// Duration in seconds, from the "PotionTime" pref; it is multiplied by TICKS_IN_SECONDS before
    /// being compared with tick values.
    /// </summary>
    int potionTime = 0;
    long start_time = 0;

    void OnEnable()
    {
        finishQuickly = PlayerPrefs.GetInt("FinishQuickly", 0) == 1 ? true : false;
        InitTimeProgress();
    }

    void Update()
    {
        if (!finishCountDown)
        {
            int potionIndex = PlayerPrefs.GetInt("Potion", -1);
            if (potionIndex != -1)
            {
                SetTimeDisplay();
            }
        }
    }
    public void SetTimeDisplay()
    {
        // Fill is elapsed over total ticks. For a 90 second potion started 30 s ago the bar is
        // 30/90 ≈ 0.33 and 60 s remain, shown as "00:01:00".
        currentTime = DateTime.Now.Ticks;
        long elapsedTime = currentTime - start_time;
        progressBar.fillAmount = (float)elapsedTime / (float)(potionTime * TICKS_IN_SECONDS);
        timeRemaining = (potionTime * TICKS_IN_SECONDS) - elapsedTime;

        // Strictly past the end time, so the exact end tick still counts as running here, while
        // InitTimeProgress uses >= and treats it as finished.
        if (currentTime > (start_time + potionTime * TICKS_IN_SECONDS))
        {
            finishCountDown = true;
            btnWatchVideo.SetActive(false);
            btnBuy.SetActive(false);
            btnClaim.SetActive(true);
            if (title != null)
            {
                title.text = "Finished";
                description.text = "Your  gift is ready to get. Click claim to get it now";
            }
            // The claim hint hand stays hidden while the map tutorial runs, because the tutorial
            // leads the player itself.
            if (!MapTutorialController.instance.onTutorialProcess)
            {
                handClaim.SetActive(true);
            }
            timeDisplay.gameObject.SetActive(false);
        }
        else
        {
            deltaTime = currentTime - lastTime;
            // The text is rebuilt at most about once per second. Abs also triggers a redraw if the
            // clock jumped backwards by more than a second.
            if (Mathf.Abs(deltaTime) > TICKS_IN_SECONDS)
            {
                lastTime = currentTime;
                TimeSpan timeSpan = new TimeSpan(timeRemaining);

                timeDisplay.text = timeSpan.Hours.ToString("00") + ":" +
                            timeSpan.Minutes.ToString("00") + ":" +
                            timeSpan.Seconds.ToString("00");

            }
        }
    }
    public void InitTimeProgress()
    {
        // -1 means no potion is brewing, and then nothing on the panel is touched.
        int potionIndex = PlayerPrefs.GetInt("Potion", -1);
        if (potionIndex != -1)
        {
            SetButtonState(potionIndex);

            long now = DateTime.Now.Ticks;
            start_time = now;
            // The first time this runs with a potion active, "now" is saved as the start, so
            // elapsed time begins at zero. Later runs parse the saved tick count back.
            string startTimeString = PlayerPrefs.GetString(START_GET_POTION, string.Empty);
            if (string.IsNullOrEmpty(startTimeString))
            {
                PlayerPrefs.SetString(START_GET_POTION, now.ToString());
            }
            else
            {
                start_time = long.Parse(startTimeString);
            }
            potionTime = PlayerPrefs.GetInt("PotionTime", 0);
            long elapsedTime = now - start_time;

            // A quick finish forces a full bar even though the stored start time and duration are
            // unchanged.
            if (finishCountDown || finishQuickly)
                progressBar.fillAmount = 1;
            else
                progressBar.fillAmount = (float)elapsedTime / (float)(potionTime * TICKS_IN_SECONDS);
            timeRemaining = (potionTime * TICKS_IN_SECONDS) - (elapsedTime);

            // Any of the three conditions switches to the finished layout and sets the static
            // flag, which also stops the per-frame updates.
            if (now >= (start_time + potionTime * TICKS_IN_SECONDS) || finishCountDown || finishQuickly)
            {
                finishCountDown = true;
                btnWatchVideo.SetActive(false);
                btnBuy.SetActive(false);
                btnClaim.SetActive(true);
                if (title != null)
                {
                    title.text = "Finished";
                    description.text = "Your  gift is ready to get. Click claim to get it now";
                }
                if (!MapTutorialController.instance.onTutorialProcess && handClaim != null)
                {
                    handClaim.SetActive(true);
                }
                timeDisplay.gameObject.SetActive(false);
            }
            else
            {
                // Cleared explicitly because the flag is static and may still be set from an
                // earlier potion.
                finishCountDown = false;
                btnClaim.SetActive(false);
                if (title != null)
                {
                    title.text = "In Progress";
                    description.text = "Your  gift is being  shaped right now. Do you want to finish it quickly?";
                }
                if (handClaim != null)
                {
                    handClaim.SetActive(false);
                }
                timeDisplay.gameObject.SetActive(true);
                TimeSpan timeSpan = new TimeSpan(timeRemaining);

                timeDisplay.text = timeSpan.Hours.ToString("00") + ":" +
                            timeSpan.Minutes.ToString("00") + ":" +
                            timeSpan.Seconds.ToString("00");
            }
        }
    }

    private void SetButtonState(int indx)
    {
        // Reloads the potion table from prefs on every call, and then indexes it with the saved
        // potion index.
        PotionInfo potionInfo = new PotionInfo();
        potionInfo.getPotionInfo();
        PotionData data = potionInfo.lstPotionDatas[indx];
        SetRewardIcon(data.reward);

        rewardNumber.text = "x " + data.reward_num.ToString();
        // FinishNumber is the remaining finish count for video potions and the coin price for coin
        // potions.
        int finish_number = PlayerPrefs.GetInt("FinishNumber", 0);
        // For "watch" potions the video button is shown only when a video is available. For "coin"
        // potions the buy button is shown only while a price above zero remains. Any other
        // condition leaves both buttons as they were.
        if (data.condition == "watch")
        {
            if (finish_number > 0)
            {
                btnWatchVideo.transform.GetChild(0).GetComponent<Text>().text = "Finish " + finish_number.ToString();
                btnWatchVideo.SetActive(VideoController.instance.isVideoAvailable());
            }
            else
            {
                btnWatchVideo.transform.GetChild(0).GetComponent<Text>().text = "Finish";
                btnWatchVideo.SetActive(VideoController.instance.isVideoAvailable());
            }
            btnBuy.SetActive(false);
        }
        else if (data.condition == "coin")
        {
            if (finish_number > 0)
            {
                btnBuy.transform.GetChild(0).GetComponent<Text>().text = "Finish " + finish_number.ToString();
                btnBuy.SetActive(true);
            }
            else
            {
                btnBuy.SetActive(false);
            }

            btnWatchVideo.SetActive(false);
        }
    }
    public void SetRewardIcon(string rew)
    {
        PotionController potionController;
        // Falls back to a PotionController in the parent hierarchy when no static instance is
        // registered yet.
        if (PotionController.instance == null)
        {
            potionController = this.GetComponentInParent<PotionController>();
        }
        else
        {
            potionController = PotionController.instance;
        }

        // Maps the reward name to a fixed slot in the rewards sprite array. Unknown names use the
        // coin sprite in slot 0.
        switch (rew)
        {
            case "coin":
                rewardIcon.sprite = potionController.rewards[0];
                break;
            case "extra-bubble":
                rewardIcon.sprite = potionController.rewards[1];
                break;
            case "fairy":
                rewardIcon.sprite = potionController.rewards[2];
                break;
            case "fire":
                rewardIcon.sprite = potionController.rewards[3];
                break;
            case "lava":
                rewardIcon.sprite = potionController.rewards[4];
                break;
            case "rainbow":
                rewardIcon.sprite = potionController.rewards[5];
                break;

            default:
                rewardIcon.sprite = potionController.rewards[0];
                break;

        }
    }
    public void WatchToFinishQuicklyPotion()
    {
        if (CartController.cartcontroller != null)
        {
            // The finish count goes down by one before the video request is made, and only when a
            // CartController exists.
            int finish_number = PlayerPrefs.GetInt("FinishNumber", 0);
            finish_number = finish_number - 1;
            PlayerPrefs.SetInt("FinishNumber", finish_number);

            VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.COMPLETE_POTION);
        }
    }
    public void BuyToFinishQuicklyPotion()
    {
        int finishNumber = PlayerPrefs.GetInt("FinishNumber", 0);

        int currentCoin = CoinControl.instance.getCurrentCoins();

        // During the tutorial the finish is free: the coin check is passed and no coins are taken.
        if (currentCoin >= finishNumber || MapTutorialController.instance.onTutorialProcess)
        {
            if (!MapTutorialController.instance.onTutorialProcess)
            {
                // Example: 120 coins and a price of 50 leave 70, and the cart display is set to
                // that figure.
                int current = currentCoin - finishNumber;
                CoinControl.instance.updateCurrentCoins(finishNumber * (-1), CoinManager.CoinChange.COIN_USED, true);
                CartController.cartcontroller.SetcoinNumber(current);
            }

            // The price and the duration are both zeroed before FinishQuickly, so its FinishNumber
            // == 0 check passes.
            PlayerPrefs.SetInt("FinishNumber", 0);
            PlayerPrefs.SetInt("PotionTime", 0);

            FinishQuickly();
        }
        else
        {
            CartController.cartcontroller.OpenBuyCoinPopup(false);
        }
    }

    public void FinishQuickly()
    {
        // With finishes still owed, this only refreshes the panel through InitTimeProgress.
        if (PlayerPrefs.GetInt("FinishNumber", 0) == 0)
        {
            finishQuickly = true;
            PlayerPrefs.SetInt("FinishQuickly", 1);
            LevelSelectController._instance.EnablePotionNotify();
            progressBar.fillAmount = 1;
        }
        InitTimeProgress();
    }
}
