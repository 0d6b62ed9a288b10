/*
 * One gear set of a level file: the cells of its gear bubbles (type 21) and the cells of the chain
 * bubbles that turn around them, all as grid (x, y) like BubbleData, and the way they turn
 * (0 or 1).
 */
using System.Collections.Generic;
using UnityEngine;

public class GearChainData
{
	public int direction;

	public List<Vector2> gears = new List<Vector2>();

	public List<Vector2> chains = new List<Vector2>();

	public bool isAChainPos(Vector2 gridXY)
	{
		return isIn(chains, gridXY);
	}

	public bool isAGearPos(Vector2 gridXY)
	{
		return isIn(gears, gridXY);
	}

	private bool isIn(List<Vector2> cells, Vector2 gridXY)
	{
		for (int i = 0; i < cells.Count; i++)
		{
			if (cells[i].x == gridXY.x && cells[i].y == gridXY.y)
			{
				return true;
			}
		}
		return false;
	}
}
