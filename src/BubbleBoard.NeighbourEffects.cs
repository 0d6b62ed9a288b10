/*
 * Applies board effects that spread from a bubble to the six cells around it. These include
 * turning a bubble into a monster, spreading and breaking ice, chains of sleepy bubbles and linked
 * gears, and the clearing that follows lava, rainbow and ordinary colour matches. Neighbour cells
 * are found the same way throughout: the bubble's local position plus or minus Util's three axis
 * vectors, looked up in bubbleMap with row, row − 1 or row + 1. Cleared bubbles are taken out of
 * bubbleMap and bubbleList and appended to hotList. doFindHot also uses that shared list to build
 * and roll back match groups. lavaList and rainbowList are emptied here after use.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;

//this class will calculate the neighbours of a bubble and do the related cal
public partial class BubbleBoard : MonoBehaviour
{
    /// <summary>
    /// Turns bub into a monster if any neighbour is an alive, unkilled monster that is not iced and
    /// is not a carnivous leaf or root. All six cells are tested, so changToMonster can be called
    /// more than once for one bub. The parameterless doFindMonster overload runs afterwards.
    /// </summary>
    public void doFindMonster(Bubble bub)
    {

        float xx = bub.transform.localPosition.x;
        float yy = bub.transform.localPosition.y;
        float zz = bub.transform.localPosition.z;

        Vector2 axis1 = Util.getInstance().getLocalAsix1();
        Vector2 axis2 = Util.getInstance().getLocalAsix2();
        Vector2 axis3 = Util.getInstance().getLocalAsix3();

        // uu and dd are the same-row neighbours (±axis1); lu and ru are looked up on index − 1,
        // and ld and rd on index + 1.
        Vector3 uu = new Vector3(xx + axis1.x, yy + axis1.y, zz);
        Vector3 dd = new Vector3(xx - axis1.x, yy - axis1.y, zz);
        Vector3 lu = new Vector3(xx + axis2.x, yy + axis2.y, zz);
        Vector3 ru = new Vector3(xx + axis3.x, yy + axis3.y, zz);
        Vector3 ld = new Vector3(xx - axis2.x, yy - axis2.y, zz);
        Vector3 rd = new Vector3(xx - axis3.x, yy - axis3.y, zz);

        Bubble check = null;

        int index = bub.getRowIndex();

        //up
        check = bubbleMap.getABubbleAt(uu, index);
        if (check != null && check.getAlive() && !check.getKilled() &&
            check.isMonster() && !check.isIce() && !check.isCarnivousLeaf() && !check.isCarnivousRoot())
            bub.changToMonster();

        check = null;
        //down
        check = bubbleMap.getABubbleAt(dd, index);
        if (check != null && check.getAlive() && !check.getKilled() &&
             check.isMonster() && !check.isIce() && !check.isCarnivousLeaf() && !check.isCarnivousRoot())
            bub.changToMonster();

        check = null;
        //left up
        check = bubbleMap.getABubbleAt(lu, index - 1);
        if (check != null &&
            check.getAlive() && !check.getKilled() &&
            check.isMonster() && !check.isIce() && !check.isCarnivousLeaf() && !check.isCarnivousRoot())
            bub.changToMonster();

        check = null;
        //rigtht u
        check = bubbleMap.getABubbleAt(ru, index - 1);
        if (check != null &&
            check.getAlive() && !check.getKilled() &&
            check.isMonster() && !check.isIce() && !check.isCarnivousLeaf() && !check.isCarnivousRoot())
            bub.changToMonster();


        //left down
        check = null;
        check = bubbleMap.getABubbleAt(ld, index + 1);
        if (check != null &&
            check.getAlive() && !check.getKilled() &&
            check.isMonster() && !check.isIce() && !check.isCarnivousLeaf() && !check.isCarnivousRoot())
            bub.changToMonster();

        check = null;
        //right down
        check = bubbleMap.getABubbleAt(rd, index + 1);
        if (check != null &&
            check.getAlive() && !check.getKilled() &&
            check.isMonster() && !check.isIce() && !check.isCarnivousLeaf() && !check.isCarnivousRoot())
            bub.changToMonster();

        doFindMonster();
    }

    /// <summary>
    /// A bubble can take spreading ice unless it is already ice, a gear or a ghosh, or carries a
    /// Morgana or Bird enemy. A Frog enemy also blocks it, except on cells marked isCarnivousDummy,
    /// which stay freezable.
    /// </summary>
    private bool isCanableFrozen(Bubble ball)
    {
        Enemy enemy = ball.getEnemy();
        return
            !ball.isIce() &&
            !ball.isGear() &&
            !ball.isGhosh() &&
            !(enemy != null && enemy.isMorgana()) &&
            !(enemy != null && enemy.isBird()) &&
            !(enemy != null && enemy.isFrog() && !ball.isCarnivousDummy);
    }

    /// <summary>
    /// Picks one neighbour for ice to spread into, or returns null. bub must lie in the local-y
    /// band 1.86 to 5.0 inclusive, while a neighbour must lie strictly inside it. The first alive,
    /// freezable neighbour in the order up, down, upper-left, upper-right, lower-left, lower-right
    /// wins. Example: bub at y 5.0 passes the first check, but a neighbour whose y also works out
    /// to 5.0 is rejected.
    /// </summary>
    public Bubble doFindBubbleForSpreadIce(Bubble bub)
    {
        float iceBottomY = 5.0f;
        float topY = 1.86f;

        if (bub.transform.localPosition.y < topY || bub.transform.localPosition.y > iceBottomY)
            return null;

        float xx = bub.transform.localPosition.x;
        float yy = bub.transform.localPosition.y;
        float zz = bub.transform.localPosition.z;

        Vector2 axis1 = Util.getInstance().getLocalAsix1();
        Vector2 axis2 = Util.getInstance().getLocalAsix2();
        Vector2 axis3 = Util.getInstance().getLocalAsix3();

        Vector3 uu = new Vector3(xx + axis1.x, yy + axis1.y, zz);
        Vector3 dd = new Vector3(xx - axis1.x, yy - axis1.y, zz);
        Vector3 lu = new Vector3(xx + axis2.x, yy + axis2.y, zz);
        Vector3 ru = new Vector3(xx + axis3.x, yy + axis3.y, zz);
        Vector3 ld = new Vector3(xx - axis2.x, yy - axis2.y, zz);
        Vector3 rd = new Vector3(xx - axis3.x, yy - axis3.y, zz);

        Bubble check = null;

        int index = bub.getRowIndex();

        //up
        check = null;
        check = bubbleMap.getABubbleAt(uu, index);
        if (check != null && check.getAlive() && isCanableFrozen(check) &&
            uu.y > topY && uu.y < iceBottomY)
            return check;

        check = null;
        //down
        check = bubbleMap.getABubbleAt(dd, index);
        if (check != null && check.getAlive() && isCanableFrozen(check) &&
            dd.y > topY && dd.y < iceBottomY)
            return check;


        check = null;
        //left up
        check = bubbleMap.getABubbleAt(lu, index - 1);
        if (check != null &&
            check.getAlive() && isCanableFrozen(check) &&
            lu.y > topY && lu.y < iceBottomY)
            return check;

        check = null;
        //right up
        check = bubbleMap.getABubbleAt(ru, index - 1);
        if (check != null &&
            check.getAlive() && isCanableFrozen(check) &&
            ru.y > topY && ru.y < iceBottomY)
            return check;


        check = null;
        //left down
        check = bubbleMap.getABubbleAt(ld, index + 1);
        if (check != null &&
            check.getAlive() && isCanableFrozen(check) &&
            ld.y > topY && ld.y < iceBottomY)
            return check;

        check = null;
        //right down
        check = bubbleMap.getABubbleAt(rd, index + 1);
        if (check != null &&
            check.getAlive() && isCanableFrozen(check) &&
            rd.y > topY && rd.y < iceBottomY)
            return check;

        return null;
    }

    /// <summary>
    /// Starts the break on each alive iced neighbour whose enemy is an Ice. The enemy check guards
    /// the cast, so an iced bubble with a different enemy type is left alone.
    /// </summary>
    public void doFindIce(Bubble bub)
    {

        float xx = bub.transform.localPosition.x;
        float yy = bub.transform.localPosition.y;
        float zz = bub.transform.localPosition.z;

        Vector2 axis1 = Util.getInstance().getLocalAsix1();
        Vector2 axis2 = Util.getInstance().getLocalAsix2();
        Vector2 axis3 = Util.getInstance().getLocalAsix3();

        Vector3 uu = new Vector3(xx + axis1.x, yy + axis1.y, zz);
        Vector3 dd = new Vector3(xx - axis1.x, yy - axis1.y, zz);
        Vector3 lu = new Vector3(xx + axis2.x, yy + axis2.y, zz);
        Vector3 ru = new Vector3(xx + axis3.x, yy + axis3.y, zz);
        Vector3 ld = new Vector3(xx - axis2.x, yy - axis2.y, zz);
        Vector3 rd = new Vector3(xx - axis3.x, yy - axis3.y, zz);

        Bubble check = null;

        int index = bub.getRowIndex();

        //up
        check = null;
        check = bubbleMap.getABubbleAt(uu, index);
        if (check != null && check.getAlive()
            && check.isIce())
        {
            Enemy enemy = check.getEnemy();
            if (enemy != null && enemy.isIce())
            {
                Ice ice = (Ice)enemy;
                ice.setOnBreakIce();
            }
        }

        check = null;
        //down
        check = bubbleMap.getABubbleAt(dd, index);
        if (check != null && check.getAlive()
            && check.isIce())
        {
            Enemy enemy = check.getEnemy();
            if (enemy != null && enemy.isIce())
            {
                Ice ice = (Ice)enemy;
                ice.setOnBreakIce();
            }
        }


        check = null;
        //left up
        check = bubbleMap.getABubbleAt(lu, index - 1);
        if (check != null &&
            check.getAlive()
            && check.isIce())
        {
            Enemy enemy = check.getEnemy();
            if (enemy != null && enemy.isIce())
            {
                Ice ice = (Ice)enemy;
                ice.setOnBreakIce();
            }
        }

        check = null;
        //right up
        check = bubbleMap.getABubbleAt(ru, index - 1);
        if (check != null &&
            check.getAlive()
            && check.isIce())
        {
            Enemy enemy = check.getEnemy();
            if (enemy != null && enemy.isIce())
            {
                Ice ice = (Ice)enemy;
                ice.setOnBreakIce();
            }
        }


        check = null;
        //left down
        check = bubbleMap.getABubbleAt(ld, index + 1);
        if (check != null &&
            check.getAlive()
            && check.isIce())
        {
            Enemy enemy = check.getEnemy();
            if (enemy != null && enemy.isIce())
            {
                Ice ice = (Ice)enemy;
                ice.setOnBreakIce();
            }
        }

        check = null;
        //right down
        check = bubbleMap.getABubbleAt(rd, index + 1);
        if (check != null &&
            check.getAlive()
            && check.isIce())
        {
            Enemy enemy = check.getEnemy();
            if (enemy != null && enemy.isIce())
            {
                Ice ice = (Ice)enemy;
                ice.setOnBreakIce();
            }
        }
    }

    /// <summary>
    /// Clears a sleepy bubble and spreads through its neighbours. An alive bub is taken off the map
    /// and bubbleList, appended to hotList and exploded; a top star first gets setOnDead. Each
    /// alive bubble then found at bub's cell or a neighbour either continues the chain recursively
    /// if it is sleepy, or goes to processEnemyNextToSleepy. The recursion relies on removeBubble
    /// keeping a handled sleepy bubble from being returned by later lookups.
    /// </summary>
    public void doFindSleepy(Bubble bub)
    {
        float xx = bub.transform.localPosition.x;
        float yy = bub.transform.localPosition.y;
        float zz = bub.transform.localPosition.z;

        Vector2 axis1 = Util.getInstance().getLocalAsix1();
        Vector2 axis2 = Util.getInstance().getLocalAsix2();
        Vector2 axis3 = Util.getInstance().getLocalAsix3();

        Vector3 uu = new Vector3(xx + axis1.x, yy + axis1.y, zz);
        Vector3 dd = new Vector3(xx - axis1.x, yy - axis1.y, zz);
        Vector3 lu = new Vector3(xx + axis2.x, yy + axis2.y, zz);
        Vector3 ru = new Vector3(xx + axis3.x, yy + axis3.y, zz);
        Vector3 ld = new Vector3(xx - axis2.x, yy - axis2.y, zz);
        Vector3 rd = new Vector3(xx - axis3.x, yy - axis3.y, zz);

        if (bub != null && bub.getAlive())
        {
            gTime = 0.5f;
            bubbleMap.removeBubble(bub);
            bubbleList.Remove(bub);

            hotList.Add(bub);

            if (bub.isTopstar())
            {
                Enemy enemy = bub.getEnemy();
                if (enemy != null)
                {
                    TopStar t = (TopStar)enemy;
                    t.setOnDead();
                }
            }

         
            bub.doExplosion();
        }

        Bubble check = null;

        int index = bub.getRowIndex();

        check = null;
        // The cell bub occupied is looked up again with its own position and row, in addition to
        // the six neighbours.
        check = bubbleMap.getABubbleAt(bub.transform.localPosition, index);
        if (check != null && check.getAlive())
        {
            if (check.isSleepy())
                doFindSleepy(check);
            else
            {
                processEnemyNextToSleepy(check);
            }
        }


        //up
        check = null;
        check = bubbleMap.getABubbleAt(uu, index);
        if (check != null && check.getAlive())
        {
            if (check.isSleepy())
                doFindSleepy(check);
            else
            {
                processEnemyNextToSleepy(check);
            }
        }

        check = null;
        //down
        check = bubbleMap.getABubbleAt(dd, index);
        if (check != null && check.getAlive())
        {
            if (check.isSleepy())
                doFindSleepy(check);
            else
            {
                processEnemyNextToSleepy(check);
            }
        }


        check = null;
        //left up
        check = bubbleMap.getABubbleAt(lu, index - 1);
        if (check != null &&
            check.getAlive())
        {
            if (check.isSleepy())
                doFindSleepy(check);
            else
            {
                processEnemyNextToSleepy(check);
            }
        }


        check = null;
        //rigtht u
        check = bubbleMap.getABubbleAt(ru, index - 1);
        if (check != null &&
            check.getAlive())
        {
            if (check.isSleepy())
                doFindSleepy(check);
            else
            {
                processEnemyNextToSleepy(check);
            }
        }

        check = null;
        //left down
        check = bubbleMap.getABubbleAt(ld, index + 1);
        if (check != null &&
            check.getAlive())
        {
            if (check.isSleepy())
                doFindSleepy(check);
            else
            {
                processEnemyNextToSleepy(check);
            }
        }

        check = null;
        //right down
        check = bubbleMap.getABubbleAt(rd, index + 1);
        if (check != null &&
            check.getAlive())
        {
            if (check.isSleepy())
                doFindSleepy(check);
            else
            {
                processEnemyNextToSleepy(check);
            }
        }
    }

    /// <summary>
    /// Sets gearAnchor to null on every alive neighbour that is not a gear; neighbouring gears keep
    /// their anchor.
    /// </summary>
    public void doClearGearAnchor(Bubble bub)
    {
        float xx = bub.transform.localPosition.x;
        float yy = bub.transform.localPosition.y;
        float zz = bub.transform.localPosition.z;

        Vector2 axis1 = Util.getInstance().getLocalAsix1();
        Vector2 axis2 = Util.getInstance().getLocalAsix2();
        Vector2 axis3 = Util.getInstance().getLocalAsix3();

        Vector3 uu = new Vector3(xx + axis1.x, yy + axis1.y, zz);
        Vector3 dd = new Vector3(xx - axis1.x, yy - axis1.y, zz);
        Vector3 lu = new Vector3(xx + axis2.x, yy + axis2.y, zz);
        Vector3 ru = new Vector3(xx + axis3.x, yy + axis3.y, zz);
        Vector3 ld = new Vector3(xx - axis2.x, yy - axis2.y, zz);
        Vector3 rd = new Vector3(xx - axis3.x, yy - axis3.y, zz);

        Bubble check = null;

        int index = bub.getRowIndex();

        //up
        check = null;
        check = bubbleMap.getABubbleAt(uu, index);
        if (check != null && check.getAlive() &&
            !check.isGear())
        {
            check.gearAnchor = null;
        }

        check = null;
        //down
        check = bubbleMap.getABubbleAt(dd, index);
        if (check != null && check.getAlive() &&
             !check.isGear())
        {
            check.gearAnchor = null;
        }


        check = null;
        //left up
        check = bubbleMap.getABubbleAt(lu, index - 1);
        if (check != null &&
            check.getAlive() &&
             !check.isGear())
        {
            check.gearAnchor = null;
        }

        check = null;
        //right up
        check = bubbleMap.getABubbleAt(ru, index - 1);
        if (check != null &&
            check.getAlive() &&
             !check.isGear())
        {
            check.gearAnchor = null;
        }


        check = null;
        //left down
        check = bubbleMap.getABubbleAt(ld, index + 1);
        if (check != null &&
            check.getAlive() &&
             !check.isGear())
        {
            check.gearAnchor = null;
        }

        check = null;
        //right down
        check = bubbleMap.getABubbleAt(rd, index + 1);
        if (check != null &&
            check.getAlive() &&
             !check.isGear())
        {
            check.gearAnchor = null;
        }
    }

    /// <summary>
    /// Fires a whole group of touching gears. If bub is an alive gear, it clears the anchors around
    /// it, leaves the map and bubbleList, joins hotList and explodes. Every alive gear neighbour is
    /// then fired the same way recursively. Non-gear neighbours are only unanchored, not removed.
    /// </summary>
    public void doFindGearsFired(Bubble bub)
    {
        float xx = bub.transform.localPosition.x;
        float yy = bub.transform.localPosition.y;
        float zz = bub.transform.localPosition.z;

        Vector2 axis1 = Util.getInstance().getLocalAsix1();
        Vector2 axis2 = Util.getInstance().getLocalAsix2();
        Vector2 axis3 = Util.getInstance().getLocalAsix3();

        Vector3 uu = new Vector3(xx + axis1.x, yy + axis1.y, zz);
        Vector3 dd = new Vector3(xx - axis1.x, yy - axis1.y, zz);
        Vector3 lu = new Vector3(xx + axis2.x, yy + axis2.y, zz);
        Vector3 ru = new Vector3(xx + axis3.x, yy + axis3.y, zz);
        Vector3 ld = new Vector3(xx - axis2.x, yy - axis2.y, zz);
        Vector3 rd = new Vector3(xx - axis3.x, yy - axis3.y, zz);

        if (bub != null && bub.getAlive() && bub.isGear())
        {
            doClearGearAnchor(bub);
            bubbleMap.removeBubble(bub);
            bubbleList.Remove(bub);

            hotList.Add(bub);
            bub.doExplosion();
        }

        Bubble check = null;

        int index = bub.getRowIndex();

        //up
        check = null;
        check = bubbleMap.getABubbleAt(uu, index);
        if (check != null && check.getAlive() && check.isGear())
            doFindGearsFired(check);

        check = null;
        //down
        check = bubbleMap.getABubbleAt(dd, index);
        if (check != null && check.getAlive() && check.isGear())
            doFindGearsFired(check);


        check = null;
        //left up
        check = bubbleMap.getABubbleAt(lu, index - 1);
        if (check != null &&
            check.getAlive() && check.isGear())
            doFindGearsFired(check);

        check = null;
        //right up
        check = bubbleMap.getABubbleAt(ru, index - 1);
        if (check != null &&
            check.getAlive() && check.isGear())
            doFindGearsFired(check);


        check = null;
        //left down
        check = bubbleMap.getABubbleAt(ld, index + 1);
        if (check != null &&
            check.getAlive() && check.isGear())
            doFindGearsFired(check);

        check = null;
        //right down
        check = bubbleMap.getABubbleAt(rd, index + 1);
        if (check != null &&
            check.getAlive() && check.isGear())
            doFindGearsFired(check);
    }

    /// <summary>
    /// Handles a non-sleepy bubble caught by a sleepy chain; ghosh and gear bubbles are left
    /// untouched. A first check kills mice, frogs, frobbles and birds; a bird returns right after,
    /// staying in bubbleMap and bubbleList. A second check explodes a filled Morgana, hands
    /// electric bubbles to getElectricAt and returns, hits spirals, idles dragons and clears
    /// carnivous plants; anything else is set hot. A plus-three bubble adds 3 to the ball count at
    /// most once. Finally the bubble moves from the map and bubbleList to hotList.
    /// </summary>
    public void processEnemyNextToSleepy(Bubble ball)
    {
        Enemy enemy = ball.getEnemy();
        if (ball.isGhosh() || ball.isGear())
        {
            return;
        }

        if (enemy != null && enemy.isMice())
        {
            Mice mice = (Mice)enemy;
            // isOnDead keeps a mouse from being killed twice when two sleepy bubbles reach it.
            if (mice != null && !mice.isOnDead())
            {
                mice.setOnDead();
            }

            ball.doSetHot(false);
        }
        else if (enemy != null && enemy.isFrog())
        {
            Frog mice = (Frog)enemy;
            if (mice != null && !mice.isOnDead())
            {
                mice.addDummyToHotList(hotList);
                mice.setOnDead();
            }

            ball.doSetHot(false);
        }
        else if (ball.isFrobble())
        {
            ball.setKilled(true);

            if (enemy != null && enemy.isIce())
            {
                ((Ice)enemy).setOnBreakIce();
            }
            Frobble3eyes f3 = (Frobble3eyes)ball.getEnemy();
            if (f3 != null)
            {
                f3.setExplosion();
            }

            ball.doSetBroken(false);
        }
        else if (enemy != null && enemy.isBird())
        {
            Bird bird = (Bird)enemy;
            if (bird != null && !bird.isOnDead())
            {
                bird.addDummyToHotList(hotList);
                bird.setOnDead();
            }

            ball.doSetHot(false);
            return;
        }

        if (enemy != null && enemy.isMorgana() && ball.getMorganaFill())
        {
            Morgana morgana = (Morgana)enemy;
            morgana.doExplosion();
        }
        else if (ball.isElectric())
        {
            getElectricAt(ball);
            return;
        }
        else if (ball.isASpriral())
        {
            ball.hitSpiral(true);
        }
        else if (ball.isGear())
        {
            return;
        }
        else if (ball.isDragon())
        {
            if (enemy != null && enemy.isIce())
            {
                ((Ice)enemy).setOnBreakIce();
            }
            Dragon dragon = (Dragon)ball.getEnemy();
            dragon.setFlyIdle();
        }
        else if (ball.isCarnivousLeaf() || ball.isCarnivousRoot())
        {
            ball.clearCarnivous();
        }
        else
        {
            ball.doSetHot(false);
        }


        if (ball.isPlus3())
        {
            if (ball.isAddedBallCount == false)
            {
                ball.isAddedBallCount = true;
                addBallCount(3, false);
            }
        }

        bubbleMap.removeBubble(ball);
        bubbleList.Remove(ball);
        hotList.Add(ball);
    }

    /// <summary>
    /// Resolves every bubble in lavaList, then empties it. Each alive entry is handled by kind.
    /// Iced entries only break their ice, frobbles explode, bats die, dragons go fly-idle,
    /// carnivous plants are cleared, and top stars are killed in CLASSIC mode. Electric entries go
    /// to getElectricAt, unclaimed plus-three bubbles add 3 balls and explode, and sleepy ones
    /// start a sleepy chain; these paths continue early. Every other path ends in the shared tail
    /// that removes the bubble and starts its lava effect.
    /// </summary>
    public void doFindlava(Bubble ball)
    {
        foreach (Bubble bub in lavaList)
        {
            if (bub != null && bub.getAlive())
            {
                if (bub.isElectric())
                {
                    Enemy enemy = bub.getEnemy();
                    if (enemy != null && enemy.isIce())
                    {
                        Ice ice = (Ice)enemy;
                        ice.setOnBreakIce();
                    }
                    getElectricAt(bub);

                    continue;
                }
                else if (bub.isFrobble())
                {
                    Enemy enemy = bub.getEnemy();
                    if (enemy.isIce())
                    {
                        Ice ice = (Ice)enemy;
                        ice.setOnBreakIce();
                    }
                    else if (enemy.isFrobble())
                    {
                        Frobble3eyes f3 = (Frobble3eyes)enemy;
                        Enemy enemy1 = f3.getEnemy();
                        if (bub.isTopstar() && m_mode == GlobalData.GameMode.CLASSIC)
                        {
                            TopStar t = (TopStar)enemy1;
                            t.setOnDead();
                        }

                        f3.setExplosion();
                    }
                }
                else if (bub.isBat())
                {
                    Enemy enemy = bub.getEnemy();
                    if (enemy.isIce())
                    {
                        Ice ice = (Ice)enemy;
                        ice.setOnBreakIce();
                    }
                    else if (enemy.isBat())
                    {
                        Bat bat = (Bat)enemy;
                        bat.setOnDead();
                    }
                }
                else if (bub.isDragon())
                {
                    Enemy enemy = bub.getEnemy();
                    if (enemy.isIce())
                    {
                        Ice ice = (Ice)enemy;
                        ice.setOnBreakIce();
                    }
                    else if (bub.isDragon())
                    {
                        Dragon dragon = (Dragon)enemy;
                        dragon.setFlyIdle();
                    }

                }
                else if (bub.isCarnivousLeaf() || bub.isCarnivousRoot())
                {
                    Enemy enemy = bub.getEnemy();
                    if (enemy.isIce())
                    {
                        Ice ice = (Ice)enemy;
                        ice.setOnBreakIce();
                    }
                    else if (bub.isTopstar())
                    {
                        Carnivous c1 = (Carnivous)enemy;
                        if (c1 != null)
                        {
                            TopStar t1 = (TopStar)c1.getEnemy();
                            if (t1 != null)
                            {
                                t1.setOnDead();
                            }
                        }
                    }

                    bub.clearCarnivous();
                }
                else if (bub.isIce())
                {
                    Enemy enemy = bub.getEnemy();
                    if (enemy.isIce())
                    {
                        Ice ice = (Ice)enemy;
                        ice.setOnBreakIce();
                    }
                }
                else if (bub.isTopstar())
                {
                    Enemy enemy = bub.getEnemy();
                    if (enemy != null && enemy.isIce())
                    {
                        Ice ice = (Ice)enemy;
                        ice.setOnBreakIce();
                    }
                    else if (enemy != null && enemy.isChameleon())
                    {
                        Chameleon c = (Chameleon)enemy;
                        c.clearEnemy();
                    }
                    else if (bub.isSleepy())
                    {
                        // findNeighborSleepy also checks bub's own cell, so this sleepy top star
                        // can start its own chain through doFindSleepy before exploding.
                        findNeighborSleepy(bub);
							
                        bub.doExplosion();
                        continue;
                    }
                    else
                    {
                        if (m_mode == GlobalData.GameMode.CLASSIC)
                        {
                            TopStar t = (TopStar)enemy;
                            t.setOnDead();
                        }
                    }
                }
                else
                {
                    if (bub.isPlus3() && bub.isAddedBallCount == false)
                    {
                        if (bub.isTopstar() && m_mode == GlobalData.GameMode.CLASSIC)
                        {
                            TopStar t = (TopStar)bub.getEnemy();
                            t.setOnDead();
                        }

                        bub.isAddedBallCount = true;
                        addBallCount(3, false);

                        bubbleMap.removeBubble(bub);
                        bubbleList.Remove(bub);
                        hotList.Add(bub);

                        bub.doExplosion();

                        continue;
                    }
                    else if (bub.isSleepy())
                    {
                        findNeighborSleepy(bub);
                        bub.doExplosion();
                        continue;
                    }
                }

                bubbleMap.removeBubble(bub);
                bubbleList.Remove(bub);
                hotList.Add(bub);

                // The lava effect runs for twice the bubble's hot time; a bubble with hot time 5
                // gets setLavaEffect(10).
                int hotTime = bub.getHotTime();
                bub.setLavaEffect(2 * hotTime);
            }

        }

        // Clearing here lets the next lava spread start from an empty list, which AddToLavaList's
        // three-entry limit counts against.
        lavaList.Clear();
    }

    /// <summary>
    /// Clears what a rainbow shot touched. The first pass runs a colour-group search (doFindHot)
    /// from every non-iced entry in rainbowList. The second pass settles each alive entry by kind:
    /// electric ones fire, iced ones break, monsters stay, sleepy ones start a chain, and the rest
    /// leave the map and die. Then, whether alive or not, sleepy entries start a chain, electric
    /// ones are marked as electric hosts and dragons go fly-idle. Finally the rainbow ball itself
    /// is removed and the list emptied.
    /// </summary>
    public void doFindHotByRainbow(Bubble ball)
    {
        foreach (Bubble bub in rainbowList)
        {
            if (bub != null && !bub.isIce())
            {
                // Bubbles cleared by these searches are set not alive, so the second pass's
                // getAlive check skips them.
                doFindHot(bub);
            }
        }

        foreach (Bubble bub in rainbowList)
        {
            if (bub != null && bub.getAlive())
            {
                if (bub.isElectric())
                {
                    getElectricAt(bub);

                    continue;
                }
                else if (bub.isIce())
                {
                    Ice ice = (Ice)bub.getEnemy();
                    if (ice != null)
                    {
                        ice.setOnBreakIce();
                    }
                    continue;
                }
                else if (bub.isMonster())
                {
                    continue;
                }
                else if (bub.isSleepy())
                {
                    gTime = 0.5f;
                    doFindSleepy(bub);
                    continue;
                }
                else if (bub != null && bub.isDragon())
                {
                    Dragon dragon = (Dragon)bub.getEnemy();
                    if (dragon != null)
                    {
                        dragon.setFlyIdle();
                    }
                }
                bubbleMap.removeBubble(bub);
                bubbleList.Remove(bub);
                hotList.Add(bub);

                bub.setAlive(false);
            }

            if (bub != null && bub.isSleepy())
            {
                gTime = 0.5f;
                doFindSleepy(bub);
                continue;
            }
            else if (bub != null && bub.isElectric())
            {
                bub.doSetElectric(true);
                bub.setHostElectric(true);
            }
            else if (bub != null && bub.isDragon())
            {
                Dragon dragon = (Dragon)bub.getEnemy();
                if (dragon != null)
                {
                    dragon.setFlyIdle();
                }
                continue;
            }


        }

        if (ball != null && ball.getAlive())
        {
            bubbleMap.removeBubble(ball);
            bubbleList.Remove(ball);

            hotList.Add(ball);

            ball.setAlive(false);
        }
        rainbowList.Clear();

    }

    /// <summary>
    /// Builds the colour group started by ball at the end of hotList and keeps it only if it is big
    /// enough. listIndex marks where this group starts, so entries from earlier groups are
    /// untouched. A group of three or more, or any group when the shot ball is a rainbow, is
    /// cleared. Otherwise the new entries are unflagged and removed from hotList, and a hint
    /// animation is attached to the shot ball. Monster or gear levels then spread from ball.
    /// </summary>
    public void doFindHot(Bubble ball)
    {
        int preListCount = -1;

        int listIndex = hotList.Count;

        findHotList(ball);

        int curListCount = hotList.Count;

        bool carryOn = true;

        // Each pass rescans every entry from listIndex, not just the newest, and stops when the
        // list length is unchanged. Example: listIndex is 10 and the first call leaves count 11.
        // The first pass scans entry 10 and reaches 13; the second scans 10 to 12 and stays at 13,
        // so the loop ends.
        while (carryOn)
        {
            carryOn = false;
            for (int i = listIndex; i < curListCount; i++)
            {
                Bubble bub = hotList[i];
                findHotList(bub);
            }

            preListCount = curListCount;
            curListCount = hotList.Count;

            if (curListCount != preListCount)
            {
                carryOn = true;
            }
        }

        // From here curListCount is the size of this group alone.
        curListCount = hotList.Count - listIndex;

        if (curListCount >= 3 || (addedball != null && addedball.isRainbow()))
        {
            for (int i = listIndex; i < hotList.Count; i++)
            {
                Bubble bub = hotList[i];

                // hotTopY tracks the highest local y of any bubble in a cleared group; it is only
                // raised here.
                if (bub.transform.localPosition.y > hotTopY)
                {
                    hotTopY = bub.transform.localPosition.y;
                }

                // Branch bubbles over a root stay on the board unless isMustClearCarnivous says
                // they must go; they remain in hotList but stay alive.
                if (isBranchOverRoot(bub) && !isMustClearCarnivous(bub))
                {
                    continue;
                }

                bubbleMap.removeBubble(bub);
                bubbleList.Remove(bub);
                bub.setAlive(false);
            }

            if (isOnWheelMode())
                m_ghosh.playOpenEyes();

        }
        else
        {
            int size = hotList.Count;

            // Walking from the end back to listIndex removes only this group's entries.
            // setNcheck(false) lets these bubbles be matched again by later searches.
            for (int i = size - 1; i >= listIndex; i--)
            {
                Bubble bub = hotList[i];
                bub.setNcheck(false);
                hotList.Remove(bub);
            }

            if (isOnWheelMode())
                m_ghosh.playCloseEyes();

            hitTimeCount = 0;

            // Animation 11 is scaled to bubble size, reset, given a lifetime of 20 and parented to
            // the shot ball at its centre. This path needs addedball to be set, since it is used
            // without a check.
            GameObject arrow = getAnimationByID(11);
            arrow.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1.0f);
            arrow.SetActive(true);
            MAnimation m = arrow.GetComponent<MAnimation>();
            m.setInUsed(true);
            m.setRebind();
            m.setLifeTime(20);

            GameObject ball_go = addedball.getBall();
            arrow.transform.parent = addedball.transform;
            arrow.transform.localPosition = Vector3.zero;
            m.setHook(ball_go);

            // Monster and gear spreading from ball happens only after a group too small to clear.
            if (isAMonsterLevel)
                doFindMonster(ball);
            if (isAGearLevel)
                doFindGear(ball);
        }
    }
}
