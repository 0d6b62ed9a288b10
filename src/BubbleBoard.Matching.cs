/*
 * Neighbour queries on the hexagonal bubble grid. Each method takes a bubble's local position and
 * adds or subtracts the three axis vectors from Util to get its six neighbour positions. It looks
 * each one up in bubbleMap with a row index: the same row for ±axis1, row − 1 for +axis2 and
 * +axis3, and row + 1 for −axis2 and −axis3. Some methods only answer a question, such as whether
 * a cell is boxed in or whether a bubble touches anything alive. Others collect neighbours into
 * shared lists (lavaList, checkls, addRainbows) or trigger effects. findNeighbor and
 * findGroupNeighbor flag each bubble they collect, so a caller repeating them over a growing list
 * does not add the same bubble twice.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class BubbleBoard : MonoBehaviour {

	/// <summary>
	/// Returns false only when all six neighbour cells count as blocked. A cell counts when it
	/// holds a bubble that is alive or an animal dummy and is not killed, or when its x lies beyond
	/// ±2.8. Because &amp;&amp; binds tighter than ||, the x test alone is enough even when no
	/// bubble is found there.
	/// </summary>
	public bool isBestNextDragonPosition(Bubble bub){
		float xPos = bub.transform.localPosition.x;
		float yPos=bub.transform.localPosition.y;
		float zPos = bub.transform.localPosition.z;
		Vector2 dir1 = Util.getInstance ().getLocalAsix1 ();
		Vector2 dir2 = Util.getInstance ().getLocalAsix2 ();
		Vector2 dir3 = Util.getInstance ().getLocalAsix3 ();
		
		// +dir1 and −dir1 stay on the same row; +dir2 and +dir3 lead to row − 1, and −dir2 and
		// −dir3 to row + 1, matching the row arguments passed below.
		Vector3 leftPos = new Vector3 (xPos+dir1.x, yPos+dir1.y, zPos);
		Vector3 rightPos = new Vector3 (xPos-dir1.x, yPos-dir1.y, zPos);
		Vector3 leftUpPos = new Vector3(xPos+dir2.x, yPos+dir2.y, zPos);
		Vector3 rightUpPos=new Vector3 (xPos+dir3.x, yPos+dir3.y, zPos);
		Vector3 leftDownPos=new Vector3 (xPos-dir2.x, yPos-dir2.y, zPos);
		Vector3 rightDownPos=new Vector3(xPos-dir3.x, yPos-dir3.y, zPos);
		
		bool isSafe = true;
		Bubble tmpBub = null;
		int row = bub.getRowIndex();
		tmpBub = bubbleMap.getABubbleAt (leftPos,row);
		int cnt = 0;
		if(tmpBub!=null && ((tmpBub.getAlive()||tmpBub.IsAnimalDummy()) && !tmpBub.getKilled()) || Mathf.Abs(leftPos.x) > 2.8f ){
			cnt++;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightPos,row);
		if(tmpBub!=null && (tmpBub.getAlive()||tmpBub.IsAnimalDummy())&& !tmpBub.getKilled() || Mathf.Abs(rightPos.x) > 2.8f ){
			cnt++;
		}
		tmpBub = null;
		// Row 0 has no row above, so both upper cells are counted as blocked without a lookup.
		// Example: a bubble on row 0 with both side cells and both lower cells occupied reaches
		// cnt = 2 + 2 + 2 = 6, and the method returns false.
		if (row >= 1) {
			tmpBub = bubbleMap.getABubbleAt (leftUpPos, row - 1);
			if (tmpBub != null && (tmpBub.getAlive () || tmpBub.IsAnimalDummy ()) && !tmpBub.getKilled () || Mathf.Abs(leftUpPos.x) > 2.8f ) {
				cnt++;
			}
			tmpBub = null;
			tmpBub = bubbleMap.getABubbleAt (rightUpPos, row - 1);
			if (tmpBub != null && (tmpBub.getAlive () || tmpBub.IsAnimalDummy ()) && !tmpBub.getKilled () || Mathf.Abs(rightUpPos.x) > 2.8f ) {
				cnt++;
			}
		} else {
			cnt+=2;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftDownPos, row + 1);
		if(tmpBub!=null && (tmpBub.getAlive()||tmpBub.IsAnimalDummy())&& !tmpBub.getKilled() || Mathf.Abs(leftDownPos.x) > 2.8f ){
			cnt++;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightDownPos, row + 1);
		if(tmpBub!=null && (tmpBub.getAlive()||tmpBub.IsAnimalDummy())&& !tmpBub.getKilled() || Mathf.Abs(rightDownPos.x) > 2.8f ){
			cnt++;
		}
		// Six cells are counted at most, so cnt >= 6 means every neighbour is blocked.
		if (cnt >= 6)
			isSafe = false;
		
		return isSafe;
	}
	/// <summary>
	/// True as soon as any one of the six neighbours holds a bubble that is alive and not killed.
	/// Unlike isBestNextDragonPosition, animal dummies and cells off the board side do not count
	/// here.
	/// </summary>
	public bool isSafePosition(Bubble bub){
		float xPos = bub.transform.localPosition.x;
		float yPos=bub.transform.localPosition.y;
		float zPos = bub.transform.localPosition.z;
		Vector2 dir1 = Util.getInstance ().getLocalAsix1 ();
		Vector2 dir2 = Util.getInstance ().getLocalAsix2 ();
		Vector2 dir3 = Util.getInstance ().getLocalAsix3 ();

		Vector3 leftPos = new Vector3 (xPos+dir1.x, yPos+dir1.y, zPos);
		Vector3 rightPos = new Vector3 (xPos-dir1.x, yPos-dir1.y, zPos);
		Vector3 leftUpPos = new Vector3(xPos+dir2.x, yPos+dir2.y, zPos);
		Vector3 rightUpPos=new Vector3 (xPos+dir3.x, yPos+dir3.y, zPos);
		Vector3 leftDownPos=new Vector3 (xPos-dir2.x, yPos-dir2.y, zPos);
		Vector3 rightDownPos=new Vector3(xPos-dir3.x, yPos-dir3.y, zPos);

		// Starts false, and each passing neighbour only sets it to true, so a later empty cell
		// never resets the result.
		bool isSafe = false;
		Bubble tmpBub = null;
		int row = bub.getRowIndex();
		tmpBub = bubbleMap.getABubbleAt (leftPos,row);

		if(tmpBub!=null && tmpBub.getAlive() && !tmpBub.getKilled() ){
			isSafe = true;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightPos,row);
		if(tmpBub!=null && tmpBub.getAlive () && !tmpBub.getKilled()  ){
			isSafe = true;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftUpPos, row - 1);
		if(tmpBub!=null && tmpBub.getAlive () && !tmpBub.getKilled()  ){
			isSafe = true;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightUpPos, row - 1);
		if(tmpBub!=null && tmpBub.getAlive () && !tmpBub.getKilled()  ){
			isSafe = true;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftDownPos, row + 1);
		if(tmpBub!=null && tmpBub.getAlive () && !tmpBub.getKilled()  ){
			isSafe = true;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightDownPos, row + 1);
		if(tmpBub!=null && tmpBub.getAlive () && !tmpBub.getKilled()  ){
			isSafe = true;
		}

		return isSafe;
	}
	/// <summary>
	/// Grows lavaList outward from bub. It makes one findNeighborLava call on bub; then, if
	/// anything was added, it runs two passes that call findNeighborLava on every entry. Each call
	/// adds at most one bubble, and AddToLavaList stops adding once the list holds three, so the
	/// spread stays small.
	/// </summary>
	public void doFindMoreLava(Bubble bub){
		findNeighborLava (bub);
		int size = lavaList.Count;
		if (size > 0) {
			// The second pass re-reads Count, so bubbles added in the first pass get their own
			// neighbours searched.
			for (int j = 0; j < 2; j++) {
				size = lavaList.Count;
				// Walking backwards over a count taken before the pass has two effects. Entries
				// appended during the pass wait for the next pass, and the indices still to be
				// visited stay valid.
				for (int i=size-1;i>=0;i--){
					Bubble tmpBub = lavaList [i];
					findNeighborLava (tmpBub);
				}
			}
		}
	}
	/// <summary>
	/// Tries the six neighbours in a fixed order: the two upper cells, then the two on the same
	/// row, then the two lower cells. It returns after the first one AddToLavaList accepts, so one
	/// call adds at most one bubble. Here rightPos is the +dir1 cell and leftPos the −dir1 cell,
	/// the reverse of the other methods in this file; the cells looked up are the same.
	/// </summary>
	public void findNeighborLava(Bubble bub){
		float xPos = bub.transform.localPosition.x;
		float yPos = bub.transform.localPosition.y;
		float zPos = bub.transform.localPosition.z;
		Vector2 dir1 = Util.getInstance ().getLocalAsix1 ();
		Vector2 dir2 = Util.getInstance ().getLocalAsix2 ();
		Vector2 dir3 = Util.getInstance ().getLocalAsix3 ();
		
		Vector3 rightPos = new Vector3(xPos + dir1.x, yPos + dir1.y, zPos);
		Vector3 leftPos = new Vector3(xPos - dir1.x, yPos - dir1.y, zPos);
		Vector3 leftUpPos = new Vector3(xPos + dir2.x, yPos + dir2.y, zPos);
		Vector3 rightUpPos = new Vector3(xPos + dir3.x, yPos + dir3.y, zPos);
		Vector3 leftDownPos = new Vector3(xPos - dir2.x, yPos - dir2.y, zPos);
		Vector3 rightDownPos = new Vector3(xPos - dir3.x, yPos - dir3.y, zPos);
		
		Bubble tmpBub = null;
		int row = bub.getRowIndex();

		tmpBub = AddToLavaList (bub,leftUpPos,row-1);
		if(tmpBub!=null)
			return;
		tmpBub = AddToLavaList (bub,rightUpPos,row-1);
		if(tmpBub!=null)
			return; 
		
		tmpBub = AddToLavaList (bub,rightPos,row);
		if(tmpBub!=null)
			return; 
		tmpBub = AddToLavaList (bub,leftPos,row);
		if(tmpBub!=null)
			return; 
		
		tmpBub = AddToLavaList (bub,leftDownPos,row+1);
		if(tmpBub!=null)
			return;
		tmpBub = AddToLavaList (bub,rightDownPos,row+1);

	}
	/// <summary>
	/// Adds the bubble at pos and row to lavaList through addLava and returns it, or returns null.
	/// The bubble is rejected when the cell is empty or holds addedball. It is also rejected when
	/// isLavaNotOk is true and it is not a frobble, when the list already holds three entries, or
	/// when it is already listed. The Contains check keeps repeated passes in doFindMoreLava from
	/// adding duplicates.
	/// </summary>
	Bubble AddToLavaList(Bubble bub,Vector3 pos,int row){
		Bubble tmpBub = bubbleMap.getABubbleAt (pos,row);
		if (tmpBub!= null) {
			if(tmpBub != addedball){
				if(!tmpBub.isLavaNotOk() || tmpBub.isFrobble()){
					if(lavaList.Count < 3){
						if(!lavaList.Contains(tmpBub)){
							addLava(tmpBub);
							return tmpBub;
						}
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Visits all six neighbours through an index loop and puts every neighbouring dragon bubble
	/// whose enemy is a Dragon into its fly-idle state. Nothing is collected or returned.
	/// </summary>
	public void findDragonHitByLava(Bubble bub){
		float xPos = bub.transform.localPosition.x;
		float yPos=bub.transform.localPosition.y;
		float zPos = bub.transform.localPosition.z;
		Vector2 dir1 = Util.getInstance ().getLocalAsix1 ();
		Vector2 dir2 = Util.getInstance ().getLocalAsix2 ();
		Vector2 dir3 = Util.getInstance ().getLocalAsix3 ();
		
		Vector3 leftPos = new Vector3 (xPos+dir1.x, yPos+dir1.y, zPos);
		Vector3 rightPos = new Vector3 (xPos-dir1.x, yPos-dir1.y, zPos);
		Vector3 leftUpPos = new Vector3(xPos+dir2.x, yPos+dir2.y, zPos);
		Vector3 rightUpPos=new Vector3 (xPos+dir3.x, yPos+dir3.y, zPos);
		Vector3 leftDownPos=new Vector3 (xPos-dir2.x, yPos-dir2.y, zPos);
		Vector3 rightDownPos=new Vector3(xPos-dir3.x, yPos-dir3.y, zPos);
		
		bool isSafe = false;
		Bubble tmpBub = null;
		Dragon drag = null;
		int row = bub.getRowIndex();
		for (int i = 0; i < 6; i++) {
			if(i == 0){
				tmpBub = bubbleMap.getABubbleAt (leftPos, row);
			}else if(i == 1){
				tmpBub = bubbleMap.getABubbleAt (rightPos, row);
			}else if(i == 2){
				tmpBub = bubbleMap.getABubbleAt(leftUpPos, row - 1);
			}else if(i == 3){
				tmpBub = bubbleMap.getABubbleAt (rightUpPos, row - 1);
			}else if(i == 4){
				tmpBub = bubbleMap.getABubbleAt (leftDownPos, row + 1);
			}else if(i == 5){
				tmpBub = bubbleMap.getABubbleAt (rightDownPos, row + 1);
			}
			if (tmpBub != null) {
				if(tmpBub.isDragon()){
					drag = tmpBub.getEnemy() as Dragon;
					if(drag != null){
						drag.setFlyIdle();
					}
				}
			}
			tmpBub = null;
		}
	}
	/// <summary>
	/// Hands every neighbour that is a helper or a normal bubble to addRainbows; other kinds, such
	/// as enemies or ice, are left out of the rainbow effect.
	/// </summary>
	public bool findNeighborRainbow (Bubble bub){
		float xPos = bub.transform.localPosition.x;
		float yPos=bub.transform.localPosition.y;
		float zPos = bub.transform.localPosition.z;
		Vector2 dir1 = Util.getInstance ().getLocalAsix1 ();
		Vector2 dir2 = Util.getInstance ().getLocalAsix2 ();
		Vector2 dir3 = Util.getInstance ().getLocalAsix3 ();
		
		Vector3 leftPos = new Vector3 (xPos+dir1.x, yPos+dir1.y, zPos);
		Vector3 rightPos = new Vector3 (xPos-dir1.x, yPos-dir1.y, zPos);
		Vector3 leftUpPos = new Vector3(xPos+dir2.x, yPos+dir2.y, zPos);
		Vector3 rightUpPos=new Vector3 (xPos+dir3.x, yPos+dir3.y, zPos);
		Vector3 leftDownPos=new Vector3 (xPos-dir2.x, yPos-dir2.y, zPos);
		Vector3 rightDownPos=new Vector3(xPos-dir3.x, yPos-dir3.y, zPos);
		
		bool isSafe = false;
		Bubble tmpBub = null;
		int row = bub.getRowIndex();
		tmpBub = bubbleMap.getABubbleAt (leftPos,row);
		if (tmpBub != null) {
			if(tmpBub.isHelper() || tmpBub.isNormal()){
				addRainbows(tmpBub);
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightPos,row);
		if (tmpBub != null) {
			if(tmpBub.isHelper() || tmpBub.isNormal()){
				addRainbows(tmpBub);
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftUpPos, row - 1);
		if (tmpBub != null) {
			if(tmpBub.isHelper() || tmpBub.isNormal()){
				addRainbows(tmpBub);
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightUpPos, row - 1);
		if (tmpBub != null) {
			if(tmpBub.isHelper() || tmpBub.isNormal()){
				addRainbows(tmpBub);
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftDownPos, row + 1);
		if (tmpBub != null) {
			if(tmpBub.isHelper() || tmpBub.isNormal()){
				addRainbows(tmpBub);
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightDownPos, row + 1);
		if (tmpBub != null) {
			if(tmpBub.isHelper() || tmpBub.isNormal()){
				addRainbows(tmpBub);
			}
		}
		
		return isSafe;
	}
	/// <summary>
	/// Looks at bub's own cell as well as its six neighbours. Every bubble there that is sleepy,
	/// not iced and alive starts a sleepy chain through doFindSleepy, and the method returns true
	/// if at least one chain started. Since doFindSleepy takes bubbles off the map, a cell visited
	/// later in this method may already have changed.
	/// </summary>
	public bool findNeighborSleepy(Bubble bub){
		float xPos = bub.transform.localPosition.x;
		float yPos=bub.transform.localPosition.y;
		float zPos = bub.transform.localPosition.z;
		Vector2 dir1 = Util.getInstance ().getLocalAsix1 ();
		Vector2 dir2 = Util.getInstance ().getLocalAsix2 ();
		Vector2 dir3 = Util.getInstance ().getLocalAsix3 ();
		
		Vector3 leftPos = new Vector3 (xPos+dir1.x, yPos+dir1.y, zPos);
		Vector3 rightPos = new Vector3 (xPos-dir1.x, yPos-dir1.y, zPos);
		Vector3 leftUpPos = new Vector3(xPos+dir2.x, yPos+dir2.y, zPos);
		Vector3 rightUpPos=new Vector3 (xPos+dir3.x, yPos+dir3.y, zPos);
		Vector3 leftDownPos=new Vector3 (xPos-dir2.x, yPos-dir2.y, zPos);
		Vector3 rightDownPos=new Vector3(xPos-dir3.x, yPos-dir3.y, zPos);
		
		bool isSafe = false;
		Bubble tmpBub = null;
		int row = bub.getRowIndex();

		tmpBub = bubbleMap.getABubbleAt (bub.transform.localPosition,row);
		if (tmpBub != null) {
			if(tmpBub.isSleepy() && !tmpBub.isIce() && tmpBub.getAlive()){
				doFindSleepy(tmpBub);
				isSafe = true;
			}
		}
		
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftPos,row);
		if (tmpBub != null) {
			if(tmpBub.isSleepy() && !tmpBub.isIce() && tmpBub.getAlive()){
				doFindSleepy(tmpBub);
				isSafe = true;
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightPos,row);
		if (tmpBub != null) {
			if(tmpBub.isSleepy() && !tmpBub.isIce() && tmpBub.getAlive()){
				doFindSleepy(tmpBub);
				isSafe = true;
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftUpPos, row - 1);
		if (tmpBub != null) {
			if(tmpBub.isSleepy() && !tmpBub.isIce() && tmpBub.getAlive()){
				doFindSleepy(tmpBub);
				isSafe = true;
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightUpPos, row - 1);
		if (tmpBub != null) {
			if(tmpBub.isSleepy() && !tmpBub.isIce() && tmpBub.getAlive()){
				doFindSleepy(tmpBub);
				isSafe = true;
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftDownPos, row + 1);
		if (tmpBub != null) {
			if(tmpBub.isSleepy() && !tmpBub.isIce() && tmpBub.getAlive()){
				doFindSleepy(tmpBub);
				isSafe = true;
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightDownPos, row + 1);
		if (tmpBub != null) {
			if(tmpBub.isSleepy() && !tmpBub.isIce() && tmpBub.getAlive()){
				doFindSleepy(tmpBub);
				isSafe = true;
			}
		}
		
		
		return isSafe;
	}
	/// <summary>
	/// Calls getElectricAt on each neighbour that is electric and not iced, so an iced electric
	/// bubble keeps its ice. The log line reports electricList's size after all six checks.
	/// </summary>
	public bool findNeighborElectric(Bubble bub){
		float xPos = bub.transform.localPosition.x;
		float yPos=bub.transform.localPosition.y;
		float zPos = bub.transform.localPosition.z;
		Vector2 dir1 = Util.getInstance ().getLocalAsix1 ();
		Vector2 dir2 = Util.getInstance ().getLocalAsix2 ();
		Vector2 dir3 = Util.getInstance ().getLocalAsix3 ();
		
		Vector3 leftPos = new Vector3 (xPos+dir1.x, yPos+dir1.y, zPos);
		Vector3 rightPos = new Vector3 (xPos-dir1.x, yPos-dir1.y, zPos);
		Vector3 leftUpPos = new Vector3(xPos+dir2.x, yPos+dir2.y, zPos);
		Vector3 rightUpPos=new Vector3 (xPos+dir3.x, yPos+dir3.y, zPos);
		Vector3 leftDownPos=new Vector3 (xPos-dir2.x, yPos-dir2.y, zPos);
		Vector3 rightDownPos=new Vector3(xPos-dir3.x, yPos-dir3.y, zPos);
		
		bool isSafe = false;
		Bubble tmpBub = null;
		int row = bub.getRowIndex();
		tmpBub = bubbleMap.getABubbleAt (leftPos,row);
		if (tmpBub != null) {
			if(tmpBub.isElectric() && !tmpBub.isIce()){
				getElectricAt(tmpBub);
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightPos,row);
		if (tmpBub != null) {
			if(tmpBub.isElectric() && !tmpBub.isIce()){
				getElectricAt(tmpBub);
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftUpPos, row - 1);
		if (tmpBub != null) {
			if(tmpBub.isElectric() && !tmpBub.isIce()){
				getElectricAt(tmpBub);
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightUpPos, row - 1);
		if (tmpBub != null) {
			if(tmpBub.isElectric() && !tmpBub.isIce()){
				getElectricAt(tmpBub);
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftDownPos, row + 1);
		if (tmpBub != null) {
			if(tmpBub.isElectric() && !tmpBub.isIce()){
				getElectricAt(tmpBub);
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightDownPos, row + 1);
		if (tmpBub != null) {
			if(tmpBub.isElectric() && !tmpBub.isIce()){
				getElectricAt(tmpBub);
			}
		}
		Debug.Log ("EEEEEE : " + electricList.Count);
		return isSafe;
	}
	/// <summary>
	/// Decides whether ball joins bub's colour group. A bubble is rejected if it is missing,
	/// already flagged checked (isNchecked, set by findNeighbor, which stops a bubble from being
	/// collected twice), ice, or a carnivous leaf. A cloudy bubble is also rejected unless it
	/// touches the shot ball. Otherwise it matches when ball.getColor() equals bub.color.
	/// </summary>
	bool isMatchBubble(Bubble bub,Bubble ball){
		if (ball == null || bub == null) {
			return false;	
		}
		if (ball.isNchecked || ball.isIce() || ball.isCarnivousLeaf()) {
			return false;
		}
		if(ball.isCloudy() && !isCloudyNextToAddedBall(ball)){
			return false;
		}
		return ball.getColor() == bub.color;
	}
	/// <summary>
	/// True only when bub is cloudy, addedball exists, and addedball's local position equals one of
	/// bub's six neighbour positions. Vector3.Equals compares components exactly, unlike Vector3's
	/// == operator, so both positions must land on the same coordinates bit for bit.
	/// </summary>
	public bool isCloudyNextToAddedBall(Bubble bub){
		float xPos = bub.transform.localPosition.x;
		float yPos=bub.transform.localPosition.y;
		float zPos = bub.transform.localPosition.z;
		Vector2 dir1 = Util.getInstance ().getLocalAsix1 ();
		Vector2 dir2 = Util.getInstance ().getLocalAsix2 ();
		Vector2 dir3 = Util.getInstance ().getLocalAsix3 ();
		
		Vector3 leftPos = new Vector3 (xPos+dir1.x, yPos+dir1.y, zPos);
		Vector3 rightPos = new Vector3 (xPos-dir1.x, yPos-dir1.y, zPos);
		Vector3 leftUpPos = new Vector3(xPos+dir2.x, yPos+dir2.y, zPos);
		Vector3 rightUpPos=new Vector3 (xPos+dir3.x, yPos+dir3.y, zPos);
		Vector3 leftDownPos=new Vector3 (xPos-dir2.x, yPos-dir2.y, zPos);
		Vector3 rightDownPos=new Vector3(xPos-dir3.x, yPos-dir3.y, zPos);

		if (addedball != null && bub.isCloudy()) {
			Vector3 addedPos=  addedball.gameObject.transform.localPosition;
			return addedPos.Equals(leftPos) || addedPos.Equals(rightPos) || addedPos.Equals (leftUpPos) ||  addedPos.Equals(rightUpPos) 
				|| addedPos.Equals(leftDownPos) || addedPos.Equals(rightDownPos);
		}
		return false;
	}
	/// <summary>
	/// Collects the matching neighbours of bub into checkls and returns true if any were added.
	/// Each match gets a hot time one delayframe later than bub's, is moved to a world z 0.1 below
	/// bub's, and is flagged checked. Example: bub with hot time 4 and delayframe 2 gives its
	/// matches 6; if findNeighbor then runs on those, their own matches get 8, so the group clears
	/// in waves from the first bubble.
	/// </summary>
	public bool findNeighbor (Bubble bub,List<Bubble> checkls)
	{
		bool isSafe = false;
		Bubble tmpBub = null;
		int hotTime = bub.getHotTime () + delayframe;
		float xPos = bub.transform.localPosition.x;
		float yPos=bub.transform.localPosition.y;
		float zPos = bub.transform.localPosition.z;
		Vector2 dir1 = Util.getInstance ().getLocalAsix1 ();
		Vector2 dir2 = Util.getInstance ().getLocalAsix2 ();
		Vector2 dir3 = Util.getInstance ().getLocalAsix3 ();

		Vector3 leftPos = new Vector3 (xPos+dir1.x, yPos+dir1.y, zPos);
		Vector3 rightPos = new Vector3 (xPos-dir1.x, yPos-dir1.y, zPos);
		Vector3 leftUpPos = new Vector3(xPos+dir2.x, yPos+dir2.y, zPos);
		Vector3 rightUpPos=new Vector3 (xPos+dir3.x, yPos+dir3.y, zPos);
		Vector3 leftDownPos=new Vector3 (xPos-dir2.x, yPos-dir2.y, zPos);
		Vector3 rightDownPos=new Vector3(xPos-dir3.x, yPos-dir3.y, zPos);

		int row = bub.getRowIndex();

		tmpBub = bubbleMap.getABubbleAt (leftPos,row);
		if (isMatchBubble (bub,tmpBub)) {
			tmpBub.setHotTime (hotTime);
			// Only z changes; x and y keep the neighbour's current world position.
			tmpBub.gameObject.transform.position = new Vector3(tmpBub.gameObject.transform.position.x, tmpBub.gameObject.transform.position.y, bub.transform.position.z + -0.1f);
			checkls.Add (tmpBub);
			// The flag makes isMatchBubble reject this bubble from now on, so a bubble next to two
			// group members is found by the first and skipped by the second.
			tmpBub.setNcheck (true);
			isSafe = true;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightPos, row);
		if (isMatchBubble (bub,tmpBub)) {
			tmpBub.setHotTime (hotTime);
			tmpBub.gameObject.transform.position = new Vector3(tmpBub.gameObject.transform.position.x, tmpBub.gameObject.transform.position.y, bub.transform.position.z + -0.1f);
			checkls.Add (tmpBub);
			tmpBub.setNcheck (true);
			isSafe = true;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftUpPos, row - 1);
		if (isMatchBubble (bub,tmpBub)) {
			tmpBub.setHotTime (hotTime);
			tmpBub.gameObject.transform.position = new Vector3(tmpBub.gameObject.transform.position.x, tmpBub.gameObject.transform.position.y, bub.transform.position.z + -0.1f);
			checkls.Add (tmpBub);
			tmpBub.setNcheck (true);
			isSafe = true;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightUpPos, row - 1);
		if (isMatchBubble (bub,tmpBub)) {
			tmpBub.setHotTime (hotTime);
			tmpBub.gameObject.transform.position = new Vector3(tmpBub.gameObject.transform.position.x, tmpBub.gameObject.transform.position.y, bub.transform.position.z + -0.1f);
			checkls.Add (tmpBub);
			tmpBub.setNcheck (true);
			isSafe = true;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftDownPos, row + 1);
		if (isMatchBubble (bub,tmpBub)) {
			tmpBub.setHotTime (hotTime);
			tmpBub.gameObject.transform.position = new Vector3(tmpBub.gameObject.transform.position.x, tmpBub.gameObject.transform.position.y, bub.transform.position.z + -0.1f);
			checkls.Add (tmpBub);
			tmpBub.setNcheck (true);
			isSafe = true;
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightDownPos, row + 1);
		if (isMatchBubble (bub,tmpBub)) {
			tmpBub.setHotTime (hotTime);
			tmpBub.gameObject.transform.position = new Vector3(tmpBub.gameObject.transform.position.x, tmpBub.gameObject.transform.position.y, bub.transform.position.z + -0.1f);
			checkls.Add (tmpBub);
			tmpBub.setNcheck (true);
			isSafe = true;
		}
		return isSafe;
	}
	/// <summary>
	/// Adds each alive neighbour not yet flagged isTopRootChecked to checkls and flags it, so a
	/// caller walking checkls visits every connected bubble once. The return value is computed
	/// separately. It is true when any alive neighbour is a root or solid bubble, even one flagged
	/// earlier, meaning bub touches something anchored.
	/// </summary>
	public bool findGroupNeighbor(Bubble bub, List<Bubble> checkls){
		float xPos = bub.transform.localPosition.x;
		float yPos=bub.transform.localPosition.y;
		float zPos = bub.transform.localPosition.z;
		Vector2 dir1 = Util.getInstance ().getLocalAsix1 ();
		Vector2 dir2 = Util.getInstance ().getLocalAsix2 ();
		Vector2 dir3 = Util.getInstance ().getLocalAsix3 ();
		
		Vector3 leftPos = new Vector3 (xPos+dir1.x, yPos+dir1.y, zPos);
		Vector3 rightPos = new Vector3 (xPos-dir1.x, yPos-dir1.y, zPos);
		Vector3 leftUpPos = new Vector3(xPos+dir2.x, yPos+dir2.y, zPos);
		Vector3 rightUpPos=new Vector3 (xPos+dir3.x, yPos+dir3.y, zPos);
		Vector3 leftDownPos=new Vector3 (xPos-dir2.x, yPos-dir2.y, zPos);
		Vector3 rightDownPos=new Vector3(xPos-dir3.x, yPos-dir3.y, zPos);
		
		Bubble tmpBub = null;
		int row = bub.getRowIndex();
		tmpBub = bubbleMap.getABubbleAt (leftPos,row);
		
		bool isNear = false;
		if(tmpBub!= null && !tmpBub.isTopRootChecked && tmpBub.getAlive()){
			tmpBub.setTopRootCheck(true);
			checkls.Add (tmpBub);
		}
		if(tmpBub!= null ){
			if((tmpBub.isroot || tmpBub.isSolid) ){
				if(tmpBub.getAlive()){
					isNear = true;
				}
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightPos,row);
		if(tmpBub!= null && !tmpBub.isTopRootChecked && tmpBub.getAlive()){
			tmpBub.setTopRootCheck(true);
			checkls.Add (tmpBub);
		}
		if(tmpBub!= null ){ 
			if((tmpBub.isroot || tmpBub.isSolid)  ){
				if(tmpBub.getAlive()){
					isNear = true;
				}
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftUpPos, row - 1);
		if(tmpBub!= null && !tmpBub.isTopRootChecked && tmpBub.getAlive()){
			tmpBub.setTopRootCheck(true);
			checkls.Add (tmpBub);
		}
		if(tmpBub!= null ){ 
			if((tmpBub.isroot || tmpBub.isSolid)){
				if(tmpBub.getAlive()){
					isNear = true;
				}
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightUpPos, row - 1);
		if(tmpBub!= null && !tmpBub.isTopRootChecked && tmpBub.getAlive()){
			tmpBub.setTopRootCheck(true);
			checkls.Add (tmpBub);
		}
		if(tmpBub!= null ){ 
			if((tmpBub.isroot || tmpBub.isSolid)  ){
				if(tmpBub.getAlive()){
					isNear = true;
				}
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (leftDownPos, row + 1);
		if(tmpBub!= null  && !tmpBub.isTopRootChecked && tmpBub.getAlive()){
			tmpBub.setTopRootCheck(true);
			checkls.Add (tmpBub);
		}
		if(tmpBub!= null ){ 
			if((tmpBub.isroot || tmpBub.isSolid)){
				if(tmpBub.getAlive()){
					isNear = true;
				}
			}
		}
		tmpBub = null;
		tmpBub = bubbleMap.getABubbleAt (rightDownPos, row + 1);
		if(tmpBub!= null && !tmpBub.isTopRootChecked && tmpBub.getAlive()){
			tmpBub.setTopRootCheck(true);
			checkls.Add (tmpBub);
		}
		if(tmpBub!= null ){ 
			if((tmpBub.isroot || tmpBub.isSolid)){
				if(tmpBub.getAlive()){
					isNear = true;
				}
			}
		}
		return isNear;
	}
	/// <summary>
	/// Linear scan of chainPosCheckList comparing getPosition() values with Equals. It stops at the
	/// first hit and returns false for an empty list.
	/// </summary>
	public bool isAPosInList(APos pos){
		bool isContain = false;
		foreach (APos tmpPos in chainPosCheckList) {
			if(tmpPos.getPosition().Equals(pos.getPosition())){
				isContain = true;
				break;
			}
		}
		return isContain;
	}
}
