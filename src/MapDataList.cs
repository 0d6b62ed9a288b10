/*
 * When the component starts, it builds one MapData for each level from 1 to 600 through LoadData
 * and keeps them in level order.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDataList : MonoBehaviour
{
	public List<MapData> dataList = new List<MapData>();

	private void Start()
	{
		for (int i = 1; i <= 600; i++)
		{
			MapData mapData = new MapData();
			mapData.LoadData(i);
			dataList.Add(mapData);
		}
	}
}
