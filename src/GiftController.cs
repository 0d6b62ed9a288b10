/*
 * Shows and hides the booster gift popup with DOTween scale animations, and swaps between an
 * enabled and a disabled gift button. Start registers the shared instance and caches the video
 * button's colour. showAimBoosterPopup refuses to open unless play is running, and it restores
 * that colour or greys the button out depending on video availability. showOffAimBoosterPopup
 * reverses the animation and deactivates the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class GiftController : MonoBehaviour
{
	public static GiftController instance;
	public GameObject giftPopup;
	public GameObject btnEnableGiftClick;
	public GameObject btnDisableGiftClick;
	public GameObject bg;
	
	public GameObject imgBooster;
	public GameObject closeBtn;
	public GameObject btnCoin;
	public GameObject btnVideo;

	public AnimationCurve animCurve;
	private Color videoBtnColor;


	void Start()
	{
		instance = this;
		// The disabled variant can never be clicked; it is only swapped in visually by
		// DisableGitGiftBtn.
		btnDisableGiftClick.GetComponent<Button>().interactable = false;
		videoBtnColor = btnVideo.GetComponent<Image>().color;
	}

	public void DisableGitGiftBtn()
	{
		btnEnableGiftClick.SetActive(false);
		btnDisableGiftClick.SetActive(true);
	}

	public void EnableGitGiftBtn()
	{
		btnEnableGiftClick.SetActive(true);
		btnDisableGiftClick.SetActive(false);
	}

	/// <summary>
	/// Despite the name, this hides the popup. The three buttons shrink over 0.1 s, and when the
	/// video button finishes, the popup shrinks over 0.25 s. Only after that are the popup and
	/// background deactivated.
	/// </summary>
	public void showOffAimBoosterPopup () {

		closeBtn.transform.DOScale(0f, 0.1f).SetEase(Ease.InBack);
		btnCoin.transform.DOScale(0f, 0.1f).SetEase(Ease.InBack);
		btnVideo.transform.DOScale(0f, 0.1f).OnComplete(() => {
			giftPopup.transform.DOScale(0f, 0.25f).SetEase(Ease.InBack).OnComplete(() => {
				bg.SetActive(false);
				giftPopup.SetActive(false);
			});
		});
	}

	/// <summary>
	/// Returns without doing anything if the popup is already open, a gift is being collected, the
	/// game is paused, play is not running, or the board has no balls left.
	/// </summary>
	public void showAimBoosterPopup (bool autoClose) {
		if (giftPopup.activeSelf) {
			return;
		}

		if (GameManager.getInstance ().isGettingGift) {
			return;
		}

		if(GameManager.m_instance.state == GameManager.GAMESTATE.PAUSE){
			return;
		}

		if (!GameManager.getInstance ().isOnPlaying () || BubbleBoard.m_instatance.getBallCount () <= 0) {
			return;
		}

		giftPopup.SetActive(true);
		bg.SetActive(true);

		// Every part starts at scale zero so the grow animations below start from nothing.
		btnCoin.transform.localScale = Vector3.zero;
		btnVideo.transform.localScale = Vector3.zero;
		imgBooster.transform.localScale = Vector3.zero;
		closeBtn.transform.localScale = Vector3.zero;
		giftPopup.transform.localScale = Vector3.zero;

		// Greys the video button and blocks clicks when no video is available. Otherwise it puts
		// back the colour cached in Start, so a previous grey-out does not stick.
		if(!VideoController.instance.isVideoAvailableForNeedABooster()){
			btnVideo.GetComponent<Image>().color = Color.grey;
			btnVideo.GetComponent<Button>().interactable = false;
		} else {
			btnVideo.GetComponent<Image>().color = videoBtnColor;
			btnVideo.GetComponent<Button>().interactable = true;
		}

		// After the popup reaches full size, the children pop in one after another: close at 0.1
		// s, booster image at 0.2 s, coin and video together at 0.3 s.
		giftPopup.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack).OnComplete(() => {
			closeBtn.transform.DOScale(1f, 0.1f).SetEase(Ease.OutBack).SetDelay(0.1f);
			imgBooster.transform.DOScale(1f, 0.1f).SetEase(Ease.OutBack).SetDelay(0.2f);
			btnCoin.transform.DOScale(1f, 0.1f).SetEase(Ease.OutBack).SetDelay(0.3f);
			btnVideo.transform.DOScale(1f, 0.1f).SetEase(Ease.OutBack).SetDelay(0.3f);
		});
	}


}
