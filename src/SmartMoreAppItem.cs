/*
 * One list entry that downloads its image, shows it, and opens its link when clicked. LoadItem
 * starts the download only when imageUrl is non-empty, the coroutine builds a sprite from the
 * received bytes, and SetSprite replaces the loading indicator with the download button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SmartMoreAppItem : MonoBehaviour {

	[HideInInspector]
	public Sprite icon;
	public Image imageAds;
	public GameObject downloadBtn, loading;
	public string appUrl = string.Empty, imageUrl = string.Empty;

	public void LoadItem(){

		if (!string.IsNullOrEmpty(imageUrl)){

			loading.SetActive (true);
			StartCoroutine (LoadIcon (imageUrl));
		}
	}

	/// <summary>
	/// On a request error the message is logged and the loading indicator is left on.
	/// </summary>
	IEnumerator LoadIcon(string URL){

		if(string.IsNullOrEmpty(URL))
		{
			URL = null;
		}

		var request = new WWW(URL);

		yield return request;

		if(request.error == null)
		{
			// The 1x1 size is temporary, because LoadImage resizes the texture to the decoded
			// image.
			Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);

			texture.LoadImage(request.bytes);
			icon = Sprite.Create(texture, new Rect(0,0, texture.width, texture.height), new Vector2(.5f, .5f));

			SetSprite(icon);

			request.Dispose();
		}
		else
		{
			Debug.Log(request.error);
			request.Dispose();
		}
	}

	public void SetSprite(Sprite newSprite){

		imageAds.sprite = icon;
		loading.SetActive (false);
		downloadBtn.SetActive (true);
	}

	#region onclick	
	/// <summary>
	/// Does nothing when appUrl is empty.
	/// </summary>
	public void OnClickItem(){

		if (!string.IsNullOrEmpty (appUrl)) {
			Application.OpenURL (appUrl);
			PelneVia.pelneVia.SendEvent ("Click_More_App", "More App", "Download");
		}
	}

	#endregion
}
