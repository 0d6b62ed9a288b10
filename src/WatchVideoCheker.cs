/*
 * Greys out and disables the rewarded-video button on this object when there is no internet
 * connection or no video for its purpose. The check runs once at Start, so later changes in
 * availability are not picked up.
 */
using UnityEngine;
using UnityEngine.UI;

public class WatchVideoCheker : MonoBehaviour
{
    public enum VIDEO_FOR {
        ADD_COIN,
        ADD_BUBBLE,
        NEED_ABOOSTER
    }

    public VIDEO_FOR video_for;

    private Image img;
    // Start is called before the first frame update
    void Start()
    {
        // The Image and the Button must both be on the same GameObject as this component.
        img = GetComponent<Image>();
        if (!PelneVia.pelneVia.IsInternetConnection()) {
            img.color = Color.grey;
            GetComponent<Button>().interactable = false;
            return;
        }
        if (video_for == VIDEO_FOR.ADD_COIN) {
            if (!VideoController.instance.isVideoAvailableForAddCoin()) {
                GetComponent<Button>().interactable = false;
                img.color = Color.grey;
            } else {
                GetComponent<Button>().interactable = true;
            }
        } else if (video_for == VIDEO_FOR.ADD_BUBBLE){

            // ADD_BUBBLE buttons are always disabled, whatever VideoController reports.
            GetComponent<Button>().interactable = false;
            img.color = Color.grey;
        } else if (video_for == VIDEO_FOR.NEED_ABOOSTER) {
            if (!VideoController.instance.isVideoAvailableForNeedABooster()) {
                GetComponent<Button>().interactable = false;
                img.color = Color.grey;
            } else {
                GetComponent<Button>().interactable = true;
            }
        }
    }
}
