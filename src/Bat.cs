/*
 * Drives a bat enemy that carries its hooked bubble around the board, using a state machine that
 * runs once per frame. Update advances STATIC, FLY, MOVETO and IDLE by stepping x and y by hand.
 * setFlyTo and moveTo work out the step sizes and frame counts. setHook must run first because it
 * fetches the skeleton those methods use. While flying, the bat drags its hook bubble along; on
 * arrival next to nextBubbleToHook it attaches that bubble to the board and goes STATIC, and if no
 * target or slot is found it idles and retries through flyToNextBubble. A separate DOTween path
 * (SetBatFlyTo, OnFlyCompleted) makes the bat jump and then chase its hook, guarded by onFlying.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Bat : Enemy
{
    /// <summary>
    /// STATIC sits on the hook bubble. FLY steps toward a target slot while dragging the hook. IDLE
    /// drifts while waiting to retry. MOVETO heads off the board and ends in DEAD, which also
    /// deactivates the object.
    /// </summary>
    public enum BATSTATE
    {
        FLY,
        STATIC,
        IDLE,
        DEAD,
        MOVETO,
        NONE
    }

    /// <summary>
    /// Bubble the bat is heading for. flyToNextBubble marks it with isNextBatHook, and landing in
    /// FLY clears both the flag and this field.
    /// </summary>
    public Bubble nextBubbleToHook;

    private Spine.Unity.SkeletonAnimation skeleton;

    private GameObject ball;

    /// <summary>
    /// Set while a SetBatFlyTo tween chain runs, so a second call is ignored. It is cleared in
    /// OnFlyCompleted once the bat sits on its hook, and again in OnEnable.
    /// </summary>
    private bool onFlying = false;

    /// <summary>
    /// Enemy carried by the bat. A TopStar carried here is hidden by setEnemy and killed by
    /// clearEnemy.
    /// </summary>
    public Enemy m_enemy;

    /// <summary>
    /// Frame countdown used only in IDLE. It is set to 10 when no target is found, and
    /// flyToNextBubble is retried when it reaches 1.
    /// </summary>
    public int reflyTime;

    public BATSTATE state = BATSTATE.STATIC;

    /// <summary>
    /// Target passed to setFlyTo. FLY movement itself uses stepx, stepy and moveTime, not this
    /// value.
    /// </summary>
    private Vector3 nextpos = Vector3.zero;

    /// <summary>
    /// Sets up a straight MOVETO run at a fixed 0.03 units per frame. The 200f cancels out: stepx
    /// and stepy equal 6*dx/(200*d), so each step is 6/200 = 0.03 long, and moveTime =
    /// round(d/0.03). Example: a target 3 units away gives 100 frames of 0.03-unit steps, after
    /// which Update marks the bat DEAD and deactivates it.
    /// </summary>
    public void moveTo(Vector3 pos)
    {
        this.state = Bat.BATSTATE.MOVETO;
        float dx = pos.x - base.transform.localPosition.x;
        float dy = pos.y - base.transform.localPosition.y;
        float distance = 200f * Mathf.Sqrt(dx * dx + dy * dy);
        this.stepx = 6f * (dx / distance);
        this.stepy = 6f * (dy / distance);
        float stepLength = Mathf.Sqrt(this.stepx * this.stepx + this.stepy * this.stepy);
        this.moveTime = (int)Mathf.Round(distance / 200f / stepLength);
        this.STEP = 1f;
        this.x = base.transform.localPosition.x;
        this.y = base.transform.localPosition.y;
        this.skeleton.AnimationName = "bay ra ngoai";
        // Sorting order 30 draws the bat over the board while it leaves.
        this.skeleton.GetComponent<MeshRenderer>().sortingOrder = 30;
        this.m_position = base.transform.localPosition;
        AudioClipManager.instance._batbubble();
    }

    public bool isOnIdle()
    {
        return this.state == Bat.BATSTATE.IDLE;
    }

    /// <summary>
    /// Only a STATIC bat can switch to IDLE. The hook is flagged as flying and its sprite order is
    /// set below the bat's 31. stepy of -0.02 makes IDLE drift the bat and its hook down by 0.02
    /// per frame. flyToNextBubble runs at once and may replace IDLE with FLY straight away.
    /// </summary>
    public void setFlyIdle()
    {
        if (this.state != Bat.BATSTATE.STATIC)
        {
            return;
        }
        this.y = base.transform.localPosition.y;
        this.x = base.transform.localPosition.x;
        this.stepy = -0.02f;
        this.STEP = 1f;
        this.stepx = 0f;
        this.state = Bat.BATSTATE.IDLE;
        base.transform.tag = "BatIdle";
        if (this.hook != null)
        {
            this.hook.setOnBatFly(true);
        }
        this.time = 0;
        this.skeleton.GetComponent<MeshRenderer>().sortingOrder = 31;
        this.hook.doSetSpriteOrder(30);
        this.flyToNextBubble();
    }

    public void flyToAnotherPos()
    {
    }

    /// <summary>
    /// When the object is reactivated, this kills leftover tweens on the transform and clears
    /// onFlying; otherwise SetBatFlyTo would stay locked out.
    /// </summary>
    private void OnEnable()
    {
        this.transform.DOKill(false);
        this.onFlying = false;
    }

    /// <summary>
    /// Jumps the bat once along an arc of height flyPower to position, taking time seconds. Calls
    /// made while a flight is still running are dropped.
    /// </summary>
    public void SetBatFlyTo(Vector3 position, float time, float flyPower, Ease ease)
    {
        if (this.onFlying)
        {
            return;
        }
        this.onFlying = true;
        this.transform.DOLocalJump(position, flyPower, 1, time, false).SetEase(ease).OnComplete(delegate
        {
            this.OnFlyCompleted();
        });
    }

    /// <summary>
    /// Runs when a tween ends. If the bat is not yet on its hook, it tweens to the hook's current
    /// position and calls itself again, since the hook may have moved meanwhile. The duration is
    /// distance/5 times a random 3 to 4, at least 0.5 s; for example, 1 unit away with factor 3.5
    /// gives 0.2*3.5 = 0.7 s. Once on the hook, a FLY bat lands as STATIC and releases its ball,
    /// and a MOVETO bat becomes DEAD and is deactivated.
    /// </summary>
    public void OnFlyCompleted()
    {
        if (this.hook != null && this.transform.localPosition != this.hook.transform.localPosition)
        {
            float speed = 5f;
            float timeFactor = UnityEngine.Random.Range(3f, 4f);
            float travelTime = Vector3.Distance(this.transform.localPosition, this.hook.transform.localPosition) / speed;
            float duration = travelTime * timeFactor;
            if (duration < 0.5f)
            {
                duration = 0.5f;
            }
            this.transform.DOLocalMove(this.hook.transform.localPosition, duration, false).SetEase(Ease.InOutQuad).OnComplete(delegate
            {
                this.OnFlyCompleted();
            });
            return;
        }
        this.onFlying = false;
        switch (this.state)
        {
            case Bat.BATSTATE.FLY:
            {
                this.state = Bat.BATSTATE.STATIC;
                if (this.ball != null)
                {
                    // Returns the carried ball to its pool before dropping the reference.
                    this.ball.GetComponent<MSprite>().setInUsed(false);
                    this.ball.SetActive(false);
                    this.ball = null;
                }
                this.hook.setAlive(true);
                this.skeleton.AnimationName = "dung im";
                this.transform.localPosition = this.hook.transform.localPosition;
                break;
            }
            case Bat.BATSTATE.MOVETO:
            {
                this.state = Bat.BATSTATE.DEAD;
                base.gameObject.SetActive(false);
                break;
            }
        }
    }

    /// <summary>
    /// Requires a child named Avatar. The sideways stepx set here is overwritten by setFlyTo,
    /// moveTo or setFlyIdle.
    /// </summary>
    private void Awake()
    {
        base.gameObject.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1f);
        this.avatar = base.gameObject.transform.Find("Avatar").gameObject;
        this.STEP = 1f;
        this.stepx = 0.08f;
        this.stepy = 0f;
        this.m_angle = 0f;
        this.dir = new Vector2(0.01f, 0f);
        this.setType(Enemy.ENEMYTYPE.BAT);
    }

    public override void setEnemy(Enemy aenemy)
    {
        this.m_enemy = aenemy;
        if (this.m_enemy != null && this.m_enemy.isTopStar)
        {
            TopStar topStar = (TopStar)this.m_enemy;
            topStar.setVisible(false);
        }
    }

    public Enemy getEnemy()
    {
        return this.m_enemy;
    }

    public void clearEnemy()
    {
        Enemy enemy = this.getEnemy();
        if (enemy != null && enemy.isTopStar)
        {
            TopStar topStar = (TopStar)enemy;
            topStar.setOnDead();
        }
        this.m_enemy = null;
    }

    /// <summary>
    /// Must be called before moveTo, setFlyTo or setFlyIdle, which use the skeleton fetched here.
    /// Puts the bat in STATIC at the hook's position.
    /// </summary>
    public void setHook(Bubble abubble)
    {
        this.hook = abubble;
        this.hookPos = this.hook.transform.localPosition;
        this.x = this.hookPos.x;
        this.y = this.hookPos.y;
        this.skeleton = this.avatar.transform.GetComponent<Spine.Unity.SkeletonAnimation>();
        this.state = Bat.BATSTATE.STATIC;
        this.m_position = this.hookPos;
    }

    /// <summary>
    /// Asks the board for the best next hook bubble. A different bubble with a valid slot (not
    /// Util's dumyVector) starts a FLY toward that slot. The same bubble, no bubble, or no slot
    /// puts the bat in IDLE with reflyTime 10, so Update retries later.
    /// </summary>
    public void flyToNextBubble()
    {

        Bubble bubble = BubbleBoard.getInstance().findBestNextHook();
        if (bubble != null && bubble != this.nextBubbleToHook)
        {
            this.nextBubbleToHook = bubble;
            this.nextBubbleToHook.isNextBatHook = true;
            this.hookPos = BubbleBoard.getInstance().getBestPositionNextTo(this.nextBubbleToHook);
            if (!this.hookPos.Equals(Util.getInstance().dumyVector))
            {
                this.setFlyTo(this.hookPos);
            }
            else
            {
                this.reflyTime = 10;
                this.state = Bat.BATSTATE.IDLE;
            }
        }
        else
        {
            this.reflyTime = 10;
            this.state = Bat.BATSTATE.IDLE;
        }
    }

    public void setVisible(bool ison)
    {
        this.avatar.SetActive(ison);
    }

    /// <summary>
    /// Rotates around the world origin about the getNormal1 axis, so the bat's position moves as
    /// well as its facing.
    /// </summary>
    public void doRotate(float angle)
    {
        base.transform.RotateAround(Vector3.zero, Util.getInstance().getNormal1(), angle);
    }

    public override void onLavaHit(List<Bubble> lst)
    {
    }

    /// <summary>
    /// Releases the hook and sends the bat toward (10,0,0) in local space. moveTo sets MOVETO
    /// again, and the run ends in DEAD.
    /// </summary>
    public void setOnDead()
    {
        this.state = Bat.BATSTATE.MOVETO;
        this.time = 0;
        if (this.hook != null)
        {
            this.hook.setOnBatFly(false);
            this.hook = null;
        }
        this.moveTo(new Vector3(10f, 0f, 0f));
    }

    public void setStatic()
    {
        this.state = Bat.BATSTATE.STATIC;
        this.time = 0;
    }

    /// <summary>
    /// Plans a FLY toward apos at 1/30 unit per frame: stepx and stepy equal dx/(30d) and dy/(30d),
    /// and moveTime = round(d*30). Example: d = 1.5 gives 45 frames. Targets within 0.3 units are
    /// snapped to instead: x and y take the target, the steps and moveTime become 0, and the next
    /// Update arrives at once.
    /// </summary>
    public void setFlyTo(Vector3 apos)
    {
        this.nextpos = apos;
        this.state = Bat.BATSTATE.FLY;
        this.time = 0;
        float dx = this.nextpos.x - base.transform.localPosition.x;
        float dy = this.nextpos.y - base.transform.localPosition.y;
        float distance = Mathf.Sqrt(dx * dx + dy * dy);
        if (distance > 0.3f)
        {
            this.stepx = dx / (distance * 30f);
            this.stepy = dy / (distance * 30f);
            float stepLength = Mathf.Sqrt(this.stepx * this.stepx + this.stepy * this.stepy);
            if (stepLength > 0.01f)
            {
                this.moveTime = (int)Mathf.Round(distance / stepLength);
                this.STEP = 1f;
                this.x = base.transform.localPosition.x;
                this.y = base.transform.localPosition.y;
                this.skeleton.AnimationName = "bay len";
                AudioClipManager.instance._batbubble();
            }
            else
            {
                this.STEP = 0f;
                this.stepx = 0f;
                this.stepy = 0f;
                this.moveTime = 0;
                this.x = this.nextpos.x;
                this.y = this.nextpos.y;
            }
        }
        else
        {
            this.STEP = 0f;
            this.stepx = 0f;
            this.stepy = 0f;
            this.moveTime = 0;
            this.x = this.nextpos.x;
            this.y = this.nextpos.y;
        }
        // Sets m_position only; the transform moves on the next FLY Update.
        this.m_position.Set(this.x, this.y, this.z);
    }

    public void setOnFly()
    {
    }

    public void setDead()
    {
        this.state = Bat.BATSTATE.DEAD;
    }

    public bool isOnFly()
    {
        return this.state == Bat.BATSTATE.FLY;
    }

    public bool isOnDead()
    {
        return this.state == Bat.BATSTATE.DEAD;
    }

    /// <summary>
    /// Movement is counted in frames, so every speed here is per frame and the movement rate
    /// follows the frame rate.
    /// </summary>
    private void Update()
    {
        this.time++;
        switch (this.state)
        {
            case Bat.BATSTATE.STATIC:
                {
                    if (this.hook == null)
                    {
                        Debug.LogException(new Exception("bat-update - hook is null"));
                    }
                    // STATIC rides on the hook: the bat copies the hook's position every frame.
                    // Visibility is rechecked only when the hook's y changed, and the bat is shown
                    // only for y strictly between -2 and 6.
                    float hookY = this.hook.transform.localPosition.y;
                    float oldY = base.transform.localPosition.y;
                    base.transform.localPosition = this.hook.transform.localPosition;
                    if (hookY != oldY)
                    {
                        base.transform.localPosition = this.hook.transform.localPosition;
                        if (hookY < 6f && hookY > -2f)
                        {
                            this.setVisible(true);
                        }
                        else
                        {
                            this.setVisible(false);
                        }
                    }
                    break;
                }
            case Bat.BATSTATE.FLY:
                {
                    this.moveTime--;
                    this.x += this.STEP * this.stepx;
                    this.y += this.STEP * this.stepy;
                    this.m_position.Set(this.x, this.y, this.z);
                    base.transform.localPosition = this.m_position;
                    // Moves the hook bubble with the bat, so the carried bubble travels along.
                    this.hook.transform.localPosition = base.transform.localPosition;
                    // On arrival, a target that is still alive, not killed and has a free slot is
                    // joined only if the bat is within 1.1 bubble radii of it; farther away, the
                    // bat re-aims at the slot's current position and keeps flying. A dead or
                    // slotless target sends it back to flyToNextBubble.
                    if (this.moveTime <= 0)
                    {

                        if (this.nextBubbleToHook != null && this.nextBubbleToHook.getAlive() && !this.nextBubbleToHook.getKilled())
                        {
                            if (BubbleBoard.getInstance() == null)
                            {
                                Debug.LogException(new Exception("bat-update - BubbleBoard.getInstance is null"));
                            }
                            this.hookPos = BubbleBoard.getInstance().getBestPositionNextTo(this.nextBubbleToHook);
                            if (this.hookPos != Util.getInstance().dumyVector)
                            {
                                if (Vector3.Distance(this.nextBubbleToHook.transform.localPosition, this.hook.transform.localPosition) < GameManager.BUBBLE_RADIUS * 1.1f)
                                {
                                    BubbleBoard.getInstance().addBubbleNextTo(this.hook, this.nextBubbleToHook);
                                }
                                else
                                {
                                    this.setFlyTo(this.hookPos);
                                    break;
                                }
                            }
                            else
                            {
                                this.flyToNextBubble();
                                break;
                            }
                        }
                        else
                        {
                            this.flyToNextBubble();
                            break;
                        }
                        // Landing: the bat and hook go back to sorting orders 15 and 10, the hook
                        // is restored as a live bubble and checked for a gear chain, and the
                        // target marker is cleared.
                        this.state = Bat.BATSTATE.STATIC;
                        if (this.skeleton == null)
                        {
                            Debug.LogException(new Exception("bat-update - skeleton is null"));
                        }
                        if (this.skeleton.GetComponent<MeshRenderer>() == null)
                        {
                            Debug.LogException(new Exception("bat-update - skeleton.GetComponent<MeshRenderer>() is null"));
                        }
                        this.skeleton.GetComponent<MeshRenderer>().sortingOrder = 15;
                        base.transform.localPosition = this.hook.transform.localPosition;
                        this.hook.doSetSpriteOrder(10);
                        this.hook.setAlive(true);
                        this.hook.setOnBatFly(false);
                        this.hook.setKilled(false);

                        BubbleBoard.getInstance().checkABubbleInGearChain(this.hook);
                        if (this.nextBubbleToHook != null)
                        {
                            this.nextBubbleToHook.isNextBatHook = false;
                            this.nextBubbleToHook = null;
                        }
                        this.skeleton.AnimationName = "dung im";


                    }
                    break;
                }
            case Bat.BATSTATE.MOVETO:
                {
                    // MOVETO still applies the position on its last frame before deactivating, so
                    // the bat ends within one step of the target.
                    this.moveTime--;
                    this.x += this.STEP * this.stepx;
                    this.y += this.STEP * this.stepy;
                    if (this.moveTime <= 0)
                    {
                        this.state = Bat.BATSTATE.DEAD;
                        base.gameObject.SetActive(false);
                    }
                    base.transform.localPosition = new Vector3(this.x, this.y, this.z);
                    break;
                }
            // IDLE drifts by stepx and stepy and carries the hook. reflyTime goes from 10 to 1 in
            // nine frames, then flyToNextBubble retries; if that fails again, it resets to 10. A
            // cleared board sends the bat away instead.
            case Bat.BATSTATE.IDLE:
                this.x += this.STEP * this.stepx;
                this.y += this.STEP * this.stepy;
                base.transform.localPosition = new Vector3(this.x, this.y, this.z);
                this.hook.transform.localPosition = base.transform.localPosition;
                if (BubbleBoard.getInstance().isClearAll)
                {
                    this.setOnDead();
                    break;
                }
                if (this.reflyTime > 0)
                {
                    this.reflyTime--;
                }
                if (this.reflyTime == 1)
                {
                    this.flyToNextBubble();
                }
                break;
        }
    }
}
