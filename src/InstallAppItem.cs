/*
 * Shows one install-offer row and handles its reward. SetInfo fills the texts and either reuses
 * the icon sprite cached in PelneVia.pelneVia.IconInstallAppList under the item's id, or downloads
 * it with the LoadImage coroutine. Downloaded icons are put into that cache, so later rows and
 * enables reuse them. InstallNow opens the store link, records the install in PlayerPrefs, grants
 * the coins and reports the event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InstallAppItem : MonoBehaviour {

    public InstallItem iteminfo;
    public Image icon;
    public Text description;
    public Text coin;
    public Text appname;
    public GameObject Loading;
    public Button GetButton;
    bool isLoaded;

    WWW www;

	/// <summary>
	/// Unity stops coroutines when an object is deactivated. If a download had begun but the cache
	/// is still empty, the load is started again here.
	/// </summary>
	void OnEnable () {
        if (isLoaded && PelneVia.pelneVia.IconInstallAppList[iteminfo.id]==null)
        {
            StopCoroutine("LoadImage");
            StartCoroutine(LoadImage());
        }
    }

    public void SetInfo()
    {
        appname.text = iteminfo.name;
        description.text = iteminfo.description;
        coin.text = PelneVia.number_coin_install_app.ToString();
        if (PelneVia.pelneVia.IconInstallAppList[iteminfo.id] == null)
        {
            StopCoroutine("LoadImage");
            StartCoroutine(LoadImage());
            isLoaded = true;
        }
        else
        {
            icon.sprite = PelneVia.pelneVia.IconInstallAppList[iteminfo.id];
            Destroy(Loading);
        }
        // The button is enabled only while the app's "installed-" key is still 0.
        GetButton.interactable = false;
        if (PlayerPrefs.GetInt("installed-" + iteminfo.installUrl, 0) == 0)
        {
            GetButton.interactable = true;
        }
    }

    IEnumerator LoadImage()
    {
        string URL = iteminfo.iconUrl;
        // Skips URLs with no dot, or whose last dot is at index 0–2; for example, "a.png" (dot at
        // index 1) is never fetched.
        if(URL.LastIndexOf('.') < 3)
        {
            yield break;
        }
        www = new WWW(URL);
        yield return www;
        if (www.error == null)
        {
            // The 1×1 size is a placeholder; LoadImage resizes the texture to the decoded image.
            Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            texture.LoadImage(www.bytes);
            yield return new WaitForSeconds(0.5f);
            icon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

            // Caching by id lets every later row with the same id skip the download.
            PelneVia.pelneVia.IconInstallAppList[iteminfo.id] = icon.sprite;
            Destroy(Loading);

            www.Dispose();
        }
        else
        {
            www.Dispose();
        }
    }

    /// <summary>
    /// The reward is granted as soon as the link is opened. The PlayerPrefs flag keeps the row from
    /// being built again on later list builds.
    /// </summary>
    public void InstallNow()
    {
        Application.OpenURL(iteminfo.installUrl);
        PlayerPrefs.SetInt("installed-" + iteminfo.installUrl, 1);
        GetButton.interactable = false;
        PelneVia.pelneVia.AddCoin(PelneVia.number_coin_install_app, true);
        PelneVia.pelneVia.SendEvent("Free_Coins_Install_" + iteminfo.installUrl, "Advertisment", "Download");
    }
}
