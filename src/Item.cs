/*
 * Fills one entry of the more-apps list from a MoreVo. The title and description are cut to fixed
 * lengths, star icons are cloned from a template, and a thumbnail is downloaded in a coroutine.
 * SetItem must be called once to start all of this. ItemClick opens the store link and logs an
 * event, and DestroyItem frees the created sprite and texture together with the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
public class Item : MonoBehaviour {
    /// <summary>
    /// Text at or over these lengths is cut to exactly this many characters plus an ellipsis.
    /// </summary>
    private const int TITLE_CHAR_LIMIT = 15;
    private const int DES_CHAR_LIMIT = 60;
    private MoreVo item;
    public Text Description;
    public Text Title;
    public Image image;
    public GameObject Star;
    private Sprite sprite;
    private Texture2D texture;
    private WWW www;
    public void SetItem(MoreVo _item)
    {
        item = _item;
        Description.text = getLimit(item.description, Item.DES_CHAR_LIMIT);
        Title.text = getLimit(item.title, Item.TITLE_CHAR_LIMIT);
        // item.star must be an integer string, because int.Parse throws otherwise.
        setStar(int.Parse(item.star));
        StartCoroutine(LoadImage());
    }

    /// <summary>
    /// Adds stars minus one copies of the Star template, each placed 15 further than the previous
    /// one from the template's own position. They run upward in landscape and to the right
    /// otherwise. For example, 3 stars gives two copies at offsets 15 and 30.
    /// </summary>
    private void setStar(int stars)
    {
        if ((Input.deviceOrientation == DeviceOrientation.LandscapeLeft) || (Input.deviceOrientation == DeviceOrientation.LandscapeRight))
        {
            for (int i = 1; i < stars; i++)
            {
                GameObject starCopy = Instantiate(this.Star);
                starCopy.transform.SetParent(base.transform, false);
                RectTransform starRect = starCopy.GetComponent<RectTransform>();
                starRect.anchoredPosition = new Vector2(starRect.anchoredPosition.x, starRect.anchoredPosition.y + 15 * i);
            }
        }
        else
        {
            for (int j = 1; j < stars; j++)
            {
                GameObject starCopy = Instantiate(this.Star);
                starCopy.transform.SetParent(base.transform, false);
                RectTransform starRect = starCopy.GetComponent<RectTransform>();
                starRect.anchoredPosition = new Vector2(starRect.anchoredPosition.x + 15 * j, starRect.anchoredPosition.y);
            }
        }
    }

    /// <summary>
    /// A URL whose last dot is at index 4 is replaced by an empty string before the request. On
    /// success, the bytes are decoded into a new texture and, after a half-second wait, a sprite
    /// covering the whole texture is made and the entry's second child is destroyed. On error the
    /// entry is left unchanged.
    /// </summary>
    private IEnumerator LoadImage()
    {
        string URL = this.item.thumbnailUrl;
        if (URL.LastIndexOf('.') == 4)
        {
            URL = string.Empty;
        }
        this.www = new WWW(URL);
        yield return this.www;
        if (this.www.error == null)
        {
            this.texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
            this.texture.LoadImage(this.www.bytes);
            yield return new WaitForSeconds(0.5f);
            this.sprite = Sprite.Create(this.texture, new Rect(0f, 0f, (float)this.texture.width, (float)this.texture.height), new Vector2(0.5f, 0.5f));
            this.sprite.name = this.item.title;
            this.image.sprite = this.sprite;
            Destroy(base.transform.GetChild(1).gameObject);
        }
        this.www.Dispose();
    }

    /// <summary>
    /// With limit 15, a 20-character title becomes its first 15 characters plus ..., 18 characters
    /// in all; a 14-character title is kept whole.
    /// </summary>
    private string getLimit(string input, int limit)
    {
        string result;
        if (input.Length >= limit)
        {
            result = input.Substring(0, limit) + "...";
        }
        else
        {
            result = input;
        }
        return result;
    }

    /// <summary>
    /// The sprite and texture were created in code, so they are destroyed explicitly along with the
    /// object.
    /// </summary>
    public void DestroyItem()
    {
        Destroy(this.sprite);
        Destroy(this.texture);
        Destroy(base.gameObject);
    }

    public void ItemClick()
    {
        Application.OpenURL(this.item.appUrl);
        PelneVia.pelneVia.SendEvent("Click_More_App", "More App", "Download");
       
    }
}
