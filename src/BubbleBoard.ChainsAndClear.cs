/*
 * Handles the gear chains, carnivorous-plant branches, top stars, mode enemies, board clearing and
 * wheel rotation of the bubble board. Most methods look at the six cells around a bubble on the
 * hex grid, using Util's three local axes and bubbleMap lookups by row. All of them share the
 * board's state: bubbleMap and bubbleList for placed bubbles, chainedList for bubbles driven by
 * gears, topstarList, enemyList, batList, ballCount and targetCount. The two chain-move methods
 * also re-file the moved bubble in bubbleMap under the row it is heading to, so later neighbour
 * lookups by row can find it.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class BubbleBoard: MonoBehaviour {

	/// <summary>
	/// Joins a bubble to a gear chain when it sits next to a gear. It takes the direction of the
	/// first gear neighbour found and adds the bubble to chainedList. A bubble already in
	/// chainedList is left unchanged.
	/// </summary>
	public void checkABubbleInGearChain(Bubble bub) {
		int dir = bub.getGearDirection();
		float tx = bub.transform.localPosition.x;
		float ty = bub.transform.localPosition.y;
		float tz = bub.transform.localPosition.z;
		Vector2 ax1 = Util.getInstance().getLocalAsix1();
		Vector2 ax2 = Util.getInstance().getLocalAsix2();
		Vector2 ax3 = Util.getInstance().getLocalAsix3();
		// These are the six neighbour cells. r1 and l1 lie on the bubble's own row, rd1 and rd2 on
		// row rowidx-1, and ld1 and ld2 on row rowidx+1. Each lookup passes the row the cell is
		// expected in, and the other methods here build the same six cells.
		Vector3 r1 = new Vector3(tx + ax1.x, ty + ax1.y, tz); 
		Vector3 l1 = new Vector3(tx - ax1.x, ty - ax1.y, tz);
		Vector3 rd1 = new Vector3(tx + ax2.x, ty + ax2.y, tz);
		Vector3 rd2 = new Vector3(tx + ax3.x, ty + ax3.y, tz);
		Vector3 ld1 = new Vector3(tx - ax2.x, ty - ax2.y, tz);
		Vector3 ld2 = new Vector3(tx - ax3.x, ty - ax3.y, tz); 
		bool chained = false;
		Bubble adjbub = null;
		int rowidx = bub.getRowIndex();
		int anchor = 0;
		int anchorRowIdx = rowidx;
		Bubble anchorBub = null;
		// Cells are tried in the order r1, l1, rd1, rd2, ld1, ld2. The break means only the first
		// gear found sets the direction.
		for(int i = 1;i <= 6;i++) {
			adjbub = null;	
			if(i == 1) {
				adjbub = bubbleMap.getABubbleAt(r1, rowidx);
			}
			else if(i == 2) {
				adjbub = bubbleMap.getABubbleAt(l1, rowidx);
			}
			else if(i == 3) {
				adjbub = bubbleMap.getABubbleAt(rd1, rowidx-1);
			}
			else if(i == 4) {
				adjbub = bubbleMap.getABubbleAt(rd2, rowidx-1);
			}
			else if(i == 5) {
				adjbub = bubbleMap.getABubbleAt(ld1, rowidx+1);
			}
			else if(i == 6) {
				adjbub = bubbleMap.getABubbleAt(ld2, rowidx+1);
			}
			if(adjbub != null) {
				if(adjbub.isGear() == true && (!chainedList.Contains(bub))) {
					chainedList.Add(bub);
					bub.setGearDirection(adjbub.getGearDirection());
					break;
				}
			}
		}
	}

	/// <summary>
	/// Marks a bubble as chained when its level-data position (x, y) is a chain or gear cell of any
	/// entry in dmap.gearsData. A position matched by several entries is added once per match, and
	/// the last matching entry's direction is the one kept.
	/// </summary>
	public void checkBubbleInChain(Bubble bub,float x,float y) {
		Vector2 pos = new Vector2(x,y);
		foreach(GearChainData gc in dmap.gearsData) {
			if(gc.isAChainPos(pos)) {
				bub.setGearDirection(gc.direction);
				chainedList.Add(bub); 
			}
			else if(gc.isAGearPos(pos)) {
				bub.setGearDirection(gc.direction);
				chainedList.Add(bub);
			}
		}
	}

	/// <summary>
	/// Sets the six branch flags of the bubble's Carnivous enemy, one per neighbour cell. A flag is
	/// true when that cell holds a carnivorous leaf. The bubble's enemy must be a Carnivous for the
	/// cast and the calls to work.
	/// </summary>
	public bool setBranches(Bubble bub) {
		float tx = bub.transform.localPosition.x;
		float ty = bub.transform.localPosition.y;
		float tz = bub.transform.localPosition.z;
		Vector2 ax1 = Util.getInstance().getLocalAsix1();
		Vector2 ax2 = Util.getInstance().getLocalAsix2();
		Vector2 ax3 = Util.getInstance().getLocalAsix3();
		Vector3 r1 = new Vector3(tx + ax1.x, ty + ax1.y, tz); 
		Vector3 l1 = new Vector3(tx - ax1.x, ty - ax1.y, tz);
		Vector3 rd1 = new Vector3(tx + ax2.x, ty + ax2.y, tz);
		Vector3 rd2 = new Vector3(tx + ax3.x, ty + ax3.y, tz);
		Vector3 ld1 = new Vector3(tx - ax2.x, ty - ax2.y, tz);
		Vector3 ld2 = new Vector3(tx - ax3.x, ty - ax3.y, tz);
		Bubble adjbub = null;
		int rowidx = bub.getRowIndex();
		Bubble branch = null;
		bool hasBranch = false;
		Carnivous c = (Carnivous) bub.getEnemy();
		
		// Slots go around the cell: 0 r1, 1 rd1, 2 rd2, 3 l1, 4 ld1, 5 ld2. So slots k and k+3 are
		// opposite sides, for example 0 and 3.
		adjbub = bubbleMap.getABubbleAt(r1, rowidx);
		c.setBranch(0,(adjbub != null && adjbub.isCarnivousLeaf()));
		adjbub = null;
		
		adjbub = bubbleMap.getABubbleAt(l1, rowidx);
		c.setBranch(3,(adjbub != null && adjbub.isCarnivousLeaf()));
		adjbub = null;
		
		adjbub = bubbleMap.getABubbleAt(rd1, rowidx-1);
		c.setBranch(1,(adjbub != null && adjbub.isCarnivousLeaf()));
		adjbub = null;
		
		adjbub = bubbleMap.getABubbleAt(rd2, rowidx-1);
		c.setBranch(2,(adjbub != null && adjbub.isCarnivousLeaf()));
		adjbub = null;
		
		adjbub = bubbleMap.getABubbleAt(ld1, rowidx+1);
		c.setBranch(4,(adjbub != null && adjbub.isCarnivousLeaf()));
		adjbub = null;
		
		adjbub = bubbleMap.getABubbleAt(ld2, rowidx+1);
		c.setBranch(5,(adjbub != null && adjbub.isCarnivousLeaf()));

		// hasBranch is never set here, so the result is false in every case. The branch state is
		// read from the six slots instead.
		return hasBranch;
	}

	/// <summary>
	/// Tells whether the bubble sits between two leaves on opposite sides. It checks the pairs
	/// r1/l1, rd1/ld1 and rd2/ld2 in that order.
	/// </summary>
	public bool isABranch(Bubble bub) {
	float tx = bub.transform.localPosition.x;
		float ty = bub.transform.localPosition.y;
		float tz = bub.transform.localPosition.z;
		Vector2 ax1 = Util.getInstance().getLocalAsix1();
		Vector2 ax2 = Util.getInstance().getLocalAsix2();
		Vector2 ax3 = Util.getInstance().getLocalAsix3();
		Vector3 r1 = new Vector3(tx + ax1.x, ty + ax1.y, tz); 
		Vector3 l1 = new Vector3(tx - ax1.x, ty - ax1.y, tz);
		Vector3 rd1 = new Vector3(tx + ax2.x, ty + ax2.y, tz);
		Vector3 rd2 = new Vector3(tx + ax3.x, ty + ax3.y, tz);
		Vector3 ld1 = new Vector3(tx - ax2.x, ty - ax2.y, tz);
		Vector3 ld2 = new Vector3(tx - ax3.x, ty - ax3.y, tz);
		Bubble adjbub = null;
		int rowidx = bub.getRowIndex();
		Bubble branch = null;
		bool hasBranch = false;
		Carnivous c = (Carnivous) bub.getEnemy();
		
		// Only the first pair whose first cell is a leaf decides the answer. For example, if r1 is
		// a leaf but l1 is not, the result is false even when both rd1 and ld1 are leaves.
		adjbub = bubbleMap.getABubbleAt(r1, rowidx);
		if(adjbub != null && adjbub.isCarnivousLeaf()) {
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(l1, rowidx);
			if(adjbub != null &&  adjbub.isCarnivousLeaf()) {
				hasBranch = true;
			}
			return hasBranch;
		}
		
		adjbub = bubbleMap.getABubbleAt(rd1, rowidx-1);
		if(adjbub != null &&  adjbub.isCarnivousLeaf()) {
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(ld1, rowidx+1);
			if(adjbub != null &&  adjbub.isCarnivousLeaf()) {
				hasBranch = true;
			}
			return hasBranch;
		}
		
		adjbub = bubbleMap.getABubbleAt(rd2, rowidx-1);
		if(adjbub != null &&  adjbub.isCarnivousLeaf()) {
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(ld2, rowidx+1);
			if(adjbub != null &&  adjbub.isCarnivousLeaf()) {
				hasBranch = true;
			}
			return hasBranch;
		}
		
		return hasBranch;
	}

	/// <summary>
	/// Finds the gear a chained bubble turns around and returns it, or null when no neighbour is a
	/// gear. The anchor code records which neighbour it was: 1 r1, -1 l1, 2 rd1, 3 rd2, -2 ld1, -3
	/// ld2.
	/// </summary>
	public Bubble getAnchorForChainBubble(Bubble bub) {
		int dir = bub.getGearDirection();
		float tx = bub.transform.localPosition.x;
		float ty = bub.transform.localPosition.y;
		float tz = bub.transform.localPosition.z;
		Vector2 ax1 = Util.getInstance().getLocalAsix1();
		Vector2 ax2 = Util.getInstance().getLocalAsix2();
		Vector2 ax3 = Util.getInstance().getLocalAsix3();
		Vector3 r1 = new Vector3(tx + ax1.x, ty + ax1.y, tz); 
		Vector3 l1 = new Vector3(tx - ax1.x, ty - ax1.y, tz);
		Vector3 rd1 = new Vector3(tx + ax2.x, ty + ax2.y, tz);
		Vector3 rd2 = new Vector3(tx + ax3.x, ty + ax3.y, tz);
		Vector3 ld1 = new Vector3(tx - ax2.x, ty - ax2.y, tz);
		Vector3 ld2 = new Vector3(tx - ax3.x, ty - ax3.y, tz);
		bool chained = false;
		Bubble adjbub = null;
		int rowidx = bub.getRowIndex();
		int anchor = 0;
		int anchorRowIdx = rowidx;
		Bubble anchorBub = null;
		// Direction 0 takes the first gear in scan order, then follows further gears around the
		// cell. From r1 it goes on to rd1 and then rd2, and from l1 to ld1 and then ld2. Example:
		// gears at r1 and rd1 only give anchor 2 and return the rd1 bubble.
		if(dir == 0) {
			adjbub = bubbleMap.getABubbleAt(r1, rowidx);												
			if(adjbub != null) {
				if(adjbub.isGear() == true && anchor == 0) {
					anchor = 1;	
					anchorBub = adjbub;		
					adjbub = bubbleMap.getABubbleAt(rd1, rowidx -1);
					if(adjbub != null) {
						if(adjbub.isGear() == true) {
							anchor = 2;	
							anchorBub = adjbub;
							adjbub = bubbleMap.getABubbleAt(rd2, rowidx - 1);
							if(adjbub != null) {
								if(adjbub.isGear() == true) {
									anchor = 3;	
									anchorBub = adjbub;
								}	 
							}	 
						}	 
					}	
				} 
			}
			// Each later scan is guarded by anchor == 0, so once one scan has set an anchor, the
			// others change nothing.
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(l1, rowidx);												
			if(adjbub != null) {
				if(adjbub.isGear() == true && anchor == 0) {
					anchor = -1;	
					anchorBub = adjbub;					
					adjbub = bubbleMap.getABubbleAt(ld1, rowidx + 1);
					if(adjbub != null) {
						if(adjbub.isGear() == true) {
							anchor = -2;	
							anchorBub = adjbub;
							adjbub = bubbleMap.getABubbleAt(ld2, rowidx+1);
							if(adjbub != null) {
								if(adjbub.isGear() == true) {
									anchor = -3;	
									anchorBub = adjbub;
								}	 
							}	 
						}
					}	
				}	
			} 
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(rd1, rowidx-1);												
			if(adjbub != null) {
				if(adjbub.isGear() == true && anchor == 0) {
					anchor = 2;	
					anchorBub = adjbub;					
					adjbub = bubbleMap.getABubbleAt(rd2, rowidx - 1);
					if(adjbub != null) {
						if(adjbub.isGear() == true) {
							anchor = 3;	
							anchorBub = adjbub;
						}	 
					}	
				}
			} 
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(rd2, rowidx - 1);												
			if(adjbub != null) {
				if(adjbub.isGear() == true && anchor == 0) {
					anchor = 3;	
					anchorBub = adjbub;
				}	
			} 
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(ld1, rowidx + 1);												
			if(adjbub != null) {
				if(adjbub.isGear() == true && anchor == 0) {
					anchor = -2;	
					anchorBub = adjbub;					
					adjbub = bubbleMap.getABubbleAt(ld2, rowidx+1);
					if(adjbub != null) {
						if(adjbub.isGear() == true) {
							anchor = -3;	
							anchorBub = adjbub;
						}	 
					}		
				}	
			} 
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(ld2, rowidx+1);												
			if(adjbub != null) {
				if(adjbub.isGear() == true && anchor == 0) {
					anchor = -3;	
					anchorBub = adjbub;
				}	
			} 
		}
		else {
			// Any direction other than 0 uses different follow-up cells. After r1 it looks at ld2
			// then ld1, after l1 at rd2 then rd1, after rd2 at rd1, and after ld2 at ld1 then l1.
			adjbub = bubbleMap.getABubbleAt(r1, rowidx);												
			if(adjbub != null) {
				if(adjbub.isGear() == true && anchor == 0) {
					anchor = 1;	
					anchorBub = adjbub;					
					adjbub = bubbleMap.getABubbleAt(ld2, rowidx+1);
					if(adjbub != null) {
						if(adjbub.isGear() == true) {
							anchor = -3;	
							anchorBub = adjbub;
							adjbub = bubbleMap.getABubbleAt(ld1, rowidx+1);
							if(adjbub != null) {
								if(adjbub.isGear() == true) {
									anchor = 2;	
									anchorBub = adjbub;
								}	
							}
						}	
					}	
				} 
			}
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(l1, rowidx);												
			if(adjbub != null) {
				if(adjbub.isGear() == true && anchor == 0) {
					anchor = -1;	
					anchorBub = adjbub;					
					adjbub = bubbleMap.getABubbleAt(rd2, rowidx - 1);
					if(adjbub != null) {
						if(adjbub.isGear() == true) {
							anchor = -1;	
							anchorBub = adjbub;
							adjbub = bubbleMap.getABubbleAt(rd1, rowidx-1);
							if(adjbub != null) {
								if(adjbub.isGear() == true) {
									anchor = 2;	
									anchorBub = adjbub;
								}
							}	
						}	
					}	
				}	
			} 
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(rd1, rowidx-1);												
			if(adjbub != null) {
				if(adjbub.isGear() == true && anchor == 0) {
					anchor = 2;	
					anchorBub = adjbub;
				}
			} 
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(rd2, rowidx - 1);												
			if(adjbub != null) {
				if(adjbub.isGear() == true && anchor == 0) {
					anchor = 3;	
					anchorBub = adjbub;					
					adjbub = bubbleMap.getABubbleAt(rd1, rowidx - 1);
					if(adjbub != null) {
						if(adjbub.isGear() == true) {
							anchor = 2;	
							anchorBub = adjbub;
						}	
					}	
				}	
			} 
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(ld1, rowidx + 1);												
			if(adjbub != null) {
				if(adjbub.isGear() == true && anchor == 0) {
					anchor = -2;	
					anchorBub = adjbub;
				}	
			} 
			adjbub = null;
			adjbub = bubbleMap.getABubbleAt(ld2, rowidx+1);												
			if(adjbub != null) {
				if(adjbub.isGear() == true && anchor == 0) {
					anchor = -3;	
					anchorBub = adjbub;					
					adjbub = bubbleMap.getABubbleAt(ld1, rowidx + 1);
					if(adjbub != null) {
						if(adjbub.isGear() == true) {
							anchor = -2;	
							anchorBub = adjbub;
							adjbub = bubbleMap.getABubbleAt(l1, rowidx);
							if(adjbub != null) {
								if(adjbub.isGear() == true) {
									anchor = 3;	
									anchorBub = adjbub;
								}	
							}
						}	
					}	
				}	
			} 
		}

		Vector3 retVector = Util.getInstance().dumyVector;
		// Maps the anchor code to a row. Direction 0 sends codes 1 and 2 to rowidx-1, codes -1 and
		// -2 to rowidx+1, and ±3 to the same row. Direction 1 sends 3 and -1 to rowidx-1, -3 and 1
		// to rowidx+1, and ±2 to the same row. The mapping is the same as in
		// getNextPosForChainBubble, and any other direction keeps the current row.
		if(anchorBub != null) {
			if(dir == 0) {			
				if (anchor == 3) {
					anchorRowIdx = rowidx ;
				}
				else if (anchor == -3) {
					anchorRowIdx = rowidx ;
				}
				else if (anchor == 2) {
					anchorRowIdx = rowidx - 1;
				}
				else if (anchor == -2) {
					anchorRowIdx = rowidx + 1 ;
				}
				else if (anchor == 1) {
					anchorRowIdx = rowidx - 1 ;
				}
				else if (anchor == -1) {
					anchorRowIdx = rowidx + 1 ;
				}
			}
			else if(dir == 1) {			
				if (anchor == 3) {
					anchorRowIdx = rowidx -1;
				}
				else if (anchor == -3) {
					anchorRowIdx = rowidx + 1 ;
				}
				else if (anchor == 2) {
					anchorRowIdx = rowidx ;
				}
				else if (anchor == -2) {
					anchorRowIdx = rowidx ;
				}
				else if (anchor == 1) {
					anchorRowIdx = rowidx + 1 ;
				}
				else if (anchor == -1) {
					anchorRowIdx = rowidx - 1 ;
				}
			}
			// The bubble is moved in bubbleMap only when a gear was found. With no gear, the map
			// is untouched and the method returns null.
			bubbleMap.removeBubble(bub);
			bubbleMap.addBubble(bub,anchorRowIdx);
		}
		return anchorBub;
	}

	/// <summary>
	/// Returns the local position of the next cell a chained bubble steps to. The cell depends on
	/// its gear direction and on which neighbour is a gear.
	/// </summary>
	public Vector3 getNextPosForChainBubble(Bubble bub) {
		int dir = bub.getGearDirection();
		float tx = bub.transform.localPosition.x;
		float ty = bub.transform.localPosition.y;
		float tz = bub.transform.localPosition.z;
		Vector2 ax1 = Util.getInstance().getLocalAsix1();
		Vector2 ax2 = Util.getInstance().getLocalAsix2();
		Vector2 ax3 = Util.getInstance().getLocalAsix3();
		Vector3 r1 = new Vector3(tx + ax1.x, ty + ax1.y, tz); 
		Vector3 l1 = new Vector3(tx - ax1.x, ty - ax1.y, tz);
		Vector3 rd1 = new Vector3(tx + ax2.x, ty + ax2.y, tz);
		Vector3 rd2 = new Vector3(tx + ax3.x, ty + ax3.y, tz);
		Vector3 ld1 = new Vector3(tx - ax2.x, ty - ax2.y, tz);
		Vector3 ld2 = new Vector3(tx - ax3.x, ty - ax3.y, tz);
		bool chained = false;
		Bubble adjbub = null;
		int rowidx = bub.getRowIndex();
		int anchor = 0;
		int anchorRowIdx = rowidx;
		// Here the anchor is just the first gear neighbour in order r1, l1, rd1, rd2, ld1, ld2,
		// with no follow-up along the gears.
		adjbub = bubbleMap.getABubbleAt(r1, rowidx);												
		if(adjbub != null) {
			if(adjbub.isGear() == true && anchor == 0) {
				anchor = 1;
			}
		}
		adjbub = null;
		adjbub = bubbleMap.getABubbleAt(l1, rowidx);												
		if(adjbub != null) {
			if(adjbub.isGear() == true && anchor == 0) {
				anchor = -1;
			}
		}
		adjbub = null;
		adjbub = bubbleMap.getABubbleAt(rd1, rowidx-1);
		if(adjbub != null) {
			if(adjbub.isGear() == true && anchor == 0) {
				anchor = 2;
			}
		}
		adjbub = null;
		adjbub = bubbleMap.getABubbleAt(rd2, rowidx-1);
		if(adjbub != null) {
			if(adjbub.isGear() == true && anchor == 0) {
				anchor = 3;
			}
		}
		adjbub = null;
		adjbub = bubbleMap.getABubbleAt(ld1, rowidx+1);
		if(adjbub != null) {
			if(adjbub.isGear() == true && anchor == 0) {
				anchor = -2;
			}
		}
		adjbub = null;
		adjbub = bubbleMap.getABubbleAt(ld2, rowidx+1);
		if(adjbub != null) {
			if(adjbub.isGear() == true && anchor == 0) {
				anchor = -3;
			}
		

		}
		// With no gear neighbour, or a direction other than 0 or 1, the result stays Util's
		// dumyVector and the row stays rowidx.
		Vector3 retVector = Util.getInstance().dumyVector;
		// Example for direction 0: a gear only at rd2 gives anchor 3, so the bubble goes to l1 on
		// its own row. A gear at r1 gives anchor 1, so it goes to rd1 on row rowidx-1.
		if(dir == 0) {			
			if (anchor == 3) {
				retVector = l1;
				anchorRowIdx = rowidx ;
			}
			else if (anchor == -3) {
				retVector = r1;
				anchorRowIdx = rowidx ;
			}
			else if (anchor == 2) {
				retVector = rd2;
				anchorRowIdx = rowidx - 1;
			}
			else if (anchor == -2) {
				anchorRowIdx = rowidx + 1 ;
				retVector = ld2;
			}
			else if (anchor == 1) {
				retVector = rd1;
				anchorRowIdx = rowidx - 1 ;
			}
			else if (anchor == -1) {
				retVector = ld1;
				anchorRowIdx = rowidx + 1 ;
			}
		}
		else if(dir == 1) {			
			if (anchor == 3) {
				retVector = rd1;
				anchorRowIdx = rowidx - 1 ;
			}
			else if (anchor == -3) {
				retVector = ld1;
				anchorRowIdx = rowidx + 1 ;
			}
			else if (anchor == 2) {
				retVector = r1;
				anchorRowIdx = rowidx ;
			}
			else if (anchor == -2) {
				anchorRowIdx = rowidx ;
				retVector = l1;
			}
			else if (anchor == 1) {
				retVector = ld2;
				anchorRowIdx = rowidx + 1;
			}
			else if (anchor == -1) {
				retVector = rd2;
				anchorRowIdx = rowidx- 1;

			}
		}
		// The bubble is taken out and re-added in every case. When no target was found, it goes
		// back into its current row.
		bubbleMap.removeBubble(bub);
		bubbleMap.addBubble(bub,anchorRowIdx);
		return retVector;
	}
		
	/// <summary>
	/// Links the bubble to the first top star at its position. The star is hidden and hooked to the
	/// bubble, and becomes the bubble's enemy without a dummy.
	/// </summary>
	public void findStarFor(Bubble bub) {
		foreach(TopStar star in topstarList) {
			if(bub.isAtPosition(star.transform.localPosition) == true) {
				star.setVisible(false);
				star.setHook(bub);
				bub.setEnemyNoDummy(star);
				break;
			}
		}
	}

	/// <summary>
	/// Called for a live bubble that lands on a top star. Only the first matching star is used, and
	/// null stars or bubbles are passed over.
	/// </summary>
	public void findStarAt(Bubble bub) {
		foreach(TopStar star in topstarList) {
			if(star != null && bub != null && bub.getAlive() && bub.isAtPosition(star.transform.localPosition) == true) {
				star.setHook(bub);
				Enemy e = bub.getEnemy();
				// If the bubble already carries a Bat, Chameleon, Dragon or Ice enemy, the star
				// becomes that enemy's enemy. Otherwise the star becomes the bubble's own enemy.
				// The Dragon case is chosen by the bubble's isDragon, not the enemy's.
				if(e != null && e.isBat()) {
					Bat bat = (Bat) e;
					bat.setEnemy(star);
				}
				else if(e != null && e.isChameleon()) {
					Chameleon ch = (Chameleon) e;
					ch.setEnemy(star);
				}
				else if(e != null && bub.isDragon()) {
					Dragon drg = (Dragon) e;
					drg.setEnemy(star);
				}
				else if(e != null && e.isIce()) {
					Ice ice = (Ice) e;
					ice.setEnemy(star);
				}
				else {
					bub.setEnemyNoDummy(star);
				}
				// targetCount is lowered only while it is below 6, and it is clamped at 0. For
				// example, 3 becomes 2 and 0 stays 0; a count of 6 or more is left as is and the
				// target text is not updated.
				if(targetCount < 6) {
					targetCount--;
					if (targetCount <= 0) {
						targetCount = 0;
					}
					GameManager.getInstance().setTargetText(getTargetCount());
				}
				// The star is hidden and marked not used, so it cannot match again.
				star.setVisible(false);
				star.setNotUsed();
				break;
			}
		}
	}

	public bool isOnHitMode() {
		return m_mode == GlobalData.GameMode.HIT;
	}

	public bool isOnWheelMode() {
		return m_mode == GlobalData.GameMode.WHEEL;
	}

	public bool isOnClassicMode() {
		return m_mode == GlobalData.GameMode.CLASSIC;
	}

	/// <summary>
	/// Adds aNum balls. When the count was 1 before, the ball is initialised; when it was 0, the
	/// bubble shooter is set up. Example: 0 + 3 = 3 gives InitBubbleShoot, 1 + 3 = 4 gives
	/// InitBall, and 2 + 3 = 5 starts neither.
	/// </summary>
	public void addBallCount(int aNum,bool runanim=false) {
		ballCount += aNum;		
		if(ballCount == aNum+1) {
			InitBall();
		}
		else {
			if(ballCount == aNum)
				InitBubbleShoot();
		}
	}
	

	/// <summary>
	/// Creates the mode's creatures for the bubbles in enemyList, walking from the last entry to
	/// the first. An empty list does nothing.
	/// </summary>
	public void addEnemy() {
		int size = enemyList.Count;
		if(size <= 0)
			return;
		switch(m_mode) {
		// In HIT mode, one Morgana is made at the first bubble processed, or an existing one is
		// reused. Every enemy bubble gets that Morgana as its dummy enemy.
		case GlobalData.GameMode.HIT:
		{
			for(int i = size-1;i >= 0;i--) {
				Bubble tmpBub = enemyList[i];								
				if(m_morgana == null) {
					GameObject morganaObject = PrefabManager.getInstacne().getMorganaPrefab();
					morganaObject.transform.parent = transform;
					morganaObject.transform.localPosition = tmpBub.transform.localPosition;
					m_morgana = morganaObject.GetComponent<Morgana>();
					m_morgana.setHook(tmpBub);
					m_morgana.setOnInvisible();
					m_morgana.setType(Enemy.ENEMYTYPE.MORGANA);
				}
				addDummyToEnemy(tmpBub,m_morgana);
				// Morgana's position is never changed in this loop. It ends up hooked to the last
				// processed bubble lying lower than itself, or stays on the first one if none is
				// lower.
				if(m_morgana.transform.localPosition.y > tmpBub.transform.localPosition.y) {
					m_morgana.setHook(tmpBub);
				}
			}			
		}
		break;
		// In SAVE mode, a bubble with behaviour 0 gets a frog for type 1, a mouse for type 0 and a
		// bird for type 2. Each creature is placed at the bubble with z 0. Other behaviour or type
		// values get nothing.
		case GlobalData.GameMode.SAVE:
		{
			for(int i = size-1;i >= 0;i--) {
				Bubble tmpBub = enemyList[i];				
				if(tmpBub.getBehaviorID() == 0 && tmpBub.getTypeID() == 1) {
					GameObject frogObject = PrefabManager.getInstacne().getFrogPrefab();
					frogObject.transform.parent = transform;
					float tmpX = tmpBub.transform.localPosition.x;
					float tmpY = tmpBub.transform.localPosition.y;	
					frogObject.transform.localPosition = new Vector3(tmpX,tmpY,0);
					Frog fEnemy = frogObject.GetComponent<Frog>();
					fEnemy.setHook(tmpBub);
					fEnemy.setType(Enemy.ENEMYTYPE.FROG);
					// Only the frog case also shows the bubble's shield.
					tmpBub.setShieldHidden(false);
					addDummyToEnemy(tmpBub,fEnemy);
				}
				else if(tmpBub.getBehaviorID() == 0 && tmpBub.getTypeID() == 0) {
					GameObject miceObject = PrefabManager.getInstacne().getMicePrefab();
					miceObject.transform.parent = transform;
					float tmpX = tmpBub.transform.localPosition.x;
					float tmpY = tmpBub.transform.localPosition.y;	
					miceObject.transform.localPosition = new Vector3(tmpX,tmpY,0);
					Mice msEnemy = miceObject.GetComponent<Mice>();
					msEnemy.setHook(tmpBub);
					msEnemy.setType(Enemy.ENEMYTYPE.MICE);
					addDummyToEnemy(tmpBub,msEnemy);
				}
				else if(tmpBub.getBehaviorID() == 0 && tmpBub.getTypeID() == 2) {
					GameObject birdObject = PrefabManager.getInstacne().getBirdPrefab();
					birdObject.transform.parent = transform;
					float tmpX = tmpBub.transform.localPosition.x;
					float tmpY = tmpBub.transform.localPosition.y;
					birdObject.transform.localPosition = new Vector3(tmpX,tmpY,0);
					Bird brdEnemy = birdObject.GetComponent<Bird>();
					brdEnemy.setHook(tmpBub);
					brdEnemy.setType(Enemy.ENEMYTYPE.BIRD);
					addDummyToEnemy(tmpBub,brdEnemy);
				}
			}
		}
		break;
		// WHEEL mode, and any mode without a case, creates no enemies.
		case GlobalData.GameMode.WHEEL:
		{
						
		}
		break;
		}
	}

	/// <summary>
	/// The board counts as cleared when bubbleList is empty.
	/// </summary>
	public bool isBoardCleared() {
		int	size = bubbleList.Count;
		bool isCleared = true;
		if(size > 0) {
			isCleared = false;
		}
		// In WHEEL mode, only live, non-null bubbles are counted, and one left still counts as
		// cleared. Example: two entries with one alive give true here but false in other modes.
		if(m_mode == GlobalData.GameMode.WHEEL) {
			size = 0;
			for(int i = 0;i < bubbleList.Count;i++) {
				Bubble tmpBub = bubbleList[i];
				if(tmpBub != null && tmpBub.getAlive()) {
					size++;		
				}
			}		
			if(size <= 1) {
				isCleared = true;
			}
		}
		return isCleared;
	}

	/// <summary>
	/// After waitCheckTime seconds, it decides whether the player is out of balls. The delay is
	/// read when the method is called and reset to 0 inside the callback.
	/// </summary>
	public void checkTargetClear() {
		LeanTween.delayedCall(waitCheckTime, () => {
			BubbleBoard.getInstance().waitCheckTime = 0f;
			if(ballCount > 0) {
				isTargetChecked = false;
			}
			// isTargetChecked makes failure be scheduled once: repeated calls with no balls do not
			// queue setFailed again. It is cleared whenever balls are available.
			if(ballCount <= 0 && !isTargetChecked) {
				LeanTween.delayedCall(1f, () => {	
					GameManager.getInstance().setFailed();
				});
				isTargetChecked = true;
			}
		});
	}

	/// <summary>
	/// Adds to morNeighborList every live neighbour of the bubble, then the bubble itself, and
	/// skips any already in the list.
	/// </summary>
	public void dropMorganaNeighbor(Bubble bub,List<Bubble> morNeighborList) {
		float tx = bub.transform.localPosition.x;
		float ty = bub.transform.localPosition.y;
		float tz = bub.transform.localPosition.z;
		Vector2 ax1 = Util.getInstance().getLocalAsix1();
		Vector2 ax2 = Util.getInstance().getLocalAsix2();
		Vector2 ax3 = Util.getInstance().getLocalAsix3();
		Vector3 r1 = new Vector3(tx + ax1.x, ty + ax1.y, tz); 
		Vector3 l1 = new Vector3(tx - ax1.x, ty - ax1.y, tz);
		Vector3 rd1 = new Vector3(tx + ax2.x, ty + ax2.y, tz);
		Vector3 rd2 = new Vector3(tx + ax3.x, ty + ax3.y, tz);
		Vector3 ld1 = new Vector3(tx - ax2.x, ty - ax2.y, tz);
		Vector3 ld2 = new Vector3(tx - ax3.x, ty - ax3.y, tz);
		Bubble adjbub = null;
		int rowidx = bub.getRowIndex();
		adjbub = bubbleMap.getABubbleAt(r1, rowidx);												
		if(adjbub != null && adjbub.getAlive() && (!morNeighborList.Contains(adjbub))) {	
			morNeighborList.Add(adjbub);
		}
		adjbub = null;
		adjbub = bubbleMap.getABubbleAt(l1, rowidx);												
		if(adjbub != null && adjbub.getAlive() && (!morNeighborList.Contains(adjbub))) {
			morNeighborList.Add(adjbub);
		}
		adjbub = null;
		adjbub = bubbleMap.getABubbleAt(rd1, rowidx-1);
		if(adjbub != null && adjbub.getAlive() && (!morNeighborList.Contains(adjbub))) {
			morNeighborList.Add(adjbub);
		}
		adjbub = null;
		adjbub = bubbleMap.getABubbleAt(rd2, rowidx-1);
		if(adjbub != null && adjbub.getAlive() && (!morNeighborList.Contains(adjbub))) {
			morNeighborList.Add(adjbub);
		}
		adjbub = null;
		adjbub = bubbleMap.getABubbleAt(ld1, rowidx+1);
		if(adjbub != null && adjbub.getAlive() && (!morNeighborList.Contains(adjbub))) {
			morNeighborList.Add(adjbub);
		}
		adjbub = null;
		adjbub = bubbleMap.getABubbleAt(ld2, (rowidx + 1));
		if(adjbub != null && adjbub.getAlive() && (!morNeighborList.Contains(adjbub))) {
			morNeighborList.Add(adjbub);
		}

		if(bub != null && bub.getAlive() && (!morNeighborList.Contains(bub))) {
			morNeighborList.Add(bub);
		}
	}

	/// <summary>
	/// Removes every live bubble from bubbleMap and bubbleList, walking from the last row and last
	/// column. Each one is dropped or exploded according to its kind.
	/// </summary>
	public void doClearAll() {
		int srow = bubbleMap.getCount();
		for(int i = srow - 1 ;i >= 0;i--) {
			ARow row = bubbleMap.getARow(i);
			if(row != null) {
				int scolumn = row.getCount();
				for(int j = scolumn - 1;j >= 0;j--) {
					Bubble tmpBub = row.getBubble(j);
					if(tmpBub != null && tmpBub.getAlive()) {
						bubbleMap.removeBubble(tmpBub);
						bubbleList.Remove(tmpBub);
						if(tmpBub.isFrobble()) {
							// Drops use a random impulse. With Unity's integer Random.Range, x is
							// from -200 to 199 and y from 40 to 199.
							ActiveDropRigidbody(tmpBub.gameObject,new Vector2(Random.Range(-200,200),Random.Range(40,200)));
							Frobble3eyes fEnemy = (Frobble3eyes) tmpBub.getEnemy();
							if(fEnemy != null) {
								fEnemy.setOnDead();
							}
						}
						else if(tmpBub.isBat()) {
							ActiveDropRigidbody(tmpBub.gameObject,new Vector2(Random.Range(-200,200),Random.Range(40,200)));
							Bat bat = (Bat) tmpBub.getEnemy();
							if(bat != null) {
								bat.setOnDead();
							}
							batList.Remove(tmpBub);
						}
						else { 
							// Spiral and sleepy bubbles explode instead of dropping. The continue
							// skips the drop and doSetAlive, so spirals are only marked with
							// setAlive(false).
							if(tmpBub.isASpriral()) {
								doSpiralExplosionOnDrop(tmpBub);
								tmpBub.setAlive(false);
								continue;
							}
							else if(tmpBub.isSleepy()) {
								tmpBub.doExplosion();
								continue;
							}
							else if(tmpBub.isCloudy()) {
								tmpBub.clearCloudEffect();
							}
							else if(tmpBub.isCarnivousLeaf() || tmpBub.isCarnivousRoot()) {
								tmpBub.clearCarnivous();
							}
							ActiveDropRigidbody(tmpBub.gameObject,new Vector2(Random.Range(-200,200),Random.Range(40,200)));
						}
						tmpBub.doSetAlive(false);
					}
				}
			}
		}
		
		// Bubbles still in bubbleList after the map walk are ones not found in any row. The live
		// ones are set not broken before the list is emptied.
		foreach(Bubble tmpBub in bubbleList) {
			if(tmpBub.getAlive()) {
				tmpBub.doSetBroken(false);
			}
		}
		bubbleList.Clear();
		// Bats still in batList are dropped and killed the same way, then the list is emptied and
		// the board is marked as all cleared.
		foreach(Bubble tmpBub in batList) {
			ActiveDropRigidbody(tmpBub.gameObject,new Vector2(Random.Range(-200,200),Random.Range(40,200)));
			Bat bat = (Bat) tmpBub.getEnemy();
			if(bat != null) {
				bat.setOnDead();
			}
			tmpBub.doSetAlive(false);
		}
		batList.Clear();
		isClearAll = true;
	}

	/// <summary>
	/// Turns the wheel: each live, not-killed bubble is anchored at ghoshpos and rotated by step
	/// over aTime. The step and time are kept in rotateStep and rotateTime.
	/// </summary>
	public void setRotation(int step,int aTime) {
		rotateTime = aTime;
		rotateStep = step;		
		AudioClipManager.instance._wheelcreak0();
		int size = bubbleList.Count;

		for(int i = 0;i < size;i++) {
			Bubble bub = bubbleList[i];
			if(bub != null && bub.getAlive() && (!bub.getKilled())) {
				bub.setAnchorAt(ghoshpos);
				bub.setRotate(step,aTime);	
			}
		}
	}
}
