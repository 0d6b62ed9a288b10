/*
 * Reads the cross-promotion server's answers (JSON) into the game's data. The keys are the names
 * of the fields they fill:
 *   full screen: {"thumbnailUrl":"…","appUrl":"…","levelAds":{"url":"…","image":"…"}}
 *   more apps:   {"apps":[{"title":"…","description":"…","star":"4","thumbnailUrl":"…","appUrl":"…"}]}
 *   rate url:    {"url":"…"}
 *   free coins:  {"message":"…","rate_reward":{"url":"…"},"apps":[{"name":"…","description":"…",
 *                 "iconUrl":"…","installUrl":"…"}]}
 * A missing key leaves the field at its default; an answer that is not such an object gives
 * null (full screen), an empty list or an empty string.
 */
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Each public method runs the answer text through MiniJSON and reads it only through GetObject,
/// GetString and GetApps. These helpers accept a null dictionary, so a missing or wrongly typed
/// part at any depth ends up as defaults instead of an exception. GetInstallApp also hands back the
/// reward link and message through its ref parameters.
/// </summary>
public class Parse
{
    public DataInfo GetFullScreen(string text)
    {
        // The as-cast gives null whenever the answer's root is not a JSON object, for example an
        // array or a plain number.
        var json = Json.Deserialize(text) as Dictionary<string, object>;
        if (json == null)
        {
            return null;
        }
        DataInfo dataInfo = new DataInfo();
        dataInfo.thumbnailUrl = GetString(json, "thumbnailUrl");
        dataInfo.appUrl = GetString(json, "appUrl");
        // With no levelAds object this is null, so url and image both become empty strings;
        // LevelAdsController then never opens the popup.
        var levelAds = GetObject(json, "levelAds");
        dataInfo.levelAds.url = GetString(levelAds, "url");
        dataInfo.levelAds.image = GetString(levelAds, "image");
        return dataInfo;
    }

    public List<MoreVo> GetMoreApp(string text)
    {
        List<MoreVo> moreApps = new List<MoreVo>();
        foreach (var app in GetApps(Json.Deserialize(text) as Dictionary<string, object>))
        {
            MoreVo item = new MoreVo();
            item.title = GetString(app, "title");
            item.description = GetString(app, "description");
            // The "0" default is used only when star is absent or JSON null; a numeric 4 is turned
            // into "4" through ToString.
            item.star = GetString(app, "star", "0");
            item.thumbnailUrl = GetString(app, "thumbnailUrl");
            item.appUrl = GetString(app, "appUrl");
            moreApps.Add(item);
        }
        return moreApps;
    }

    public string GetRateUrl(string text)
    {
        return GetString(Json.Deserialize(text) as Dictionary<string, object>, "url");
    }

    public List<InstallItem> GetInstallApp(string text, ref RewardInfo rewardInfo, ref string subMessage)
    {
        List<InstallItem> installApps = new List<InstallItem>();
        var json = Json.Deserialize(text) as Dictionary<string, object>;
        if (json == null)
        {
            // On this early return, rewardInfo and subMessage are left as the caller passed them.
            return installApps;
        }
        // A RewardInfo the caller already has is kept; only its rate_reward.url is overwritten,
        // with an empty string when the answer has none.
        if (rewardInfo == null)
        {
            rewardInfo = new RewardInfo();
        }
        rewardInfo.rate_reward.url = GetString(GetObject(json, "rate_reward"), "url");
        subMessage = GetString(json, "message");
        foreach (var app in GetApps(json))
        {
            InstallItem item = new InstallItem();
            // The id counts only the app objects GetApps kept, so ids have no gaps: for apps [obj,
            // 5, obj] they are 0 and 1.
            item.id = installApps.Count;
            item.name = GetString(app, "name");
            item.description = GetString(app, "description");
            item.iconUrl = GetString(app, "iconUrl");
            item.installUrl = GetString(app, "installUrl");
            installApps.Add(item);
        }
        return installApps;
    }

    private static List<Dictionary<string, object>> GetApps(Dictionary<string, object> json)
    {
        List<Dictionary<string, object>> apps = new List<Dictionary<string, object>>();
        object list;
        // If apps is missing or is not an array, the list stays empty, and non-object entries
        // inside the array are dropped.
        if (json != null && json.TryGetValue("apps", out list) && list is List<object>)
        {
            foreach (object app in (List<object>)list)
            {
                if (app is Dictionary<string, object>)
                {
                    apps.Add((Dictionary<string, object>)app);
                }
            }
        }
        return apps;
    }

    private static Dictionary<string, object> GetObject(Dictionary<string, object> json, string key)
    {
        object value;
        if (json != null && json.TryGetValue(key, out value))
        {
            // A key holding something other than an object gives null, the same as a missing key.
            return value as Dictionary<string, object>;
        }
        return null;
    }

    private static string GetString(Dictionary<string, object> json, string key, string defaultValue = "")
    {
        object value;
        // A JSON null counts as missing and gets defaultValue.
        if (json != null && json.TryGetValue(key, out value) && value != null)
        {
            return value.ToString();
        }
        return defaultValue;
    }
}
