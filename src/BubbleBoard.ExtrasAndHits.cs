/*
 * Handles extra-ball rewards and what happens on the board when a shot lands. Extra balls are
 * shown as pooled effect objects that fly to the ball counter, and each one raises the counter by
 * one when it arrives, while AddExtralBubble and AddFinalExtralBubble set the count directly. An
 * electric hit gathers its whole row into electricList; processElectricList then clears that row,
 * and getDropListByElectric drops the bubbles in the rows below the topmost electrified row. The
 * other methods look up a bubble's six hex neighbours through bubbleMap (two in its row, two in
 * the row above, two in the row below) to spread hits, big hits and monster groups, and to test
 * whether a bat slot is fully enclosed. Each shared list (hitedList, bigHitedList, monsterList,
 * electricDropList) is cleared by the method that fills it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class BubbleBoard : MonoBehaviour {

    /// <summary>
    /// Sequence for the extra-ball reward: pooled animation 12 plays, and 1.2s later num fly
    /// effects are spawned. 0.1s after that they start flying one by one and animation 13 appears.
    /// 2s later both animations are switched off and released. The whole sequence takes about 3.3s,
    /// and the fly effects finish on their own coroutines.
    /// </summary>
    IEnumerator AddExtraBubble(int num) {

        GameObject anim =  getAnimationByID(12);
        MAnimation m_anim = anim.GetComponent<MAnimation>();
        // The object is flagged in use and rebound before it is shown; the same two calls with
        // false at the end undo this.
        m_anim.setInUsed(true);
        m_anim.setRebind();
        anim.SetActive(true);

        yield return new WaitForSeconds(1.2f);
        // With no plus3 argument, every effect is placed near the board and returned, so the list
        // holds num entries.
        List<GameObject> list = ExtralBubbleFX(num);//add so 1 de tao ra anim bay cac qua bong len so1
        yield return new WaitForSeconds(0.1f);
        // RunAllExtra runs as its own coroutine, so this method does not wait for the flights; the
        // 2s wait below starts from here.
        StartCoroutine(RunAllExtra(list));//add so 1

        GameObject anim1 = getAnimationByID(13);
        anim1.SetActive(true);
        MAnimation m_anim1 = anim1.GetComponent<MAnimation>();
        m_anim1.setInUsed(true);
        m_anim1.setRebind();

        yield return new WaitForSeconds(2);
        anim.SetActive(false);
        m_anim.setInUsed(false);
        m_anim.setRebind();

        anim1.SetActive(false);
        m_anim1.setInUsed(false);
        m_anim1.setRebind();
    }

    /// <summary>
    /// Builds num fly effects in one of two modes. Without plus3, each effect is scattered within
    /// ±0.8 in x and ±0.4 in y of the board's local position, and it is returned so the caller can
    /// launch it. With plus3, each effect starts hidden on the plus3 bubble and is launched at once
    /// in straight mode, and the returned list stays empty.
    /// </summary>
    public List<GameObject> ExtralBubbleFX (int num, Bubble plus3 = null) {
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < num; i++) {
            GameObject extraFx = getAnimationByID(14);
            extraFx.SetActive(true);
            // Effects take the board's bubble scale on x and y; z stays 1.
            extraFx.transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);

            MAnimation m_anim = extraFx.GetComponent<MAnimation>();
            m_anim.setInUsed(true);
            m_anim.setRebind();
            Vector3 pos = transform.localPosition;
            if (plus3 == null) {
				extraFx.transform.localPosition = new Vector3 (UnityEngine.Random.Range (pos.x - 0.8f, pos.x + 0.8f), UnityEngine.Random.Range (pos.y - 0.4f, pos.y + 0.4f), pos.z);
                list.Add(extraFx);
            } else {
                extraFx.SetActive(false);
                extraFx.transform.localPosition = plus3.transform.localPosition;
                // StartCoroutine runs MoveExtralBubbleFX up to its first yield before returning,
                // so that coroutine has already read the current waittime for its delay.
                StartCoroutine(MoveExtralBubbleFX(extraFx, false));
                // Because the delay was read before this increment, launches are staggered: with
                // num 3 the effects wait 0, 0.26 and 0.52s.
                waittime += 0.26f;
            }
        }
        // Reset after the loop so the next plus3 burst starts its stagger from zero.
        waittime = 0;
        return list;
    }

    /// <summary>
    /// Launches the effects 0.1s apart. With three effects they start at 0, 0.1 and 0.2s, and each
    /// flight then runs on its own.
    /// </summary>
    IEnumerator RunAllExtra(List<GameObject> list) {
        for (int i = 0; i < list.Count; i++) {
            StartCoroutine(MoveExtralBubbleFX(list[i]));//ăn vô dòng này sẽ tạo đường bay di chuyển cho qua bong len so1
            yield return new WaitForSeconds(.1f);
        }
    }
    /// <summary>
    /// Flies one effect to the ball counter, adds one ball on arrival, then resets the effect and
    /// releases it. Path mode tweens over 1s through two random waypoints to the counter. Straight
    /// mode waits the stagger captured by ExtralBubbleFX, shows the effect and moves it in a line
    /// over 1s. In both modes the arrival step runs 1s after the tween starts.
    /// </summary>
    IEnumerator MoveExtralBubbleFX(GameObject extraFx, bool runbypath = true) {

        // The target is read once at the start; the tween does not follow the counter if it moves
        // mid-flight.
        Vector3 ballNumberPos = ballNumber.transform.position;
        if (runbypath) {
            // The waypoints sit to the right and lower down: x in 1.4–1.8, first y in -0.8 to
            // -0.2, second y in -1.9 to -1.2.
            Vector3 pos = new Vector3(UnityEngine.Random.Range(1.4f, 1.8f), UnityEngine.Random.Range(-0.2f, -0.8f), extraFx.transform.localPosition.z);
            Vector3 pos1 = new Vector3(UnityEngine.Random.Range(1.4f, 1.8f), UnityEngine.Random.Range(-1.2f, -1.9f), extraFx.transform.localPosition.z);

            // DOPath on the transform works in world space, which matches the world-space
            // ballNumberPos used as the last point.
            extraFx.transform.DOPath(new Vector3[] { pos, pos1, ballNumberPos }, 1, PathType.Linear, PathMode.Full3D, MAXOFFSET);
        } else {
            yield return new WaitForSeconds(waittime);
            extraFx.SetActive(true);
            extraFx.transform.DOMove(ballNumberPos, 1);
        }

        yield return new WaitForSeconds(1);
        // On arrival the sprite is hidden and only the child grows to 1.5 over 0.4s.
        extraFx.GetComponent<SpriteRenderer>().enabled = false;
        extraFx.transform.GetChild(0).transform.DOScale(1.5f, 0.4f);

        // Each arriving effect adds one to whatever the label currently shows. int.Parse throws if
        // the label text is not a plain integer.
        int cur = int.Parse(ballNumber.text);
        updateBallNumber(cur + 1);
        // The Animator is enabled before Play so the scale animation can run.
        ballNumber.GetComponent<Animator>().enabled = true;
        ballNumber.GetComponent<Animator>().Play("scaleBallNumber");
        yield return new WaitForSeconds(1.5f);

        // The sprite and the child's scale are restored before release, so the next user of this
        // pooled object gets it in its starting state.
        extraFx.SetActive(false);
        extraFx.GetComponent<SpriteRenderer>().enabled = true;
        extraFx.transform.GetChild(0).transform.localScale = Vector3.one;

        MAnimation m_anim = extraFx.GetComponent<MAnimation>();
        m_anim.setInUsed(false);
        m_anim.setRebind();
    }

    /// <summary>
    /// Resets shootCount and adds num + 1 balls; for example num 5 adds 6. A running popcorn bonus
    /// is cancelled, then the shooter is re-initialised before the label is updated.
    /// </summary>
    public void AddFinalExtralBubble(int num) {
        shootCount = 0;
        ballCount += (num + 1);
        if (effect == EFFECTITEM.BONUSES_POPCORN) {
            effect = EFFECTITEM.NOTHING;
        }
        InitBubbleShoot();
        updateBallNumber(ballCount);
    }

    /// <summary>
    /// Same count change as AddFinalExtralBubble, but the item effect and the shooter are left as
    /// they are.
    /// </summary>
    public void AddExtralBubble(int num) {
        shootCount = 0;
        ballCount += (num + 1);
        updateBallNumber(ballCount);
    }

    /// <summary>
    /// Carnivorous leaf bubbles and bubbles already listed are ignored, so each bubble appears at
    /// most once.
    /// </summary>
    public void addRainbows(Bubble bub) {
        if (rainbowList.Contains(bub) || bub.isCarnivousLeaf()) {
            return;
        }
        rainbowList.Add(bub);
    }

    /// <summary>
    /// Duplicate bubbles are ignored.
    /// </summary>
    public void addLava(Bubble bub) {
        if (lavaList.Contains(bub)) {
            return;
        }
        lavaList.Add(bub);
    }

    /// <summary>
    /// Electrifies the whole row of bubble. A bubble already in electricList returns early. The
    /// row's alive bubbles are added if not already listed: Morgana bubbles only when filled, and
    /// gears never. electricIndex keeps the smallest row seen, which is where the later drop pass
    /// starts.
    /// </summary>
    public void getElectricAt(Bubble bubble) {
        if (electricList.Contains(bubble)) {
            return;
        }
        int row = bubble.getRowIndex();
        // For example, hits on rows 7 then 4 leave electricIndex at 4, so only rows below 4 are
        // dropped later.
        if (row < electricIndex) {
            electricIndex = row;
        }
        ARow aRow = bubbleMap.getARow(row);
        if (aRow != null) {
            int count = aRow.getCount();
            for (int i = 0; i < count; i++) {
                Bubble bob = aRow.getBubble(i);
                if (bob != null && bob.getAlive() && !electricList.Contains(bob)) {
                    Enemy enemyTmp = bob.getEnemy();
                    if (bob.getAlive() && enemyTmp != null && enemyTmp.isMorgana()) {
                        Morgana morgana = (Morgana)enemyTmp;
                        // An unfilled Morgana is skipped.
                        if (!bob.getMorganaFill()) {
                            continue;
                        }
                        electricList.Add(bob);
                    }
                    else if (!bob.isGear()) {
                        electricList.Add(bob);
                    }
                }
            }
        }
        // The source bubble is marked as host and shows the electric effect.
        bubble.setHostElectric(true);
        bubble.doSetElectric(true);
    }

    /// <summary>
    /// Destroys every bubble in electricList, then runs the drop pass and clears the list. Does
    /// nothing when the list is empty.
    /// </summary>
    public void processElectricList() {
        int electricCount = electricList.Count;
        if (electricCount <= 0) {
            return;
        }
        for (int i = electricCount - 1; i >= 0; i--) {
            Bubble bob = electricList[i];
            // Every entry is marked killed and put in hotList before any type check, even entries
            // that later continue without removal.
            bob.setKilled(true);
            hotList.Add(bob);
            if (bob != null && bob.getAlive()) {
                Enemy enemyTmp = bob.getEnemy();
                // Spirals take a spiral hit and are marked dead, but this branch does not remove
                // them from bubbleMap or bubbleList.
                if (bob.isASpriral()) {
                    bob.hitSpiral(true);
                    bob.setAlive(false);
                }
                else if (bob.isFrog() || (enemyTmp != null && enemyTmp.isFrog())) {
                    Frog frog = (Frog)bob.getEnemy();
                    if (frog != null) {
                        frog.addDummyToHotList(hotList);
                        frog.setOnDead();
                    }
                    bubbleMap.removeBubble(bob);
                    bubbleList.Remove(bob);
                    bob.doSetBroken(false);
                }
                else {
                    if (bob.isMice()) {
                        Mice mice = (Mice)bob.getEnemy();
                        if (mice != null) {
                            mice.setOnDead();
                        }
                    }else if (bob.isBird() || (enemyTmp != null && enemyTmp.isBird())) {
                        Bird bird = (Bird)bob.getEnemy();
                        if (bird != null) {
                            bird.addDummyToHotList(hotList);
                            bird.setOnDead();
                        }
                    }
                    else if (bob.isTopstar() && isOnClassicMode()) {
                        ClearEnemyAtTop(bob, false);
                    }
                    else if (bob.isFrobble()) {
                        Frobble3eyes frobble = (Frobble3eyes)bob.getEnemy();
                        if (frobble != null) {
                            frobble.setOnDead();
                        }
                    }
                    else if (bob.isBat()) {
                        Bat bat = (Bat)bob.getEnemy();
                        if (bat != null) {
                            bat.setOnDead();
                        }
                    }
                    else if (bob.isDragon()) {
                        Dragon dragon = (Dragon)bob.getEnemy();
                        if (dragon != null) {
                            dragon.setOnDead();
                        }
                    }
                    else if (bob.isCarnivousLeaf() || bob.isCarnivousRoot()) {
                        bob.clearCarnivous();
                    }
                    else {
                        // Sleepy bubbles are handed to doFindSleepy and skip the removal below.
                        if (bob.isSleepy()) {
                            doFindSleepy(bob);
                            continue;
                        }
                        else if (bob.getAlive()) {
                            // A filled Morgana explodes and sets isReChecked; an unfilled one is
                            // skipped and stays on the board.
                            if (enemyTmp != null && enemyTmp.isMorgana()) {
                                Morgana morgana = (Morgana)enemyTmp;
                                if (bob.getMorganaFill()) {
                                    morgana.doExplosion();
                                    isReChecked = true;
                                }
                                else {
                                    continue;
                                }
                            }
                        }
                    }
                    // isAddedBallCount makes a plus3 bubble pay its 3 balls once, even if
                    // findNeighborHited or another pass reaches it too.
                    if (bob.isPlus3() && !bob.isAddedBallCount) {
                        bob.isAddedBallCount = true;
                        addBallCount(3, false);
                    }
                    bubbleList.Remove(bob);
                    bubbleMap.removeBubble(bob);
                    bob.setAlive(false);
                    bob.doSetElectric(true);
                }
            }
        }
        // The drop pass runs after the row is removed, so it sees only bubbles that are still
        // alive below electricIndex.
        getDropListByElectric();
        electricList.Clear();
        checkTime = 100;
    }

    /// <summary>
    /// Collects alive bubbles in rows strictly below electricIndex, scanning from the last row up
    /// and right to left, and skips unfilled Morgana bubbles. With 10 rows and electricIndex 4,
    /// rows 9 to 5 are scanned. If no electric row was recorded, electricIndex is still 1000 and
    /// nothing is collected.
    /// </summary>
    public void getDropListByElectric() {
        int rowCount = bubbleMap.getCount();
        electricDropList.Clear();
        for (int i = rowCount - 1; i > this.electricIndex; i--) {
            ARow aRow = bubbleMap.getARow(i);
            if (aRow != null) {
                int count2 = aRow.getCount();
                for (int j = count2 - 1; j >= 0; j--) {
                    Bubble bub = aRow.getBubble(j);
                    if (bub != null && bub.getAlive()) {
                        Enemy enemyTmp = bub.getEnemy();
                        if (enemyTmp != null && enemyTmp.isMorgana() && !bub.getMorganaFill()) {
                            continue;
                        }
                        electricDropList.Add(bub);
                    }
                }
            }
        }
        // z turns false once any Morgana enemy is found among the collected bubbles; only then is
        // solidCheckList used to spare bubbles.
        bool z = true;
        Bubble morganaBubble = null;
        for (int k = 0; k < electricDropList.Count; k++) {
            Bubble bub = electricDropList[k];
            if (bub != null && bub.getAlive()) {
                Enemy enemyTmp = bub.getEnemy();
                if (enemyTmp != null && enemyTmp.isMorgana()) {
                    z = false;
                    morganaBubble = bub;
                    break;
                }
            }
        }
        // If that Morgana is filled, doFindSolidGroup fills solidCheckList with the group that is
        // kept in place.
        if (morganaBubble != null && morganaBubble.isMorganaFilled) {
            doFindSolidGroup(morganaBubble);
        }
        foreach (Bubble bub in electricDropList) {
            if (!z && solidCheckList.Contains(bub)) {
                continue;
            }
            // Marked killed before the type checks, including spirals, sleepy bubbles and bats
            // that leave through continue.
            bub.setKilled(true);
            if (bub != null && bub.getAlive()) {
                Enemy enemyTmp = bub.getEnemy();
                if (bub.isFrog()) {
                    Frog frog = (Frog)bub.getEnemy();
                    if (frog != null) {
                        frog.setOnDead();
                    }
                }
                else if (bub.isMice()) {
                    Mice mice = (Mice)bub.getEnemy();
                    if (mice != null) {
                        mice.setOnDead();
                    }
                }
                else if (bub.isBird()) {
                    Bird bird = (Bird)bub.getEnemy();
                    if (bird != null) {
                        bird.setOnDead();
                    }
                }
                else if (isOnClassicMode() && bub.isTopstar()) {
                    ClearEnemyAtTop(bub, false);
                }
                else if (bub.isFrobble()) {
                    Frobble3eyes frobble = (Frobble3eyes)bub.getEnemy();
                    if (frobble != null) {
                        frobble.setOnDead();
                    }
                    // A frobble is removed and dropped with physics here, skipping the generic
                    // tail.
                    bubbleList.Remove(bub);
                    bubbleMap.removeBubble(bub);
                    // The int overload of Random.Range excludes its maximum, so the impulse is x
                    // in -200..199 and y in 40..199.
                    ActiveDropRigidbody(bub.gameObject, new Vector2(UnityEngine.Random.Range(-200, 200), UnityEngine.Random.Range(40, 200)));
                    bub.doSetAlive(false);
                    continue;
                }
                else if (bub.isBat()) {
                    // A bat already in batList is skipped. A new one is removed, marked dead and
                    // set to idle flight instead of falling.
                    if (batList.Contains(bub)) {
                        continue;
                    }
                    bubbleList.Remove(bub);
                    bubbleMap.removeBubble(bub);
                    bub.setAlive(false);
                    batList.Add(bub);
                    Bat bat = (Bat)enemyTmp;
                    if (bat != null) {
                        bat.setFlyIdle();
                    }
                    continue;
                }
                else if (bub.isDragon()) {
                    Dragon dragon = (Dragon)bub.getEnemy();
                    if (dragon != null) {
                        dragon.setOnDead();
                    }
                }
                else if (bub.isCarnivousLeaf() || bub.isCarnivousRoot()) {
                    bub.clearCarnivous();
                }
                else {
                    // Spirals take a spiral hit and die without being removed. Sleepy bubbles
                    // explode and die. Neither reaches the generic tail.
                    if (bub.isASpriral()) {
                        bub.hitSpiral(true);
                        bub.setAlive(false);
                        continue;
                    }
                    else if (bub.isSleepy()) {
                        bub.doExplosion();
                        bub.setAlive(false);
                        continue;
                    }
                    else if (enemyTmp != null && enemyTmp.isMorgana() && bub.getMorganaFill()) {
                        Morgana morgana = (Morgana)enemyTmp;
                        morgana.doExplosion();
                    }
                }
                // Generic tail: the bubble is removed from both the list and the map, then marked
                // dead before its visual is chosen.
                bubbleList.Remove(bub);
                bubbleMap.removeBubble(bub);
                bub.setAlive(false);

                if (bub.isCloudy()) {
                    bub.clearCloudEffect();
                }

                // An electric bubble shows the electric host effect instead of falling. Other
                // bubbles fall with a random impulse unless they are animal dummies.
                if (bub.isElectric()) {
                    bub.setHostElectric(true);
                    bub.doSetElectric(true);
                }
                else if (!bub.IsAnimalDummy()) {
                    ActiveDropRigidbody(bub.gameObject, new Vector2(UnityEngine.Random.Range(-200, 200), UnityEngine.Random.Range(40, 200)));
                    bub.doSetAlive(false);
                }
            }
        }
        electricDropList.Clear();
        // This large start value lets the next getElectricAt row become the minimum, for any row
        // below 1000.
        electricIndex = 1000;
        solidCheckList.Clear();
    }

    /// <summary>
    /// Collects connected alive bubbles with findNeighborBigHit, then has bub big-hit each one.
    /// Dead bubbles and dummies are skipped, and so is bub itself, which the search can add again
    /// through a neighbour's neighbour.
    /// </summary>
    public void doBigHitAt(Bubble bub) {
        bigHitedList.Clear();
        findNeighborBigHit(bub, 0);
        int bubCount = bigHitedList.Count;
        if (bubCount <= 0) {
            return;
        }
        foreach (Bubble bob in bigHitedList) {
            if (bob != bub && bob.getAlive() && !bob.isDummy()) {
                bub.hitBig(bob, true);
            }
        }
        bigHitedList.Clear();
    }

    /// <summary>
    /// Grows a group of connected monster bubbles outward from addedball, one layer per pass. If
    /// the group has 5 or more members that are not carnivorous root or leaf, each of those is
    /// removed 0.05s later. For example, 6 monsters with 2 carnivorous give a count of 4, so
    /// nothing is removed. The list is cleared either way.
    /// </summary>
    public void doFindMonster() {
        int sCount = monsterList.Count;
        findNeighborMonster(addedball);
        int eCount = monsterList.Count;
        // Each pass scans only the entries added in the last pass, [sCount, eCount), and stops
        // when a pass adds nothing.
        while (sCount != eCount) {
            for (int i = sCount; i < eCount; i++) {
                Bubble bub = monsterList[i];
                findNeighborMonster(bub);
            }
            sCount = eCount;
            eCount = monsterList.Count;
        }
        if (eCount >= 5) {
            int cnt = 0;
            for (int i = 0; i < eCount; i++) {
                Bubble bub = monsterList[i];
                if (!bub.isCarnivousRoot() && !bub.isCarnivousLeaf()) {
                    cnt++;
                }
            }
            if (cnt >= 5) {
                for (int i = 0; i < eCount; i++) {
                    Bubble bub = monsterList[i];
                    if (!bub.isCarnivousRoot() && !bub.isCarnivousLeaf()) {
                        // bub is declared inside the loop body, so each delayed callback keeps its
                        // own bubble even though monsterList is cleared right after.
                        LeanTween.delayedCall(0.05f, () => {
                            removeABubbleAndProcess(bub);
                        });
                    }
                }
            }
        }
        monsterList.Clear();
    }

    /// <summary>
    /// Adds the alive, non-ice monster neighbours of bub that are not already listed. vec1 and vec2
    /// step along axis 1 in the same row. vec3 and vec4 add axes 2 and 3 in row z - 1. vec5 and
    /// vec6 subtract them in row z + 1.
    /// </summary>
    public void findNeighborMonster(Bubble bub) {
        float tmpX = bub.transform.localPosition.x;
        float tmpY = bub.transform.localPosition.y;
        float tmpZ = bub.transform.localPosition.z;
        Vector2 localAsix = Util.getInstance().getLocalAsix1();
        Vector2 localAsix2 = Util.getInstance().getLocalAsix2();
        Vector2 localAsix3 = Util.getInstance().getLocalAsix3();
        Vector3 vec1 = new Vector3(tmpX + localAsix.x, tmpY + localAsix.y, tmpZ);
        Vector3 vec2 = new Vector3(tmpX - localAsix.x, tmpY - localAsix.y, tmpZ);
        Vector3 vec3 = new Vector3(tmpX + localAsix2.x, tmpY + localAsix2.y, tmpZ);
        Vector3 vec4 = new Vector3(tmpX + localAsix3.x, tmpY + localAsix3.y, tmpZ);
        Vector3 vec5 = new Vector3(tmpX - localAsix2.x, tmpY - localAsix2.y, tmpZ);
        Vector3 vec6 = new Vector3(tmpX - localAsix3.x, tmpY - localAsix3.y, tmpZ);
        Bubble neighbour = null;
        int z = bub.getRowIndex();
        neighbour = bubbleMap.getABubbleAt(vec1, z);
        if (neighbour != null && neighbour.getAlive() && neighbour.isMonster() && !neighbour.isIce() && !monsterList.Contains(neighbour)) {
            monsterList.Add(neighbour);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec2, z);
        if (neighbour != null && neighbour.getAlive() && neighbour.isMonster() && !neighbour.isIce() && !monsterList.Contains(neighbour)) {
            monsterList.Add(neighbour);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec3, z - 1);
        if (neighbour != null && neighbour.getAlive() && neighbour.isMonster() && !neighbour.isIce() && !monsterList.Contains(neighbour)) {
            monsterList.Add(neighbour);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec4, z - 1);
        if (neighbour != null && neighbour.getAlive() && neighbour.isMonster() && !neighbour.isIce() && !monsterList.Contains(neighbour)) {
            monsterList.Add(neighbour);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec5, z + 1);
        if (neighbour != null && neighbour.getAlive() && neighbour.isMonster() && !neighbour.isIce() && !monsterList.Contains(neighbour)) {
            monsterList.Add(neighbour);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec6, z + 1);
        if (neighbour != null && neighbour.getAlive() && neighbour.isMonster() && !neighbour.isIce() && !monsterList.Contains(neighbour)) {
            monsterList.Add(neighbour);
        }
    }

    /// <summary>
    /// Depth-first fill of alive neighbours into bigHitedList. Calls with cnt above 5 return at
    /// once, so from a start of 0 the search reaches at most six steps along a recursion path.
    /// Bubbles already listed are not entered again.
    /// </summary>
    public void findNeighborBigHit(Bubble bub, int cnt) {
        if (cnt > 5) {
            return;
        }
        float tmpX = bub.transform.localPosition.x;
        float tmpY = bub.transform.localPosition.y;
        float tmpZ = bub.transform.localPosition.z;
        Vector2 localAsix = Util.getInstance().getLocalAsix1();
        Vector2 localAsix2 = Util.getInstance().getLocalAsix2();
        Vector2 localAsix3 = Util.getInstance().getLocalAsix3();
        Vector3 vec1 = new Vector3(tmpX + localAsix.x, tmpY + localAsix.y, tmpZ);
        Vector3 vec2 = new Vector3(tmpX - localAsix.x, tmpY - localAsix.y, tmpZ);
        Vector3 vec3 = new Vector3(tmpX + localAsix2.x, tmpY + localAsix2.y, tmpZ);
        Vector3 vec4 = new Vector3(tmpX + localAsix3.x, tmpY + localAsix3.y, tmpZ);
        Vector3 vec5 = new Vector3(tmpX - localAsix2.x, tmpY - localAsix2.y, tmpZ);
        Vector3 vec6 = new Vector3(tmpX - localAsix3.x, tmpY - localAsix3.y, tmpZ);
        Bubble neighbour = null;
        int z = bub.getRowIndex();
        neighbour = bubbleMap.getABubbleAt(vec1, z);
        if (neighbour != null && neighbour.getAlive() && !bigHitedList.Contains(neighbour)) {
            bigHitedList.Add(neighbour);
            this.findNeighborBigHit(neighbour, cnt + 1);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec2, z);
        if (neighbour != null && neighbour.getAlive() && !bigHitedList.Contains(neighbour)) {
            bigHitedList.Add(neighbour);
            this.findNeighborBigHit(neighbour, cnt + 1);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec3, z - 1);
        if (neighbour != null && neighbour.getAlive() && !bigHitedList.Contains(neighbour)) {
            bigHitedList.Add(neighbour);
            this.findNeighborBigHit(neighbour, cnt + 1);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec4, z - 1);
        if (neighbour != null && neighbour.getAlive() && !bigHitedList.Contains(neighbour)) {
            bigHitedList.Add(neighbour);
            this.findNeighborBigHit(neighbour, cnt + 1);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec5, z + 1);
        if (neighbour != null && neighbour.getAlive() && !bigHitedList.Contains(neighbour)) {
            bigHitedList.Add(neighbour);
            this.findNeighborBigHit(neighbour, cnt + 1);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec6, z + 1);
        if (neighbour != null && neighbour.getAlive() && !bigHitedList.Contains(neighbour)) {
            bigHitedList.Add(neighbour);
            this.findNeighborBigHit(neighbour, cnt + 1);
        }
    }

    /// <summary>
    /// Spreads a hit from the landed ball. Outside WHEEL mode, if a hit target is set, the ball
    /// also gets the opposite of that target's hit direction.
    /// </summary>
    public void doHit() {
        if (addedball != null) {
            findNeighborHited(addedball);
            if (m_mode != GlobalData.GameMode.WHEEL && hited != null) {
                addedball.setHited(-hited.getHitDir());
            }
        }
    }

    /// <summary>
    /// Same spread starting from a spiral, with onout false, so the Morgana colour check is off and
    /// plus3 bubbles are not collected.
    /// </summary>
    public void doHitBySpiral(Bubble spiral) {
        findNeighborHited(spiral, false);
    }

    /// <summary>
    /// First hits each alive neighbour of bub through AddToHitedList, then walks the hit list. For
    /// each entry, a filled Morgana dummy checks addedball's colour (at most once per call, and
    /// only when onout is set). An unused plus3 is cashed in unless bub is a spiral. Then
    /// findAroundHited spreads the hit one ring further.
    /// </summary>
    public bool findNeighborHited(Bubble bub, bool onout = true) {
        float tmpX = bub.transform.localPosition.x;
        float tmpY = bub.transform.localPosition.y;
        float tmpZ = bub.transform.localPosition.z;

        Vector2 localAsix = Util.getInstance().getLocalAsix1();
        Vector2 localAsix2 = Util.getInstance().getLocalAsix2();
        Vector2 localAsix3 = Util.getInstance().getLocalAsix3();
        Vector3 vec1 = new Vector3(tmpX + localAsix.x, tmpY + localAsix.y, tmpZ);
        Vector3 vec2 = new Vector3(tmpX - localAsix.x, tmpY - localAsix.y, tmpZ);
        Vector3 vec3 = new Vector3(tmpX + localAsix2.x, tmpY + localAsix2.y, tmpZ);
        Vector3 vec4 = new Vector3(tmpX + localAsix3.x, tmpY + localAsix3.y, tmpZ);
        Vector3 vec5 = new Vector3(tmpX - localAsix2.x, tmpY - localAsix2.y, tmpZ);
        Vector3 vec6 = new Vector3(tmpX - localAsix3.x, tmpY - localAsix3.y, tmpZ);
        bool z = false;

        int xROW = bub.getRowIndex();

        AddToHitedList(bub, onout, vec1, xROW);
        AddToHitedList(bub, onout, vec2, xROW);
        AddToHitedList(bub, onout, vec3, xROW - 1);
        AddToHitedList(bub, onout, vec4, xROW - 1);
        AddToHitedList(bub, onout, vec5, xROW + 1);
        AddToHitedList(bub, onout, vec6, xROW + 1);

        bool ogroup = false;
        
        foreach (Bubble bublet in hitedList) {
            if (bublet.isDummy()) {
                Enemy enemyTmp = bublet.getEnemy();
                if (enemyTmp != null && enemyTmp.isMorgana() && bublet.getMorganaFill() && onout && !ogroup) {
                    Morgana morgana = (Morgana)enemyTmp;
                    morgana.checkBubleColor(addedball);
                    ogroup = true;
                }
            }
            // Cashing in a plus3 removes it from the board, adds 3 balls, sets gTime to 0.5 and
            // puts it in hotList.
            if (!bub.isSpiral && bublet.getAlive() && bublet.isPlus3() && !bublet.isAddedBallCount) {
                gTime = 0.5f;
                bubbleMap.removeBubble(bublet);
                bubbleList.Remove(bublet);
                bublet.doSetHot(false);
                bublet.isAddedBallCount = true;
                addBallCount(3, false);
                hotList.Add(bublet);
            }
            findAroundHited(bublet, onout);
        }
        // Cleared so the next call starts with an empty list.
        hitedList.Clear();
        return z;
    }

    /// <summary>
    /// Hits one neighbour slot and records it. A cloudy, non-ice neighbour loses its cloud unless
    /// the hitting bubble's enemy is ice.
    /// </summary>
    private void AddToHitedList(Bubble bub, bool onout, Vector3 pos,int row) {
        Bubble neighbour = bubbleMap.getABubbleAt(pos, row);
        if (neighbour != null && neighbour.getAlive()) {
            var enemyTmp = bub.getEnemy();
            if (neighbour.isCloudy() && !neighbour.isIce()) {
                if (enemyTmp == null || !enemyTmp.isIce())
                    neighbour.clearCloudEffect();
            }
            bub.hit(neighbour, onout);
            hitedList.Add(neighbour);
        }
    }

    /// <summary>
    /// Applies hitAround from bub to each alive neighbour that does not already report isHited.
    /// </summary>
    public bool findAroundHited(Bubble bub, bool onout = true) {
        float tmpX = bub.transform.localPosition.x;
        float tmpY = bub.transform.localPosition.y;
        float tmpZ = bub.transform.localPosition.z;
        Vector2 localAsix = Util.getInstance().getLocalAsix1();
        Vector2 localAsix2 = Util.getInstance().getLocalAsix2();
        Vector2 localAsix3 = Util.getInstance().getLocalAsix3();
        Vector3 vec1 = new Vector3(tmpX + localAsix.x, tmpY + localAsix.y, tmpZ);
        Vector3 vec2 = new Vector3(tmpX - localAsix.x, tmpY - localAsix.y, tmpZ);
        Vector3 vec3 = new Vector3(tmpX + localAsix2.x, tmpY + localAsix2.y, tmpZ);
        Vector3 vec4 = new Vector3(tmpX + localAsix3.x, tmpY + localAsix3.y, tmpZ);
        Vector3 vec5 = new Vector3(tmpX - localAsix2.x, tmpY - localAsix2.y, tmpZ);
        Vector3 vec6 = new Vector3(tmpX - localAsix3.x, tmpY - localAsix3.y, tmpZ);

        bool z = false;
        Bubble neighbour = null;
        int xROW = bub.getRowIndex();
        neighbour = bubbleMap.getABubbleAt(vec1, xROW);
        if (neighbour != null && neighbour.getAlive() && !neighbour.isHited()) {
            bub.hitAround(neighbour, onout);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec2, xROW);
        if (neighbour != null && neighbour.getAlive() && !neighbour.isHited()) {
            bub.hitAround(neighbour, onout);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec3, xROW - 1);
        if (neighbour != null && neighbour.getAlive() && !neighbour.isHited()) {
            bub.hitAround(neighbour, onout);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec4, xROW - 1);
        if (neighbour != null && neighbour.getAlive() && !neighbour.isHited()) {
            bub.hitAround(neighbour, onout);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec5, xROW + 1);
        if (neighbour != null && neighbour.getAlive() && !neighbour.isHited()) {
            bub.hitAround(neighbour, onout);
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec6, xROW + 1);
        if (neighbour != null && neighbour.getAlive() && !neighbour.isHited()) {
            bub.hitAround(neighbour, onout);
        }
        return z;
    }

    /// <summary>
    /// Returns false only when all six neighbour slots are blocked. A slot counts as blocked if it
    /// holds an alive, unkilled bubble or if its x is beyond ±2.8. In row 0 the two slots above
    /// count as blocked without a lookup; for example, a row-0 bubble with its other four slots
    /// blocked reaches 6 and returns false.
    /// </summary>
    public bool isBestNextBatPosition(Bubble bub) {
        float tmpX = bub.transform.localPosition.x;
        float tmpY = bub.transform.localPosition.y;
        float tmpZ = bub.transform.localPosition.z;
        Vector2 localAsix = Util.getInstance().getLocalAsix1();
        Vector2 localAsix2 = Util.getInstance().getLocalAsix2();
        Vector2 localAsix3 = Util.getInstance().getLocalAsix3();
        Vector3 vec1 = new Vector3(tmpX + localAsix.x, tmpY + localAsix.y, tmpZ);
        Vector3 vec2 = new Vector3(tmpX - localAsix.x, tmpY - localAsix.y, tmpZ);
        Vector3 vec3 = new Vector3(tmpX + localAsix2.x, tmpY + localAsix2.y, tmpZ);
        Vector3 vec4 = new Vector3(tmpX + localAsix3.x, tmpY + localAsix3.y, tmpZ);
        Vector3 vec5 = new Vector3(tmpX - localAsix2.x, tmpY - localAsix2.y, tmpZ);
        Vector3 vec6 = new Vector3(tmpX - localAsix3.x, tmpY - localAsix3.y, tmpZ);
        bool z = true;
        Bubble neighbour = null;
        int xROW = bub.getRowIndex();
        neighbour = bubbleMap.getABubbleAt(vec1, xROW);
        int cc = 0;
        if ((neighbour != null && neighbour.getAlive() && !neighbour.getKilled()) || Mathf.Abs(vec1.x) > 2.8f) {
            cc++;
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec2, xROW);
        if ((neighbour != null && neighbour.getAlive() && !neighbour.getKilled()) || Mathf.Abs(vec2.x) > 2.8f) {
            cc++;
        }
        neighbour = null;
        // Rows above index 0 are looked up; row 0 adds 2 in the else branch.
        if (xROW >= 1) {
            neighbour = bubbleMap.getABubbleAt(vec3, xROW - 1);
            if ((neighbour != null && neighbour.getAlive() && !neighbour.getKilled()) || Mathf.Abs(vec3.x) > 2.8f) {
                cc++;
            }
            neighbour = null;
            neighbour = bubbleMap.getABubbleAt(vec4, xROW - 1);
            if ((neighbour != null && neighbour.getAlive() && !neighbour.getKilled()) || Mathf.Abs(vec4.x) > 2.8f) {
                cc++;
            }
        }
        else {
            cc += 2;
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec5, xROW + 1);
        if ((neighbour != null && neighbour.getAlive() && !neighbour.getKilled()) || Mathf.Abs(vec5.x) > 2.8f) {
            cc++;
        }
        neighbour = null;
        neighbour = bubbleMap.getABubbleAt(vec6, xROW + 1);
        if ((neighbour != null && neighbour.getAlive() && !neighbour.getKilled()) || Mathf.Abs(vec6.x) > 2.8f) {
            cc++;
        }
        if (cc >= 6) {
            z = false;
        }
        return z;
    }

}
