/*
 * Offers to double a gift just received. isOpening ignores repeated opens, and isClosing ignores
 * repeated closes; both flags are cleared when a close tween finishes. Either close path scales
 * the popup to zero before acting. The video path asks for a double-reward video only after the
 * popup is hidden.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DoubleCoinPopupController : MonoBehaviour
{

    public Text contentTxt;
    public AnimationCurve animCurve;
    public GameObject coinEffect;
    public Transform coinEffectTarget;
    public GameObject backgroundBG;

    bool isOpening;
    bool isClosing;

    public Text txtNumGift;
    public Text txtDoubleNumGift;
    public Image imgGift;
    public Image imgDoubleGift;

    public float scaleTime = 0.75f;

    public void OpenDoubleCoinPopup(GiftData giftData)
    {
        if (isOpening)
            return;

        transform.localScale = Vector3.zero;
        gameObject.SetActive(true);
        backgroundBG.SetActive(true);
        isOpening = true;
        contentTxt.text = "You just received a gift. Double your reward for free?";

        // Icons and counts are filled only when GiftManager.instance exists. Otherwise the texts
        // keep their earlier values.
        if(GiftManager.instance != null)
        {
            GiftManager.instance.SetGiftIcon(null, imgGift, giftData.giftType);
            GiftManager.instance.SetGiftIcon(null, imgDoubleGift, giftData.giftType);
            txtNumGift.text = giftData.giftNumber.ToString() + "x";
            // A gift of 5 shows as "5x" and "10x".
            txtDoubleNumGift.text = (giftData.giftNumber*2) + "x";
        }
        
        transform.DOScale(1, scaleTime).SetEase(animCurve);
    }
    public void ClosePopup()
    {
        if (isClosing)
            return;
        isClosing = true;
        transform.DOScale(0, scaleTime).SetEase(Ease.InBack).OnComplete(delegate {
            // Declining clears CartController's double-reward flag so a later offer can start a
            // video.
            CartController.isWatchVideoforDoubleReward = false;
            isClosing = false;
            isOpening = false;
            backgroundBG.SetActive(false);
            gameObject.SetActive(false);
        });
    }
    public void WatchVideoForDoubleCoin()
    {
        if (isClosing)
            return;
        isClosing = true;
        transform.DOScale(0, scaleTime).SetEase(Ease.InBack).OnComplete(delegate {
            // A video is requested only if the cart controller exists, a video is available and
            // the flag is not already set. The flag is set before WatchVideo, so another request
            // is blocked until it is cleared.
            if (CartController.cartcontroller != null && VideoController.instance.isVideoAvailable() && !CartController.isWatchVideoforDoubleReward)
            {
                CartController.isWatchVideoforDoubleReward = true;
                VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.DOUBLE_REWARDED);
            }
            gameObject.SetActive(false);
            backgroundBG.SetActive(false);
            isClosing = false;
            isOpening = false;
        });
    }
}
