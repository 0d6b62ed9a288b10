/*
 * Drives a three-eyed enemy through a state machine that Update advances once per frame. STATIC
 * and SLEEP keep it glued to its hook bubble, MOVETO walks it in fixed steps toward a target and
 * then deactivates it, FLY falls back to STATIC after 400 frames, and DEAD does nothing.
 * doOpenEyes opens the Left, Right and Center eyes on the Frobble component in turn, and the third
 * eye starts a 60-frame sleep that ends by closing all eyes. Death either drops the object as a
 * physics body, later scored by buckets or removed at the bottom collider, or swaps it for a
 * pooled explosion animation.
 */
using System.Collections.Generic;
using UnityEngine;
public class Frobble3eyes : Enemy
{
    public enum FROBBLE
    {
        FLY,
        STATIC,
        DEAD,
        MOVETO,
        SLEEP
    }
    public FROBBLE state = FROBBLE.STATIC;

    Frobble m_frobble;
    int eyenum;
    public Enemy enemy;
    void Awake()
    {
        // Awake requires a child named "Avatar" with a Frobble component; the eye calls below go
        // through m_frobble.
        avatar = gameObject.transform.Find("Avatar").gameObject;
        m_frobble = avatar.transform.GetComponent<Frobble>();
        STEP = 1f;
        stepx = 0.08f;
        stepy = 0f;
        m_angle = 0f;
        dir = new Vector2(0.01f, 0f);
        setType(Enemy.ENEMYTYPE.FROBBLE);
    }
    /// <summary>
    /// A null bubble is ignored and the previous hook is kept; otherwise the bubble's ball sprite
    /// is hidden so this object shows in its place.
    /// </summary>
    public void setHook(Bubble  abubble)
    {
        if (abubble != null)
        {
            if (abubble.getBall() != null)
            {
                abubble.getBall().GetComponent<SpriteRenderer>().enabled = false ;
            }
            hook = abubble;
            hookPos = hook.transform.localPosition;
            x = hookPos.x;
            y = hookPos.y;
            m_position = hookPos;
        }
    }
    public override void setEnemy(Enemy en)
    {
        enemy = en;
    }
    public Enemy getEnemy()
    {
        return enemy;
    }
    public void setEyeNum(int num)
    {
        eyenum = num;
    }
    /// <summary>
    /// An ice hook blocks eye opening and leaves eyenum unchanged. The counter wraps: 0 becomes 1
    /// (left), 1 becomes 2 (left and right), 2 becomes 3 (all three, then sleep), and 3 resets to 0
    /// and becomes 1 again.
    /// </summary>
    public void doOpenEyes()
    {        
        if( hook != null )
        {
            if( hook.isIce() )
            {
                return ;
            }
        }
        if( eyenum >= 3 )
        {
            eyenum = 0;            
        }
        eyenum++;
        if (eyenum >= 1)
            m_frobble.OpenFrobbleEye(FrobbleEyePosition.Left);
        if (eyenum >= 2)
            m_frobble.OpenFrobbleEye(FrobbleEyePosition.Right);
        if (eyenum >= 3)
        {
            m_frobble.OpenFrobbleEye(FrobbleEyePosition.Center);
            setSleep();
        }
    }
    public   void doRotate(float angle)
    {
        transform.RotateAround(Vector3.zero, Util.getInstance().getNormal1(), angle);
    }
    public override void onLavaHit(List<Bubble> lst)
    {
       
    }
    public bool isOnDead()
    {
        return state == FROBBLE.DEAD;
    }
    /// <summary>
    /// Clearing hook stops Update from following the bubble. The trigger collider of radius 0.25
    /// lets OnTriggerEnter2D see the buckets and the bottom collider while the object falls.
    /// Random.Range with ints excludes the maximum, so the impulse is x in -100..99 and y in
    /// 40..99.
    /// </summary>
    public void setOnDead()
    {
        state = FROBBLE.DEAD;
        time = 0;
        hook = null ;
        CircleCollider2D frobbleCollider = gameObject.AddComponent<CircleCollider2D>();
        frobbleCollider.isTrigger = true;
        frobbleCollider.radius = 0.25f;
        BubbleBoard.getInstance().ActiveDropRigidbody(gameObject, new Vector2(Random.Range(-100, 100), Random.Range(40, 100)));
    }
    /// <summary>
    /// Marks the object dead and hides it, showing pooled animation 1 for a lifetime of 40 in its
    /// place.
    /// </summary>
    public void setExplosion()
    {
        state = FROBBLE.DEAD;
        time = 0;
        hook = null;

        GameObject superBubbleObject = BubbleBoard.getInstance().getAnimationByID(1);
        superBubbleObject.SetActive(true);
        MAnimation m_animation = superBubbleObject.GetComponent<MAnimation>();
        m_animation.setInUsed(true);
        m_animation.setRebind();
        m_animation.setLifeTime(40);
        superBubbleObject.transform.position = transform.localPosition;
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// Requires a non-null hook; FLY lasts until Update counts time up to 400.
    /// </summary>
    public void setOnFly()
    {
        hook.doSetBroken(false);
        state = FROBBLE.FLY;
        time = 0;
    }
    public void setSleep()
    {
        state = FROBBLE.SLEEP;
        time = 0;
    }
    /// <summary>
    /// Scaling the distance by 40 makes each step 0.15 units long along the line to pos. Example:
    /// dx=3 and dy=4 give d=5, stepx=0.09, stepy=0.12 and moveTime=round(5/0.15)=33 frames, which
    /// covers 4.95 units. z is not recomputed, so the field z is kept.
    /// </summary>
    public   void moveTo(Vector3 pos)
    {
        state = FROBBLE.MOVETO;
        float m_detx = pos.x - transform.localPosition.x;
        float m_dety = pos.y - transform.localPosition.y;
        float m_distance = Mathf.Sqrt(m_detx * m_detx + m_dety * m_dety)* 40f;
        stepx = 6f * (m_detx / m_distance);
        stepy = 6f * (m_dety / m_distance);
        float length = Mathf.Sqrt(stepx * stepx + stepy * stepy);
        moveTime = (int)Mathf.Round(m_distance / 40f / length);

        STEP = 1f;

        x = transform.localPosition.x;
        y = transform.localPosition.y;
        m_position = transform.localPosition;
    }
    public int getNumOfEyes()
    {
        return eyenum;
    }
    /// <summary>
    /// y is only refreshed by Update while STATIC or MOVETO, so the result can lag in other states.
    /// </summary>
    public bool isVisible()
    {
        if( state == FROBBLE.DEAD )
        {
            return false;
        }
        return y < 4.5f ;
    }
    /// <summary>
    /// The bottom collider only matters once DEAD: it lowers the drop count, unregisters the object
    /// from the board and destroys it. Bucket hits score in any state.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
         string tag = col.transform.tag ;
        if (tag.Equals("BottomCollider"))
        {
            if (state == FROBBLE.DEAD)
            {
                GameManager.getInstance().NumOfDropBubble--;
                BubbleBoard.getInstance().removeAFrobble(this);

                Destroy(this.gameObject);
            }
        }
        else if( tag.Equals( "PinkBucket") || tag.Equals("VioletBucket") || tag.Equals("BlueBucket"))
        {
            // 100 is the pink score; the pink check is a separate if, so only violet (500) or blue
            // (1000) replace it, each with its own sound index.
            int score = 100;
            if( tag.Equals("PinkBucket"))
            {
                AudioClipManager.instance._BucketEnter(0);
            }
            if (tag.Equals("VioletBucket"))
            {                
                score = 500;
                AudioClipManager.instance._BucketEnter(1);
            }
            else if( tag.Equals("BlueBucket"))
            {                
                score = 1000;
                AudioClipManager.instance._BucketEnter(2);
            }
            
            GameManager.getInstance().SetScore(score) ;

            // Pooled animation 8 plays 0.25 above the bucket, and pooled label 9 shows the score,
            // re-parented beside this object and flying up.
            GameObject superBubbleObject = BubbleBoard.getInstance().getAnimationByID(8);
            superBubbleObject.SetActive(true);
            MAnimation m_animation = superBubbleObject.GetComponent<MAnimation>();
            m_animation.setInUsed(true);
            m_animation.setRebind();
            m_animation.setLifeTime(40);
            superBubbleObject.transform.position = new Vector3 (col.transform.position.x, col.transform.position.y + 0.25f , 0f);

            GameObject plus500 = BubbleBoard.getInstance().getAnimationByID(9);
            plus500.SetActive(true);
            MAnimation plus500AnimComp = plus500.GetComponent<MAnimation>();
            Label plus500Label = plus500.GetComponent<Label>();
            plus500Label.setText( score.ToString()  );
            plus500AnimComp.setInUsed(true);
            plus500AnimComp.setRebind();
            plus500AnimComp.setLifeTime(40);
            plus500.transform.parent = this.transform.parent;
            plus500.transform.localPosition = this.transform.localPosition;
            plus500Label.setFlyUp(true);
        }
    }
    /// <summary>
    /// time advances before the switch, so after setSleep or setOnFly reset it to 0 the first
    /// Update sees 1.
    /// </summary>
    void Update()
    {
        time++;
        switch (state)
        {
            case FROBBLE.STATIC:
                if( hook != null )
                {
                    transform.localPosition = hook.transform.localPosition  ;
                    transform.localRotation = hook.transform.localRotation ;

                    m_position = transform.localPosition;
                    y = transform.localPosition.y;
                    // The avatar is hidden while the hook sits above y=6.
                    if (y > 6)
                    {
                        avatar.SetActive(false);
                    }
                    else
                    {
                        avatar.SetActive(true);
                    }
                }
                break;
            case FROBBLE.FLY:
                if (time >= 400)
                {
                    state = FROBBLE.STATIC;
                 }
                break;
            case FROBBLE.MOVETO:
                moveTime--;
                x += STEP * stepx;
                y += STEP * stepy;
                // The final step is still applied before the object is deactivated.
                if (moveTime <= 0)
                {
                    state = FROBBLE.DEAD;                    
                    this.gameObject.SetActive(false);
                }
                m_position.Set(x, y, z);
                transform.localPosition = m_position;
                break;
            case FROBBLE.SLEEP:
                if( hook != null )
                {
                    transform.localPosition = hook.transform.localPosition;
                    transform.localRotation = hook.transform.localRotation;
                    m_position = transform.localPosition;
                }
                // An exact match fires once, 60 frames after setSleep, then eyes close and it
                // returns to STATIC.
                if (time == 60)
                {
                    m_frobble.CloseAllEyes(true);
                    state = FROBBLE.STATIC;
                }
                break;
            case FROBBLE.DEAD:
                break;
        }
    }
}
