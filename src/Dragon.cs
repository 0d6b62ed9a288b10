/*
 * Runs an enemy that clings to a hook bubble and, each time it is activated, breaks free, fires a
 * bullet and flies to another bubble, carrying the hook with it. Update drives a per-frame state
 * machine: STATIC follows the hook, FLY steps toward a target and attaches the hook next to it,
 * IDLE waits and retries when no target is found, and MOVETO flies off before the object is
 * deactivated. setFlyIdle starts each activation with LeanTween delays and costs one of three
 * health points; at zero the dragon leaves. The static active flag and BubbleBoard's set of flying
 * dragon bubbles mark a flight in progress, and a separate DOTween jump path ends in
 * OnFlyCompleted.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;

public class Dragon : Enemy {
	private SkeletonAnimation skeleton;
	public enum DRAGONSTATE {FLY = 0, STATIC = 1, EGG = 2, IDLE = 3, DEAD = 4, MOVETO = 5, NONE = 6};
	public Bubble nextBubbleToHook;
	public DRAGONSTATE state = DRAGONSTATE.STATIC;
	public static int active = 0;
	private Vector3 nextpos = Vector3.zero;
	public Enemy m_enemy;

	private GameObject flyanim;
	private GameObject breakanim;
	private GameObject egg;
    private GameObject ball;

	public int reflyTime;
    public int ID;
    private int health = 3;
    private bool onFlying;
	private float flyScale = 0.8f;

	void Awake()
	{
		// The Sleep, Flying, Breaking and Egg children must all exist; Sleep becomes the avatar.
		gameObject.transform.localScale = new Vector3 (GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1f);
		avatar = gameObject.transform.Find ("Sleep").gameObject;
		flyanim = gameObject.transform.Find ("Flying").gameObject;
		breakanim =gameObject.transform.Find ("Breaking").gameObject;
		egg =gameObject.transform.Find ("Egg").gameObject;
		STEP = 1.0f;
		stepx = 0.08f;
		stepy = 0f;
		m_angle = 0;
		dir = new Vector2 (0.01f, 0);
		setType (ENEMYTYPE.DRAGON);
	}

	public override void setEnemy (Enemy aenemy)
	{
		m_enemy = aenemy;
		if (m_enemy != null && m_enemy.isTopStar) {
			((TopStar)m_enemy).setVisible (false);
		}
	}

	public Enemy getEnemy()
	{
		return m_enemy;
	}

	public void clearEnemy()
	{
		Enemy enemy = getEnemy ();
		if (enemy != null && enemy.isTopStar) {
			TopStar topStar = (TopStar)enemy;
            topStar.setOnDead();
		}
		m_enemy = null;
	}
		    
	public void setHook(Bubble abubble)
	{
        hook = abubble;
		// This must run before Update or OnFlyCompleted, which use hook and skeleton.
		hookPos = hook.transform.localPosition;
		x = hookPos.x;
		y = hookPos.y;
		skeleton = avatar.transform.GetComponent <SkeletonAnimation> ();
		state = DRAGONSTATE.STATIC;
		m_position = hookPos;
		Enemy hookEnemy = hook.getEnemy ();
		// Takes over a top-star enemy on the hook so that clearEnemy can later finish it.
		if (hookEnemy != null && hook.isTopstar()) {
			m_enemy = hookEnemy;
		}
	}

	public void flyToNextBubble()
	{
		Bubble abubble = BubbleBoard.getInstance ().findBestDragonNextHook();
		// Only a target other than the current one is accepted, and the chosen bubble stays
		// flagged isNextDragonHook until the hook is attached.
		if (abubble != null && abubble != nextBubbleToHook) {
			nextBubbleToHook = abubble;
			nextBubbleToHook.isNextDragonHook = true;
            hookPos = BubbleBoard.getInstance().getBestPositionNextTo(nextBubbleToHook);
            // dumyVector signals that there is no free position next to the target; the dragon
            // then idles, and IDLE retries once reflyTime runs down.
            if (!hookPos.Equals(Util.getInstance().dumyVector))
            {
                setFlyTo(hookPos);
            }
            else
            {
                reflyTime = 10;
                state = DRAGONSTATE.IDLE;
            }
		}
		else
		{
			reflyTime = 10;
			state = DRAGONSTATE.IDLE;
		}
	}
	public void setVisible(bool ison)
	{
		avatar.SetActive (ison);
	}

	public void doRotate(float angle)
	{
		transform.RotateAround (Vector3.zero, Util.getInstance ().getNormal1 (), angle);
	}

	public override void onLavaHit(List<Bubble> lst)
	{
	}

	public void setOnDead()
	{
		if (hook != null && hook.isTopstar()) {
            clearEnemy();
        }
		flyanim.SetActive (true);
		avatar.SetActive (false);
		egg.SetActive (false);
		breakanim.SetActive (false);
		state = DRAGONSTATE.MOVETO;
		time = 0;
		if (hook != null) {
			hook.setOnBatFly(false);
			hook = null;
		}
		// A negative x scale is the one setFlyTo uses for rightward flight.
		flyanim.transform.localScale = new Vector3 (-flyScale, flyScale, 1);
		moveTo (new Vector3 (10, 0, 0)); //to right
	}    

	public void setStatic()
	{
		state = DRAGONSTATE.STATIC;
		time = 0;
	}

	public void setFlyTo(Vector3 apos)
	{
		nextpos = apos;
		state = DRAGONSTATE.FLY;
		time = 0;
		float dx = nextpos.x - transform.localPosition.x;
		float dy = nextpos.y - transform.localPosition.y;
		float dl = Mathf.Sqrt (dx * dx + dy * dy);

		if (dx > 0) {
			flyanim.transform.localScale = new Vector3 (-flyScale, flyScale, 1);
		} else {
			flyanim.transform.localScale = new Vector3 (flyScale, flyScale, 1);
		}

		if (dl> 0.3) {
			// Each step has length 1/30, so the flight takes about 30 frames per unit; a distance
			// of 1.5 gives a moveTime of 45. A target within 0.3 is snapped to with no steps, so
			// the next FLY frame finishes the flight.
			stepx = dx / (dl * 30f);
			stepy = dy / (dl * 30f);
			float move_dl = Mathf.Sqrt(stepx * stepx + stepy * stepy);
			if (move_dl> 0.01f) {
				moveTime = (int)Mathf.Round (dl / move_dl);
				STEP = 1.0f;
				x = transform.localPosition.x;
				y = transform.localPosition.y;
                AudioClipManager.instance._batbubble();
            }
			else {
				STEP = 0f;
				stepx = 0;
				stepy = 0;	
				moveTime = 0;
				x = nextpos.x;
				y = nextpos.y;
			}
		} else {
			STEP = 0f;
			stepx = 0;
			stepy = 0;	
			moveTime = 0;
			x = nextpos.x;
			y = nextpos.y;
		}
		m_position.Set (x, y, z);
	}

	public void setOnFly()
	{
	}

	public void setDead()
	{
		state = DRAGONSTATE.DEAD;
	}

	public bool isOnFly()
	{
		return state == DRAGONSTATE.FLY;
	}

	public bool isOnDead()
	{
		return (state == DRAGONSTATE.DEAD);
	}

	public void moveTo(Vector3 pos)
	{
		state = DRAGONSTATE.MOVETO;
		float dx = pos.x - transform.localPosition.x;
		float dy = pos.y - transform.localPosition.y;
		// The factor of 200 cancels out: each step has length 0.03, so a 10-unit trip takes
		// round(10/0.03) = 333 frames.
		float dl = 200f*Mathf.Sqrt (dx * dx + dy * dy);
		stepx = 6 * (dx / dl);
		stepy = 6 * (dy / dl);
		float move_dl = Mathf.Sqrt (stepx * stepx + stepy * stepy);
		moveTime = (int)Mathf.Round ((dl/200f) / (move_dl));
		STEP = 1.0f;
		x = transform.localPosition.x;
		y = transform.localPosition.y;
		m_position = transform.localPosition;
        AudioClipManager.instance._batbubble();
    }

	// Update is called once per frame
	void Update () {
		time++;
	    switch (state) {
	    case DRAGONSTATE.STATIC:
	    {
            if (hook != null)
            {
                hook.setBallInvisible();
            }
		    float py = hook.transform.localPosition.y;
		    float oldy = transform.localPosition.y;
		    transform.localPosition = hook.transform.localPosition;
		    // Visibility is re-evaluated only when the hook has moved vertically; the dragon is
		    // shown while the hook's y is between -2 and 6.
		    if (py != oldy) {
			    transform.localPosition = hook.transform.localPosition;
			if (py < 6f && py > -2f) {
				setVisible (true);
			} else {
				setVisible (false);
			}
		    }
	    }
		    break;
	    case DRAGONSTATE.FLY:
            moveTime--;
            x += STEP * stepx;
            y += STEP * stepy;
            m_position.Set(x, y, z);
            transform.localPosition = m_position;
            // Arrival is checked only while a hook is being carried.
            if (hook != null)
            {
                hook.transform.localPosition = transform.localPosition;
                if (moveTime <= 0)
                {
                    if (nextBubbleToHook != null && nextBubbleToHook.getAlive() && !nextBubbleToHook.getKilled())
                    {
                        hookPos = BubbleBoard.getInstance().getBestPositionNextTo(nextBubbleToHook);
                        if (hookPos != Util.getInstance().dumyVector)
                        {
                            // The hook is attached only within 1.1 bubble radii of the target;
                            // farther away, the dragon re-aims at the freshly computed free
                            // position.
                            if (Vector3.Distance(nextBubbleToHook.transform.localPosition, hook.transform.localPosition) < GameManager.BUBBLE_RADIUS * 1.1f)
                            {
                                BubbleBoard.getInstance().addBubbleNextTo(hook, nextBubbleToHook);
                            }
                            else
                            {
                                setFlyTo(hookPos);
                                break;
                            }
                        }
                        else
                        {
                            flyToNextBubble();
                            break;
                        }
                    }
                    else
                    {
                        flyToNextBubble();
                        break;
                    }

                    // On landing, clears the flight flag, removes the hook from the flying set and
                    // spreads ice bubbles once no dragon is still flying, then restores the hook
                    // as a live, visible board bubble.
                    active = 0;
					BubbleBoard.getInstance().RemoveFlyingDragonBubble(hook);
					if (!BubbleBoard.getInstance ().hasFlyingDragonBubble ()) {
						BubbleBoard.getInstance ().doSpreadIceBubble ();
					}
					state = DRAGONSTATE.STATIC;
					transform.localPosition = hook.transform.localPosition;
					hook.gameObject.SetActive (true);
					hook.doSetSpriteOrder(10);
					hook.setAlive (true);
					hook.setOnBatFly (false);
					hook.setKilled (false);
					flyanim.SetActive (false);
					avatar.SetActive (true);
					egg.SetActive (false);
					if (nextBubbleToHook != null)
					{
						nextBubbleToHook.isNextDragonHook = false;
						nextBubbleToHook = null;
					}
				}
			}
			break;
		case DRAGONSTATE.MOVETO:
			moveTime--;
			x += STEP * stepx;
			y += STEP * stepy;
			if (moveTime <= 0) {
				state = DRAGONSTATE.DEAD;
				gameObject.SetActive(false);
			}
			transform.localPosition = new Vector3 (x, y, z);
			break;
		case DRAGONSTATE.DEAD:
			break;
		case DRAGONSTATE.IDLE:
                if (hook != null)
                {
				    hook.transform.localPosition = transform.localPosition;
    				hook.gameObject.SetActive (false);
                }
                    // While idle, the hook bubble is hidden and pinned to the dragon; clearing the
                    // whole board sends the dragon away.
                    if (BubbleBoard.getInstance().isClearAll)
                    {
                        setOnDead();
                        break;
                    }
                    if (reflyTime > 0)
				{
					reflyTime--;
				}
				// With reflyTime 10, the retry comes after nine frames, and a failed retry sets it
				// back to 10.
				if (reflyTime == 1) {
					flyToNextBubble ();
				}
				break;
		}
    }

	public bool isOnIdle()
	{
		return state == DRAGONSTATE.IDLE;
	}

	public void setFlyIdle()
	{
		// Registration happens before the STATIC check, so a call made in another state still
		// marks a flight and clears the top star.
		active = 1;
		BubbleBoard.getInstance ().AddFlyingDragonBubble (hook);
		if (hook.isTopstar ()) {
			clearEnemy ();
		}
		if (state != DRAGONSTATE.STATIC) {
			return;
		}
		y = transform.localPosition.y;
		x = transform.localPosition.x;
		stepy = 0;
		STEP = 1.0f;
		stepx = -0.02f;
		transform.tag = "BatIdle";
		if (hook != null) {
			hook.setOnBatFly (true);
		}
		if (health == 3) {
			breakanim.SetActive (true);
		}
		egg.SetActive (false);

		// Only the first activation (health 3) shows the breaking animation and waits 0.5 s before
		// flying.
		float idleDelay = health == 3 ? 0.5f : 0f;

        float bulletDelay = BubbleBoard.getInstance().dragonTime / 60f;
        // waitCheckTime covers the idle delay, the bullet delay of dragonTime/60 seconds and the
        // one-second follow-up.
        BubbleBoard.getInstance().waitCheckTime = idleDelay + bulletDelay + 1f;

		LeanTween.delayedCall (idleDelay, () => {
			flyanim.SetActive(true);
			avatar.SetActive(false);
			egg.SetActive(false);

			state = DRAGONSTATE.IDLE;
			time = 0;

			Vector3 transitionPosition = gameObject.transform.position + new Vector3(-0.1f, 0, 0);

            LeanTween.delayedCall( bulletDelay, ()=>{

                BubbleBoard.getInstance().fireDragonBulletAt(transform.position);

                // Three activations use up the health; on the last one the dragon moves 10 right
                // and 2 down over one second, then leaves through setOnDead.
                health--;
                if (health <= 0) {
                    active = 0;
                    transitionPosition = gameObject.transform.position + new Vector3 (10,-2,0);
                    flyanim.transform.localScale = new Vector3 (-flyScale, flyScale, 1);
                    LeanTween.moveLocal(gameObject, transitionPosition, 1.0f).setOnComplete(()=>{

                        BubbleBoard.getInstance ().RemoveFlyingDragonBubble (hook);
                        setOnDead ();

                    });
                }

                LeanTween.delayedCall( 1.0f, ()=>{							

                    // A surviving dragon looks for its next bubble one second after firing.
                    if (health > 0) {
                        flyToNextBubble ();
                    }

                });


            });


		});
	}

	public void flyToAnotherPos()
	{
	}

    void OnEnable()
    {
        // Kills leftover tweens and clears onFlying so a reused object can jump again.
        transform.DOKill(false);
        onFlying = false;
    }


    public void SetBatFlyTo(Vector3 position, float time, float flyPower, Ease ease)
	{

        // New requests are ignored while a jump is already under way.
        if (onFlying)
            return;
        
        onFlying = true;
        transform.DOLocalJump(position, flyPower, 1, time, false).SetEase(ease).OnComplete(OnFlyCompleted);
	}

	public void OnFlyCompleted(){

        // Keeps chasing the hook until its position equals the hook's; each leg takes distance/5
        // times a random 3 to 4, at least 0.5 s, so a distance of 1 with a factor of 3.5 gives 0.7
        // s.
        if (hook != null && transform.localPosition != hook.transform.localPosition)
        {
            float speed = 5.0f;
            float timeToUse = UnityEngine.Random.Range(3.0f, 4.0f);
            float travelTime = Vector3.Distance(transform.localPosition, hook.transform.localPosition) / speed;
            float resultTime = travelTime * timeToUse;

            if (resultTime < 0.5f)
                resultTime = 0.5f; // 0.5 seconds minimum

            transform.DOLocalMove(hook.transform.localPosition, resultTime).SetEase(Ease.InOutQuad).OnComplete(OnFlyCompleted);
            return;
        }

        onFlying = false;

		switch (state) {
		case DRAGONSTATE.FLY:

			state = DRAGONSTATE.STATIC;

			if (ball != null) {
				ball.GetComponent<MSprite> ().setInUsed(false);
				ball.SetActive (false);
				ball = null;
			}

            hook.setAlive (true);
			// skeleton is set in setHook.
			skeleton.AnimationName = "dung im";
			transform.localPosition = hook.transform.localPosition;
			break;
		// A finished exit deactivates the object, as MOVETO does in Update.
		case DRAGONSTATE.MOVETO:
			state = DRAGONSTATE.DEAD;
			gameObject.SetActive(false);
			break;
		}
	}
}
