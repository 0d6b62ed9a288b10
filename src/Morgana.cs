/*
 * Runs a boss enemy that covers a group of seven dummy bubbles, wears a colored shield and moves
 * from hook to hook. It waits INVISIBLE at a start position, follows a tweened path to its hook
 * once the game enters the flying state, then sits STATIC with a random shield color. Matching
 * shots or bubbles explode its current group, and other colors reroll the shield. On death it
 * clears the seven dummies and counts a target; then, after an optional drop, getNext either flies
 * it to another NULL-colored dummy or ends the board when fewer than seven dummies remain.
 * lastHook, which marks the current seven-entry window in dummylist, is shared by most methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class Morgana : Enemy {

    public enum MORGANASTATE { FLYTOWARD = 0, FLYUP, STATIC, DEAD, DROP, UP, EXPLOSION, INVISIBLE};
    public MORGANASTATE state = MORGANASTATE.STATIC;

    /// <summary>
    /// Current shield color as a board color value; a hit with this color triggers the explosion.
    /// </summary>
    private int m_color = 1;
    /// <summary>
    /// Index in dummylist of the current hook; the entries from lastHook down to lastHook - 6 form
    /// the current group. A value of 0 is turned into 6 before each use of the window.
    /// </summary>
    private int lastHook;
    private GameObject back;
    private GameObject spiral;
    private GameObject ball;
    private GameObject brokenShieldAnim;
    private GameObject ps;

    private Animator highlight_anim;

    /// <summary>
    /// Local position the boss waits at while INVISIBLE, and the first point of its fly-in path.
    /// </summary>
    public Vector3 morganaStartPos = new Vector3(-3, 5, 0);
    public float flyTowardTime = 3f, flyUpTime = 2f;

    public SkeletonAnimation skeletonAnim;

    void Awake()
    {
        back = this.gameObject.transform.Find("Back").gameObject;
        spiral = this.gameObject.transform.Find("Spiral").gameObject;
        avatar = this.gameObject.transform.Find("Morgana").gameObject;
        skeletonAnim = avatar.GetComponent<SkeletonAnimation>();

        highlight_anim = this.gameObject.transform.Find("HitModeHighlight").GetComponent<Animator>();
        highlight_anim.gameObject.SetActive(false);
        ps = highlight_anim.transform.GetChild(0).gameObject;

        this.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);
    
        dir = new Vector2(stepx, stepy);
        STEP = 1f;

        stepx = 0.08f;
        stepy = 0f;
        m_angle = - 0.8f;
        setType(ENEMYTYPE.MORGANA);
    }

    public int getMorganaColor(){
        return m_color;
    }

    public override void onLavaHit(List<Bubble> lst)
    {

    }

    public override void setEnemy(Enemy en)
    {

    }

    public bool isAlive()
    {
        return state == MORGANASTATE.STATIC;        
    }

    /// <summary>
    /// Removes the current seven dummies from the list without the board explosion work that
    /// setExplosion does, then runs the death sequence. Going from the highest index down keeps the
    /// lower indices valid while entries are removed.
    /// </summary>
    public void setOnDrop()
    {
        if (lastHook == 0) {
            lastHook = 6;
        }
        for (int i = lastHook; i >= lastHook - 6; i--)
        {
            Bubble bb = dummylist[i];
            dummylist.Remove(bb);
        }
        setOnDead();
    }


    /// <summary>
    /// A ball of the shield color, or a rainbow ball, explodes the group. Otherwise the shield
    /// rerolls to a random color that differs from both the current color and the ball's, and the
    /// highlight and shield sounds play; the loop keeps drawing until such a color appears.
    /// </summary>
    public void checkBallColor(Ball ba)
    {
        if (lastHook == 0)
        {
            lastHook = 6;
        }
        if (ba.getColor() == m_color || ba.isRainbow())
        {
            doExplosion();
        }
        else{
            int c = ba.getColor();
            int color = -1000;
            bool f = false;
            while (!f)
            {
                color = BubbleBoard.getInstance().GetRandomColor(false);
                if (color != m_color && color != c )
                {
                    f = true;
                }
            }
            setColor(color);

            if(highlight_anim != null){
                highlight_anim.enabled = true;
            }

            AudioClipManager.instance._HitModeChangeShieldColor();
            AudioClipManager.instance._HitModeHitingShield();            
        }
    }

    public Bubble getHook(){
        return hook;
    }

    public void doExplosion(){
        if (state != MORGANASTATE.STATIC){
            return;
        }
        setExplosion();
    }

    public void doLastExplosion(){
        if (state != MORGANASTATE.STATIC)
        {
            return;
        }
        state = MORGANASTATE.EXPLOSION;
        time = 0;
    }

    /// <summary>
    /// True when fewer than seven dummies remain, the same threshold below which findNextHook finds
    /// no hook.
    /// </summary>
    public bool isLastHook(){
        int NUM = dummylist.Count;
        return NUM < 7;
    }

    /// <summary>
    /// Each of the seven dummies is unrooted and passed to the board's explosion removal before it
    /// leaves the list. The board then removes the boss's neighbours, and the death sequence
    /// starts.
    /// </summary>
    public void setExplosion(){
        if (lastHook == 0)
        {
            lastHook = 6;
        }
        for (int i = lastHook; i >= lastHook - 6; i--)
        {
            Bubble bb = dummylist[i];
            bb.setARoot(false);
            BubbleBoard.getInstance().doRemoveExplosionBubble(bb);
            dummylist.Remove(bb);
        }
        BubbleBoard.getInstance().doRemoveMorganaNeighbor();
        setOnDead();
    }

    /// <summary>
    /// The same rule as checkBallColor, but for bubbles: a bubble with effect ID 1 never counts as
    /// a color match. The reroll here stops after ten draws, and if none qualifies the tenth draw
    /// is applied anyway.
    /// </summary>
    public void checkBubleColor(Bubble ba)
    {
        if (lastHook == 0)
        {
            lastHook = 6;
        }

        if ((ba.getColor() == m_color && ba.getEffectID() != 1) || ba.isRainbow())
        {
            doExplosion();
        }
        else
        {
            int c = ba.getColor();
            int color = -1000;
            bool f = false;
            for (int i = 10; !f && i > 0; i-- )
            {
                color = BubbleBoard.getInstance().GetRandomColor(false);
                if (color != m_color && color != c)
                {
                    f = true;
                }
            }
            setColor(color);

            if (highlight_anim != null)
            {
                highlight_anim.enabled = true;
            }
            AudioClipManager.instance._HitModeChangeShieldColor();
            AudioClipManager.instance._HitModeHitingShield();
        }
    }

    /// <summary>
    /// Rerolls the shield to any color other than the current one, with the same highlight and
    /// sounds as a hit.
    /// </summary>
    public void changeColor(){
        int color = -1000;
        bool f = false;
        while (!f)
        {
            color = BubbleBoard.getInstance().GetRandomColor(false);
            if (color != m_color)
            {
                f = true;
            }
        }
        setColor(color);

        if(highlight_anim != null){
            highlight_anim.enabled = true;
        }

        AudioClipManager.instance._HitModeChangeShieldColor();
        AudioClipManager.instance._HitModeHitingShield();
    }

    /// <summary>
    /// Stores the hook position in x and y, which getNext uses as the fly-up offset, counts a
    /// target and starts the death coroutine. hook must still be set here.
    /// </summary>
    public void setOnDead(){

        x = hook.transform.localPosition.x;
        y = hook.transform.localPosition.y;

        BubbleBoard.getInstance().IncreaseTargetCount();
        StartCoroutine(onMorganaDeadProcess());

        if (InGameQuestCounter.instance != null) {
            InGameQuestCounter.instance.UpdateBubbleCount(-1);
        }
    }

    /// <summary>
    /// Waits half a second when another hook exists, otherwise one frame; findNextHook also updates
    /// lastHook as a side effect. If the board reports a pull-down at its current distance, the
    /// boss enters DROP and falls 0.08 per frame until Update hands over to getNext; otherwise
    /// getNext runs now.
    /// </summary>
    IEnumerator onMorganaDeadProcess(){
        if (findNextHook() != null)
        {
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            yield return null;
        }

        float distance  = BubbleBoard.m_instatance.getDistance();
        if (BubbleBoard.m_instatance.isPullDown(distance))
        {
            state = MORGANASTATE.DROP;
            time = 0;
            STEP = -1f;
            stepy = 0.08f;
            ball.SetActive(false);
            m_position = this.transform.localPosition;
        }
        else
        {       
            getNext();       
        }
    }

    /// <summary>
    /// Tints the back and spiral to the color; orange maps to magenta and any unlisted value to
    /// white. For non-negative values the previous pooled ball sprite is released (marked unused,
    /// hidden and unparented). A new ball of that color is then taken from the pool, placed at a
    /// fixed offset and scaled to 0.55.
    /// </summary>
    public void setColor(int color){
        m_color = color;
        
        Color c = Color.blue;
        if ( color == (int)BUBBLECOLOR.BLUE){
            c = Color.blue;
        }else if (color == (int)BUBBLECOLOR.RED){
            c = Color.red;
        }else if (color == (int)BUBBLECOLOR.YELLOW){
            c = Color.yellow;
        }else if (color == (int)BUBBLECOLOR.GREEN){
            c = Color.green;
        }else if (color == (int)BUBBLECOLOR.ORANGE){
            c = Color.magenta;
        }else{
            c = Color.white;
        }
        back.GetComponent<SpriteRenderer>().color = c;
        spiral.GetComponent<SpriteRenderer>().color = c;

        if (color >= 0){
            if (ball != null)
            {
                MSprite ms = ball.GetComponent<MSprite>();
                if (ms != null)
                {
                    ms.setInUsed(false);
                }
                ball.SetActive(false);
                ball.transform.parent = null;
            }
            ball = PoolManager.getInstance().getASprite(color);
            ball.transform.parent = this.transform;
            ball.transform.localPosition = new Vector3(0.5f, -0.165f, 0);
            ball.transform.localScale = new Vector3(0.55f, 0.55f, 0);
            ball.transform.name = "ball";
            ball.GetComponent<SpriteRenderer>().sortingOrder = 3;
            ball.SetActive(true);

            MSprite m = ball.GetComponent<MSprite>();
            if (m != null)
            {
                m.setInUsed(true);
            }
        }
    }

    /// <summary>
    /// Clears the fill flag on every dummy and records the index of bb as lastHook; if bb is not in
    /// the list, lastHook keeps its old value.
    /// </summary>
    public void setHook(Bubble bb){
        hook = bb;
        for (int i = 0; i < dummylist.Count; i++){
            Bubble bi = dummylist[i];
            bi.setMorganaFill(false);
            if (bi.Equals(bb))
            {
                lastHook = i;
            }
        }
    }

    /// <summary>
    /// Clears the fill flag everywhere, then sets it only on the seven dummies of the current
    /// window.
    /// </summary>
    public void checkMorganaFill(){
        int NUM = dummylist.Count;
        for (int i = 0; i < NUM; i++){
            Bubble bb = dummylist[i];
            bb.setMorganaFill(false);
        }
        if (lastHook == 0)
        {
            lastHook = 6;
        }
        for (int i = lastHook; i >= lastHook - 6; i--)
        {
            Bubble bb = dummylist[i];
            bb.setMorganaFill(true);
        }
    }

    /// <summary>
    /// Flies to the next hook from the offset saved in x and y. With no candidate, it deactivates
    /// the boss and its hook and clears the board instead. Either way the target text updates, and
    /// the pooled broken-shield animation 25 plays at the boss's position with a life time of 100.
    /// </summary>
    public void getNext(){
        Bubble bb = findNextHook();
        if (bb != null)
        {
            setHook(bb);
            setFLyFrom(new Vector3(x, y, 0), MORGANASTATE.FLYUP);
        }
        else{
            state = MORGANASTATE.DEAD;
            this.gameObject.SetActive(false);
            hook.gameObject.SetActive(false);
            BubbleBoard.getInstance().doClearAll();
        }
        GameManager.getInstance().setTargetText(BubbleBoard.getInstance().getTargetCount());

        AudioClipManager.instance._HitModeBreakingShield();
        brokenShieldAnim = BubbleBoard.getInstance().getAnimationByID(25);
        brokenShieldAnim.SetActive(true);
        var ms = brokenShieldAnim.GetComponent<MAnimation>();
        ms.setInUsed(true);
        ms.setRebind();
        ms.setLifeTime(100);
        brokenShieldAnim.transform.localPosition = this.transform.localPosition;
    }

    /// <summary>
    /// Searches only when at least seven dummies remain. Among NULL-colored dummies it picks the
    /// one with the smallest getOy, and because of the &lt;= test a later entry wins a tie.
    /// lastHook is set to the chosen index.
    /// </summary>
    Bubble findNextHook(){
        int PNUM = dummylist.Count;
        float minOy = 1000f;
        Bubble bb = null;
        if (PNUM >= 7)
        {
            for (int i = 0; i < PNUM; i++)
            {
                Bubble pb = dummylist[i];
                if (pb.getColor() == (int)BUBBLECOLOR.NULL)
                {
                    if (pb.getOy() <= minOy)
                    {
                        bb = pb;
                        minOy = pb.getOy();
                        lastHook = i;
                    }
                }
            }
        }
        return bb;
    }

    /// <summary>
    /// Starts a fly-in or fly-up toward the hook. x and y become the hook position plus pos. dir is
    /// shrunk to 1/40 of a unit and turned by -50, while normal is turned by 90 and scaled by
    /// 2/180. The shield parts are hidden and the avatar is shown while a DOTween tween does the
    /// actual motion; when the tween ends it calls OnCompleteMove.
    /// </summary>
    public void setFLyFrom(Vector3 pos, MORGANASTATE stateValue){
        time = 0;
        x = hook.transform.localPosition.x + pos.x;
        y = hook.transform.localPosition.y + pos.y;
        dir = new Vector2(- pos.x, -pos.y);
        dir.Normalize();
        dir = new Vector2(dir.x / 40, dir.y / 40);
        Vector2 temp = Util.getInstance().rotate(dir, - 50);
        moveTime = 180;
        normal = Util.getInstance().rotate(dir, 90);
        normal = new Vector2(2 * normal.x / moveTime, 2 * normal.y / moveTime);
        dir = temp;
        state = stateValue;

        if (back != null){
            back.SetActive(false);
        }
        if (spiral != null){
            spiral.SetActive(false);
        }
        if (ball != null){
            ball.SetActive(false);
        }
        if (avatar != null)
        {
            avatar.SetActive(true);
        }


        if (state == MORGANASTATE.FLYTOWARD)
        {
            // Catmull-Rom path from pos through a point 2 left of and 0.5 below the hook, ending
            // on the hook, over flyTowardTime seconds.
            Vector3[] paths = {
                pos,
                new Vector3(hook.transform.localPosition.x - 2f, hook.transform.localPosition.y - 0.5f, hook.transform.localPosition.z),
                hook.transform.localPosition,
            };
            transform.DOLocalPath(paths, flyTowardTime, PathType.CatmullRom, mode:PathMode.Sidescroller2D, resolution:10).OnComplete(OnCompleteMove);
            skeletonAnim.AnimationName = "bay vao khien";    
        }
        else
        {
            // A fly-up goes straight to the new hook in flyUpTime seconds.
            transform.DOLocalMove(hook.transform.localPosition, flyUpTime).OnComplete(OnCompleteMove);
            skeletonAnim.AnimationName = "bay ra khoi khien";
        }
        StartCoroutine(PlaySoundFlying());
    }

    IEnumerator PlaySoundFlying(){
        yield return new WaitForSeconds(0.5f);
        AudioClipManager.instance._HitModeMorganaFlying();
    }

    /// <summary>
    /// Sets the color to NULL, then shows the shield parts again.
    /// </summary>
    public void setOnStatic(){
        setColor((int)BUBBLECOLOR.NULL);

        if (back != null){
            back.SetActive(true);
        }
        if (spiral != null){
            spiral.SetActive(true);
        }
        if (ball != null){
            ball.SetActive(true);
        }
    }

    /// <summary>
    /// Hides all visuals and enters INVISIBLE, in which Update waits for the game's flying state.
    /// </summary>
    public void setOnInvisible()
    {
        if (back != null)
        {
            back.SetActive(false);
        }
        if (spiral != null)
        {
            spiral.SetActive(false);
        }
        if (ball != null)
        {
            ball.SetActive(false);
        }
        if (avatar != null)
        {
            avatar.SetActive(false);
        }
        state = MORGANASTATE.INVISIBLE;
    }

    private void Update()
    {
        time++;
        switch (state){
            // Follows the hook, turns the spiral 0.5 degrees per frame around the boss and
            // re-enables the highlight every 180 frames.
            case MORGANASTATE.STATIC:
                if (hook != null)
                {
                    this.transform.localPosition = hook.transform.localPosition;
                }
                spiral.transform.RotateAround(this.transform.position, Util.getInstance().getNormal1(), 0.5f);
                if (time == 180)
                {
                    time = 0;
                    if (highlight_anim != null){
                        highlight_anim.enabled = true;
                    }                  
                }
                break;

            case MORGANASTATE.FLYTOWARD:
            case MORGANASTATE.FLYUP:
                break;

            case MORGANASTATE.UP:
                // UP moves by STEP times stepy each frame and hands over to getNext at frame 60.
                x += STEP * 0f; y += STEP * stepy;
                m_position.Set(x, y, z);
                this.transform.localPosition = m_position;
                if (time == 60)
                {
                    getNext();
                }
                break;

            case MORGANASTATE.DROP:
                // After the drop setup, STEP is -1 and stepy is 0.08, so y falls 0.08 per frame.
                // Once y is at or below -1.75, the step values are reset before getNext runs.
                x += STEP * 0f; y += STEP * stepy;
                m_position.Set(x, y, z);
                this.transform.localPosition = m_position;
                if (y <= - 1.75f)
                {
                    STEP = 1f;
                    stepy = 0.01f;
                    getNext();
                }
                break;

            case MORGANASTATE.INVISIBLE:
                // Pinned to the start position until the game enters MORGANAFLYING. setFLyFrom
                // then changes the state, so the fly-in starts only once.
                this.transform.localPosition = morganaStartPos;
                if (GameManager.getInstance().state == GameManager.GAMESTATE.MORGANAFLYING)
                {
                    setFLyFrom(morganaStartPos, MORGANASTATE.FLYTOWARD);
                }
                break;

            case MORGANASTATE.DEAD:
                break;
            case MORGANASTATE.EXPLOSION:
                // doLastExplosion lets 25 frames pass before the explosion runs and the board is
                // forced to update.
                if (time == 25)
                {
                    setExplosion();
                    BubbleBoard.getInstance().doForceUpdate();
                }
                break;
        }     
    }

    /// <summary>
    /// Runs when the fly tween ends: the boss becomes STATIC with the counter at 0, marks its seven
    /// dummies and starts the reveal.
    /// </summary>
    void OnCompleteMove()
    {
        state = MORGANASTATE.STATIC;
        checkMorganaFill();
        time = 0;
        setOnStatic();
        StartCoroutine(InitMorgana());
    }

    /// <summary>
    /// Reveal sequence. After 0.1 s a random shield color is set and the ball is shrunk to zero.
    /// After another 0.4 s the idle animation plays, and five 0.1 s scale tweens squash and stretch
    /// the ball up to its resting 0.55. If the game is still in MORGANAFLYING, it then moves to
    /// TUTOR.
    /// </summary>
    IEnumerator InitMorgana()
    {
        highlight_anim.gameObject.SetActive(true);
        ps.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        setColor(BubbleBoard.getInstance().GetRandomColor(false));
        ball.transform.localScale = new Vector3(0f, 0f, 0f);
        highlight_anim.enabled = true;
        yield return new WaitForSeconds(0.4f);
        skeletonAnim.AnimationName = "dung yen";
        ball.transform.DOScale(new Vector3(0.4f, 0.5f, 0f), 0.1f);
        yield return new WaitForSeconds(0.1f);
        ball.transform.DOScale(new Vector3(0.5f, 0.4f, 0f), 0.1f);
        yield return new WaitForSeconds(0.1f);
        ball.transform.DOScale(new Vector3(0.45f, 0.55f, 0f), 0.1f);
        yield return new WaitForSeconds(0.1f);
        ball.transform.DOScale(new Vector3(0.55f, 0.45f, 0f), 0.1f);
        yield return new WaitForSeconds(0.1f);
        ball.transform.DOScale(new Vector3(0.55f, 0.55f, 0f), 0.1f);

        yield return new WaitForSeconds(0.1f);

        ps.SetActive(false);
        if (GameManager.getInstance().state == GameManager.GAMESTATE.MORGANAFLYING)
        {
            GameManager.getInstance().state = GameManager.GAMESTATE.TUTOR;
        }
    }

}
