/*
 * Declares plain data classes for player records, plus a manager that keeps per-level scores in
 * memory and mirrors them to PlayerPrefs under levels_score as {"levels_score":[...]} JSON.
 * InitLevelScore loads the stored list. UpdateLevelScore replaces or adds one entry and writes the
 * whole list back through SaveListScore, and getLevelScore looks an entry up by level number.
 * Scores, stars and levels are all kept as strings.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using System.Text;


public class Balance
{
	public Balance() { }

	public Balance(int red, int yellow, int blue, int star, int coins, int lava, int fireball, int rainbow, int fairy, int tenExtra)
	{
	}
}

public class IAPInfo
{
	public string time;
	public float money;

	public IAPInfo() { }
	public IAPInfo(string time, float money)
	{
		this.time = time;
		this.money = money;
	}
}

public class LevelScore
{
	public string score;
	public string star;
	public string level;

	public LevelScore() { }
	public LevelScore(string score, string star) {
		this.score = score;
		this.star = star;
	}
	public LevelScore(string score, string star, string level)
	{
		this.score = score;
		this.star = star;
		this.level = level;
	}
}

public class UnlockLevelReward
{
	public int    level        = 0;
	public bool   doubleReward = false;
	public int    rewardNumber = 0;
	public string rewardType;

    public UnlockLevelReward() {
	}

	public UnlockLevelReward(int level, bool doubleReward, int rewardNumber, string rewardType) {
		this.level = level;
		this.doubleReward = doubleReward;
		this.rewardNumber = rewardNumber;
		this.rewardType = rewardType;
	}
}

public class User
{
	public string name;
	public string userid;
	public string facebookid;
	public string email;
	public string avatar;

	public User() { }
	public User(string name, string userid, string facebookid, string email, string avatar)
	{
		this.name = name;
		this.userid = userid;
		this.facebookid = facebookid;
		this.email = email;
		this.avatar = avatar;
	}
}


public class WatchVideoInfo
{
	public int adcolonyCount;
	public int unityCount;
	public int vungleCount;
	public int totalVideoCount;
	public WatchVideoInfo() { }
}	

public class LevelScoreManager {
    public List<LevelScore> lstLevelsScore;
    public LevelScore currScore = new LevelScore();

    public LevelScoreManager()
    {
        lstLevelsScore = new List<LevelScore>();
    }

    /// <summary>
    /// Adds to lstLevelsScore without clearing it, so a second call lists every stored level twice.
    /// Each element must hold level, score and star keys; a missing key throws and is logged, and
    /// loading stops at that element while the entries already added stay.
    /// </summary>
    public void InitLevelScore()
    {
        try
        {
            string value = PlayerPrefs.GetString("levels_score", string.Empty);
            // An empty value is what SaveListScore stores for an empty list, so nothing is loaded.
            if (value.Length <= 0)
                return;

            var dict = Json.Deserialize(value) as Dictionary<string, object>;

            var list = (List<object>)dict["levels_score"];

            foreach (Dictionary<string, object> score in list)
            {
                string level = score["level"].ToString();
                string scorePoint = score["score"].ToString();
                string star = score["star"].ToString();
                lstLevelsScore.Add(new LevelScore(scorePoint,star,level));
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void UpdateLevelScore(LevelScore lc)
    {
        try
        {
            if (lstLevelsScore == null)
                lstLevelsScore = new List<LevelScore>();
            bool isExist = false;
            for (int i = 0; i < lstLevelsScore.Count; i++ )
            {
                LevelScore lScore = lstLevelsScore[i];
                // Every entry with the same level is replaced, not only the first, and the loop
                // keeps going; a null lc.level throws, is logged and skips the save.
                if (lc.level.Equals(lScore.level))
                {
                    lstLevelsScore[i] = lc;
                    isExist = true;
                }
            }
            if (!isExist)
            {
                lstLevelsScore.Add(lc);
            }
            // The full list is rewritten on each update; updating level 3 in a ten-level list
            // serializes all ten entries.
            SaveListScore();
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    public LevelScore getLevelScore(int level)
    {
        try
        {
            LevelScore retVal = null;
            if (lstLevelsScore == null || lstLevelsScore.Count <= 0)
                return retVal;
            foreach (LevelScore lScore in lstLevelsScore)
            {
                // The comparison is between strings, so level 3 matches "3" but not "03"; when
                // several entries match, the last one is returned.
                if (lScore.level.Equals(level.ToString()))
                {
                    retVal = lScore;
                }
            }
            return retVal;
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            return null;
        }
    }

    public void SaveListScore()
    {
        string lstScoreString = ListUserScore2String();
        PlayerPrefs.SetString("levels_score", lstScoreString);
    }

    public string ListUserScore2String()
    {
        try
        {
            if (lstLevelsScore == null || lstLevelsScore.Count <= 0)
                return string.Empty;
            // JsonUtility writes the public fields in declaration order, so two entries become
            // {"levels_score":[{"score":"120","star":"3","level":"1"},{"score":"80","star":"2","level":"2"}]},
            // which InitLevelScore reads back.
            StringBuilder sb = new StringBuilder("{\"levels_score\":[");
            string result = string.Empty;
            foreach (LevelScore lc in lstLevelsScore)
            {
                result = JsonUtility.ToJson(lc);
                // IndexOf finds the first matching reference, so only the first element is written
                // without a leading comma.
                if(lstLevelsScore.IndexOf(lc)>0)
                    sb.Append(",");
                sb.Append(result);                
            }
            sb.Append("]}");
            return sb.ToString();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
}
