/*
 * Scans level files 401 through 600 and logs each tile type the first time it appears, together
 * with the level where it was first seen. The types list persists across levels, so each type is
 * reported once overall. strr keeps growing and is logged in full after every level.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class ReadMap : MonoBehaviour
{
	public Text txt;

	public List<int> types = new List<int>();

	public List<int> values = new List<int>();

	public List<string> modfis = new List<string>();

	public List<int> beha = new List<int>();

	private string strr = string.Empty;

	private void Start()
	{
		for (int i = 401; i <= 600; i++)
		{
			LoadData(i);
		}
	}

	private void LoadData(int level)
	{
		StringBuilder stringBuilder = new StringBuilder("Assets/LoadScreen/Resources/levels/");
		if (level < 10)
		{
			stringBuilder.Append("00");
		}
		else if (level < 100)
		{
			stringBuilder.Append("0");
		}
		stringBuilder.Append(level);
		stringBuilder.Append(".json");
		Dictionary<string, object> dictionary = Json.Deserialize(File.ReadAllText(stringBuilder.ToString())) as Dictionary<string, object>;
		Dictionary<string, object> dictionary2 = dictionary["level"] as Dictionary<string, object>;
		List<object> list = dictionary2["graph"] as List<object>;
		for (int i = 0; i < list.Count; i++)
		{
			Dictionary<string, object> dictionary3 = list[i] as Dictionary<string, object>;
			// -9999 marks a graph entry without a type key, so such entries are reported as type
			// -9999.
			int num = -9999;
			if (dictionary3.ContainsKey("type"))
			{
				// The type is stored as a JSON string, so it is parsed here, and a non-numeric
				// value throws.
				num = int.Parse((string)dictionary3["type"]);
			}
			if (!types.Contains(num))
			{
				types.Add(num);
				// For example, first seeing type 5 in level 412 appends " , Level  412: 5".
				strr = strr + " , Level  " + level + ": " + num;
			}
		}
		Debug.Log(strr);
	}
}
