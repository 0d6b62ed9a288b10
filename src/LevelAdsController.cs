/*
 * The level-map promo popup: OpenLevelAds shows the app that the server's full-screen answer names
 * in DataInfo.levelAds (its image is downloaded through the image cache), ClickLevelAds opens its
 * link, and CloseLevelAds hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelAdsController : MonoBehaviour
{
    public GameObject levelAds;
    public Image levelAdsImage;

    public void OpenLevelAds()
    {
        if (PelneVia.pelneVia == null || PelneVia.pelneVia.dataInfo == null || string.IsNullOrEmpty(PelneVia.pelneVia.dataInfo.levelAds.url))
        {
            return;
        }
        levelAds.SetActive(true);
        string image = PelneVia.pelneVia.dataInfo.levelAds.image;
        if (!string.IsNullOrEmpty(image) && DownloadImageUtils.Instance != null)
        {
            StartCoroutine(DownloadImageUtils.Instance.LoadImageFromURL(image, www =>
            {
                if (www.error == null && levelAdsImage != null)
                {
                    Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    texture.LoadImage(www.bytes);
                    levelAdsImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }, "levelads"));
        }
    }

    public void ClickLevelAds()
    {
        Application.OpenURL(PelneVia.pelneVia.dataInfo.levelAds.url);
        CloseLevelAds();
    }

    public void CloseLevelAds()
    {
        levelAds.SetActive(false);
    }
}
