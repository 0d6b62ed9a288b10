/*
 * Holds one out-of-moves offer (coin price, video flag and gift list) and fills it from a JSON
 * table. The table is a "data" list of groups. Each group has a comma list of "levels" and a list
 * of "times" entries, and each entry is keyed by a comma list of "numbers" and carries coin, video
 * and gifts. Key lists that hold "0" act as defaults; an exact match found later overwrites them
 * and stops the search. getDefaultData runs the same parser on a built-in table.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class OutOffMoveData : object
{
	public const int NUMBER_DEFAULT = 0;

	public OutOffMoveData(){}

	public OutOffMoveData(int _video, int _coin, List<GiftData> _lstGift) {
		this.video = _video;
		this.coin = _coin;
		this.lstGift = _lstGift;
	}

	public int video
	{
		get; set;
	}

	public int coin
	{
		get; set; 
	}
	
	public List<GiftData> lstGift
	{
		get; set; 
	}

	/// <summary>
	/// Returns true when the offer includes a video option, meaning video is above zero.
	/// </summary>
	public bool isWatchVideo () {
		if (this.video > 0) {
			return true;
		} else {
			return false;;
		}
	}
	
	public void getDefaultData (int level, int number) {
		// The built-in table has one default level group whose four entries cover counts 0 to 3.
		// Any other count keeps the values from the "0" entry, so count 5 leaves coin 140.
		getOutOffMoveForNumber("{   \"data\": [     {       \"levels\": \"0\",       \"times\": [         {           \"numbers\": \"0\",           \"coin\": \"140\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"1\",           \"coin\": \"80\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"2\",           \"coin\": \"100\",           \"video\": \"1\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         },         {           \"numbers\": \"3\",           \"coin\": \"120\",           \"video\": \"0\",           \"gifts\": [             {               \"type\": \"extra_bubble\",               \"number\": \"5\"             }           ]         }       ]     }   ] }", level, number);
	}
	/// <summary>
	/// Fills coin, video and lstGift from the best match. Example with the built-in table and
	/// numberOfENC 2: entry "0" matches as a default and sets coin 140, entry "1" is skipped, and
	/// entry "2" matches exactly, sets coin 100 and breaks. It returns false only when parsing
	/// throws; finding no match still returns true and leaves the fields as they were.
	/// </summary>
	public bool getOutOffMoveForNumber (string dataOOM, int level, int numberOfENC) {
		try {
			Dictionary<string, object> dictData = Json.Deserialize (dataOOM) as Dictionary<string, object>;
			Debug.Log (dataOOM);
			List<object> data = (List<object>)dictData ["data"];
			foreach (Dictionary<string, object> group in data) {
				string levels = group ["levels"].ToString ();
				if (!hasNumber (level.ToString(), levels) && !hasDefaultNumber (levels)) {
					continue;
				}

				List<object> times = group ["times"] as List<object>;

				foreach (Dictionary<string, object> time in times) {
					string numbers = time ["numbers"].ToString ();
					if (hasNumber (numberOfENC.ToString (), numbers) || hasDefaultNumber (numbers)) {
						this.coin = int.Parse (time ["coin"].ToString ());
						this.video = int.Parse (time ["video"].ToString ());
						List<object> gifts = (List<object>)time ["gifts"];
						this.lstGift = getGiftList (gifts);
					}

					if (hasNumber (numberOfENC.ToString (), numbers)) {
						break;
					}
				}

				// Only an exact level match stops the group loop, so values from a default group
				// read earlier can be overwritten by a later specific group.
				if (hasNumber (level.ToString(), levels)) {
					break;
				}
			}

		} catch (System.Exception) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns null for a missing or empty list. A bad entry ends parsing, and the gifts read
	/// before it are kept.
	/// </summary>
	private List<GiftData> getGiftList (List<object> data) {
		if (data == null || data.Count <= 0) {
			return null;
		}

		List<GiftData> lst = new List<GiftData>();
		try {
			foreach (Dictionary<string, object> gift in data) {
				string rType = gift ["type"].ToString ();
				int rNumber = int.Parse (gift ["number"].ToString ());

				GiftData giftData = new GiftData (string.Empty, rType, rNumber);
				lst.Add (giftData);
			}
		} catch (System.Exception ex) {
			Debug.Log ("======================getGiftList:" + ex.Message);
		}
		return lst;
	}

	/// <summary>
	/// Matches the exact string against comma-separated items with no trimming, so "12" matches
	/// "5,12" but not "5, 12".
	/// </summary>
	private bool hasNumber (string level, string levelList) {
		string[] arr = levelList.Split (new char[]{ ',' });
		foreach (string item in arr) {
			if (level.Equals (item)) {
				return true;
			}
		}

		return false;
	}

	private bool hasDefaultNumber (string levelList) {
		string defalutNumber = NUMBER_DEFAULT + string.Empty;
		return hasNumber (defalutNumber, levelList);
	}
}
