/*
 * Stores the board's bubbles as a list of ARow objects, where list position is meant to match each
 * row's index, and answers spatial queries against them. Bubbles enter through addBubble,
 * addRandom or addBubbleAtBottom, which create rows as needed. Collision and pointer tests pick a
 * window of rows from a Y offset and pass the per-bubble checks to ARow. The query methods fill
 * the cached topRow and bottomRow lazily from the list ends, and updateBottomTopRow refreshes them
 * to the first and last non-clear rows. The getters that read these caches need one of those to
 * have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class AMap : MonoBehaviour
{
    /// <summary>
    /// Shared instance: getInstance searches the scene for it while it is still null, and Start
    /// overwrites it with this component.
    /// </summary>
    public static AMap m_instance = null;
    /// <summary>
    /// Cached lowest row, used as the starting point of the row scans and refreshed by
    /// updateBottomTopRow.
    /// </summary>
    private ARow bottomRow = null;

    private ARow topRow = null;
    /// <summary>
    /// map[0] is taken as topRow and the last entry as bottomRow, so the list order is the vertical
    /// order of the rows.
    /// </summary>
    public List<ARow> map = new List<ARow>();

    public AMap()
    {
    }

    public static AMap getInstance()
    {
        if (m_instance == null)
        {
            m_instance = FindObjectOfType<AMap>();
        }
        return m_instance;
    }

    private void Start()
    {
        m_instance = this;
    }

    public void addARow(ARow arow)
    {
        map.Add(arow);
    }

    public ARow getARow(int index)
    {
        ARow found = null;
        // An index outside 0..Count-1 gives null instead of throwing, so callers can pass computed
        // row numbers without checking them.
        if (index < map.Count && index >= 0)
        {
            found = map[index];
        }
        return found;
    }

    public bool isContains(Bubble bub)
    {
        bool contains = false;
        foreach (ARow aRow in map)
        {
            if (aRow.isContains(bub))
            {
                contains = true;
                break;
            }
        }
        return contains;
    }

    public bool isContains(Bubble bub, int row)
    {
        ARow aRow = getARow(row);
        bool contains = false;
        if (aRow != null)
        {
            contains = aRow.isContains(bub);
        }
        return contains;
    }

    public bool isContains(Vector3 pos, int row)
    {
        ARow aRow = getARow(row);
        bool contains = false;
        if (aRow != null)
        {
            contains = aRow.isContains(pos);
        }
        // Row 0 and any negative row always report occupied, even when row 0 has no bubble at pos.
        if (row <= 0)
        {
            contains = true;
        }
        return contains;
    }

    public Bubble getABubbleAt(Vector3 pos, int row)
    {
        ARow aRow = getARow(row);
        Bubble bubble = null;
        if (aRow != null)
        {
            bubble = aRow.getBubbleAt(pos);
        }
        return bubble;
    }

    /// <summary>
    /// Appends num empty rows numbered 0..num-1; the numbering starts at 0 on every call, not at
    /// the current Count.
    /// </summary>
    public void addBufferRows(int num)
    {
        for (int i = 0; i < num; i++)
        {
            ARow newRow = new ARow();
            newRow.setRowIndex(i);
            map.Add(newRow);
        }
    }

    /// <summary>
    /// Negative indices are ignored. When rIndex is past the end, every missing row up to it is
    /// created: with 3 rows and rIndex 5, rows 3, 4 and 5 are appended and the bubble goes into row
    /// 5, where ARow.addABubble stamps that index on it.
    /// </summary>
    public void addBubble(Bubble bub, int rIndex)
    {
        if (rIndex < 0)
        {
            return;
        }
        ARow aRow = null;
        int count = map.Count;
        if (rIndex < count)
        {
            aRow = map[rIndex];
        }
        else
        {
            for (int i = count; i <= rIndex; i++)
            {
                aRow = new ARow();
                aRow.setRowIndex(i);
                map.Add(aRow);
            }
        }
        if (aRow != null)
        {
            aRow.addABubble(bub);
        }
    }

    /// <summary>
    /// Finds the row through the index that ARow.addABubble stamped on the bubble.
    /// </summary>
    public void removeBubble(Bubble bub)
    {
        ARow aRow = getARow(bub.getRowIndex());
        if (aRow != null)
        {
            aRow.removeABubble(bub);
        }
    }

    /// <summary>
    /// Resets and deactivates every bubble through ARow.doReset but keeps the rows themselves in
    /// the list.
    /// </summary>
    public void doReset()
    {
        for (int count = map.Count, i = 0; i < count; i++)
        {
            map[i].doReset();
        }
    }

    /// <summary>
    /// Needs topRow to be set, which isBallCollideMap or updateBottomTopRow does.
    /// </summary>
    public float getTopY()
    {
        return topRow.getY();
    }

    public float getBottomY()
    {
        return bottomRow.getY();
    }

    /// <summary>
    /// Walks from the last row upward and skips rows that have no live bubble.
    /// </summary>
    public void doPullUpDown(float distance)
    {
        int count = map.Count;
        for (int i = count - 1; i >= 0; i--)
        {
            ARow aRow = map[i];
            if (aRow != null && !aRow.isClear())
            {
                aRow.doPullUpDown(distance);
            }
        }
    }

    public int getCount()
    {
        return map.Count;
    }

    /// <summary>
    /// Returns the bubble the ball collides with in a window of rows near the ball, or null when
    /// the map is empty or no bubble in the window is hit.
    /// </summary>
    public Bubble isBallCollideMap(Ball ba)
    {
        Bubble result = null;
        int count = map.Count;
        if (count <= 0)
        {
            return null;
        }
        if (this.bottomRow == null)
        {
            this.bottomRow = map[count - 1];
        }
        if (this.topRow == null)
        {
            this.topRow = map[0];
        }
        float ballY = ba.transform.localPosition.y;
        float topY = this.topRow.getY();
        // With topY 4.0 and ball Y 2.96, (4.0 - 2.96) / 0.52 rounds to 2, and the increment below
        // makes rowOffset 3.
        int rowOffset = (int)Mathf.Round((topY - ballY) / 0.52f);
        rowOffset++;
        int fromRow = this.bottomRow.getRowIndex();
        int toRow = fromRow - rowOffset;
        if (!BubbleBoard.getInstance().isOnWheelMode())
        {
            // Outside wheel mode an offset below 0 or beyond Count ends the search. Otherwise the
            // window is rowOffset+3 down to rowOffset-1, so offset 3 scans rows 6 down to 2 after
            // clamping to 0..Count-1, and the toRow computed above is replaced.
            if (rowOffset < 0 || rowOffset > count)
            {
                return null;
            }
            fromRow = rowOffset + 3;
            toRow = rowOffset - 1;
        }
        else
        {
            // In wheel mode the window runs from the bottom row index up to the top row, capped at
            // 11 rows: with bottom 25 and top 5, rows 25 down to 15 are scanned.
            toRow = this.topRow.getRowIndex();
            if (fromRow - 10 > toRow)
            {
                toRow = fromRow - 10;
            }
        }
        if (toRow < 0)
        {
            toRow = 0;
        }
        bool found = false;
        if (fromRow >= count)
        {
            fromRow = count - 1;
        }
        // The first hit wins. Lower rows are checked before higher ones, and inside a row
        // ARow.isCollideBall checks the newest bubble first.
        for (int i = fromRow; i >= toRow; i--)
        {
            if (found)
            {
                break;
            }
            ARow arow = map[i];
            if (arow != null)
            {
                Bubble bubble = arow.isCollideBall(ba);
                if (bubble != null)
                {
                    found = true;
                    result = bubble;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Tells whether a point lies within 0.4 of a live bubble in the rows near it. Outside wheel
    /// mode, a negative offset gives false and an offset of Count or more gives true without any
    /// scan.
    /// </summary>
    public bool isDotOverMap(Vector3 pos)
    {
        int count = map.Count;
        if (count <= 0)
        {
            return false;
        }
        if (this.bottomRow == null)
        {
            this.bottomRow = map[count - 1];
        }
        float y = pos.y;
        float x = pos.x;
        float absoluteY = this.bottomRow.getAbsoluteY();
        // With the bottom row at absolute Y 1.0 and pos.y 2.04, (2.04 - 1.0) / 0.52 rounds to 2
        // and the increment makes 3, so a bottom row index of 8 scans rows 8 down to 5.
        int rowOffset = (int)Mathf.Round((y - absoluteY) / 0.52f);
        rowOffset++;
        int fromRow = this.bottomRow.getRowIndex();
        Vector3 position = new Vector3(x, y, 0f);
        int toRow = fromRow - rowOffset;
        if (!BubbleBoard.getInstance().isOnWheelMode())
        {
            if (rowOffset < 0)
            {
                return false;
            }
            if (rowOffset >= count)
            {
                return true;
            }
        }
        else
        {
            // Wheel mode uses the same capped window as isBallCollideMap.
            toRow = this.topRow.getRowIndex();
            if (fromRow - 10 > toRow)
            {
                toRow = fromRow - 10;
            }
        }
        if (toRow < 0)
        {
            toRow = 0;
        }
        bool found = false;
        for (int i = fromRow; i >= toRow; i--)
        {
            if (found)
            {
                break;
            }
            ARow arow = map[i];
            if (arow != null && !arow.isClear() && arow.isDotOverRow(position))
            {
                found = true;
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// Accepts an existing row, or exactly one past the end, which is appended; larger or negative
    /// indices are ignored. A freshly appended empty row, or any row with no free neighbour slot,
    /// makes ARow.addRandom return dumyPosition, and the bubble then goes to addBubbleAtBottom.
    /// </summary>
    public void addRandom(Bubble bub, int rIndex)
    {
        ARow arow = null;
        if (rIndex < 0 || rIndex > map.Count)
        {
            return;
        }
        if (rIndex == map.Count)
        {
            arow = new ARow();
            arow.setRowIndex(rIndex);
            map.Add(arow);
        }
        else
        {
            arow = map[rIndex];
        }
        if (arow != null && arow.addRandom(bub).Equals(ARow.dumyPosition))
        {
            addBubbleAtBottom(bub);
        }
    }

    /// <summary>
    /// Needs topRow to be set, like getTopY.
    /// </summary>
    public int getTopRow()
    {
        return topRow.getRowIndex();
    }

    public int getBottomRow()
    {
        return bottomRow.getRowIndex();
    }

    /// <summary>
    /// Sets bottomRow to the last row and topRow to the first row that still has a live, unkilled
    /// bubble. If every row is clear, both keep their previous values.
    /// </summary>
    public void updateBottomTopRow()
    {
        int index = map.Count - 1;
        bool found = false;
        index = map.Count - 1;
        while (index >= 0 && !found)
        {
            if (map[index] != null && !map[index].isClear())
            {
                this.bottomRow = map[index];
                found = true;
            }
            index--;
        }
        found = false;
        index = 0;
        while (index < map.Count && !found)
        {
            if (map[index] != null && !map[index].isClear())
            {
                found = true;
                this.topRow = map[index];
            }
            index++;
        }
    }

    /// <summary>
    /// When the bottom row holds 10 or more bubbles or isFull reports it full, the new bubble goes
    /// into the next row below a randomly chosen bubble. Otherwise it is placed beside an existing
    /// bubble in the bottom row. Nothing happens while bottomRow is null.
    /// </summary>
    public void addBubbleAtBottom(Bubble bb)
    {
        if (this.bottomRow != null)
        {
            int count = this.bottomRow.getCount();
            if (this.bottomRow.isFull() || count >= 10)
            {
                // Random.Range with int bounds excludes count, so pick is a valid list position.
                // Up to 10 redraws look for a live bubble, and the last pick is used whether or
                // not it is alive.
                int pick = UnityEngine.Random.Range(0, count);
                int tries = 10;
                Bubble bubble = this.bottomRow.getBubble(pick);
                while (!bubble.getAlive() && tries > 0)
                {
                    pick = UnityEngine.Random.Range(0, count);
                    bubble = this.bottomRow.getBubble(pick);
                    tries--;
                }
                int nextIndex = this.bottomRow.getRowIndex() + 1;
                ARow arow = null;
                // A next row past the end of the list is created and given the index one below the
                // bottom row.
                if (nextIndex >= map.Count)
                {
                    arow = new ARow();
                    arow.setRowIndex(nextIndex);
                    map.Add(arow);
                }
                else
                {
                    arow = map[nextIndex];
                }
                if (arow != null)
                {
                    arow.addBubbleBelow(bubble, bb);
                }
            }
            else
            {
                this.bottomRow.addRandom(bb);
            }
        }
    }

    /// <summary>
    /// For index &gt; 0, this empties the row above and this row when all their bubbles are dead or
    /// killed, and returns false if either was emptied; index 0 is never checked. An empty row also
    /// counts as all killed. doClear only drops the references, so the bubbles stay in the scene.
    /// </summary>
    public bool checkRowIsok(int index)
    {
        bool result = true;
        if (index > 0)
        {
            ARow upperRow = map[index - 1];
            ARow currentRow = map[index];
            if (upperRow.isAllKilled())
            {
                upperRow.doClear();
                result = false;
            }
            if (currentRow.isAllKilled())
            {
                currentRow.doClear();
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the list itself, so changes made by the caller alter the map directly.
    /// </summary>
    public List<ARow> GetAllRows()
    {
        return map;
    }

    public void showLog()
    {
    }
}
