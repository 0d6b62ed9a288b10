/*
 * Finds neighbours on the hexagonal grid, places extra bubbles, answers row and distance queries,
 * pulls the board down or turns the wheel, runs the board's per-tick state machine and reads
 * pointer input. Neighbours are found by adding or subtracting three axis vectors from Util to a
 * bubble's local position. The first axis stays on the same row. Adding the second or third axis
 * goes one row up (row index minus one), and subtracting them goes one row down. doUpdate drives
 * the turn: in ONPLAY it resolves the last added ball two ticks after iskillprocessed is set, then
 * moves to GEARING or CHECKING, and CHECKING ends with checkPullDown before returning to ONPLAY.
 * Counters such as time, batTime, gearTime, rotateTime and checkTime are counted down here and set
 * by the helpers and by other parts of the class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class BubbleBoard : MonoBehaviour
{
    /// <summary>
    /// Collects the free slots around a bubble. Each of the six neighbour positions whose lookup
    /// finds no bubble, or a bubble that is dead or killed, is added to checkls as an APos with its
    /// row, unless isAPosInList already reports it. doUpdateGear feeds it the gear bubbles of
    /// chainedList.
    /// </summary>
    public void getChainPosList(Bubble bub, List<APos> checkls) {
        float x = bub.transform.localPosition.x;
        float y = bub.transform.localPosition.y;
        float z = bub.transform.localPosition.z;
        // A neighbour is the bubble's position plus or minus one of these three axes, which gives
        // six positions in all.
        Vector2 axis1 = Util.getInstance().getLocalAsix1();
        Vector2 axis2 = Util.getInstance().getLocalAsix2();
        Vector2 axis3 = Util.getInstance().getLocalAsix3();
        Vector3 checkpos1 = new Vector3(x + axis1.x, y + axis1.y, z);
        Vector3 checkpos2 = new Vector3(x - axis1.x, y - axis1.y, z);

        // Adding axis2 or axis3 lands one row up and subtracting them lands one row down. That is
        // why checkpos3 and checkpos4 are paired with index - 1 below, and checkpos5 and checkpos6
        // with index + 1.
        Vector3 checkpos3 = new Vector3(x + axis2.x, y + axis2.y, z);
        Vector3 checkpos4 = new Vector3(x + axis3.x, y + axis3.y, z);
        Vector3 checkpos5 = new Vector3(x - axis2.x, y - axis2.y, z);
        Vector3 checkpos6 = new Vector3(x - axis3.x, y - axis3.y, z);
        Bubble tempbub = null;
        int index = bub.getRowIndex();

        tempbub = bubbleMap.getABubbleAt(checkpos1, index);
        // A slot counts as free when it is empty, or when its bubble is no longer alive or has
        // been marked killed, so slots of bubbles being removed are included.
        if (tempbub == null || (tempbub != null && (!tempbub.getAlive()||tempbub.getKilled()))) {
            APos pos = new APos();
            pos.setAPos(checkpos1, index);
            if (!isAPosInList(pos)) {
                checkls.Add(pos);
            }
        }

        tempbub = null;
        tempbub = bubbleMap.getABubbleAt(checkpos2, index);
        if (tempbub == null || (tempbub != null && (!tempbub.getAlive() || tempbub.getKilled()))) {
            APos pos = new APos();
            pos.setAPos(checkpos2, index);
            if (!isAPosInList(pos)) {
                checkls.Add(pos);
            }
        }

        tempbub = null;
        tempbub = bubbleMap.getABubbleAt(checkpos3, index - 1);
        if (tempbub == null || (tempbub != null && (!tempbub.getAlive() || tempbub.getKilled()))) {
            APos pos = new APos();
            pos.setAPos(checkpos3, index - 1);
            if (!isAPosInList(pos)) {
                checkls.Add(pos);
            }
        }

        tempbub = null;
        tempbub = bubbleMap.getABubbleAt(checkpos4, index - 1);
        if (tempbub == null || (tempbub != null && (!tempbub.getAlive() || tempbub.getKilled()))) {
            APos pos = new APos();
            pos.setAPos(checkpos4, index - 1);
            if (!isAPosInList(pos)) {
                checkls.Add(pos);
            }
        }

        tempbub = null;
        tempbub = bubbleMap.getABubbleAt(checkpos5, index + 1);
        if (tempbub == null || (tempbub != null && (!tempbub.getAlive() || tempbub.getKilled()))) {
            APos pos = new APos();
            pos.setAPos(checkpos5, index + 1);
            if (!isAPosInList(pos)) {
                checkls.Add(pos);
            }
        }

        tempbub = null;
        tempbub = bubbleMap.getABubbleAt(checkpos6, index + 1);
        if (tempbub == null || (tempbub != null && (!tempbub.getAlive() || tempbub.getKilled()))) {
            APos pos = new APos();
            pos.setAPos(checkpos6, index + 1);
            if (!isAPosInList(pos)) {
                checkls.Add(pos);
            }
        }

    }
    /// <summary>
    /// Adds to checkls every living neighbour of bub whose isNchecked flag is still clear and that
    /// is not already in the list, giving one expansion step of a search over connected bubbles.
    /// This method reads isNchecked but never sets it, so marking visited bubbles is left to the
    /// caller.
    /// </summary>
    public void FindNeighborNotNChecked(Bubble bub, List<Bubble> checkls)
    {
        float x = bub.transform.localPosition.x;
        float y = bub.transform.localPosition.y;
        float z = bub.transform.localPosition.z;


        Vector2 axis1 = Util.getInstance().getLocalAsix1();
        Vector2 axis2 = Util.getInstance().getLocalAsix2();
        Vector2 axis3 = Util.getInstance().getLocalAsix3();

        Vector3 checkpos1 = new Vector3(x + axis1.x, y + axis1.y, z);
        Vector3 checkpos2 = new Vector3(x - axis1.x, y - axis1.y, z);

        Vector3 checkpos3 = new Vector3(x + axis2.x, y + axis2.y, z);
        Vector3 checkpos4 = new Vector3(x + axis3.x, y + axis3.y, z);
        Vector3 checkpos5 = new Vector3(x - axis2.x, y - axis2.y, z);
        Vector3 checkpos6 = new Vector3(x - axis3.x, y - axis3.y, z);

        Bubble tempbub = null;
        int rowindex = bub.getRowIndex();
        tempbub = bubbleMap.getABubbleAt(checkpos1, rowindex);
        if (tempbub != null && !tempbub.isNchecked && tempbub.getAlive() && !checkls.Contains(tempbub))
        {
            checkls.Add(tempbub);
        }

        tempbub = null;
        tempbub = bubbleMap.getABubbleAt(checkpos2, rowindex);
        if (tempbub != null && !tempbub.isNchecked && tempbub.getAlive() && !checkls.Contains(tempbub))
        {
            checkls.Add(tempbub);
        }
        tempbub = null;
        // Row 0 has no row above it, so the two upper neighbours are skipped there.
        if (rowindex > 0) {
            tempbub = bubbleMap.getABubbleAt(checkpos3, rowindex - 1);
            if (tempbub != null && !tempbub.isNchecked && tempbub.getAlive() && !checkls.Contains(tempbub)) {
                checkls.Add(tempbub);
            }
            tempbub = null;
            tempbub = bubbleMap.getABubbleAt(checkpos4, rowindex - 1);
            if (tempbub != null && !tempbub.isNchecked && tempbub.getAlive() && !checkls.Contains(tempbub)) {
                checkls.Add(tempbub);
            }
        }
        tempbub = null;
        tempbub = bubbleMap.getABubbleAt(checkpos5, rowindex + 1);
        if (tempbub != null && !tempbub.isNchecked && tempbub.getAlive() && !checkls.Contains(tempbub))
        {
            checkls.Add(tempbub);
        }
        tempbub = null;
        tempbub = bubbleMap.getABubbleAt(checkpos6, rowindex + 1);
        if (tempbub != null && !tempbub.isNchecked && tempbub.getAlive() && !checkls.Contains(tempbub))
        {
            checkls.Add(tempbub);
        }
    }
    /// <summary>
    /// Does the same neighbour collection as FindNeighborNotNChecked, but centred on a grid slot
    /// given as an APos, so it also works for a slot that holds no bubble yet.
    /// </summary>
    public void FindNeighborNotNCheckedByAPos(APos pos,List<Bubble> checkls) {
        float x = pos.getPosition().x;
        float y = pos.getPosition().y;
        float z = pos.getPosition().z;

        Vector2 axis1 = Util.getInstance().getLocalAsix1();
        Vector2 axis2 = Util.getInstance().getLocalAsix2();
        Vector2 axis3 = Util.getInstance().getLocalAsix3();

        Vector3 checkpos1 = new Vector3(x + axis1.x, y + axis1.y, z);
        Vector3 checkpos2 = new Vector3(x - axis1.x, y - axis1.y, z);

        Vector3 checkpos3 = new Vector3(x + axis2.x, y + axis2.y, z);
        Vector3 checkpos4 = new Vector3(x + axis3.x, y + axis3.y, z);
        Vector3 checkpos5 = new Vector3(x - axis2.x, y - axis2.y, z);
        Vector3 checkpos6 = new Vector3(x - axis3.x, y - axis3.y, z);

        Bubble tempbub = null;
        int index = pos.getRowIndex();
        tempbub = bubbleMap.getABubbleAt(checkpos1,index);
        if (tempbub != null && !tempbub.isNchecked && tempbub.getAlive() && !checkls.Contains(tempbub))
        {
            checkls.Add(tempbub);
        }

        tempbub = null;
        tempbub = bubbleMap.getABubbleAt(checkpos2, index);
        if (tempbub != null && !tempbub.isNchecked && tempbub.getAlive() && !checkls.Contains(tempbub))
        {
            checkls.Add(tempbub);
        }

        tempbub = null;
        // The row index stored in the APos decides whether an upper row exists.
        if (index > 0) {
            tempbub = bubbleMap.getABubbleAt(checkpos3, index - 1);
            if (tempbub != null && !tempbub.isNchecked && tempbub.getAlive() && !checkls.Contains(tempbub)) {
                checkls.Add(tempbub);
            }
            tempbub = null;
            tempbub = bubbleMap.getABubbleAt(checkpos4, index - 1);
            if (tempbub != null && !tempbub.isNchecked && tempbub.getAlive() && !checkls.Contains(tempbub)) {
                checkls.Add(tempbub);
            }
        }
        tempbub = null;
        tempbub = bubbleMap.getABubbleAt(checkpos5, index + 1);
        if (tempbub != null && !tempbub.isNchecked && tempbub.getAlive() && !checkls.Contains(tempbub))
        {
            checkls.Add(tempbub);
        }

        tempbub = null;
        tempbub = bubbleMap.getABubbleAt(checkpos6, index + 1);
        if (tempbub != null && !tempbub.isNchecked && tempbub.getAlive() && !checkls.Contains(tempbub))
        {
            checkls.Add(tempbub);
        }
    }
    /// <summary>
    /// For every visible Frobble3eyes with at least three eyes, creates three new bubbles of random
    /// colour from the pool and drops each into a random row through addRandomFor3Bubble. With two
    /// such frobbles on screen, six bubbles are added in one call.
    /// </summary>
    public void add3Bubble() {

        foreach (Frobble3eyes each in frobbleList)
        {

            if (each != null && each.isVisible() && each.getNumOfEyes() >= 3)
            {
                for (int i = 0; i < 3; ++i)
                {
                    // The id from GetRandomColor(false) selects both the pooled object and the
                    // colour the bubble is initialised with.
                    int id = GetRandomColor(false);
                
                    GameObject bbl = pool.getABubbleByID(id);
                    bbl.SetActive(true);
                    Bubble bb = bbl.GetComponent<Bubble>();
                    bbl.transform.tag = "BubbleActive";
                    bbl.transform.parent = transform;
                    bb.doInit(id);
                
                    bb.doSetStatic();
                
                    bb.doResetAtAdded();
                    // Row placement happens here, so the row-0 checks below read the row the
                    // bubble has just been given.
                    addRandomFor3Bubble(bb);
                    bb.setFressedAdded();
                    bbl.transform.name = "ADDED_3EYES";
                
                    // A bubble that lands in the top row becomes a root outside wheel mode, and in
                    // classic mode it is also checked for a star.
                    if (bb.getRowIndex() == 0) {
                        if (!isOnWheelMode()) {
                            bb.setARoot(true);
                        }
                        if (isOnClassicMode()) {
                            findStarAt(bb);
                        }
                    }
                    // On gear levels the new bubble is also passed to doFindGear.
                    if (isAGearLevel) {
                        doFindGear(bb);
                    }
                    
                    bbl.SetActive(true);
                    bb.setMSpriteVisible(true);
                }
            }
        }
    }
    /// <summary>
    /// Places bb in a random row between the current top and bottom rows and registers it with the
    /// board. Example outside wheel mode: top 2 and bottom 12 give a gap of 10, which is more than
    /// 7, so top becomes 5 and Random.Range(5, 12) yields a row from 5 to 11. The integer Range
    /// excludes its upper bound, so the bottom row itself is never drawn, and when top equals
    /// bottom it returns top.
    /// </summary>
    public void addRandomFor3Bubble(Bubble bb) {
        bubbleMap.updateBottomTopRow();
        int top = bubbleMap.getTopRow();
        // In wheel mode the window reaches one row above the top row when such a row exists.
        if (m_mode == GlobalData.GameMode.WHEEL && top > 0) {
            top--;
        }
        int bottom = bubbleMap.getBottomRow();
        if (m_mode != GlobalData.GameMode.WHEEL) {
            if (bottom - top > 7) {
                top = bottom - 7;
            }
            // On level 579 the window is narrowed further to MAXOFFSET rows above the bottom
            // whenever the gap is larger than that.
            if (GlobalData.GetCurrentLevel() == 579 && (bottom - top) > MAXOFFSET) {
                top = bottom - MAXOFFSET;
            }
        }
        int index = UnityEngine.Random.Range(top,bottom);
        bubbleMap.addRandom(bb, index);
        // The bubble joins bubbleList and takes the next bubId from the bubbIndex counter, which
        // is incremented.
        bubbleList.Add(bb);
        // resetPosition is skipped while the bubble is being pulled up or down.
        if (!bb.isOnPullUpDown()) {
            bb.resetPosition();
        }
        bb.setAlive(true);
        bb.setKilled(false);
        bb.bubId = bubbIndex++;
        // While a rotation is still running (rotateTime above 0), the new bubble gets the same
        // step and remaining time, so it turns with the rest of the board.
        if (rotateTime > 0) {
            bb.setRotate(rotateStep,rotateTime);
        }
        // The row bounds are refreshed again because the added bubble can change them.
        bubbleMap.updateBottomTopRow();
    }
    /// <summary>
    /// Lets a bubble created elsewhere join a rotation in progress; once rotateTime has reached 0
    /// nothing happens.
    /// </summary>
    public void setRotationForABubble(Bubble bub) {
        if (rotateTime > 0) {
            bub.setRotate(rotateStep,rotateTime);
        }
    }
    /// <summary>
    /// Tries to place bb in a free slot touching bub and returns whether a slot was found. The
    /// slots are tried in a fixed order: the two below (row + 1), then the two beside (same row),
    /// then the two above (row - 1, only from row 1 down). The first slot that bubbleMap reports as
    /// empty and whose x lies strictly within ±2.8 wins.
    /// </summary>
    public bool addBubbleNextTo(Bubble bb,Bubble bub) {
        float x = bub.transform.localPosition.x;
        float y = bub.transform.localPosition.y;
        float z = bub.transform.localPosition.z;
        Vector2 axis1 = Util.getInstance().getLocalAsix1();
        Vector2 axis2 = Util.getInstance().getLocalAsix2();
        Vector2 axis3 = Util.getInstance().getLocalAsix3();
        Vector3 checkpos1 = new Vector3(x + axis1.x, y + axis1.y, z);
        Vector3 checkpos2 = new Vector3(x - axis1.x, y - axis1.y, z);
        Vector3 checkpos3 = new Vector3(x + axis2.x, y + axis2.y, z);
        Vector3 checkpos4 = new Vector3(x + axis3.x, y + axis3.y, z);
        Vector3 checkpos5 = new Vector3(x - axis2.x, y - axis2.y, z);
        Vector3 checkpos6 = new Vector3(x - axis3.x, y - axis3.y, z);
        Vector3 bestpos = Vector3.zero;
        bool isPicked = false;
        // -1000 is only a placeholder. index is read only after a slot has been picked, and
        // picking a slot also sets it.
        int index = -1000;
        int bindex = bub.getRowIndex();
        if (!isPicked && !bubbleMap.isContains(checkpos5,bindex + 1) && Mathf.Abs(checkpos5.x) < 2.8f)
        {
            isPicked = true;
            bestpos = checkpos5;
            index = bindex + 1;
        }
        if (!isPicked && !bubbleMap.isContains(checkpos6, bindex + 1) && Mathf.Abs(checkpos6.x) < 2.8f)
        {
            isPicked = true;
            bestpos = checkpos6;
            index = bindex + 1;
        }
        if (!isPicked && !bubbleMap.isContains(checkpos1, bindex) && Mathf.Abs(checkpos1.x) < 2.8f)
        {
            isPicked = true;
            bestpos = checkpos1;
            index = bindex;
        }
        if (!isPicked && !bubbleMap.isContains(checkpos2, bindex) && Mathf.Abs(checkpos2.x) < 2.8f)
        {
            isPicked = true;
            bestpos = checkpos2;
            index = bindex;
        }
        if (bindex >= 1) {
            if (!isPicked && !bubbleMap.isContains(checkpos3, bindex - 1) && Mathf.Abs(checkpos3.x) < 2.8f) {
                isPicked = true;
                bestpos = checkpos3;
                index = bindex - 1;
            }
            if (!isPicked && !bubbleMap.isContains(checkpos4, bindex - 1) && Mathf.Abs(checkpos4.x) < 2.8f) {
                isPicked = true;
                bestpos = checkpos4;
                index = bindex - 1;
            }
        }

        if (isPicked)
        {
            // The bubble is added to the row of the chosen slot and then moved to that slot's
            // local position.
            ARow row = bubbleMap.getARow(index);
            row.addABubble(bb);
            bubbleList.Add(bb);
            bb.doSetStatic();
            bb.doResetAtAddRandom();
            bb.transform.localPosition = bestpos;      
            if (!bb.isOnPullUpDown())
            {
                bb.resetPosition();
            }
            bb.setAlive(true);
            bb.setKilled(false);
            if (rotateTime > 0)
            {
                bb.setRotate(rotateStep, rotateTime);
            }
            // bb copies bub's pull time and step, so both move together while a pull is under way.
            int pulltime = bub.getPullTime();
            float pSTEP = bub.getStep();
            if (pulltime > 0)
            {
                bb.setPullUpDown(pulltime, pSTEP);
            }
            // Applies the same row-0 root and star handling as add3Bubble.
            if (bb.getRowIndex() == 0) {
                if (!isOnWheelMode()) {
                    bb.setARoot(true);
                }
               
                if (isOnClassicMode()) {
                    findStarAt(bb);
                }
            }
            bubbleMap.updateBottomTopRow();
        }
        else {
            // When all six slots are taken or lie outside ±2.8, the board is left unchanged and
            // false is returned.
            Debug.Log("NOT OK");
        }
        return isPicked;
    }
    /// <summary>
    /// Returns the slot that addBubbleNextTo would choose, using the same order and the same ±2.8
    /// limit on x, without placing anything. When no slot is free the result is Util's dumyVector,
    /// so callers have to compare against that value. The row of the chosen slot is not returned.
    /// </summary>
    public Vector3 getBestPositionNextTo(Bubble bub)
    {
        float x = bub.transform.localPosition.x;
        float y = bub.transform.localPosition.y;
        float z = bub.transform.localPosition.z;
        Vector2 axis1 = Util.getInstance().getLocalAsix1();
        Vector2 axis2 = Util.getInstance().getLocalAsix2();
        Vector2 axis3 = Util.getInstance().getLocalAsix3();
        Vector3 checkpos1 = new Vector3(x + axis1.x, y + axis1.y, z);
        Vector3 checkpos2 = new Vector3(x - axis1.x, y - axis1.y, z);
        Vector3 checkpos3 = new Vector3(x + axis2.x, y + axis2.y, z);
        Vector3 checkpos4 = new Vector3(x + axis3.x, y + axis3.y, z);
        Vector3 checkpos5 = new Vector3(x - axis2.x, y - axis2.y, z);
        Vector3 checkpos6 = new Vector3(x - axis3.x, y - axis3.y, z);
        Vector3 bestpos = Util.getInstance().dumyVector;
        bool isPicked = false;
        int index = bub.getRowIndex();
        if (!isPicked && !bubbleMap.isContains(checkpos5, index + 1) && Mathf.Abs(checkpos5.x) < 2.8f) {
            isPicked = true;
            bestpos = checkpos5;
        }
        if (!isPicked && !bubbleMap.isContains(checkpos6, index + 1) && Mathf.Abs(checkpos6.x) < 2.8f) {
            isPicked = true;
            bestpos = checkpos6;
        }
        if (!isPicked && !bubbleMap.isContains(checkpos1, index) && Mathf.Abs(checkpos1.x) < 2.8f) {
            isPicked = true;
            bestpos = checkpos1;
        }
        if (!isPicked && !bubbleMap.isContains(checkpos2, index) && Mathf.Abs(checkpos2.x) < 2.8f) {
            isPicked = true;
            bestpos = checkpos2;
        }
        if (index >= 1) {
            if (!isPicked && !bubbleMap.isContains(checkpos3, index - 1) && Mathf.Abs(checkpos3.x) < 2.8f) {
                isPicked = true;
                bestpos = checkpos3;
            }
            if (!isPicked && !bubbleMap.isContains(checkpos4, index - 1) && Mathf.Abs(checkpos4.x) < 2.8f) {
                isPicked = true;
                bestpos = checkpos4;
            }
        }

        return bestpos;
    }
    /// <summary>
    /// Picks a row at random and returns the bubble that row gives for a bat hook, or null when no
    /// row is obtained. The row window is built the same way as in addRandomFor3Bubble, except that
    /// the level 579 rule is not applied.
    /// </summary>
    public Bubble findBestNextHook()
    {
        Bubble batHook = null;
        bubbleMap.updateBottomTopRow();

        int top = bubbleMap.getTopRow();
        if (m_mode == GlobalData.GameMode.WHEEL && top > 0)
        {
            top--;
        }
        int bottom = bubbleMap.getBottomRow();
        if (m_mode != GlobalData.GameMode.WHEEL && (bottom - top) > 7)
        {
            top = bottom - 7;
        }
        // Both branches below draw again, so this first draw is always replaced.
        int index = UnityEngine.Random.Range(top, bottom);
        ARow row = null;
        bool rowPicked = false;
        if (!getInstance().isOnWheelMode())
        {
            // Outside wheel mode, up to MAXOFFSET random rows are drawn until one is found that is
            // not full. If none is found, the bottom row is used whether it is full or not.
            for (int i = 0; !rowPicked && i < MAXOFFSET; ++i)
            {
                index = UnityEngine.Random.Range(top, bottom);
                ARow tmprow = bubbleMap.getARow(index);
                if (!tmprow.isFull())
                {
                    row = tmprow;
                    rowPicked = true;
                }
            }
            if (row == null || (row != null && row.isFull()))
            {
                row = bubbleMap.getARow(bottom);
            }

        }
        else
        {
            // In wheel mode a single random row is taken, whether it is full or not.
            index = UnityEngine.Random.Range(top, bottom);
            row = bubbleMap.getARow(index);
        }
        if (row != null)
        {
            batHook = row.getBatHookPos();
        }

        return batHook;
    }
    /// <summary>
    /// Drops every bubble of row index. Walking from the last slot to the first, each bubble is
    /// marked killed and handed to Drop. The row is then emptied, and doForceUpdate runs once for
    /// the whole row.
    /// </summary>
    public void dropRow(int index)
    {
        ARow thickRow = bubbleMap.getARow(index);
        int count = thickRow.getCount();
        for (int i = count - 1; i >= 0; --i)
        {
            Bubble tb = thickRow.getBubble(i);
            if (tb != null)
            {
                tb.setKilled(true);
                Drop(tb);
            }
        }
        thickRow.doClear();
        doForceUpdate();
    }
    public bool checkRowIsOk(int index)
    {
        return bubbleMap.checkRowIsok(index);
    }
    public int getBottomRowIndex()
    {
        return bubbleMap.getBottomRow();
    }
    /// <summary>
    /// Returns how far the board has to move vertically for the bottom row to sit at its target
    /// height below the top line. depth is the bottom row index plus centerOffsetY, multiplied by
    /// the row height (radius plus REDUCEY), but never less than TOPLIMIT. The result is the top
    /// line's y minus depth, minus half a radius, minus 0.05. For example, if dify were 10 and the
    /// row height 0.5, depth would be 5 unless TOPLIMIT is larger.
    /// </summary>
    public float getDistance()
    {
        int dify = bubbleMap.getBottomRow() + centerOffsetY;
        float depth = 0;
        if (dify * (GameManager.BUBBLE_RADIUS + GameManager.REDUCEY) >= GameManager.TOPLIMIT)
        {
            depth = dify * (GameManager.BUBBLE_RADIUS + GameManager.REDUCEY);
        }
        else
        {
            depth = GameManager.TOPLIMIT;
        }
        return topLine.transform.position.y - depth - GameManager.BUBBLE_RADIUS / 2f - 0.05f;

    }
    /// <summary>
    /// Runs at the end of CHECKING. In save, classic and hit modes it pulls the board by
    /// getDistance, and in wheel mode it turns the wheel according to where the last shot hit.
    /// Other modes do nothing here.
    /// </summary>
    public void checkPullDown()
    {
        switch (m_mode)
        {
            case GlobalData.GameMode.SAVE:
            case GlobalData.GameMode.CLASSIC:
            case GlobalData.GameMode.HIT:
                {
                    float distance = getDistance();
                    // Moves of 0.1 or less in either direction are ignored. The top line is moved
                    // by the same distance as the board.
                    if (isPullDown(distance))
                    {
                        doPullUpDown(distance);
                        if (m_Topline != null)
                        {
                            m_Topline.setPullUpDown(distance);
                        }

                        if (m_mode != GlobalData.GameMode.WHEEL && isUsingFairyItem)
                        {
                            StartCoroutine(ActiveFairyEffect());
                        }
                    }

                    // The pull lasts |distance| divided by the pull step ticks, truncated and at
                    // least 1. For example, a distance of 1.25 with a step of 0.25 gives 5.
                    // batTime and timedelay are raised to at least this count and never lowered.
                    int speeddelay = (int)(Mathf.Abs(distance) / Util.getInstance().getPULLSTEPY());
                    if (speeddelay <= 1)
                    {
                        speeddelay = 1;
                    }
                    if (speeddelay > batTime)
                    {
                        batTime = speeddelay;
                    }
                    if (timedelay < speeddelay)
                    {
                        timedelay = speeddelay;
                    }
                }
                break;
            case GlobalData.GameMode.WHEEL:
                {
                    // batTime is raised to at least 1, so the bat countdown in doUpdate can still
                    // reach 0.
                    if (batTime <= 0) {
                        batTime = 1;
                    }
                    dragonTime = 0;
                    timedelay = 0;
                    // hited is the bubble hit by the last shot. In wheel mode doUpdate leaves it
                    // set so it can be used here.
                    if (hited != null)
                    {
                        float hited2ghx = hited.transform.localPosition.x - ghoshpos.x;
                        float hited2ghy = hited.transform.localPosition.y - ghoshpos.y;
                        Vector3 dir = hited.getHitDir();
                        // thetaZ is the z part of the cross product of the hit direction with the
                        // vector from ghoshpos to the hit bubble. Its sign gives the turning
                        // direction, and its size shows how far off centre the hit was.
                        Vector3 result = new Vector3(0, 0, dir.x * hited2ghy - dir.y * hited2ghx);
                        float thetaZ = result.z;
                        // Positive values turn with step -1 and negative values with step +1, with
                        // longer times for larger values: above 0.2 gives 200, 0.1 to 0.2 gives
                        // 160, 0.01 to 0.1 gives 100 and 0.0001 to 0.01 gives 80, mirrored for
                        // negative values. For example, thetaZ = -0.05 falls in the -0.1 to -0.01
                        // band and calls setRotation(1, 100). Values from -0.0001 to 0.0001 start
                        // no rotation.
                        if (thetaZ > 0.2f)
                        {
                            setRotation(-1, 200);
                        }
                        else if (thetaZ <= 0.2f && thetaZ > 0.1f)
                        {
                            setRotation(-1, 160);
                        }
                        else if (thetaZ <= 0.1f && thetaZ > 0.01f)
                        {
                            setRotation(-1, 100);
                        }
                        else if (thetaZ <= 0.01f && thetaZ > 0.0001f)
                        {
                            setRotation(-1, 80);
                        }
                        else if (thetaZ >= -0.01f && thetaZ < -0.0001f)
                        {
                            setRotation(1, 80);
                        }
                        else if (thetaZ >= -0.2f && thetaZ < -0.1f)
                        {
                            setRotation(1, 160);
                        }
                        else if (thetaZ >= -0.1f && thetaZ < -0.01f)
                        {
                            setRotation(1, 100);
                        }
                        else if (thetaZ < -0.2f)
                        {
                            setRotation(1, 200);
                        }
                        // batTime and dragonTime take rotateTime as setRotation left it. hited is
                        // cleared so that one hit turns the wheel only once.
                        batTime = rotateTime;
                        dragonTime = rotateTime;
                        hited = null;
                    }
                }
                break;
        }

    }
    /// <summary>
    /// A pull is needed only when the distance is more than 0.1 either way.
    /// </summary>
    public bool isPullDown(float distance)
    {
        return Mathf.Abs(distance) > 0.1f;
    }
    /// <summary>
    /// Only row 0 is consulted.
    /// </summary>
    public bool hasTopBubbleAtPosition(Vector3 apos)
    {
        return bubbleMap.getARow(0).isABubbleAtPosition(apos);
    }
    /// <summary>
    /// Answers from the level flag isAElectricLevel rather than from a scan of the board;
    /// hasSleepyBubble works the same way.
    /// </summary>
    public bool hasElectricBubble()
    {
        return isAElectricLevel;
    }
    public bool hasSleepyBubble()
    {
        return isASleepyLevel;
    }
    /// <summary>
    /// Rebuilds chainPosCheckList from scratch. The list is cleared, the free slots around every
    /// living, unkilled gear bubble in chainedList are added, and doForceUpdate runs afterwards.
    /// doUpdate calls this when the gear timer reaches 0.
    /// </summary>
    public void doUpdateGear() {
        chainPosCheckList.Clear();
        foreach (Bubble each  in chainedList)
        {
            if (each != null && each.getAlive() && !each.getKilled() && each.isGear()) {
                getChainPosList(each,chainPosCheckList);
            }
        }
        doForceUpdate();
        
    }
    /// <summary>
    /// Runs one tick of the board. The timers are advanced first, then the state machine runs, then
    /// touch input is read. time is capped at 10000 at the end so it cannot keep growing.
    /// </summary>
    public void doUpdate() {
        time++;

        if (rotateTime > 0) {
            rotateTime--;
        }
        // gearTime counts down only while it is 0 or more. When it reaches 0, gearing ends and the
        // chain slots are recomputed. Below 0 it rests at -1, so the countdown stops until GEARING
        // sets it to 6 again.
        if (isAGearLevel && gearTime >= 0) {
            gearTime--;
            if (gearTime == 0) {
                isOnGearing = false;
                isNeedDoGearing = false;
                doUpdateGear();
            }
            if (gearTime < 0) {
                gearTime = -1;
            }
        }

        switch (state) {
            case BOARDSTATE.ONPLAY:
                // A shot is resolved only on the tick where time equals 2 and iskillprocessed is
                // set. Paths that set time to 0 wait two ticks, while CHECKING sets time to 1 so
                // that the next tick resolves.
                if (iskillprocessed && time == 2) {
                    bool done = false;
                    // addedball is the ball just attached. Without one, only the drop list, the
                    // hot list and the carnivorous cleanup run.
                    if (addedball != null) {
                        resetHotlist();
                        doHit();
                        // The ball's effect id selects the search: 2 goes to the rainbow hot
                        // search, 1 to sleepy neighbours plus lava, and any other id to the normal
                        // hot search plus sleepy and dragon neighbours.
                        if (addedball.getEffectID() == 2) {
                            doFindHotByRainbow(addedball);
                        }
                        else if (addedball.getEffectID() == 1) {
                            findNeighborSleepy(addedball);
                            doFindlava(addedball);
                        }
                        else {
                            doFindHot(addedball);
                            findNeighborSleepy(addedball);
                            // addedball is a field, and the calls above run between the first
                            // check and this one, so it is tested again.
                            if (addedball != null) {
                                findNeighborDragon(addedball);
                            }
                        }
                        // In wheel mode hited is kept, because checkPullDown turns the wheel from
                        // it.
                        if (m_mode != GlobalData.GameMode.WHEEL) 
                        {
                            hited = null;
                        }
                        done = true;

                        findCarnivousForBubble(addedball);
                    }
                    doFindDropList();
                    doProcessHotList();
                    // The bomb counter advances only on passes that resolved an added ball.
                    if (done) {
                        doBombCounter();
                    }
                    clearCarnivousWithNoRoot();
                    // Chameleon colour changes and ice spreading follow normal shots only, not
                    // fire balls. Ice spreads only while Dragon.active is 0.
                    if (addedball != null && !isFire) {
                        doChangeColorChameleon();
                        if (Dragon.active == 0)
                        {
                            doSpreadIceBubble();
                        }
                    }
                    if (isFire && isRemoveIce) {
                        isRemoveIce = false;
                    }
                    if (addedball != null) {
                        if (hasElectricBubble()) {
                            findNeighborElectric(addedball);
                        }
                    }
                    // When electricList has entries, the pass ends here and is scheduled to run
                    // again two ticks later without an added ball (time 0, iskillprocessed true).
                    // This repeats on every pass that finds the list non-empty.
                    if (electricList.Count > 0) {
                        checkTime = 30;
                        gTime = 0.5f;
                        processElectricList();
                        addedball = null;
                        iskillprocessed = true;
                        time = 0;
                        return;
                    } else {
                        // A cleared board sends the ghosh flying unless it is already flying.
                        if (isBoardCleared()) {
                            if (m_ghosh != null && m_ghosh.state != Ghosh.GHOSHSTATE.FLY)
                            {
                                m_ghosh.setOnFly();
                            }
                        }
                        // While a fire ball is active, the pass stops before doCheckBall and
                        // CHECKING. iskillprocessed is reset, so no further resolution happens.
                        if (isOnFireBall) {
                            addedball = null;
                            iskillprocessed = false;
                            isNeedDoGearing = false;
                            return;
                        }
                        doCheckBall();
                        bubbleMap.updateBottomTopRow();
                        // In wheel mode the pending three bubbles are added right after the shot;
                        // in other modes this happens when the bat countdown ends.
                        if (isNeedAdd3bubble && isOnWheelMode()) {
                            add3Bubble();
                            isNeedAdd3bubble = false;
                        }
                        hitedList.Clear();
                        state = BOARDSTATE.CHECKING;
                        // With checkTime at 0, wheel mode leaves CHECKING as soon as no balls are
                        // flying. Other modes use whatever checkTime was set elsewhere.
                        if (isOnWheelMode()) {
                            checkTime = 0;
                        }
                        GameManager.getInstance().setTargetText(getTargetCount());
                        addedball = null;
                        iskillprocessed = false;
                        return;
                    }
                } else {
                    if (!isOnFireBall) {
                        // batTime counts down while it is 0 or more. The bat list is processed on
                        // the tick it goes from 1 to 0, and afterwards it rests at -1.
                        if (batTime >= 0) {
                            batTime--;
                        }
                        if (batTime == 0) {
                            doProcessBatList();
                            if (isNeedAdd3bubble && !isOnWheelMode()) {
                                add3Bubble();
                                isNeedAdd3bubble = false;
                            }
                            // Gearing is armed only right after the bats finish, and only when the
                            // gear timer is not running.
                            if (isAGearLevel && isNeedDoGearing && gearTime <= 0) {
                                isOnGearing = true;
                            }
                        }
                    }

                    // Before entering GEARING a delay is chosen: 20 ticks, 10 when isHot, and 1 in
                    // wheel mode, which overrides isHot.
                    if (isAGearLevel && isNeedDoGearing && isOnGearing && gearTime <= 0) {
                        state = BOARDSTATE.GEARING;
                        waitGearTime = 20;
                        if (isHot) {
                            waitGearTime = 10;
                        }
                        if (isOnWheelMode()) {
                            waitGearTime = 1;
                        }
                    }
                }
                break;

            case BOARDSTATE.GEARING:
                // When the delay runs out, doGearing runs once. gearTime 6 makes doUpdateGear run
                // six ticks later, and outside wheel mode CHECKING waits 10 ticks.
                waitGearTime--;
                if (waitGearTime==0) {
                    doGearing();
                    gearTime = 6;
                    if (!isOnWheelMode()) {
                        checkTime = 10;
                    }
                    state = BOARDSTATE.CHECKING;
                }
                break;
            case BOARDSTATE.CHECKING:
                // A recheck request sends the board back to ONPLAY with time 1, so the next tick
                // resolves again. checkTime still counts down below in this same tick.
                if (isReChecked) {
                    iskillprocessed = true;
                    time = 1;
                    state = BOARDSTATE.ONPLAY;
                    isReChecked = false;
                }
                checkTime--;
                // CHECKING ends only when checkTime is used up and no balls are flying. It then
                // updates the carnivorous branches, the target state, Util's bottomRowY and the
                // pull or rotation, and returns to ONPLAY.
                if (checkTime <= 0 && _flyingBalls.Count == 0) {
                    doSetCarnivousBranch();
                    checkTargetClear();
                    Util.getInstance().bottomRowY = bubbleMap.getBottomY();
                    checkPullDown();
                    state = BOARDSTATE.ONPLAY;
                }
              
                break;
        }
        doTouch();
        if (time > 10000) {
            time = 10000;
        }
    }
    public bool isHotPot() {
        return isOnHotPot;
    }
    public void showHotPot() {
    }
    /// <summary>
    /// Turns mouse or touch input into TouchBegan, TouchMoved and TouchEnd calls with world
    /// positions. It does nothing while the cart or gift panel is shown or a gift is being
    /// received.
    /// </summary>
    void doTouch()
    {
        if (CartController.cartcontroller!=null)
        {
            if (CartController.cartcontroller.bg.activeSelf || CartController.cartcontroller.giftBg.activeSelf)
            {
                return;
            } 
        }
        if (GameManager.m_instance!=null && GameManager.m_instance.isGettingGift)
        {
            return;
        }
        // With no touches the mouse drives input: a release ends a drag, a press begins one, and
        // holding the button moves it.
        if (Input.touchCount <= 0)
        {
            if (Input.GetMouseButtonUp(0))
            {
                Vector3 v3m = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    TouchEnd(v3m);
            }
            else if (Input.GetMouseButtonDown(0))
            {
                Vector2 c = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A raycast with a zero direction tests only the pressed point. A press on the
                // object named Dragon is not passed on as TouchBegan.
                RaycastHit2D hit = Physics2D.Raycast(c, new Vector2(0f, 0f), Mathf.Infinity);


                if (hit != null)
                {
                    if (hit == true && hit.collider != null && hit.transform.gameObject.name == "Dragon")
                    {
                        print("Dragon+++++++++++++");
                        return;
                    }
                }

            
     
                var v3m = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                MouseLastPosition = v3m;
                TouchBegan(v3m);
            }
            else if (Input.GetMouseButton(0))
            {
                Vector3 v3m = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // TouchMoved fires only when the pointer has actually moved since the last
                // reported position.
                if (MouseLastPosition != v3m)
                {
                    TouchMoved(v3m);
                    MouseLastPosition = v3m;
                }
            }
        }
        else
        {
            foreach (Touch touch in Input.touches)
            {
                // touchFingerID tracks a single finger, with -1 meaning none. While a finger is
                // tracked, all other fingers are ignored.
                if (touchFingerID != -1 && touchFingerID != touch.fingerId)
                {
                    continue;
                }

                // Ending the tracked finger releases it and reports TouchEnd.
                if (touch.phase == TouchPhase.Ended)
                {
                    touchFingerID = -1;

                    Vector3 v3m = Camera.main.ScreenToWorldPoint(touch.position);
                    TouchEnd(v3m);
                }
                else if (touch.phase == TouchPhase.Began)
                {
                    // A new drag starts only when no finger is tracked, and a touch on the Dragon
                    // does not claim the finger.
                    if(touchFingerID == -1)
                    {
                        Vector2 c = Camera.main.ScreenToWorldPoint(touch.position);
                        RaycastHit2D hit = Physics2D.Raycast(c, new Vector2(0f, 0f), Mathf.Infinity);
                        if (hit == true && hit.collider != null && hit.transform.gameObject.name == "Dragon")
                        {
                            continue;
                        }

                        Vector3 v3m = Camera.main.ScreenToWorldPoint(touch.position);
                        touchFingerID = touch.fingerId;
                        MouseLastPosition = v3m;
                        TouchBegan(v3m);

                    }
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    Vector3 v3m = Camera.main.ScreenToWorldPoint(touch.position);
                    if (MouseLastPosition != v3m)
                    {
                        TouchMoved(v3m);
                        MouseLastPosition = v3m;
                    }
                }
                else if (touch.phase == TouchPhase.Canceled)
                {
                    // A cancelled touch releases the finger without calling TouchEnd.
                    touchFingerID = -1;
                }
            }
        }
    }

    /// <summary>
    /// The top area, in world units: y above -1.3, up to and including 4.5.
    /// </summary>
    private bool IsInTouchTopArea(Vector3 pos)
    {
        return pos.y > -1.3f && pos.y <= 4.5f;
    }

    /// <summary>
    /// The bottom strip: y strictly between -3.9 and -1.9.
    /// </summary>
    private bool IsInTouchBottomArea(Vector3 pos)
    {
        return pos.y < -1.9f && pos.y > -3.9f;
    }

    /// <summary>
    /// The swap area is a box with y between -2.9 and -1.3 and |x| under 0.7, so its lower part
    /// overlaps the bottom strip between -2.9 and -1.9.
    /// </summary>
    private bool IsInSwapArea(Vector3 pos)
    {
        return pos.y > -2.9f && pos.y < -1.3f && pos.x > -.7f && pos.x < .7;
    }

    /// <summary>
    /// States of doUpdate's machine: ONPLAY resolves shots and runs the bat countdown, GEARING
    /// waits out a delay before doGearing, and CHECKING waits for checkTime and any flying balls
    /// before finishing the turn.
    /// </summary>
    public enum BOARDSTATE
    {
        ONPLAY, CHECKING, GEARING
    }
}
