/*
 * Drives one bubble-shooter level as a state machine stepped in Update. FIRSTLOAD prepares the
 * board and score bar. TUTOR starts the ShowTutor coroutine once the rollup time has passed, and
 * PLAYING forwards each frame to the BubbleBoard. WIN and LOSE each start their end-of-level
 * coroutine behind guard flags. Start has to run first, because it sizes the walls and bubble
 * radius from the camera, builds the pool and publishes the shared instance. Score changes go
 * through SetScore into the star count and an animated star bar. doShowWin saves stars, unlocks
 * and best scores to PlayerPrefs, while doShowLose offers extra bubbles before game over; app
 * pause and focus handlers note or clear a pending life loss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Firebase.RemoteConfig;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Analytics;
using System;
using DG.Tweening;
using Spine.Unity;

public class GameManager : VGMonoBehaviour
{
    /// <summary>
    /// Current phase. Update switches on it every frame, and ShowTutor also polls it for PAUSE and
    /// MORGANAFLYING while it waits for other code to change it.
    /// </summary>
    public GAMESTATE state = GAMESTATE.FIRSTLOAD;
    public static float TOPLIMIT = 4.1f;
    public static GameManager m_instance;
    public SkeletonAnimation dragon;
    public TutorialController tutorial;
    public PrefabManager m_prefabManager;
    public GameObject bubble;
    public GameObject ball;
    /// <summary>
    /// Built in doInitPool from the prefab manager and the bubble and ball templates, then exposed
    /// through getPool.
    /// </summary>
    private PoolManager m_poolManager;
    [SerializeField] private BubbleBoard m_bubbleBoard;

    public int result = 0;

    public Text tartget;
    public Text scoretxt;
    public Text levltxt;
    public Text loseScoretxt;

    public GameObject[] IconTargets;
    public Transform targetPos;

    public GameObject[] StarTargetFlags;
    public GameObject[] StarDisplay;
    public GameObject LightBubble;
    public Sprite[] arrLightBubble;
    public GameObject[] FlashLight;
    public ParticleSystem LightOnTarget;

    public GameObject WatchVideo;
    public GameObject LightBubble2;

    public bool isGettingGift = false;
    public GameObject boxAnimPrefab;
    public GameObject giftPrefab;
    public GameObject gift;
    public GameObject bg;

    /// <summary>
    /// Playfield metrics written once in Start from the main camera. They are static so other
    /// classes can read them without holding this instance.
    /// </summary>
    public static float BUBBLE_RADIUS;
    public static float BUBBLE_SCALE;
    public static float LEFTWALL;
    public static float RIGHTWALL;
    public static float TOPWALL;
    /// <summary>
    /// Subtracted from the vertical neighbour offset in Start, so rows sit slightly closer together
    /// than one radius.
    /// </summary>
    public static float REDUCEY = -0.07f;
    /// <summary>
    /// Cap for the frame counter so it cannot grow without bound in a long session.
    /// </summary>
    int tMAX = 100000;

    public static int WinStreak = 0;

    /// <summary>
    /// Per-colour counters kept static; Start zeroes them because static values outlive a scene
    /// reload.
    /// </summary>
    public static int collectedBlueBubble = 0;
    public static int collectedRedBubble = 0;
    public static int collectedYellowBubble = 0;
    public static int collectedMagentaBubble = 0;
    public static int collectedGreenBubble = 0;
    bool canLoseLife;
    LevelScoreManager lscm = new LevelScoreManager();

    GameObject rainbowEff;
    public GameObject[] EffectStar;
    public Image Starbar;

    bool isRunningStarBar = false;
    bool isShowingStar = false;
    float scale = 0f;
    /// <summary>
    /// Stored best result for the current level, loaded in Start. It is null when nothing was saved
    /// yet, and doShowWin then creates a new record.
    /// </summary>
    LevelScore lc;
    /// <summary>
    /// Frames counted since the last reset. FIRSTLOAD, win and setOnPlaying zero it, so comparisons
    /// such as time == 100 measure frames within the current phase.
    /// </summary>
    int time = 0;
    /// <summary>
    /// Each star threshold as a fraction of the third target. doFirstLoad fills it and
    /// StarBarProcess compares the bar fill against it.
    /// </summary>
    float[] TargetRate = new float[3];
    int score = 0;
    /// <summary>
    /// Stars earned so far, from 0 to 3. SetScore and StarBarProcess raise it; doCheckStar and
    /// doShowWin save it.
    /// </summary>
    int star;
    int randomcolor;
    /// <summary>
    /// Frame count the TUTOR phase waits for before starting ShowTutor; it is set from outside
    /// through setRollupTime.
    /// </summary>
    int rollupTime = 0;

    bool isShowingTutor;
    /// <summary>
    /// Guards WIN and LOSE handling in Update so each coroutine starts once, and doShowLose clears
    /// it when play resumes. ShowingWinLosePopUp is set by doShowWin and adds a second guard that
    /// only the WIN case checks.
    /// </summary>
    bool isShowingWinLosePopup = false;
    bool ShowingWinLosePopUp;

    int ballremain = 0;
    public float waitToFinishTime;
    int coinNum = 0;
    public Text coinNumber;
    public Text txtWinScore;
    public Text loseCoinNumber;
    /// <summary>
    /// Count of bubbles still falling. The win and lose coroutines wait until it reaches zero or
    /// stops changing.
    /// </summary>
    public int NumOfDropBubble = 0;
    public Text coinVideo;
    public GameObject bg1;
    public GameObject winBg;
    public GameObject topbar1;
    public GameObject topbar2;
    public GameObject bottmbar;
    public GameObject bucket;
    public GameObject directArrow;
    public bool isRated;
    Vector3 org;
    public ParticleSystem FirstBubbleEffect;
    public bool CanLoseLife
    {
        get { return canLoseLife; }
        set { canLoseLife = value; }
    }

    public GAMESTATE getState()
    {
        return state;
    }

    public enum GAMESTATE
    {
        LOADING, FIRSTLOAD, TUTOR, PLAYING, PAUSE, WIN, LOSE, MENU, SHOP,HELP,ADS,
        MORGANAFLYING
    }

    public void TurnOnLightOnTarget()
    {
        StartCoroutine(TurnonLight());
    }
    /// <summary>
    /// Shows the target highlight particle for one second and then deactivates it;
    /// TurnOnLightOnTarget is the public entry.
    /// </summary>
    IEnumerator TurnonLight()
    {
        LightOnTarget.gameObject.SetActive(true);
        LightOnTarget.Play();
        yield return new WaitForSeconds(1f);
        LightOnTarget.gameObject.SetActive(false);
    }

    void Start()
    {
        // Frees assets left unreferenced by the previous scene before this level loads its own.
        Resources.UnloadUnusedAssets();
        setLostFocusBecause(LOST_FOCUS_BECAUSE.NONE);
        // Reports the in-game screen to Firebase Analytics and sends the current level as a
        // property through PelneVia.
        FirebaseAnalytics.SetCurrentScreen("in_game", GetType().Name);
        PelneVia.pelneVia.SendProperty("current_level",GlobalData.GetCurrentLevel2());
        lscm.InitLevelScore();
        lc = lscm.getLevelScore(GlobalData.GetCurrentLevel());
        // The integer overload excludes the upper bound, so the value is 1 to 9; getRandomColor
        // exposes it.
        randomcolor = Random.Range(1, 10);

        // Worked example: a 1080x1920 screen with orthographicSize 5 gives ratio 0.5625, camH 10
        // and camW 5.625, which puts the walls at x = ±2.8125.
        float ratio = (float)Screen.width / Screen.height;
        float orthSize = Camera.main.orthographicSize;
        float camH = orthSize * 2;
        float camW = camH * ratio;
        LEFTWALL = -camW * 0.5f;
        RIGHTWALL = camW * 0.5f;
        // Half the width divided by the ratio equals half the camera height, so TOPWALL equals the
        // orthographic size, which is 5 in the example.
        TOPWALL = camW * 0.5f / ratio;
        // The width holds 5.5 bubble diameters. In the example 5.625 / 5.5 / 2 ≈ 0.511, so
        // BUBBLE_SCALE ≈ 0.799 against the 0.64 divisor.
        float radius = camW / 5.5f / 2;
        BUBBLE_RADIUS = radius;
        BUBBLE_SCALE = BUBBLE_RADIUS / 0.64f;
        // Three offset vectors built from the radius. With radius 0.511, the second one is (0.256,
        // 0.441) because its y is reduced by REDUCEY.
        Util.getInstance().SetLocalAsix1(new Vector2(BUBBLE_RADIUS, 0));
        Util.getInstance().SetLocalAsix2(new Vector2(BUBBLE_RADIUS / 2, BUBBLE_RADIUS + REDUCEY));
        Util.getInstance().SetLocalAsix3(new Vector2(-BUBBLE_RADIUS / 2, BUBBLE_RADIUS + REDUCEY));
        doInitPool();
       
        m_bubbleBoard = BubbleBoard.getInstance();
        // Publishes this component as the shared instance that getInstance returns.
        m_instance = this;

        string GameplayLVl = "Gameplay_Level_";
        // Levels 1 to 9 get a leading zero, so level 7 yields "Gameplay_Level_07" and level 12
        // yields "Gameplay_Level_12".
        if (GlobalData.GetCurrentLevel() <= 9)
        {
            GameplayLVl += "0";
            GameplayLVl += GlobalData.GetCurrentLevel();
        }
        else
        {
            GameplayLVl += GlobalData.GetCurrentLevel();
        }

        collectedBlueBubble = 0;
        collectedRedBubble = 0;
        collectedYellowBubble = 0;
        collectedGreenBubble = 0;
        collectedMagentaBubble = 0;
    }

    public void checkBonusGift()
    {
        if (!VideoController.instance.isVideoAvailable())
        {
            return;
        }

        int result = PlayerPrefs.GetInt("GIFTOPEN");
    }

    /// <summary>
    /// Returns the instance assigned in Start and creates one only when none has been set.
    /// </summary>
    public static GameManager getInstance()
    {
        if (m_instance == null)
        {
            m_instance = new GameManager();
        }
        return m_instance;
    }

    public int getRandomColor()
    {
        return randomcolor;
    }

    public Vector3 getTargetPos()
    {
        return targetPos.position;
    }

    public PoolManager getPool()
    {
        return m_poolManager;
    }

    /// <summary>
    /// Each call creates a fresh PoolManager, hands it the prefab manager and both templates, and
    /// then fills it with doInitBy(20).
    /// </summary>
    public void doInitPool()
    {
        m_poolManager = new PoolManager();
        m_poolManager.setPrefabManager(m_prefabManager);
        m_poolManager.setBubbleTemplate(bubble);
        m_poolManager.setBallTemplate(ball);
        m_poolManager.doInitBy(20);
    }

    public void setRollupTime(int aTime)
    {
        rollupTime = aTime;
    }

    public int getRollUpTime()
    {
        return rollupTime;
    }

    void Update()
    {
        time++;
        // Clamping keeps the int from overflowing. An exact test such as time == 100 still fires,
        // because the counter steps through every value up to the cap.
        if (time > tMAX) time = tMAX;
        switch (state)
        {
            // One-shot setup: board and score bar, then the mode's music, then the switch to TUTOR
            // with the counter reset so rollupTime counts from this frame.
            case GAMESTATE.FIRSTLOAD:
                DrawLine.instance.Init();
                doFirstLoad();
                AudioClipManager.instance.PlayMusic((int)BubbleBoard.m_instatance.dmap.mode);
                state = GAMESTATE.TUTOR;
                time = 0;
                break;
            case GAMESTATE.TUTOR:
                // isShowingTutor stops the coroutine from starting again on later frames while the
                // state is still TUTOR.
                if (time >= rollupTime && !isShowingTutor)
                {
                    StartCoroutine(ShowTutor());
                    isShowingTutor = true;
                }
                break;
            case GAMESTATE.PLAYING:
                doUpdatePlaying();
                // setOnPlaying reset time, so checkBonusGift runs once, on the 100th frame of
                // play.
                if (time == 100)
                {
                    checkBonusGift();
                }
                break;
            case GAMESTATE.WIN:
                // Both flags must be clear. doShowWin sets ShowingWinLosePopUp itself, so the WIN
                // branch does not repeat even if isShowingWinLosePopup is cleared later.
                if (!isShowingWinLosePopup && !ShowingWinLosePopUp)
                {
                    DrawLine.instance.ActiveAimingLine(false, Vector3.zero, false,false);
                    isShowingWinLosePopup = true;
                    // The level is flagged as a reward level when it equals the next reward level
                    // computed from the last one stored (default 0).
                    int nextRewardLevel = PelneVia.pelneVia.GetNextRewardLevel(PlayerPrefs.GetInt("LastRewardLevel", 0)); 
                    if (GlobalData.GetCurrentLevel() == nextRewardLevel)
                    {
                        LevelSelectController.finishRewardLevel = true;
                    }
                    StartCoroutine(doShowWin());
                    // Boosters picked for this level are cleared so they do not carry into the
                    // next one.
                    GlobalData.SelectedBoosters.Clear();
                }
                break;
            case GAMESTATE.LOSE:
                if (!isShowingWinLosePopup)
                {
                    DrawLine.instance.ActiveAimingLine(false, Vector3.zero, false,false);
                    isShowingWinLosePopup = true;
                    StartCoroutine(doShowLose());
                    GlobalData.SelectedBoosters.Clear();
                }
                break;
            case GAMESTATE.HELP:
                // HELP mode polls the mouse every frame instead of updating the board.
                doTap();
                break;
        }
    }

    /// <summary>
    /// Writes the star count only when it beats the stored best for this level. The key is
    /// "LevelStar-" plus the level number, and the default is 0.
    /// </summary>
    public void doCheckStar()
    {
        try
        {
            int preStar = PlayerPrefs.GetInt("LevelStar-" + GlobalData.GetCurrentLevel(), 0);
            if (star > preStar)
            {
                preStar = star;
                PlayerPrefs.SetInt("LevelStar-" + GlobalData.GetCurrentLevel(), preStar);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Only a release of the left button or touch does anything: it forwards to HelpClip, and press
    /// and hold are ignored.
    /// </summary>
    public void doTap()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // End
              HelpClip.getInstance().TapToPlay();
        }
        else if (Input.GetMouseButtonDown(0))
        {
        }
        else if (Input.GetMouseButton(0))
        {
        }
    }

    /// <summary>
    /// Pre-play sequence. Each step waits for the one before it, mostly by polling a popup or flag
    /// every frame, so the order below is also the order seen on screen. It ends with setOnPlaying,
    /// which moves the state from TUTOR to PLAYING.
    /// </summary>
    IEnumerator ShowTutor()
    {
        yield return new WaitForSeconds(0.2f);
        // Plays the goal animation; the line after it then waits frame by frame until the goal
        // popup closes.
        StateController.state.GoalAnim();
        while (StateController.state.GoalPopups.activeSelf) yield return null;

      if (GlobalData.SelectedBoosters.Contains(CoinManager.BoosterType.LAVA))
        {
            BubbleBoard.getInstance().UseBooster(CoinManager.BoosterType.LAVA, BubbleBoard.getInstance().boosterLava);
        }

      // The extra-bubble booster is followed by a 3 second pause before the fairy booster is
      // checked.
      if (GlobalData.SelectedBoosters.Contains(CoinManager.BoosterType._10EXTRAL))
        {
            BubbleBoard.getInstance().UseBooster(CoinManager.BoosterType._10EXTRAL, null);
            yield return new WaitForSeconds(3);
        }

      if (GlobalData.SelectedBoosters.Contains(CoinManager.BoosterType.FAIRY))
        {
            BubbleBoard.getInstance().UseBooster(CoinManager.BoosterType.FAIRY,  null);
        }

        // The first-bubble effect plays for 1.5 s plus 0.3 s before the shooter ball is created.
        FirstBubbleEffect.gameObject.SetActive(true);
        this.FirstBubbleEffect.Play();
        yield return new WaitForSeconds(1.5f);

        yield return new WaitForSeconds(0.3f);

        // Begin Game: activate the Aquarium Ball    
        BubbleBoard.getInstance().InitBubbleShoot();

        // Grows the new ball to 1.25 over 0.4 s. The shrink back lasts 0.3 s but only 0.2 s is
        // awaited, so its last 0.1 s overlaps the following steps.
        BubbleBoard.getInstance().firedBall.transform.DOScale(new Vector3(1.25f, 1.25f, 1.0f), 0.4f);
        yield return new WaitForSeconds(0.4f);

        // Then back to normal size
        BubbleBoard.getInstance().firedBall.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.3f);
        yield return new WaitForSeconds(0.2f);

        string currLevel = GlobalData.GetCurrentLevel() + "";
        if (PelneVia.pelneVia != null && PelneVia.pelneVia.isShowTutorialInLevel(currLevel))
        {
            tutorial.showtutorial();
            while (TutorialController.m_tutorial.PopupTutorial.activeSelf)
            {
                yield return null;
            }    
        }
        
        // In HIT mode the state becomes MORGANAFLYING and the loop waits until other code changes
        // it. Update has no case for that state, so Update does nothing meanwhile.
        if (BubbleBoard.getInstance().m_mode == GlobalData.GameMode.HIT)
        {
            state = GAMESTATE.MORGANAFLYING;
            while (state == GAMESTATE.MORGANAFLYING)
            {
                yield return null;
            }            
        }

        yield return new WaitForSeconds(0.5f);
        // Input is enabled only after the boosters, the tutorial and the intro have finished.
        StateController.state.setInteractable(true);

        if (BubbleBoard.m_instatance.IsUsingFairyItem )
        {
            StartCoroutine(BubbleBoard.m_instatance.ActiveFairyEffect());
        }
        // The fairy effect is allowed to finish before any start popup appears.
        while (BubbleBoard.m_instatance.isFairyApplied)
        {
            yield return null;
        }

        ExtraBubbleStartGameData exData = new ExtraBubbleStartGameData();
        exData.getData();

        // An aim booster chosen before the level is applied through GetGift. The loop then waits
        // out any PAUSE state set while that runs.
        if ( GlobalData.startGameWithBooster == GlobalData.StartGame_With_Booster.AIM_BOOSTER)
        {
            m_instance.GetGift();
            while (state == GAMESTATE.PAUSE)
            {
                yield return null;
            }
        }

        // Shows at most one start popup. The aim offer appears when the action is "aim_extend", no
        // super aim is active and the level allows it. Otherwise the extra-bubble popup appears
        // when the stored preference (default 1) is 1.
        if (exData != null && !string.IsNullOrEmpty(exData.action))
        {
            if (exData.action.Equals("aim_extend") && !BubbleBoard.m_instatance.isUsingSuperAim && PelneVia.pelneVia.isShowNeedAboosterInLevel(currLevel) )
            {
                GiftController.instance.showAimBoosterPopup(true);
            }
            else if (PlayerPrefUtils.getIntValue("show_extra_bubble_popup", 1) == 1)
            {
                CartController.cartcontroller.extraBubbleStartGameController.showPopup();
            }
        }

        if (BubbleBoard.m_instatance.isUsingSuperAim == false)
        {
            GiftController.instance.EnableGitGiftBtn();
        }

        // Reset so the aim booster is not applied again at the next level start.
        GlobalData.startGameWithBooster = GlobalData.StartGame_With_Booster.NONE;

        TutorialController.m_tutorial.removeTutor();
        StateController.state.removeGoalPopup(); 
        VgAds.instance.ShowBanner();
        setOnPlaying();
    }

    /// <summary>
    /// Enters PLAYING and zeroes the frame counter. It runs at the end of ShowTutor and when
    /// doShowLose lets the player continue.
    /// </summary>
    public void setOnPlaying()
    {
        state = GAMESTATE.PLAYING;
        time = 0;
    }

    public bool isOnPlaying()
    {
        return (state == GAMESTATE.PLAYING);
    }

    void doLoading()
    {

    }

    void doFirstLoad()
    {
        // Without an assigned board, the texts and star flags keep their scene values.
        if (m_bubbleBoard != null)
        {
            m_bubbleBoard.doStart();
            scoretxt.text = "0";
            tartget.text = m_bubbleBoard.getTargetCount() + "/" + m_bubbleBoard.dmap.gaps;

            // The mode's enum value indexes IconTargets, so the array must hold one icon per mode
            // in enum order.
            GameObject target = IconTargets[(int)m_bubbleBoard.m_mode];
            target.SetActive(true);

            LightOnTarget.transform.position = target.transform.position;

            for (int i = 0; i < 3; i++)
            {
                RectTransform star = StarTargetFlags[i].GetComponent<RectTransform>();
                // Float division of each target by the top target; targets 1000, 2000 and 4000
                // give rates 0.25, 0.5 and 1.
                float rate = (float)m_bubbleBoard.dmap.targets[i] / m_bubbleBoard.dmap.targets[2];
                TargetRate[i] = rate;
                // Maps a rate of 0..1 onto x from -85 to 85, so the example rates place the flags
                // at -42.5, 0 and 85.
                star.anchoredPosition = new Vector2(-85 + (rate * 170), star.anchoredPosition.y);
            }
        }
    }

    void doUpdatePlaying()
    {
        if (m_bubbleBoard != null)
        {
            m_bubbleBoard.doUpdate();
        }
    }

    /// <summary>
    /// After 0.25 s, shows LightBubble2 for a plain fired ball and hides it for an effect ball. The
    /// rainbow effect (ID 2) uses a single object, created on first need and reused afterwards.
    /// </summary>
    public IEnumerator UpdateLightBubble()
    {
        yield return new WaitForSeconds(0.25f);
        LightBubble2.SetActive(true);
        GameObject ThrownBubble = BubbleBoard.getInstance().firedBall;
        int color = 0;
        if (ThrownBubble != null)
        {
            Ball ComingBubble = ThrownBubble.GetComponent<Ball>();
            if (ComingBubble.getEffectID() > 0)
            {
                LightBubble2.SetActive(false);
                if (ComingBubble.getEffectID() == 2)//Bubble Rainbow
                {
                    color = 5;
                    if (rainbowEff == null)
                    {
                        rainbowEff = Instantiate(PrefabManager.getInstacne().raibowEff, LightBubble2.transform.position, Quaternion.identity);
                    }
                    rainbowEff.SetActive(true);
                }
            }
            else
            {
                LightBubble2.SetActive(true);
                if (ComingBubble.color >= 0 && ComingBubble.color <= 5)
                {
                    color = ComingBubble.color;
                }
                else
                {
                    color = 0;
                }
            }
        }
    }

    public void enableLightBubble(bool ison)
    {
        GameObject ThrownBubble = BubbleBoard.getInstance().firedBall;
        int color = 0;
        if (ThrownBubble != null)
        {
            Ball ComingBubble = ThrownBubble.GetComponent<Ball>();
            color = ComingBubble.color;
        }
    }

    //update queue light bubble    
    public IEnumerator UpdateLightBubbleEffect()
    {
        yield return new WaitForSeconds(0.25f);
        int color = 0;
        Ball _loadedBubble = BubbleBoard.getInstance().effball;
        if (_loadedBubble.getEffectID() > 0)
        {
            if (_loadedBubble.gameObject == BubbleBoard.getInstance().firedBall)
            {
                LightBubble2.SetActive(false);
            }
            if (_loadedBubble.getEffectID() == 2)//Bubble Rainbow
            {
                color = 5;
                if (rainbowEff == null)
                {
                    rainbowEff = Instantiate(PrefabManager.getInstacne().raibowEff, LightBubble2.transform.position, Quaternion.identity);
                }
                rainbowEff.SetActive(true);
                // The rainbow effect object is handed to the ball; any other effect ID hides it.
                _loadedBubble.setRainbowCirleHook(rainbowEff);
            } else
            
            {
                if (rainbowEff != null) rainbowEff.SetActive(false);
            }    
        }
        else
        {
            LightBubble2.SetActive(true);
            if (_loadedBubble.color >= 0 && _loadedBubble.color <= 5)
            {
                color = _loadedBubble.color;
            }
            else
            {
                color = 0;
            }
        }
    }

    /// <summary>
    /// Caps the shown count at the gap total, so 12 collected with 10 gaps reads "10/10".
    /// </summary>
    public void setTargetText(int tarCount)
    {
        int getTarCount = (tarCount > m_bubbleBoard.dmap.gaps) ? m_bubbleBoard.dmap.gaps : tarCount;
        tartget.text = getTarCount.ToString() + "/" + m_bubbleBoard.dmap.gaps;
    }

    /// <summary>
    /// Adds point to the running score and derives the bar fill and star tier. With targets 1000,
    /// 2000 and 4000, a score of 2500 gives scale 0.625 and star 2, and a score of 5000 clamps
    /// scale to 1 with star 3.
    /// </summary>
    public void SetScore(int point)
    {
        score += point;
        scoretxt.text = score.ToString();
        scale = (float)score / (float)m_bubbleBoard.dmap.targets[2];
        int score1, score2, score3;
        score1 = m_bubbleBoard.dmap.targets[0];
        score2 = m_bubbleBoard.dmap.targets[1];
        score3 = m_bubbleBoard.dmap.targets[2];

        if (scale > 1)
        {
            scale = 1;
        }

        // Tiers are checked in rising order, so the highest tier reached wins. Below the first
        // target, star keeps its earlier value.
        if (score >= score1)
        {
            star = 1;
        }
        if (score >= score2)
        {
            star = 2;
        }
        if (score >= score3)
        {
            star = 3;
        }
        if (state == GAMESTATE.WIN)
        {
            doCheckStar();
        }
        // Only one bar coroutine runs at a time. It reads scale every frame, so later calls extend
        // the same fill.
        if (!isRunningStarBar)
        {
            StartCoroutine(StarBarProcess());
        }
    }
    /// <summary>
    /// Moves the fill by 0.006 per frame, about 167 frames from empty to full, and clamps it to
    /// scale. A crossed threshold whose flag child is still inactive awards that star and starts
    /// ShowStarBar. ShowStarBar sets isShowingStar before its first wait, so only one star animates
    /// at a time.
    /// </summary>
    IEnumerator StarBarProcess()
    {
        isRunningStarBar = true;
        float speed = 0.006f;
        float tmpFillAmount = Starbar.fillAmount;
        while (tmpFillAmount <= scale)
        {
            Starbar.fillAmount += speed;
            tmpFillAmount += speed;
            if (tmpFillAmount >= scale)
            {
                Starbar.fillAmount = scale;
                tmpFillAmount = scale;
            }
            // The else-if chain checks lower thresholds first. A flag whose child is already
            // active is skipped, so each star fires once.
            if (tmpFillAmount >= TargetRate[0] && !StarTargetFlags[0].transform.GetChild(0).gameObject.activeSelf && !isShowingStar)
            {
                star = Mathf.Max(star, 1);
                AudioClipManager.instance._starwin0();
                StartCoroutine(ShowStarBar(0));
            }
            else if (tmpFillAmount >= TargetRate[1] && !StarTargetFlags[1].transform.GetChild(0).gameObject.activeSelf && !isShowingStar)
            {
                star = Mathf.Max(star, 2);
                AudioClipManager.instance._starwin1();
                StartCoroutine(ShowStarBar(1));
            }
            else if (tmpFillAmount >= TargetRate[2] && !StarTargetFlags[2].transform.GetChild(0).gameObject.activeSelf && !isShowingStar)
            {
                star = Mathf.Max(star, 3);
                AudioClipManager.instance._starwin2();
                StartCoroutine(ShowStarBar(2));
            }
            yield return null;
        }
        isRunningStarBar = false;
    }
    /// <summary>
    /// Makes a win show at least one star. Example: a score of 600 with targets 1000 and 2000 gets
    /// a bonus of 400 plus 1..999, landing between 1001 and 1999. A score already at or above the
    /// first target gets no bonus.
    /// </summary>
    public void bonusScoreAtWin()
    {
        int tmpBonus = 0;
        int tmpScore = score;
        int score1 = m_bubbleBoard.dmap.targets[0];
        int score2 = m_bubbleBoard.dmap.targets[1];

        if (score < score1)
        {
            tmpBonus = score1 - score + UnityEngine.Random.Range(1, score2 - score1);
            tmpScore = score + tmpBonus;
            scoretxt.text = tmpScore.ToString();
            SetScore(tmpBonus);
        }
    }

    /// <summary>
    /// Shows the star effect for 1.1 s, then spins it and flies it to its flag over 0.5 s. It then
    /// hides the effect and activates the flag child, which StarBarProcess treats as shown, and
    /// releases isShowingStar 0.25 s later.
    /// </summary>
    IEnumerator ShowStarBar(int starInd)
    {
        isShowingStar = true;
        EffectStar[starInd].SetActive(true);
        yield return new WaitForSeconds(1.1f);
        EffectStar[starInd].transform.DORotate(new Vector3(0, 0, 358), 0.5f, RotateMode.Fast);
        EffectStar[starInd].transform.DOMove(StarTargetFlags[starInd].transform.position, 0.5f, false);
        yield return new WaitForSeconds(0.5f);
        EffectStar[starInd].SetActive(false);
        StarTargetFlags[starInd].transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        isShowingStar = false;
    }

    /// <summary>
    /// Switches to WIN, resets the frame counter and saves the star count right away; Update starts
    /// doShowWin on the next frame.
    /// </summary>
    public void win()
    {
        time = 0;
        state = GAMESTATE.WIN;
        doCheckStar();
    }

    /// <summary>
    /// Win sequence: locks input, records progress, unlocks the next level and applies the bonus
    /// score. It then fires each remaining ball upward and waits for falling bubbles before adding
    /// stars and saving the best score. The per-level star best is compared both before and after
    /// the waits.
    /// </summary>
    public IEnumerator doShowWin()
    {
        StateController.state.setInteractable(false);

        GiftController.instance.DisableGitGiftBtn();
        ShowingWinLosePopUp = true;

        int nextLevel = GlobalData.GetCurrentLevel() + 1;
        ballremain = BubbleBoard.getInstance().getBallCount();

        // The max completed level is updated only when this level is higher; the key defaults to
        // 0.
        int maxLevel = PlayerPrefs.GetInt("Max_Level_Complete"); 
        if (GlobalData.GetCurrentLevel()  > maxLevel)
        {
            PlayerPrefs.SetInt("Max_Level_Complete", GlobalData.GetCurrentLevel()); 
            PelneVia.pelneVia.SendProperty("Max_Level_Complete", GlobalData.GetCurrentLevel2());
        }

        string level = GlobalData.GetCurrentLevel2();
        
        string ballRemainStr = ballremain + "";
        string[] keys = new string[] { "level", "remain_ball" };
        string[] values = new string[] { level, ballRemainStr };
        PelneVia.pelneVia.SendEventWithMoreParam("game_complete", keys, values);
        // Unlocking the next level stops after level 300.
        if (nextLevel <= 300)
        {
            PlayerPrefs.SetInt("LevelUnlocked-" + nextLevel, 1);
            LevelSelectController.NewUnlockedLevel = nextLevel;
            LevelSelectController.LastVisit = GlobalData.GetCurrentLevel();
            LevelSelectController.needUpdateMoveSquirrelIcon = true;
        }

        bonusScoreAtWin();

        int highStar = PlayerPrefs.GetInt("LevelStar-" + GlobalData.GetCurrentLevel(), 0);
        if (star > highStar)
        {
            highStar = star;
            PlayerPrefs.SetInt("LevelStar-" + GlobalData.GetCurrentLevel(), highStar);
        }
        yield return new WaitForSeconds(0.5f);
        LightBubble2.SetActive(false);
        BubbleBoard.getInstance().SetAlenaState("thang1");
        Debug.Log("So luong bong con lai:" + BubbleBoard.getInstance().getBallCount());
        //Show (Win) Animation, Message
        ShowWinStatus();
        // ShowWinStatus, called just above, only schedules delayed tweens, so clearing the board
        // and the ball shots start right away.
        BubbleBoard.getInstance().doClearAll();
        // Fires one remaining ball every 0.1 s; ballremain was read before the board was cleared.
        while (ballremain > 0)
        {
            ballremain--;
            //Shoot bubble
            BubbleBoard.getInstance().Shotup();
            yield return new WaitForSeconds(0.1f);
        }
        directArrow.SetActive(false);
        int old = 0;
        int count = 0;
        // count resets whenever NumOfDropBubble changes. The loop therefore ends when no bubble is
        // falling, or once the value has stayed the same until count reaches 81.
        while (NumOfDropBubble > 0 && count <= 80)
        {
            //Wait until the all of bubbles on the board are goes down
            if (old != NumOfDropBubble)
            {
                count = 0;
                old = NumOfDropBubble;
            }
            else
            {
                count++;
            }
            yield return null;
        }
        // The overall "Star" total grows by this win's stars on every completion, replays
        // included.
        int value = PlayerPrefs.GetInt("Star", 0);
        value += star;
        PlayerPrefs.SetInt("Star", value);

        // The stored score and star are strings. Each is raised only when the new value is higher,
        // and the record is rewritten only when something changed.
        if (lc == null)
        {
            lc = new LevelScore(score.ToString(), star.ToString(), GlobalData.GetCurrentLevel().ToString());
            lscm.UpdateLevelScore(lc);
        }
        else if (int.Parse(lc.score) < score || int.Parse(lc.star) < star)
        {
            if (int.Parse(lc.score) < score) lc.score = score.ToString();
            if (int.Parse(lc.star) < star) lc.star = star.ToString();
            lscm.UpdateLevelScore(lc);
        }

        highStar = PlayerPrefs.GetInt("LevelStar-" + GlobalData.GetCurrentLevel(), 0);
        if (star > highStar)
        {
            highStar = star;
            PlayerPrefs.SetInt("LevelStar-" + GlobalData.GetCurrentLevel(), highStar);
        }
        yield return new WaitForSeconds(0.3f);
    }

    public void ClickBTn()
    {
        ShowWinStatus();
    }

    /// <summary>
    /// After 5.4 s, hides the banner, places winBg at 2 × TOPWALL and slides the camera and winBg
    /// to TOPWALL while the bars move out over 0.8 s. One second later it spawns the sky and
    /// fireworks and fades winBg's second child over 0.8 s. The win popup opens only when that fade
    /// completes.
    /// </summary>
    void ShowWinStatus()
    {
        LeanTween.delayedCall(5.4f, () =>
        {
            //Turn off the banner after finished game
            VgAds.instance.HideBanner();
            float MOVE_TIME = 0.8f;
            float DELAY_TIME = 1f;

            winBg.transform.position = new Vector3(0, 2 * TOPWALL, 0);
            winBg.SetActive(true);

            //info text
            Instantiate(PrefabManager.getInstacne().effPreWin, Vector3.zero, Quaternion.identity);

            LeanTween.move(Camera.main.gameObject, new Vector3(Camera.main.transform.position.x, TOPWALL, Camera.main.transform.position.z), MOVE_TIME);
            LeanTween.move(winBg, new Vector3(0, TOPWALL, 0), MOVE_TIME);
            LeanTween.move(bg1, new Vector3(0, -1 * TOPWALL, 0), MOVE_TIME);
            LeanTween.move(bottmbar, new Vector3(0, -2 * TOPWALL, 0), MOVE_TIME);
            LeanTween.move(topbar1, new Vector3(-10, 0, 0), MOVE_TIME);
            LeanTween.move(topbar2, new Vector3(10, 0, 0), MOVE_TIME);

            LeanTween.delayedCall(DELAY_TIME, () =>
            {

                Instantiate(PrefabManager.getInstacne().effSkyPrefab);
                Instantiate(PrefabManager.getInstacne().effFireWorkPrefab);

                winBg.transform.GetChild(1).GetComponent<Image>().DOFade(0, MOVE_TIME).OnComplete(() =>
                {
                    ShowWinPopup();
                    BubbleBoard.getInstance().RemoveAlena();
                });
            });
        });
    }
    void ShowWinPopup()
    {
        StateController.state.popupBackEnd.SetActive(true);
        ShowWinAd();
        ShowCompletedPopup();
    }

    /// <summary>
    /// The stored "win" value decides the interstitial. "-1" shows it after every win; otherwise
    /// the value is parsed into a list and the ad shows only when last_level_play is in it.
    /// Exceptions are logged, so the completion popup still opens.
    /// </summary>
    public void ShowWinAd()
    {
        try
        {
            string winInterOn = PlayerPrefUtils.getValueFromString("win", "level_show_fullscreen", Const.SHOW_FULLSCREEN);
            if ("-1".Equals(winInterOn))
            {
                ShowFullScreenFC("game_win");
            } else
            {
                //"win":"5,10,15,20,25;"
                string currentLevelStr = PlayerPrefUtils.getIntValue("last_level_play").ToString();
                List<string> lstCurrentGameplayLevel = PelneVia.pelneVia.parseString2List(winInterOn);
                if (lstCurrentGameplayLevel != null && lstCurrentGameplayLevel.Contains(currentLevelStr))
                {
                    ShowFullScreenFC("game_win");
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Caches the coin balance and shows the score. When a rewarded video is available, it labels
    /// the video bonus with the stored coin count (default 1) and then opens the popup with the
    /// star count.
    /// </summary>
    void ShowCompletedPopup()
    {
        coinNum = CoinControl.instance.getCurrentCoins();
        txtWinScore.text = score.ToString();
        bool isBonusBtnOn = false;
            if (VideoController.instance.isVideoAvailable())
            {
                coinVideo.text = PlayerPrefs.GetInt("number_coin_watch_video", 1) + " x";
                isBonusBtnOn = true;
                showBonusBtn(true);
            }

        StartCoroutine(PlayBGMusic(1));

        StateController.state.completePopupController.OpenCompleteGamePopup(star, isBonusBtnOn);
    }

    /// <summary>
    /// Reveals one StarDisplay entry per earned star, 0.4 s apart.
    /// </summary>
    IEnumerator ShowStar()
    {
        for (int i = 0; i < star; i++)
        {

            StarDisplay[i].SetActive(true);
            yield return new WaitForSeconds(0.4f);
        }
    }
    /// <summary>
    /// Plays track 7 after a win or track 6 after a loss. After 4.6 s or 6.6 s it returns to the
    /// level mode's track.
    /// </summary>
    IEnumerator PlayBGMusic(int id)
    { //1 win 0lose
        if (id == 1)
        {
            AudioClipManager.instance.PlayMusic(7);
            yield return new WaitForSeconds(4.6f);
        }
        else
        {
            AudioClipManager.instance.PlayMusic(6);
            yield return new WaitForSeconds(6.6f);
        }
        AudioClipManager.instance.PlayMusic((int)BubbleBoard.m_instatance.dmap.mode);
    }
    /// <summary>
    /// Switches to LOSE and saves the in-game quest counter when one exists; setFailed switches
    /// without saving.
    /// </summary>
    public void Lose()
    {
        state = GAMESTATE.LOSE;
        if (InGameQuestCounter.instance != null)
        {
            InGameQuestCounter.instance.SaveBubbleCounter();
        }
    }

    public void setFailed()
    {
        state = GAMESTATE.LOSE;
    }

    public bool isOnFailed()
    {
        return (state == GAMESTATE.LOSE);
    }

    /// <summary>
    /// doShowLose reads this while it waits on the extra-bubble offer. Only a true value set during
    /// that wait leads to the game-over path.
    /// </summary>
    public static bool isReallyFailed = false;
    IEnumerator doShowLose()
    {
        StateController.state.setInteractable(false);
        LightBubble2.SetActive(false);
        int old = 0;//wait for all block stop moving
        int count = 0;

        // Same drop wait as in doShowWin, but it ends after 80 unchanged frames.
        while (NumOfDropBubble > 0 && count < 80)
        {
            //Wait until the all of bubbles on the board are goes down
            if (old != NumOfDropBubble)
            {
                count = 0;
                old = NumOfDropBubble;
            }
            else
            {
                count++;
            }
            yield return null;
        }
        // Cleared before the check, so the game-over path needs the flag to become true during the
        // wait below.
        isReallyFailed = false;


        // With no balls left, the extra-bubble offer opens after 0.6 s, and the loop checks each
        // frame until balls are added or failure is confirmed. When balls remain at this point,
        // the flag stays false and play resumes.
        if (BubbleBoard.getInstance().getBallCount() == 0)
        {
            yield return new WaitForSeconds(0.6f);
            CartController.cartcontroller.ShowAddExtraBubblePopup();
            while (BubbleBoard.getInstance().getBallCount() == 0 && !isReallyFailed)
            {
                yield return new WaitForEndOfFrame();
            }
            // Balls added in the same frame as a confirmation take priority over it.
            if (BubbleBoard.getInstance().getBallCount() > 0)
            {
                isReallyFailed = false;
            }
        }

        if (isReallyFailed)
        {
            string[] keys = new string[] { "level" };
            string[] values = new string[] { GlobalData.GetCurrentLevel2() };
            PelneVia.pelneVia.SendEventWithMoreParam("game_over", keys, values);
            ShowLoseAd();

            StartCoroutine(ShowLoseMenuSequence());
        }
        else
        {
            // Resume path: re-enables pause, returns to PLAYING and clears the guard, so a later
            // LOSE runs this coroutine again.
            StateController.state.pausebtn.interactable = true;
            setOnPlaying();
            isShowingWinLosePopup = false;
        }
    }

    /// <summary>
    /// Same rule as ShowWinAd, but it reads the "lose" value and reports "game_lose".
    /// </summary>
    public void ShowLoseAd()
    {
        try
        {
            string loseInterOn = PlayerPrefUtils.getValueFromString("lose", "level_show_fullscreen", Const.SHOW_FULLSCREEN);
            if ("-1".Equals(loseInterOn))
            {
                ShowFullScreenFC("game_lose");
            }
            else
            {
                string currentLevelStr = PlayerPrefUtils.getIntValue("last_level_play").ToString();
                List<string> lstCurrentGameplayLevel = PelneVia.pelneVia.parseString2List(loseInterOn);
                if (lstCurrentGameplayLevel != null && lstCurrentGameplayLevel.Contains(currentLevelStr))
                {
                    ShowFullScreenFC("game_lose");
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Hides the banner and removes a life when LivesManager allows it. After 0.5 s it opens the
    /// game-over popup with the score and starts the lose music.
    /// </summary>
    IEnumerator ShowLoseMenuSequence()
    {
        VgAds.instance.HideBanner();
        BubbleBoard.getInstance().SetAlenaState("thua");
        if (LivesManager.instance.CanLooseLife())
        {
            LivesManager.instance.LooseOneLife();
        }
        yield return new WaitForSeconds(0.5f);
        StateController.state.popupBackEnd.SetActive(true);
        coinNum = CoinControl.instance.getCurrentCoins();
        StartCoroutine(PlayBGMusic(0));

        StateController.state.gameoverPopupController.OpenGameOverPopup(score);
    }

    public void OpenDeviceSettings()
    {
        try
        {
            PelneVia.pelneVia.OpenDeviceSettings();
        }
        catch(Exception e)
        {
            Debug.Log("UUUUUUUUUUU : " + e.Message);
        }
    }

    /// <summary>
    /// Applies the super aim booster, closes the wait dialog and disables the gift button;
    /// ShowTutor calls it for an aim booster chosen before the level.
    /// </summary>
    public void GetGift()
    {
        CartController.cartcontroller.showWaitDialog(false);
        BubbleBoard.getInstance().UseBooster(CoinManager.BoosterType.SUPERAIM, null);
        GiftController.instance.DisableGitGiftBtn();
    }

    /// <summary>
    /// Sweeps the aim point at y 1.5 from x 0 to -4 (16 steps), then to 4 (32 steps), then back to
    /// 0 (16 steps), moving 0.25 per step with at least 0.01 s between steps. The line uses sorting
    /// order 10 during the sweep. The order returns to 4 after the gift flag, backgrounds and
    /// dragon collider are turned off.
    /// </summary>
    public IEnumerator ActiveDirectionArrow()
    {
        Debug.Log("AAAAAAAAAAAAAAAA");
        Vector3 pos = new Vector3(0f, 1.5f, 0f);
        DrawLine.instance.SetLineSortingOrder(10);
        yield return new WaitForSeconds(0.3f);
        while (pos.x > -4f)
        {
            pos += new Vector3(-0.25f, 0f, 0f);
            DrawLine.instance.ActiveAimingLine(true, pos, false, true);
            yield return new WaitForSeconds(0.01f);
        }
        yield return new WaitForSeconds(0.3f);
        while (pos.x < 4f)
        {
            pos += new Vector3(0.25f, 0f, 0f);
            DrawLine.instance.ActiveAimingLine(true, pos, false, true);
            yield return new WaitForSeconds(0.01f);
        }
        yield return new WaitForSeconds(0.3f);
        while (pos.x > 0f)
        {
            pos += new Vector3(-0.25f, 0f, 0f);
            DrawLine.instance.ActiveAimingLine(true, pos, false, true);
            yield return new WaitForSeconds(0.01f);
        }
        
        yield return new WaitForSeconds(0.5f);
        DrawLine.instance.ActiveAimingLine(false, Vector3.zero, false, false);
        isGettingGift = false;
        if(CartController.cartcontroller != null && CartController.cartcontroller.bg != null)
        {
            CartController.cartcontroller.bg.SetActive(false);
        }
        if (bg != null)
        {
            bg.SetActive(false);
        }
        if (dragon != null)
        {
            dragon.GetComponent<BoxCollider2D>().enabled = false;
        }

        DrawLine.instance.SetLineSortingOrder(4);
        Debug.Log("EEEEEEEEEEEEEEEEEEEEEEEEE");
    }

    /// <summary>
    /// Turning help on enters HELP. Turning it off goes straight to PLAYING without resetting the
    /// frame counter, unlike setOnPlaying.
    /// </summary>
    public void setHelpOnOff(bool ison)
    {
        state = (ison) ? GAMESTATE.HELP : GAMESTATE.PLAYING;
        HelpClip.getInstance().isOkToTap = true;
    }

    public bool isInHelpMode()
    {
        return (state == GAMESTATE.HELP);
    }

    public void showBonusBtn(bool ison)
    {
    }

    public void showWaitDialog(bool ison)
    {
    }

    /// <summary>
    /// Opens the pause UI through StateController when it exists.
    /// </summary>
    public override void pauseGame()
    {
        if (StateController.state != null)
        {
            StateController.state.PauseOn();
        }
    }

    /// <summary>
    /// When focus returns outside PLAYING, it only resets the lost-focus reason. During play it
    /// calls the base handler, but only when the cart controller exists and its extra-bubble start
    /// popup is closed.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            if (state != GAMESTATE.PLAYING)
            {
                setLostFocusBecause(LOST_FOCUS_BECAUSE.NONE);
                return;
            }
            if (CartController.cartcontroller != null)
            {
                if (!CartController.cartcontroller.extraBubbleStartGameController.gameObject.activeSelf)
                {
                    base.OnApplicationFocus(hasFocus);
                }
            }            
        }
    }

    /// <summary>
    /// Pausing mid-level notes a pending life loss as 1, outside WIN and LOSE and only when
    /// CanLoseLife and LivesManager allow it. Resuming clears the note to 0, so it stays set only
    /// if the app is never resumed.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)//Pause on
        {
            if (CanLoseLife && LivesManager.instance.CanLooseLife())
            {
                if (state != GAMESTATE.WIN && state != GAMESTATE.LOSE)
                {
                    PelneVia.pelneVia.NoteToLoseLifeOnApplicationQuit(1);
                }
            }
        }
        else//Pause off
        {
            if (PelneVia.pelneVia.IsLoseLifeOnApplicationQuit())
            {
                PelneVia.pelneVia.NoteToLoseLifeOnApplicationQuit(0);
            }
        }
    }
}
