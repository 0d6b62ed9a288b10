/*
 * A top-star enemy stays pinned a fixed distance below a top line and shows or hides its avatar as
 * it moves, and when it dies it plays shared animations that fly to a target light. A per-frame
 * state machine in Update drives it: STATIC follows the top line's y, MOVETO steps in a straight
 * line until moveTime runs out, DEAD waits twelve frames and then calls setDead, and NOTUSED keeps
 * the avatar hidden. setOnDead resets the frame counter and enters DEAD. setDead then reuses
 * animation 10 from BubbleBoard, whose own TopStar runs the Move coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;


public class TopStar : Enemy
{
    public enum TOPSTAR { FLY, STATIC, DEAD, MOVETO,PULLUPDOWN,NOTUSED};

    private TOPSTAR state = TOPSTAR.NOTUSED;
    private GameObject topline;
    private Transform m_transform;


    private void Awake()
    {
        // The child must be named "Avatar"; if Find returns null, reading .gameObject throws.
        avatar = gameObject.transform.Find("Avatar").gameObject;

        STEP = 1.0f;
        stepx = 0.08f;
        stepy = 0.0f;
        m_angle = 0;
        dir = new Vector2(0.01f, 0.0f);
        // Awake sets STATIC, so the NOTUSED field default only lasts until Awake runs.
        state = TOPSTAR.STATIC;
        m_transform = transform;
        isTopStar = true;
    }

    public void setHook(Bubble abubble){
        hook = abubble;
        hookPos = hook.transform.localPosition;
        x = hookPos.x;
        y = hookPos.y;
        // The avatar stays hidden while hooked, because Update STATIC only toggles it when hook is
        // null.
        avatar.SetActive(false);
        m_position = hookPos;
    }

    public override void setEnemy(Enemy en)
    {
        return;// no enemy within top star...
    }

    public void setTopLine(GameObject aline){
        topline = aline;
        x = m_transform.localPosition.x;
        // The star sits half a bubble radius plus 0.05 below the line. Update STATIC and setOnDead
        // use the same offset.
        y = topline.transform.localPosition.y - GameManager.BUBBLE_RADIUS / 2 - 0.05f;
    }

    public void setVisible(bool ison){
        avatar.SetActive(ison);
    }

    public void setNotUsed(){
        state =TOPSTAR.NOTUSED;
    }

    public void doRotate(float angle){
        // Rotates around the world origin, about Util's normal1, by angle degrees.
        m_transform.RotateAround(Vector3.zero, Util.getInstance().getNormal1(),angle);
    }

    public override void onLavaHit(List<Bubble> lst)
    {
        // do nothing
    }

    public  void setOnDead()
    {
        time = 0;
        state = TOPSTAR.DEAD;
        // Clearing hook lets Update STATIC toggle the avatar again.
        hook = null; // disConnect from Bubble..
        BubbleBoard.getInstance().IncreaseTargetCount();
        // The burst animation plays only when the count equals the target number exactly.
        if(BubbleBoard.getInstance().getTargetCount1() == BubbleBoard.getInstance().getTargetNumber())
        {
            AudioClipManager.instance._lighting();
            GameObject ga = BubbleBoard.getInstance().getAnimationByID(6);
            ga.SetActive(true);
            MAnimation anim = ga.GetComponent<MAnimation>();
            anim.setInUsed(true);
            anim.setRebind();
            anim.setLifeTime(200);
            ga.transform.localPosition = new Vector3(0, topline.transform.localPosition.y - GameManager.BUBBLE_RADIUS / 2 - 0.05f, 0);
        }
    }

    public void setDead(){
        avatar.SetActive(true);
        GameObject anim = BubbleBoard.getInstance().getAnimationByID(10);
        anim.SetActive(true);
        MAnimation aa = anim.GetComponent<MAnimation>();
        TopStar acomp = anim.GetComponent<TopStar>();
        aa.setInUsed(true);
        aa.setRebind();
        aa.setLifeTime(1000);
        anim.transform.position = m_transform.position;
        // The particle renderer on the animation's first grandchild is drawn with sorting order
        // 111.
        anim.transform.GetChild(0).GetChild(0).GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 111;

        // MoveToTarget runs on the animation object's TopStar, not on this one, so the pooled
        // animation flies and this star stays put.
        acomp.MoveToTarget();
    }

    public void MoveToTarget()
    {
        StartCoroutine(Move(this));
    }

    IEnumerator Move(TopStar ts)
    {
        // Linear path through (0, 2.5, 0) to the target light. The 1.2 s wait below matches the
        // tween length, so the light turns on when the object arrives.
        ts.transform.DOPath(new Vector3[] { new Vector3(0,2.5f,0), GameManager.getInstance().LightOnTarget.transform.position }, 1.2f, PathType.Linear, PathMode.Full3D, 10);
        yield return new WaitForSeconds(1.2f);
        GameManager.getInstance().TurnOnLightOnTarget();
        GameManager.getInstance().setTargetText(BubbleBoard.getInstance().getTargetCount());
        yield return new WaitForSeconds(1f);

        ts.gameObject.SetActive(false);
        ts.state = TOPSTAR.DEAD;
    }
    public  void moveTo(Vector3 pos){
        state = TOPSTAR.MOVETO;
        float dx = pos.x - m_transform.localPosition.x;
        float dy = pos.y - m_transform.localPosition.y;
        // Scaling by 40 times the length makes each frame move 1/40 unit whatever the distance.
        // For example, dx 3 and dy 4 give a length of 5 and dist 200, so stepx is 0.015 and stepy
        // is 0.02.
        float dist = 40f * Mathf.Sqrt(dx * dx + dy * dy);
        stepx = dx / dist;
        stepy = dy / dist;
        STEP = 1;
        x=m_transform.localPosition.x;
        y= m_transform.localPosition.y;
    }

    public void setOnFly(){
        // hook must be set, because doSetBroken is called on it.
        hook.doSetBroken(false);
        state = TOPSTAR.FLY;
        time = 0;
    }

    private void Update()
    {
        // The frame counter is capped at 1000 at the end of Update. DEAD fires at exactly 12
        // frames after setOnDead resets it.
        time++;
        switch (state)
        {
            case TOPSTAR.STATIC:
                if (topline != null)
                {
                    float newx = x;
                    float newy=topline.transform.localPosition.y - GameManager.BUBBLE_RADIUS / 2 - 0.05f;
                    // Moving up at a world y of 6 or more hides the avatar, and moving down below
                    // 6 shows it again. Both only apply when the star is unhooked.
                    if(newy>m_position.y)
                    {
                        if(m_transform.position.y>=6f && hook ==null && avatar.activeSelf)
                        {
                            avatar.SetActive(false);
                        }
                    }
                    if(newy<m_position.y)
                    {
                        if(m_transform.position.y < 6f && hook ==null && !avatar.activeSelf)
                        {
                            avatar.SetActive(true);
                        }
                    }
                    // The transform is only written when the line's y has actually changed.
                    if (newy != m_position.y){
                        m_position.Set(newx, newy, 0);
                        m_transform.localPosition = m_position;
                    }
                }
                break;
            case TOPSTAR.FLY:
                break;

            case TOPSTAR.MOVETO:
                moveTime-=1;
                x += STEP * stepx;
                y += STEP * stepy;
                if (moveTime <= 0)
                {
                    state = TOPSTAR.DEAD;
                    gameObject.SetActive(false);
                }
                m_position.Set(x, y, z);
                m_transform.localPosition = m_position;
                break;
            case TOPSTAR.DEAD:
                if (time == 12)
                {
                    setDead();
                    // Going back to STATIC makes setDead run once per death.
                    state = TOPSTAR.STATIC;
                }
                break;

            case TOPSTAR.NOTUSED:
                avatar.SetActive(false);
                break;

        }
        if (time > 1000) time = 1000;
    }


}
