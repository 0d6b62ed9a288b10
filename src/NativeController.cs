/*
 * Fills a native ad panel from the shared Facebook native ad once, when the panel starts, or hides
 * the panel if that ad is missing or not in the Loaded state. It also reads the ad network
 * priority setting stored as JSON and returns its video entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class NativeController : MonoBehaviour   
{
    public static NativeController instance = null;
    INativeAd facebookNative = null;
    private List<IVideoController> lstVideoAdNetwork = null;
    public Text title;
    public Text socialContext;
	public Text CallToActionText;
	public Image IconImageURL;
	public Image CoverImageURL;


    void OnGUI()
    {

    }
    // Use this for initialization
    void Start ()
    {
		try{
            
			// A Click or LoadFailed state also hides the panel, since only Loaded counts.
			if (FBNativeAd.instance == null || FBNativeAd.instance.nativeAd == null || FBNativeAd.instance.nativeAdState != INativeAd.NativeAdState.Loaded)
			{
                if(this.gameObject.activeSelf)        
                    this.gameObject.SetActive(false);
				return;
			}

            // The images arrive through separate coroutines after the load, so either may still be
            // null; the existing sprite is then kept.
            if(FBNativeAd.instance.nativeAd.CoverImage != null)
            {
			    CoverImageURL.sprite = FBNativeAd.instance.nativeAd.CoverImage;
            }

            if(FBNativeAd.instance.nativeAd.IconImage != null)
            {
                IconImageURL.sprite = FBNativeAd.instance.nativeAd.IconImage;
            }
            title.text = FBNativeAd.instance.nativeAd.Title;
			CallToActionText.text = FBNativeAd.instance.nativeAd.CallToAction;
           }
		catch(System.Exception e)
        {
            Debug.LogException(e);
        }
	}
    //  Check Priority
    public string getAdPriority()
    {
        string keyParam = "video";
        string values = PlayerPrefUtils.getStringValue("ad_priority", "{   \"banner\": \"1\",   \"fullscreen\": \"1\",   \"video\": \"unity,admob,vungle\" }");
        try
        {
            // A stored value that is not a JSON object casts to null, and the resulting exception
            // is caught, giving an empty string. With the default value the method returns
            // unity,admob,vungle.
            var dict = Json.Deserialize(values) as Dictionary<string, object>;
            if (dict.ContainsKey(keyParam))
            {
                return dict[keyParam].ToString();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
        return string.Empty;
    }
}
