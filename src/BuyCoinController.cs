/*
 * Opens and closes the coin shop popup with DOTween scale animations. It chooses between the
 * remove-ads and coin purchase buttons from a stored purchase flag, and shows or disables the
 * watch-video reward by asking VideoController. Watching a video is handed off to VideoController.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BuyCoinController : MonoBehaviour
{

    public GameObject popupBG;
    public GameObject backgroundBG;
    public GameObject buyCoinsContainer;
    public GameObject titleBG;
    public GameObject titleText;
    public GameObject coinItem;

    public GameObject buyRemoveAdsBtn;
    public GameObject buy100CoinsBtn;


    public AnimationCurve animCurve;

    public Button watchVideoBtn;
    public Text watchVideoCoinsTxt;

    private bool popupbefore = true;

    private Color watchVideoBtnColor = Color.white;
    private bool watchVideoBtnColorSaved = false;

    public float scaleTime = 0.75f;
    public float scaleDelay = 0.15f;

	void Start () {
	
	}

    public void OpenBuyCoinPopup(bool _popupbefore = true)
    {
        popupbefore = _popupbefore;

        // A Purchased value of 0, the default, means no purchase is recorded, so the remove-ads
        // button shows; any other value swaps in the coin button instead.
        int purchased = PlayerPrefs.GetInt("Purchased", 0);
        if (purchased == 0)
        {
            buyRemoveAdsBtn.SetActive(true);
            buy100CoinsBtn.SetActive(false);
        }
        else
        {
            buyRemoveAdsBtn.SetActive(false);
            buy100CoinsBtn.SetActive(true);
        }

        if (VideoController.instance.isVideoAvailable())
        {
            if (watchVideoCoinsTxt != null)
            {
                // Shows the stored coin reward for a video, defaulting to 1, or 0 when no video is
                // available.
                watchVideoCoinsTxt.text = PlayerPrefs.GetInt("number_coin_watch_video", 1).ToString();
            }
        }
        else
        {
            if (watchVideoCoinsTxt != null)
            {
                watchVideoCoinsTxt.text = "0";
            }
        }

        backgroundBG.transform.localScale = Vector3.zero; 

        popupBG.SetActive(true);
        this.gameObject.SetActive(true);
        buyCoinsContainer.SetActive(false);
        // The frame starts at zero scale and grows in with an overshoot ease.
        backgroundBG.transform.DOScale(1, 0.4f).SetEase(Ease.OutBack);

        var itemList = buyCoinsContainer.GetComponentsInChildren<BuyCoinItem>(true);

        if (itemList.Length > 0)
        {
            buyCoinsContainer.SetActive(true);
        }

        if (!watchVideoBtnColorSaved && watchVideoBtn.GetComponent<Image>() != null)
        {
            watchVideoBtnColor = watchVideoBtn.GetComponent<Image>().color;
            watchVideoBtnColorSaved = true;
        }

        if (!VideoController.instance.isVideoAvailableForAddCoin())
        {
            // When the coin video is unavailable, the button is greyed and made non-interactive.
            if (watchVideoBtn.GetComponent<Image>() != null)
            {
                watchVideoBtn.GetComponent<Image>().color = Color.grey;
            }

            watchVideoBtn.interactable = false;
        }
        else
        {
            if (watchVideoBtn.GetComponent<Image>() != null)
            {
                watchVideoBtn.GetComponent<Image>().color = watchVideoBtnColor;
            }

            watchVideoBtn.interactable = true;
        }
    }

    public float CloseBuyCoinPopup()
    {     
        backgroundBG.transform.DOScale(0, scaleTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            popupBG.SetActive(false);
            this.gameObject.SetActive(false);
        });
        // Returns the close tween's duration in seconds.
        return scaleTime;
    }

    public void WatchVideoToGetCoin()
    {
        if (CartController.cartcontroller != null)
        {
            // Availability is checked again at tap time before the coin video starts.
            if (VideoController.instance.isVideoAvailableForAddCoin())
            {
                VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.COIN);
            }
        }
    }
}
