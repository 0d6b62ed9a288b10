/*
 * An enemy pinned to a board bubble that recolors that bubble. Awake sizes it to bubble scale and
 * sets its step and direction values. doChangeColor draws a new color, plays the "active"
 * animation, swaps the bubble's sprite after half a second and returns to "idle" half a second
 * later. While STATIC, Update follows the hook bubble and shows the avatar only when the hook's
 * ball object is active.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine.Events;

public class Chameleon : Enemy
{


    public enum CHAMELEONSTATE { STATIC, DEAD, MOVETO, HITED };
    public CHAMELEONSTATE state;
    public SkeletonAnimation skeleton;
    public Enemy m_enemy;

    void Awake()
    {

        gameObject.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1f); //scale of the enemy is the same size of the bubbles
        STEP = 1;
        stepx = 0.08f;
        stepy = 0f;
        m_angle = 0f;
        dir = new Vector2(0.01f, 0);
        setType(Enemy.ENEMYTYPE.CHAMELEON);

    }

    public void doChangeColor(Bubble bb)
    {
        // Nothing happens when the chameleon sits above local y 6.
        if (transform.localPosition.y > 6)
        {
            return;
        }
        int newcolor = BubbleBoard.getInstance().GetRandomColor(true);

        int oldcolor = bb.getColor();
        int i = 0;
        // Redraws while the color matches the old one: one draw before the loop and up to 21
        // inside it, breaking when i passes 20. If every draw matches, the bubble is set to its
        // old color.
        while (newcolor == oldcolor)
        {
            i++;
            newcolor = BubbleBoard.getInstance().GetRandomColor(true);

            if (i > 20)
                break;
        }
        // The color value changes at once, while the sprite follows after the 0.5 second delay.
        bb.setColor(newcolor);
        skeleton.AnimationName = "active";
        skeleton.Initialize(true);
        LeanTween.delayedCall(0.5f, () =>
        {
            bb.doSetSprite(PoolManager.m_instance.getASprite(newcolor));
            LeanTween.delayedCall(0.5f, () => {
                skeleton.AnimationName = "idle";
                skeleton.Initialize(true);
            });
        });

    }

    

    /// <summary>
    /// Hides a top-star enemy while it is held; clearEnemy later calls setOnDead on it.
    /// </summary>
    public override void setEnemy(Enemy aenemy)
    {
        m_enemy = aenemy;

        if (m_enemy != null && m_enemy.isTopStar)
        {
            TopStar topStar = (TopStar)m_enemy;
            topStar.setVisible(false);

        }


    }

    public Enemy getEnemy()
    {
        return m_enemy;
    }

    public void clearEnemy()
    {
        Enemy enemy = this.getEnemy();
        if (enemy != null && enemy.isTopStar)
        {
            TopStar topStar = (TopStar)enemy;
            topStar.setOnDead();
        }

        m_enemy = null;
    }

    public override void onLavaHit(List<Bubble> lst)
    {

    }

    /// <summary>
    /// Copies the hook bubble's local position into hookPos and the inherited x, y and m_position
    /// fields.
    /// </summary>
    public void setHook(Bubble abubble)
    {
        hook = abubble;
        hookPos = hook.transform.localPosition;
        x = hookPos.x;
        y = hookPos.y;
        m_position = hookPos;
    }


    public void setVisible(bool ison)
    {
        this.gameObject.SetActive(ison);
    }

    void Update()
    {

        switch (state)
        {
            case CHAMELEONSTATE.STATIC:
                float hookY = this.hook.transform.localPosition.y;
                // Reacts only when the hook's y differs from this object's y; the avatar's
                // visibility is refreshed in the same step.
                if (hookY != this.transform.localPosition.y)
                {
                    this.transform.localPosition = hook.transform.localPosition;
                    if (hook.getBall().activeSelf)
                    {
                        avatar.SetActive(true);
                    }
                    else
                    {
                        avatar.SetActive(false);
                    }
                }
                break;
            case CHAMELEONSTATE.DEAD:


                break;
            case CHAMELEONSTATE.HITED:
                break;
        }

    }




}
