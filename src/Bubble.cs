/*
 * Runs one bubble on the board as a per-frame state machine driven by Update. Other code puts the
 * bubble into a state through setters such as setPullUpDown, setRotate, doSetHot, doSetBroken,
 * setLavaEffect or doSetAlive. Update then counts frames in time, moves the transform, plays
 * pooled animations and finally, at KILLED time 100, returns its pooled sprites and deactivates
 * the GameObject. Two smaller machines run in the same Update before the main one: SUBSTATE
 * wobbles the child ball sprite after a hit, and GEARSTATE turns the bubble around a gear anchor.
 * The integer color picks the bubble's kind for nearly every is* query, and pooled objects taken
 * from PoolManager or BubbleBoard.getAnimationByID are released again through setInUsed(false).
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
public class Bubble : MonoBehaviour
{
    private float STEP = 1f;				//move by step per time unit (normally used for x direction)
    private float x;						//x coordinate
    public float y;						//y coordinate
    private float z;						//z coordinate
    private float stepy = 0.1f;			//move by stepy per time unit (normally used for y direction)
    /// <summary>
    /// Per-frame y distance used by PULLUPDOWN. The pull setters overwrite it with the Util value
    /// or 0.03, and isUnderBottomLine reads it as a margin.
    /// </summary>
    private float PULLSTEPY = 0.03f;
    /// <summary>
    /// Origin y (and ox the origin x) recorded when a pull or roll starts; the final snap computes
    /// y = oy + dsMax * STEP from it.
    /// </summary>
    private float oy;
    private float ox;
    /// <summary>
    /// Accumulated offset of the child ball during a hit wobble; it is added once per frame from
    /// hitDir and reset to zero when the wobble ends.
    /// </summary>
    private float hx;
    private float hy;
    private float stepx;
    /// <summary>
    /// Distance travelled in the current pull or roll, compared against dsMax to end it. The
    /// initial -1000 for dsMax acts as a no-pull marker: doPullUpDownComplete only acts when dsMax
    /// &gt; 0 and puts -1000 back afterwards.
    /// </summary>
    private float ds;
    private float dsMax = -1000f;
	/// <summary>
	/// Rotation accumulated during ROTATE as STEP * stepAngle per frame; setRotate resets it to
	/// zero.
	/// </summary>
	private float m_angle;
	public float stepAngle;
    public int color = 1;
	public	int		effectId;
    public int typeId = -1;
	public	int		modifier = -1;
	/// <summary>
	/// gearDirection -1 means no gear direction, and doGearing returns at once in that case.
	/// gearTime counts gearing frames down from 6.
	/// </summary>
	private	int		behaviorId = -1;
	private	int		gearDirection = -1;
	public	int		gearTime = -1;
	/// <summary>
	/// Frames left in a pull; -1 makes the PULLUPDOWN branch skip all movement.
	/// </summary>
	private	int		pullTime;
	public	int		rotateTime;
	/// <summary>
	/// Frames since the current state began. Many states compare it to exact values, and several
	/// set it ahead (49, 45, 48, 98) to jump to a point on the KILLED timeline.
	/// </summary>
	private int		time;
	/// <summary>
	/// Delay in frames before HOT starts its pop sequence; while it is above zero, time is held at
	/// 0.
	/// </summary>
	private	int		hotTime;
	private int		lavaTime;
	private int		spiralCount;
	/// <summary>
	/// Gear spin in degrees, changed by ±10 per frame and set back to 0 once its absolute value
	/// reaches 360.
	/// </summary>
	private float	gearRotate = 0f;
	public	Bubble	gearAnchor = null;			// turn around gearAnchor
    /// <summary>
    /// Per-frame offset applied to the ball during a wobble; isHited reports true whenever it is
    /// non-zero.
    /// </summary>
    private Vector3 hitDir = Vector3.zero;
    private Vector3 m_position = Vector3.zero;
	public	Vector3 anchorPos = Vector3.zero;
	
    /// <summary>
    /// Pooled sprite child that draws the bubble; it is null once it has been returned to the pool.
    /// </summary>
    private GameObject ball = null;
    /// <summary>
    /// Last pooled animation started by this bubble; KILLED releases whatever it holds at time 100.
    /// </summary>
    private GameObject anim = null;
    /// <summary>
    /// Overlay object (cloud, lava, monster or gear animation) drawn on top of or instead of the
    /// ball.
    /// </summary>
    private GameObject effect = null;
   	/// <summary>
   	/// Cached transform; it must be assigned before doInit or any movement method runs.
   	/// </summary>
   	public	Transform _transform;
    public	bool	isInUsed;
	public	bool	isstatic;
    public	bool	isNchecked;
    public	bool	isAddedCollider;
    public	bool	isTopRootChecked;
    public	bool	isroot = false;
    public	bool	isalive = true;
    public	bool	isSolid;
    public	bool	isVisible = true;
	public	bool	isSpiral = false;
	public	bool	isOnBatFly = false;
	public	bool	isOnDragonFly = false;
	public	bool	isMorganaFilled= false;
	public	bool	isHotByFire = false;
	public	bool	isHostElectric = false;
	public	bool	isCarnivousDummy = false;
	public	bool	isPetDummy = false;
	public	bool	isKilled = false;
	public	bool	isNextBatHook = false;
	public	bool	isNextDragonHook = false;
    public CircleCollider2D _collider = null;
	public Rigidbody2D	_rigidbody = null;
    private MSprite spriteball = null;
    private SpriteRenderer _render = null;
	public	int		rIndex = -1;
	public	int		bubId = -1;
	/// <summary>
	/// Main state. Update's switch handles each value except READY, WAITING, FIRING, STOP, HITED,
	/// POISON and GEARING, which fall through and do nothing there.
	/// </summary>
	public	enum				BUBBLESTATE{READY,WAITING,FIRING,STOP,STATIC,HITED,HOT,ELECTRIC,ROLLUP,DROP,KILLED,BROKEN,PULLUPDOWN,CHECKING,ROTATE,LAVA,EXPLOSION,POISON,SHOTUP,IDLE,NOTUSED,GEARING};
	public	BUBBLESTATE			state = BUBBLESTATE.ROLLUP;
	/// <summary>
	/// Hit wobble state, independent of the main state. BIGHITED pushes the ball outward only,
	/// while HITED goes out and back.
	/// </summary>
	public	enum				SUBSTATE{BIGHITED,HITED,NORMAL};
	private	SUBSTATE			subState = SUBSTATE.NORMAL;
	public	enum				GEARSTATE{GEARING,NONE};
	public	GEARSTATE			gState = GEARSTATE.NONE;
    /// <summary>
    /// Direction of the HITED wobble: +1 moves the ball outward and -1 brings it back, flipped at
    /// Htime 8.
    /// </summary>
    private int HSTEP = 1;
    public  Enemy m_enemy = null;
    private float m_scale = 0.55f;
    private float spiralAngle = 2f;
    private int Htime;
    private int IceBreakTime;
    public bool isAddedBallCount = false;
    /// <summary>
    /// When true, KILLED skips the pop animation, the score label and the plus-3 effect; only the
    /// final release at time 100 still happens.
    /// </summary>
    private bool isKilledByDrop = false;
    /// <summary>
    /// Frames spent in DROP; reaching 300 forces KILLED even if the bubble never touched the bottom
    /// collider.
    /// </summary>
    private int countTimeDrop = 0;
    /// <summary>
    /// Prepares a pooled bubble for a new color and captures its current local position as the
    /// start and origin for rolling. spriteball is read on the last line, so doSetSprite must
    /// already have run. color -2 hides the ball, and color 9 makes a spiral that needs three hits.
    /// </summary>
    public void doInit(int acolor)
    {
        color = acolor;
        isalive = true;
        isstatic = false;
		isKilledByDrop = false;
        countTimeDrop = 0;
        STEP = 1;
        ds = 0f;
        // Roll distance limit used by ROLLUP; ds starts at 0 and ROLLUP stops once ds reaches this
        // value.
        dsMax = Util.getInstance().getMaxOffset();
        x = _transform.localPosition.x;
        y = _transform.localPosition.y;
        z = _transform.localPosition.z;
        oy = y;
        ox = x;
        if (color == -2)
        {
            setDummy(false);
        }
        if (color == 9)
            setSpiral();
		
		// Frog bubbles draw their ball 0.26 lower, the same offset setHited and the HITED end step
		// restore.
		if (ball != null && getColor() == -4)
		{
            ball.transform.localPosition = new Vector3(0, -0.26f, 0f);
		}
        m_position = _transform.localPosition;
        m_scale = GameManager.BUBBLE_SCALE;
		gearDirection = -1;
        // Caches the renderer that Update enables every frame while the bubble is alive.
        _render = spriteball.transform.GetComponent<SpriteRenderer>();
    }
    /// <summary>
    /// Also marks the sprite as in use, so hiding it this way does not free it for pool reuse.
    /// </summary>
    public void setMSpriteVisible(bool ison)
    {
        _render.enabled = ison;
        spriteball.setInUsed(true);
    }
	public void setGearDirection(int dir)
	{
		gearDirection = dir;
	}

    public void setKilled(bool ison)
    {
        isKilled = ison;
    }

    public bool getKilled()
    {
        return isKilled;
    }
	
	public void setHostElectric(bool ison)
	{
		isHostElectric = ison;
	}

    public void setHotByFire(bool ison)
    {
        isHotByFire = ison;
    }

	public bool getHotByFire()
	{
		return isHotByFire;
	}
	
	public void setMorganaFill(bool ison)
	{
		isMorganaFilled = ison;
	}

    public bool getMorganaFill()
    {
        return isMorganaFilled;
    }
	
	public void setEnemyProperty(int type, int behavior)
	{
		behaviorId = behavior;
		typeId = type;
	}
	
	public int getBehaviorID()
	{
		return behaviorId;
	}

	public	int getTypeID()
	{
		return typeId;
	}
	public	void setTypeID(int aId)
	{
		typeId = aId;
	}
	public	void	setModifierID(int aId)
	{
		modifier = aId;
	}
	/// <summary>
	/// Acts only on frog bubbles and passes ison straight to SetActive, so true shows the ball and
	/// false hides it.
	/// </summary>
	public	void	setShieldHidden(bool ison)
	{
		if (isFrog())
			ball.SetActive(ison);
	}
	/// <summary>
	/// A spiral starts with three hits; hitSpiral reacts to counts 2, 1 and 0.
	/// </summary>
	private void	setSpiral()
	{
		isSpiral = true;
		spiralCount = 3;
	}

	/// <summary>
	/// Lowers the spiral count. When it reaches zero, this disables the collider, clears
	/// neighbouring ice or cloud, and takes the bubble out of the board map, the bubble list and
	/// the top-enemy tracking; isSpiral itself stays set.
	/// </summary>
	public	void DescreaseSpiralCount()
	{
		spiralCount--;
		if (spiralCount <= 0)
        {
            _collider.enabled = false;
            BubbleBoard.getInstance().doClearIceOrCloudNextToSpiral(this);
            BubbleBoard.getInstance().bubbleMap.removeBubble(this);
            BubbleBoard.getInstance().bubbleList.Remove(this);
            BubbleBoard.getInstance().ClearEnemyAtTop(this, false);
        }
	}
	
	/// <summary>
	/// Reacts to the current count without changing it, so callers lower it first with
	/// DescreaseSpiralCount. Count 2 starts the animator, 1 sets its isOK flag, and 0 or less
	/// triggers the explosion. Clearing isSpiral makes the explosion fire once; isasap forces the
	/// count to 0 and jumps straight to the explosion.
	/// </summary>
	public void	hitSpiral(bool isasap = false)
	{
		if (isasap)
			spiralCount = 0;
		if (spiralCount == 2)
		{
			ball.GetComponent<Animator>().enabled = true;
		}
		else if (spiralCount == 1)
		{
			ball.GetComponent<Animator>().SetBool("isOK",true);
		}
		else if (spiralCount <= 0 && isSpiral)
		{
			isSpiral = false;
			BubbleBoard.getInstance().doSpiralExplosion(this, isasap);
			_collider.enabled = false;
		}
	}

	public bool	isASpriral()
	{
		return isSpiral;
	}
	public void	setDummy(bool visible = false)
    {
        if (ball != null)
        {
            ball.SetActive(visible);
        }
    }
	public bool isMonster()
	{
		return color == -11;
	}
    public bool isGear(){
        return color == -12;
    }
    /// <summary>
    /// Ghost (-3) and dragon (-13) count as dummies here too, so code that checks isDummy treats
    /// them like plain dummies.
    /// </summary>
    public bool isDummy()
    {
        return (color == -2 || color == -3 || color == -13);
    }
	/// <summary>
	/// Has a side effect: it also stores the result in isPetDummy. The set it tests adds bird, frog
	/// and mice colors to the isDummy set.
	/// </summary>
	public bool	isAPetDummy()
	{
        isPetDummy = (color == -2 || color == -3 || color == -13 || color == -9 || color == -4 || color == -8);
        return isPetDummy;
	}
	public bool	isGhosh()
	{
		return (color == -3);
	}
	public bool	isRainbow()
	{
		return effectId == 2;
	}
	
	/// <summary>
	/// True for kinds the lava effect must not convert: dummies, colors -1 and -4, ghosts, gears,
	/// and any bubble whose enemy is a frog, mice, bird or Morgana.
	/// </summary>
	public bool	isLavaNotOk()
	{
		Enemy aenemy = getEnemy();
		return (isDummy() || color == -1 || color == -4 || (aenemy != null && (aenemy.isFrog() || aenemy.isMice() || aenemy.isBird() || aenemy.isMorgana())) || isGhosh() || isGear());
	}
	public bool	isPlus3()
	{
		return (color == -5);
	}
	/// <summary>
	/// aenemy must not be null, because its methods are called in every branch. When a frobble,
	/// chameleon or bat replaces an existing enemy, the old enemy is handed to the new one so it
	/// stays reachable through it. The bubble then registers itself as a dummy of the new enemy.
	/// </summary>
	public void setEnemy(Enemy aenemy)
	{
		if (m_enemy != null && aenemy.isFrobble())
		{
			Frobble3eyes	frobble = (Frobble3eyes)aenemy;
			frobble.setEnemy(m_enemy);
		}
		else if (m_enemy != null && aenemy.isChameleon())
		{
			Chameleon	chameleon = (Chameleon)aenemy;
			chameleon.setEnemy(m_enemy);
		}
		else if (m_enemy != null && aenemy.isBat())
		{
			Bat	bat = (Bat)aenemy;
			bat.setEnemy(m_enemy);
		}
		m_enemy = aenemy;
		m_enemy.addDummy(this);
	}
	/// <summary>
	/// Unlike setEnemy, this accepts null and never registers the bubble with the enemy. A non-null
	/// new enemy still receives the old one.
	/// </summary>
	public void	setEnemyNoDummy(Enemy	aenemy)
	{
		if (aenemy != null && m_enemy != null)
		{
			aenemy.setEnemy(m_enemy);
		}	
		m_enemy = aenemy;
	}
	public	Enemy getEnemy()
	{
		return m_enemy;
	}
	public	int	getEffectID()
	{
		return effectId;
	}
	public	void	setEffectId(int aId)
	{
		effectId = aId;
	}
	/// <summary>
	/// Starts the lava conversion: any ice enemy breaks at once and the bubble stops counting as
	/// alive. LAVA then waits aTime frames before setLavaOn runs at time 1. A spiral also gets
	/// animation 19 for 70 frames, placed beside it under the same parent.
	/// </summary>
	public void	setLavaEffect(int aTime)
	{
		Enemy	enemy = getEnemy();
		if (enemy != null && enemy.getType() == Enemy.ENEMYTYPE.ICE)
		{
			Ice	ice = (Ice)enemy;
			ice.setOnBreakIce();
		}
		lavaTime = aTime;
		time = 0;
		state = BUBBLESTATE.LAVA;
		isalive = false;
		effectId = 1;
		if (isASpriral())
		{
			GameObject	anim = BubbleBoard.getInstance().getAnimationByID(19);
			anim.SetActive(true);
			MAnimation	ranim = anim.GetComponent<MAnimation>();
			ranim.setInUsed(true);
			ranim.setRebind();
			ranim.setLifeTime(70);
			Spine.Unity.SkeletonAnimation	lvranim = anim.GetComponent<Spine.Unity.SkeletonAnimation>();
			lvranim.Initialize(true);
			anim.transform.parent = _transform.parent;
			anim.transform.localPosition = _transform.localPosition;
		}
	}

	public bool	isLavaEffect()
	{
		return (effectId == 1);
	}

	public bool	isRainbowEffect()
	{
		return (effectId == 2);
	}
	/// <summary>
	/// Swaps the bubble's look for lava. It releases the current overlay, plays animations 4 (20
	/// frames) and 3, attaches pooled sprite 8 as the new overlay, hides the ball and removes the
	/// bubble from the board. The anim field ends up holding animation 3, which KILLED releases at
	/// time 100.
	/// </summary>
	public void	setLavaOn()
	{
		effectId = 1;
		if (effect != null)
		{
			MSprite aeffect = effect.GetComponent<MSprite>();
			if (aeffect != null)
				aeffect.setInUsed(false);
			if (isMonster())
			{
				MAnimation	anim =  effect.GetComponent<MAnimation>();
				if (anim != null)
					anim.setInUsed(false);
			}
			effect.SetActive(false);
		}
		if (effectId == 1)
		{
            anim = BubbleBoard.getInstance().getAnimationByID(4);
            anim.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);
            anim.SetActive(true);
            MAnimation ChangeLava = anim.GetComponent<MAnimation>();
            ChangeLava.setInUsed(true);
            ChangeLava.setRebind();
            ChangeLava.setLifeTime(20);
            anim.transform.localPosition = _transform.localPosition;

            anim = BubbleBoard.getInstance().getAnimationByID(3);
            anim.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);
            anim.SetActive(true);
            MAnimation rLava = anim.GetComponent<MAnimation>();
            rLava.setInUsed(true);
            rLava.setRebind();
            anim.transform.localPosition = _transform.localPosition;

			effect = PoolManager.getInstance().getASprite(8);
			effect.GetComponent<MSprite>().setInUsed(true);
            effect.transform.parent = _transform;
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);
            effect.SetActive(true);
		}
		ball.SetActive(false);

		BubbleBoard.getInstance().removeABubble(this);
	}
	
	public bool	isCloudy()
	{
		return effectId == 4;
	}
    /// <summary>
    /// Chooses the overlay sprite from the effect id: 4 uses sprite 11, 2 uses sprite 9, and any
    /// other id uses sprite 4. The overlay replaces the visible ball.
    /// </summary>
    public void setEffectSprite(int effID){
        effectId = effID;
        int spriteId = 4;
		if (effectId == 4){
            spriteId = 11;
	    } else if (effectId ==2){
			spriteId = 9;
		}
        effect = PoolManager.getInstance().getASprite(spriteId);
        effect.GetComponent<MSprite>().setInUsed(true);
        effect.transform.parent = _transform;
        effect.transform.localPosition = Vector3.zero;
        effect.SetActive(true);
        ball.SetActive(false);
    }
    public void SetEffect(GameObject eff)
    {
        effect = eff;
    }
	/// <summary>
	/// Detaches the overlay and resets effectId to 0; when there is no overlay, effectId is left
	/// unchanged.
	/// </summary>
	public void	clearEffect()
    {
		if (effect != null)
		{
        	effect.SetActive(false);
			effectId = 0;
			effect.transform.parent = null;
        	effect = null;
		}
    }
    /// <summary>
    /// Shows the ball again whatever the effect. Only when the effect is a cloud (4) does it
    /// release the overlay, play the cloud sound and run animation 2 for 50 frames on the bubble.
    /// </summary>
    public void clearCloudEffect()
    {
		Debug.Log("AXXXXXXXXXXXXXXX");
        ball.SetActive(true);
        if (effectId == 4)
        {
            MSprite effL = effect.GetComponent<MSprite>();
            effL.setInUsed(false);
            effect.SetActive(false);
            effectId = 0;
            effect.transform.parent = null;
            effect = null;
            AudioClipManager.instance._destroycloud();
            anim = BubbleBoard.getInstance().getAnimationByID(2);
            anim.SetActive(true);
            MAnimation ranim = anim.GetComponent<MAnimation>();
            ranim.setInUsed(true);
            ranim.setRebind();
            ranim.setLifeTime(50);
            anim.transform.parent = _transform;
            anim.transform.localPosition = Vector3.zero;
        }
    }
	public	void	setOnBatFly(bool ison)
	{
		isOnBatFly = ison;
	}
	/// <summary>
	/// Re-reads x and y from the transform so the next movement starts from where the bubble
	/// actually is, and clears any hit direction.
	/// </summary>
	public	void	setOnStatic()
	{	
		hitDir = Vector3.zero;
		state = BUBBLESTATE.STATIC;
		time = 0;
		STEP = 1;
		x = _transform.localPosition.x;
		y = _transform.localPosition.y;
	}
    /// <summary>
    /// Plays the cloud-break sound and animation 2 on the bubble. No lifetime is set here, unlike
    /// clearCloudEffect.
    /// </summary>
    public void setFressedAdded()
    {
        AudioClipManager.instance._destroycloud();
        anim = BubbleBoard.getInstance().getAnimationByID(2);
        anim.SetActive(true);
        anim.GetComponent<MAnimation>().setInUsed(true);
        anim.GetComponent<MAnimation>().setRebind();
        anim.transform.parent = _transform;
        anim.transform.localPosition = Vector3.zero;
    }
	/// <summary>
	/// CHECKING lasts one frame: Update re-enables the collider, fixes visibility and then moves to
	/// STATIC.
	/// </summary>
	public	void	setOnWheelMode()
	{
		state = BUBBLESTATE.CHECKING;
	}
	public	void	setAnchorAt(Vector3 pos)
	{
		anchorPos = pos;
	}
	public	void	setRotAngle(float angle)
	{
		m_angle = angle;
	}
    /// <summary>
    /// Turns the bubble about anchorPos around Util's normal axis. Ghost bubbles (-3) are never
    /// moved here; in ROTATE they update Util's local axes instead.
    /// </summary>
    public void doRotate(float angle)
    {
		if (color != -3)
		 {
        	_transform.RotateAround(anchorPos,Util.getInstance().getNormal1(),angle);
    	}
	}
    /// <summary>
    /// Ignored while a non-gear bubble is gearing, so gearing motion is not overwritten. stepAngle
    /// comes from Util and decays in ROTATE over aTime frames; astep's sign sets the turning
    /// direction.
    /// </summary>
    public void setRotate(int astep, int aTime)
    {
		if (gState == GEARSTATE.GEARING && !isGear())
			return;
        m_angle = 0f;
        state = BUBBLESTATE.ROTATE;
        time = 0;
        rotateTime = aTime;
        stepAngle = Util.getInstance().getStepAngle();
        STEP = astep;
    }
	public int getRotateTime()
	{
		return rotateTime;
	}
	public	float	getStepAngle()
	{
		return stepAngle;
	}
    /// <summary>
    /// Uses local y, so a bubble at y 6 or above counts as off screen even when alive.
    /// </summary>
    public bool isOnVisible()
    {
        return isalive && _transform.localPosition.y < 6f;
    }
    public void setBallVisible(bool ison)
    {
        ball.SetActive(ison);
    }
    /// <summary>
    /// Hiding returns the ball sprite to the pool and drops the reference. Showing fetches a new
    /// sprite, using the color value as the pool sprite id.
    /// </summary>
    public void setVisible(bool ison)
    {
        isVisible = ison;
        if (!isVisible)
        {
            if (ball != null && spriteball != null)
            {
                spriteball.setInUsed(false);
                ball.transform.parent = null;
                ball.SetActive(false);
                ball = null;
                spriteball = null;
            }
        }
        else
        {
            doSetSprite(PoolManager.getInstance().getASprite(color));
        }
    }
    public bool getVisible()
    {
        return isVisible;
    }
    public void setSolid(bool ison)
    {
        isSolid = ison;
    }
    public bool getSolid()
    {
        return isSolid;
    }
	public	void	setRowIndex(int index)
	{
		rIndex = index;
	}
	
	public	int	getRowIndex()
	{
		return rIndex;
	}
	
	/// <summary>
	/// Compares the aim direction with the direction from the gun to this bubble using the cosine
	/// of the angle between them. 0.998 lets about 3.6 degrees through: aim (0,1) with the bubble
	/// at (0.05,1) from the gun gives cos 0.99875 and is a target, while (0.07,1) gives 0.99756 and
	/// is not. A zero-length vector makes the cosine NaN, and the comparison then returns false.
	/// </summary>
	public bool isTargetAt(Vector3 dir, Vector3 gunpos)
	{
		bool isTarget = false;
		float ax = _transform.position.x - gunpos.x;
		float ay = _transform.position.y - gunpos.y;
		
		Vector3 dirto = new Vector3(ax, ay, 0);
		
		
		float fdot = dir.x * dirto.x + dir.y * dirto.y;
		float fcos = fdot / (dirto.magnitude * dir.magnitude);
		if (fcos > 0.998f)
			isTarget = true;
		
		return isTarget;
	}
	
	/// <summary>
	/// Returns any current ball sprite to the pool, then adopts sprt as the child ball at the
	/// centre. It resets the tint to opaque white, sorting order to 10 and scale to BUBBLE_SCALE,
	/// or 0.5 for gears.
	/// </summary>
	public void	doSetSprite(GameObject sprt)
	{
		if (ball != null && spriteball != null)
		{
			ball.transform.parent = null;
			spriteball.setInUsed(false);
			ball.SetActive(false);
			spriteball = null;
		}
		
		ball = sprt;
		ball.transform.parent = _transform;
		ball.transform.localPosition = Vector3.zero;
		spriteball = ball.GetComponent<MSprite>();
		spriteball.setInUsed(true);
		ball.GetComponent<SpriteRenderer>().sortingOrder = 10;
		ball.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        m_scale = GameManager.BUBBLE_SCALE;
		if (isGear())
			m_scale = 0.5f;
		ball.transform.localScale = new Vector3(m_scale,m_scale, 1);
	}
	
	public void	doSetSpriteOrder(int order)
	{
		if (ball != null)
		{
			ball.GetComponent<SpriteRenderer>().sortingOrder = order;
		}
	}
	
	/// <summary>
	/// Puts a pooled bubble back into ROLLUP with all flags and gear data cleared. It returns the
	/// ball only when the ball is active; an inactive ball stays referenced and just gets its
	/// rotation reset below.
	/// </summary>
	public	void	doReset()
	{
		state = BUBBLESTATE.ROLLUP;
        doResetCollider();
        isInUsed = false;
        isstatic = false;  
        isNchecked = false;
        isalive = true;
        isSpiral = false;
        spiralCount = 0;
        isMorganaFilled = false;  
        isHotByFire = false;
        isHostElectric = false;
        isCarnivousDummy = false;  
        isOnBatFly = false;
        subState = SUBSTATE.NORMAL;
        hitDir = Vector3.zero;
        HSTEP = 1;
        Htime = 0;
        m_enemy = null;
        modifier = -1;
        isKilled = false;
        isNextBatHook = false;
        isNextDragonHook = false;
		gearDirection = -1;
		gearTime = -1;
		gState = GEARSTATE.NONE;
		gearAnchor = null;
        if (ball != null && ball.activeSelf)
        {
            ball.GetComponent<MSprite>().setInUsed(false);
			ball.SetActive(false);
			ball = null;
        }

		_transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		if (ball != null)
			ball.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
	}
	
	/// <summary>
	/// Reset used when a bubble is added at random: it clears flags, timers and gear data but
	/// leaves state, color, effect, enemy and modifier as they are.
	/// </summary>
	public	void	doResetAtAddRandom()
	{
		isstatic = true;
		isNchecked = false;
		isalive = true;
		isroot = false;
        isSpiral = false;
        spiralCount = 0;
		isMorganaFilled = false;
		isHotByFire = false;
		isHostElectric = false;
		isCarnivousDummy = false;
		isOnBatFly = false;
		subState = SUBSTATE.NORMAL;
		hitDir = Vector3.zero;
		HSTEP = 1;
		Htime = 0;
		time = 0;
		hotTime = 0;
		isKilled = false;
		isNextBatHook = false;
		isNextDragonHook = false;
		gearDirection = -1;
		gearTime = -1;
		gState = GEARSTATE.NONE;
		gearAnchor = null;
	}
    /// <summary>
    /// Reset used when a bubble is added to the board. It clears effect, enemy, modifier and gear
    /// data, sets typeId to 0 and tints the ball with Util's fill color. CHECKING makes the next
    /// Update re-enable the collider and visibility. ball must not be null here.
    /// </summary>
    public void doResetAtAdded()
    {
        state = BUBBLESTATE.CHECKING;
        isstatic = true;  
        isNchecked = false;
        isalive = true;
        isroot = false;
        isSpiral = false;
        spiralCount = 0;
        isMorganaFilled = false;  
        isHotByFire = false;
        isHostElectric = false;
        isCarnivousDummy = false;  
        isOnBatFly = false;
        subState = SUBSTATE.NORMAL;
        hitDir = Vector3.zero;
        HSTEP = 1;
        Htime = 0;
        isKilled = false;
        isNextBatHook = false;
        isNextDragonHook = false;
        effectId = 0;
		if (effect != null && effect.activeSelf)
		{
			MSprite spr = effect.GetComponent<MSprite>();
			MAnimation anim = effect.GetComponent<MAnimation>();
			if (spr != null)
			{
				spr.setInUsed(false);
			}
			if (anim != null)
				anim.setInUsed(false);
			effect.SetActive(false);
			effect = null;
		}
		m_enemy = null;
		modifier = -1;
		gearDirection = -1;
		gearTime = -1;
		gState = GEARSTATE.NONE;
		gearAnchor = null;

        doResetCollider();
        m_scale = GameManager.BUBBLE_SCALE;
		if (isGear())
			m_scale = 0.5f;
        ball.transform.localScale = new Vector3(m_scale, m_scale, 1);
        typeId = 0;
        time = 0;
        hotTime = 0;
        SpriteRenderer re = ball.GetComponent<SpriteRenderer>();
        re.color = Util.getInstance().getFillColor();
        _transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        ball.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
    }

    /// <summary>
    /// Turns the collider back on as a trigger and makes any Rigidbody2D kinematic again, which
    /// undoes the physics that dropping turns on.
    /// </summary>
    public void doResetCollider()
    {
        addBoxCollider();
        Rigidbody2D rd = gameObject.GetComponent<Rigidbody2D>();
        if (rd != null)
        {
			rd.isKinematic = true;
        }
    }

    public void ResetEffect()
    {
        setEffectId(0);
        if (effect != null && effect.activeSelf)
        {
            effect.GetComponent<MSprite>().setInUsed(false);
            effect.SetActive(false);
            effect = null;
        }
    }

    public int getColor()
    {
        return color;
    }
    public void setColor(int acolor)
    {
        color = acolor;
    }
    /// <summary>
    /// Colors 0 to 5 use the sprite with the same id, and any other color falls back to sprite 1;
    /// the color itself is stored unchanged.
    /// </summary>
    public void changColorTo(int acolor)
    {
        color = acolor;
        int spriteId = 1;// color of sprite.
		if (acolor >= 0 && acolor < 6)
			spriteId = acolor;
		doSetSprite(PoolManager.getInstance().getASprite(spriteId));
 
    }
    /// <summary>
    /// Converts the bubble into a monster (color -11, typeId 19). Animation 26 plays for 14 frames
    /// as its overlay and the ball is hidden.
    /// </summary>
    public void changToMonster()
    {	
    	color = -11;
        typeId = 19;
        GameObject anim = BubbleBoard.getInstance().getAnimationByID(26);
        anim.SetActive(true);
        MAnimation ranim = anim.GetComponent<MAnimation>();
        ranim.setInUsed(true);
        
        ranim.setRebind();
        ranim.setLifeTime(14);
        anim.transform.parent = _transform;
        anim.transform.localPosition = Vector3.zero;
        effect = anim;
        ball.SetActive(false);
    }
    /// <summary>
    /// Converts the bubble into a spiral (color 9, typeId 10, sprite 14) with three hits. A
    /// monster's overlay is hidden first, but the reference is kept.
    /// </summary>
    public void changToSpiral()
    {
    	
		if (isMonster())
			effect.SetActive(false);
    	color = 9;
    	int	spriteId = 14;
    	typeId = 10;
    	modifier = -1;
		doSetSprite(PoolManager.getInstance().getASprite(spriteId));
    	setSpiral();
    }
	/// <summary>
	/// Plays gear animation 29 with no lifetime limit and keeps it as the overlay; setGearing later
	/// starts its RabbitGear component. gearDirection should be set first, since it is passed on
	/// here.
	/// </summary>
	public void	setGearRabbitEffect()
	{
		GameObject anim = BubbleBoard.getInstance().getAnimationByID(29);
        anim.SetActive(true);
        MAnimation ranim = anim.GetComponent<MAnimation>();
        ranim.setInUsed(true);
        
        ranim.setRebind();
        ranim.setLifeTime(-1);
        anim.transform.parent = _transform;
        anim.transform.localPosition = Vector3.zero;
        effect = anim;
		RabbitGear	aGear = effect.GetComponent<RabbitGear>();
		if (aGear != null)
		{
			aGear.setDirection(gearDirection);
		}
	}
    public void resetMonster()
    {
    }
    /// <summary>
    /// Ends the current overlay with a one-frame lifetime and replaces it with idle animation 27 at
    /// half scale. Update calls this when a monster's hit wobble ends.
    /// </summary>
    public void changToMonsterIdle()
    {
        if (effect != null)
        {
            effect.transform.parent = null;
            MAnimation ran = effect.GetComponent<MAnimation>();
            if (ran != null)
            {
                ran.setLifeTime(1);
            }
            effect.SetActive(false);
            effect = null;
        }
        GameObject anim = BubbleBoard.getInstance().getAnimationByID(27);
        anim.SetActive(true);
        MAnimation ranim = anim.GetComponent<MAnimation>();
        ranim.setInUsed(true);
        
        ranim.setRebind();
        ranim.setLifeTime(-1);
        anim.transform.parent = _transform;
        anim.transform.localPosition = Vector3.zero;
        anim.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        effect = anim;
    }
    public	bool getNcheck()
    {
        return isNchecked;
    }
    public	void	setNcheck(bool ison)
    {
        isNchecked = ison;
    }
    public	void	setTopRootCheck(bool ison)
    {
        isTopRootChecked = ison;
    }
	public	bool	getTopRootCheck()
	{
		return isTopRootChecked;
	}
	public	bool	isARoot()
	{
		return isroot;
	}
	public	void	setARoot(bool ison)
	{
		isroot = ison;
	}
	public	bool	isElectric()
	{
		return (color == 6);
	}
	public bool	isBlack()
	{
		return (color==8);
	}
	public	bool	isSleepy()
	{
		return (color == -7);
	}
	public	bool	isDragon()
	{
		return (color == -13);
	}
	public bool isBomb()
    {
        return (color == -15);
    }
	
	/// <summary>
	/// Only colors 0 to 4 count as normal, and only those update the quest counter in doSetHot.
	/// </summary>
	public	bool	isNormal()
	{
		return (color >= 0 && color <5);
	}
	public	bool	isHelper()
	{
		return (color == -5 || color == 6 || color == -7 || color == -13);
	}
	public	bool	isFrog()
	{
		return (color == -4);
	}
	public	bool	isMice()
	{
		return (color == -8);
	}
	public	bool	isIce()
	{
		Enemy	aenemy = getEnemy();
		if (aenemy != null && aenemy.isIce())
			return true;
		return (modifier == Const.BUBBLE_MODIFYER_ICE);
	}
	public	bool	isFrobble()
	{
		return (typeId == 14);
	}
	public	bool	isBat()
	{
		return (modifier == Const.BUBBLE_MODIFYER_BAT);
	}
	public	bool	isCarnivousRoot()
	{
		return (modifier == Const.BUBBLE_MODIFYER_CARNIVOUS_ROOT);
	}
	public	bool	isCarnivousLeaf()
	{
		return (modifier == Const.BUBBLE_MODIFYER_CARNIVOUS_LEAF);
	}
	public	bool	isBird()
	{
		return (color == -9);
	}
	/// <summary>
	/// A root bubble in row 0.
	/// </summary>
	public	bool	isTopstar()
	{
		return (isroot && rIndex == 0);
	}
    /// <summary>
    /// Compares world y, whereas isHigher compares local y.
    /// </summary>
    public bool isAbsoluteHigher(float ay)
    {
        return (_transform.position.y > ay);
    }
    public bool isHigher(float ay)
    {
        return ( _transform.localPosition.y > ay);
    }
	/// <summary>
	/// Returns the cached y, which can differ from the transform between updates.
	/// </summary>
	public	float	getY()
	{
		return y;
	}
	public	float	getAbsoluteY()
	{
		return _transform.position.y;
	}
    public bool getAlive()
    {
        return isalive;
    }
	public	void	setAlive(bool ison)
	{
		isalive = ison;
	}
    public bool IsAnimalDummy()
    {
        if (m_enemy != null)
        {
            if (m_enemy.isMice() || m_enemy.isFrog() || m_enemy.isBird())
            {
                return true;
            }
        }
        return false;
    }
	/// <summary>
	/// Killing through this method starts the DROP fall; setAlive only changes the flag.
	/// </summary>
	public	void	doSetAlive(bool ison)
	{
        isalive = ison;
        if (!isalive)
        {
            state = BUBBLESTATE.DROP;
        }
	}
	public	void	setHotTime(int atime)
	{
		hotTime = atime;
	}
	public	int	getHotTime()
	{
		return hotTime;
	}

    /// <summary>
    /// Enters HOT at time 0 without resetting hotTime, so any delay set by setHotTime still runs
    /// before the pop. Sleepy bubbles also play animation 7 for 200 frames.
    /// </summary>
    public void doExplosion()
    {
        isKilled = true;
        isalive = false;
        state = BUBBLESTATE.HOT;
        time = 0;
        STEP = 1;
        m_scale = _transform.localScale.x;
        if (isSleepy())
        {
            GameObject anim = BubbleBoard.getInstance().getAnimationByID(7);
            anim.SetActive(true);
            MAnimation ranim = anim.GetComponent<MAnimation>();
            ranim.setInUsed(true);

            ranim.setRebind();
            ranim.setLifeTime(200);

            anim.transform.position = _transform.position;
            anim.transform.localScale = new Vector3(0.75f, 0.75f,0.75f);
        }
    }

	/// <summary>
	/// True while the bubble is already on its way to removal, so the kill setters do not restart
	/// it.
	/// </summary>
	public	bool	isInKilling()
	{
		return (state == BUBBLESTATE.BROKEN || state == BUBBLESTATE.HOT || state == BUBBLESTATE.KILLED);
	}
	/// <summary>
	/// Marks the bubble killed even when ison keeps it alive, or when it is in LAVA and the call is
	/// ignored.
	/// </summary>
	public	void	doSetHot(bool ison)
	{
		isKilled = true;
		if (state == BUBBLESTATE.LAVA)
			return;
		isalive = ison;
       
		// Fire kills and plus-3 bubbles skip the ice search around this bubble.
		if (!isHotByFire && !isPlus3())
            BubbleBoard.getInstance().doFindIce(this);

        // Runs the kill setup only the first time: a bubble already in HOT, BROKEN or KILLED keeps
        // its timeline. The ball grows by 0.03 as the first pop frame. Sleepy plays animation 7, a
        // cloud is cleared, and an attached mice, frog, bat, bird or frobble enemy is told to die
        // once.
        if (!isalive && !isInKilling())
		{
            if (ball != null && ball.activeSelf)
            {
                Vector3 v = new Vector3(0.03f, 0.03f, 0f);
                Vector3 toScale = ball.transform.localScale + v;
                ball.transform.localScale = toScale;
            }
			state = BUBBLESTATE.HOT;
			time = 0;
			STEP = 1;
			m_scale = _transform.localScale.x;
            if (isSleepy())
            {
                GameObject anim = BubbleBoard.getInstance().getAnimationByID(7);
                anim.SetActive(true);
                MAnimation ranim = anim.GetComponent<MAnimation>();
                ranim.setInUsed(true);

                ranim.setRebind();
                ranim.setLifeTime(200);

                anim.transform.position = _transform.position;
                anim.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
            }

            else if (isCloudy())
            {
                clearCloudEffect();
            }
            else
            {
                Enemy enemy = getEnemy();
                if (enemy != null && enemy.isMice())
                {
                    Mice mice = (Mice)enemy;
                    if (!mice.isOnDead())
                        mice.setOnDead();
                }
                else if (enemy != null && enemy.isFrog())
                {
                    Frog frog = (Frog)enemy;
                    if (!frog.isOnDead())
                        frog.setOnDead();
                }
                else if (enemy != null &&enemy.isBat())
                {
                    Bat bat = (Bat)enemy;
                    if (!bat.isOnDead())
                        bat.setOnDead();
                }
                else if (enemy != null && enemy.isBird())
                {
                    Bird bird = (Bird)enemy;
                    if (!bird.isOnDead())
                        bird.setOnDead();
                }
                else if (enemy != null && enemy.isFrobble())
                {
                    Frobble3eyes frobble = (Frobble3eyes)enemy;
                    if (!frobble.isOnDead())
                        frobble.setOnDead();
                }
            }
            // Counts a popped normal bubble of this color toward the level quest, if a quest
            // counter exists.
            if ((isNormal() && InGameQuestCounter.instance != null))
            {
                InGameQuestCounter.instance.UpdateBubbleCount(color);
            }
		}
	}
    /// <summary>
    /// Makes the current transform position the new movement start and origin.
    /// </summary>
    public void resetPosition()
    {
        x = _transform.localPosition.x;
        y = _transform.localPosition.y;
        z = _transform.localPosition.z;
        ox = x;
        oy = y;
    }
    /// <summary>
    /// BROKEN turns into KILLED at time 45 on the next Update, so the pop at time 50 follows about
    /// five frames later. An attached bat enemy is told to die once.
    /// </summary>
    public void doSetBroken(bool ison)
    {
        isKilled = true;
        isalive = ison;
        if (!isalive && state != BUBBLESTATE.BROKEN && state != BUBBLESTATE.KILLED)
        {
            state = BUBBLESTATE.BROKEN;
            time = 0;
            STEP = 1;
            Enemy enemy = getEnemy();
            if (enemy != null && enemy.isBat())
            {
                Bat bat = (Bat)enemy;
                if (!bat.isOnDead())
                    bat.setOnDead();
            }
        }
    }
    /// <summary>
    /// EXPLOSION waits until time 2, then jumps to KILLED at time 49, so the pop follows one frame
    /// later.
    /// </summary>
    public void doSetExplosion(bool ison)
    {
        isKilled = true;
        isalive = ison;
        if (!isalive && state != BUBBLESTATE.EXPLOSION && state != BUBBLESTATE.KILLED)
        {
            state = BUBBLESTATE.EXPLOSION;
            time = 0;
            STEP = 1;
        }
    }
	
	/// <summary>
	/// Here ison means electrified, so true kills the bubble. Electric bubbles (color 6) update the
	/// quest count whatever ison is.
	/// </summary>
	public	void	doSetElectric(bool ison)
	{
		isKilled = true;
		isalive = !ison;
		if (!isalive)
		{
			state = BUBBLESTATE.ELECTRIC;
			time = 0;
			STEP = 1;
		}
		if (InGameQuestCounter.instance != null && color == 6)
		{
			InGameQuestCounter.instance.UpdateBubbleCount(6);
		}
	}
	
	/// <summary>
	/// Color -1 always reports in use. Otherwise the in-use flag counts only when the color matches
	/// aID, and any other color reports false.
	/// </summary>
	public	bool	getInUsed(int aID)
	{
		if (color == -1)
			return true;
		if (color == aID)
		{
			return isInUsed;
		}
		return false;
	}
	public	void	setInUsed(bool ison)
	{
		isInUsed = ison;
	}

    public	bool	isOnRotate()
    {
        return (state == BUBBLESTATE.ROTATE);
    }
    public	bool	isOnPullUpDown()
    {
        return (state == BUBBLESTATE.PULLUPDOWN);
    }
    public	bool	isOnHit()
    {
        return (subState == SUBSTATE.HITED);
    }
    public	int		getHitTime()
    {
        return Htime;
    }
    public	void	setHitTime(int atime)
    {
        Htime = atime;
    }
    /// <summary>
    /// Ends a pending pull early by placing the bubble at the cached x and y of its last step, not
    /// at the final target. It only acts if a pull is pending (dsMax &gt; 0, STEP non-zero) and
    /// resets dsMax to the no-pull marker.
    /// </summary>
    public	void	doPullUpDownComplete()
    {
        if (STEP != 0 && dsMax > 0)
        {
            m_position.Set(x, y, z);
            _transform.localPosition = m_position;
            pullTime = -1;
            dsMax = -1000f;
        }
    }

    public	GameObject	getBall()
    {
        return ball;
    }
    public	int		getPullTime()
    {
        return pullTime;
    }
    public	float	getStep()
    {
        return STEP;
    }
	public	float	getPullStep()
	{
		return PULLSTEPY;
	}
    /// <summary>
    /// Starts a pull that lasts a fixed number of frames; dsMax is derived as frames * |STEP *
    /// stepy|. With 20 frames, STEP -1 and a Util step of 0.03, dsMax is 0.6 and the bubble goes
    /// down 0.03 per frame. Ignored for non-gear bubbles while they are gearing.
    /// </summary>
    public void	setPullUpDown(int timetoPull,float astep)
    {
		if (gState == GEARSTATE.GEARING && !isGear())
			return;       
        pullTime = timetoPull;  
        STEP = astep;
        stepx = 0;
		PULLSTEPY = Util.getInstance().getPULLSTEPY();
        stepy = PULLSTEPY;
		dsMax = pullTime * (Mathf.Abs(STEP * stepy));
		ds = 0;
        state = BUBBLESTATE.PULLUPDOWN;
        m_position = _transform.localPosition;
        oy = gameObject.transform.localPosition.y;
        ox = gameObject.transform.localPosition.x;
        y = oy;
        x = ox;
    }
    /// <summary>
    /// Starts a pull over a set distance: positive distance moves down (STEP -1) and negative moves
    /// up. The step is 0.03, or Util's value when moving down in hit mode. Distance 0.6 at 0.03
    /// gives pullTime 20 and dsMax 0.6; the dsMax check ends the move even if float rounding cuts
    /// pullTime short. Dead or gearing non-gear bubbles ignore it.
    /// </summary>
    public	void	setPullUpDown(float distance)
    {
        if (getAlive() == false)
            return;

		if (gState == GEARSTATE.GEARING && !isGear())
			return;        


        m_position = gameObject.transform.localPosition;
        oy = gameObject.transform.localPosition.y;

        y = oy;
        dsMax = Mathf.Abs(distance);
        ds = 0;
        if (distance > 0)
            STEP = -1f;
        else
            STEP = 1f;
        PULLSTEPY = 0.03f;
        if (BubbleBoard.getInstance().isOnHitMode() && STEP < 0)
            PULLSTEPY = Util.getInstance().getPULLSTEPY();
        pullTime = (int)(Mathf.Abs(distance) / PULLSTEPY);
        stepx = 0;
        stepy = PULLSTEPY;
        state = BUBBLESTATE.PULLUPDOWN;
    }

    /// <summary>
    /// True once cached y is more than one pull step below -2.
    /// </summary>
    public bool isUnderBottomLine()
    {
        return (y < -2f - PULLSTEPY);
    }
    public	void	doSetStatic()
    {
        isstatic = true;
        time = 0;
        state = BUBBLESTATE.STATIC;
        doSetAlive(true);
    }
    /// <summary>
    /// FIRING has no branch in Update's switch, so this only sets the flags and the bubble is moved
    /// elsewhere.
    /// </summary>
    public void doFired()
    {
        isstatic = false;  
        time = 0;
        state = BUBBLESTATE.FIRING;
    }
    /// <summary>
    /// Matches only a live bubble of the given color whose local position is within 0.1 of pos.
    /// </summary>
    public bool isAtPosition(Vector3 pos, int acolor)
    {
        if (acolor != color || isalive == false)
            return false;
        float offsetx = getDistanceTo(pos);
        bool isOk = false;
        if (offsetx < 0.1f)
        {
            isOk = true;
        }
        return isOk;

    }
    public bool isAtPosition(Vector3 pos)
    {
        if (isalive == false)
            return false;
        float offsetx = getDistanceTo(pos);
        bool isOk = false;
        if (offsetx < 0.1f)
        {
            isOk = true;
        }
        return isOk;

    }
    public bool isBallVisible()
    {
        if (ball == null)
            return false;
        return ball.activeSelf;
    }
    /// <summary>
    /// Sets up the CircleCollider2D as a kinematic trigger whose radius is half of BUBBLE_RADIUS.
    /// </summary>
    public void addBoxCollider()
    {
        _rigidbody.isKinematic = true;  
        _collider.enabled = true;
        _collider.isTrigger = true;
		_collider.radius = GameManager.BUBBLE_RADIUS / 2;
    }
    public	float	getOy()
    {
        return oy;
    }
	public	float	getDistanceTo(Vector3 position)
	{
		float ax = position.x - _transform.localPosition.x;
        float ay = position.y - _transform.localPosition.y;    
        float ds = Mathf.Sqrt(ax * ax + ay * ay);    
        return ds;
	}
	public	float	getAbsoluteDistanceTo(Vector3 position)
	{
		float ax = position.x - _transform.position.x;
        float ay = position.y - _transform.position.y;    
        float ds = Mathf.Sqrt(ax * ax + ay * ay);    
        return ds;
	}
	public	void	setHitDir(Vector3 adir)
	{
		hitDir = adir;
	}
	public	Vector3   getHitDir()
	{
		return hitDir;
	}
	
    /// <summary>
    /// Starts a HITED wobble at frame atime. Update reverses it at Htime 8 and ends it at 14, so
    /// atime sets how far into that wobble the bubble starts. A call during an active wobble is
    /// ignored. Frogs keep their 0.26 downward ball offset.
    /// </summary>
    public	void setHited(int atime, Vector3 adir)
    {
        if(subState != SUBSTATE.HITED)
        {
            hitDir = adir;
            subState = SUBSTATE.HITED;
            Htime = atime;
            HSTEP = 1;
            hx = 0;
            hy = 0;
            ball.transform.localPosition = Vector3.zero;
			if (isFrog())
			{
				hy = -0.26f;
				 ball.transform.localPosition = new Vector3(0f, -0.26f, 0f);
                 hitDir = adir;
			}
        }
    }
    /// <summary>
    /// Starts a HITED wobble from frame 0. In wheel mode the push is halved, except for frogs,
    /// which reset hitDir to the full push.
    /// </summary>
    public void setHited( Vector3 adir)
    {
        if (subState != SUBSTATE.HITED)
        {
            hitDir = adir;
            if (BubbleBoard.getInstance().isOnWheelMode())
                hitDir = adir / 2f;
            subState = SUBSTATE.HITED;
            Htime = 0;
            HSTEP = 1;
            hx = 0;
            hy = 0;
            if (ball != null)
            {
                ball.transform.localPosition = Vector3.zero;
            }
            if (isFrog())
			{
				hy = -0.26f;
				if (ball != null)
				 ball.transform.localPosition = new Vector3(0f, -0.26f, 0f);
                 hitDir = adir;
			}
        }
    }
	/// <summary>
	/// Big hits move the ball outward for 24 frames without coming back, then Update snaps it to
	/// the centre.
	/// </summary>
	public	void setBigHited( Vector3 adir)
    {
        if(subState != SUBSTATE.BIGHITED)
        {
            hitDir = adir;
            subState = SUBSTATE.BIGHITED;
            Htime = 0;
            HSTEP = 1;
            hx = 0;
            hy = 0;
            ball.transform.localPosition = Vector3.zero;
        }
    }
    public void doHitComplete()
    {
        hx = 0f;
        hy = 0f;
        ball.transform.localPosition = Vector3.zero;
        hitDir = Vector3.zero;
    }
    /// <summary>
    /// Pushes the other bubble away from this one; isout false pulls it toward this one instead.
    /// The push is the unit direction divided by 60. For a neighbour 0.5 units to the right, az is
    /// 30 and the push is (0.0167, 0), so over HITED frames 1 to 7 it moves out about 0.117 and
    /// over frames 8 to 14 it returns.
    /// </summary>
    public void hit(Bubble another, bool isout = true)
    {
        float ax = another.transform.position.x - _transform.position.x;
        float ay = another.transform.position.y - _transform.position.y;

        float az = 60f * Mathf.Sqrt(ax * ax + ay * ay);

        float bx = ax / az;
        float by = ay / az;

        Vector3 just = new Vector3(bx, by, 0);
        if (isout == false)
            just = -just;
        another.setHited( just);
    }
	/// <summary>
	/// Same direction as hit but starts a BIGHITED wobble. At 1/60 per frame for 24 frames, the
	/// ball moves out about 0.4 before snapping back.
	/// </summary>
	public void hitBig(Bubble another, bool isout = true)
    {
        float ax = another.transform.position.x - _transform.position.x;
        float ay = another.transform.position.y - _transform.position.y;

        float az = 60f * Mathf.Sqrt(ax * ax + ay * ay);

        float bx = ax / az;
        float by = ay / az;

        Vector3 just = new Vector3(bx, by, 0);
        if (isout == false)
            just = -just;
        another.setBigHited(just);
    }
    /// <summary>
    /// Like hit but divided by 100, so the wobble peaks at about 0.07 instead of 0.117.
    /// </summary>
    public void hitAround(Bubble another, bool isout = true)
    {
        float ax = another.transform.position.x - _transform.position.x;
        float ay = another.transform.position.y - _transform.position.y;

        float az = 100f * Mathf.Sqrt(ax * ax + ay * ay);

        float bx = ax / az;
        float by = ay / az;

        Vector3 just = new Vector3(bx, by, 0);
        if (isout == false)
            just = -just;
        another.setHited(just);
    }
    /// <summary>
    /// Handles trigger contacts by the other collider's tag.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
		string	atag = col.transform.tag;
        // A dropping bubble that reaches the bottom collider jumps to KILLED at time 98, so the
        // release at time 100 runs two frames later with no pop animation. It also lowers the drop
        // counter, which never goes below zero.
        if (atag.Equals("BottomCollider") && state == BUBBLESTATE.DROP)
        {
            time = 98;
            state = BUBBLESTATE.KILLED;
			isKilledByDrop = true;
            countTimeDrop = 0;
            if (_collider != null)
            {
                _collider.isTrigger = true;
            }
            if (GameManager.getInstance().NumOfDropBubble > 0)
            {
                GameManager.getInstance().NumOfDropBubble--;
            }
      
        }
        else if (atag.Equals("PinkBucket") || atag.Equals("VioletBucket") || atag.Equals("BlueBucket"))
        {
            // A bucket collects the bubble and scores 500, 800 or 1000 by bucket, doubled in hot
            // pot mode. It then shows animation 8 just above the bucket for 40 frames and a rising
            // score label (animation 9) at the bubble.
            collectBubble();
			int		ascore = 500;
			if (atag.Equals("PinkBucket"))
			{
				AudioClipManager.instance._BucketEnter(0);
			}
			else if (atag.Equals("VioletBucket"))
			{
				ascore = 800;
				AudioClipManager.instance._BucketEnter(1);
			}
			else if (atag.Equals("BlueBucket"))
			{
				ascore = 1000;
				AudioClipManager.instance._BucketEnter(2);
			}
            if (BubbleBoard.getInstance().isHotPot())
                ascore = ascore * 2;
			GameManager.getInstance().SetScore(ascore);

            GameObject anim = BubbleBoard.getInstance().getAnimationByID(8);
            anim.SetActive(true);
            MAnimation ranim = anim.GetComponent<MAnimation>();
            ranim.setInUsed(true);

            ranim.setRebind();
            ranim.setLifeTime(40);
            anim.transform.position = new Vector3(col.transform.position.x, col.transform.position.y + 0.25f, 0f);

            GameObject hf = BubbleBoard.getInstance().getAnimationByID(9);
            hf.SetActive(true);
            MAnimation hfa = hf.GetComponent<MAnimation>();
            Label lhf = hf.GetComponent<Label>();
            lhf.setText(ascore.ToString());
            hfa.setInUsed(true);
            hfa.setRebind();
            hfa.setLifeTime(40);
            hf.transform.parent = _transform.parent;
            hf.transform.localPosition = _transform.localPosition;
            lhf.setFlyUp(true);
        }
        else if (atag.Equals("BucketBounce"))
        {
            AudioClipManager.instance._bucketbounce0();
        }
    }
    /// <summary>
    /// Counts collected bubbles only for typeId 1 or 8. Colors 0 to 4 each add one to their own
    /// saved total and to the matching GameManager counter; other colors are not counted.
    /// </summary>
    private void collectBubble()
    {
		if (typeId == 1 || typeId == 8)
		{
			switch (color)
			{ 
      	    case 0:
      	        AddCollectedBubble("Blue", 1);
                GameManager.collectedBlueBubble++;
      	        break;
      	    case 1:
      	        AddCollectedBubble("Red", 1);
                GameManager.collectedRedBubble++;
      	        break;
      	    case 2:
      	        AddCollectedBubble("Yellow", 1);
                GameManager.collectedYellowBubble++;
      	        break;
      	    case 3:
      	        AddCollectedBubble("Green", 1);
                GameManager.collectedGreenBubble++;
      	        break;
      	    case 4:
      	        AddCollectedBubble("Magenta", 1);
                GameManager.collectedMagentaBubble++;
      	        break;
      		default:
      			break;
      	    }
		}
    }
    /// <summary>
    /// Adds num to the total saved under key in PlayerPrefs, starting from 0 when no value exists
    /// yet.
    /// </summary>
    private void AddCollectedBubble(string key, int num)
    {
        int tmp = PlayerPrefs.GetInt(key, 0);
        tmp += num;
        PlayerPrefs.SetInt(key, tmp);
    }
    public	void	setOnIdle()
    {
        state = BUBBLESTATE.IDLE;
    }
    public bool isHited()
    {
        return (!hitDir.Equals(Vector3.zero));
    }

//  Monster Rabbit
	public	int	getGearDirection()
	{
		return gearDirection;
	}
	public	Bubble	getGearAnchor()
	{
		return gearAnchor;
	}
	public	void	setGearAnchor(Bubble anchor)
	{
		gearAnchor = anchor;
	}
	/// <summary>
	/// Starts gearing only when a gear direction is set and gearing is not already running. A
	/// non-null anchor replaces the stored one. Only a non-gear bubble with a live, unkilled anchor
	/// starts: it gets 6 frames and its ball shrinks to 0.5 over 0.1 seconds through DOTween.
	/// </summary>
	public	void	doGearing(Bubble anchor)
	{
		if (gearDirection == -1)
			return;
		if (gState == GEARSTATE.GEARING)
			return;
		if (anchor != null)
		{
			gearAnchor = anchor;
		}
		if (isGear() == false && gearAnchor != null && gearAnchor.getAlive() && gearAnchor.getKilled() == false)
		{
			gearTime = 6;
			gState = GEARSTATE.GEARING;
			ball.transform.DOScale(0.5f,0.1f);
		}
	}
	/// <summary>
	/// Starts 6 gearing frames for a live, unkilled bubble. A gear bubble also starts its
	/// RabbitGear overlay, mirrored on x unless gearDirection is 0, where adir is 1.
	/// </summary>
	public	void	setGearing()
	{
		if (getAlive() == false || getKilled() == true)
			return;
		if (gState == GEARSTATE.GEARING)
			return;
		gearTime = 6;
		gState = GEARSTATE.GEARING;
		if (isGear() && effect != null)
		{
			RabbitGear	aGear = effect.GetComponent<RabbitGear>();
			aGear.setRun();
			int		adir = (gearDirection == 0) ? 1 : -1;
			effect.transform.localScale = new Vector3(0.5f * adir, 0.5f, 1f);
		}
	}
	/// <summary>
	/// Snaps the bubble onto the nearest of the six neighbour cells around gearAnchor, taken as the
	/// anchor's position plus or minus each of Util's three local axes. The anchor's z is kept.
	/// gearAnchor must not be null.
	/// </summary>
	public	void	setNextToGearAnchor()
	{
		float ax = gearAnchor.transform.localPosition.x;
		float ay = gearAnchor.transform.localPosition.y;
		float az = gearAnchor.transform.localPosition.z;
		Vector2	v1 = Util.getInstance().getLocalAsix1();
		Vector2 v2 = Util.getInstance().getLocalAsix2();
		Vector2 v3 = Util.getInstance().getLocalAsix3();
		
		Vector3	v1up = new Vector3(ax + v1.x,ay + v1.y, az);
		Vector3	v1dw = new Vector3(ax - v1.x,ay - v1.y, az);
		Vector3	v2up = new Vector3(ax + v2.x,ay + v2.y, az);
		Vector3	v3up = new Vector3(ax + v3.x,ay + v3.y, az);

		Vector3	v2dw = new Vector3(ax - v2.x,ay - v2.y, az);
		Vector3	v3dw = new Vector3(ax - v3.x,ay - v3.y, az);
		float	minDist = 100;
		minDist = Vector3.Distance(_transform.localPosition,v1up);
		float	compDist = minDist;
		Vector3		anothePos = v1up;
		
		compDist = Vector3.Distance(_transform.localPosition,v1dw);
		if (compDist < minDist)
		{
			minDist = compDist;
			anothePos = v1dw;
		}

		compDist = Vector3.Distance(_transform.localPosition,v2up);
		if (compDist < minDist)
		{
			minDist = compDist;
			anothePos = v2up;
		}
		
		compDist = Vector3.Distance(_transform.localPosition,v3up);
		if (compDist < minDist)
		{
			minDist = compDist;
			anothePos = v3up;
		}
		
		compDist = Vector3.Distance(_transform.localPosition,v2dw);
		if (compDist < minDist)
		{
			minDist = compDist;
			anothePos = v2dw;
		}
		
		compDist = Vector3.Distance(_transform.localPosition,v3dw);
		if (compDist < minDist)
		{
			minDist = compDist;
			anothePos = v3dw;
		}
		m_position.Set(anothePos.x, anothePos.y, az);
		_transform.localPosition = m_position;
	}
	/// <summary>
	/// Advances one gearing frame; gearTime is lowered before it is checked, so 6 frames give 5
	/// moving frames.
	/// </summary>
	public	void	updateGearing()
	{
		float	a_angle = 10f;
		// A gear spins its own ball by 10 degrees per frame (negative for direction 1): 5 frames
		// give 50 degrees. The spin stops when gearTime reaches 0.
		if (isGear())
		{
			gearTime--;
			if (gearDirection == 1)
			{
				a_angle = -a_angle;
			}
			
			gearRotate = gearRotate + a_angle;
			if (Mathf.Abs(gearRotate) >= 360f)
			{
				gearRotate = 0f;
			}
			if (gearTime > 0)
				ball.transform.localRotation = Quaternion.Euler(0f, 0f, -gearRotate);
			
			if (gearTime <= 0)
			{
				gState = GEARSTATE.NONE;
			}
		}
		else
		{
			// A non-gear bubble orbits its anchor by 10 degrees per frame, reversed for direction
			// 0, for 5 frames (50 degrees) while the anchor lives. It then snaps to the nearest
			// neighbour cell, takes that as its new cached position and grows its ball back to
			// m_scale.
			gearTime--;
		
			if (gearDirection == 0)
			{
				a_angle = -a_angle;
			}
			if (gearTime > 0 && gearAnchor != null && gearAnchor.getAlive() && !getKilled())
			{
				_transform.RotateAround(gearAnchor.transform.localPosition, Util.getInstance().getNormal1(),a_angle);
			}
			if (gearTime <= 0)
			{
				gState = GEARSTATE.NONE;
				setNextToGearAnchor();
				x = _transform.localPosition.x;
				y = _transform.localPosition.y;
				m_position.Set(x, y, z);
				ball.transform.DOScale(m_scale, 0.1f);
				
				// In wheel mode the board gives the bubble its rotation again. Otherwise it copies
				// any pull still running on the anchor, so it moves together with the bubbles
				// around it.
				if (BubbleBoard.getInstance().isOnWheelMode() && gearAnchor != null && gearAnchor.getAlive() && !getKilled())
				{
					BubbleBoard.getInstance().setRotationForABubble(this);
				}
				else
				{
					checkVisible();
                    int pullupupdown = gearAnchor.getPullTime();
                    float step_pullupdown = gearAnchor.getStep();
                    if (pullupupdown > 0)
                    {
						setPullUpDown(pullupupdown, step_pullupdown);
					}
				}
			}
		}
	}
	/// <summary>
	/// Hides ball and overlay when cached y is outside -6 to 6. Inside that range it shows them,
	/// except for color -2 and frogs, whose visibility is left alone.
	/// </summary>
	public	void	checkVisible()
	{
		if (y < -6 || y > 6f)
		{
			ball.SetActive(false);
			if (effect != null)
				effect.SetActive(false);
		}
		else if (color != -2 && !isFrog())
		{
			ball.SetActive(true);
			if (effect != null)
				effect.SetActive(true);
		}
	}
    /// <summary>
    /// Each frame runs the frame counters first, then the hit wobble, then gearing, then the spiral
    /// spin of 2 degrees per frame, and finally the main state.
    /// </summary>
    void Update()
    {
        time++;
        Htime++;
        if (getAlive() && _render != null)
        {
            _render.enabled = true;
        }
        // The wobble moves only the child ball, plus the overlay, which follows the ball; the
        // bubble's transform stays in place.
        switch (subState)
        {
            case SUBSTATE.BIGHITED:
                {
                    hx = hx + HSTEP * hitDir.x;
                    hy = hy + HSTEP * hitDir.y;

                    ball.transform.localPosition = new Vector3(hx, hy, 0f);
                }
                if (Htime == 24)
                {
                    subState = SUBSTATE.NORMAL;
                    hitDir = Vector3.zero;
                    ball.transform.localPosition = Vector3.zero;
                }
                if (effect != null)
                    effect.transform.localPosition = ball.transform.localPosition;
                break;
            // Htime 1 to 7 moves outward and 8 to 14 moves back by the same steps, so the ball
            // returns to its start before the snap at 14.
            case SUBSTATE.HITED:
                if (Htime == 8)
                {
                    HSTEP = -1;
                }
                {
                    hx = hx + HSTEP * hitDir.x;
                    hy = hy + HSTEP * hitDir.y;
                    Vector3 vec = new Vector3(hx, hy, 0f);
                    if (ball != null)
                        ball.transform.localPosition = vec;
                    Enemy aenemy = getEnemy();
                    if (aenemy != null)
                    {
                        // Chameleon and ice enemies are separate objects, so they are moved with
                        // the ball and flagged as hit to follow the wobble.
                        if (aenemy.isChameleon() || aenemy.isIce())
                        {
                            if (aenemy.isChameleon())
                            {
                                Chameleon chameleon = (Chameleon)aenemy;
                                chameleon.state = Chameleon.CHAMELEONSTATE.HITED;
                            }
                            else if (aenemy.isIce())
                            {
                                Ice ice = (Ice)aenemy;
                                ice.state = Ice.ICESTATE.HITED;
                            }
                            aenemy.transform.localPosition = transform.localPosition + vec;
                        }
                    }

                }
                // Ends the wobble: resets offsets and enemy state, restores the frog's offset and
                // sets a monster back to its idle animation.
                if (Htime == 14)
                {
                    subState = SUBSTATE.NORMAL;
                    hitDir = Vector3.zero;
                    if (ball != null)
                        ball.transform.localPosition = Vector3.zero;
                    Enemy aenemy = getEnemy();
                    if (aenemy != null)
                    {
                        if (aenemy.isChameleon() || aenemy.isIce())
                        {
                            if (aenemy.isChameleon())
                            {
                                Chameleon chameleon = (Chameleon)aenemy;
                                chameleon.state = Chameleon.CHAMELEONSTATE.STATIC;
                            }
                            else if (aenemy.isIce())
                            {
                                Ice ice = (Ice)aenemy;
                                ice.state = Ice.ICESTATE.STATIC;
                            }
                            aenemy.transform.localPosition = transform.localPosition;
                        }
                    }
                    if (isFrog() && ball != null)
                        ball.transform.localPosition = new Vector3(0f, -0.26f, 0f);
                    if (isMonster())
                        changToMonsterIdle();
                }
                if (effect != null && ball != null)
                    effect.transform.localPosition = ball.transform.localPosition;
                break;
            case SUBSTATE.NORMAL:
                break;
        }
		switch (gState)
		{
		case GEARSTATE.GEARING:
			updateGearing();
			break;
		case GEARSTATE.NONE:
			break;
		}
		if (isSpiral)
		{
			_transform.Rotate(new Vector3(0f,0f,spiralAngle));
		}
        switch (state)
        {
            case BUBBLESTATE.IDLE:
                break;
			
			
            // Any live bubble stands still here. Once isalive becomes false, it goes through
            // EXPLOSION to KILLED, unless it is being carried by a bat.
            case BUBBLESTATE.STATIC:
                STEP = 0f;

                if (!isalive && !isOnBatFly)
                {
                    state = BUBBLESTATE.EXPLOSION;
                    time = 0;
                    STEP = 0;
                }

                break;
            case BUBBLESTATE.NOTUSED:
                STEP = 0f;
                break;
            // Decelerates the turn: stepAngle stays constant while rotateTime is 30 or more, loses
            // 0.01 per frame from 29 to 21, and 0.02 per frame from 20 to 1, never going below 0.
            // Starting at rotateTime 40 with stepAngle 1.0: ten frames at 1.0, then nine frames
            // down to 0.91, then twenty frames down to 0.51.
            case BUBBLESTATE.ROTATE:
                rotateTime--;
                float astep = 0f;
                if (rotateTime > 0)
                {
                    if (rotateTime >= 30)
                        astep = 0.0f;
                    else if (rotateTime > 20 && rotateTime < 30)
                        astep = -0.01f;
                    else if (rotateTime <= 20)
                        astep = -0.02f;
					stepAngle += astep;
					if (stepAngle < 0)
						stepAngle = 0f;
                    m_angle = m_angle + (STEP * stepAngle);
					if (color == -3)
					{
						Util.getInstance().updateLocalAsix(STEP , stepAngle);
						
					}
					else
					{
						doRotate(STEP * stepAngle);
					}
                    // A bubble carried past the side walls, to y 5 or above, or to y -1 or below
                    // is removed from the board. A dragon bubble's enemy flies off first.
                    if (Mathf.Abs(_transform.localPosition.x) > GameManager.RIGHTWALL - GameManager.BUBBLE_RADIUS / 2 || (_transform.localPosition.y >= 5f || _transform.localPosition.y <= -1f))
                    {
                        if (isDragon())
                        {
                            Dragon aDragon = (Dragon)getEnemy();
                            if (aDragon != null)
                            {
                                aDragon.setOnFly();
                            }
                        }
                        BubbleBoard.getInstance().removeABubbleAndProcess(this);
                    }
                }
                // When the turn ends, the bubble becomes STATIC with its cached x and y resynced.
                // A ghost sets Util's step angle back to 0.6.
                if (rotateTime <= 0)
                {
                    state = BUBBLESTATE.STATIC;
                    y = _transform.localPosition.y;
                    x = _transform.localPosition.x;
                    stepAngle = 0f;
					if (color == -3)
					{
						Util.getInstance().setStepAngle(0.6f);
					}

                    anim = null;
                }
                break;
            case BUBBLESTATE.HITED:
                break;
            case BUBBLESTATE.EXPLOSION:
                if (time == 2)
                {
                    time = 49;
                    state = BUBBLESTATE.KILLED;
                }
                break;
			case BUBBLESTATE.ELECTRIC:
                // Only the electric bubble that started the effect shows it: at frame 1 it hides
                // its ball and plays animation 13 for 60 frames, and at frame 8 it plays animation
                // 6 for 80 frames at x 0 on its own row. Every electrified bubble then enters HOT
                // at frame 40.
                if (isElectric() && isHostElectric)
				{
					if (time == 1)
					{
                        if (ball != null)
						    ball.SetActive(false);
						AudioClipManager.instance._lighting();
						GameObject worm = BubbleBoard.getInstance().getAnimationByID(13);
                        worm.SetActive(true);
                        MAnimation gworm = worm.GetComponent<MAnimation>();
                        gworm.setInUsed(true);
                        gworm.setRebind();
                        gworm.setLifeTime(60);
                        worm.transform.parent = _transform;
                        worm.transform.localPosition = Vector3.zero;
					}
					if (time == 8)
					{
                        anim = BubbleBoard.getInstance().getAnimationByID(6);
                        anim.SetActive(true);
                        MAnimation ranim = anim.GetComponent<MAnimation>();
                        ranim.setInUsed(true);

                        ranim.setRebind();
                        ranim.setLifeTime(80);
                        anim.transform.parent = _transform.parent;
                        anim.transform.localPosition = new Vector3(0f, _transform.localPosition.y, 0f);
					}
				}
				if (time == 40)
				{
					time = 0;
					state = BUBBLESTATE.HOT;
                    if (isSleepy())
                    {
                        GameObject anime = BubbleBoard.getInstance().getAnimationByID(7);
                        anime.SetActive(true);
                        MAnimation ranim = anime.GetComponent<MAnimation>();
                        ranim.setInUsed(true);

                        ranim.setRebind();
                        ranim.setLifeTime(200);

                        anime.transform.position = _transform.position;
                        anime.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                    }

				}
				break;
            case BUBBLESTATE.HOT:
                // Animal dummies wait here and return early, which also skips the counter clamp at
                // the end of Update.
                if (IsAnimalDummy())
                {
                    return;
                }
				// Each frame of hotTime resets time to 0, so with hotTime 3 the pop starts on the
				// fourth frame, when time becomes 1.
				if (hotTime > 0)
				{
					time = 0;
					hotTime--;
				}
				else
				{
                    Enemy aenemy = getEnemy();
                    if (aenemy != null && time == 1)
                    {
                        if (aenemy.getType() == Enemy.ENEMYTYPE.CHAMELEON)
                        {

                            aenemy.gameObject.SetActive(false);

                        }
                        else if (aenemy.getType() == Enemy.ENEMYTYPE.ICE)
                        {
                            Ice aice = (Ice)aenemy;
                            aice.setOnBreakIce();
                        }
                    }
                    // Pop sequence: frame 1 hides a chameleon or breaks ice and tweens the ball to
                    // scale 1.1, frame 3 applies the fade color, and frame 4 jumps to KILLED at
                    // time 49, one frame before the pop animation.
                    if (time == 1 && ball.activeSelf)
                    {
                        ball.transform.DOScale(1.1f, 0.03f);
                    }
                    if (time == 3)
                    {
                        SpriteRenderer re = ball.GetComponent<SpriteRenderer>();

                        re.color = Util.getInstance().getFadeColor();
                    }
                    if (time == 4)
                    {
                        state = BUBBLESTATE.KILLED;
                        time = 49;
                    }
                    STEP = 0f;
                    break;
                }
                break;
            case BUBBLESTATE.BROKEN:
                time = 45;
                state = BUBBLESTATE.KILLED;
                break;
            // After lavaTime frames, the lava look is applied at frame 1, the bubble is launched
            // by a physics impulse at frame 10 (x in -100 to 99, y in 40 to 99, since integer
            // Random.Range excludes the maximum), and it falls as DROP from frame 40.
            case BUBBLESTATE.LAVA:
				if (lavaTime > 0)
				{
					time = 0;
					lavaTime--;
				}
				else
				{
					if (time == 1)
					{
						setLavaOn();
					}
	                if (time == 10)
	                {
						BubbleBoard.getInstance().ActiveDropRigidbody(gameObject, new Vector2((float)Random.Range(-100, 100), (float)Random.Range(40, 100)));
	                }
	                else if (time == 40)
	                {
	                    state = BUBBLESTATE.DROP;
	                }
	                break;
				}
				break;
			// Same launch timing as lava but with a stronger upward impulse of 300 to 499, and
			// DROP starts at frame 30.
			case BUBBLESTATE.SHOTUP:
                if (time == 10)
                {
					BubbleBoard.getInstance().ActiveDropRigidbody(gameObject, new Vector2((float)Random.Range(-100, 100), (float)Random.Range(300, 500)));
                }
                else if (time == 30)
                {
                    state = BUBBLESTATE.DROP;
                }
                break;
            // KILLED timeline: frame 50 hides a chameleon or ice enemy, hides the ball and plays
            // the pop animation; 51 shows the score; 60 releases a monster's overlay; 75 runs the
            // plus-3 effect; 100 releases everything and deactivates the bubble. Entry points set
            // time to 45, 48, 49 or 98 to join this timeline at different points.
            case BUBBLESTATE.KILLED:
                if (time == 50 || time == 100)
                {
                    Enemy aenemy = getEnemy();
                    if (aenemy != null)
                    {
                        if (aenemy.getType() == Enemy.ENEMYTYPE.CHAMELEON || aenemy.getType() == Enemy.ENEMYTYPE.ICE)
                        {

                            aenemy.gameObject.SetActive(false);

                        }
                    }
                }
				if (!isKilledByDrop)
				{
	                if (time == 50)
	                {
	                    if (ball != null)
	                        ball.SetActive(false);
	                    if (effect != null)
	                        effect.SetActive(false);
	                    setInUsed(false);
	                    // Pop animation id: 1 by default, 20 for plus-3, 21 for fire kills and 23
	                    // for rainbow; a monster overrides all of them with 28.
	                    int aId = 1;
						if (isPlus3())
						{
							aId = 20;
						}
						else if (getHotByFire())
							aId = 21;
						else if (isRainbow())
							aId = 23;
						
						if (isMonster())
						{
							aId = 28;
						}
                        anim = BubbleBoard.getInstance().getAnimationByID(aId);
                        anim.SetActive(true);
                        MAnimation ranim = anim.GetComponent<MAnimation>();
                        ranim.setInUsed(true);

                        ranim.setRebind();
                        if (isMonster())
                        {
                            Spine.Unity.SkeletonAnimation spr = anim.GetComponent<Spine.Unity.SkeletonAnimation>();
                        }
                        anim.transform.localPosition = _transform.localPosition;
	                }
					if (time == 51)
					{
						if (!isPlus3())
						{
							// The score grows with the board's hit-time count: a count of 3 gives
							// 10 + 15 = 25 points. Plus-3 bubbles score nothing here.
							int ascore = 10 + 5 * BubbleBoard.getInstance().getHitTimeCount();
							GameManager.getInstance().SetScore(ascore);
							GameObject gscore = BubbleBoard.getInstance().getAnimationByID(9);
							gscore.SetActive(true);
							MAnimation ginfo = gscore.GetComponent<MAnimation>();
							Label label_score = gscore.GetComponent<Label>();
							label_score.setText(ascore.ToString());
							ginfo.setInUsed(true);
							ginfo.setRebind();
							ginfo.setLifeTime(100);
							gscore.transform.parent = _transform.parent;
							gscore.transform.localPosition = _transform.localPosition;
							label_score.setFlyUp(false);
							gscore.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                    
							gscore.transform.DOScale(0.8f, 0.6f);
						}
					}
					if (time == 75 && isPlus3())
					{
						BubbleBoard.getInstance().ExtralBubbleFX(3,this);
					}
				}
				if (time == 60 && isMonster() && effect != null)
				{
					effect.transform.parent = null;
				    effect.GetComponent<MAnimation>().setInUsed(false);
		        	effect.SetActive(false);
		        	effect = null;
				}
                // Final release: returns the anim, ball and non-monster overlay to their pools,
                // makes physics kinematic, retags the object as EmptyBubble, sets NOTUSED and
                // removes the bubble from the board map and list.
                if (time == 100)
                {
                    if (anim != null)
                        anim.GetComponent<MAnimation>().setInUsed(false);
                    anim = null;
                    if (ball != null) { 
						ball.transform.parent = null;
                        ball.GetComponent<MSprite>().setInUsed(false);
                        ball.SetActive(false);
                        ball = null;
                    }
		            if (effect != null && !isMonster()) { 
						effect.transform.parent = null;
                        MSprite aeffect = effect.GetComponent<MSprite>();
                        if (aeffect != null)
                            aeffect.setInUsed(false);
                        MAnimation re_effect = effect.GetComponent<MAnimation>();
                        if (re_effect != null)
                            re_effect.setInUsed(false);
		                effect.SetActive(false);
		                effect = null;
                    }
                    if (_rigidbody != null)
                    {
                        _rigidbody.isKinematic = true;
                    
                    }
                    gameObject.transform.tag = "EmptyBubble";
                    state = BUBBLESTATE.NOTUSED;
                    gameObject.SetActive(false);
                    BubbleBoard.getInstance().bubbleMap.removeBubble(this);

                    if (BubbleBoard.getInstance().bubbleList.Contains(this))
                        BubbleBoard.getInstance().bubbleList.Remove(this);
                }
                // Cleared on every KILLED frame, so effect queries such as isRainbow become false
                // once the pop begins.
                effectId = 0;
                break;
            case BUBBLESTATE.DROP:
                // time is forced to 0 every frame, so the check below always passes and any bubble
                // that passes through DROP is marked killed-by-drop; KILLED later skips the pop
                // for it.
                time = 0;
				if (time == 0)
				{
					isKilledByDrop = true;
				}

                x = _transform.localPosition.x;
                y = _transform.localPosition.y;

                // Below y 0, or beyond |x| 3.1, the trigger is switched off so the falling bubble
                // collides physically. A bubble with no collider goes straight to KILLED.
                if (y <0 && _collider != null)
                {
                    if (_collider.isTrigger == true)
                        _collider.isTrigger = false;
                }
                    
                else 
                if (_collider == null)
                {
                    time = 48;
                    state = BUBBLESTATE.KILLED;
                }
                // add for extreme case
                if (Mathf.Abs(x) > 3.1f && _collider != null)
                {
                    if (_collider.isTrigger == true)
                        _collider.isTrigger = false;
                }
                
                // After 300 frames in DROP or below y -6, the bubble is killed without touching
                // the bottom. The drop counter is lowered the same way as in OnTriggerEnter2D.
                countTimeDrop++;
                if (countTimeDrop == 300 || y < -6f)
                {
                    time = 48;
                    state = BUBBLESTATE.KILLED;
                    if (_collider != null)
                    {
                        _collider.isTrigger = true;
                    }
                    if (GameManager.getInstance().NumOfDropBubble > 0)
                    {
                        GameManager.getInstance().NumOfDropBubble--;
                       
                    }
                    countTimeDrop = 0;
                }
                
                break;

            case BUBBLESTATE.PULLUPDOWN:
                // pullTime -1 marks a finished or cancelled pull.
                if (pullTime < 0)
                    break;
                pullTime--;
                y = y + STEP * stepy;
                ds = ds + STEP * stepy;

                // Above y 6 the ball and overlay are hidden, and they are shown again on the way
                // back down. Dummies, bat-carried bubbles and frogs are left as they are.
                if (y > 6f && ball != null && ball.activeSelf && !isDummy() && !isOnBatFly && !isFrog())
                {
                    ball.SetActive(false);
                    if (effect != null)
                        effect.SetActive(false);
                }
                else if (y <= 6f && ball != null && ball.activeSelf == false && !isDummy() && !isOnBatFly && !isFrog())
                {
                    ball.SetActive(true);
                    if (effect != null)
                        effect.SetActive(true);
                }
                if (isCarnivousDummy)
                {
                    setDummy(false);
                }
                m_position.Set(x, y, z);
                _transform.localPosition = m_position;
                // Ends the pull at exactly the target, removing float drift: with oy 2.0, STEP -1
                // and dsMax 0.6, the bubble is placed at 1.4, then CHECKING restores collider and
                // visibility.
                if (Mathf.Abs(ds) >= dsMax)
                {
                    state = BUBBLESTATE.CHECKING;

                    y = oy + dsMax * STEP;

                    m_position.Set(x, y, z);
                    _transform.localPosition = m_position;
                    pullTime = -1;
                }
                break;
            case BUBBLESTATE.CHECKING:
                float ayAbovee = 10f;
                if (ayAbovee < Util.getInstance().bottomRowY)
                {
                    ayAbovee = Util.getInstance().bottomRowY + 5f;
                }
                // The collider is switched on again here, then turned off for bubbles above the
                // board's top check height so hidden rows do not take hits.
                addBoxCollider();
                if (y > 6f && ball != null && ball.activeSelf && !isDummy() && !isOnBatFly && !isFrog())
                {
                    ball.SetActive(false);
                    if (effect != null)
                        effect.SetActive(false);
                }
                else if (y <= 6f && ball != null && ball.activeSelf == false && !isDummy() && !isOnBatFly && !isFrog())
                {
                    ball.SetActive(true);
                    if (effect != null)
                        effect.SetActive(true);
                }
                if (isCarnivousDummy)
                {
                    setDummy(false);
                }
                if (y > BubbleBoard.getInstance().getTopColliderCheck())
                {
                    _collider.enabled = false;
                }
                else
                {
                    _collider.enabled = true;
                }
                // Bubbles below y -4 are deactivated instead of becoming static on the board.
                if (y < -4f)
                {
                    gameObject.SetActive(false);
                }
                state = BUBBLESTATE.STATIC;
                break;
            // Moves the bubble up from its spawn point until it has risen dsMax or passes y 6.
            // STEP is then zeroed and y snapped to oy + dsMax, and the bubble goes to CHECKING.
            // stepx reverses when |x| reaches 3, so sideways motion bounces between the walls.
            case BUBBLESTATE.ROLLUP:

                x = x + STEP * stepx;
                y = y + STEP * stepy;
                ds = ds + STEP * stepy;


                if (ds >= dsMax || y > 6f)
                {
                    isstatic = true;
                    state = BUBBLESTATE.CHECKING;
                    STEP = 0;
                    y = oy + dsMax;
                }
                if (Mathf.Abs(x) >= 3f)
                {
                    stepx = -stepx;
                }

                if (ball != null)
                {
                    if (y < -6 || y > 6f)
                    {
                        ball.SetActive(false);
                        if (effect != null)
                            effect.SetActive(false);
                    }
                    else if (color != -2 && !isFrog())
                    {
                        ball.SetActive(true);
                        if (effect != null)
                            effect.SetActive(true);
                    }
                }

                m_position.Set(x, y, z);

                _transform.localPosition = m_position;

                break;
            default:
                break;
        }
        // Caps both counters, since time keeps rising every frame in idle states and would
        // otherwise grow without limit.
        if (time > 10000)
            time = 10000;
        if (Htime > 10000)
            Htime = 10000;
    }
    public void setBallInvisible()
    {
        if (ball != null)
        {
            ball.SetActive(false);
        }
    }
    /// <summary>
    /// Ticks the BombCounter on the ball sprite and starts the bomb sequence once the count reaches
    /// 0 or below. Nothing happens when there is no ball.
    /// </summary>
    public void doBombCount()
    {
        if (ball != null)
        {
            BombCounter cc = ball.transform.GetComponent<BombCounter>();
            cc.doCount();
			if (cc.getCount() <= 0)
			{
				setAtBombElectricState();
			}
        }
    }
	/// <summary>
	/// Runs the bomb as timed callbacks: after 0.01 s an electric animation (13) plays on the
	/// bubble for 100 frames. After 0.05 s animation 30 appears at anchorPos plus the offset
	/// projected onto Util's local up, with an OnRotate component that follows the board's
	/// rotation. 0.4 s after that, the board runs the bomb spiral on this bubble's row and removes
	/// the bubble.
	/// </summary>
	public	void	setAtBombElectricState()
	{
			LeanTween.delayedCall(0.01f,
				()=>{
					AudioClipManager.instance._lighting();
						GameObject ElecEffect = BubbleBoard.getInstance().getAnimationByID(13);
						ElecEffect.SetActive(true);
						MAnimation AnimElecEffect = ElecEffect.GetComponent<MAnimation>();
						AnimElecEffect.setInUsed(true);
						AnimElecEffect.setRebind();
						AnimElecEffect.setLifeTime(100);
						ElecEffect.transform.parent = _transform;
						ElecEffect.transform.localPosition = Vector3.zero;

				}
			);
			LeanTween.delayedCall(0.05f,
				()=>{
					anim = BubbleBoard.getInstance().getAnimationByID(30);
					anim.SetActive(true);
					MAnimation ranim = anim.GetComponent<MAnimation>();
					ranim.setInUsed(true);
					ranim.setRebind();
					ranim.setLifeTime(100);
					anim.transform.parent = _transform.parent;
					Vector3		adir = _transform.localPosition  - anchorPos;
					Vector3		afixVec = Util.getInstance().getProjectedOnLocalUp(adir);
					anim.transform.localPosition = anchorPos + afixVec;
					OnRotate	ar = anim.AddComponent<OnRotate>();
					ar.setRotate(anchorPos,rotateTime,STEP);
					
					LeanTween.delayedCall(0.4f,
				                     () => {
										 BubbleBoard.getInstance().doBombSpiral(getRowIndex());
										 BubbleBoard.getInstance().removeABubbleAndProcess(this);
				                     }
					);
				}
			);
	}
    /// <summary>
    /// Sets the starting count on the ball's BombCounter; nothing happens when there is no ball.
    /// </summary>
    public void setBombTimer(int timer)
    {
        if (ball != null)
        {
            BombCounter cc = ball.transform.GetComponent<BombCounter>();
            cc.setCount(timer);
        }
    }

    /// <summary>
    /// Breaks any ice enemy, drops the enemy reference, tells the carnivorous enemy it is dead,
    /// clears the modifier and plays the cloud-break sound with animation 2 for 50 frames.
    /// </summary>
    public void clearCarnivous()
    {
		Debug.Log("hhhhhhh");
        Enemy enemy = getEnemy();
        Carnivous carnivous = null;
        if (enemy != null && enemy.isIce())
        {
            Ice ice = (Ice)enemy;
            ice.setOnBreakIce();
        }
        carnivous = (Carnivous)getEnemy();
        m_enemy = null;
        if (carnivous != null)
        {
            carnivous.setDead();
        }	
        modifier = -1;
        AudioClipManager.instance._destroycloud();
        anim = BubbleBoard.getInstance().getAnimationByID(2);
        anim.SetActive(true);
        MAnimation ranim = anim.GetComponent<MAnimation>();
        ranim.setInUsed(true);
        ranim.setRebind();
        ranim.setLifeTime(50);
        anim.transform.parent = _transform;
        anim.transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Modifier 5 is the value isRootDestroyed looks for; setAsCarnivousBranch stores the same
    /// value.
    /// </summary>
    public void clearRoot()
    {
        modifier = 5;
    }
    /// <summary>
    /// True only when the modifier is 5 and the carnivorous enemy is a root. That enemy is found
    /// either directly or inside an ice enemy's m_enemy.
    /// </summary>
    public bool isRootDestroyed()
    {
        if (modifier == 5)
        {
            Enemy enemy = getEnemy();
            Carnivous carnivous = null;
            if (enemy != null && enemy.isIce())
            {
                Ice ice = (Ice)enemy;
                carnivous = (Carnivous)ice.m_enemy;
            }
            else
            {
                carnivous = (Carnivous)getEnemy();
            }
            if (carnivous != null && carnivous.isRoot())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Besides hiding the ball now, the flag makes PULLUPDOWN and CHECKING hide it again on every
    /// frame they run.
    /// </summary>
    public void setAsCarnivousDummy()
    {
        isCarnivousDummy = true;
        setDummy(false);
    }
    public void setAsCarnivousBranch()
    {
        modifier = 5;
    }
}
