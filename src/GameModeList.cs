/*
 * When the component starts, it reads level files 1 through 600 from the project's Assets folder.
 * It appends each level's game mode to modeList in level order.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class GameModeList : MonoBehaviour
{
	public List<GlobalData.GameMode> modeList = new List<GlobalData.GameMode>();

	private void Start()
	{
		for (int i = 1; i <= 600; i++)
		{
			// Pads the level number to three digits. For example, 7 becomes 007.json, 42 becomes
			// 042.json, and 100 and above get no padding.
			StringBuilder stringBuilder = new StringBuilder("Assets/LoadScreen/Resources/levels/");
			if (i < 10)
			{
				stringBuilder.Append("00");
			}
			else if (i < 100)
			{
				stringBuilder.Append("0");
			}
			stringBuilder.Append(i);
			stringBuilder.Append(".json");
			// If a file is missing, ReadAllText throws, which ends Start with only the earlier
			// levels in the list.
			Dictionary<string, object> dictionary = Json.Deserialize(File.ReadAllText(stringBuilder.ToString())) as Dictionary<string, object>;
			Dictionary<string, object> dictionary2 = dictionary["level"] as Dictionary<string, object>;
			string text = (string)dictionary2["mode"];
			// A mode string matching none of the four names adds nothing, so later entries then
			// sit one index below their level.
			if (text == "classic")
			{
				modeList.Add(GlobalData.GameMode.CLASSIC);
			}
			else if (text == "hit")
			{
				modeList.Add(GlobalData.GameMode.HIT);
			}
			else if (text == "save")
			{
				modeList.Add(GlobalData.GameMode.SAVE);
			}
			else if (text == "wheel")
			{
				modeList.Add(GlobalData.GameMode.WHEEL);
			}
		}
	}
}
