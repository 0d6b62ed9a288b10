/*
 * Drives a mouse enemy that sits on a hook bubble of the board, then either walks off in a
 * straight line or dies with an explosion sequence. Update runs a per-frame state machine: in
 * STATIC it copies the hook's position and places the avatar and light over it, and in MOVETO it
 * advances by fixed steps until a frame counter runs out. setHook must run before STATIC can
 * follow anything, and setOnDead only starts the death sequence while a hook is still attached.
 * The Explosion coroutine chains timed steps: a pooled animation, dropping a dummy bubble, flying
 * the icon to the target counter, fading, and releasing the animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Mice : Enemy {

    public GameObject _light;
    public SpriteRenderer icon;

    /// <summary>
    /// STATIC follows the hook and MOVETO walks in a line; in FLY and DEAD, Update only counts
    /// frames.
    /// </summary>
    public enum MICESTATE {FLY = 0, STATIC, DEAD, MOVETO};
    public MICESTATE state = MICESTATE.STATIC;

    private Vector3 m_lightPos = Vector3.zero;
    private Vector3 m_avatarPos = Vector3.zero;

    private void Awake()
	{
        // The scale comes from the board's bubble scale so the mouse matches bubble size; z stays
        // 1.
        this.gameObject.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);

        // Requires a child named Avatar; Find returns null otherwise, and reading .gameObject then
        // throws.
        avatar = this.gameObject.transform.Find("Avatar").gameObject;
        STEP = 1f;

        stepx = 0.08f;
        stepy = 0f;
        m_angle = 0f;
        dir = new Vector2(0.01f, 0f);
        setType(ENEMYTYPE.MICE);
	}

    /// <summary>
    /// Attaches to a bubble and copies its local position into x, y and m_position, which MOVETO
    /// later advances from.
    /// </summary>
    public void setHook(Bubble abubble)
    {
        hook = abubble;
        hookPos = hook.transform.localPosition;
        x = hookPos.x; y = hookPos.y;
        m_position = hookPos;
    }

    public override void setEnemy(Enemy en)
    {

    }

    public bool isOnDead()
    {
        return state == MICESTATE.DEAD;
    }

    public void doRotate(float angle)
    {
        this.transform.RotateAround(Vector3.zero, Util.getInstance().getNormal1(), angle);
    }

    public override void onLavaHit(List<Bubble> lst)
    {
        
    }

    /// <summary>
    /// Resets the frame counter and enters DEAD even without a hook. The board count, quest update
    /// and explosion run only once, because the hook is cleared and a second call skips them.
    /// </summary>
    public void setOnDead()
    {
        time = 0;
        state = MICESTATE.DEAD;
        if (hook != null)
        {
            hook.gameObject.SetActive(false);
            hook = null;
            BubbleBoard.getInstance().IncreaseTargetCount();
            StartCoroutine(Explosion());

            if (InGameQuestCounter.instance != null) {
                InGameQuestCounter.instance.UpdateBubbleCount(-8);
            }
        }
    }

    /// <summary>
    /// Timed death sequence of about 2.3 seconds plus the fade. It borrows pooled animation 13 and
    /// marks it in use, and the last lines release it back. The mouse needs at least one entry in
    /// dummylist, since the first one is taken.
    /// </summary>
    IEnumerator Explosion()
    {
        var board = BubbleBoard.getInstance();
        yield return new WaitForSeconds(0.2f);
        var explosion = board.getAnimationByID(13);
        explosion.transform.parent = this.transform;
        explosion.transform.position = this.transform.position;
        explosion.transform.localScale = Vector3.one;
        explosion.SetActive(true);
        MAnimation explosionAnim = explosion.GetComponent<MAnimation>();
        explosionAnim.setInUsed(true);
        explosionAnim.setRebind();
        yield return new WaitForSeconds(0.4f);
        if (_light != null) {
            _light.SetActive(false);
        }
        avatar.SetActive(false);
        icon.enabled = true;
        // The first dummy bubble leaves both the mouse's list and the board, then becomes a
        // falling physics body with a random push of -200..200 sideways and 40..200 upward.
        Bubble dummy = dummylist[0];
        dummy.gameObject.SetActive(true);
        dummy.setAlive(true);
        dummy.setDummy(true);
        dummylist.Remove(dummy);
        board.removeABubble(dummy);
        BubbleBoard.getInstance().ActiveDropRigidbody(dummy.gameObject, new Vector2(Random.Range(-200, 200), Random.Range(40, 200)));
        dummy.doSetAlive(false);
        yield return new WaitForSeconds(0.4f);
        // Raises the icon's sort order so it draws above the board while it tweens to the target
        // counter.
        icon.sortingOrder = 112;
        transform.DOMove(GameManager.getInstance().LightOnTarget.transform.position, 0.4f);

        yield return new WaitForSeconds(0.4f);
        GameManager.getInstance().TurnOnLightOnTarget();
        GameManager.getInstance().setTargetText(BubbleBoard.getInstance().getTargetCount());

        yield return new WaitForSeconds(0.5f);
        // Alpha drops by 0.1 per frame, so a fully opaque icon disappears in about ten frames.
        float alpha = icon.color.a;
        while (icon.color.a > 0){
            alpha -= 0.1f;
            icon.color = new Color(1, 1, 1, alpha);
            yield return null;
        }
        // The mouse is deactivated first, then the explosion is unparented and deactivated so the
        // pooled object can be reused.
        this.gameObject.SetActive(false);
        explosion.transform.parent = null;
        explosion.SetActive(false);
        explosionAnim.setInUsed(false);
        explosionAnim.setRebind();
    }

    /// <summary>
    /// The same per-frame fade as at the end of Explosion, without hiding anything afterwards.
    /// </summary>
    IEnumerator DoTransparent()
    {
        float alpha = icon.color.a;
        while (icon.color.a > 0)
        {
            alpha -= 0.1f;
            icon.color = new Color(1, 1, 1, alpha);
            yield return null;
        }
    }

    /// <summary>
    /// Sets up a straight-line walk to pos at 0.15 units per frame. dist is forty times the real
    /// distance L, so stepx and stepy reduce to 0.15·w/L and 0.15·h/L, and moveTime becomes round(L
    /// / 0.15). Example: a target 3 units away gives 20 frames of 0.15 each.
    /// </summary>
    public void moveTo(Vector3 pos)
    {
        state = MICESTATE.MOVETO;
        float w = (pos.x - this.transform.localPosition.x);
        float h = (pos.y - this.transform.localPosition.y);
        float dist = 40f * Mathf.Sqrt(w * w + h * h);
        stepx = 6f * (w / dist);
        stepy = 6f * (h / dist);
        float stepLength = Mathf.Sqrt(stepx * stepx + stepy * stepy);
        moveTime = (int)Mathf.Round((dist / 40f)/stepLength);
        STEP = 1f;
        x = this.transform.localPosition.x;
        y = this.transform.localPosition.y;
        m_position = this.transform.localPosition;
    }

    /// <summary>
    /// Marks the hook not broken and enters FLY, in which Update does nothing but count frames; a
    /// hook must be set.
    /// </summary>
    public void setOnFly()
    {
        hook.doSetBroken(false);
        state = MICESTATE.FLY;
        time = 0;
    }


    private void Update()
    {
        time++;
        switch (state)
        {
            case MICESTATE.STATIC:
                // When the hook has been hit, the avatar and light move to the hook's ball, with
                // the avatar 0.26 below it; otherwise they return to their default offsets under
                // the mouse.
                if (hook != null)
                {
                    this.transform.localPosition = hook.transform.localPosition;
                    m_position = hook.transform.localPosition;

                    if (hook.isOnHit())
                    {
                        GameObject ball = hook.getBall();
                        m_avatarPos.Set(ball.transform.localPosition.x, ball.transform.localPosition.y - 0.26f, 0);
                        m_lightPos.Set(ball.transform.localPosition.x, ball.transform.localPosition.y, 0);
                        avatar.transform.localPosition = m_avatarPos;
                        _light.transform.localPosition = m_lightPos;
                    }
                    else
                    {
                        m_avatarPos.Set(0, -0.26f, 0);
                        m_lightPos.Set(0, 0, 0);
                        avatar.transform.localPosition = m_avatarPos;
                        _light.transform.localPosition = m_lightPos;
                    }
                }
                // Above a local y of 5 the avatar is hidden, and it is shown again once the mouse
                // is at or below that height.
                if (this.transform.localPosition.y > 5){
                    if (avatar != null){
                        avatar.SetActive(false);
                    }
                }
                else{
                    if (avatar != null){
                        avatar.SetActive(true);
                    }
                }
                break;

            case MICESTATE.FLY:
                break;

            case MICESTATE.MOVETO:
                moveTime--; ;
                x += STEP * stepx; y += STEP * stepy;
                // The end check runs before the position write, so the last step still reaches the
                // transform before the object goes inactive.
                if (moveTime <= 0)
                {
                    state = MICESTATE.DEAD;
                    this.gameObject.SetActive(false);
                }
                m_position.Set(x, y, z);
                this.transform.localPosition = m_position;
                break;

            case MICESTATE.DEAD:
                break;
        }

    }
}
