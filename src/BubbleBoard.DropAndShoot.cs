/*
 * Works out which bubbles fall after a hit and drives shooting and booster loading. doFindDropList
 * gathers the neighbours of hotList bubbles into groupCheckList, and doFindGroupList floods each
 * candidate's connected group. A group whose search never meets a root, a bubble above hotTopY or
 * a true result from findGroupList is marked killed and passed to Drop, which clears each bubble
 * in a type-specific way. Shooting launches firedBall and promotes waitBall. canUseBooster and
 * UseBooster handle boosters, while ResetLoadedBubble blocks shots during its effect animation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public partial class BubbleBoard : MonoBehaviour
{
	/// <summary>
	/// Adds to checkls every live neighbour in the six grid directions and then bub itself,
	/// skipping any already present. The list is both input and output, which lets doFindSolidGroup
	/// grow it in place.
	/// </summary>
	public void isSolidABubble(Bubble bub, List<Bubble> checkls)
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
		bubble = bubbleMap.getABubbleAt(vector, rowIndex);
		if (bubble != null && !checkls.Contains(bubble) && bubble.getAlive())
		{
			checkls.Add(bubble);
		}
		bubble = null;
		bubble = bubbleMap.getABubbleAt(vector2, rowIndex);
		if (bubble != null && !checkls.Contains(bubble) && bubble.getAlive())
		{
			checkls.Add(bubble);
		}
		bubble = null;
		bubble = bubbleMap.getABubbleAt(vector3, rowIndex - 1);
		if (bubble != null && !checkls.Contains(bubble) && bubble.getAlive())
		{
			checkls.Add(bubble);
		}
		bubble = null;
		bubble = bubbleMap.getABubbleAt(vector4, rowIndex - 1);
		if (bubble != null && !checkls.Contains(bubble) && bubble.getAlive())
		{
			checkls.Add(bubble);
		}
		bubble = null;
		bubble = bubbleMap.getABubbleAt(vector5, rowIndex + 1);
		if (bubble != null && !checkls.Contains(bubble) && bubble.getAlive())
		{
			checkls.Add(bubble);
		}
		bubble = null;
		bubble = bubbleMap.getABubbleAt(vector6, rowIndex + 1);
		if (bubble != null && !checkls.Contains(bubble) && bubble.getAlive())
		{
			checkls.Add(bubble);
		}
		if (bub != null && !checkls.Contains(bub) && bub.getAlive())
		{
			checkls.Add(bub);
		}
	}

	/// <summary>
	/// Flood-fills solidCheckList from rootBubble, expanding every entry in each pass and stopping
	/// after a pass that adds nothing. Example: from an empty list, root is added (count 1), the
	/// first pass adds its two live neighbours (count 3), and the next pass rescans all three. Root
	/// is appended even if already present.
	/// </summary>
	public void doFindSolidGroup(Bubble rootBubble)
	{
		int num = solidCheckList.Count;
		solidCheckList.Add(rootBubble);
		while (num < solidCheckList.Count)
		{
			num = solidCheckList.Count;
			// Walking down from the pass's starting count means bubbles appended during this pass
			// are expanded only in the next one.
			for (int num2 = num - 1; num2 >= 0; num2--)
			{
				Bubble bub = solidCheckList[num2];
				isSolidABubble(bub, solidCheckList);
			}
		}
	}

	/// <summary>
	/// Floods the group of each unvisited candidate: a group still flagged isGroupFound goes to
	/// dropList, any other is marked solid. Afterwards every visited bubble has its search flags
	/// reset and both work lists are cleared, so the next call starts fresh.
	/// </summary>
	public void doFindGroupList()
	{
		int count = groupCheckList.Count;
		for (int i = 0; i < count; i++)
		{
			Bubble bubble = groupCheckList[i];
			// A bubble already reached by an earlier candidate's search was resolved with that
			// group and is skipped.
			if (bubble.getTopRootCheck())
			{
				continue;
			}
			// num marks where this candidate's group starts in groupList, so only its own members
			// are moved or marked.
			int num = groupList.Count;
			isGroupFound = true;
			doFindGoupAt(bubble);
			int count2 = groupList.Count;
			if (isGroupFound)
			{
				for (int j = num; j < count2; j++)
				{
					Bubble item = groupList[j];
					dropList.Add(item);
				}
				continue;
			}
			for (int k = num; k < count2; k++)
			{
				Bubble bubble2 = groupList[k];
				bubble2.setSolid(true);
			}
		}
		for (int l = 0; l < groupList.Count; l++)
		{
			Bubble bubble3 = groupList[l];
			bubble3.setTopRootCheck(false);
			bubble3.setSolid(false);
		}
		groupList.Clear();
		groupCheckList.Clear();
		count = dropList.Count;
		// Every doomed bubble is flagged killed before any is dropped, so while one Drop runs the
		// others already read as killed.
		for (int m = 0; m < count; m++)
		{
			Bubble bubble4 = dropList[m];
			bubble4.setKilled(true);
		}
		for (int n = 0; n < count; n++)
		{
			Bubble ba = dropList[n];
			Drop(ba);
		}
		dropList.Clear();
	}

	/// <summary>
	/// Marks every bubble killed, then drops them from a copy because Drop removes bubbles from
	/// bubbleList, which would shift indexes under a direct loop. The final Clear also empties
	/// entries Drop does not remove itself, such as electric and spiral bubbles.
	/// </summary>
	public void DropAll()
	{
		int count = bubbleList.Count;
		for (int i = 0; i < count; i++)
		{
			Bubble bubble = bubbleList[i];
			bubble.setKilled(true);
		}
		List<Bubble> toDrop = new List<Bubble>(bubbleList);
		for (int j = 0; j < count; j++)
		{
			Bubble ba = toDrop[j];
			Drop(ba);
		}
		bubbleList.Clear();
	}

	public bool isMapContains(Bubble bub)
	{
		return bubbleMap.isContains(bub);
	}

	/// <summary>
	/// Clears one bubble according to its type; the first matching check in this chain wins.
	/// Electric bubbles go to getElectricAt and return untouched. Bats, dragons, bombs and
	/// carnivorous bubbles return after their own clean-up, and every other branch falls through to
	/// the final setAlive(false).
	/// </summary>
	public void Drop(Bubble ba)
	{
		ba.setBallVisible(true);
		if (ba.isElectric())
		{
			getElectricAt(ba);
			return;
		}
		else if (ba.isFrog())
		{
			Frog frog = ba.getEnemy() as Frog;
			if (frog != null)
			{
				frog.addDummyToHotList(hotList);
				frog.setOnDead();
			}
			bubbleMap.removeBubble(ba);
			bubbleList.Remove(ba);
			ba.doSetBroken(false);
		}
		else if (ba.isSleepy())
		{
			bubbleMap.removeBubble(ba);
			bubbleList.Remove(ba);
			ba.doExplosion();
		}
		else if (ba.isBird())
		{
			Debug.Log("BIRD DROP");
			Bird bird = ba.getEnemy() as Bird;
			if (bird != null)
			{
				bird.addDummyToHotList(hotList);
				bird.setOnDead();
			}
			bubbleMap.removeBubble(ba);
			bubbleList.Remove(ba);
			ba.doSetHot(false);
		}
		else if (isOnClassicMode() && ba.isTopstar())
		{
			ClearEnemyAtTop(ba, false);
			bubbleMap.removeBubble(ba);
			bubbleList.Remove(ba);
			ba.doSetBroken(false);
		}
		else if (ba.isFrobble())
		{
			Frobble3eyes frobble3eyes = ba.getEnemy() as Frobble3eyes;
			if (frobble3eyes != null)
			{
				frobble3eyes.setOnDead();
			}
			bubbleMap.removeBubble(ba);
			bubbleList.Remove(ba);
			ba.doSetBroken(false);
		}
		else if (ba.isMice())
		{
			Mice mice = ba.getEnemy() as Mice;
			if (mice != null)
			{
				mice.setOnDead();
			}
			bubbleMap.removeBubble(ba);
			bubbleList.Remove(ba);
			ba.setAlive(false);
		}
		else if (ba.isBat())
		{
			bubbleMap.removeBubble(ba);
			bubbleList.Remove(ba);
			Bat bat = ba.getEnemy() as Bat;
			// An idle bat, or one whose bubble is already flying, moves elsewhere at once. Any
			// other bat is queued in batList without duplicates and set to fly idle until
			// doProcessBatList launches it.
			if (bat != null && (bat.isOnIdle() || ba.isOnBatFly))
			{
				ba.setAlive(false);
				bat.flyToAnotherPos();
				return;
			}
			if (!batList.Contains(ba))
			{
				batList.Add(ba);
			}
			ba.setAlive(false);
			if (bat != null)
			{
				bat.setFlyIdle();
			}
			return;
		}
		else if (ba.isDragon())
		{
			bubbleMap.removeBubble(ba);
			bubbleList.Remove(ba);
			Dragon dragon = ba.getEnemy() as Dragon;
			ba.setAlive(false);
			if (dragon != null)
			{
				dragon.setOnDead();
			}
			return;
		}
		else if (ba.isBomb())
		{
			bubbleMap.removeBubble(ba);
			bubbleList.Remove(ba);
			ba.setAlive(false);
			ba.doSetExplosion(false);
			return;
		}
		else if (ba.isCarnivousLeaf() || ba.isCarnivousRoot())
		{
			ba.clearCarnivous();
			bubbleMap.removeBubble(ba);
			bubbleList.Remove(ba);
			ba.setAlive(false);
			ba.doSetExplosion(false);
			return;
		}
		else if (ba.isASpriral())
		{
			ba.hitSpiral(true);
		}
		else
		{
			bubbleMap.removeBubble(ba);
			bubbleList.Remove(ba);
			if (ba.isCloudy())
			{
				ba.clearCloudEffect();
			}
			// Animal dummy bubbles leave the board but get no fall physics.
			if (!ba.IsAnimalDummy())
			{
				Enemy enemy = ba.getEnemy();
				if (enemy != null && ba.modifier == 3 && enemy.getType() == Enemy.ENEMYTYPE.ICE)
				{
					Ice ice = (Ice)enemy;
					ice.setOnBreakIce();
				}
				// Random.Range with ints excludes the upper bound, so the push is -200..199 on x
				// and 40..199 on y.
				ActiveDropRigidbody(ba.gameObject, new Vector2(UnityEngine.Random.Range(-200, 200), UnityEngine.Random.Range(40, 200)));
				ba.doSetAlive(false);
			}
		}
		ba.setAlive(false);
	}

	/// <summary>
	/// Skips a missing, destroyed or inactive object, since Unity's == null also matches destroyed
	/// objects. Otherwise it adds a Rigidbody2D if absent, makes it non-kinematic, applies the
	/// force once and counts the drop in NumOfDropBubble.
	/// </summary>
	public void ActiveDropRigidbody(GameObject ba, Vector2 v2)
	{
		if (!(ba == null) && ba.activeSelf)
		{
			Rigidbody2D rigidbody2D = ba.GetComponent<Rigidbody2D>();
			if (rigidbody2D == null)
			{
				rigidbody2D = ba.AddComponent<Rigidbody2D>();
			}
			if (rigidbody2D != null)
			{
				rigidbody2D.isKinematic = false;
				rigidbody2D.AddForce(v2);
				GameManager.getInstance().NumOfDropBubble++;
			}
		}
	}

	/// <summary>
	/// Launches every bat queued by Drop after refreshing the map's bottom and top rows. Iterating
	/// from the end keeps removal by index safe.
	/// </summary>
	public void doProcessBatList()
	{
		if (batList.Count > 0)
		{
			bubbleMap.updateBottomTopRow();
			if (batList.Count > 0)
			{
				int num = batList.Count;
				for (int num2 = num - 1; num2 >= 0; num2--)
				{
					Bubble bubble = batList[num2];
					flyABatBubble(bubble);
					batList.Remove(bubble);
				}
				batList.Clear();
			}
		}
	}

	/// <summary>
	/// The bat drops its enemy link before flying; a bubble without a Bat enemy is ignored.
	/// </summary>
	public void flyABatBubble(Bubble ba)
	{
		Bat bat = ba.getEnemy() as Bat;
		if (bat != null)
		{
			bat.clearEnemy();
			bat.setOnFly();
		}
	}

	/// <summary>
	/// Grows the group from ba layer by layer, each pass running findGroupList only on bubbles
	/// added in the previous pass (indexes num2 to count). isGroupFound turns false and the search
	/// stops if findGroupList returns true or a member is higher than hotTopY or a root. Otherwise
	/// the search ends when a pass adds nothing, leaving isGroupFound true; num starts at -1 so at
	/// least one pass runs.
	/// </summary>
	public void doFindGoupAt(Bubble ba)
	{
		int num = -1;
		int num2 = groupList.Count;
		if (findGroupList(ba))
		{
			isGroupFound = false;
			return;
		}
		int count = groupList.Count;
		float yy = hotTopY;
		while (num != count && isGroupFound)
		{
			for (int i = num2; i < count && isGroupFound; i++)
			{
				Bubble bubble = groupList[i];
				if (!bubble.isHigher(yy) && !bubble.isARoot())
				{
					if (findGroupList(bubble))
					{
						isGroupFound = false;
					}
				}
				else
				{
					isGroupFound = false;
				}
			}
			num = count;
			count = groupList.Count;
			num2 = num;
		}
	}

	/// <summary>
	/// Adds ball to groupList once, flagging it with setTopRootCheck so later candidates skip it,
	/// then returns findGroupNeighbor's result.
	/// </summary>
	public bool findGroupList(Bubble ball)
	{
		if (!ball.getTopRootCheck() && !groupList.Contains(ball))
		{
			ball.setTopRootCheck(true);
			groupList.Add(ball);
		}
		return findGroupNeighbor(ball, groupList);
	}

	/// <summary>
	/// Candidates must be gathered first because doFindGroupList reads groupCheckList.
	/// </summary>
	public void doFindDropList()
	{
		getGroupCheckList();
		doFindGroupList();
	}

	private void getGroupCheckList()
	{
		groupCheckList.Clear();
		foreach (Bubble hot in hotList)
		{
			FindNeighborNotNChecked(hot, groupCheckList);
		}
		int count = hotList.Count;
		bool canClearCloud = true;
		if (count > 0)
		{
			Bubble ball = hotList[0];
			// A lone plus-3 hot bubble leaves neighbouring clouds in place.
			if (count == 1 && ball.isPlus3())
			{
				canClearCloud = false;
			}
		}
		foreach (Bubble item in groupCheckList)
		{
			Enemy enemy = item.getEnemy();
			// Bubbles that are ice, or carry an ice enemy, keep their cloud.
			if (item.isCloudy() && canClearCloud && !item.isIce() && (enemy == null || !enemy.isIce()))
			{
				item.clearCloudEffect();
			}
		}
		// Chained bubbles and chain positions add candidates only on gear levels once gearTime is
		// used up; dead or killed chained bubbles are skipped.
		if (!isAGearLevel || gearTime > 0)
		{
			return;
		}
		foreach (Bubble chained in chainedList)
		{
			if (chained != null && chained.getAlive() && !chained.getKilled())
			{
				FindNeighborNotNChecked(chained, groupCheckList);
			}
		}
		foreach (APos pos in chainPosCheckList)
		{
			if (pos != null)
			{
				FindNeighborNotNCheckedByAPos(pos, groupCheckList);
			}
		}
	}

	public bool isInDropList(Bubble bub)
	{
		return bub != null && bub.getAlive() && dropList.Contains(bub);
	}

	public void doPullUpDown(float distance)
	{
		Util.getInstance().setPULLSTEPY(0.03f);
		bubbleMap.doPullUpDown(distance);
	}

	/// <summary>
	/// Stores bottomY (map bottom less centerOffsetY) and topY (map top less 4). It returns -1 when
	/// both are above zero, 1 when bottomY is below zero, and 0 otherwise. Example: bottomY 2 with
	/// topY -1 gives 0, and bottomY exactly 0 also gives 0.
	/// </summary>
	public int getPullUpDown()
	{
		bottomY = bubbleMap.getBottomY() - centerOffsetY;
		topY = bubbleMap.getTopY() - 4f;
		int result = 0;
		if (topY > 0f && bottomY > 0f)
		{
			result = -1;
		}
		else if (bottomY < 0f)
		{
			result = 1;
		}
		else if (bottomY > 0f)
		{
			result = 0;
		}
		return result;
	}

	public float getBottomY()
	{
		return bubbleMap.getBottomY();
	}

	public float getAimedY()
	{
		return m_aimedY;
	}

	/// <summary>
	/// Fires the loaded ball at target. Nothing happens while a ball is in flight, no balls remain,
	/// the loaded ball is missing or an effect is being applied. Otherwise the count drops, a sound
	/// plays, the ball launches and is tracked, the waiting ball is promoted and the aim line takes
	/// the new ball's colour. Exceptions are logged with the level, not thrown.
	/// </summary>
	public void doShoot(Vector3 target)
	{
		try
		{
			if (flyingBall != null && flyingBall.isOnFlying())
			{
				return;
			}
			if (ballCount > 0)
			{
				if (firedBall == null)
				{
					PelneVia.pelneVia.SendEvent("bug_game", "Social", "Click");
					Debug.LogException(new System.Exception("doShoot - firedBall is null- level:" + GlobalData.GetCurrentLevel2()));
					return;
				}
				Ball ball = firedBall.GetComponent<Ball>();
				if (ball == null)
				{
					Debug.LogException(new System.Exception("doShoot - fb is null- level:" + GlobalData.GetCurrentLevel2()));
					return;
				}
				if (effball != null && effball.isEffectApllying)
				{
					return;
				}
				canSwap = true;
				shootCount++;
				ballCount--;
				updateBallNumber(ballCount);
				if (ball.isFire())
				{
					isFire = true;
				}
				else
				{
					isFire = false;
				}
				// A failing sound call is logged and does not stop the shot.
				if (ball.isFire() || ball.isRainbow())
				{
					try
					{
						AudioClipManager.instance._shootbooster();
					}
					catch (System.Exception)
					{
						if (AudioClipManager.instance == null)
						{
							Debug.LogException(new System.Exception("doShoot - 1 AudioClipManager.instance is null- level:" + GlobalData.GetCurrentLevel2()));
						}
						else
						{
							Debug.LogException(new System.Exception("doShoot - 2 AudioClipManager.instance - Dont know- level:" + GlobalData.GetCurrentLevel2()));
						}
					}
				}
				else
				{
					try
					{
						AudioClipManager.instance._shootbubble();
					}
					catch (System.Exception)
					{
						if (AudioClipManager.instance == null)
						{
							Debug.LogException(new System.Exception("doShoot - 3 AudioClipManager.instance is null- level:" + GlobalData.GetCurrentLevel2()));
						}
						else
						{
							Debug.LogException(new System.Exception("doShoot - 4 AudioClipManager.instance - Dont know- level:" + GlobalData.GetCurrentLevel2()));
						}
					}
				}
				ball.doShoot(target);
				if (_flyingBalls == null)
				{
					Debug.LogException(new System.Exception("doShoot - _flyingBalls is null- level:" + GlobalData.GetCurrentLevel2()));
					_flyingBalls = new List<Ball>();
				}
				_flyingBalls.Add(ball);
				flyingBall = ball;
				// Effect ID 3 is the one UseBooster requests for the fire booster.
				if (ball.getEffectID() == 3)
				{
					setOnFireBall(true);
				}
				// Promotion happens before the aim-line update, so firedBall below is the newly
				// loaded ball.
				updateLoadedBubble();
				if (firedBall != null)
				{
					// Colour 8 is used whenever the new ball carries any effect, matching what
					// ResetLoadedBubble sets; otherwise the line takes the ball's colour.
					int num = 8;
					if (firedBall.GetComponent<Ball>() == null)
					{
						Debug.LogException(new System.Exception("doShoot - firedBall.GetComponent<Ball> () is null- level:" + GlobalData.GetCurrentLevel2()));
					}
					else
					{
						num = firedBall.GetComponent<Ball>().getColor();
						if (firedBall.GetComponent<Ball>().getEffectID() > 0)
						{
							num = 8;
						}
					}
					if (DrawLine.instance == null)
					{
						Debug.LogException(new System.Exception("doShoot - DrawLine.instance is null- level:" + GlobalData.GetCurrentLevel2()));
					}
					else
					{
						DrawLine.instance.SetLineColor(num);
					}
					StartCoroutine(GameManager.getInstance().UpdateLightBubble());
				}
				if (GameManager.m_instance == null)
				{
					Debug.LogException(new System.Exception("doShoot - GameManager.m_instance is null- level:" + GlobalData.GetCurrentLevel2()));
				}
				if (GameManager.m_instance != null && !GameManager.m_instance.CanLoseLife)
				{
					GameManager.m_instance.CanLoseLife = true;
				}
			}
		}
		catch (System.Exception ex3)
		{
			Debug.LogException(new System.Exception(ex3.Message + "- level:" + GlobalData.GetCurrentLevel2() + "- level:" + GlobalData.GetCurrentLevel2()));
		}
	}

	/// <summary>
	/// Turns the loaded ball into a static board bubble at its position instead of firing it. A
	/// pooled bubble of the same colour and effect is set to SHOTUP, the ball is hidden and
	/// released, and the waiting ball is loaded. effect resets to NOTHING even when no balls
	/// remain.
	/// </summary>
	public void Shotup()
	{
		effect = EFFECTITEM.NOTHING;
		if (ballCount > 0)
		{
			ballCount--;
			updateBallNumber(ballCount);
			Ball component = firedBall.GetComponent<Ball>();
			GameObject aBubbleByID = pool.getABubbleByID(component.color);
			aBubbleByID.SetActive(true);
			Bubble component2 = aBubbleByID.GetComponent<Bubble>();
			aBubbleByID.transform.parent = base.transform;
			aBubbleByID.transform.localPosition = component.transform.localPosition;
			component2.doInit(component.color);
			component2.doSetStatic();
			component2.doResetAtAdded();
			component2.setEffectId(component.getEffectID());
			component2.state = Bubble.BUBBLESTATE.SHOTUP;
			component.state = Ball.BALLSTATE.STATIC;
			firedBall.SetActive(false);
			firedBall = null;
			updateLoadedBubble();
		}
	}

	/// <summary>
	/// Promotes waitBall to firedBall along firepath, scaling it and any fire effect back to full
	/// size; a non-rainbow ball loses its rainbow hook. If waitBall was null, firedBall becomes
	/// null before InitBall runs.
	/// </summary>
	private void updateLoadedBubble()
	{
		firedBall = waitBall;
		if (firedBall != null)
		{
			Ball component = firedBall.GetComponent<Ball>();
			component.swap(firepath);
			component.transform.DOScale(Vector3.one, 0.2f);
			if (component.isFire())
			{
				component.getEffectObject().transform.DOScale(Vector3.one, 0.2f);
			}
			if (!component.isRainbow())
			{
				component.clearRainbowCirleHook();
			}
			waitBall = null;
		}
		InitBall();
	}

	/// <summary>
	/// Swaps the loaded and waiting references at once, then over about 0.25 seconds gives wb
	/// effect eff at the fire position with a scale-in and sends the new waiting ball to waitpos.
	/// bubbleSwapping stays true throughout.
	/// </summary>
	private IEnumerator swapLavaBubble(Ball wb, int eff)
	{
		AudioClipManager.instance._SwapBubble();
		bubbleSwapping = true;
		GameObject tmp = waitBall;
		waitBall = firedBall;
		firedBall = tmp;
		yield return new WaitForSeconds(0.1f);
		RescaleBall();
		wb.transform.position = firepos;
		wb.setEffectID(eff);
		Vector3 tmpScale = wb.transform.localScale;
		wb.transform.localScale = Vector3.zero;
		wb.transform.DOScale(tmpScale, 0.5f);
		waitBall.GetComponent<Ball>().swap(waitpath);
		yield return new WaitForSeconds(0.15f);
		waitBall.transform.position = waitpos;
		bubbleSwapping = false;
	}

	/// <summary>
	/// Puts effect eff (1 lava, 2 rainbow, 3 fire, as UseBooster passes them) on a ball over 2.3
	/// seconds. The target is the loaded ball if it has an effect, else the waiting ball if it
	/// does, else the loaded ball, so an existing effect is replaced. While isEffectApllying is
	/// set, doShoot and canUseBooster return early.
	/// </summary>
	public void ResetLoadedBubble(int eff)
	{
		GameManager.getInstance().isGettingGift = true;
		// The marker and backdrop objects are created once and reused on later calls.
		if (activeItem == null)
		{
			activeItem = Object.Instantiate(PrefabManager.getInstacne().activeBoosterItem);
		}
		if (bgItem == null)
		{
			bgItem = Object.Instantiate(PrefabManager.getInstacne().activeBoosterBg, Vector3.zero, Quaternion.identity);
		}
		activeItem.SetActive(true);
		activeItem.GetComponent<ParticleSystem>().Play();
		activeItem.transform.position = firepos;
		bgItem.transform.localScale = new Vector3(15f, 15f, 15f);
		bgItem.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
		bgItem.SetActive(true);
		bgItem.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
		Ball ball = null;
		Ball ball2 = null;
		if (waitBall != null)
		{
			ball2 = waitBall.GetComponent<Ball>();
		}
		if (firedBall != null)
		{
			ball = firedBall.GetComponent<Ball>();
		}
		// If firedBall is null, effball keeps the ball chosen by the previous call.
		if (ball != null)
		{
			if (ball.getEffectID() > 0)
			{
				effball = ball;
			}
			else if (ball2 != null && ball2.getEffectID() > 0)
			{
				effball = ball2;
			}
			else
			{
				effball = ball;
			}
		}
		if (effball != null)
		{
			activeItem.transform.position = effball.transform.position;
			effball.gameObject.SetActive(false);
			effball.isEffectApllying = true;
			LeanTween.delayedCall(1.8f, () =>
			{
				effball.gameObject.SetActive(true);
				// The booster whose effect is being replaced is recovered; for example, rainbow
				// put on a fire ball recovers the fire booster.
				if (eff == 2)
				{
					if (effball.isFire())
					{
						boosterFireball.RecoverItem();
					}
					else if (effball.isLava())
					{
						boosterLava.RecoverItem();
					}
					effball.setEffectID(eff);
					Vector3 localScale = effball.transform.localScale;
					effball.transform.localScale = Vector3.zero;
					effball.transform.DOScale(localScale, 0.5f);
				}
				else if (eff == 1)
				{
					if (effball.isFire())
					{
						boosterFireball.RecoverItem();
					}
					else if (effball.isRainbow())
					{
						boosterRainbow.RecoverItem();
					}
					effect = EFFECTITEM.LAVA;
					effball.setEffectID(eff);
					Vector3 localScale2 = effball.transform.localScale;
					effball.transform.localScale = Vector3.zero;
					effball.transform.DOScale(localScale2, 0.5f);
				}
				else if (eff == 3)
				{
					if (effball.isRainbow())
					{
						boosterRainbow.RecoverItem();
					}
					else if (effball.isLava())
					{
						boosterLava.RecoverItem();
					}
					effball.setEffectID(eff);
					// The fire effect shows at full size on the loaded ball and at 0.75 on the
					// waiting ball.
					Vector3 endValue = ((effball == ball) ? Vector3.one : new Vector3(0.75f, 0.75f, 0.75f));
					effball.getEffectObject().transform.DOScale(endValue, 0.5f);
				}
				int num = -1;
				if (eff == 3 || eff == 2 || eff == 1)
				{
					num = 8;
				}
				if (num > 0)
				{
					DrawLine.instance.SetLineColor(num);
				}
				StartCoroutine(GameManager.getInstance().UpdateLightBubbleEffect());
				// Half a second after the effect lands, the visuals hide and both locks clear,
				// letting shots and boosters through again.
				LeanTween.delayedCall(0.5f, () =>
				{
					activeItem.SetActive(false);
					bgItem.SetActive(false);
					GameManager.getInstance().isGettingGift = false;
					effball.isEffectApllying = false;
				});
			});
		}
	}

	public Vector3 getEffectPosition()
	{
		return effball.gameObject.transform.position;
	}

	public BoosterItem getBeforeBoosterItem()
	{
		return beforeItem;
	}

	/// <summary>
	/// Refuses a booster when the loaded ball is missing, an effect is being applied, the same
	/// effect already sits on either ball, or super aim is active. For the last two reasons, the
	/// previous booster item is recovered and both balls lose their effects and rainbow hooks.
	/// Exceptions count as refusal.
	/// </summary>
	public bool canUseBooster(CoinManager.BoosterType type)
	{
		try
		{
			if (firedBall == null)
			{
				string currentLevel = GlobalData.GetCurrentLevel2();
				string[] param = new string[2] { "level", "message" };
				string[] param2 = new string[2] { currentLevel, "canUseBooster - firedBall is null, booster type:" + type};
				PelneVia.pelneVia.SendEventWithMoreParam("bug_exception", param, param2);
				Debug.LogException(new System.Exception("canUseBooster - firedBall is null, booster type:" + type + "- level:" + GlobalData.GetCurrentLevel2()));
				return false;
			}
			Ball ball = firedBall.GetComponent<Ball>();
			if (ball == null)
			{
				string currentLevel2 = GlobalData.GetCurrentLevel2();
				string[] param3 = new string[2] { "level", "message" };
				string[] param4 = new string[2] { currentLevel2, "canUseBooster - fb is null, booster type:" + type};
				PelneVia.pelneVia.SendEventWithMoreParam("bug_exception", param3, param4);
				Debug.LogException(new System.Exception("canUseBooster - fb is null, booster type:" + type + "- level:" + GlobalData.GetCurrentLevel2()));
				return false;
			}
			Ball ball2 = null;
			if (waitBall != null)
			{
				ball2 = waitBall.GetComponent<Ball>();
			}
			if (effball != null && effball.isEffectApllying)
			{
				return false;
			}
			bool result = true;
			if (type == CoinManager.BoosterType.RAINBOW && (ball.isRainbow() || (ball2 != null && ball2.isRainbow())))
			{
				result = false;
			}
			if (type == CoinManager.BoosterType.LAVA && (ball.isLava() || (ball2 != null && ball2.isLava())))
			{
				result = false;
			}
			if (type == CoinManager.BoosterType.FIREBUBBLE && (ball.isFire() || (ball2 != null && ball2.isFire())))
			{
				result = false;
			}
			if (type == CoinManager.BoosterType.SUPERAIM && isUsingSuperAim)
			{
				result = false;
			}
			if (!result)
			{
				if (beforeItem != null)
				{
					beforeItem.RecoverItem();
				}
				ball.clearEffect();
				ball.clearRainbowCirleHook();
				if (GameManager.getInstance() == null)
				{
					Debug.LogException(new System.Exception("canUseBooster - GameManager.getInstance() is null, booster type:" + type + "- level:" + GlobalData.GetCurrentLevel2()));
					return false;
				}
				GameManager.getInstance().enableLightBubble(true);
				if (ball2 != null)
				{
					ball2.clearEffect();
					ball2.clearRainbowCirleHook();
				}
			}
			return result;
		}
		catch (System.Exception ex2)
		{
			Debug.LogException(new System.Exception(ex2.Message + type + "- level:" + GlobalData.GetCurrentLevel2()));
			return false;
		}
	}

	/// <summary>
	/// The three ball effects go through ResetLoadedBubble and record item as beforeItem for later
	/// recovery. Super aim starts its coroutine and long line, morphing wand acts on the bottom
	/// bubble, the extra booster adds MAXOFFSET balls, and super swap does nothing here. The cart
	/// backdrop is hidden in every case.
	/// </summary>
	public void UseBooster(CoinManager.BoosterType type, BoosterItem item = null)
	{
		switch (type)
		{
		case CoinManager.BoosterType.RAINBOW:
			AudioClipManager.instance._spawnbosster();
			ResetLoadedBubble(2);
			beforeItem = item;
			break;
		case CoinManager.BoosterType.SUPERAIM:
			isUsingSuperAim = true;
			StartCoroutine(ActiveSuperAim());
			DrawLine.instance.SetLongLine();
			break;
		case CoinManager.BoosterType.SUPERSWAP:
			break;
		case CoinManager.BoosterType.FIREBUBBLE:
			AudioClipManager.instance._spawnbosster();
			ResetLoadedBubble(3);
			beforeItem = item;
			break;
		case CoinManager.BoosterType.LAVA:
			effect = EFFECTITEM.LAVA;
			ResetLoadedBubble(1);
			beforeItem = item;
			break;
		case CoinManager.BoosterType.FAIRY:
			isUsingFairyItem = true;
			break;
		case CoinManager.BoosterType.MORPHING_WAND:
		{
			Bubble bottomBubble = GetBottomBubble();
			isUsingMorphingWand = true;
			ActiveMorphingWand(bottomBubble);
			beforeItem = item;
			break;
		}
		case CoinManager.BoosterType._10EXTRAL:
			addBallCount(MAXOFFSET, false);
			StartCoroutine(AddExtraBubble(MAXOFFSET));
			break;
		}
		if (!(GameManager.getInstance() != null))
		{
			string text = CartController.cartcontroller.getItemName(type);
			if (text != string.Empty)
			{
				string currentLevel = GlobalData.GetCurrentLevel2();
				string[] param = new string[3] { "screen", "item", "level" };
				string[] param2 = new string[3] { "select_level", text, currentLevel };
				PelneVia.pelneVia.SendEventWithMoreParam("userd_booster", param, param2);
			}
		}
		CartController.cartcontroller.bg.SetActive(false);
		if (GameManager.getInstance() != null)
		{
			GameManager.getInstance().isGettingGift = false;
		}
	}

	/// <summary>
	/// Pauses play behind a backdrop, shows animation 13 at the fire position for one second, then
	/// resets the aim line. It resumes play only after the direction arrow coroutine finishes.
	/// </summary>
	private IEnumerator ActiveSuperAim()
	{
		GameManager.getInstance().state = GameManager.GAMESTATE.PAUSE;
		StateController.state.popupBackEnd.SetActive(true);
		GameObject anim = getAnimationByID(13);
		anim.transform.position = firepos;
		anim.SetActive(true);
		MAnimation m_anim = anim.GetComponent<MAnimation>();
		m_anim.setInUsed(true);
		m_anim.setRebind();
		yield return new WaitForSeconds(1f);
		anim.SetActive(false);
		StateController.state.popupBackEnd.SetActive(false);
		DrawLine.instance.ActiveAimingLine(false, Vector3.zero, false, false);
		yield return GameManager.getInstance().ActiveDirectionArrow();
		GameManager.getInstance().setOnPlaying();
	}
}
