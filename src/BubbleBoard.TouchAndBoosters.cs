/*
 * Handles player input and booster effects for the bubble-shooting board, as one part of the
 * BubbleBoard partial class. Touches fall into a swap area, a top aiming area or a bottom aiming
 * area. TouchBegan records the starting area in touchArea, TouchMoved draws the aiming line for
 * that area, and TouchEnd fires and resets touchArea to 0. SwappingBubble rotates the fired,
 * waiting and optional post balls under the bubbleSwapping flag, and GetRandomColor picks ball
 * colors from the colors still on the board. The fairy, morphing-wand, dragon and bomb helpers
 * rewrite bubbles through the shared bubbleMap and bubbleList and the flags isFairyApplied and
 * isUsingMorphingWand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public partial class BubbleBoard : MonoBehaviour
{
    /// <summary>
    /// Routes a touch start by screen area. A swap-area touch starts SwappingBubble only when all
    /// of these hold: fired and waiting balls exist, canSwap is set, no effect ball is applying, no
    /// swap is running and the wand is not in use. Setting bubbleSwapping before starting the
    /// coroutine blocks a second swap until the coroutine clears it. A top-area touch either picks
    /// a wand target or starts aiming. Any exception is logged with the current level instead of
    /// being rethrown.
    /// </summary>
    private void TouchBegan(Vector3 pos)
    {
        try {
            touchTime = time;
            if (IsInSwapArea(pos) && !bubbleSwapping)
            {
                if(firedBall==null)
                {
                    // A missing fired ball is only logged here; the null check on the next branch
                    // still keeps the swap from starting.
                    Debug.LogException(new Exception("TouchBegan - firedBall is null- level:" + GlobalData.GetCurrentLevel2()));
                }
                if (firedBall != null && waitBall != null && canSwap)
                {
                    if (!(effball != null && effball.isEffectApllying))
                    {
                        if (!bubbleSwapping && !isUsingMorphingWand)
                        {
                            bubbleSwapping = true;
                            StartCoroutine(SwappingBubble());
                        }
                    }
                }
            }
            else if (IsInTouchTopArea(pos) 
                     && !bubbleSwapping)
            {
                if (isUsingMorphingWand)
                {
                    // The wand target is found by a 2D physics point test at the touch position,
                    // and only a collider tagged BubbleActive is passed on.
                    Collider2D col = Physics2D.OverlapPoint(pos);
                    if (col!=null&&"BubbleActive".Equals(col.gameObject.tag))
                    {
                        if (col == null)
                        {
                            Debug.LogException(new Exception("TouchBegan - col is null" + GlobalData.GetCurrentLevel2()));
                        }

                        if (col.gameObject == null)
                        {
                            Debug.LogException(new Exception("TouchBegan - col.gameObject is null- level:" + GlobalData.GetCurrentLevel2()));
                        }

                        if (col.gameObject.GetComponent<Bubble>() == null)
                        {
                            Debug.LogException(new Exception("TouchBegan - col.gameObject.GetComponent<Bubble>() is null- level:" + GlobalData.GetCurrentLevel2()));
                        }

                        Bubble bub = col.gameObject.GetComponent<Bubble>();
                        
                        // ActiveMorphingWand makes its own eligibility checks, so any tagged
                        // bubble can be handed over here.
                        ActiveMorphingWand(bub);
                    }
                }
                else
                {
                    // touchArea remembers that this gesture began at the top, so TouchMoved and
                    // TouchEnd act only while the finger is in that same area.
                    touchArea = 1;
                    // Calling TouchMoved at once shows the aiming line on the first contact, not
                    // only after the finger moves.
                    TouchMoved(pos);
                }
            }
            else if (IsInTouchBottomArea(pos) 
                     && !bubbleSwapping 
                     && !isUsingMorphingWand 
                     && enableBottomtouchArea)
            {
                // Bottom-area aiming needs enableBottomtouchArea, which LoadedBanner clears and
                // LoadedFailBanner sets again.
                touchArea = 2;
                TouchMoved(pos);
            }
        } catch( Exception err )
        {
            Debug.LogException(new Exception(err.Message + "- level:" + GlobalData.GetCurrentLevel2()));
        }
    }
    /// <summary>
    /// Shows the aiming line for the area where the gesture started, and hides it as soon as the
    /// finger is outside that area.
    /// </summary>
    private void TouchMoved(Vector3 pos)
	{
		if (IsInTouchTopArea (pos) && touchArea == 1) {
			if (firedBall != null && DrawLine.instance != null) {
                DrawLine.instance.ActiveAimingLine (true, pos, false, false);
			}
        }
        else if (IsInTouchBottomArea(pos) && touchArea == 2 && enableBottomtouchArea)
        {
            if (firedBall != null)
            {
                // The aim point is the touch reflected through the fire position, so dragging
                // below the shooter aims the opposite way. Example: firepos (0,-4,0) and a touch
                // at (1,-6,0) give (-1,-2,0), up and to the left of the shooter.
                Vector3 v = 2 * firepos - pos;
                DrawLine.instance.ActiveAimingLine(true, v, true, false);
            }
        }
        else
        {
            // This branch also covers a bottom touch while the bottom area is disabled, and a
            // touch that has left the area of its gesture.
            DrawLine.instance.ActiveAimingLine(false, Vector3.zero, false, false);
        }
    }
    /// <summary>
    /// Shoots only when the finger is released in the area where the gesture began and no swap is
    /// running; a release anywhere else cancels the shot. touchArea is reset and the aiming line
    /// hidden in every case. ChangeAlenaAnimation then schedules the "dung im" animation 1.667
    /// seconds later.
    /// </summary>
    void TouchEnd(Vector3 pos)
    {
        if (IsInTouchTopArea (pos) && !bubbleSwapping && touchArea == 1) {
            if (!(effball != null && effball.isEffectApllying)) {
                if (!GameManager.getInstance().isOnFailed()) {
                    // The character animation changes only when no effect ball is applying and the
                    // game is not in its failed state; the shot below is fired either way.
                    SetAlenaState ("gay bong");                
                }
            }
            doShoot (pos);
        } else if (IsInTouchBottomArea (pos) && !bubbleSwapping && touchArea == 2 && enableBottomtouchArea) {
            if (!(effball != null && effball.isEffectApllying)) {
                if (!GameManager.getInstance().isOnFailed()) {
                    SetAlenaState("gay bong");
                }
            }
            // This is the same reflection as in TouchMoved, so the shot follows the line the
            // player saw while dragging.
            Vector3 tpos = 2 * firepos - pos;
            doShoot(tpos);
        }
        touchArea = 0;
        if (DrawLine.instance != null) {
            DrawLine.instance.ActiveAimingLine (false, Vector3.zero, false, false);
        }
		ChangeAlenaAnimation (1.667f);
    }
    /// <summary>
    /// Raises the bottom bar by 0.9 units and the bucket by 0.68 units over 0.2 seconds, and turns
    /// off bottom-area aiming while they are raised. Their current positions are saved first, so
    /// LoadedFailBanner can move them back. A failure here is logged and does not reach the caller.
    /// </summary>
    public void LoadedBanner()
    {
        try
        {
            bottomPos = bottomBar.transform.position;
            bucketPos = bucket.transform.position;
            LeanTween.move(bottomBar, bottomPos + new Vector3(0f, 0.9f, 0f), 0.2f);
            LeanTween.move(bucket, bucketPos + new Vector3(0f, 0.68f, 0f), 0.2f);
            enableBottomtouchArea = false;
        } catch(Exception e)
        {
            Debug.Log("=============================LoadedBanner:"+e.Message);
        }
    }
    /// <summary>
    /// Moves the bar and bucket back to the positions saved by the latest LoadedBanner call and
    /// turns bottom-area aiming back on.
    /// </summary>
    public void LoadedFailBanner()
    {
        LeanTween.move(bottomBar, bottomPos, 0.2f);
        LeanTween.move(bucket, bucketPos, 0.2f);
        enableBottomtouchArea = true;
    }
    public void ChangeAlenaAnimation(float delaytime)
    {
        // The delayed call is tied to the alena object. SetAlenaState cancels every tween on that
        // object, so setting another animation first also drops this pending switch.
        LeanTween.delayedCall(alena.gameObject, delaytime, ()=> SetAlenaState("dung im"));
    }
    /// <summary>
    /// Rotates the shooter balls. Without a post ball, the fired and waiting balls trade places.
    /// With one, the waiting ball becomes fired, the post ball becomes waiting and the fired ball
    /// becomes the post ball. The references change at once. After 0.1 seconds the balls are sent
    /// along their paths and rescaled, and after another 0.15 seconds they are snapped to their
    /// slots before bubbleSwapping is cleared.
    /// </summary>
    private IEnumerator SwappingBubble()
    {
        AudioClipManager.instance._SwapBubble();
        GameObject t = waitBall;
        if (isUsePostBall)
        {
            waitBall = postBall;
            postBall = firedBall;
            firedBall = t;
        }
        else
        {
            waitBall = firedBall;
            firedBall = t;
        }

        yield return new WaitForSeconds(0.1f);
        if (isUsePostBall)
        {
            postBall.GetComponent<Ball>().swap(postpath);
        }

        // The waiting and post slots show balls at 0.75 scale and the fired slot at full scale. A
        // fire ball's effect object is scaled along with it.
        waitBall.transform.DOScale(new Vector3(0.75f, 0.75f, 1), 0.2f);
        Ball wb = waitBall.GetComponent<Ball>();
        if (wb != null)
        {
            if (wb.isFire())
            {
                wb.getEffectObject().transform.DOScale(new Vector3(0.75f, 0.75f, 0.75f), 0.2f);
            }
            wb.swap(waitpath);
            if (!wb.isRainbow())
            {
                wb.clearRainbowCirleHook();
            }
        }
        firedBall.transform.DOScale(Vector3.one, 0.2f);
        Ball fb = firedBall.GetComponent<Ball>();
        if (fb != null)
        {
            if (fb.isFire())
            {
                fb.getEffectObject().transform.DOScale(Vector3.one, 0.2f);
            }
            fb.swap(firepath);
            if (!fb.isRainbow())
            {
                fb.clearRainbowCirleHook();
            }
        }
        // The aiming line takes the new fired ball's color, or 8 when that ball carries any
        // effect. The GameManager light-bubble coroutine is started for the new fired ball.
        int color = firedBall.GetComponent<Ball>().getColor();
        if (firedBall.GetComponent<Ball>().getEffectID() > 0)
        {
            color = 8;
        }
        DrawLine.instance.SetLineColor(color);

        GameManager manger = GameManager.getInstance();

        StartCoroutine(manger.UpdateLightBubble());
        yield return new WaitForSeconds(0.15f);
        // Snapping to the stored slot positions fixes the final placement wherever the swap paths
        // ended, before swapping is allowed again.
        waitBall.transform.position = waitpos;   
        firedBall.transform.position = firepos;
        if (isUsePostBall)
        {
            postBall.transform.position = postpos;
        }
		bubbleSwapping = false;
    }
    /// <summary>
    /// Makes room for a booster ball. The waiting ball becomes the hidden post ball, and the fired
    /// ball becomes the waiting ball, starting at firepos and sent along waitpath. A fresh pooled
    /// ball, colored by GetRandomColor, becomes the fired ball at firepos.
    /// </summary>
    public void SwappBubbleInUseBooster()
    {
        postBall = waitBall;
        postBall.SetActive(false);
        waitBall = firedBall;
        waitBall.SetActive(true);
        waitBall.transform.localPosition = firepos;
        firedBall = pool.getABall();
        firedBall.SetActive(true);
        firedBall.transform.parent = transform;
        firedBall.transform.localPosition = firepos;

        int id = GetRandomColor(true);
        Ball bl = firedBall.GetComponent<Ball>();
        bl.doInit(id);
        waitBall.GetComponent<Ball>().swap(waitpath);
    }
    /// <summary>
    /// Restores slot scales, 0.75 for waiting and post and 1 for fired, and skips any slot without
    /// a ball.
    /// </summary>
    private void RescaleBall()
    {
        if (waitBall != null)
        {
            waitBall.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
        }
        if (firedBall != null)
        {
            firedBall.transform.localScale = new Vector3(1.0f, 1.0f, 1f);
        }
        if (postBall != null)
        {
            postBall.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
        }
    }
    /// <summary>
    /// Switches the character's looping animation. All pending tweens and delayed calls on the
    /// character are cancelled first, even when the requested animation is already playing, so a
    /// delayed switch from ChangeAlenaAnimation cannot override the new state. Initialize runs only
    /// when the name changes, so asking for the current animation does not restart it.
    /// </summary>
    public void SetAlenaState(string anim)
    {
        try
        {
            if (alena == null)
            {
                Debug.LogException(new Exception("SetAlenaState - alena is null- level:" + GlobalData.GetCurrentLevel2()));
                return;
            }

            if (alena.gameObject == null)
            {
                Debug.LogException(new Exception("SetAlenaState - alena.gameObject is null- level:" + GlobalData.GetCurrentLevel2()));
                return;
            }

            if (alena.AnimationName == null)
            {
                Debug.LogException(new Exception("SetAlenaState - alena.AnimationName is null- level:" + GlobalData.GetCurrentLevel2()));
                return;
            }

            LeanTween.cancel(alena.gameObject);
            if (!anim.Equals(alena.AnimationName))
            {
                alena.AnimationName = anim;
                alena.loop = true;
                alena.Initialize(true);
            }
        }
        catch(Exception e)
        {
            Debug.LogException(new Exception(e.Message+"- level:" + GlobalData.GetCurrentLevel2()));

        }
    }

    /// <summary>
    /// Hides the character and destroys the alena component. Once the destroy takes effect,
    /// SetAlenaState sees alena as null and returns after logging.
    /// </summary>
    public void RemoveAlena()
    {
        alena.gameObject.SetActive(false);
        Destroy(alena);
    }
    /// <summary>
    /// Rerolls the color of each shooter ball whose color no longer appears on the board. One pass
    /// over bubbleList sets a flag for each of the fired, waiting and post balls that has a
    /// matching bubble, and each ball left without a match gets a color from GetRandomColor. Only
    /// the fired ball's reroll also updates the aiming-line color and the light-bubble display,
    /// which follow the fired ball as in SwappingBubble.
    /// </summary>
    private void doCheckBall()
    {
        bool fb = false, wb = false, pb = false ;
        Ball b1 = null;
        if (firedBall != null)
        {
            b1 = firedBall.GetComponent<Ball>();
        }
        Ball b2 = null;
        if (waitBall != null)
        {
            b2 = waitBall.GetComponent<Ball>();
        }
        Ball b3 = null;
        // The post ball is read only when isUsePostBall is set, and the same flag guards every use
        // of b3 below.
        if (isUsePostBall)
        {
            b3 = postBall.GetComponent<Ball>();
        }
        for (int i=0; i < bubbleList.Count; i++)
        {
            Bubble bub = bubbleList[i];
            if (b1 != null)
            {
                if (bub.color == b1.color)
                {
                    if (!fb)
                    {
                        fb = true;
                    }
                }
            }
            if (b2 != null)
            {
                if (bub.color == b2.color)
                {
                    if (!wb)
                    {
                        wb = true;
                    }
                }
            }

            if (isUsePostBall)
            {
                if (bub.color == b3.color)
                {
                    if (!pb)
                    {
                        pb = true;
                    }
                }
            }
        }
        // Example: if the board holds only colors 1 and 3 and the fired ball is 2, fb stays false
        // and the fired ball is recolored to a color drawn from the board.
        if (b1 != null && !fb)
        {
            int newId = GetRandomColor(true);
            b1.changColorTo(newId);
            int color = firedBall.GetComponent<Ball>().getColor();
            if (firedBall.GetComponent<Ball>().getEffectID() > 0)
            {
                color = 8;
            }
            DrawLine.instance.SetLineColor(color);
            GameManager manger = GameManager.getInstance();
            StartCoroutine(manger.UpdateLightBubble());
        }
        if (b2 != null && !wb)
        {
            int newId = GetRandomColor(true);
            b2.changColorTo(newId);
        }

        if (isUsePostBall && !pb)
        {
            int newId = GetRandomColor(true);
            b3.changColorTo(newId);
        }
    }
    private List<Bubble> GetNormalList()
    {
        // A new list is built on each call, so GetRandomColor can remove entries from it as it
        // draws.
        List<Bubble> normalList = new List<Bubble>();
        for (int i=0; i < bubbleList.Count; i++)
        {
            Bubble bub = bubbleList[i];
            if (bub.isNormal() ||bub.isMorganaFilled)
            {
                normalList.Add(bub);
            }
        }
        return normalList;
    }
    /// <summary>
    /// Picks a color by drawing bubbles at random without replacement from GetNormalList. A
    /// Morgana-filled bubble uses the Morgana's own color, and only ids 0 to 4 are accepted. For
    /// ball colors it also limits streaks: once count reaches 2, a draw equal to oldId is drawn
    /// again. Example: after three calls in a row return 2, count is 2, so the fourth call keeps
    /// redrawing while it gets 2.
    /// </summary>
    public int GetRandomColor(bool isBallColor = true)
    {
        int newId = -1;
        int tries = 0;
        List<Bubble> normalList = GetNormalList();
        if (isBallColor)
        {
            if (normalList.Count > 0)
            {
                do
                {
                    Bubble bub = normalList[UnityEngine.Random.Range(0, normalList.Count)];
                    normalList.Remove(bub);
                    newId = bub.color;
                    if (bub.isMorganaFilled)
                    {
                        Morgana eh = (Morgana)bub.getEnemy();
                        if (eh != null)
                        {
                            newId = eh.getMorganaColor();
                        }
                    }
                    tries++;
                    // The break is checked before the while condition. The draw made when tries
                    // reach MAXOFFSET, or when one bubble or fewer are left, is kept even if it
                    // repeats the streak color or lies outside 0 to 4; the range check below still
                    // replaces the latter.
                    if (tries >= MAXOFFSET || normalList.Count <= 1)
                    {
                        break;
                    }
                } while ((count >= 2 && newId == oldId) || newId < 0 || newId > 4);
            } 
            // oldId and count carry the streak across calls: a new color resets count to 0, and a
            // repeat adds 1.
            if (oldId != newId)
            {
                oldId = newId;
                count = 0;
            }
            else
            {
                count++;
            }
        }
        else
        {
            if (normalList.Count > 0)
            {
                do
                {
                    tries++;
                    Bubble bub = normalList[UnityEngine.Random.Range(0, normalList.Count)];
                    normalList.Remove(bub);
                    newId = bub.color;
                    if (bub.isMorganaFilled)
                    {
                        Morgana eh = (Morgana)bub.getEnemy();
                        if (eh != null)
                        {
                            newId = eh.getMorganaColor();
                        }
                    }
                    if (tries >= MAXOFFSET)
                    {
                        break;
                    }
                } while (newId < 0 || newId > 4);
            }
        }

        // This is the fallback when the board has no usable bubble or no draw landed in 0 to 4.
        // Integer Random.Range excludes its upper bound, so the result runs from 0 to
        // dmap.randomColors minus 1.
        if (newId < 0 || newId > 4)
        {
            newId = UnityEngine.Random.Range(0, dmap.randomColors);
        }
        return newId;
    }
    /// <summary>
    /// Runs the fairy booster, one run at a time, guarded by isFairyApplied; a call during a run
    /// does nothing. It picks 3 bubbles in WHEEL mode and 1 otherwise, shows the fairy, and after
    /// 1.4 seconds converts each picked bubble under a magic effect, 0.25 seconds apart. The fairy
    /// and magic objects are destroyed 1.25 seconds after the last conversion, and the flag is then
    /// cleared.
    /// </summary>
    public IEnumerator ActiveFairyEffect()
    {
        if (!isFairyApplied)
        {
            isFairyApplied = true;
            int fairyCount = 0;
            if (m_mode == GlobalData.GameMode.WHEEL)
            {
                fairyCount = 3;
            }
            else
            {
                fairyCount = 1;
            }
            AudioClipManager.instance._FairyPotion();
            // Fewer bubbles than fairyCount come back when fewer eligible bubbles are visible, and
            // only those are converted.
            List<Bubble> bubbles = GetRandomBubblesOnScreen(fairyCount);
            GameObject fairy = Instantiate(PrefabManager.m_instance.fairyPrefab) as GameObject;
            List<GameObject> fairyMagics = new List<GameObject>();
            yield return new WaitForSeconds(1.4f);

            if (bubbles.Count > 0)
            {
                for (int i = 0; i < bubbles.Count; i++)
                {
                    AudioClipManager.instance._FairyPotionTransform();

                    GameObject fairyMagic = Instantiate(PrefabManager.m_instance.fairyMagicPrefab, bubbles[i].transform.position,Quaternion.identity) as GameObject;
                    fairyMagics.Add(fairyMagic);
                    yield return new WaitForSeconds(.25f);
                    ActiveBubbleFairy(bubbles[i]);
                }
            }
            yield return new WaitForSeconds(1.25f);
            Destroy(fairy);
            foreach (GameObject fm in fairyMagics)
            {
                Destroy(fm);
            }

            fairyMagics.Clear();
            isFairyApplied = false;
        }
    }
    /// <summary>
    /// Turns a bubble into one of three special types, chosen with equal odds, and sets its type
    /// id, body color and modifier sprite together. Types 15 and 17 also raise the level's electric
    /// and sleepy flags; type 18 sets neither. Existing effects are cleared, and a bat on the
    /// bubble is set dead with its modifier reset to -1.
    /// </summary>
    private void ActiveBubbleFairy(Bubble bubble)
    {
        int[] typeIds = { 15, 17, 18 };
        int typeId = typeIds[UnityEngine.Random.Range(0,typeIds.Length)];
        int bodyColor = 0;
        int modifierId = 0;
        switch (typeId)
        {
            case 15:
                {
                    bodyColor = 6;
                    isAElectricLevel = true;
                    modifierId = 5;
                    break;
                }
            case 17:
                {
                    isASleepyLevel = true;
                    bodyColor = -7;
                    modifierId = 12;
                    break;
                }
            case 18:
                {
                    bodyColor = -5;
                    modifierId = 16;
                    break;
                }
        }

        bubble.typeId = typeId;
        bubble.color = bodyColor;
        bubble.doSetSprite(PoolManager.getInstance().getASprite(modifierId));
        bubble.clearEffect();

        if (bubble.isBat())
        {
            Bat bat = (Bat)bubble.getEnemy();
            if (bat != null)
            {
                bat.setOnDead();
            }
            bubble.setModifierID(-1);
        }
    }
    /// <summary>
    /// Gathers visible bubbles accepted by CanFairyBubble from a band of rows ending at the bottom
    /// row, then draws up to count of them at random without repeats. Example: with bottom row 12,
    /// topRow becomes 7, and since 12 - 7 is 5 it is moved to 8, so rows 8 to 12 are scanned. With
    /// a bottom row below 5, rows 0 through the bottom row are scanned.
    /// </summary>
    private List<Bubble> GetRandomBubblesOnScreen(int count)
    {
        List<Bubble> listAnswer = new List<Bubble>();
        int topRow = 5;
        if (bubbleMap.getBottomRow() < topRow)
        {
            topRow = 0;
        }
        else
        {
            topRow = bubbleMap.getBottomRow() - topRow;
            if (bubbleMap.getBottomRow() - topRow >= 5)
            {
                topRow = topRow + 1;
            }
        }

        List<Bubble> bubbles = new List<Bubble>();
        for (int i= topRow; i<= bubbleMap.getBottomRow();i++)
        {
            ARow row = bubbleMap.getARow(i);
            for (int j = 0; j < row.GetRowBubblesCount(); j++)
            {
                Bubble bub = row.getBubble(j);
                if (bub != null && bub.isVisible && CanFairyBubble(bub))
                {
                    bubbles.Add(bub);
                }
            }
        }

        for (int i = 0; i < count && bubbles.Count > 0; i++)
        {
            Bubble bub = bubbles[UnityEngine.Random.Range(0, bubbles.Count)];
            listAnswer.Add(bub);
            bubbles.Remove(bub);
        }
        return listAnswer;
    }
    /// <summary>
    /// Accepts colors 0 to 5 plus 13 and 14; bubbles of any other color are never picked by the
    /// fairy.
    /// </summary>
    private bool CanFairyBubble(Bubble bubble)
    {
        return (bubble.color >= 0 && bubble.color < 6)
            || bubble.color == 13 || bubble.color == 14;
    }
    public bool IsUsingFairyItem
    {
        get
        {
            return isUsingFairyItem;
        }
    }


    /// <summary>
    /// Ends the wait in ActiveMorphingWandEffect by clearing isUsingMorphingWand. On confirm, the
    /// flag set here makes the coroutine recolor the bubbles. On cancel, one is added to the stored
    /// count under the CoinManager key for beforeItem's type, the item display is refreshed and the
    /// highlights are removed, so the coroutine finds the confirm flag false and changes nothing.
    /// </summary>
    public void ConfirmMorphingWand(bool confirm)
    {
        if (confirm)
        {
            isMorphingWandConfirmed = true;
            isUsingMorphingWand = false;
        }
        else
        {
            int countItem = PlayerPrefs.GetInt(CoinManager.KEYITEM[(int)beforeItem.type], 0);
            // The pre-increment stores the count plus one; with no stored value, the default 0
            // becomes 1.
            PlayerPrefs.SetInt(CoinManager.KEYITEM[(int)beforeItem.type], ++countItem);
            beforeItem.SetValues();
            ClearMorphingWandEffects();
            isUsingMorphingWand = false;
        }
    }
    /// <summary>
    /// Accepts a wand target only while the wand is armed, the bubble is a kind
    /// CanMorphingWandBubble allows, and it is not a dummy. It clears old highlights, the matched
    /// list and the color census, then opens the confirm dialog. The flag is cleared here, but
    /// StartCoroutine runs the coroutine up to its first yield at once, so isUsingMorphingWand is
    /// true again before this method returns.
    /// </summary>
    public void ActiveMorphingWand(Bubble touchedBubble)
    {
        if (isUsingMorphingWand)
        {
            if (CanMorphingWandBubble(touchedBubble) && !touchedBubble.isDummy())
            {
                ClearMorphingWandEffects();
                if (morphingBubbles.Count > 0)
                {
                    morphingBubbles.Clear();
                }

                totalColorInScene.Clear();
                StateController.state.OpenMorphingConfirm(true);

                isUsingMorphingWand = false;
                StartCoroutine(ActiveMorphingWandEffect(touchedBubble));
            }
        }
    }
    /// <summary>
    /// Highlights every bubble of the target's kind, then waits frame by frame until
    /// ConfirmMorphingWand clears isUsingMorphingWand, and removes the highlights. When confirmed,
    /// every matched bubble, the touched one included, becomes a normal bubble of one new color
    /// different from the target's and gets a short end effect. doCheckBall then rerolls shooter
    /// balls whose color has left the board.
    /// </summary>
    private IEnumerator ActiveMorphingWandEffect(Bubble touchedBubble)
    {
        isUsingMorphingWand = true;
        // This call also refills totalColorInScene with the board's colors 0 to 4, which
        // GetRandomBubbleColor draws from later. The target already passed CanMorphingWandBubble,
        // so a list comes back, not null.
        morphingBubbles = FindAllBubblesSameType(touchedBubble);
        handMidas = Instantiate(PrefabManager.m_instance.handMidas, touchedBubble.transform.position, Quaternion.identity);

        foreach (Bubble bub in morphingBubbles)
        {
            // Instance ids compare game objects, so the touched bubble gets no highlight and only
            // the hand effect marks it.
            if (bub.gameObject.GetInstanceID() != touchedBubble.gameObject.GetInstanceID())
            {
                GameObject effect = getAnimationByID(17);
                effect.SetActive(true);
                MAnimation mAnimation = effect.GetComponent<MAnimation>();
                mAnimation.setInUsed(true);
                mAnimation.setRebind();
                // A lifetime of int.MaxValue keeps the highlight until ClearMorphingWandEffects
                // deactivates it.
                mAnimation.setLifeTime(int.MaxValue);
                mAnimation.transform.parent = bub.transform;
                mAnimation.transform.localPosition = Vector3.zero;
                morphingNormalAnims.Add(mAnimation);
            }
        }
        while (isUsingMorphingWand)
        {
            yield return null;
        }
        ClearMorphingWandEffects();

        if (isMorphingWandConfirmed)
        {
            int randomColorId = GetRandomBubbleColor(touchedBubble.color);
            int randomTypeId = 1;   
            foreach (Bubble bub in morphingBubbles)
            {
                ResetToNormalBubble(bub);
                bub.color = randomColorId;
                bub.typeId = randomTypeId;
                bub.ResetEffect();
                // The sprite is looked up by the new color id itself.
                bub.doSetSprite(PoolManager.getInstance().getASprite(randomColorId));

                GameObject endEffect = getAnimationByID(18);
                endEffect.SetActive(true);
                MAnimation endManim = endEffect.GetComponent<MAnimation>();
                endManim.setInUsed(true);
                endManim.setRebind();
                // The end effect gets a lifetime of 60 and is not added to morphingNormalAnims, so
                // the clear step never touches it.
                endManim.setLifeTime(60);
                endManim.transform.parent = bub.transform;
                endManim.transform.localPosition = Vector3.zero;
            }

            doCheckBall();
            isMorphingWandConfirmed = false;
        }
    }
    /// <summary>
    /// Scans every row of the map. A cloudy target matches all cloudy bubbles whatever their color;
    /// any other target matches non-cloudy bubbles of its own color. Every scanned bubble, matched
    /// or not, goes to AddToListSceneColor, so the scan doubles as a census of colors 0 to 4.
    /// Returns null for an ineligible target and an empty list when the map has no rows.
    /// </summary>
    private List<Bubble> FindAllBubblesSameType(Bubble bubble)
    {
        if (!CanMorphingWandBubble(bubble))
        {
            return null;
        }

        List<Bubble> listAnswer = new List<Bubble>();
        List<ARow> listRow = bubbleMap.GetAllRows();

        if (listRow != null && listRow.Count > 0)
        {
            for (int i = 0; i < listRow.Count; i++)
            {
                List<Bubble> rowBubbles = listRow[i].GetAllBubbles();

                if (rowBubbles != null && rowBubbles.Count > 0)
                {
                    for (int j = 0; j < rowBubbles.Count; j++)
                    {
                        if ((bubble.isCloudy() && rowBubbles[j].isCloudy())
                            || (!bubble.isCloudy() && !rowBubbles[j].isCloudy() && rowBubbles[j].color == bubble.color))
                        {
                            listAnswer.Add(rowBubbles[j]);
                        }
                        AddToListSceneColor(rowBubbles[j]);
                    }
                }
            }
        }
        return listAnswer;
    }
    private void AddToListSceneColor(Bubble bubble)
    {
        // Keeps totalColorInScene a list of distinct colors in the range 0 to 4.
        if(bubble.color >= 0 && bubble.color <= 4 && !totalColorInScene.Contains(bubble.color))
        {
            totalColorInScene.Add(bubble.color);
        }
    }
    /// <summary>
    /// Picks a color other than exceptColor, preferring colors still on the board. When none
    /// remain, it draws from 0 to dmap.randomColors minus 2 and shifts draws at or above
    /// exceptColor up by one, which skips exceptColor with even odds. Example: with randomColors 5
    /// and exceptColor 2, draws 0, 1, 2 and 3 become 0, 1, 3 and 4.
    /// </summary>
    private int GetRandomBubbleColor(int exceptColor)
    {
        totalColorInScene.Remove(exceptColor);
        if (totalColorInScene.Count == 0)
        {
            int other = UnityEngine.Random.Range(0, dmap.randomColors - 1);
            return other >= exceptColor ? other + 1 : other;
        }
        return totalColorInScene[UnityEngine.Random.Range(0, totalColorInScene.Count)];
    }
    /// <summary>
    /// Walks rows upward from the bottom row, stopping before row 0. In the first row with bubbles,
    /// it picks the wand-eligible bubble nearest x = 0 by world position. The starting x of 5 means
    /// a bubble with |x| of 5 or more is never chosen; then getBubbleAt is asked for the point (5,
    /// 5, 0). If that lookup returns null, the next row up is tried.
    /// </summary>
    private Bubble GetBottomBubble()
    {
        Bubble bottomBubble = null;
        for (int i = bubbleMap.getBottomRow(); bottomBubble == null && i > 0; i--)
        {
            ARow row = bubbleMap.getARow(i);

            if (row.GetRowBubblesCount() > 0)
            {
                Vector3 closestBubblePos = new Vector3(5, 5, 0);
                for (int j = 0; j < row.GetRowBubblesCount();j++)
                {
                    if(Mathf.Abs(row.getBubble(j).transform.position.x) < Mathf.Abs(closestBubblePos.x) && CanMorphingWandBubble(row.getBubble(j)))
                    {
                        closestBubblePos = row.getBubble(j).transform.position;
                    }
                }

                bottomBubble = row.getBubbleAt(closestBubblePos);
            }
        }
        return bottomBubble;
    }
    private bool CanMorphingWandBubble(Bubble bubble)
    {
        // The wand accepts spiral, cloudy, frobble, normal and black bubbles.
        return bubble.isSpiral || bubble.isCloudy() || bubble.isFrobble() || bubble.isNormal() || bubble.isBlack();
    }
    /// <summary>
    /// Destroys the hand effect and deactivates every tracked highlight, then empties the list, so
    /// highlights are handled once even when this runs more than once.
    /// </summary>
    private void ClearMorphingWandEffects()
    {
        if (handMidas != null)
        {
            Destroy(handMidas);
        }
        
        if (morphingNormalAnims.Count > 0)
        {
            foreach (MAnimation mAnimation in morphingNormalAnims)
            {
                mAnimation.ManualInActive();
            }
            morphingNormalAnims.Clear();
        }
    }
    /// <summary>
    /// Strips what makes a bubble special before it is recolored: the spiral flag is cleared, a
    /// frobble's enemy object is destroyed and a bat is set dead.
    /// </summary>
    private void ResetToNormalBubble(Bubble bubble)
    {
        if (bubble.isSpiral)
        {
            bubble.isSpiral = false;
        }

        if (bubble.isFrobble())
        {
            Destroy(bubble.getEnemy().gameObject);
        }

        if (bubble.isBat())
        {
            bubble.getEnemy().gameObject.GetComponent<Bat>().setOnDead();
        }
    }
    public bool IsUsingMorphingWand
    {
        get
        {
            return isUsingMorphingWand;
        }
    }

    public Vector3 Ghoshpos
    {
        get
        {
            return ghoshpos;
        }
    }    

    /// <summary>
    /// Looks up six neighbours of bub using the three axis vectors from Util: two along axis1, two
    /// along +axis2 and +axis3, and two along -axis2 and -axis3. Each living dragon found is taken
    /// off the map and bubbleList, marked not alive and added to hotList. It is then set to fly
    /// idle unless it is in ice. dragonList is cleared at the end, so it only holds entries within
    /// one call.
    /// </summary>
    public bool findNeighborDragon(Bubble bub)
    {
        bool res=false;
        float x = bub.transform.localPosition.x;
        float y = bub.transform.localPosition.y;
        float z = bub.transform.localPosition.z;

        Vector2 axis1 = Util.getInstance().getLocalAsix1();
        Vector2 axis2 = Util.getInstance().getLocalAsix2();
        Vector2 axis3 = Util.getInstance().getLocalAsix3();

        Vector3 pos1 = new Vector3(x + axis1.x, y + axis1.y, z);
        Vector3 pos2 = new Vector3(x - axis1.x, y - axis1.y, z);

        Vector3 pos3 = new Vector3(x + axis2.x, y + axis2.y, z);
        Vector3 pos4 = new Vector3(x + axis3.x, y + axis3.y, z);

        Vector3 pos5 = new Vector3(x - axis2.x, y - axis2.y, z);
        Vector3 pos6 = new Vector3(x - axis3.x, y - axis3.y, z);
        Bubble bub1 = null;

        // Each lookup gets a row index hint: the bubble's own row for axis1, one lower for +axis2
        // and +axis3, and one higher for -axis2 and -axis3.
        int deltaIndex = bub.getRowIndex();
        bub1 = bubbleMap.getABubbleAt(pos1, deltaIndex);
        if (bub1 != null && bub1.isDragon())
        {
            dragonList.Add(bub1);
        }

        bub1 = null;
        bub1 = bubbleMap.getABubbleAt(pos2, deltaIndex);
        if (bub1 != null && bub1.isDragon())
        {
            dragonList.Add(bub1);
        }

        bub1 = null;
        bub1 = bubbleMap.getABubbleAt(pos3, deltaIndex - 1);
        if (bub1 != null && bub1.isDragon())
        {
            dragonList.Add(bub1);
        }

        bub1 = null;
        bub1 = bubbleMap.getABubbleAt(pos4, deltaIndex - 1);
        if (bub1 != null && bub1.isDragon())
        {
            dragonList.Add(bub1);
        }

        bub1 = null;
        bub1 = bubbleMap.getABubbleAt(pos5, deltaIndex + 1);
        if (bub1 != null && bub1.isDragon())
        {
            dragonList.Add(bub1);
        }

        bub1 = null;
        bub1 = bubbleMap.getABubbleAt(pos6, deltaIndex + 1);
        if (bub1 != null && bub1.isDragon())
        {
            dragonList.Add(bub1);
        }

        for(int i = 0; i < dragonList.Count; i++)
        {
            Bubble b1 = dragonList[i];
            // The alive check keeps a dragon that has already been taken off the board from being
            // processed again.
            if(b1 != null && b1.getAlive())
            {
                bubbleMap.removeBubble(b1);
                bubbleList.Remove(b1);
                b1.setAlive(false);
                hotList.Add(b1);
                if (b1.isDragon() && !b1.isIce())
                {
                    Dragon one_drag = (Dragon)b1.getEnemy();
                    if (one_drag != null)
                    {
                        one_drag.setFlyIdle();
                    }
                }
            }
        }
        dragonList.Clear();
        return res;
    }

    /// <summary>
    /// Fires up to three bullets from pos, in board-local space, at targets chosen by
    /// findBestDragonBulletTarget; a bullet is created only when a target is found.
    /// dragonBulletTargetList keeps the picks in one volley distinct and is cleared afterwards, so
    /// the next volley can reuse targets.
    /// </summary>
    public void fireDragonBulletAt(Vector3 pos)
    {
        for (int i = 0; i < 3; i++)
        {
            Bubble b1 = findBestDragonBulletTarget();
            if (b1 != null)
            {
                GameObject go_bullet = PrefabManager.getInstacne().getDragonBulletPrefab();
                go_bullet.transform.parent = this.transform;
                go_bullet.transform.localPosition = pos;
                go_bullet.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                DragonBullet bullet = go_bullet.GetComponent<DragonBullet>();
                bullet.fireToTarget(b1);
            }
        }
        dragonBulletTargetList.Clear();
    }
    /// <summary>
    /// Chooses a random bubble from a band of rows. In WHEEL mode the top index is lowered by one.
    /// Otherwise the band is capped so top is at most 7 below bottom. Integer Random.Range excludes
    /// bottom, so the bottom row is never drawn. Up to MAXOFFSET random row and column draws are
    /// tried. A candidate must not be a dragon, must pass isGoodBubbleForDragonBullet and must not
    /// be targeted already; null is returned when every draw fails.
    /// </summary>
    public Bubble findBestDragonBulletTarget()
    {
        Bubble b1 = null;
        bubbleMap.updateBottomTopRow();
        int top = bubbleMap.getTopRow();
        if(m_mode == GlobalData.GameMode.WHEEL)
        {
            if(top > 0)
            {
                top--;
            }
        }
        int bottom = bubbleMap.getBottomRow();
        if (m_mode != GlobalData.GameMode.WHEEL)
        {
            // Example: top 2 and bottom 15 give 13, which is more than 7, so top becomes 8 and
            // rows 8 to 14 are drawn.
            if (bottom - top > 7)
            {
                top = bottom - 7;
            }
        }

        int rndRow = UnityEngine.Random.Range(top, bottom);

        ARow picRow = null;
        bool found = false;
        int count = MAXOFFSET;
        Bubble candidate = null;
        while (!found && count > 0)
        {
            count--;

            rndRow = UnityEngine.Random.Range(top, bottom);
            ARow aRow = bubbleMap.getARow(rndRow);
            int rowCount = aRow.getCount();
            int rndCol = UnityEngine.Random.Range(0, rowCount);
            candidate = aRow.getBubble(rndCol);
            if(candidate != null && !candidate.isDragon()
                && isGoodBubbleForDragonBullet(candidate) && !dragonBulletTargetList.Contains(candidate))
            {
                found = true;
            }
        }

        if(found && candidate != null && !dragonBulletTargetList.Contains(candidate))
        {
            dragonBulletTargetList.Add(candidate);
            b1 = candidate;
        }

        return b1;
    }
    /// <summary>
    /// Rejects birds, mice, frogs, topstar, gear, ghosh and dummy bubbles, and bubbles whose enemy
    /// is a Morgana or a bird; every other bubble can be targeted.
    /// </summary>
    public bool isGoodBubbleForDragonBullet(Bubble bb)
    {
        bool res = true;

        Enemy eh = bb.getEnemy();
        if (bb.isBird() || bb.isMice() || bb.isFrog() ||
            bb.isTopstar() || bb.isGear() || (eh != null && eh.isMorgana()) || bb.isGhosh()
            || (eh != null && eh.isBird())|| bb.isDummy())
        {
            res = false;
        }
        return res;
    }
    /// <summary>
    /// Picks a bubble position for a dragon to hook onto, using the same row band as
    /// findBestDragonBulletTarget. Outside wheel mode it tries up to MAXOFFSET random rows for one
    /// that is not full. In wheel mode any random row in the band is used. The chosen row's
    /// getDragonHookPos gives the result, or null is returned when there is no row.
    /// </summary>
    public Bubble findBestDragonNextHook()
    {
        Bubble b1 = null;
        bubbleMap.updateBottomTopRow();
        int top = bubbleMap.getTopRow();
        if (m_mode == GlobalData.GameMode.WHEEL)
        {
            if (top > 0)
            {
                top--;
            }
        }

        int bottom = bubbleMap.getBottomRow();
        if (m_mode != GlobalData.GameMode.WHEEL)
        {
            if (bottom - top > 7)
            {
                top = bottom - 7;
            }
        }
            
        int rndRow = UnityEngine.Random.Range(top, bottom);

        ARow picRow = null;
        bool found = false;
        if (!getInstance().isOnWheelMode())
        {
            for (int i = 0; !found && i < MAXOFFSET; i++)
            {
                rndRow = UnityEngine.Random.Range(top, bottom);
                ARow aRow = bubbleMap.getARow(rndRow);
                if (!aRow.isFull())
                {
                    picRow = aRow;
                    found = true;
                }
            }
            // When no row that is not full was found, the bottom row is used even if it is full.
            if (picRow == null || (picRow != null && picRow.isFull()))
            {
                picRow = bubbleMap.getARow(bottom);
            }
        }
        else
        {
            rndRow = UnityEngine.Random.Range(top, bottom);
            picRow = bubbleMap.getARow(rndRow);
        }

        if (picRow != null)
        {
            b1 = picRow.getDragonHookPos();
        }

        return b1;
    }

    /// <summary>
    /// Advances the counter of each bomb in bombList that is still a bomb, alive, not in ice and
    /// not under the lava effect. The count is read once before the loop, so bombList must not
    /// shrink while doBombCount runs.
    /// </summary>
    public void doBombCounter()
    {
        int count = bombList.Count;
        for (int i = 0; i < count; i++)
		{
			Bubble bub = bombList[i];
			if (bub.isBomb() && bub.getAlive() && !bub.isIce() && !bub.isLavaEffect())
			{
				bub.doBombCount();
			}
		}
    }
    /// <summary>
    /// Hands row ro of the map to its changeToSpriral; ro must be an index that bubbleMap.getARow
    /// accepts.
    /// </summary>
    public void doBombSpiral(int ro)
    {
        ARow row = bubbleMap.getARow(ro);
        row.changeToSpriral();
    }
}
