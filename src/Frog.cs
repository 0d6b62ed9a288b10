/*
 * Drives a frog enemy that sits on a hook bubble and holds three dummy bubbles. Update runs a
 * state machine: STATIC follows the hook and offsets the avatar, light and shield according to
 * whether the hook is being hit; FLY returns to STATIC after 400 frames; MOVETO steps toward a
 * target and then deactivates. setOnDead hides the hook, raises the board's target count and
 * starts the Explosion coroutine once. That coroutine releases the dummies as falling bodies,
 * tweens the icon to the target light with DOTween, updates the target text, fades the icon out
 * and returns the explosion animation to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class Frog : Enemy
{
    public enum FROGSTATE
    {
        FLY,
        STATIC,
        DEAD,
        MOVETO
    }

    public FROGSTATE state = FROGSTATE.STATIC;



    public GameObject _light;
    public GameObject shield;
    public SpriteRenderer icon;
    Vector3 m_lightPos = Vector3.zero;
    Vector3 m_shieldPos = Vector3.zero;
    Vector3 m_avatarPos = Vector3.zero;
    void Awake()
    {
        // Sized to match board bubbles through GameManager.BUBBLE_SCALE.
        gameObject.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1f);
        avatar = gameObject.transform.Find("Avatar").gameObject;
        // Requires a child named "FrogShield"; this replaces any shield assigned in the inspector.
        shield = gameObject.transform.Find("FrogShield").gameObject;
        STEP = 1f;
        stepx = 0.08f;
        stepy = 0f;
        m_angle = 0f;
        dir = new Vector2(0.01f, 0f);
        setType(Enemy.ENEMYTYPE.FROG);
    }
    /// <summary>
    /// Unlike the three-eyed enemy's version, the bubble is dereferenced at once, so it must not be
    /// null.
    /// </summary>
    public void setHook(Bubble abubble)
    {
        hook = abubble;
        hookPos = hook.transform.localPosition;
        x = hookPos.x;
        y = hookPos.y;
        m_position = hookPos;
    }
    public override void setEnemy(Enemy en)
    {

    }
    public bool isOnDead()
    {
        return state == FROGSTATE.DEAD;
    }


    public void doRotate(float angle)
    {
        transform.RotateAround(Vector3.zero, Util.getInstance().getNormal1(), angle);
    }
    public override void onLavaHit(List<Bubble> lst)
    {
    }

    /// <summary>
    /// Walks dummylist from the end, adding only bubbles not already in lst so none appear twice,
    /// and marks each added one not alive; dummylist itself is left unchanged.
    /// </summary>
    public void addDummyToHotList( List<Bubble> lst)
    {
        int size = dummylist.Count;
        for( int i = size - 1 ; i >= 0 ; i-- )
        {
            Bubble bubble = dummylist[i];
            if (!lst.Contains(bubble))
            {
                lst.Add(bubble);
                bubble.setAlive(false);
            }
        }
    }

    /// <summary>
    /// With no hook the method returns early, so a second call does nothing. The DEAD check keeps
    /// Explosion from starting twice.
    /// </summary>
    public void setOnDead()
    {
        time = 0;
        if (hook != null)
        {
            hook.gameObject.SetActive(false);
            hook = null;
            BubbleBoard board = BubbleBoard.getInstance();            
            board.IncreaseTargetCount();

            if (state != FROGSTATE.DEAD)
            {
                state = FROGSTATE.DEAD;
                StartCoroutine(Explosion());
            }
            // The quest counter is optional; when present it is reduced by 4.
            if(InGameQuestCounter.instance != null)
                InGameQuestCounter.instance.UpdateBubbleCount(-4);
        }
    }

    /// <summary>
    /// Steps are timed: 0.2 s before the explosion shows, 0.4 s before the dummies drop, 0.4 s
    /// before the icon flies, 0.4 s for the tween, then 0.5 s before the fade.
    /// </summary>
    IEnumerator Explosion()
    {
        BubbleBoard board = BubbleBoard.getInstance();
        yield return new WaitForSeconds(0.2f);
        GameObject ex = board.getAnimationByID(13);
        ex.transform.parent = this.transform;
        ex.transform.position = this.transform.position;
        ex.transform.localScale = Vector3.one;
        ex.SetActive(true);
        MAnimation exAnimComp = ex.GetComponent<MAnimation>();
        exAnimComp.setInUsed(true);
        exAnimComp.setRebind();
        yield return new WaitForSeconds(0.4f);
        if(_light != null)
            _light.SetActive(false);
        if (shield != null)
            shield.SetActive(false);
        avatar.SetActive(false);
        icon.enabled = true;
        // Needs at least three dummies. Taking indices 2, 1, 0 and removing each from the end
        // keeps the lower indices valid. The impulse is x in -200..199 and y in 40..199.
        for (int i = 2; i >= 0; i--)
        {
            Bubble bubble = dummylist[i];
            bubble.gameObject.SetActive(true);
            bubble.setAlive(true);
            bubble.setDummy(true);
            dummylist.Remove(bubble);
            board.removeABubble(bubble);
            BubbleBoard.getInstance().ActiveDropRigidbody(bubble.gameObject, new Vector2(Random.Range(-200, 200), Random.Range(40, 200)));
            bubble.doSetAlive(false);
        }
        yield return new WaitForSeconds(0.4f);
        icon.sortingOrder = 112;
        // Both tweens last 0.4 s, matching the wait that follows, so the light turns on when the
        // icon arrives.
        this.transform.DOScale(new Vector3(0.5f, 0.5f, 1), 0.4f);
        this.transform.DOMove(GameManager.getInstance().LightOnTarget.transform.position, 0.4f);
        yield return new WaitForSeconds(0.4f);
        GameManager.getInstance().TurnOnLightOnTarget();
        GameManager.getInstance().setTargetText(board.getTargetCount());
        yield return new WaitForSeconds(0.5f);
        // Alpha drops 0.1 per frame from the icon's current value, about 10 frames from 1, and RGB
        // is set to white; the loop stops once alpha is at or below 0.
        float alpha = icon.color.a;
        while (icon.color.a > 0)
        {
            alpha -= 0.1f;
            icon.color = new Color(1, 1, 1, alpha);
            yield return null;
        }
        this.gameObject.SetActive(false);
        ex.transform.parent = null;
        ex.SetActive(false);
        exAnimComp.setInUsed(false);
        exAnimComp.setRebind();
    }

    public void setOnFly()
    {
        hook.doSetBroken(false);
        state = FROGSTATE.FLY;
        time = 0;
    }
    public void moveTo(Vector3 pos)
    {
        state = FROGSTATE.MOVETO;
        Debug.Log("x = " + pos.x);
        float dx = pos.x - transform.localPosition.x;
        float dy = pos.y - transform.localPosition.y;
        float distance = Mathf.Sqrt(dx * dx + dy * dy) * 40f;
        stepx = 6f * (dx / distance);
        stepy = 6f * (dy / distance);
        float length = Mathf.Sqrt(stepx * stepx + stepy * stepy);
        moveTime = (int)Mathf.Round(distance / 40f / length);

        STEP = 1f;

        x = transform.localPosition.x;
        y = transform.localPosition.y;
        m_position = transform.localPosition;
    }
    void Update()
    {
        time++;
        switch (state)
        {
            case FROGSTATE.STATIC:
                if (hook != null)
                {
                    float x0 = hook.transform.localPosition.x;
                    float y0 = hook.transform.localPosition.y;
                    m_position.Set(x0, y0, 0f);
                    transform.localPosition = m_position;
                    // While hit, the parts follow the hook's ball with offsets of -0.48 and -0.08
                    // in y. Otherwise they return to the fixed rest offsets of -0.74 and -0.32.
                    if (hook.isOnHit())
                    {
                        GameObject ball = hook.getBall()  ;
                        m_avatarPos.Set(ball.transform.localPosition.x, ball.transform.localPosition.y - 0.48f, 0f);
                        m_lightPos.Set(ball.transform.localPosition.x, ball.transform.localPosition.y - 0.08f, 0f);
                        m_shieldPos.Set(ball.transform.localPosition.x, ball.transform.localPosition.y - 0.08f, 0f);
                        avatar.transform.localPosition = m_avatarPos;
                        _light.transform.localPosition = m_lightPos;
                        shield.transform.localPosition = m_shieldPos;
                    }
                    else
                    {
                        m_avatarPos.Set(0f, -0.74f, 0f);
                        m_lightPos.Set(0f, -0.32f, 0f);
                        m_shieldPos.Set(0f, -0.32f, 0f);
                        avatar.transform.localPosition = m_avatarPos;
                        _light.transform.localPosition = m_lightPos;
                        shield.transform.localPosition = m_shieldPos;
                    }
                }
                break;
            case FROGSTATE.FLY:
                if (time >= 400)
                {
                    state = FROGSTATE.STATIC;
                }
                break;
            // Same stepping as moveTo's trace: each frame moves 0.15 units until moveTime reaches
            // 0, and the last step is still written to the transform.
            case FROGSTATE.MOVETO:
                moveTime--;
                x += STEP * stepx;
                y += STEP * stepy;
                if (moveTime <= 0)
                {
                    state = FROGSTATE.DEAD;
                    this.gameObject.SetActive(false);
                }
                m_position.Set(x, y, z);
                transform.localPosition = m_position;
                break;
            case FROGSTATE.DEAD:
                break;
        }
    }
}
