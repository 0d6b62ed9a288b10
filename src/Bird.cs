/*
 * Drives a bird enemy that sits on a hook bubble and, when killed, plays a timed explosion
 * sequence. Update hides the avatar above y 5, keeps a STATIC bird on its hook, and steps a MOVETO
 * bird to its target before marking it DEAD. setOnDead hides the hook, raises the board's target
 * count and starts the Explosion coroutine. The coroutine throws the dummy bubbles held in
 * dummylist off as falling bodies, flies the icon to the light-on target and fades it out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Bird : Enemy
{
    public enum BIRDSTATE
    {
        FLY,
        STATIC,
        DEAD,
        MOVETO
    }

    public GameObject _light;

    public SpriteRenderer icon;

    public BIRDSTATE state = BIRDSTATE.STATIC;

    /// <summary>
    /// Same stepping as Bat.moveTo but with a fixed step of 6/40 = 0.15 units per frame. moveTime =
    /// round(d/0.15), so a target 3 units away takes 20 frames.
    /// </summary>
    public void moveTo(Vector3 pos)
    {
        this.state = Bird.BIRDSTATE.MOVETO;
        UnityEngine.Debug.Log("x = " + pos.x);
        float dx = pos.x - base.transform.localPosition.x;
        float dy = pos.y - base.transform.localPosition.y;
        float distance = 40f * Mathf.Sqrt(dx * dx + dy * dy);
        this.stepx = 6f * (dx / distance);
        this.stepy = 6f * (dy / distance);
        float stepLength = Mathf.Sqrt(this.stepx * this.stepx + this.stepy * this.stepy);
        this.moveTime = (int)Mathf.Round(distance / 40f / stepLength);
        this.STEP = 1f;
        this.x = base.transform.localPosition.x;
        this.y = base.transform.localPosition.y;
        this.m_position = base.transform.localPosition;
    }

    /// <summary>
    /// Clears the hook's broken flag. Update does no movement in FLY, so the bird stays where it
    /// is.
    /// </summary>
    public void setOnFly()
    {
        this.hook.doSetBroken(false);
        this.state = Bird.BIRDSTATE.FLY;
        this.time = 0;
    }

    private void Awake()
    {
        base.gameObject.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1f);
        this.avatar = base.gameObject.transform.Find("Avatar").gameObject;
        this.STEP = 1f;
        this.stepx = 0.08f;
        this.stepy = 0f;
        this.m_angle = 0f;
        this.dir = new Vector2(0.01f, 0f);
        this.setType(Enemy.ENEMYTYPE.BIRD);
    }

    /// <summary>
    /// Records the hook and its position; unlike Bat.setHook, it leaves the state unchanged.
    /// </summary>
    public void setHook(Bubble abubble)
    {
        this.hook = abubble;
        this.hookPos = this.hook.transform.localPosition;
        this.x = this.hookPos.x;
        this.y = this.hookPos.y;
        this.m_position = this.hookPos;
    }

    public void doRotate(float angle)
    {
        base.transform.RotateAround(Vector3.zero, Util.getInstance().getNormal1(), angle);
    }

    public override void onLavaHit(List<Bubble> lst)
    {
    }

    /// <summary>
    /// Adds each dummy bubble not already in lst and marks it not alive. Bubbles already present
    /// keep their alive state.
    /// </summary>
    public void addDummyToHotList(List<Bubble> lst)
    {
        int count = this.dummylist.Count;
        for (int i = count - 1; i >= 0; i--)
        {
            Bubble item = this.dummylist[i];
            if (!lst.Contains(item))
            {
                lst.Add(item);
                item.setAlive(false);
            }
        }
    }

    public override void setEnemy(Enemy en)
    {
    }

    public bool isOnDead()
    {
        return this.state == Bird.BIRDSTATE.DEAD;
    }

    /// <summary>
    /// Does nothing without a hook, so a second call is ignored. The DEAD check lets Explosion
    /// start only for a bird not already dead, and the quest counter is lowered by 9.
    /// </summary>
    public void setOnDead()
    {
        this.time = 0;
        if (this.hook != null)
        {
            this.hook.gameObject.SetActive(false);
            this.hook = null;
            BubbleBoard.getInstance().IncreaseTargetCount();
            if (this.state != Bird.BIRDSTATE.DEAD)
            {
                this.state = Bird.BIRDSTATE.DEAD;
                StartCoroutine(Explosion());
            }
            if (InGameQuestCounter.instance != null)
            {
                InGameQuestCounter.instance.UpdateBubbleCount(-9);
            }
        }
    }
    /// <summary>
    /// Runs about 1.9 s of waits plus a fade. It borrows pooled animation 13 as a child effect and
    /// hands it back at the end.
    /// </summary>
    IEnumerator Explosion()
    {
        BubbleBoard board = BubbleBoard.getInstance();

        yield return new WaitForSeconds(0.2f);

        GameObject explosion = board.getAnimationByID(13);
        explosion.transform.parent = transform;
        explosion.transform.position = transform.position;
        explosion.transform.localScale = Vector3.one;
        explosion.SetActive(true);
        MAnimation explosionAnim = explosion.GetComponent<MAnimation>();
        explosionAnim.setInUsed(true);
        explosionAnim.setRebind();


        yield return new WaitForSeconds(0.4f);

        if (_light != null)
            _light.SetActive(false);
        avatar.SetActive(false);
        icon.enabled = true;

        // Expects at least seven dummies. Counting down from index 6 keeps the lower indices valid
        // while each dummy is removed from dummylist. Each dummy is revived as a dummy, taken off
        // the board and dropped with a random impulse (x from -200 to 199, y from 40 to 199, since
        // the int Random.Range excludes its max) before being marked dead.
        for (int i = 6; i >= 0; i--)
        {
            Bubble dummy = dummylist[i];

            dummy.gameObject.SetActive(true);
            dummy.setAlive(true);
            dummy.setDummy(true);

            dummylist.Remove(dummy);
            board.removeABubble(dummy);
            BubbleBoard.getInstance().ActiveDropRigidbody(dummy.gameObject, new Vector2(UnityEngine.Random.Range(-200, 200), UnityEngine.Random.Range(40, 200)));
            dummy.doSetAlive(false);
        }

        yield return new WaitForSeconds(0.4f);

        // The raised sorting order keeps the icon above the board while it shrinks to 0.45 and
        // flies to LightOnTarget over 0.4 s.
        icon.sortingOrder = 112;
        transform.DOScale(new Vector3(0.45f, 0.45f, 1f), 0.4f);
        transform.DOMove(GameManager.getInstance().LightOnTarget.transform.position, 0.4f);

        yield return new WaitForSeconds(0.4f);

        GameManager.getInstance().TurnOnLightOnTarget();
        GameManager.getInstance().setTargetText(BubbleBoard.getInstance().getTargetCount());

        yield return new WaitForSeconds(0.5f);

        // Fades by 0.1 alpha per frame, so it takes about ten frames from full opacity.
        float alpha = icon.color.a;
        while (icon.color.a > 0)
        {
            alpha -= 0.1f;
            icon.color = new Color(1f, 1f, 1f, alpha);
            yield return null;
        }

        gameObject.SetActive(false);

        explosion.transform.parent = null;
        explosion.SetActive(false);
        explosionAnim.setInUsed(false);
        explosionAnim.setRebind();
    }

    /// <summary>
    /// Avatar visibility is recomputed every frame, and a DEAD bird is never shown again.
    /// </summary>
    private void Update()
    {
        this.time++;
        if (base.transform.localPosition.y > 5f)
        {
            if (this.avatar != null)
            {
                this.avatar.SetActive(false);
            }
        }
        else if (this.avatar != null && this.state != Bird.BIRDSTATE.DEAD)
        {
            this.avatar.SetActive(true);
        }
        switch (state)
        {
            case Bird.BIRDSTATE.STATIC:
                {
                    // Follows the hook's x and y but keeps the bird's own z.
                    if (this.hook != null)
                    {
                        float hookX = this.hook.transform.localPosition.x;
                        float hookY = this.hook.transform.localPosition.y;
                        this.m_position.Set(hookX, hookY, this.z);
                        base.transform.localPosition = this.m_position;
                    }
                    break;
                }
            case Bird.BIRDSTATE.FLY:
                break;
            case Bird.BIRDSTATE.MOVETO:
                {
                    this.moveTime--;
                    this.x += this.STEP * this.stepx;
                    this.y += this.STEP * this.stepy;
                    if (this.moveTime <= 0)
                    {
                        this.state = Bird.BIRDSTATE.DEAD;
                        base.gameObject.SetActive(false);
                    }
                    this.m_position.Set(this.x, this.y, this.z);
                    base.transform.localPosition = this.m_position;
                    break;
                }
        }
    }
}
