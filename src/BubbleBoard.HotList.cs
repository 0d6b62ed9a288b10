/*
 * Places bubbles on the board and removes them when they match, are hit by a fireball or are
 * caught in special effects, keeping the grid map (bubbleMap) and the flat bubbleList in step as
 * bubbles come and go. Matched or destroyed bubbles gather in hotList. findHotList fills it
 * through neighbor search, and doProcessHotList consumes it; the fireball, explosion and bat paths
 * also add to it. resetHotlist then clears both the list and each bubble's check flag. Many
 * removal paths end by setting time to 1, raising iskillprocessed and returning state to ONPLAY,
 * which marks the board for further processing. Enemy-specific rules for carnivorous plants,
 * Morgana, frogs, birds, frobbles and top stars decide whether a bubble leaves the board, changes
 * role or only notifies its enemy.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public partial class BubbleBoard : MonoBehaviour
{
    /// <summary>
    /// Spawns dummy bubbles that let a multi-cell enemy occupy cells around bub, with the layout
    /// chosen by enemy type. The six candidate positions form a hexagon. With a radius of 40 and
    /// REDUCEY of 0, a bubble at (100, 200) on row 5 gives (140, 200) and (60, 200) on row 5, (120,
    /// 240) and (80, 240) on row 4, and (120, 160) and (80, 160) on row 6. A higher y therefore
    /// maps to the previous row index.
    /// </summary>
    public void addDummyToEnemy(Bubble bub, Enemy aEnemy)
    {
        int num = bub.getRowIndex();
        float x = bub.transform.localPosition.x;
        float y = bub.transform.localPosition.y;
        float z = bub.transform.localPosition.z;
        Vector3 vector = new Vector3(x + GameManager.BUBBLE_RADIUS, y, z);
        Vector3 vector2 = new Vector3(x - GameManager.BUBBLE_RADIUS, y, z);
        Vector3 vector3 = new Vector3(x + GameManager.BUBBLE_RADIUS / 2f, y + (GameManager.BUBBLE_RADIUS + GameManager.REDUCEY), z);
        Vector3 vector4 = new Vector3(x - GameManager.BUBBLE_RADIUS / 2f, y + (GameManager.BUBBLE_RADIUS + GameManager.REDUCEY), z);
        Vector3 vector5 = new Vector3(x + GameManager.BUBBLE_RADIUS / 2f, y - (GameManager.BUBBLE_RADIUS + GameManager.REDUCEY), z);
        Vector3 vector6 = new Vector3(x - GameManager.BUBBLE_RADIUS / 2f, y - (GameManager.BUBBLE_RADIUS + GameManager.REDUCEY), z);
        // num2 starts at bub's own row, which is why the first two cases in each loop, the
        // same-row neighbors, never set it.
        Vector3 position = vector;
        int num2 = num;
        // Morgana only spreads when bub has color -1. Each of its six dummies is marked as a root,
        // and bub itself is linked to the enemy only after the loop.
        if (aEnemy.getType() == Enemy.ENEMYTYPE.MORGANA && bub.getColor() == -1)
        {
            for (int i = 0; i < 6; i++)
            {
                if (i == 0)
                {
                    position = vector;
                }
                else if (i == 1)
                {
                    position = vector2;
                }
                else if (i == 2)
                {
                    position = vector3;
                    num2 = num - 1;
                }
                else if (i == 3)
                {
                    position = vector4;
                    num2 = num - 1;
                }
                else if (i == 4)
                {
                    position = vector5;
                    num2 = num + 1;
                }
                else if (i == 5)
                {
                    position = vector6;
                    num2 = num + 1;
                }
                // Dummies come from pool id -2, get the active tag and are parented to the board.
                // Each is registered in both the map and bubbleList and takes the next bubId from
                // the shared bubbbIndex counter.
                GameObject aBubbleByID = this.pool.getABubbleByID(-2);
                aBubbleByID.SetActive(true);
                aBubbleByID.tag = "BubbleActive";
                aBubbleByID.transform.parent = base.transform;
                aBubbleByID.transform.localPosition = position;
                Bubble component = aBubbleByID.GetComponent<Bubble>();
                component.doInit(-2);
                component.setARoot(true);
                this.bubbleMap.addBubble(component, num2);
                this.bubbleList.Add(component);
                component.setEnemy(aEnemy);
                component.bubId = this.bubbIndex++;
            }
            bub.setEnemy(aEnemy);
        }
        else if (aEnemy.getType() == Enemy.ENEMYTYPE.FROG)
        {
            // The frog covers three cells: the two below bub on the next row, plus a third dummy
            // placed on bub's own position and row. Pool id -8 is fetched, but each dummy is
            // initialized with -2.
            for (int i = 0; i < 3; i++)
            {
                if (i == 0)
                {
                    position = vector5;
                    num2 = num + 1;
                }
                else if (i == 1)
                {
                    position = vector6;
                    num2 = num + 1;
                }
                else
                {
                    position = bub.transform.localPosition;
                    num2 = num;
                }
                GameObject aBubbleByID2 = this.pool.getABubbleByID(-8);
                aBubbleByID2.SetActive(true);
                aBubbleByID2.tag = "BubbleActive";
                aBubbleByID2.transform.parent = base.transform;
                aBubbleByID2.transform.localPosition = position;
                Bubble component2 = aBubbleByID2.GetComponent<Bubble>();
                component2.doInit(-2);
                this.bubbleMap.addBubble(component2, num2);
                this.bubbleList.Add(component2);
                component2.setEnemy(aEnemy);
                component2.bubId = this.bubbIndex++;
            }
            bub.setEnemy(aEnemy);
        }
        else if (aEnemy.getType() == Enemy.ENEMYTYPE.MICE)
        {
            // Mice spawn no dummies; bub itself is linked both ways, as the enemy's bubble and as
            // one of its dummies.
            bub.setEnemy(aEnemy);
            aEnemy.addDummy(bub);
        }
        else if (aEnemy.getType() == Enemy.ENEMYTYPE.BIRD)
        {
            // Birds fill all six surrounding cells plus one at bub's own position, seven dummies
            // in all. They are built the same way as the frog's, from pool id -8.
            for (int i = 0; i < 7; i++)
            {
                if (i == 0)
                {
                    position = vector;
                }
                else if (i == 1)
                {
                    position = vector2;
                }
                else if (i == 2)
                {
                    position = vector3;
                    num2 = num - 1;
                }
                else if (i == 3)
                {
                    position = vector4;
                    num2 = num - 1;
                }
                else if (i == 4)
                {
                    position = vector5;
                    num2 = num + 1;
                }
                else if (i == 5)
                {
                    position = vector6;
                    num2 = num + 1;
                }
                else
                {
                    position = bub.transform.localPosition;
                    num2 = num;
                }
                GameObject aBubbleByID3 = this.pool.getABubbleByID(-8);
                aBubbleByID3.SetActive(true);
                aBubbleByID3.tag = "BubbleActive";
                aBubbleByID3.transform.parent = base.transform;
                aBubbleByID3.transform.localPosition = position;
                Bubble component3 = aBubbleByID3.GetComponent<Bubble>();
                component3.doInit(-2);
                this.bubbleMap.addBubble(component3, num2);
                this.bubbleList.Add(component3);
                component3.setEnemy(aEnemy);
                component3.bubId = this.bubbIndex++;
            }
            bub.setEnemy(aEnemy);
        }
    }

    /// <summary>
    /// Returns the same field as getMap.
    /// </summary>
    public AMap getBubbleMap()
    {
        return this.bubbleMap;
    }

    /// <summary>
    /// The pooled animation is detached from any parent, so it sits at the scene root until a
    /// caller reparents it, as the spiral explosions below do with the board.
    /// </summary>
    public GameObject getAnimationByID(int animId)
    {
        GameObject aAnimation = this.pool.getAAnimation(animId);
        aAnimation.transform.parent = null;
        return aAnimation;
    }

    public AMap getMap()
    {
        return this.bubbleMap;
    }

    public void setHited(Bubble ahit)
    {
        this.hited = ahit;
    }

    /// <summary>
    /// Lands a bubble of kind kd at pos on the given row and resolves its immediate effects. The
    /// bubble is also kept in addedball. doProcessHotList reads that field to let a rainbow through
    /// with fewer than three matches, until doForceUpdate or processHitByFireBall clears it.
    /// </summary>
    public Bubble addBubbleAt(int kd, int effectId, Vector3 pos, int row)
    {
        int aid = kd;
        GameObject bubbleByIDfromTop = this.pool.getABubbleByIDfromTop(aid);
        bubbleByIDfromTop.SetActive(true);
        this.addedball = bubbleByIDfromTop.GetComponent<Bubble>();
        bubbleByIDfromTop.tag = "BubbleActive";
        bubbleByIDfromTop.transform.parent = base.transform;
        bubbleByIDfromTop.transform.localPosition = pos;
        this.addedball.doInit(aid);
        this.addedball.doSetStatic();
        this.addedball.doResetAtAdded();
        this.addedball.setEffectId(effectId);
        // Only effect id 2 gets a visible effect sprite here; other ids are stored without one.
        if (effectId == 2)
        {
            this.addedball.setEffectSprite(effectId);
        }
        // When the map already reports this bubble on the row, it is neither added to the map or
        // list again nor re-anchored. In wheel mode a newly registered bubble is anchored to
        // ghoshpos.
        if (!this.bubbleMap.isContains(this.addedball, row))
        {
            this.bubbleMap.addBubble(this.addedball, row);
            this.bubbleList.Add(this.addedball);
            if (this.m_mode == GlobalData.GameMode.WHEEL)
            {
                this.addedball.setAnchorAt(this.ghoshpos);
            }
        }
        if (this.addedball.isRainbowEffect())
        {
            this.findNeighborRainbow(this.addedball);
        }
        else if (this.addedball.isLavaEffect())
        {
            this.doFindMoreLava(this.addedball);
            this.bubbleMap.removeBubble(this.addedball);
            this.bubbleList.Remove(this.addedball);
            this.addedball.doSetHot(false);
        }
        // Every visible frobble opens its eyes on each landing. numOfFrobEyes keeps the highest
        // eye count seen and is never lowered in this method, so once any frobble reports three or
        // more eyes, isNeedAdd3bubble is set.
        foreach (Frobble3eyes current in this.frobbleList)
        {
            if (current != null && current.isVisible())
            {
                current.doOpenEyes();
                if (current.getNumOfEyes() >= this.numOfFrobEyes)
                {
                    this.numOfFrobEyes = current.getNumOfEyes();
                }
            }
        }
        if (this.rotateTime > 0)
        {
            this.addedball.setRotate(this.rotateStep, this.rotateTime);
        }
        if (this.numOfFrobEyes >= 3)
        {
            this.isNeedAdd3bubble = true;
        }
        // Bubbles landing on row 0 become roots; in classic mode they are also checked for a star.
        if (row == 0)
        {
            this.addedball.setARoot(true);
            if (isOnClassicMode())
            {
                this.findStarAt(this.addedball);
            }
        }
        // time is reset to 0 here, whereas the removal paths below set it to 1.
        this.time = 0;
        this.iskillprocessed = true;
        this.state = BubbleBoard.BOARDSTATE.ONPLAY;
        if (this.isAGearLevel)
        {
            this.isNeedDoGearing = true;
        }
        // Each call takes the current bubbIndex and advances it by one, sharing the counter with
        // the dummies spawned in addDummyToEnemy.
        this.addedball.bubId = bubbIndex++;
        return this.addedball;
    }

    public void removeAFrobble(Frobble3eyes afrobble)
    {
        this.frobbleList.Remove(afrobble);
    }

    /// <summary>
    /// Adds ball to hotList only once, using its Ncheck flag as the visited mark, then lets
    /// findNeighbor grow the list from it. The flags stay set until resetHotlist clears them.
    /// </summary>
    private void findHotList(Bubble ball)
    {
        if (!ball.getNcheck())
        {
            ball.setNcheck(true);
            this.hotList.Add(ball);
        }
        this.findNeighbor(ball, this.hotList);
    }

    /// <summary>
    /// Clears the visited flags before emptying the list. Reversing the two steps would leave every
    /// flag set with no list left to walk.
    /// </summary>
    private void resetHotlist()
    {
        for (int i = 0; i < this.hotList.Count; i++)
        {
            Bubble bubble = this.hotList[i];
            bubble.setNcheck(false);
        }
        this.hotList.Clear();
    }

    public int getHitTimeCount()
    {
        return this.hitTimeCount;
    }

    public void setHitTimeCount(int hitcount)
    {
        this.hitTimeCount = hitcount;
    }

    /// <summary>
    /// Resolves the current hot list as a match or a miss. A match needs at least three bubbles, or
    /// a rainbow addedball with fewer. The sound scales with the count: 8 or more plays the top
    /// clip, 5 to 7 the middle one, anything less the basic one. hitTimeCount counts consecutive
    /// matches and drops to 0 on a miss, and the list is reset in either case.
    /// </summary>
    public void doProcessHotList()
    {
        int count = this.hotList.Count;
        this.isHot = false;
        if (count >= 3 || (this.addedball != null && this.addedball.isRainbow()))
        {
            if (count >= 8)
            {
                AudioClipManager.instance._matchsuccess2();
            }
            else if (count >= 5)
            {
                AudioClipManager.instance._matchsuccess1();
            }
            else
            {
                AudioClipManager.instance._matchsuccess0();
            }
            // isHot stays false for a rainbow match below three bubbles, even though the rest of
            // the match handling still runs.
            if (count >= 3)
            {
                this.isHot = true;
            }
            this.hitTimeCount++;
            int num = 0;
            // The bound reads hotList.Count on each pass, so bubbles appended during the loop are
            // processed in the same pass. doClearCarnivous, for instance, appends them through
            // removeABubbleAndProcess.
            for (int i = 0; i < this.hotList.Count; i++)
            {
                Bubble bubble = this.hotList[i];
                // Electric bubbles are handed to getElectricAt and skip the removal steps below.
                if (bubble.isElectric())
                {
                    this.getElectricAt(bubble);
                }
                else
                {
                    // When isBranchOverRoot holds, a carnivorous root either clears the whole
                    // plant, if no other root is in its cluster, or loses its root role. In that
                    // second case it turns into a dummy and, through continue, stays on the board.
                    // Otherwise its plant is killed and the root is removed like any other bubble.
                    if (bubble.isCarnivousRoot())
                    {
                        Carnivous carnivous = (Carnivous)bubble.getEnemy();
                        if (isBranchOverRoot(bubble))
                        {
                            if (isMustClearCarnivous(bubble))
                            {
                                this.doClearCarnivous(bubble);
                                if (carnivous != null)
                                {
                                    carnivous.setDead();
                                }
                            }
                            else
                            {
                                if (carnivous != null)
                                {
                                    carnivous.clearRoot();
                                }
                                bubble.setAsCarnivousDummy();
                                continue;
                            }
                        }
                        else if (carnivous != null)
                        {
                            carnivous.setDead();
                        }
                    }
                    this.bubbleList.Remove(bubble);
                    this.bubbleMap.removeBubble(bubble);
                    // num collects the longest hot time among removed bubbles, and checkTime
                    // becomes that plus 20. Hot times of 5, 12 and 8 give a checkTime of 32.
                    if (bubble.getHotTime() > num)
                    {
                        num = bubble.getHotTime();
                    }
                    // isAddedBallCount makes the three-ball bonus a one-time payout per bubble,
                    // even if the bubble reaches the hot list more than once.
                    if (bubble != null && bubble.isPlus3() && !bubble.isAddedBallCount)
                    {
                        bubble.isAddedBallCount = true;
                        this.addBallCount(3, false);
                    }
                    bubble.doSetHot(false);
                    // After removal, classic-mode top stars go through ClearEnemyAtTop and bats
                    // die. A dragon is told to die only while its bubble is still alive.
                    if (isOnClassicMode() && bubble.isTopstar())
                    {
                        this.ClearEnemyAtTop(bubble, false);
                    }
                    else if (bubble.isBat())
                    {
                        Bat bat = (Bat)bubble.getEnemy();
                        if (bat != null)
                        {
                            bat.setOnDead();
                        }
                    }
                    else if (bubble.getAlive() && bubble.isDragon())
                    {
                        Dragon dragon = (Dragon)bubble.getEnemy();
                        if (dragon != null)
                        {
                            dragon.setOnDead();
                        }
                    }
                }
            }
            this.checkTime = num + 20;
        }
        else
        {
            // A miss ends the streak of consecutive matches.
            this.hitTimeCount = 0;
            AudioClipManager.instance._matchfail0();
        }
        this.resetHotlist();
    }

    /// <summary>
    /// Floods the carnivorous cluster connected to ba into clearCarnivousList and answers whether
    /// ba is its only root. The list is left filled on return; doClearCarnivous rebuilds it from
    /// scratch anyway.
    /// </summary>
    public bool isMustClearCarnivous(Bubble ba)
    {
        this.clearCarnivousList.Clear();
        this.doFindCarnivous(ba);
        bool isClear = true;
        for (int i = 0; i < this.clearCarnivousList.Count; i++)
        {
            Bubble next = this.clearCarnivousList[i];
            if (next != ba && next.isCarnivousRoot())
            {
                isClear = false;
                break;
            }
        }

        return isClear;
    }

    /// <summary>
    /// Rebuilds the cluster and repeats the only-root test. If the test passes, parts whose root is
    /// not destroyed are cleared first. Parts whose root is destroyed are then cleared and sent
    /// through removeABubbleAndProcess, which queues them in hotList and flags the board. If the
    /// test fails, each root-destroyed part's plant is turned into a branch instead. The list is
    /// emptied at the end, so the next search starts clean.
    /// </summary>
    public void doClearCarnivous(Bubble ba)
    {
        this.clearCarnivousList.Clear();
        this.doFindCarnivous(ba);
        int max = this.clearCarnivousList.Count;
        Debug.Log("bub id : " + ba.bubId + ", Carnivous cnt: " + max);
        bool isClearAll = true;
        for (int i = 0; i < max; i++)
        {
            Bubble next = this.clearCarnivousList[i];
            if (next != ba && next.isCarnivousRoot())
            {
                isClearAll = false;
                break;
            }
        }
        if (isClearAll)
        {
            for (int i = 0; i < max; i++)
            {
                Bubble next = this.clearCarnivousList[i];
                if (!next.isRootDestroyed())
                {
                    next.clearCarnivous();
                }
            }
            for (int i = 0; i < max; i++)
            {
                Bubble next = this.clearCarnivousList[i];
                if (next.isRootDestroyed())
                {
                    next.clearCarnivous();
                    this.removeABubbleAndProcess(next);
                }
            }
        }
        else
        {
            for (int i = 0; i < max; i++)
            {
                Bubble next = this.clearCarnivousList[i];
                if (next.isRootDestroyed())
                {
                    Carnivous carnivous = (Carnivous)next.getEnemy();
                    if (carnivous != null)
                    {
                        carnivous.setAsBranch();
                    }
                }
            }
        }

        this.clearCarnivousList.Clear();
    }

    /// <summary>
    /// Looks for a living carnivorous dummy already at bub's position. On the first match it hands
    /// the plant over to bub as its hook, marks bub as a branch and resets the branch order to 11.
    /// It then removes the dummy from map and list and destroys its object. Unity destroys objects
    /// at the end of the frame, and a destroyed entry later compares equal to null, which the null
    /// check skips.
    /// </summary>
    public void findCarnivousForBubble(Bubble bub)
    {
        for (int i = 0; i < this.carnivousList.Count; i++)
        {
            Bubble next = this.carnivousList[i];
            if (next != null)
            {
                if (next.getAlive())
                {
                    if (next.isCarnivousDummy)
                    {
                        if (next.isAtPosition(bub.transform.localPosition))
                        {
                            Carnivous carnivous = (Carnivous)next.getEnemy();
                            carnivous.setHook(bub);
                            bub.setEnemyNoDummy(carnivous);
                            bub.setAsCarnivousBranch();
                            carnivous.resetBranchOrder(11);
                            this.bubbleMap.removeBubble(next);
                            this.bubbleList.Remove(next);
                            UnityEngine.Object.Destroy(next.gameObject);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Depth-first search over the six hex neighbors of bub, using the offsets from Util. The two
    /// axis 1 neighbors share bub's row. The positive axis 2 and axis 3 offsets look one row up
    /// (rowIndex - 1), and the negative ones one row down. Only living carnivorous leaves or roots
    /// are followed, but bub itself is always recorded, even if it is neither.
    /// </summary>
    public void doFindCarnivous(Bubble bub)
    {
        float x = bub.transform.localPosition.x;
        float y = bub.transform.localPosition.y;
        float z = bub.transform.localPosition.z;
        Vector2 localAsix = Util.getInstance().getLocalAsix1();
        Vector2 localAsix2 = Util.getInstance().getLocalAsix2();
        Vector2 localAsix3 = Util.getInstance().getLocalAsix3();
        Vector3 vector = new Vector3(x + localAsix.x, y + localAsix.y, z);
        Vector3 vector2 = new Vector3(x - localAsix.x, y - localAsix.y, z);
        Vector3 vector3 = new Vector3(x + localAsix2.x, y + localAsix2.y, z);
        Vector3 vector4 = new Vector3(x + localAsix3.x, y + localAsix3.y, z);
        Vector3 vector5 = new Vector3(x - localAsix2.x, y - localAsix2.y, z);
        Vector3 vector6 = new Vector3(x - localAsix3.x, y - localAsix3.y, z);
        Bubble bubble = null;
        int rowIndex = bub.getRowIndex();
        if (!this.clearCarnivousList.Contains(bub))
        {
            this.clearCarnivousList.Add(bub);
        }
        // same row
        bubble = bubbleMap.getABubbleAt(vector, rowIndex);
        if (bubble != null && bubble.getAlive())
        {
            if (bubble.isCarnivousLeaf() || bubble.isCarnivousRoot())
            {
                // The Contains check before recursing serves as the visited mark, so cycles in the
                // plant cannot recurse forever. The recursion depth can reach the size of the
                // cluster.
                if (!this.clearCarnivousList.Contains(bubble))
                {
                    this.clearCarnivousList.Add(bubble);
                    this.doFindCarnivous(bubble);
                }
            }
        }
        bubble = null;
        bubble = bubbleMap.getABubbleAt(vector2, rowIndex);
        if (bubble != null && bubble.getAlive())
        {
            if (bubble.isCarnivousLeaf() || bubble.isCarnivousRoot())
            {
                if (!this.clearCarnivousList.Contains(bubble))
                {
                    this.clearCarnivousList.Add(bubble);
                    this.doFindCarnivous(bubble);
                }
            }
        }

        bubble = null;
        bubble = bubbleMap.getABubbleAt(vector3, rowIndex - 1);
        if (bubble != null && bubble.getAlive())
        {
            if (bubble.isCarnivousLeaf() || bubble.isCarnivousRoot())
            {
                if (!this.clearCarnivousList.Contains(bubble))
                {
                    this.clearCarnivousList.Add(bubble);
                    this.doFindCarnivous(bubble);
                }
            }
        }
        bubble = null;
        bubble = bubbleMap.getABubbleAt(vector4, rowIndex - 1);
        if (bubble != null && bubble.getAlive())
        {
            if (bubble.isCarnivousLeaf() || bubble.isCarnivousRoot())
            {
                if (!this.clearCarnivousList.Contains(bubble))
                {
                    this.clearCarnivousList.Add(bubble);
                    this.doFindCarnivous(bubble);
                }
            }
        }
        bubble = null;
        bubble = bubbleMap.getABubbleAt(vector5, rowIndex + 1);
        if (bubble != null && bubble.getAlive())
        {
            if (bubble.isCarnivousLeaf() || bubble.isCarnivousRoot())
            {
                if (!this.clearCarnivousList.Contains(bubble))
                {
                    this.clearCarnivousList.Add(bubble);
                    this.doFindCarnivous(bubble);
                }
            }
        }
        bubble = null;
        bubble = bubbleMap.getABubbleAt(vector6, rowIndex + 1);
        if (bubble != null && bubble.getAlive())
        {
            if (bubble.isCarnivousLeaf() || bubble.isCarnivousRoot())
            {
                if (!this.clearCarnivousList.Contains(bubble))
                {
                    this.clearCarnivousList.Add(bubble);
                    this.doFindCarnivous(bubble);
                }
            }
        }
    }

    /// <summary>
    /// In classic mode, releases the enemy that holds a top-star bubble, handled by enemy type. A
    /// frobble and the top star it holds both die. A bat lets go and dies, a chameleon only lets
    /// go, and a dragon returns to idle flight. A carnivorous plant kills its top star and is
    /// cleared from ba. In any other case the enemy is taken as the top star itself, which dies
    /// only when ba is its hook.
    /// </summary>
    public void ClearEnemyAtTop(Bubble ba, bool isHitByFire = false)
    {
        if (!isOnClassicMode() || !ba.isTopstar())
        {
            return;
        }
        Enemy enemy = ba.getEnemy();
        if (enemy != null && enemy.isFrobble())
        {
            Frobble3eyes frobble3eyes = (Frobble3eyes)enemy;
            // as TopStar yields null for any other held enemy, so only an actual top star is
            // killed.
            TopStar topstar = frobble3eyes.getEnemy() as TopStar;
            if (topstar != null)
            {
                topstar.setOnDead();
            }
            frobble3eyes.setOnDead();
        }
        else if (enemy != null && enemy.isBat())
        {
            Bat bat = (Bat)enemy;
            bat.clearEnemy();
            bat.setOnDead();
        }
        else if (enemy != null && enemy.isChameleon())
        {
            Chameleon cham = (Chameleon)enemy;
            cham.clearEnemy();
        }
        else if (enemy != null && ba.isDragon())
        {
            Dragon dragon = (Dragon)enemy;
            dragon.setFlyIdle();
        }
        else if (enemy != null && (ba.isCarnivousLeaf() || ba.isCarnivousRoot()))
        {
            Carnivous carnivous = (Carnivous)enemy;
            if (carnivous != null)
            {
                TopStar topStar = (TopStar)carnivous.getEnemy();
                if (topStar != null)
                {
                    topStar.setOnDead();
                }
            }
            ba.clearCarnivous();
        }
        else
        {
            TopStar topstar = (TopStar)enemy;
            if (topstar != null && topstar.hook != null && ba == topstar.hook)
            {
                topstar.setOnDead();
            }
        }
    }

    /// <summary>
    /// Removes ba quietly: no animation, no hot list entry and no board flags.
    /// </summary>
    public void removeABubble(Bubble ba)
    {
        this.bubbleMap.removeBubble(ba);
        if (this.bubbleList.Contains(ba))
        {
            this.bubbleList.Remove(ba);
        }
    }

    /// <summary>
    /// Breaks ba, takes it off the board and queues it in hotList; time = 1 and iskillprocessed
    /// mark the board for processing.
    /// </summary>
    public void removeABubbleAndProcess(Bubble ba)
    {
        ba.doSetBroken(false);
        this.bubbleMap.removeBubble(ba);
        this.bubbleList.Remove(ba);
        this.hotList.Add(ba);
        this.iskillprocessed = true;
        this.time = 1;
    }

    /// <summary>
    /// Marks ba dead instead of breaking it and ignores null; otherwise it takes the same steps as
    /// removeABubbleAndProcess.
    /// </summary>
    public void removeABubbleAndProcessEgg(Bubble ba)
    {
        if (ba != null)
        {
            ba.setAlive(false);
            this.bubbleMap.removeBubble(ba);
            this.bubbleList.Remove(ba);
            this.hotList.Add(ba);
            this.iskillprocessed = true;
            this.time = 1;
        }
    }

    /// <summary>
    /// Registers one fireball hit. Only living bubbles count, and each is queued in hotList, marked
    /// dead and flagged as hit by fire before its type decides the rest. Most branches also take it
    /// off the map and list, but electric, sleepy, Morgana, gear and spiral bubbles stay there for
    /// their own handlers. No board flags are set here; processHitByFireBall sets them.
    /// </summary>
    public void addHitByFireBall(Bubble bb)
    {
        if (bb != null && bb.getAlive())
        {
            this.hotList.Add(bb);
            bb.setAlive(false);
            bb.setHotByFire(true);
            Enemy enemy = bb.getEnemy();
            if (bb.isElectric())
            {
                bb.setKilled(true);
                this.getElectricAt(bb);
                this.hotList.Add(bb);
                bb.setHotByFire(true);
            }
            else if (bb.isFrog() || (enemy != null && enemy.isFrog()))
            {
                bb.setKilled(true);
                Frog frog = (Frog)bb.getEnemy();
                if (frog != null)
                {
                    frog.addDummyToHotList(this.hotList);
                    frog.setOnDead();
                }
                this.bubbleMap.removeBubble(bb);
                this.bubbleList.Remove(bb);
                bb.doSetBroken(false);
            }
            else if (bb.isSleepy())
            {
                // Sleepy bubbles set gTime to 0.5 and leave the rest to doFindSleepy.
                this.gTime = 0.5f;
                bb.setKilled(true);
                this.doFindSleepy(bb);
            }
            else if (isOnClassicMode() && bb.isTopstar())
            {
                bb.setKilled(true);
                this.ClearEnemyAtTop(bb, true);
                this.bubbleMap.removeBubble(bb);
                this.bubbleList.Remove(bb);
                bb.doSetBroken(false);
            }
            else if (bb.isMice())
            {
                bb.setKilled(true);
                Mice mice = (Mice)bb.getEnemy();
                if (mice != null)
                {
                    mice.setOnDead();
                }
                this.bubbleMap.removeBubble(bb);
                this.bubbleList.Remove(bb);
                bb.setAlive(false);
            }
            else if (bb.isCarnivousLeaf() || bb.isCarnivousRoot())
            {
                bb.setKilled(true);
                Carnivous carnivous = (Carnivous)bb.getEnemy();
                if (carnivous != null)
                {
                    carnivous.setDead();
                }
                this.bubbleMap.removeBubble(bb);
                this.bubbleList.Remove(bb);
                bb.setAlive(false);
            }
            else if (bb.isBird() || (enemy != null && enemy.isBird()))
            {
                bb.setKilled(true);
                Bird bird = (Bird)bb.getEnemy();
                // The bird adds its dummies only if it isn't already dying, so a later hit on
                // another of its cells doesn't queue them again.
                if (bird != null && !bird.isOnDead())
                {
                    bird.addDummyToHotList(this.hotList);
                    bird.setOnDead();
                }
                this.bubbleMap.removeBubble(bb);
                this.bubbleList.Remove(bb);
                bb.doSetHot(false);
            }
            else if (bb.isFrobble())
            {
                bb.setKilled(true);
                Enemy enemy2 = bb.getEnemy();
                if (enemy2 != null)
                {
                    if (enemy2.isIce())
                    {
                        Ice ice = (Ice)enemy2;
                        ice.setOnBreakIce();
                    }
                    Frobble3eyes frobble3eyes = (Frobble3eyes)bb.getEnemy();
                    if (frobble3eyes != null)
                    {
                        frobble3eyes.setExplosion();
                    }
                }
                this.bubbleMap.removeBubble(bb);
                this.bubbleList.Remove(bb);
                bb.doSetBroken(false);
            }
            else if (enemy != null && enemy.isMorgana())
            {
                Morgana morgana = (Morgana)enemy;
                // Only a filled Morgana cell reacts. If Morgana is alive and this is its last
                // hook, a big hit lands on the hook and the last explosion plays; otherwise a
                // regular explosion plays. An unfilled cell is taken back out of hotList and
                // restored to alive, so the fireball leaves it as it was.
                if (bb.getMorganaFill())
                {
                    bb.setKilled(true);
                    if (morgana.isAlive() && morgana.isLastHook())
                    {
                        this.doBigHitAt(morgana.getHook());
                        morgana.doLastExplosion();
                    }
                    else
                    {
                        morgana.doExplosion();
                    }
                }
                else
                {
                    this.hotList.Remove(bb);
                    bb.setAlive(true);
                    bb.setHotByFire(false);
                    return;
                }
            }
            else if (bb.isGear())
            {
                // Gears go to doFindGearsFired without being marked killed here.
                this.doFindGearsFired(bb);
            }
            else if (bb.isASpriral())
            {
                bb.setKilled(true);
                bb.hitSpiral(true);
                bb.setAlive(false);
            }
            else
            {
                // Handles plain bubbles and the remaining enemy bubbles. Bats die and dragons
                // return to idle flight, and a bubble with the three-ball bonus pays it once. The
                // bubble then leaves the board with its hot state cleared.
                bb.setKilled(true);
                if (bb.isBat())
                {
                    Bat bat = (Bat)bb.getEnemy();
                    if (bat != null)
                    {
                        bat.setOnDead();
                    }

                }
                else if (bb.isDragon())
                {
                    Dragon dragon = (Dragon)bb.getEnemy();
                    if (dragon != null)
                    {
                        dragon.setFlyIdle();
                    }
                }
                if (bb.isPlus3() && !bb.isAddedBallCount)
                {
                    bb.isAddedBallCount = true;
                    this.addBallCount(3, false);
                }
                this.bubbleMap.removeBubble(bb);
                this.bubbleList.Remove(bb);
                bb.doSetHot(false);
            }
        }
    }

    /// <summary>
    /// Flags the board to process the fireball's hot list. hited and addedball are cleared so no
    /// earlier shot is carried into that processing; the steps match doForceUpdate one for one.
    /// </summary>
    public void processHitByFireBall()
    {
        this.iskillprocessed = true;
        this.time = 1;
        this.hited = null;
        this.addedball = null;
        this.state = BubbleBoard.BOARDSTATE.ONPLAY;
    }

    public void setOnFireBall(bool ison)
    {
        this.isOnFireBall = ison;
    }

    public void doRemoveExplosionBubble(Bubble bb)
    {
        // Collects the neighbors of an exploding Morgana bubble into morNeighborList through
        // dropMorganaNeighbor. Several calls can accumulate there before doRemoveMorganaNeighbor
        // consumes the list.
        this.dropMorganaNeighbor(bb, this.morNeighborList);
    }

    /// <summary>
    /// Removes every collected neighbor. Frobbles and dragons die and carnivorous parts are
    /// cleared, then each bubble is broken, taken off the board and queued in hotList. The list is
    /// cleared at the end, so the same neighbors can't be removed twice. No board flags are set
    /// here.
    /// </summary>
    public void doRemoveMorganaNeighbor()
    {
        int count = this.morNeighborList.Count;
        for (int i = 0; i < count; i++)
        {
            Bubble bubble = this.morNeighborList[i];
            if (bubble.isFrobble())
            {
                Frobble3eyes frobble3eyes = (Frobble3eyes)bubble.getEnemy();
                frobble3eyes.setOnDead();
            }
            else if (bubble.isCarnivousLeaf() || bubble.isCarnivousRoot())
            {
                bubble.clearCarnivous();
            }
            else if (bubble.isDragon())
            {
                Dragon dragon = (Dragon)bubble.getEnemy();
                if (dragon != null)
                {
                    dragon.setOnDead();
                }
            }
            this.bubbleMap.removeBubble(bubble);
            this.bubbleList.Remove(bubble);
            this.hotList.Add(bubble);
            bubble.doSetBroken(false);
        }
        this.morNeighborList.Clear();
    }

    public void doRemoveBatBubble(Bubble bb)
    {
        // Queues the bat's bubble and forces processing; this method doesn't take the bubble off
        // the map or list.
        this.hotList.Add(bb);
        this.doForceUpdate();
    }

    /// <summary>
    /// Sets time to 1, raises iskillprocessed, drops hited and addedball, and returns state to
    /// ONPLAY. Clearing addedball keeps doProcessHotList from treating the last landed bubble as a
    /// rainbow match.
    /// </summary>
    public void doForceUpdate()
    {
        this.iskillprocessed = true;
        this.time = 1;
        this.hited = null;
        this.addedball = null;
        this.state = BubbleBoard.BOARDSTATE.ONPLAY;
    }

    /// <summary>
    /// Removes a living bubble from the board and plays its explosion; nothing is queued in hotList
    /// and no board flags are set.
    /// </summary>
    public void doFindBlack(Bubble bub)
    {
        if (bub != null)
        {
            if (bub.getAlive())
            {
                this.bubbleMap.removeBubble(bub);
                this.bubbleList.Remove(bub);
                bub.doSetExplosion(false);
            }
        }
    }

    /// <summary>
    /// Destroys a living bubble in a black-hole blast. A top star on it dies, and the bubble leaves
    /// map and list, goes into hotList and is marked dead. Animation 19 is then placed at its
    /// position with a lifetime of 70. The board flags are set like doForceUpdate's, except that
    /// state is left unchanged.
    /// </summary>
    public void doSpiralExplosion(Bubble bub, bool isasap = false)
    {
        if (bub != null)
        {
            if (bub.getAlive())
            {
                Enemy enemy = bub.getEnemy();
                if (enemy != null && bub.isTopstar())
                {
                    TopStar topstar = (TopStar)enemy;
                    topstar.setOnDead();
                }
                this.bubbleMap.removeBubble(bub);
                if (this.bubbleList.Contains(bub))
                {
                    this.bubbleList.Remove(bub);
                }
                this.hotList.Add(bub);
                bub.setAlive(false);
                AudioClipManager.instance._destroyblackhole();
                GameObject animationByID = this.getAnimationByID(19);
                animationByID.SetActive(true);
                MAnimation component = animationByID.GetComponent<MAnimation>();
                component.setInUsed(true);
                component.setRebind();
                component.setLifeTime(70);
                SkeletonAnimation component2 = animationByID.GetComponent<SkeletonAnimation>();
                component2.Initialize(true);
                // The pooled animation arrives with no parent, so it is reparented to the board
                // before its local position is copied from the bubble; both values are then in the
                // board's local space.
                animationByID.transform.parent = base.transform;
                animationByID.transform.localPosition = bub.transform.localPosition;
                bub.doSetBroken(false);
                this.time = 1;
                this.iskillprocessed = true;
                this.addedball = null;
                this.hited = null;
            }
        }
    }

    /// <summary>
    /// Plays the same blast and breaks the bubble. Map, list, hotList, the alive flag and the board
    /// flags are all left alone.
    /// </summary>
    public void doSpiralExplosionOnDrop(Bubble bub)
    {
        if (bub != null)
        {
            if (bub.getAlive())
            {
                AudioClipManager.instance._destroyblackhole();
                GameObject animationByID = this.getAnimationByID(19);
                animationByID.SetActive(true);
                MAnimation component = animationByID.GetComponent<MAnimation>();
                component.setInUsed(true);
                component.setRebind();
                component.setLifeTime(70);
                SkeletonAnimation component2 = animationByID.GetComponent<SkeletonAnimation>();
                component2.Initialize(true);
                animationByID.transform.parent = base.transform;
                animationByID.transform.localPosition = bub.transform.localPosition;
                bub.doSetBroken(false);
            }
        }
    }

    /// <summary>
    /// Joins bub to the gear chain by copying the direction of the first living gear among its six
    /// neighbors. They are checked in this order: same row +axis1 and -axis1, then row above +axis2
    /// and +axis3, then row below -axis2 and -axis3. If both upper neighbors are gears, the +axis2
    /// one decides. A bub already in chainedList keeps its direction, and with no gear neighbor
    /// nothing changes.
    /// </summary>
    public void doFindGear(Bubble bub)
    {
        float x = bub.transform.localPosition.x;
        float y = bub.transform.localPosition.y;
        float z = bub.transform.localPosition.z;
        Vector2 localAsix = Util.getInstance().getLocalAsix1();
        Vector2 localAsix2 = Util.getInstance().getLocalAsix2();
        Vector2 localAsix3 = Util.getInstance().getLocalAsix3();
        Vector3 vector = new Vector3(x + localAsix.x, y + localAsix.y, z);
        Vector3 vector2 = new Vector3(x - localAsix.x, y - localAsix.y, z);
        Vector3 vector3 = new Vector3(x + localAsix2.x, y + localAsix2.y, z);
        Vector3 vector4 = new Vector3(x + localAsix3.x, y + localAsix3.y, z);
        Vector3 vector5 = new Vector3(x - localAsix2.x, y - localAsix2.y, z);
        Vector3 vector6 = new Vector3(x - localAsix3.x, y - localAsix3.y, z);
        Bubble bubble = null;
        int rowIndex = bub.getRowIndex();
        Bubble bubble2 = null;
        bubble = this.bubbleMap.getABubbleAt(vector, rowIndex);
        if (bubble != null && bubble.getAlive() && bubble.isGear() && bubble2 == null)
        {
            bubble2 = bubble;
        }
        bubble = null;
        bubble = this.bubbleMap.getABubbleAt(vector2, rowIndex);
        if (bubble != null && bubble.getAlive() && bubble.isGear() && bubble2 == null)
        {
            bubble2 = bubble;
        }
        bubble = null;
        bubble = this.bubbleMap.getABubbleAt(vector3, rowIndex - 1);
        if (bubble != null && bubble.getAlive() && bubble.isGear() && bubble2 == null)
        {
            bubble2 = bubble;
        }
        bubble = null;
        bubble = this.bubbleMap.getABubbleAt(vector4, rowIndex - 1);
        if (bubble != null && bubble.getAlive() && bubble.isGear() && bubble2 == null)
        {
            bubble2 = bubble;
        }
        bubble = null;
        bubble = this.bubbleMap.getABubbleAt(vector5, rowIndex + 1);
        if (bubble != null && bubble.getAlive() && bubble.isGear() && bubble2 == null)
        {
            bubble2 = bubble;
        }
        bubble = null;
        bubble = this.bubbleMap.getABubbleAt(vector6, rowIndex + 1);
        if (bubble != null && bubble.getAlive() && bubble.isGear() && bubble2 == null)
        {
            bubble2 = bubble;
        }
        if (bubble2 != null)
        {
            if (!this.chainedList.Contains(bub))
            {
                this.chainedList.Add(bub);
                bub.setGearDirection(bubble2.getGearDirection());
            }
        }
    }
}
