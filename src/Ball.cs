/*
 * A shot bubble whose motion runs as a per-physics-step state machine in FixedUpdate. doInit
 * captures the spawn position and picks the colour sprite, and setEffectID optionally overlays a
 * pooled lava, rainbow or fire sprite. doShoot turns a target point into a per-step displacement,
 * and FIRING advances x and y by it, reflecting off the side walls at ±bound and, in wheel mode,
 * off a ceiling at y 4.8. Contacts reported by OnTriggerEnter2D are dispatched by effect kind: the
 * ball snaps into the BubbleBoard grid (doAddBubble or doAddBubbleAtTop), is absorbed by a spiral,
 * or explodes via setExplosion. The hit and top fields carry the struck object from the contact to
 * those later steps, and the board's _flyingBalls list loses this ball on its first contact or
 * explosion. Awake must run before doInit, because it caches the child sprites and collider that
 * every later call uses.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class Ball : MonoBehaviour
{
    /// <summary>
    /// States read by FixedUpdate; IDLE and ROTATE have no case there, so in them each step only
    /// increments time.
    /// </summary>
    public enum BALLSTATE
    {
        IDLE,
        FIRING,
        STOP,
        STATIC,
        PULLUPDOWN,
        ROTATE,
        ONHIT,
        MOVETO,
        EXPLOSION,
        HITSPIRAL,
    }

    public int color = 1;
    /// <summary>
    /// Working local position, advanced by steps and written back to transform.localPosition; ox,
    /// oy, oz are the origin captured by doInit or doShoot and restored by doReset.
    /// </summary>
    float x, y, z;
    float ox, oy, oz;
    public BALLSTATE state = BALLSTATE.STATIC;
    int effectID;
    /// <summary>
    /// Count of fixed steps since the last state change; STOP waits for time &gt; 1, HITSPIRAL ends
    /// when it reaches 60, and FixedUpdate clamps it at 10000.
    /// </summary>
    int time;
    int pullTime = -1;
    int moveTime = -1;

    /// <summary>
    /// Counts ONHIT steps: at 8 the motion reverses and at 14 the ball attaches to the board.
    /// </summary>
    int hitTime = -1;
    Vector3 hitDir = Vector3.zero;
    Vector3 m_position = Vector3.zero;

    /// <summary>
    /// Starting orbit radius for HITSPIRAL; circleGrowSpeed shrinks it by 0.001 per step, so after
    /// the 60-step absorption it is about 0.09.
    /// </summary>
    float circleSize = 0.15f;
    private int bounceCnt;
    /// <summary>
    /// Half-width of the playfield for the ball's centre, RIGHTWALL minus half a radius plus 0.001;
    /// FIRING treats |x| &gt;= bound as a wall hit and IsValidPos rejects candidate cells beyond
    /// it.
    /// </summary>
    private float bound;

    float currentCircleSize;
    float currentCircleTime;
    float circleSpeed = 10;
    float circleGrowSpeed = -0.001f;
    Vector3 bubblePos;
    /// <summary>
    /// True until the ball is fired; OnTriggerEnter2D ignores bubble and topline contacts while it
    /// is set.
    /// </summary>
    bool isstatic = true;

    /// <summary>
    /// Pivot for doRotate; it starts at the origin and nothing shown assigns it.
    /// </summary>
    Vector3 anchorPos = Vector3.zero;
    /// <summary>
    /// Multiplier on every step: 1 for normal flight, 0 freezes the ball once it attaches, -1
    /// reverses the ONHIT recoil, and setPullUpDown or setRotate sets it from the caller.
    /// </summary>
    float STEP = 1;
    /// <summary>
    /// Per-fixed-step displacement, overwritten by doShoot, moveTo, setOnHitSpiral and
    /// setPullUpDown.
    /// </summary>
    float stepx = 0.12f;
    float stepy = 0.06f;
    /// <summary>
    /// Vertical distance per step in PULLUPDOWN before scaling by STEP.
    /// </summary>
    float PULLSTEPY = 0.02f;

    /// <summary>
    /// The collider offset is step / OFFSETFACTOR, so with 1 the trigger area leads the sprite by
    /// one full step.
    /// </summary>
    int OFFSETFACTOR = 1;

    float m_scale = 1;
    /// <summary>
    /// Per-step shrink during HITSPIRAL; over 60 steps the scale falls from 1 to 0.04.
    /// </summary>
    float m_scaleStep = 0.016f;

    /// <summary>
    /// One child sprite per colour 0 to 5; setKind keeps at most one of them visible.
    /// </summary>
    GameObject ball1, ball2, ball3, ball4, ball5, ball6;
    /// <summary>
    /// Pooled overlay sprite for the current effectID; released back to the pool through
    /// MSprite.setInUsed(false).
    /// </summary>
    GameObject effect;
    BubbleBoard board;
    CircleCollider2D _collider;
    /// <summary>
    /// Bubble from the last contact, kept so that PULLUPDOWN, ONHIT and HITSPIRAL can use it once
    /// their motion ends; top does the same for a Topline contact.
    /// </summary>
    Bubble hit;
    Topline top;
    public bool isEffectApllying = false;
    bool isFound = false;
    /// <summary>
    /// Each of the six named children must exist under this object; all six start hidden and get
    /// the board's bubble scale.
    /// </summary>
    void Awake()
    {
        ball1 = transform.Find("ball1").gameObject;
        ball2 = transform.Find("ball2").gameObject;
        ball3 = transform.Find("ball3").gameObject;
        ball4 = transform.Find("ball4").gameObject;
        ball5 = transform.Find("ball5").gameObject;
        ball6 = transform.Find("ball6").gameObject;
        ball1.SetActive(false);
        ball2.SetActive(false);
        ball3.SetActive(false);
        ball4.SetActive(false);
        ball5.SetActive(false);
        ball6.SetActive(false);
        ball1.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);
        ball2.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);
        ball3.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);
        ball4.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);
        ball5.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);
        ball6.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);
        _collider = gameObject.GetComponent<CircleCollider2D>();
    }

    /// <summary>
    /// Resets the ball for reuse at its current local position, which becomes both the working and
    /// the origin position. The collider returns to radius 0.045 with no lead offset; doShoot may
    /// widen it for fire.
    /// </summary>
    public void doInit(int aColor)
    {
        color = aColor;
        x = transform.localPosition.x;
        y = transform.localPosition.y;
        z = transform.localPosition.z;
        ox = x;
        oy = y;
        oz = z;
        state = BALLSTATE.STATIC;
        moveTime = -1;
        setKind();
        STEP = 1;
        effectID = 0;
        bounceCnt = 0;
        m_scale = 1;

        transform.localScale = new Vector3(m_scale, m_scale, 1);
        transform.eulerAngles = Vector3.zero;
        // Example: RIGHTWALL 2.7 and BUBBLE_RADIUS 0.6 give a bound of 2.401.
        bound = GameManager.RIGHTWALL - GameManager.BUBBLE_RADIUS / 2 + 0.001f;

        if (effect != null)
        {
            effect.SetActive(false);
        }
        _collider.offset = new Vector2(0, 0);
        _collider.radius = 0.045f;
        m_position = transform.localPosition;
    }

    /// <summary>
    /// Restores the origin from the last doInit or doShoot and clears effect and scale, but leaves
    /// state unchanged; only isstatic is set.
    /// </summary>
    public void doReset()
    {
        x = ox;
        y = oy;
        z = oz;
        transform.localPosition = new Vector3(x, y, z);
        isstatic = true;
        STEP = 1;
        effectID = 0;
        bounceCnt = 0;
        m_scale = 1;
        transform.localScale = new Vector3(m_scale, m_scale, 1);
        if (effect != null)
        {
            effect.SetActive(false);
        }
        setKind();
        m_position = transform.localPosition;
    }

    /// <summary>
    /// Exactly one child is shown for colours 0 to 5; any other value hides all six.
    /// </summary>
    void setKind()
    {
        ball1.SetActive(color == 0);
        ball2.SetActive(color == 1);
        ball3.SetActive(color == 2);
        ball4.SetActive(color == 3);
        ball5.SetActive(color == 4);
        ball6.SetActive(color == 5);
    }

    /// <summary>
    /// Returns the overlay to the pool and shows the colour sprite again; the effect reference
    /// itself is kept.
    /// </summary>
    public void clearEffect()
    {
        effectID = 0;
        if (effect != null)
        {
            effect.SetActive(false);
            effect.GetComponent<MSprite>().setInUsed(false);
        }
        setKind();
    }

    public GameObject getEffectObject()
    {
        return effect;
    }

    /// <summary>
    /// Negative ids are ignored. Otherwise any previous overlay is returned to the pool, all colour
    /// sprites are hidden, and a pooled sprite chosen by id is parented at the ball's centre. Only
    /// ids 1 to 3 select a sprite; id 3 keeps the pooled sprite's own scale.
    /// </summary>
    public void setEffectID(int id)
    {
        if (id < 0)
        {
            return;
        }
        if (effect != null)
        {
            effect.SetActive(false);
            effect.GetComponent<MSprite>().setInUsed(false);
        }
        ball1.SetActive(false);
        ball2.SetActive(false);
        ball3.SetActive(false);
        ball4.SetActive(false);
        ball5.SetActive(false);
        ball6.SetActive(false);

        effectID = id;

        if (effectID == 1)
        {
            effect = PoolManager.getInstance().getASprite(8);
        }
        else if (effectID == 2)
        {
            effect = PoolManager.getInstance().getASprite(9);
        }
        else if (effectID == 3)
        {
            effect = PoolManager.getInstance().getASprite(10);
        }
        effect.transform.parent = transform;
        effect.transform.localPosition = Vector3.zero;
        effect.SetActive(true);
        effect.GetComponent<MSprite>().setInUsed(true);
        if (effectID != 3)
        {
            effect.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);
        }
    }

    public int getEffectID()
    {
        return effectID;
    }

    /// <summary>
    /// Effect ids: 1 lava, 2 rainbow, 3 fire, and 0 means none.
    /// </summary>
    public bool isLava()
    {
        return effectID == 1;
    }

    public bool isRainbow()
    {
        return effectID == 2;
    }

    public bool isFire()

    {
        return effectID == 3;
    }

    public int getColor()
    {
        return color;
    }

    /// <summary>
    /// Distance in world X and Y only; z is ignored. Example: a point 3 right and 4 up gives 5.
    /// </summary>
    public float getDistanceTo(Vector3 position)
    {
        float lengthx = position.x - transform.position.x;
        float lengthy = position.y - transform.position.y;
        return Mathf.Sqrt(lengthx * lengthx + lengthy * lengthy);
    }

    /// <summary>
    /// Changes only the colour sprite; an active effect overlay stays as it is.
    /// </summary>
    public void changColorTo(int acolor)
    {
        color = acolor;
        setKind();
    }

    /// <summary>
    /// Only marks the ball static and restarts time; state is not changed.
    /// </summary>
    public void doSetStatic()
    {
        isstatic = true;
        time = 0;
    }

    /// <summary>
    /// Sets FIRING without computing a direction, so it moves with whatever stepx and stepy were
    /// last set.
    /// </summary>
    public void doFired()
    {
        isstatic = false;
        time = 0;
        state = BALLSTATE.FIRING;
    }

    public bool isOnFlying()
    {
        return state == BALLSTATE.FIRING;
    }

    /// <summary>
    /// Starts absorption into a spiral. The step is 6/40 of the unit direction (length 0.15), and
    /// the ball first jumps two steps (0.3 when STEP is 1) toward the spiral. It is then reparented
    /// to the spiral, so the HITSPIRAL orbit is written in the spiral's local space.
    /// </summary>
    public void setOnHitSpiral(Bubble spiral)
    {
        AudioClipManager.instance._blackholeabsorbubble();
        spiral.DescreaseSpiralCount();
        state = BALLSTATE.HITSPIRAL;
        time = 0;
        float lengthx = spiral.transform.localPosition.x - x;
        float lengthy = spiral.transform.localPosition.y - y;
        float allDistance = 40 * Mathf.Sqrt(lengthx * lengthx + lengthy * lengthy);
        stepx = 6 * (lengthx / allDistance);
        stepy = 6 * (lengthy / allDistance);
        x += STEP * stepx * 2;
        y += STEP * stepy * 2;
        m_position.Set(x, y, z);
        transform.localPosition = m_position;
        transform.parent = spiral.transform;
        currentCircleSize = circleSize;
        bubblePos = transform.localPosition;
        currentCircleTime = 0;
    }

    /// <summary>
    /// The origin is recorded before the FIRING guard, so a repeat call while in flight still
    /// overwrites ox, oy and oz.
    /// </summary>
    public void doShoot(Vector3 pos)
    {
        x = transform.localPosition.x;
        y = transform.localPosition.y;
        z = transform.localPosition.z;
        ox = x;
        oy = y;
        oz = z;
        if (state == BALLSTATE.FIRING)
        {
            return;
        }
        // Per-step speed rises as the frame rate drops: factor 8 normally, 9 below 55 fps, 10
        // below 50 fps.
        int fps = (int)(1 / Time.smoothDeltaTime);
        int stepFactor = 8;

        if (fps < 50)
        {
            stepFactor = 10;
        }
        else if (fps < 55)
        {
            stepFactor = 9;
        }
        isstatic = false;
        time = 0;
        state = BALLSTATE.FIRING;
        float lengthx = pos.x - transform.position.x;
        float lengthy = pos.y - transform.position.y;
        // Step length is stepFactor / 30. Example: a target 3 right and 4 up is distance 5,
        // allDistance 150, so stepx = 8*3/150 = 0.16 and stepy = 0.213, a step of about 0.267.
        float allDistance = 30 * Mathf.Sqrt(lengthx * lengthx + lengthy * lengthy);
        stepx = stepFactor * (lengthx / allDistance);
        stepy = stepFactor * (lengthy / allDistance);

        // Shifts the trigger one step ahead of the sprite along the flight direction.
        _collider.offset = new Vector2(stepx / OFFSETFACTOR, stepy / OFFSETFACTOR);
        // The angle from the up vector to the reversed velocity orients the fire overlay along the
        // flight.
        Vector2 temp = new Vector2(-stepx, -stepy);
        float angle = Util.getInstance().getAngleOfTwoVector(Util.getInstance().getUp(), temp);
        if (effect != null && isFire())
        {
            effect.transform.localRotation = Quaternion.Euler(0, 0, angle);
        }
        if (isFire())
        {
            _collider.radius = 0.1f;
        }
    }

    /// <summary>
    /// Handles a topline contact in wheel mode by reversing the vertical step. A fire ball that has
    /// already bounced once explodes instead.
    /// </summary>
    void doBounce(float angle)
    {
        if (isFire() && bounceCnt == 1)
        {
            setExplosion();
            return;
        }
        bounceCnt++;
        AudioClipManager.instance._BallBounceWall(0);
        stepy = -stepy;
        _collider.offset = new Vector2(stepx / OFFSETFACTOR, stepy / OFFSETFACTOR);
        Vector2 temp = new Vector2(-stepx, -stepy);
        float angle2 = Util.getInstance().getAngleOfTwoVector(Util.getInstance().getUp(), temp);

        if (effect != null && isFire())
        {
            effect.transform.localRotation = Quaternion.Euler(0, 0, angle2);
        }
    }

    /// <summary>
    /// Tries the six neighbour cells of the struck bubble along ± each of the three lattice axes
    /// from Util. It keeps the free, in-bounds cell nearest this ball and falls back to pos1 when
    /// none qualifies.
    /// </summary>
    public Vector3 getBestPosition(Bubble bub, GameObject ball, AMap map)
    {
        isFound = false;
        float bubx = bub.transform.localPosition.x;
        float buby = bub.transform.localPosition.y;
        float bubz = bub.transform.localPosition.z;
        Vector2 localX1 = Util.getInstance().getLocalAsix1();
        Vector2 localY1 = Util.getInstance().getLocalAsix2();
        Vector2 localZ1 = Util.getInstance().getLocalAsix3();
        // Row passed to map.isContains: ±X stays in the bubble's row, +Y and +Z use rowIndex - 1,
        // and −Y and −Z use rowIndex + 1.
        Vector3 pos1 = new Vector3(bubx + localX1.x, buby + localX1.y, bubz);
        Vector3 pos2 = new Vector3(bubx - localX1.x, buby - localX1.y, bubz);
        Vector3 pos3 = new Vector3(bubx + localY1.x, buby + localY1.y, bubz);
        Vector3 pos4 = new Vector3(bubx + localZ1.x, buby + localZ1.y, bubz);
        Vector3 pos5 = new Vector3(bubx - localY1.x, buby - localY1.y, bubz);
        Vector3 pos6 = new Vector3(bubx - localZ1.x, buby - localZ1.y, bubz);
        // The comparison is strict, so on equal distances the earlier candidate in pos1..pos6
        // order wins.
        float smallest = 1000;
        Vector3 bestpos = pos1;
        Ball tempball = ball.GetComponent<Ball>();
        float distance = tempball.getDistanceTo(pos1);
        int rowIndex = bub.getRowIndex();

        if (smallest > distance && !map.isContains(pos1, rowIndex)
            && IsValidPos(pos1))
        {
            isFound = true;
            smallest = distance;
            bestpos = pos1;
        }

        distance = tempball.getDistanceTo(pos2);

        if (smallest > distance && !map.isContains(pos2, rowIndex)
            && IsValidPos(pos2))
        {
            isFound = true;
            smallest = distance;
            bestpos = pos2;
        }
        distance = tempball.getDistanceTo(pos3);

        if (smallest > distance && !map.isContains(pos3, rowIndex - 1)
            && IsValidPos(pos3))
        {
            isFound = true;
            smallest = distance;
            bestpos = pos3;
        }
        distance = tempball.getDistanceTo(pos4);

        if (smallest > distance && !map.isContains(pos4, rowIndex - 1)
            && IsValidPos(pos4))
        {
            isFound = true;
            smallest = distance;
            bestpos = pos4;
        }
        distance = tempball.getDistanceTo(pos5);

        if (smallest > distance
            && !map.isContains(pos5, rowIndex + 1)
            && IsValidPos(pos5))
        {
            isFound = true;
            smallest = distance;
            bestpos = pos5;
        }
        distance = tempball.getDistanceTo(pos6);

        if (smallest > distance && !map.isContains(pos6, rowIndex + 1)
            && IsValidPos(pos6))
        {
            isFound = true;
            smallest = distance;
            bestpos = pos6;
        }
        if (!isFound)
        {
            Debug.Log("Not Found Best Position");
        }

        return bestpos;
    }

    /// <summary>
    /// Rejects a cell whose |x| exceeds bound, or, when top is set, whose y lies above the topline
    /// minus half a radius. OnTriggerEnter2D clears top before a bubble hit, so on that path only
    /// the x test applies.
    /// </summary>
    private bool IsValidPos(Vector3 pos)
    {
        if (bound < Mathf.Abs(pos.x))
        {
            return false;
        }

        if (top != null)
        {
            if (pos.y > top.transform.position.y - GameManager.BUBBLE_RADIUS / 2)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Snaps the ball into the board next to hit and returns the new bubble, or null if nothing was
    /// hit. Setting STEP to 0 stops any further movement from the current state.
    /// </summary>
    public Bubble doAddBubble()
    {
        if (hit == null)
        {
            return null;
        }
        STEP = 0;
        if (board == null)
        {
            board = BubbleBoard.getInstance();
        }

        Vector2 pa = Util.getInstance().getLocalAsix1();
        Vector3 bestpos = getBestPosition(hit, gameObject, board.getMap());
        int rowIndex = hit.getRowIndex();

        float tempy = hit.transform.position.y - bestpos.y;
        float tempx = hit.transform.position.x - bestpos.x;
        // 2D cross product of lattice axis 1 with the vector from the chosen cell to the hit
        // bubble. If that axis points along +x, b.z is roughly how far the hit bubble sits above
        // the cell, so a cell lower by more than addv gets rowIndex + 1, and a higher one gets
        // rowIndex − 1.
        Vector3 b = new Vector3(0, 0, pa.x * tempy - pa.y * tempx);
        float addv = (GameManager.BUBBLE_RADIUS + GameManager.REDUCEY) / 2 - 0.02f;
        if (b.z > addv)
        {
            rowIndex++;
        }
        else if (b.z < -addv)
        {
            rowIndex--;
        }
        else
        {
        }

        // The overlay goes back to the pool here, and effectID is passed to addBubbleAt so the new
        // bubble carries the effect.
        if (effect != null)
        {
            effect.transform.parent = null;
            effect.GetComponent<MSprite>().setInUsed(false);
            effect.SetActive(false);
            effect = null;
        }
        int actualcolor = color;
        // Half the flight step is handed to the struck bubble as its recoil direction before the
        // board records the hit.
        hit.setHitDir(new Vector3(stepx / 2, stepy / 2, 0));
        board.setHited(hit);
        Bubble bub = board.addBubbleAt(actualcolor, effectID, bestpos,
                rowIndex);
        hit = null;
        // STOP hides the ball on the second following step, after the new bubble has taken its
        // place.
        state = BALLSTATE.STOP;
        time = 0;

        transform.localScale = new Vector3(0.8f, 0.8f, 1);

        return bub;
    }

    /// <summary>
    /// Attaches the ball directly under the topline in row 0, then hides the ball at once and
    /// clears top.
    /// </summary>
    public Bubble doAddBubbleAtTop()
    {
        if (top == null)
        {
            return null;
        }

        // Snaps x to the nearest column. Example: x 0.95 with radius 0.6 is 1.58 columns, rounded
        // to 2, giving 1.2.
        int posx = (int)Mathf.Round(transform.localPosition.x
                / GameManager.BUBBLE_RADIUS);
        Vector3 bestpos = new Vector3(posx * GameManager.BUBBLE_RADIUS,
                top.transform.localPosition.y - GameManager.BUBBLE_RADIUS / 2 - 0.05f, 0);
        STEP = 0;
        if (board == null)
        {
            board = BubbleBoard.getInstance();
        }
        // If that column is taken, it moves one column toward the ball's side; the shifted cell is
        // not checked again.
        if (board.hasTopBubbleAtPosition(bestpos))
        {
            if (transform.localPosition.x > bestpos.x)
            {
                bestpos = new Vector3((posx + 1) * GameManager.BUBBLE_RADIUS, top.transform.localPosition.y - GameManager.BUBBLE_RADIUS / 2 - 0.05f, 0);
            }
            else
            {
                bestpos = new Vector3((posx - 1) * GameManager.BUBBLE_RADIUS, top.transform.localPosition.y - GameManager.BUBBLE_RADIUS / 2 - 0.05f, 0);
            }
        }

        if (effect != null)
        {
            effect.transform.parent = null;
            effect.GetComponent<MSprite>().setInUsed(false);
            effect.SetActive(false);
            effect = null;
        }
        int rowIndex = 0;
        int actualcolor = color;
        Bubble bub = board.addBubbleAt(actualcolor, effectID, bestpos,
                rowIndex);
        state = BALLSTATE.STATIC;
        time = 0;
        top = null;
        gameObject.SetActive(false);
        return bub;
    }

    /// <summary>
    /// The parameter shadows the field, so it still holds the struck bubble after doAddBubble
    /// clears the field. The new bubble copies its pull motion first, or else its recoil.
    /// </summary>
    void doAddBubbleAsNormal(Bubble hit)
    {
        Bubble bub = doAddBubble();
        if (bub != null && hit.isOnPullUpDown())
        {
            bub.setPullUpDown(hit.getPullTime(), hit.getStep());
        }
        else if (bub != null && hit.isOnHit())
        {
            bub.setHited(hit.getHitTime(), hit.getHitDir());
        }
    }

    /// <summary>
    /// Counts as a collision with a live, unkilled bubble when local centres are under 0.6 apart;
    /// the cheaper |dy| test runs first.
    /// </summary>
    public bool isCollideWith(Bubble bub)
    {
        bool flag = false;
        if (bub.getAlive() && !bub.getKilled())
        {
            float dy = bub.transform.localPosition.y - transform.localPosition.y;
            if (Mathf.Abs(dy) < 0.6f)
            {
                float distance = Vector3.Distance(transform.localPosition, bub.transform.localPosition);
                if (distance < 0.6)
                {
                    flag = true;
                }
            }
        }
        return flag;
    }

    /// <summary>
    /// Acts only while FIRING. Any collider removes the ball from the board's flying list,
    /// including one that is neither a bubble nor the topline.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (state != BALLSTATE.FIRING)
        {
            return;
        }
        hit = null;
        top = null;
        if (board == null)
        {
            board = BubbleBoard.getInstance();
        }
        board._flyingBalls.Remove(this);

        if (col.transform.tag.Equals("BubbleActive") && !isstatic)
        {
            hit = col.transform.gameObject.GetComponent<Bubble>();
			// For bat-fly or dummy bubbles the handler returns with hit set and the ball still
			// FIRING.
			if (hit.isOnBatFly || hit.isCarnivousDummy)
				return;
            if (hit != null && hit.getAlive())
            {
                Enemy e = hit.getEnemy();
                // Rainbow against Morgana: the colour is checked only when the bubble is filled,
                // and the ball always explodes.
                if (isRainbow())
                {
                    if (e != null && e.isMorgana())
                    {
                        Morgana morgana = (Morgana)e;
                        if (hit.getMorganaFill())
                        {
                            morgana.checkBallColor(this);
                            BubbleBoard.getInstance().doForceUpdate();
                        }
                        setExplosion();
                        return;
                    }
                    else if (hit.isMonster())
                    {
					}
                    else if (hit.isASpriral() && !hit.isIce())
                    {
                        setOnHitSpiral(hit);
                        BubbleBoard.getInstance().doClearIceOrCloudNextToSpiral(hit);
                        BubbleBoard.getInstance().doHitBySpiral(hit);
                        return;
                    }
                    doAddBubbleAsNormal(hit);
                }
                else if (isFire())
                {
                    if (hit.isGhosh())
                    {
                        setExplosion();
                    }
                    else
                    {
                        board.addHitByFireBall(hit);
                        board.processHitByFireBall();
                    }
                }
                else if (isLava())
                {
                    if (hit.isDragon())
                    {
                        BubbleBoard.getInstance().findDragonHitByLava(hit);
                        Dragon dragon = hit.getEnemy() as Dragon;
                        if (dragon != null)
                        {
                            dragon.setFlyIdle();
                        }
                    }
                    doAddBubbleAsNormal(hit);
                }
                else if (hit.isASpriral() && !hit.isIce())
                {
                    setOnHitSpiral(hit);
                    if (!hit.isOnPullUpDown())
                        BubbleBoard.getInstance().doHitBySpiral(hit);
                    BubbleBoard.getInstance().checkTargetClear();
                }
                else
                {                    
                    doAddBubbleAsNormal(hit);
                }
            }
        }
        else if (col.transform.name.Equals("Topline") && !isstatic)
        {
            top = col.transform.gameObject.GetComponent<Topline>();
            
            if (board == null)
            {
                board = BubbleBoard.getInstance();
            }
            if (top != null && !board.isOnWheelMode() && !isFire())
            {
                // Kept in a local because doAddBubbleAtTop clears top before the pull motion is
                // copied.
                Topline hitTop = top;
                Bubble bub = doAddBubbleAtTop();
                if (bub != null && hitTop.isOnPullUpDown())
                {
                    bub.setPullUpDown(hitTop.getPullTime(), hitTop.getStep());
                }
            }
            else if (isFire() && !board.isOnWheelMode())
            {
                setExplosion();
            }
            else
            {
                doBounce(90);
            }
        }
    }

    /// <summary>
    /// Rotates the transform around anchorPos but leaves x and y alone, so a later state that
    /// writes m_position starts from the old values.
    /// </summary>
    public void doRotate(float angle)
    {
        transform.RotateAround(anchorPos, Util.getInstance().getNormal1(),
                angle);
    }

    /// <summary>
    /// Sets ROTATE, which FixedUpdate does not animate; aTime is not stored.
    /// </summary>
    public void setRotate(int astep, int aTime)
    {
        state = BALLSTATE.ROTATE;
        time = 0;
        STEP = astep;
    }

    /// <summary>
    /// Starts the recoil. STEP is not reset here. Example with aTime 0 and STEP 1: hitTime 0 to 7
    /// move forward (8 steps) and 8 to 14 move back (7 steps), ending one hitDir forward before
    /// attaching.
    /// </summary>
    public void setOnHitState(int aTime, Vector3 aDir)
    {
        hitTime = aTime;
        hitDir = aDir;
        state = BALLSTATE.ONHIT;
        time = 0;
        m_position = transform.localPosition;
    }

    /// <summary>
    /// Moves vertically by STEP * 0.02 each step for timetoPull steps, then attaches to hit or the
    /// topline. Example: astep 1 and 10 steps rise 0.2.
    /// </summary>
    public void setPullUpDown(int timetoPull, float astep)
    {
        pullTime = timetoPull;
        STEP = astep;
        stepx = 0;
        stepy = PULLSTEPY;
        state = BALLSTATE.PULLUPDOWN;
        x = transform.localPosition.x;
        y = transform.localPosition.y;
        m_position = transform.localPosition;
    }

    /// <summary>
    /// Step length is 6/40 = 0.15, and moveTime = round(distance / 0.15). Example: distance 3 gives
    /// 20 steps covering 3.
    /// </summary>
    public void moveTo(Vector3 pos)
    {
        time = 0;
        state = BALLSTATE.MOVETO;
        float lengthx = pos.x - transform.position.x;
        float lengthy = pos.y - transform.position.y;
        float allDistance = 40 * Mathf.Sqrt(lengthx * lengthx + lengthy * lengthy);
        stepx = 6 * (lengthx / allDistance);
        stepy = 6 * (lengthy / allDistance);
        float stepANumber = Mathf.Sqrt(stepx * stepx + stepy * stepy);
        moveTime = (int)Mathf.Round(allDistance / 40 / stepANumber);
        STEP = 1;
        m_position = transform.localPosition;
    }

    /// <summary>
    /// DOTween moves the transform along the path over 0.2 s. x and y jump to the final point at
    /// once, so step-based states resume from the path's end.
    /// </summary>
    public void swap(Vector3[] path)
    {
        time = 0;
        STEP = 1;
        transform.DOPath(path, 0.2f, PathType.Linear,
                PathMode.Full3D, 10);
        Vector3 temp = path[path.Length - 1];
        x = temp.x;
        y = temp.y;
        m_position.Set(x, y, z);
    }

    GameObject rainbowCirleHook;

    /// <summary>
    /// Parents the given object at the ball's centre; clearRainbowCirleHook destroys it.
    /// </summary>
    public void setRainbowCirleHook(GameObject rb)
    {
        rainbowCirleHook = rb;
        rb.transform.parent = transform;
        rb.transform.localPosition = Vector3.zero;
    }

    public void clearRainbowCirleHook()
    {
        if (rainbowCirleHook != null)
        {
            GameObject.Destroy(rainbowCirleHook);
        }
        rainbowCirleHook = null;
    }

    /// <summary>
    /// Ends the ball: it leaves the flying list, a fire ball turns off the board's fire mode and
    /// flushes queued fire hits, and a pooled animation chosen by effect kind plays at the ball's
    /// local position. The overlay is released and the ball is hidden.
    /// </summary>
    public void setExplosion()
    {
        if (BubbleBoard.getInstance()._flyingBalls.Contains(this))
        {
            BubbleBoard.getInstance()._flyingBalls.Remove(this);
        }
        if (isFire())
        {
            BubbleBoard.getInstance().setOnFireBall(false);
            BubbleBoard.getInstance().processHitByFireBall();
        }
        state = BALLSTATE.EXPLOSION;
        int aniID = 1;
        if (isFire())
        {
            aniID = 22;
        }
        else if (isRainbow())
        {
            aniID = 23;
        }
        GameObject ani = BubbleBoard.getInstance().getAnimationByID(aniID);
        ani.SetActive(true);
        MAnimation m = ani.GetComponent<MAnimation>();
        m.setInUsed(true);
        m.setRebind();
        ani.transform.localPosition = transform.localPosition;
        if (effect != null)
        {
            effect.SetActive(false);
            effect.GetComponent<MSprite>().setInUsed(false);
            effect.SetActive(false);
            effect = null;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Board-driven counterpart of OnTriggerEnter2D: checkBallHitMap supplies the bubble, and the
    /// same dispatch by effect kind follows. In the rainbow branch only the spiral case returns
    /// early; the others continue to a normal attach.
    /// </summary>
    private void checkCollision()
    {
        Bubble bub = BubbleBoard.getInstance().checkBallHitMap(this);
        if (bub != null)
        {
            hit = bub;
            Debug.Log("HHHHHHH " + hit.bubId);
            if (board == null)
            {
                board = BubbleBoard.getInstance();
            }
			if (hit.isOnBatFly)
				return;
			if (hit != null && hit.getAlive())
            {
                Enemy e = hit.getEnemy();
                if (isRainbow())
                {
                    if (hit.isGhosh())
                    {
                        setExplosion();
                    }
                    else if (e != null && e.isMorgana())
                    {
                        Morgana morgana = (Morgana)e;
                        if (hit.getMorganaFill())
                        {
                            morgana.checkBallColor(this);
                        }
                    }
                    else if (e != null && (e.isFrog() || e.isBird() || e.isMice()))
                    {
						setExplosion();
					}
					else if (hit.isASpriral())
                    {
                        setOnHitSpiral(hit);
                        BubbleBoard.getInstance().doHitBySpiral(hit);
                        return;
                    }
                    doAddBubbleAsNormal(hit);
                }
                else if (isFire())
                {
                    if (hit.isGhosh())
                    {
                        setExplosion();
                    }
                    else
                    {
                        board.addHitByFireBall(hit);
                        board.processHitByFireBall();
                    }
                }
                else if (isLava())
                {
                    doAddBubbleAsNormal(hit);
                }
                else if (hit.isASpriral())
                {
                    setOnHitSpiral(hit);
                    if (!hit.isOnPullUpDown())
                        BubbleBoard.getInstance().doHitBySpiral(hit);
                    BubbleBoard.getInstance().checkTargetClear();
                }
                else
                {
                    doAddBubbleAsNormal(hit);
                }
            }
        }
    }

    /// <summary>
    /// Runs once per physics step and does one step of work for the current state.
    /// </summary>
    void FixedUpdate()
    {
        time++;
        switch (state)
        {
            // The ball stays visible for one more step after attaching, then hides.
            case BALLSTATE.STOP:
                if (time > 1)
                {
                    gameObject.SetActive(false);
                }
                break;
            case BALLSTATE.STATIC:
                break;
            // Pull motion ends when pullTime hits exactly 0; the attach then prefers hit over top.
            case BALLSTATE.PULLUPDOWN:
                pullTime--;
                y += STEP * stepy;
                m_position.Set(x, y, z);
                transform.localPosition = m_position;
                if (pullTime == 0)
                {
                    state = BALLSTATE.STATIC;

                    if (hit != null)
                    {
                        doAddBubble();
                    }
                    else if (top != null)
                    {
                        doAddBubbleAtTop();
                    }
                }
                break;
            // Worked timing of this recoil is traced at setOnHitState.
            case BALLSTATE.ONHIT:
                if (hitTime == 8)
                {
                    STEP = -1;
                }
                x += STEP * hitDir.x;
                y += STEP * hitDir.y;
                m_position.Set(x, y, z);
                transform.localPosition = m_position;
                if (hitTime == 14)
                {
                    STEP = 0;
                    state = BALLSTATE.STATIC;
                    doAddBubble();
                }
                else
                {
                    hitTime++;
                }
                break;
            // The last step is still applied and written before the state returns to STATIC.
            case BALLSTATE.MOVETO:
                moveTime--;
                x += STEP * stepx;
                y += STEP * stepy;
                if (moveTime <= 0)
                {
                    state = BALLSTATE.STATIC;
                }
                m_position.Set(x, y, z);
                transform.localPosition = m_position;
                break;
            // The ball shrinks and spirals inward around the spiral's centre. Its angle advances
            // by circleSpeed times real elapsed time, while scale and radius change per step.
            case BALLSTATE.HITSPIRAL:
                m_scale -= m_scaleStep;
                transform.localScale = new Vector3(m_scale, m_scale, 1);
                currentCircleTime += Time.deltaTime;
                bubblePos.x = Mathf.Cos(currentCircleTime
                        * circleSpeed)
                        * currentCircleSize;
                bubblePos.y = Mathf.Sin(currentCircleTime
                        * circleSpeed)
                        * currentCircleSize;
                if (currentCircleSize > 0)
                {
                    currentCircleSize += circleGrowSpeed;
                }
                else
                {
                    currentCircleSize = 0;
                }
                transform.localPosition = bubblePos;
                // On the 60th step the spiral handles the hit and the ball hides. An animation is
                // parented to the spiral with a life time of 100.
                if (time == 60)
                {
                    state = BALLSTATE.STATIC;
                    hit.hitSpiral(isRainbow());
                    gameObject.SetActive(false);
                    GameObject ani = BubbleBoard
                            .getInstance()
                            .getAnimationByID(24);
                    ani.SetActive(true);
                    MAnimation m = ani.GetComponent<MAnimation>();
                    m.setInUsed(true);
                    m.setRebind();
                    m.setLifeTime(100);
                    ani.transform.parent = hit.transform;
                    ani.transform.localPosition = Vector3.zero;
                }
                break;
            case BALLSTATE.EXPLOSION:
                break;
            // Straight-line flight, one step per physics tick.
            case BALLSTATE.FIRING:
                x += STEP * stepx;
                y += STEP * stepy;

                // Wall hit: x is clamped to ±bound and the bounce sound index is bounceCnt capped
                // at 2. A fire ball with one earlier bounce explodes here.
                if (Mathf.Abs(x) >= bound)
                {
                    int temp = bounceCnt;
                    if (temp >= 2)
                    {
                        temp = 2;
                    }
                    AudioClipManager.instance._BallBounceWall(temp);
                    if (x >= bound)
                    {
                        x = bound;
                    }
                    else
                    {
                        x = -bound;
                    }
                    if (isFire() && bounceCnt == 1)
                    {

                        setExplosion();
                        break;
                    }
                    stepx = -stepx;
                    _collider.offset = new Vector2(stepx / OFFSETFACTOR, stepy
                            / OFFSETFACTOR);
                    Vector2 temp2 = new Vector2(-stepx, -stepy);
                    float angle = Util.getInstance().getAngleOfTwoVector(Util.getInstance().getUp(), temp2);
                    if (effect != null && isFire())
                    {
                        effect.transform.localRotation = Quaternion.Euler(0, 0, angle);
                    }
                    bounceCnt++;
                }
                // In wheel mode a ceiling at 4.8 reflects the ball; a fire ball explodes once
                // bounceCnt reaches 2.
                if (y >= 4.8f && BubbleBoard.getInstance().isOnWheelMode())
                {
                    y = 4.8f;
                    stepy = -stepy;
                    _collider.offset = new Vector2(stepx / OFFSETFACTOR, stepy
                            / OFFSETFACTOR);
                    Vector2 temp2 = new Vector2(-stepx, -stepy);
                    float angle = Util.getInstance().getAngleOfTwoVector(Util.getInstance().getUp(), temp2);
                    if (effect != null && isFire())
                    {
                        effect.transform.localRotation = Quaternion.Euler(0, 0, angle);
                    }
                    bounceCnt++;
                    if (isFire() && bounceCnt >= 2)
                    {
                        setExplosion();
                        break;
                    }
                }
                // Outside wheel mode a fire ball explodes on reaching 4.8 without needing the
                // topline trigger. In wheel mode a falling ball below −1 explodes and prompts the
                // target check.
                if (y >= 4.8f && isFire() && !BubbleBoard.getInstance().isOnWheelMode())
                {
                    setExplosion();
                }
                else if (y < -1 && BubbleBoard.getInstance().isOnWheelMode() && stepy < 0)
                {
                    setExplosion();
                    BubbleBoard.getInstance().checkTargetClear();
                }
                else
                {
                    // Far below the board the ball is hidden, but its position is still written
                    // this step.
                    if (y < -10)
                    {
                        gameObject.SetActive(false);
                    }
                    m_position.Set(x, y, z);
                    transform.localPosition = m_position;
                }
                break;
        }
        // Clamped so the counter cannot grow without bound while a state such as STATIC or
        // EXPLOSION lasts.
        if (time > 10000)
        {
            time = 10000;
        }
    }
}
