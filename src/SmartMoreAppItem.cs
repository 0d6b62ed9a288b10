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

	IEnumerator LoadIcon(string URL){

		if(string.IsNullOrEmpty(URL))
		{
			URL = null;
		}

		var imgurl = new WWW(URL);

		yield return imgurl;

		if(imgurl.error == null)
		{
			Texture2D tempImage = new Texture2D(1, 1, TextureFormat.RGB24, false);

			tempImage.LoadImage(imgurl.bytes);
			icon = Sprite.Create(tempImage, new Rect(0,0, tempImage.width, tempImage.height), new Vector2(.5f, .5f));

			SetSprite(icon);

			imgurl.Dispose();
		}
		else
		{
			Debug.Log(imgurl.error);
			imgurl.Dispose();
		}
	}

	public void SetSprite(Sprite newSprite){

		imageAds.sprite = icon;
		loading.SetActive (false);
		downloadBtn.SetActive (true);
	}

	#region onclick	
	public void OnClickItem(){

		if (!string.IsNullOrEmpty (appUrl)) {
			Application.OpenURL (appUrl);
			PelneVia.pelneVia.SendEvent ("Click_More_App", "More App", "Download");
		}
	}

	#endregion
}
