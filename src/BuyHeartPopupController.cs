/*
 * Opens and closes the heart popup with scale tweens and picks which of two items to show from
 * GetExpandHeart. isOpening blocks another open until ClosePopup's tween completes and clears both
 * flags.
 */
using UnityEngine;

using DG.Tweening;

public class BuyHeartPopupController : MonoBehaviour {
	public AnimationCurve animCurve;
	public GameObject backgroundBG;
	public GameObject expandHeartItem;
	public GameObject maxHeartItem;
	public float scaleTime = 0.75f;

	bool isOpening;
	bool isClosing;

	public void OpenBuyHeartPopup() {
		if(isOpening) {
			return;
		}
        if(PelneVia.pelneVia != null) {
            PelneVia.pelneVia.SendEvent("Life_Open_More_Heart_Full", "Social", "Click");
        }

        gameObject.transform.localScale = Vector3.zero;
		gameObject.SetActive(true);
		backgroundBG.SetActive(true);
		isOpening = true;

		// When GetExpandHeart is true the max-heart item is shown in place of the expand offer.
		if(PelneVia.pelneVia.GetExpandHeart()) {
			expandHeartItem.SetActive(false);
			maxHeartItem.SetActive(true);
		} else {
			expandHeartItem.SetActive(true);
			maxHeartItem.SetActive(false);
		}

		gameObject.transform.DOScale(1, scaleTime).SetEase(animCurve);
	}

	public void ClosePopup() {
		if(isClosing)
			return;
		isClosing = true;
		// Both flags are cleared only in OnComplete, so the popup can't be reopened while it is
		// still shrinking.
		gameObject.transform.DOScale (0, scaleTime).SetEase (Ease.InBack).OnComplete (() => {
			isClosing = false;
			isOpening = false;
			backgroundBG.SetActive(false);
			gameObject.SetActive (false);
		});
	}
}
