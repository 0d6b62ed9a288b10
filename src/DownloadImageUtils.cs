/*
 * Keeps one persistent image loader that serves remote images from a cache in the persistent data
 * folder. GetCachedWWW reads the cached file when it is under 300 hours old and otherwise uses the
 * URL, then starts DoLoad on that same request. DoLoad saves fresh downloads and deletes cache
 * files that fail to read. LoadImageFromURL waits on the request and hands it to the callback.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using UnityEngine.Networking;
using System.Text;
using System.Text.RegularExpressions;

public class DownloadImageUtils : MonoBehaviour
{
	public static DownloadImageUtils Instance;
	void Awake()
	{
		if(Instance == null)
		{
			DontDestroyOnLoad(gameObject);
			Instance = this;
		}
		else if(Instance != this)
		{
			Destroy(gameObject);
		}
	}

	public IEnumerator LoadImageFromURL(string url, Action<WWW> callback, string imageID = "")
	{
		var www = GetCachedWWW(url, imageID);
		yield return www;
		if(callback!=null)
			callback(www);
	}
	public string getFilePath(string url)
	{
		string path = Application.persistentDataPath;
		// Base64 of the file name, stripped of every non-alphanumeric character, gives a flat name
		// usable in the folder; this form matches the name saved with an empty imageID.
		string imagename = Regex.Replace(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("_" + Path.GetFileName(url))),"[^0-9a-zA-Z]+","");
		path = path + "/"+imagename;
		return path;
	} 
	public bool checkExistFile(string url)
	{
		string path = getFilePath(url);
		if (File.Exists(path))
			return true;
		else
			return false;
	}
	public WWW GetCachedWWW(string url, string imageID = "")
	{
		string path = Application.persistentDataPath;
		// The imageID prefix keeps images that share a file name apart in the cache.
		string imagename = Regex.Replace(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(imageID + "_" + Path.GetFileName(url))),"[^0-9a-zA-Z]+",""); 
		path = path + "/"+imagename;
		string localPath = path;
		bool web = false;
		bool File_Exists=false;
		File_Exists = File.Exists(path);
		if (File_Exists)
		{
			DateTime lastWrTime = File.GetLastWriteTimeUtc(path);
			DateTime now = DateTime.UtcNow;
			double dif = now.Subtract(lastWrTime).TotalHours;
			// 300 hours is 12.5 days; an older file is fetched from the web again and overwritten
			// on success.
			if (dif > 300d)
				File_Exists = false;
		}
		WWW wwwIMG;
		if (File_Exists)
		{
			string loadpath = "file:///"+localPath;
			wwwIMG = new WWW(loadpath);
		}
		else
		{
			web = true;
			wwwIMG = new WWW(url);
		}
		StartCoroutine(DoLoad(wwwIMG, path,web));
		return wwwIMG;
	}
	IEnumerator DoLoad(WWW www, string filePath,bool web)
	{
		yield return www;
		if (www.error == null)
		{
			if (web)
			{
				Debug.Log("SAVING DOWNLOAD  " + www.url + " to " + filePath);
				File.WriteAllBytes(filePath, www.bytes);
				Debug.Log("SAVING DONE  " + www.url + " to " + filePath);				
			}
		}
		else
		{
			// A cached file that fails to read is removed, so the next call downloads it again; a
			// failed download writes nothing.
			if(!web) {
				File.Delete(filePath);
			}
			Debug.Log("WWW ERROR " + www.error);
			
		}
	}

}
