/*
 * Slides the chapter list in from the right and back out with DOTween while fading the backdrop.
 * The 15 chapter buttons are built from the prefab on the first open and only re-initialised after
 * that, and the list scrolls to GlobalData.currentMap. isOpening and isClosing make open and close
 * ignore calls while either slide runs.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;


public class ChapterSelectionController : MonoBehaviour {

	public RectTransform chapterContaiter;
	public ScrollRect listItems;
	public Transform gridLayout;
	public Image background;
	public Ease easeType;
	public GameObject chapterPrefab;
	public Sprite[] chapterIcons;
	[HideInInspector]
	public bool isOpening;
	[HideInInspector]
	public bool isClosing;
	public float openPopupTime = 0.75f;

	List<ChapterItemUI> chapterItems = new List<ChapterItemUI>();

	public void OpenChapterSelection() {
		if (isOpening || isClosing) {
			return;
		}
		InitChapters ();
		isOpening = true;
		gameObject.SetActive(true);
		chapterContaiter.anchoredPosition = new Vector2 (120, 0);
		// currentMap indexes chapterItems directly, so it has to be within 0-14.
		SnapTo (chapterItems [GlobalData.currentMap].GetComponent<RectTransform> ());
		background.DOFade (0.65f, openPopupTime * 0.75f).SetEase (easeType);
		chapterContaiter.DOAnchorPosX (0, openPopupTime, false).SetEase (easeType).OnComplete(()=>{
			isOpening = false;
		});
	}

	public void CloseChapterSelection() {
		if (isOpening || isClosing)
			return;
		isClosing = true;
		background.DOFade (0, openPopupTime * 0.75f).SetEase (easeType);
		chapterContaiter.DOAnchorPosX (120, openPopupTime, false).SetEase (easeType).OnComplete(()=>{
			isClosing = false;
			gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Zero-duration tweens hide the panel right away once a chapter is picked; this resets
	/// isClosing but not isOpening.
	/// </summary>
	public void CloseChapterImmediately(){
		background.DOFade (0, 0);
		chapterContaiter.DOAnchorPosX (120, 0, false).OnComplete(()=>{
			isClosing = false;
			gameObject.SetActive(false);
		});
	}
	void InitChapters() {
		bool isFirstOpen = true;
		if (chapterItems.Count > 0) {
			isFirstOpen = false;
		}
		// The count is fixed at 15, and 15 × 20 gives the 300-level cap used by ChapterItemUI.
		for (int i = 0; i < 15; i++) {
			if (isFirstOpen) {
				ChapterItemUI tmp = Instantiate (chapterPrefab).GetComponent<ChapterItemUI>();
				tmp.transform.SetParent (gridLayout);
				tmp.transform.localScale = Vector3.one;
				chapterItems.Add (tmp);
			}
			chapterItems [i].InitUI (i);
		}
	}

	/// <summary>
	/// Forces a layout pass so target's position is current, then sets content's anchored position
	/// to the offset between content and target in the ScrollRect's local space, which brings
	/// target into view.
	/// </summary>
	public void SnapTo(RectTransform target) {
		Canvas.ForceUpdateCanvases();
		
		listItems.content.anchoredPosition =
			(Vector2)listItems.transform.InverseTransformPoint(listItems.content.position)
				- (Vector2)listItems.transform.InverseTransformPoint(target.position);
	}
}
