/*
 * Runs the prize wheel screen. InitLuckyWheelUI binds gift data to the six wheel slots and sets
 * the buttons from the free-spin cooldown. A free or video spin then picks a weighted random slot
 * and a target angle, Update eases the wheel there over four seconds, and GiveAwardByAngle hands
 * out the gift and resets the buttons. The cooldown is a start time in ticks kept by
 * LuckyWheelManager; getRemainingTime and CountingTime both measure intervalTime seconds from it.
 * isStarted, startAngle, finalAngle and finalGift carry one spin from its start to the award.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FortuneWheelManager : MonoBehaviour
{
    public bool isOpening { get; private set; }
    public bool isClosing { get; private set; }

    public Button turnButton;
    public Button turnButtonVideo;
    public Button homeButton;
    public GameObject circle;
    public Image wheelCircleBorder;
    public Sprite[] wheelCircleBorderSpr;
    public Sprite[] turnBtnSpr;
    public Text nextSpinTimeTxt;
    public Toggle notificationToggle;
    public GameObject hand;

    /// <summary>
    /// Centre angles of the six sectors, 60 degrees apart; InitLuckyWheelUI gives slot i the angle
    /// at index i, so there can be at most six slots.
    /// </summary>
    private float[] sectorsAngles = new float[] { 330f, 270f, 210f, 150f, 90f, 30f };
    public List<WheelGiftItemUI> wheelGifts = new List<WheelGiftItemUI>();

    private bool isStarted;
    private float finalAngle;
    private float startAngle;
    private float currentLerpRotationTime;
    private LuckyWheelGift finalGift;

    #region Wheel
    /// <summary>
    /// Starts a free spin with a target of five full turns plus the chosen sector's angle, negated
    /// so the wheel always turns one way; a sector at 90 gives -1890. Storing a new waiting time
    /// restarts the free-spin cooldown, and the notification is scheduled only when the player
    /// enabled it.
    /// </summary>
    public void TurnWheel()
    {
        this.currentLerpRotationTime = 0f;

        int rotateTime = 5;
        float sectorAngle = GenerateFinalAngle();
        this.finalAngle = -(rotateTime * 360 + sectorAngle);
        this.isStarted = true;

        this.turnButton.interactable = false;
        this.turnButton.image.color = new Color(255f, 255f, 255f, 0.5f);
        this.homeButton.interactable = false;
        this.turnButton.image.color = new Color(255f, 255f, 255f, 0.5f);
        this.hand.SetActive(false);

        LuckyWheelManager.Instance.SetSpinWaitingTime();
        LevelSelectController._instance.StartUpdateLuckyWheelTime();
        if (LuckyWheelManager.Instance.GetNotificationSetting())
        {
            PelneVia.pelneVia.AddLuckyWheelNotification(LuckyWheelManager.Instance.intervalTime.ToString(),
                LuckyWheelManager.Instance.notificationData);
        }
    }

    /// <summary>
    /// Asks for a rewarded video only when the cart controller exists and a video is ready;
    /// otherwise nothing happens, and any exception is logged rather than thrown.
    /// </summary>
    public void WatchVideo2TurnWheel()
    {
        try
        {
            if (CartController.cartcontroller != null && VideoController.instance.isVideoAvailable())
            {
                VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.TURN_WHEEL_LUCKY_WHEEL);
            }
        }
        catch(Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Same spin setup as TurnWheel, counted in GlobalData.numberTurnWheelByVideo, but it leaves
    /// the stored waiting time alone, so a video spin does not restart the free-spin cooldown.
    /// </summary>
    public void TurnWheelByVideo()
    {
        try
        {
            GlobalData.numberTurnWheelByVideo++;
            this.currentLerpRotationTime = 0f;
            int rotateTime = 5;
            float sectorAngle = GenerateFinalAngle();
            this.finalAngle = -(rotateTime * 360 + sectorAngle);
            this.isStarted = true;

            this.turnButtonVideo.interactable = false;
            this.homeButton.interactable = false;
            this.hand.SetActive(false);
            LevelSelectController._instance.StartUpdateLuckyWheelTime();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// intervalTime is in seconds and a DateTime tick is 100 ns, hence the factor 10,000,000; with
    /// 3600 seconds set and 1000 passed, 2600 seconds of ticks remain, and zero or less means a
    /// free spin is ready.
    /// </summary>
    private long getRemainingTime()
    {
        long currentTime = DateTime.Now.Ticks;
        return LuckyWheelManager.Instance.intervalTime * 10000000L - (currentTime - LuckyWheelManager.Instance.GetSpinWaitingTime());
    }

    /// <summary>
    /// Needs wheelGiftDatas to have at least as many entries as wheelGifts. Each slot gets its gift
    /// and sector angle before the sort, so angle and gift stay paired; a rate of 25 becomes
    /// probability 0.25.
    /// </summary>
    public void InitLuckyWheelUI(List<LuckyWheelGift> wheelGiftDatas)
    {
        try
        {
            for (int i = 0; i < this.wheelGifts.Count; ++i)
            {
                GiftManager.instance.SetGiftIcon(null, this.wheelGifts[i].giftImage, wheelGiftDatas[i].type);
                this.wheelGifts[i].giftNumber.text = wheelGiftDatas[i].number.ToString();
                this.wheelGifts[i].giftItem = wheelGiftDatas[i];
                this.wheelGifts[i].sectorsAngle = sectorsAngles[i];
                this.wheelGifts[i].probability = (float)wheelGiftDatas[i].rate / 100;
            }
            // Sorts slots by descending probability through WheelGiftItemUI.CompareTo;
            // GenerateFinalAngle walks them in this order.
            this.wheelGifts.Sort();

            long remainingTime = getRemainingTime();

            hand.SetActive(false);
            if (remainingTime <= 0 || LuckyWheelManager.Instance.canTurnWheelByVideo())
            { 
                hand.SetActive(true);
            }

            // With the cooldown over, the free button replaces the countdown text and the video
            // button; otherwise the countdown coroutine keeps the label current.
            if (remainingTime <= 0)
            {
                this.turnButton.image.sprite = turnBtnSpr[0];
                this.turnButton.interactable = true;
                this.nextSpinTimeTxt.gameObject.SetActive(false);
                this.turnButtonVideo.gameObject.SetActive(false);
                LuckyWheelManager.Instance.DeleteSpinWaitingTime();
            }
            else
            {
                this.turnButton.image.sprite = turnBtnSpr[1];
                this.turnButton.interactable = false;

                if (LuckyWheelManager.Instance.canTurnWheelByVideo())
                {
                    this.turnButtonVideo.interactable = true;
                    this.turnButtonVideo.gameObject.SetActive(true);
                    this.nextSpinTimeTxt.gameObject.SetActive(false);
                }
                else
                {
                    this.turnButtonVideo.interactable = true;
                    this.turnButtonVideo.gameObject.SetActive(false);
                    this.nextSpinTimeTxt.gameObject.SetActive(true);
                }

                this.StartCoroutine(CountingTime());
            }

            this.notificationToggle.isOn = LuckyWheelManager.Instance.GetNotificationSetting();
        }
        catch(Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public void OnToggleNotifyChange()
    {
        LuckyWheelManager.Instance.SetLuckyWheelNotification(this.notificationToggle.isOn);
    }

    /// <summary>
    /// Formats ticks as HH:MM:SS; TimeSpan.Hours excludes whole days, so 25 hours shows as
    /// 01:00:00.
    /// </summary>
    public string ConvertLongToTime(long time)
    {
        TimeSpan t = new TimeSpan(time);
        return t.Hours.ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
    }

    /// <summary>
    /// Random.value lies in [0, 1] and endpoint adds up the sorted probabilities, so with 0.5, 0.3
    /// and 0.2 a value of 0.4 picks the first slot, 0.7 the second and 0.9 the third. The slot's
    /// angle is returned and its gift kept in finalGift.
    /// </summary>
    float GenerateFinalAngle()
    {
        float probability = UnityEngine.Random.value;
        float startpoint = 0;
        float endpoint = 0;

        float sectorAngle = 0;
        finalGift = null;

        if (probability != 0)
        {
            endpoint = this.wheelGifts[0].probability;
            for (int i = 0; i < this.wheelGifts.Count; ++i)
            {
                if (probability > startpoint && probability <= endpoint)
                {
                    sectorAngle = this.wheelGifts[i].sectorsAngle;
                    this.finalGift = this.wheelGifts[i].giftItem;
                    break;
                }
                startpoint = this.wheelGifts[i].probability;
                if (i + 1 < this.wheelGifts.Count)
                {
                    endpoint = endpoint + this.wheelGifts[i + 1].probability;
                }
            }
            if (this.finalGift == null)
            {
                int last = this.wheelGifts.Count - 1;
                sectorAngle = this.wheelGifts[last].sectorsAngle;
                this.finalGift = this.wheelGifts[last].giftItem;
            }
        }
        else
        {
            sectorAngle = this.wheelGifts[0].sectorsAngle;
            this.finalGift = this.wheelGifts[0].giftItem;
        }

        return sectorAngle;
    }

    /// <summary>
    /// Called by Update when the spin ends: grants finalGift as a single gift, re-enables the home
    /// button and sets the spin buttons to the free, video or countdown state, then restarts the
    /// countdown.
    /// </summary>
    void GiveAwardByAngle()
    {
        Debug.Log(finalGift.type + "_" + finalGift.number);
        List<GiftData> giftDatas = new List<GiftData>();
        GiftData giftData = new GiftData(string.Empty, finalGift.type, finalGift.number);
        giftDatas.Add(giftData);
        this.StartCoroutine(this.StartOpenWheelGiftBox(giftDatas, finalGift.doubleReward));

        this.turnButton.interactable = false;
        this.turnButton.image.sprite = turnBtnSpr[1];
        this.turnButton.image.color = new Color(255f, 255f, 255f, 1f);
        this.homeButton.interactable = true;
        this.turnButton.image.color = new Color(255f, 255f, 255f, 1f);

        if (getRemainingTime() <= 0)
        {
            this.turnButton.image.sprite = turnBtnSpr[0];
            this.turnButton.interactable = true;
            this.turnButtonVideo.gameObject.SetActive(false);
        }
        else
        {
            if (LuckyWheelManager.Instance.canTurnWheelByVideo())
            {
                this.turnButtonVideo.interactable = true;
                this.turnButtonVideo.gameObject.SetActive(true);
                this.nextSpinTimeTxt.gameObject.SetActive(false);
            }
            else
            {
                this.turnButtonVideo.interactable = false;
                this.turnButtonVideo.gameObject.SetActive(false);
                this.nextSpinTimeTxt.gameObject.SetActive(true);
                this.turnButton.image.sprite = turnBtnSpr[1];
                this.turnButton.interactable = false;
                this.turnButton.gameObject.SetActive(true);
            }
        }

        this.StartCoroutine(this.CountingTime());
    }

    /// <summary>
    /// Waits for GiftManager's gift opening sequence to finish before showing the hand hint again
    /// when another spin is available.
    /// </summary>
    private IEnumerator StartOpenWheelGiftBox(List<GiftData> giftDatas, bool doubleReward)
    {
        yield return GiftManager.instance.StartCoroutine(GiftManager.instance.StartGetGiftsProcess(
                CartController.cartcontroller.giftBg,
                CartController.cartcontroller.tapToOpenImg, giftDatas, doubleReward));

        if (getRemainingTime() <= 0 || LuckyWheelManager.Instance.canTurnWheelByVideo())
        {
            hand.SetActive(true);
        }
    }

    /// <summary>
    /// Reads the cooldown start once and re-checks every second; when time runs out it enables the
    /// free button, clears the stored time and ends.
    /// </summary>
    IEnumerator CountingTime()
    {
        long startTime = LuckyWheelManager.Instance.GetSpinWaitingTime();

        while (true)
        {
            long currentTime = DateTime.Now.Ticks;
            long usedTime = currentTime - startTime;
            long timeRemaining = LuckyWheelManager.Instance.intervalTime * 10000000L - usedTime;
            {
                if (timeRemaining <= 0)
                {
                    this.turnButton.image.sprite = turnBtnSpr[0];
                    this.turnButton.interactable = true;
                    this.nextSpinTimeTxt.gameObject.SetActive(false);
                    LuckyWheelManager.Instance.DeleteSpinWaitingTime();
                    yield break;
                }
                else
                {
                    this.nextSpinTimeTxt.text = "Next FREE\n" + ConvertLongToTime(timeRemaining);
                }
            }

            yield return new WaitForSeconds(1);
        }
    }
    #endregion

    /// <summary>
    /// Elapsed time is clamped to the four-second duration on the last frame, so the wheel lands
    /// exactly on finalAngle, and the award is given once because isStarted turns false.
    /// </summary>
    private void Update()
    {
        if (!this.isStarted)
        {
            return;
        }

        float duration = 4;

        currentLerpRotationTime += Time.deltaTime;

        if (currentLerpRotationTime > duration || circle.transform.eulerAngles.z == finalAngle)
        {
            currentLerpRotationTime = duration;
            isStarted = false;
            // The next spin starts from here; C# keeps the dividend's sign, so -1890 % 360 is -90,
            // the angle where the wheel rests.
            startAngle = finalAngle % 360;

            this.GiveAwardByAngle();
        }

        float t = currentLerpRotationTime / duration;
        // Smootherstep 6t^5 - 15t^4 + 10t^3 eases the spin in and out; t = 0.5 stays 0.5, while t
        // = 0.9 becomes about 0.991.
        t = t * t * t * (t * (6f * t - 15f) + 10f);

        float angle = Mathf.Lerp(startAngle, finalAngle, t);
        circle.transform.eulerAngles = new Vector3(0, 0, angle);
    }

    private void OnDisable()
    {
        this.StopAllCoroutines();
        this.circle.transform.localEulerAngles = Vector3.zero;
        isOpening = false;
    }

    private void OnEnable()
    {
        this.isOpening = true;
        this.StartCoroutine(UpdateWheelBorderEffect());
    }

    /// <summary>
    /// Alternates the border between the first two sprites every half second until the object is
    /// disabled, so at least two sprites are needed.
    /// </summary>
    private IEnumerator UpdateWheelBorderEffect()
    {
        int sprIdx = 0;
        while (true)
        {
            wheelCircleBorder.sprite = wheelCircleBorderSpr[sprIdx];
            sprIdx = sprIdx == 0 ? 1 : 0;
            yield return new WaitForSeconds(0.5f);
        }
    }

}
