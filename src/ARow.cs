/*
 * Holds the bubbles of one board row and answers occupancy, height, collision and placement
 * questions about them. Each bubble added takes the row's index, which AMap later uses to find its
 * row again. Free slots are found by offsetting from an existing live bubble with the Util axis
 * vectors, rejecting spots already taken or with |x| at or beyond bound. When no slot is free, the
 * placement methods give dumyPosition instead of a real position. Many checks treat a bubble as
 * present only when it is non-null, alive and not killed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ARow
{
    /// <summary>
    /// Sentinel returned when no free slot exists; callers compare against it with Equals.
    /// </summary>
    public static Vector3 dumyPosition = new Vector3(0f, -1000f, 0f);
    private List<Bubble> row = new List<Bubble>();
    private int rIndex = -1;
    /// <summary>
    /// Largest allowed |x| for a new position: RIGHTWALL minus half of BUBBLE_RADIUS, plus 0.001 so
    /// a position exactly at that limit still passes the strict comparison.
    /// </summary>
    private float bound = GameManager.RIGHTWALL - GameManager.BUBBLE_RADIUS / 2f + 0.001f;

    public ARow()
    {
    }

    private void Start()
    {
    }

    /// <summary>
    /// Stamps this row's index onto the bubble, so setRowIndex must be called before bubbles are
    /// added. Later index changes are not passed on to bubbles already here.
    /// </summary>
    public void addABubble(Bubble bub)
    {
        bub.setRowIndex(rIndex);
        row.Add(bub);
    }

    public void removeABubble(Bubble bub)
    {
        if (row.Contains(bub))
        {
            row.Remove(bub);
        }
    }

    public void setRowIndex(int index)
    {
        rIndex = index;
    }

    public int getRowIndex()
    {
        return rIndex;
    }

    public int getCount()
    {
        return row.Count;
    }

    public Bubble getBubble(int index)
    {
        Bubble result = null;
        if (index >= 0 && index < row.Count)
        {
            result = row[index];
        }
        return result;
    }

    /// <summary>
    /// Returns the first bubble at pos in insertion order, whether dead or alive.
    /// </summary>
    public Bubble getBubbleAt(Vector3 pos)
    {
        Bubble result = null;
        bool found = false;
        for (int i = row.Count, j = 0; j < i; j++)
        {
            if (found)
            {
                break;
            }
            Bubble bubble = row[j];
            if (bubble.isAtPosition(pos))
            {
                result = bubble;
                found = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Unlike getBubbleAt, this counts only live bubbles and scans from the end of the list.
    /// </summary>
    public bool isABubbleAtPosition(Vector3 apos)
    {
        int count = row.Count;
        bool result = false;
        for (int i = count - 1; i >= 0; i--)
        {
            Bubble bubble = row[i];
            if (bubble.getAlive() && bubble.isAtPosition(apos))
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Bubbles are reset, marked unused and deactivated, but they stay in the list.
    /// </summary>
    public void doReset()
    {
        for (int i = row.Count, j = 0; j < i; j++)
        {
            Bubble bubble = row[j];
            bubble.doReset();
            bubble.setInUsed(false);
            bubble.gameObject.SetActive(false);
        }
    }

    public bool isContains(Bubble bub)
    {
        return row.Contains(bub);
    }

    /// <summary>
    /// Ignores null, dead, killed and isCarnivousDummy bubbles. isContainsCheck below is the same
    /// test without the dummy exclusion and is the one used for slot finding.
    /// </summary>
    public bool isContains(Vector3 pos)
    {
        int count = row.Count;
        bool result = false;
        for (int i = 0; i < count; i++)
        {
            Bubble bubble = row[i];
            if (bubble != null && bubble.getAlive() && !bubble.getKilled() && bubble.isAtPosition(pos) && !bubble.isCarnivousDummy)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public bool isContainsCheck(Vector3 pos)
    {
        int count = row.Count;
        bool result = false;
        for (int i = 0; i < count; i++)
        {
            Bubble bubble = row[i];
            if (bubble != null && !bubble.getKilled() && bubble.getAlive() && bubble.isAtPosition(pos))
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// True when no entry is a live, unkilled bubble, so an empty row or one holding only dead
    /// bubbles counts as clear.
    /// </summary>
    public bool isClear()
    {
        int count = row.Count;
        bool result = true;
        for (int i = 0; i < count; i++)
        {
            if (!result)
            {
                break;
            }
            Bubble bubble = row[i];
            if (bubble != null && bubble.getAlive() && !bubble.getKilled())
            {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Same condition as isClear; AMap.checkRowIsok uses it to decide whether to empty a row.
    /// </summary>
    public bool isAllKilled()
    {
        int count = row.Count;
        bool result = true;
        for (int i = 0; i < count; i++)
        {
            Bubble bubble = row[i];
            if (bubble != null && bubble.getAlive() && !bubble.getKilled())
            {
                result = false;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// True as soon as any bubble reports isOnVisible, whatever its alive state.
    /// </summary>
    public bool isVisible()
    {
        int count = row.Count;
        bool result = false;
        for (int i = 0; i < count; i++)
        {
            if (result)
            {
                break;
            }
            Bubble bubble = row[i];
            if (bubble != null && bubble.isOnVisible())
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Drops the references only; the bubbles themselves are not reset or deactivated.
    /// </summary>
    public void doClear()
    {
        row.Clear();
    }

    /// <summary>
    /// Starts at 1000 and takes a live bubble's Y whenever its isHigher check against the running
    /// value is false. A row with no live bubble returns 1000.
    /// </summary>
    public float getY()
    {
        float lowestY = 1000f;
        int count = row.Count;
        if (row != null)
        {
            for (int i = count - 1; i >= 0; i--)
            {
                Bubble bubble = row[i];
                if (bubble.getAlive())
                {
                    if (!bubble.isHigher(lowestY))
                    {
                        lowestY = bubble.getY();
                    }
                }
            }
        }
        return lowestY;
    }

    /// <summary>
    /// Same scan using isAbsoluteHigher and getAbsoluteY, and also 1000 when no bubble is alive.
    /// </summary>
    public float getAbsoluteY()
    {
        float lowestY = 1000f;
        int count = row.Count;
        if (row != null)
        {
            for (int i = count - 1; i >= 0; i--)
            {
                Bubble bubble = row[i];
                if (bubble.getAlive())
                {
                    if (!bubble.isAbsoluteHigher(lowestY))
                    {
                        lowestY = bubble.getAbsoluteY();
                    }
                }
            }
        }
        return lowestY;
    }

    /// <summary>
    /// Only live bubbles are moved.
    /// </summary>
    public void doPullUpDown(float distance)
    {
        int count = row.Count;
        for (int i = count - 1; i >= 0; i--)
        {
            Bubble bubble = row[i];
            if (bubble != null && bubble.getAlive())
            {
                bubble.setPullUpDown(distance);
            }
        }
    }

    /// <summary>
    /// Scans from the newest bubble back and returns the first one the ball reports a collision
    /// with; no alive check is made here.
    /// </summary>
    public Bubble isCollideBall(Ball ba)
    {
        int count = row.Count;
        Bubble result = null;
        bool found = false;
        for (int i = count - 1; i >= 0; i--)
        {
            if (found)
            {
                break;
            }
            Bubble bubble = row[i];
            if (bubble != null && ba.isCollideWith(bubble))
            {
                found = true;
                result = bubble;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// True when any live bubble's absolute distance to pos is under 0.4.
    /// </summary>
    public bool isDotOverRow(Vector3 pos)
    {
        int count = row.Count;
        bool result = false;
        for (int i = count - 1; i >= 0; i--)
        {
            if (result)
            {
                break;
            }
            Bubble bubble = row[i];
            if (bubble != null && bubble.getAlive() && bubble.getAbsoluteDistanceTo(pos) < 0.4f)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the chosen position, or dumyPosition with nothing added. A placed bubble copies the
    /// pull time and step of the bubble at index 0 when that pull time is positive. Index 0 exists
    /// here because a free slot is only found next to an existing bubble.
    /// </summary>
    public Vector3 addRandom(Bubble bub)
    {
        Vector3 emptyPosition = getEmptyPosition();
        if (!emptyPosition.Equals(dumyPosition))
        {
            bub.transform.localPosition = emptyPosition;
            addABubble(bub);
            int pullTime = getBubble(0).getPullTime();
            float step = getBubble(0).getStep();
            if (pullTime > 0)
            {
                bub.setPullUpDown(pullTime, step);
            }
        }
        return emptyPosition;
    }

    /// <summary>
    /// Returns the first live, unkilled bubble in insertion order that BubbleBoard accepts as the
    /// next bat position, or null.
    /// </summary>
    public Bubble getBatHookPos()
    {
        Bubble bubble = null;
        for (int i = row.Count, j = 0; j < i; j++)
        {
            Bubble candidate = row[j];
            if (candidate != null && candidate.getAlive() && !candidate.getKilled() && BubbleBoard.getInstance().isBestNextBatPosition(candidate))
            {
                bubble = candidate;
                break;
            }
        }
        return bubble;
    }

    /// <summary>
    /// Same search for the dragon, but it also skips bubbles for which isDragon or isGhosh is true.
    /// </summary>
    public Bubble getDragonHookPos()
    {
        Bubble bubble = null;
        for (int i = row.Count, j = 0; j < i; j++)
        {
            Bubble candidate = row[j];
            if (candidate != null && candidate.getAlive() && !candidate.getKilled() && !candidate.isDragon() && !candidate.isGhosh() && BubbleBoard.getInstance().isBestNextDragonPosition(candidate))
            {
                bubble = candidate;
                break;
            }
        }
        return bubble;
    }

    /// <summary>
    /// Tries each live, unkilled bubble without isOnBatFly that is not a pet dummy, in insertion
    /// order, and returns the first neighbour slot getPositionInRow finds. An empty row yields
    /// dumyPosition.
    /// </summary>
    public Vector3 getEmptyPosition()
    {
        int count = row.Count;
        Vector3 result = dumyPosition;
        for (int i = 0; i < count; i++)
        {
            Bubble bubble = row[i];
            if (bubble != null && bubble.getAlive() && !bubble.isOnBatFly && !bubble.getKilled() && !bubble.isAPetDummy())
            {
                result = getPositionInRow(bubble);
                if (!result.Equals(dumyPosition)) break;
            }
        }
        return result;
    }

    /// <summary>
    /// The candidates are the bubble's position plus and minus the getLocalAsix1 vector, with the
    /// right one tried first. A candidate is taken only if no live, unkilled bubble sits there and
    /// its |x| is below bound: with x 3.0, axis x 0.5 and bound 3.2, 3.5 fails and 2.5 is used if
    /// free.
    /// </summary>
    public Vector3 getPositionInRow(Bubble bb)
    {
        float x = bb.transform.localPosition.x;
        float y = bb.transform.localPosition.y;
        float z = bb.transform.localPosition.z;
        Vector2 localAsix = Util.getInstance().getLocalAsix1();
        Vector3 rightPos = new Vector3(x + localAsix.x, y + localAsix.y, z);
        Vector3 leftPos = new Vector3(x - localAsix.x, y - localAsix.y, z);
        Vector3 result = rightPos;
        bool found = false;
        if (!isContainsCheck(rightPos) && Mathf.Abs(rightPos.x) < bound)
        {
            result = rightPos;
            found = true;
        }
        if (!found && !isContainsCheck(leftPos) && Mathf.Abs(leftPos.x) < bound)
        {
            result = leftPos;
            found = true;
        }
        if (found)
        {
            return result;
        }
        return dumyPosition;
    }

    /// <summary>
    /// Empty rows are never full, and 11 or more bubbles always are. An odd-indexed row is full at
    /// exactly 10, so row 3 with 10 bubbles is full while row 2 with 10 is not by these counts.
    /// These counts include dead and killed bubbles.
    /// </summary>
    public bool isFull()
    {
        if (getCount() <= 0)
        {
            return false;
        }
        if (getCount() >= 11)
        {
            return true;
        }
        if (getRowIndex() % 2 == 1 && getCount() == 10)
        {
            return true;
        }
        int aliveCount = 0;
        foreach (Bubble bubble in row)
        {
            if (bubble != null && bubble.getAlive() && !bubble.getKilled())
            {
                aliveCount++;
            }
        }
        return aliveCount >= 11;
    }

    /// <summary>
    /// Called on the row below bb. The slot at bb minus getLocalAsix3 is tried first, then bb minus
    /// getLocalAsix2; each must be free in this row and within bound. The new bubble copies bb's
    /// pull time and step when that time is positive. When both slots are taken, the new bubble is
    /// not added anywhere.
    /// </summary>
    public void addBubbleBelow(Bubble bb, Bubble newBubble)
    {
        float x = bb.transform.localPosition.x;
        float y = bb.transform.localPosition.y;
        float z = bb.transform.localPosition.z;
        Vector2 asix2 = Util.getInstance().getLocalAsix2();
        Vector2 asix3 = Util.getInstance().getLocalAsix3();
        Vector3 firstBelow = new Vector3(x - asix2.x, y - asix2.y, z);
        Vector3 secondBelow = new Vector3(x - asix3.x, y - asix3.y, z);
        Vector3 target = firstBelow;
        bool found = false;
        if (!isContainsCheck(secondBelow) && Mathf.Abs(secondBelow.x) < bound)
        {
            target = secondBelow;
            found = true;
        }
        if (!found && !isContainsCheck(firstBelow) && Mathf.Abs(firstBelow.x) < bound)
        {
            target = firstBelow;
            found = true;
        }
        if (found)
        {
            newBubble.transform.localPosition = target;
            addABubble(newBubble);
            int pullTime = bb.getPullTime();
            float step = bb.getStep();
            if (pullTime > 0)
            {
                newBubble.setPullUpDown(pullTime, step);
            }
        }
    }

    public int GetRowBubblesCount()
    {
        return row.Count;
    }

    /// <summary>
    /// Returns the list itself, not a copy.
    /// </summary>
    public List<Bubble> GetAllBubbles()
    {
        return row;
    }

    /// <summary>
    /// Builds a debug string of the count followed by each bubble and its bubId.
    /// </summary>
    public string getLog()
    {
        string text = "count:" + getCount();
        foreach (Bubble bubble in row)
        {
            string previous = text;
            text = string.Concat(new object[]
                {
                    previous,
                    ", ",
                    bubble,
                    ", id:",
                    bubble.bubId
                });
        }
        return text;
    }

    /// <summary>
    /// Turns live bubbles into spiral bubbles, leaving bombs, gears and bubbles whose enemy is a
    /// bird, frog or mice untouched.
    /// </summary>
    public void changeToSpriral()
    {
        foreach (Bubble bubble in row)
        {
            Enemy enemy = bubble.getEnemy();
            if (bubble != null && bubble.getAlive() && !bubble.isBomb() && !bubble.isGear())
            {
                if (enemy == null || !enemy.isBird())
                {
                    if (enemy == null || !enemy.isFrog())
                    {
                        if (enemy == null || !enemy.isMice())
                        {
                            // Ice bubbles only get their ice broken and are skipped. Cloudy
                            // bubbles lose their cloud effect, and bat bubbles have their bat
                            // killed, before changToSpiral runs.
                            if (bubble.isIce())
                            {
                                Ice ice = (Ice)bubble.getEnemy();
                                if (ice != null)
                                {
                                    ice.setOnBreakIce();
                                }
                                continue;
                            }
                            else if (bubble.isCloudy())
                            {
                                bubble.clearCloudEffect();
                            }
                            else if (bubble.isBat())
                            {
                                Bat bat = (Bat)bubble.getEnemy();
                                if (bat != null)
                                {
                                    bat.setOnDead();
                                }
                            }
                            bubble.changToSpiral();
                        }
                    }
                }
            }
        }
    }
}
