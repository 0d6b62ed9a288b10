/*
 * One level, read from its file Resources/levels/NNN.json (NNN the level padded to three digits):
 * {"level": {"mode": "classic|hit|save|wheel", "moves": .., "gaps": .., "targets": [1 star, 2, 3],
 *  "randomColors": .., "mapSizeY": .., "graph": [bubbles], "groups": [animals or shields],
 *  "gears": [{"direction": .., "gears": [[x, y], ..], "chains": [[x, y], ..]}]}}.
 * A bubble is {"type": "1", "x": .., "y": .., "color": .., "behaviour": .., "modifiers": [..],
 * "bombTimer": ..}; type, x and y are needed, the rest may be left out. Numbers may be written
 * as JSON numbers or as text. groups and gears may be left out, and then stay null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;
using UnityEngine;

public class MapData
{
	public GlobalData.GameMode mode;

	// Shots the player has.
	public int moves;

	// Targets to reach to win: stars freed (CLASSIC), animals saved, Morgana's shields broken, or
	// the ghost set free (WHEEL).
	public int gaps;

	// Scores for one, two and three stars, ascending.
	public int[] targets;

	// How many colours the level uses (at most 5).
	public int randomColors;

	// Rows of the level.
	public int mapSizeY;

	public List<BubbleData> bubbleData = new List<BubbleData>();

	public List<BubbleData> groupsData;

	public List<GearChainData> gearsData;

	public void LoadData(int level)
	{
		TextAsset textAsset = Resources.Load<TextAsset>("levels/" + level.ToString("000"));
		Dictionary<string, object> dictionary = Json.Deserialize(textAsset.text) as Dictionary<string, object>;
		Dictionary<string, object> dictionary2 = dictionary["level"] as Dictionary<string, object>;
		string text = (string)dictionary2["mode"];
		if (text == "classic")
		{
			mode = GlobalData.GameMode.CLASSIC;
		}
		else if (text == "hit")
		{
			mode = GlobalData.GameMode.HIT;
		}
		else if (text == "save")
		{
			mode = GlobalData.GameMode.SAVE;
		}
		else if (text == "wheel")
		{
			mode = GlobalData.GameMode.WHEEL;
		}
		moves = toInt(dictionary2["moves"]);
		gaps = toInt(dictionary2["gaps"]);
		targets = toIntArray(dictionary2["targets"]);
		randomColors = toInt(dictionary2["randomColors"]);
		mapSizeY = toInt(dictionary2["mapSizeY"]);
		bubbleData.Clear();
		foreach (object entry in (List<object>)dictionary2["graph"])
		{
			bubbleData.Add(readBubble((Dictionary<string, object>)entry));
		}
		groupsData = null;
		if (dictionary2.ContainsKey("groups"))
		{
			groupsData = new List<BubbleData>();
			foreach (object entry in (List<object>)dictionary2["groups"])
			{
				groupsData.Add(readBubble((Dictionary<string, object>)entry));
			}
		}
		gearsData = null;
		if (dictionary2.ContainsKey("gears"))
		{
			gearsData = new List<GearChainData>();
			foreach (object entry in (List<object>)dictionary2["gears"])
			{
				Dictionary<string, object> gearEntry = (Dictionary<string, object>)entry;
				GearChainData gearChainData = new GearChainData();
				gearChainData.direction = toInt(gearEntry["direction"]);
				gearChainData.gears = toCells(gearEntry["gears"]);
				gearChainData.chains = toCells(gearEntry["chains"]);
				gearsData.Add(gearChainData);
			}
		}
	}

	// The row of the topmost bubble: rows on the board count from it.
	public int getTopY()
	{
		int topY = 0;
		for (int i = 0; i < bubbleData.Count; i++)
		{
			if (i == 0 || bubbleData[i].y < topY)
			{
				topY = bubbleData[i].y;
			}
		}
		return topY;
	}

	private static BubbleData readBubble(Dictionary<string, object> entry)
	{
		BubbleData data = new BubbleData();
		data.type = toInt(entry["type"]);
		data.x = toInt(entry["x"]);
		data.y = toInt(entry["y"]);
		if (entry.ContainsKey("color"))
		{
			data.color = toInt(entry["color"]);
		}
		if (entry.ContainsKey("behaviour"))
		{
			data.behaviour = toInt(entry["behaviour"]);
		}
		if (entry.ContainsKey("modifiers"))
		{
			data.modifiers = toIntArray(entry["modifiers"]);
		}
		if (entry.ContainsKey("bombTimer"))
		{
			data.bombTimer = toInt(entry["bombTimer"]);
		}
		return data;
	}

	// [[x, y], ...] as grid cells.
	private static List<Vector2> toCells(object value)
	{
		List<Vector2> cells = new List<Vector2>();
		foreach (object cell in (List<object>)value)
		{
			int[] xy = toIntArray(cell);
			cells.Add(new Vector2(xy[0], xy[1]));
		}
		return cells;
	}

	private static int[] toIntArray(object value)
	{
		List<object> list = (List<object>)value;
		int[] result = new int[list.Count];
		for (int i = 0; i < list.Count; i++)
		{
			result[i] = toInt(list[i]);
		}
		return result;
	}

	// A JSON number (long or double) or a number written as text.
	private static int toInt(object value)
	{
		return Convert.ToInt32(value, CultureInfo.InvariantCulture);
	}
}
