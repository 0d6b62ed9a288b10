/*
 * Builds and runs a bubble-shooter board. doStart loads the current level's MapData, sizes the
 * object pool and calls doInitMap. doInitMap places every bubble and group piece, registers each
 * one in the AMap grid, and sorts special pieces into per-kind lists such as bombs, ice,
 * chameleons, carnivous plants and enemies. InitBubbleShoot then loads the launcher slots (fired,
 * wait and optionally post ball) with pooled balls. Later helpers work on the lists doInitMap
 * filled: chameleon recoloring, ice spreading, carnivous branch setup and gear rotation.
 * IncreaseTargetCount ends the level through GameManager.win once the target number is reached.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
public partial class BubbleBoard : MonoBehaviour
{
    private const int MAXROW = 6;
    private const int MAXOFFSET = 10;
    public GlobalData.GameMode m_mode;
    public MapDataList mapDataList;
    /// <summary>
    /// Public board state; the methods shown here do not change it.
    /// </summary>
    public BubbleBoard.BOARDSTATE state;
    private bool isUsingFairyItem;
    public bool isFairyApplied;
    private bool isUsingMorphingWand;
    private bool isMorphingWandConfirmed;
    public bool isUsingSuperAim;
    private GameObject handMidas;
    private GameObject effectedBall;
    /// <summary>
    /// Pending booster effect for the next balls. InitBubbleShoot turns it into an effect id on the
    /// fired ball, and InitBall clears it only for lava in post-ball mode.
    /// </summary>
    private BubbleBoard.EFFECTITEM effect = BubbleBoard.EFFECTITEM.NOTHING;
    public GameObject firedBall;
    public GameObject waitBall;
    public GameObject postBall;
    public GameObject topLine;
    public HelpClip help;
    public SkeletonAnimation alena;
    public GameObject GM;
    private GameManager gManager;
    private PoolManager pool;
    /// <summary>
    /// Balls currently in flight. IncreaseTargetCount hides all of them and clears the list when
    /// the level is won.
    /// </summary>
    public List<Ball> _flyingBalls;
    private bool isGroupFound = true;
    public AMap bubbleMap;
    public MapData dmap;
    private bool isUsePostBall;
    private bool iskillprocessed;
    private bool isOnFireBall;
    private bool isOnHotPot;
    private bool isHotPotShown;
    public bool isClearAll = false;
    /// <summary>
    /// Default capacity for the move counter until doStart overwrites it with dmap.moves.
    /// updateBallNumber never displays more than this value.
    /// </summary>
    private Bubble addedball;
    private Bubble hited;
    private Topline m_Topline;
    public TextMesh ballNumber;
    private int ballCount = 1000;
    private int time;
    private int rotateTime;
    private int rotateStep;
    private int checkTime;
    private int batTime;
    public int dragonTime;
    public float waitCheckTime;
    private int shootCount;
    private int hitTimeCount;
    private int rainbowNum = 500;
    private int lavaNum = 100;
    private int fireNum = 500;
    /// <summary>
    /// Progress toward the win. In classic mode doInitMap seeds it with 11 minus the number of root
    /// bubbles, and IncreaseTargetCount adds to it.
    /// </summary>
    private int targetCount;
    /// <summary>
    /// Count that triggers the win; doStart replaces the default with dmap.gaps.
    /// </summary>
    private int targetNumber = 6;
    private int touchTime;
    private int electricIndex = 1000;
    /// <summary>
    /// Both are filled by findNumOfRow relative to the map's top Y. rowTop starts high so that the
    /// first bubble row scanned always replaces it.
    /// </summary>
    public int rowBottom;
    public int rowTop = 1000;
    private int waitGearTime;
    private int gearTime = -1;
    private float gTime;
    private Morgana m_morgana;
    private Ghosh m_ghosh;
    public Bucket buck;
    public GameObject hotpotPopup;
    private bool isReChecked;
    private bool isNeedAdd3bubble;
    private bool isAElectricLevel;
    private bool isASleepyLevel;
    private bool isAFrobbleLevel;
    private bool isABatLevel;
    private bool isAGearLevel;
    private bool isAMonsterLevel;
    private bool isNeedDoGearing;
    private bool isOnGearing;
    private List<int> totalColorInScene = new List<int>();
    public int level = 1;
    /// <summary>
    /// Running id handed out to bubbles and group pieces in creation order, shared by both loops in
    /// doInitMap.
    /// </summary>
    private int bubbIndex;
    private int numOfFrobEyes;
    public BoosterItem boosterRainbow;
    public BoosterItem boosterFireball;
    public BoosterItem boosterLava;
    public List<BoosterItem> boosters;
    /// <summary>
    /// Guards the low-moves warning animation so that updateBallNumber starts it once and stops it
    /// once.
    /// </summary>
    private bool isRunningChangeColor = false;
    /// <summary>
    /// Set by RemoveIceBubble. The next doSpreadIceBubble call then skips spreading once and clears
    /// it.
    /// </summary>
    private bool isRemoveIce;
    private List<Bubble> morphingBubbles = new List<Bubble>();
    private List<MAnimation> morphingNormalAnims = new List<MAnimation>();
    private float hotTopY = 12f;
    private float bottomY = 1000f;
    private float topY = 4f;
    private float m_aimedY = -100f;
    /// <summary>
    /// Extra rows added when computing the top bubble Y in doInitMap; wheel levels lower it to 1.
    /// </summary>
    private int centerOffsetY = 2;
    public List<Bubble> bubbleList = new List<Bubble>();
    private List<Bubble> hotList = new List<Bubble>();
    private List<Bubble> groupList = new List<Bubble>();
    private List<Bubble> groupCheckList = new List<Bubble>();
    private List<Bubble> dropList = new List<Bubble>();
    private List<Bubble> electricDropList = new List<Bubble>();
    private List<Bubble> electricList = new List<Bubble>();
    private List<Bubble> rainbowList = new List<Bubble>();
    private List<Bubble> lavaList = new List<Bubble>();
    private List<Bubble> enemyList = new List<Bubble>();
    private List<Bubble> chainedList = new List<Bubble>();
    private List<TopStar> topstarList = new List<TopStar>();
    private List<Frobble3eyes> frobbleList = new List<Frobble3eyes>();
    private List<Bubble> hitedList = new List<Bubble>();
    public List<Bubble> batList = new List<Bubble>();
    private List<Bubble> bigHitedList = new List<Bubble>();
    private List<Bubble> solidCheckList = new List<Bubble>();
    private List<Bubble> morNeighborList = new List<Bubble>();
    private List<Bubble> monsterList = new List<Bubble>();
    /// <summary>
    /// Bubbles tied to gears. doGearing walks this list and drops entries that are no longer alive.
    /// </summary>
    private List<APos> chainPosCheckList = new List<APos>();
    private List<Bubble> gearsList = new List<Bubble>();
    private List<Bubble> chameleonList = new List<Bubble>();
    private List<DragonBullet> dragonBulletList = new List<DragonBullet>();
    private List<Bubble> dragonBulletTargetList = new List<Bubble>();
    private List<Bubble> dragonList = new List<Bubble>();
    private List<Bubble> iceList = new List<Bubble>();
    private List<Bubble> bombList = new List<Bubble>();
    private List<Bubble> flyingDragonList = new List<Bubble>();
    private List<Bubble> carnivousList = new List<Bubble>();
    /// <summary>
    /// Launcher slot positions in board-local space. The last point of firepath equals firepos and
    /// the last point of waitpath equals waitpos.
    /// </summary>
    private Vector3 firepos = new Vector3(0f, -1.6f, 0f);
    private Vector3 waitpos = new Vector3(0.35f, -2.6f, 0f);
    private Vector3 postpos = new Vector3(-0.48f, -2.4f, 0f);
    private Vector3[] firepath = new Vector3[]
    {
        new Vector3(0.56f, -2.3f, 0f),
        new Vector3(0.58f, -1.98f, 0f),
        new Vector3(0.48f, -1.75f, 0f),
        new Vector3(0f, -1.6f, 0f)
    };
    private Vector3[] waitpath = new Vector3[]
    {
        new Vector3(-0.46f, -1.72f, 0f),
        new Vector3(-0.6f, -2.1f, 0f),
        new Vector3(-0.5f, -2.42f, 0f),
        new Vector3(-0.2f, -2.66f, 0f),
        new Vector3(0.35f, -2.6f, 0f)
    };
    private Vector3[] postpath = new Vector3[]
    {
        new Vector3(-0.48f, -2.4f, 0f)
    };
    /// <summary>
    /// Local position of the ghosh bubble. On wheel levels every bubble is anchored here at the end
    /// of doInitMap.
    /// </summary>
    private Vector3 ghoshpos = Vector3.zero;
    private List<Bubble> clearCarnivousList = new List<Bubble>();
    private int delayframe = 1;
    private int touchFingerID = -1;
    private bool canSwap = true;
    private bool enableBottomtouchArea = true;
    private int oldId = -1;
    private static Action nc;
    public GameObject bottomBar;
    public GameObject bucket;
    private Vector3 bottomPos;
    private Vector3 bucketPos;
    private int count;
    public static BubbleBoard m_instatance;

    private BoosterItem beforeItem;
    public GameObject activeItem, bgItem;
    public Ball effball;
    private Ball flyingBall;
    private float waittime, timedelay;
    private Vector3 MouseLastPosition;
    private bool bubbleSwapping;
    private int touchArea;

    private bool isTargetChecked = false;
    private bool isHot = false;
    private bool isFire = false;

    /// <summary>
    /// Registers this component as the shared instance as soon as Unity loads it.
    /// </summary>
    private void Awake()
    {
        m_instatance = this;
    }

    /// <summary>
    /// Returns the registered board. If none is registered yet, it searches the scene for a
    /// BubbleBoard.
    /// </summary>
    public static BubbleBoard getInstance()
    {
        if (m_instatance == null)
        {
            m_instatance = UnityEngine.Object.FindObjectOfType<BubbleBoard>();
        }
        return m_instatance;
    }
    /// <summary>
    /// Collision test for a flying ball, delegated entirely to the AMap grid; returns the bubble
    /// that AMap reports for the ball.
    /// </summary>
    public Bubble checkBallHitMap(Ball ba)
    {
        return bubbleMap.isBallCollideMap(ba);
    }
    /// <summary>
    /// Scans every bubble's grid Y, keeping the largest as maxY and the smallest in rowTop. It then
    /// stores both relative to the map's top Y. Example: if rows run from 3 to 9 and getTopY
    /// returns 3, rowBottom becomes 6, rowTop becomes 0, and 9 is returned.
    /// </summary>
    public int findNumOfRow(MapData dmap)
    {
        int maxY = 0;
        using (List<BubbleData>.Enumerator enumerator = dmap.bubbleData.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                BubbleData data = enumerator.Current;
                if (data.y > maxY)
                {
                    maxY = data.y;
                }
                if (data.y < this.rowTop)
                {
                    this.rowTop = data.y;
                }
            }
        }
        int topY = dmap.getTopY();
        // rowBottom and rowTop become row indices counted from the top row. The returned maxY
        // stays in raw data coordinates and is used as the buffer row count in doInitMap.
        this.rowBottom = maxY - topY;
        this.rowTop -= topY;
        return maxY;
    }
    /// <summary>
    /// Maps a bubble data type, and for types 1 and 2 its behaviour, to a special color code. A
    /// result of 0 means an ordinary colored bubble. doInitMap treats 7 as "pick a random color"
    /// and -2 as "create nothing".
    /// </summary>
    public int getMatchColor(BubbleData bd)
    {
        int result = 0;
        if (bd.type == 4)
        {
            result = -3;
        }
        else if (bd.type == 9)
        {
            result = 7;
        }
        else if (bd.type == 6)
        {
            result = 8;
        }
        else if (bd.type == 15)
        {
            result = 6;
        }
        else if (bd.type == 10)
        {
            result = 9;
        }
        else if (bd.type == 3)
        {
            result = -2;
        }
        else if (bd.type == 17)
        {
            result = -7;
        }
        else if (bd.type == 18)
        {
            result = -5;
        }
        // Starts a second, independent if chain. The types it tests never appear in the first
        // chain, so at most one branch across both chains assigns the result. Type 1 with a
        // behaviour other than 0 falls through to 0.
        if (bd.type == 19)
        {
            result = -11;
        }
        else if (bd.type == 21)
        {
            result = -12;
        }
        else if (bd.type == 26)
        {
            result = -15;
        }
        else if (bd.type == 1 && bd.behaviour == 0)
        {
            result = -4;
        }
        else if (bd.type == 2 && bd.behaviour == 1)
        {
            result = -1;
        }
        else if (bd.type == 2 && bd.behaviour == 0)
        {
            result = -9;
        }
        return result;
    }
    /// <summary>
    /// Clamps the count to dmap.gaps and writes the clamped value back into the field, so the
    /// stored count can drop as well.
    /// </summary>
    public int getTargetCount()
    {
        if (targetCount >= dmap.gaps)
        {
            targetCount = dmap.gaps;
        }
        return targetCount;
    }
    /// <summary>
    /// Returns the raw count without the clamp applied by getTargetCount.
    /// </summary>
    public int getTargetCount1()
    {
        return targetCount;
    }
    public int getTargetNumber()
    {
        return targetNumber;
    }
    /// <summary>
    /// Adds one to the target count. On reaching targetNumber it runs the win sequence: it hides
    /// and forgets the flying balls, destroys the top stars in classic mode, calls win, fades the
    /// top line over 1.2 seconds and turns off the aiming line.
    /// </summary>
    public void IncreaseTargetCount()
    {
        targetCount++;
        if (targetCount >= targetNumber)
        {
            for (int i = 0; i < _flyingBalls.Count; i++)
            {
                Ball ba = _flyingBalls[i];
                ba.gameObject.SetActive(false);
            }
            _flyingBalls.Clear();
            if (m_mode==GlobalData.GameMode.CLASSIC)
            {
                foreach (TopStar current in topstarList)
                {
                    current.setVisible(false);
                    UnityEngine.Object.Destroy(current.gameObject);
                }
            }
            GameManager.getInstance().win();
            // The top line fade is skipped when no top line object is assigned.
            bool isTopLineNull = topLine == null;
            if (!isTopLineNull)
            {
                topLine.GetComponent<SpriteRenderer>().DOFade(0f,1.2f);
            }
            DrawLine.instance.ActiveAimingLine(false, Vector3.zero, false, false);
        }
    }
    public int getBallCount()
    {
        return ballCount;
    }
    /// <summary>
    /// Asks every booster item in the list to refresh its shown values.
    /// </summary>
    public void UpdateBoosterItem()
    {
        for (int i = 0; i < boosters.Count; i++)
        {
            BoosterItem bi = boosters[i];
            bi.SetValues();
        }
    }
    /// <summary>
    /// Shows the smaller of ballC and ballCount. Example: with ballCount 20 and ballC 25 the text
    /// reads "20".
    /// </summary>
    public void updateBallNumber(int ballC)
    {
        if (ballC > ballCount)
        {
            ballNumber.text = ballCount.ToString();
        }
        else
        {
            ballNumber.text = ballC.ToString();
        }
        // From 1 to 5 moves left, the warning animation and sound start once, guarded by
        // isRunningChangeColor. At 0 neither branch runs, so any running warning keeps going.
        if (!(ballC<=0)&&(ballC<=5)&&(!this.isRunningChangeColor))
        {
            this.isRunningChangeColor = true;
            this.ballNumber.GetComponent<Animator>().enabled = (true);
            this.ballNumber.GetComponent<Animator>().Play("ChangeColorBallNumber");
            AudioClipManager.instance._5moves_left();
        }
        else if ((ballC>5)&&(this.isRunningChangeColor))
        {
            this.ballNumber.GetComponent<Animator>().enabled = (false);
            this.isRunningChangeColor = false;
            this.ballNumber.transform.localScale = Vector3.one;
            this.ballNumber.GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 1f);
        }
    }
    /// <summary>
    /// Sets up a level in a fixed order. The level data must load before the pool is sized by its
    /// bubble count, and the pool must exist before doInitMap pulls bubbles from it. The move
    /// counter and the target count also come from the level data here.
    /// </summary>
    public void doStart()
    {
        bubbleMap = AMap.getInstance();
        gManager = GM.GetComponent<GameManager>();
        level = GlobalData.GetCurrentLevel();
        // Reports the level start to the analytics service with the level number.
        PelneVia.pelneVia.SendEvent("Start_Level", "Level", GlobalData.GetCurrentLevel2());
        dmap = GlobalData.GetLevelData(level);
        targetNumber = dmap.gaps;
        ballCount = dmap.moves;
        int count = dmap.bubbleData.Count;
        updateBallNumber(ballCount);
        ballNumber.gameObject.GetComponent<MeshRenderer>().sortingOrder = 8;
        pool = gManager.getPool();
        pool.doInitBy(count);
        Debug.Log("numOfBubble :" + count);
        // Pre-creates pooled animations for ids 1, 9 and 8; level 20 gets 30 instead of 15 for the
        // first two.
        int animCount = 15;
        if (level == 20)
        {
            animCount = 30;
        }
        pool.InitAnim(1, animCount);
        pool.InitAnim(9, animCount);
        pool.InitAnim(8, 5);
        doInitMap();
        // Board origin reset after the map is built; the bubbles are children, so their local
        // positions are kept.
        transform.position = new Vector3(0f, 0f, 0f);
        m_instatance = this;
    }
    /// <summary>
    /// Refills the waiting slots after a shot. In post-ball mode the post ball moves into the wait
    /// slot and a new post ball is drawn only while more than 2 moves remain. Otherwise a new wait
    /// ball is drawn while more than 1 move remains.
    /// </summary>
    private void InitBall()
    {
        if (this.isUsePostBall)
        {
            this.waitBall = this.postBall;
            bool hasWaitBall = this.waitBall != null;
            if (hasWaitBall)
            {
                Ball waitBallComp = this.waitBall.GetComponent<Ball>();
                waitBallComp.moveTo(this.waitpos);
            }
            // Example: with ballCount 2 the wait ball is filled from the old post ball, but
            // postBall becomes null, so the next refill has nothing to move forward.
            bool hasPostBall = this.ballCount > 2;
            if (hasPostBall)
            {
                this.postBall = this.pool.getABall();
                this.postBall.SetActive(true);
                this.postBall.transform.parent = base.transform;
                this.postBall.transform.localPosition = this.postpos;
                int randomColor = this.GetRandomColor(true);
                Ball postBallComp = this.postBall.GetComponent<Ball>();
                postBallComp.doInit(randomColor);
                // A pending lava effect is applied to the new post ball. The effect is then
                // cleared and one lava charge is used up.
                bool isLavaEffect = this.effect == BubbleBoard.EFFECTITEM.LAVA;
                if (isLavaEffect)
                {
                    this.shootCount = 0;
                    postBallComp.setEffectID(1);
                    this.lavaNum--;
                    this.effect = BubbleBoard.EFFECTITEM.NOTHING;
                }
            }
            else
            {
                this.postBall = null;
            }
        }
        else
        {
            bool hasMoreBalls = this.ballCount > 1;
            if (hasMoreBalls)
            {
                int waitColor = this.GetRandomColor(true);
                this.waitBall = this.pool.getABall();
                this.waitBall.SetActive(true);
                this.waitBall.transform.parent = base.transform;
                this.waitBall.transform.localPosition = this.waitpos;
                // New wait balls grow from zero to 0.75 scale over 0.2 seconds instead of
                // appearing at full size.
                this.waitBall.transform.localScale = Vector3.zero;
                this.waitBall.transform.DOScale(new Vector3(0.75f, 0.75f, 0f), 0.2f);
                Ball waitBallComp = this.waitBall.GetComponent<Ball>();
                waitBallComp.doInit(waitColor);
                // The rainbow ring hook is cleared on every wait ball that is not a rainbow ball.
                bool isNotRainbow = !waitBallComp.isRainbow();
                if (isNotRainbow)
                {
                    waitBallComp.clearRainbowCirleHook();
                }
            }
        }
    }
    /// <summary>
    /// Creates the ball to be fired at firepos with a random color. It applies any pending booster
    /// effect (rainbow id 2, lava id 1, fire id 3) and tints the aim line. It then fills the wait
    /// and post slots through InitBall.
    /// </summary>
    public void InitBubbleShoot()
    {
        this.firedBall = this.pool.getABall();
        this.firedBall.SetActive(true);
        this.firedBall.transform.parent = base.transform;
        this.firedBall.transform.localPosition = this.firepos;
        int randomColor = this.GetRandomColor(true);
        Ball firedBallComp = this.firedBall.GetComponent<Ball>();
        firedBallComp.doInit(randomColor);
        bool isRainbowEffect = this.effect == BubbleBoard.EFFECTITEM.RAINBOW;
        if (isRainbowEffect)
        {
            firedBallComp.setEffectID(2);
        }
        else
        {
            bool isLavaEffect = this.effect == BubbleBoard.EFFECTITEM.LAVA;
            if (isLavaEffect)
            {
                firedBallComp.setEffectID(1);
            }
            else
            {
                bool isFireEffect = this.effect == BubbleBoard.EFFECTITEM.FIRE;
                if (isFireEffect)
                {
                    firedBallComp.setEffectID(3);
                }
            }
        }
        // Fire, lava and rainbow balls all tint the aim line with color code 8 instead of their
        // random color.
        bool isFireBall = firedBallComp.isFire();
        if (isFireBall)
        {
            randomColor = 8;
        }
        else
        {
            bool isLavaBall = firedBallComp.isLava();
            if (isLavaBall)
            {
                randomColor = 8;
            }
            else
            {
                bool isRainbowBall = firedBallComp.isRainbow();
                if (isRainbowBall)
                {
                    randomColor = 8;
                }
            }
        }
        DrawLine.instance.SetLineColor(randomColor);
        base.StartCoroutine(GameManager.getInstance().UpdateLightBubble());
        this.InitBall();
    }
    /// <summary>
    /// Builds the level from dmap. It must run after doStart has loaded dmap and the pool, because
    /// findNumOfRow sets rowTop and rowBottom, which the placement math below depends on.
    /// </summary>
    public void doInitMap()
    {
        int maxRow = this.findNumOfRow(this.dmap);
        this.bubbleMap = AMap.getInstance();
        this.m_mode = this.dmap.mode;
        bool isHitMode = this.m_mode == GlobalData.GameMode.HIT;
        if (isHitMode)
        {
            this.hotTopY = 12f;
        }
        bool isWheelBuffer = this.m_mode == GlobalData.GameMode.WHEEL;
        // Wheel levels always get 10 buffer rows, matching the 10 - rowTop shift used when adding
        // wheel bubbles. Other modes use the deepest data row.
        if (isWheelBuffer)
        {
            this.bubbleMap.addBufferRows(10);
        }
        else
        {
            this.bubbleMap.addBufferRows(maxRow);
        }
        float offsetY = 4f;
        bool isWheelOffset = this.m_mode == GlobalData.GameMode.WHEEL;
        if (isWheelOffset)
        {
            offsetY = 0f;
        }
        else
        {
            // The scroll offset is half the bubble rows times the row height, and the division is
            // an integer division. Example: rowBottom 7 gives 3 rows. The roll-up time is that
            // distance in 0.1 steps, truncated.
            offsetY = this.rowBottom / 2 * (GameManager.BUBBLE_RADIUS + GameManager.REDUCEY);
            Util.getInstance().setMaxOffset(offsetY);
            int time = (int)(offsetY / 0.1f);
            GameManager.getInstance().setRollupTime(time);
        }
        bool isWheelCenter = this.m_mode == GlobalData.GameMode.WHEEL;
        if (isWheelCenter)
        {
            this.centerOffsetY = 1;
        }
        int topY = this.dmap.getTopY();
        // Y of the top row: map height plus centerOffsetY minus the top data row, times the row
        // height.
        float topPosY = (float)(this.dmap.mapSizeY + this.centerOffsetY - topY) * (GameManager.BUBBLE_RADIUS + GameManager.REDUCEY);
        // Outside wheel mode a computed top lower than TOPLIMIT is raised to TOPLIMIT.
        bool isBelowTopLimit = topPosY < GameManager.TOPLIMIT && this.m_mode != GlobalData.GameMode.WHEEL;
        if (isBelowTopLimit)
        {
            topPosY = GameManager.TOPLIMIT;
        }
        bool isClassicStars = this.m_mode == GlobalData.GameMode.CLASSIC;
        if (isClassicStars)
        {
            // Classic mode lays 11 stars along the top, at x from -5 to 5 bubble radii.
            for (int i = 0; i < 11; i++)
            {
                GameObject topstarPrefab = PrefabManager.getInstacne().getTopstarPrefab();
                topstarPrefab.transform.name = "TopStar";
                topstarPrefab.transform.parent = base.transform;
                topstarPrefab.transform.localPosition = new Vector3((float)(i - 5) * GameManager.BUBBLE_RADIUS, topPosY - offsetY, 0f);
                TopStar topStar = topstarPrefab.GetComponent<TopStar>();
                this.topstarList.Add(topStar);
                MAnimation starAnim = topstarPrefab.GetComponent<MAnimation>();
                bool hasStarAnim = starAnim != null;
                if (hasStarAnim)
                {
                    starAnim.setLifeTime(-1);
                }
            }
        }
        int dragonCount = 0;
        int rootCount = 0;
        using (List<BubbleData>.Enumerator enumerator = this.dmap.bubbleData.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                BubbleData current = enumerator.Current;
                // Shifts the data color by a shared random amount, wrapped into the level's color
                // count. Example: color 2, shift 3 and 4 colors give 1.
                int color = (current.color + GameManager.getInstance().getRandomColor()) % this.dmap.randomColors;
                int matchColor = this.getMatchColor(current);
                // Special types take their fixed code. Code 7 (type 9) and type 8 instead get a
                // uniformly random color from 0 up to randomColors - 1.
                bool isMatched = matchColor != 0 && matchColor != 7;
                if (isMatched)
                {
                    color = matchColor;
                }
                else
                {
                    bool isRandom = matchColor == 7 || current.type == 8;
                    if (isRandom)
                    {
                        color = UnityEngine.Random.Range(0, this.dmap.randomColors);
                    }
                }
                // Code -2 (type 3) places no bubble at all.
                bool isSkipped = matchColor == -2;
                if (!isSkipped)
                {
                    GameObject bubbleObject = this.pool.getABubbleByID(color);
                    bubbleObject.SetActive(true);
                    bubbleObject.transform.parent = base.transform;
                    bubbleObject.transform.tag = "BubbleActive";
                    float offsetX = 0f;
                    int x = current.x;
                    int row = current.y - topY;
                    // Odd rows are shifted right by half a radius. On wheel levels with gear data,
                    // the parity of the raw data row is used instead of the row relative to the
                    // top.
                    bool isOddRow = row % 2 == 1;
                    if (isOddRow)
                    {
                        offsetX = GameManager.BUBBLE_RADIUS / 2f;
                    }
                    bool isWheelGears = this.m_mode == GlobalData.GameMode.WHEEL && this.dmap.gearsData != null;
                    if (isWheelGears)
                    {
                        bool isOddDataRow = current.y % 2 == 1;
                        if (isOddDataRow)
                        {
                            offsetX = GameManager.BUBBLE_RADIUS / 2f;
                        }
                        else
                        {
                            offsetX = 0f;
                        }
                    }
                    // Column 5 sits at x = 0. Example: x = 7 on odd row 1 lands at 2.5 radii right
                    // and one row height below topPosY, minus offsetY.
                    bubbleObject.transform.localPosition = new Vector3((float)(x - 5) * GameManager.BUBBLE_RADIUS + offsetX, topPosY - (float)row * (GameManager.BUBBLE_RADIUS + GameManager.REDUCEY) - offsetY, 0f);
                    Bubble bubble = bubbleObject.GetComponent<Bubble>();
                    bubble.doInit(color);
                    bubble.setTypeID(current.type);
                    // Outside wheel mode, top-row bubbles become roots. In classic mode they are
                    // also counted and paired with a star.
                    bool isTopRow = row == 0 && this.m_mode != GlobalData.GameMode.WHEEL;
                    if (isTopRow)
                    {
                        bubble.setARoot(true);
                        bool isClassicRoot = this.m_mode == GlobalData.GameMode.CLASSIC;
                        if (isClassicRoot)
                        {
                            rootCount++;
                            this.findStarFor(bubble);
                        }
                    }
                    bool isWheelAdd = this.m_mode == GlobalData.GameMode.WHEEL;
                    if (isWheelAdd)
                    {
                        // Wheel rows are shifted down past the 10 buffer rows, relative to rowTop.
                        this.bubbleMap.addBubble(bubble, 10 - this.rowTop + row);
                        bubble.setOnWheelMode();
                    }
                    else
                    {
                        this.bubbleMap.addBubble(bubble, row);
                    }
                    this.bubbleList.Add(bubble);
                    bubble.bubId = this.bubbIndex;
                    this.bubbIndex++;
                    bool isBombBubble = bubble.isBomb();
                    if (isBombBubble)
                    {
                        bubble.setBombTimer(current.bombTimer);
                        this.bombList.Add(bubble);
                    }
                    bool isEffectColor = matchColor == 7;
                    if (isEffectColor)
                    {
                        bubble.setEffectSprite(4);
                    }
                    // The ghosh bubble (type 4, code -3) becomes a root drawn above the others. It
                    // gets a ghosh overlay, and its position is stored as the wheel anchor.
                    bool isGhosh = bubble.getColor() == -3;
                    if (isGhosh)
                    {
                        bubble.doSetSpriteOrder(11);
                        bubble.setARoot(true);
                        this.ghoshpos = bubble.transform.localPosition;
                        GameObject ghoshPrefab = PrefabManager.getInstacne().getGhoshPrefab();
                        ghoshPrefab.transform.parent = base.transform;
                        ghoshPrefab.transform.localPosition = bubble.transform.localPosition;
                        this.m_ghosh = ghoshPrefab.GetComponent<Ghosh>();
                        this.m_ghosh.setHook(bubble);
                        bubble.setDummy(false);
                    }
                    // A frobble (type 14) gets its overlay as enemy, and its color is overwritten
                    // with -10 after doInit.
                    bool isFrobble = current.type == 14;
                    if (isFrobble)
                    {
                        GameObject frobblePrefab = PrefabManager.getInstacne().getFrobblePrefab();
                        frobblePrefab.transform.parent = base.transform;
                        frobblePrefab.transform.localPosition = bubble.transform.localPosition;
                        Frobble3eyes frobble = frobblePrefab.GetComponent<Frobble3eyes>();
                        frobble.setHook(bubble);
                        bubble.setDummy(false);
                        bubble.setEnemy(frobble);
                        bubble.setColor(-10);
                        this.frobbleList.Add(frobble);
                    }
                    // Dragons (type 23) are numbered 1, 2, 3 and so on in data order.
                    bool isDragon = current.type == 23;
                    if (isDragon)
                    {
                        GameObject dragonPrefab = PrefabManager.getInstacne().getDragonPrefab();
                        dragonPrefab.transform.parent = base.transform;
                        dragonPrefab.transform.localPosition = bubble.transform.localPosition;
                        Dragon dragon = dragonPrefab.GetComponent<Dragon>();
                        dragon.setHook(bubble);
                        bubble.setDummy(false);
                        bubble.setEnemy(dragon);
                        bubble.setColor(-13);
                        dragonCount++;
                        dragon.ID = dragonCount;
                    }
                    // Only the first modifier is used: 1 bat, 2 chameleon, 3 ice, 4 or 5
                    // carnivous. Any other id still gets its pooled object positioned, but it is
                    // not hooked to the bubble.
                    bool hasModifier = current.modifiers != null && current.modifiers.Length > 0;
                    if (hasModifier)
                    {
                        int modifierID = current.modifiers[0];
                        GameObject modifierObject = this.pool.getABubbleByModifierID(modifierID);
                        modifierObject.transform.parent = base.transform;
                        modifierObject.transform.localPosition = bubble.transform.localPosition;
                        bubble.setModifierID(modifierID);
                        bool isBat = modifierID == 1;
                        if (isBat)
                        {
                            Bat bat = modifierObject.GetComponent<Bat>();
                            bat.setHook(bubble);
                            bubble.setEnemyNoDummy(bat);
                        }
                        else
                        {
                            bool isChameleon = modifierID == 2;
                            if (isChameleon)
                            {
                                Chameleon chameleon = modifierObject.GetComponent<Chameleon>();
                                modifierObject.transform.localPosition = bubble.transform.localPosition;
                                chameleon.setHook(bubble);
                                bubble.setEnemyNoDummy(chameleon);
                                this.chameleonList.Add(bubble);
                            }
                            else
                            {
                                bool isCarnivousModifier = modifierID == 4 || modifierID == 5;
                                if (isCarnivousModifier)
                                {
                                    Carnivous carnivous = modifierObject.GetComponent<Carnivous>();
                                    modifierObject.transform.localPosition = bubble.transform.localPosition;
                                    carnivous.setHook(bubble);
                                    bubble.setEnemyNoDummy(carnivous);
                                    carnivous.setCarnivousType(modifierID);
                                    this.carnivousList.Add(bubble);
                                }
                                else
                                {
                                    bool isIceModifier = modifierID == 3;
                                    if (isIceModifier)
                                    {
                                        Ice ice = modifierObject.GetComponent<Ice>();
                                        ice.state = Ice.ICESTATE.STATIC;
                                        ice.setHook(bubble);
                                        bubble.setEnemyNoDummy(ice);
                                        this.iceList.Add(bubble);
                                        MSprite iceSprite = modifierObject.GetComponent<MSprite>();
                                        bool hasIceSprite = iceSprite != null;
                                        if (hasIceSprite)
                                        {
                                            iceSprite.setInUsed(true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // With gear data present, every placed bubble is checked for chain membership
                    // and the level is flagged as a gear level.
                    bool hasGears = this.dmap.gearsData != null && this.dmap.gearsData.Count > 0;
                    if (hasGears)
                    {
                        this.checkBubbleInChain(bubble, current.x, current.y);
                        this.isAGearLevel = true;
                        bool isGearBubble = bubble.isGear();
                        if (isGearBubble)
                        {
                            bubble.setGearRabbitEffect();
                        }
                    }
                    bool isElectricBubble = bubble.isElectric();
                    if (isElectricBubble)
                    {
                        this.isAElectricLevel = true;
                    }
                    bool isSleepyBubble = bubble.isSleepy();
                    if (isSleepyBubble)
                    {
                        this.isASleepyLevel = true;
                    }
                    bool isMonsterBubble = bubble.isMonster();
                    if (isMonsterBubble)
                    {
                        this.isAMonsterLevel = true;
                        bubble.changToMonsterIdle();
                    }
                }
            }
        }
        // Group pieces get a color from behaviour and type; negative behaviour counts as 0, and
        // unmatched pairs keep -2. Unlike the bubbles above, -2 is still placed here. Each piece
        // is also registered in enemyList.
        bool hasGroups = this.dmap.groupsData != null;
        if (hasGroups)
        {
            foreach (BubbleData groupData in this.dmap.groupsData)
            {
                int behaviour = groupData.behaviour;
                int type = groupData.type;
                bool isNegative = behaviour < 0;
                if (isNegative)
                {
                    behaviour = 0;
                }
                int groupColor = -2;
                bool isTypeTwoActive = behaviour == 1 && type == 2;
                if (isTypeTwoActive)
                {
                    groupColor = -1;
                }
                else
                {
                    bool isTypeOne = behaviour == 0 && type == 1;
                    if (isTypeOne)
                    {
                        groupColor = -4;
                    }
                    else
                    {
                        bool isTypeZero = behaviour == 0 && type == 0;
                        if (isTypeZero)
                        {
                            groupColor = -8;
                        }
                        else
                        {
                            bool isTypeTwo = behaviour == 0 && type == 2;
                            if (isTypeTwo)
                            {
                                groupColor = -9;
                            }
                        }
                    }
                }
                GameObject groupObject = this.pool.getABubbleByID(groupColor);
                groupObject.SetActive(true);
                groupObject.transform.parent = base.transform;
                groupObject.transform.tag = "BubbleActive";
                float groupOffsetX = 0f;
                int groupX = groupData.x;
                int groupRow = groupData.y - topY;
                // Group pieces always use the relative row parity; the wheel gear parity rule
                // above is not applied to them.
                bool isOddGroupRow = groupRow % 2 == 1;
                if (isOddGroupRow)
                {
                    groupOffsetX = GameManager.BUBBLE_RADIUS / 2f;
                }
                groupObject.transform.localPosition = new Vector3((float)(groupX - 5) * GameManager.BUBBLE_RADIUS + groupOffsetX, topPosY - (float)groupRow * (GameManager.BUBBLE_RADIUS + GameManager.REDUCEY) - offsetY, 0f);
                Bubble groupBubble = groupObject.GetComponent<Bubble>();
                groupBubble.doInit(groupColor);
                bool isGroupTopRow = groupRow == 0 && this.m_mode != GlobalData.GameMode.WHEEL;
                if (isGroupTopRow)
                {
                    groupBubble.setARoot(true);
                }
                bool isGroupWheel = this.m_mode == GlobalData.GameMode.WHEEL;
                if (isGroupWheel)
                {
                    this.bubbleMap.addBubble(groupBubble, 10 - this.rowTop + groupRow);
                    groupBubble.setOnWheelMode();
                }
                else
                {
                    this.bubbleMap.addBubble(groupBubble, groupRow);
                }
                this.bubbleList.Add(groupBubble);
                groupBubble.bubId = this.bubbIndex;
                this.bubbIndex++;
                groupBubble.setEnemyProperty(type, behaviour);
                this.enemyList.Add(groupBubble);
            }
        }
        bool isClassicTarget = this.m_mode == GlobalData.GameMode.CLASSIC;
        if (isClassicTarget)
        {
            // The stars above root bubbles count as already reached, so the target starts at 11
            // minus the roots. Example: 8 roots gives 3.
            this.targetCount = 11 - rootCount;
            GameManager.getInstance().setTargetText(this.getTargetCount());
        }
        // The top line sits 0.05 plus half a radius above the top row, shifted like the bubbles.
        // Wheel levels use a fixed 6.
        float topLineY = topPosY + 0.05f + GameManager.BUBBLE_RADIUS / 2f - offsetY;
        bool isWheelTop = this.m_mode == GlobalData.GameMode.WHEEL;
        if (isWheelTop)
        {
            offsetY = -0.5f;
            topLineY = 6f;
        }
        this.topLine.transform.localPosition = new Vector3(0f, topLineY, 0f);
        this.m_Topline = this.topLine.GetComponent<Topline>();
        this.m_Topline.doInit();
        // Re-reads the offset stored by setMaxOffset above. Wheel levels force it to 0 and anchor
        // every bubble at ghoshpos.
        offsetY = Util.getInstance().getMaxOffset();
        bool isWheelAnchor = this.m_mode == GlobalData.GameMode.WHEEL;
        if (isWheelAnchor)
        {
            offsetY = 0f;
            foreach (Bubble listed in this.bubbleList)
            {
                listed.setAnchorAt(this.ghoshpos);
            }
        }
        this.m_Topline.setDsMax(offsetY);
        // Branch and enemy setup run only after every bubble and group piece is in the map.
        this.doSetCarnivousBranch();
        this.addEnemy();
        bool isClassicTopLine = this.m_mode == GlobalData.GameMode.CLASSIC;
        if (isClassicTopLine)
        {
            foreach (TopStar star in this.topstarList)
            {
                star.setTopLine(this.topLine);
            }
        }
        this.bubbleMap.updateBottomTopRow();
    }
    /// <summary>
    /// For each live carnivous bubble, links its branches, then marks it as a leaf when it is
    /// neither a branch nor a root. Roots are marked separately. A branch that is not a root gets
    /// neither mark.
    /// </summary>
    public void doSetCarnivousBranch()
    {
        for (int i = 0; i < this.carnivousList.Count; i++)
        {
            Bubble bubble = this.carnivousList[i];
            bool isAlive = bubble != null && bubble.getAlive();
            if (isAlive)
            {
                Enemy enemy = bubble.getEnemy();
                bool isCarnivousEnemy = enemy != null && enemy.isCarnivous();
                if (isCarnivousEnemy)
                {
                    Carnivous carnivous = (Carnivous)enemy;
                    bool hasCarnivous = carnivous != null;
                    if (hasCarnivous)
                    {
                        // setBranches must run before isABranch is asked, since the leaf test
                        // reads the branch state.
                        this.setBranches(bubble);
                        bool isLeaf = !this.isABranch(bubble) && !bubble.isCarnivousRoot();
                        if (isLeaf)
                        {
                            carnivous.setLeaf();
                        }
                        bool isRoot = bubble.isCarnivousRoot();
                        if (isRoot)
                        {
                            carnivous.setRoot();
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Asks each chameleon to recolor its bubble. Bubbles that are null, inactive, dead or frozen
    /// in ice are skipped.
    /// </summary>
    public void doChangeColorChameleon()
    {
        for (int i = 0; i < this.chameleonList.Count; i++)
        {
            Bubble bubble = this.chameleonList[i];
            bool canChange = bubble != null && bubble.gameObject.activeSelf && bubble.isalive && !bubble.isIce();
            if (canChange)
            {
                Chameleon chameleon = (Chameleon)bubble.getEnemy();
                bool hasChameleon = chameleon != null;
                if (hasChameleon)
                {
                    chameleon.doChangeColor(bubble);
                }
            }
        }
    }
    /// <summary>
    /// Spreads ice by one bubble. Sources are picked at random from a copy of iceList, and each
    /// failed source is dropped until one finds a target or none remain. In the call right after an
    /// ice removal nothing spreads, and the flag is cleared.
    /// </summary>
    public void doSpreadIceBubble()
    {
        bool canSpread = !this.isRemoveIce;
        if (canSpread)
        {
            Bubble source = null;
            Bubble target = null;
            // A copy is used so that dropping tried sources leaves iceList untouched.
            List<Bubble> candidates = new List<Bubble>(this.iceList);
            do
            {
                bool isEmpty = candidates.Count == 0;
                if (isEmpty)
                {
                    return;
                }
                source = candidates[UnityEngine.Random.Range(0, candidates.Count)];
                target = this.doFindBubbleForSpreadIce(source);
                candidates.Remove(source);
            }
            while (target == null && this.iceList.Count > 0);
            bool hasTarget = target != null;
            if (hasTarget)
            {
                // The new ice is built the same way as modifier 3 in doInitMap, and its bubble
                // joins iceList so it can spread later.
                GameObject iceObject = this.pool.getABubbleByModifierID(3);
                iceObject.transform.parent = base.transform;
                iceObject.transform.localPosition = target.transform.localPosition;
                Ice ice = iceObject.GetComponent<Ice>();
                ice.state = Ice.ICESTATE.STATIC;
                ice.setHook(target);
                target.setEnemyNoDummy(ice);
                this.iceList.Add(target);
                MSprite iceSprite = iceObject.GetComponent<MSprite>();
                bool hasIceSprite = iceSprite != null;
                if (hasIceSprite)
                {
                    iceSprite.setInUsed(true);
                }
            }
        }
        else
        {
            this.isRemoveIce = false;
        }
    }
    /// <summary>
    /// Takes the bubble out of iceList and flags the next spread call to skip. A null argument
    /// changes nothing.
    /// </summary>
    public void RemoveIceBubble(Bubble ba)
    {
        if (ba == null) return;
        this.iceList.Remove(ba);
        this.isRemoveIce = true;

    }

    /// <summary>
    /// Rotates the gear chain only when no live chained bubble is still being pulled. Gear bubbles
    /// start turning, and other chained bubbles move around the anchor found for them.
    /// </summary>
    public void doGearing()
    {
        int count = this.chainedList.Count;
        bool canGear = true;
        // This first pass only checks; a single pulling bubble delays the whole rotation to a
        // later call.
        for (int i = count - 1; i >= 0; i--)
        {
            Bubble bubble = this.chainedList[i];
            bool isPulling = bubble != null && bubble.getAlive() && !bubble.getKilled() && bubble.getPullTime() > 0;
            if (isPulling)
            {
                canGear = false;
                break;
            }
        }
        if (canGear)
        {
            // The walk runs backward so that removing dead, killed or null entries during the loop
            // does not skip the next entry.
            for (int j = count - 1; j >= 0; j--)
            {
                Bubble chained = this.chainedList[j];
                bool isActive = chained != null && chained.getAlive() && !chained.getKilled();
                if (isActive)
                {
                    bool isGearBubble = chained.isGear();
                    if (isGearBubble)
                    {
                        chained.setGearing();
                    }
                    else
                    {
                        Bubble anchorForChainBubble = this.getAnchorForChainBubble(chained);
                        chained.doGearing(anchorForChainBubble);
                    }
                }
                else
                {
                    this.chainedList.Remove(chained);
                }
            }
        }
    }
}
