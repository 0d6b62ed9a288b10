/*
 * Pops up a claim dialog showing the coin amount; on close it shrinks the dialog and credits the
 * coins through PelneVia.AddCoin. With coinEffectTarget set, a coin effect flies from the world
 * origin to the target, the target pulses, and the coins are added when the flight lands; without
 * a target they are added right after the shrink.
 */
using UnityEngine;

using DG.Tweening;
using UnityEngine.UI;

public class ClaimCoinPopupController : MonoBehaviour {
	public Text coinNumberTxt;
	public AnimationCurve animCurve;
	public GameObject coinEffect;
	public Transform coinEffectTarget;
	public GameObject backgroundBG;
	public float scaleTime = 0.75f;

	int currentCoinNumber;
	bool isOpening;
	bool isClosing;

	public void OpenClaimCoinPopup(int coinNum) {
		if(isOpening) {
			return;
		}

		gameObject.transform.localScale = Vector3.zero;
		gameObject.SetActive(true);
		backgroundBG.SetActive(true);
		isOpening = true;

		currentCoinNumber = coinNum;
		coinNumberTxt.text = "x" + coinNum.ToString();

		gameObject.transform.DOScale(1, scaleTime).SetEase(animCurve);
	}

	public void ClosePopup() {
		if(isClosing)
			return;
		isClosing = true;
		gameObject.transform.DOScale (0, scaleTime).SetEase (Ease.InBack).OnComplete (() => {
			if(coinEffectTarget != null) {
                
				coinEffect.transform.position = Vector3.zero;
                coinEffect.SetActive(true);
				coinEffect.transform.DOMove(coinEffectTarget.position, 1.0f).OnComplete(()=> {
                    coinEffect.SetActive(false);
					// A two-loop yoyo scales to 1.5 and back once, and only after that is
					// LevelSelectController's claimingCoin cleared.
					coinEffectTarget.DOScale(1.5f, 0.15f).SetLoops(2, LoopType.Yoyo).OnComplete(()=> {
						if(LevelSelectController._instance != null) {
							LevelSelectController._instance.claimingCoin = false;
						}
					});
					PelneVia.pelneVia.AddCoin(currentCoinNumber);
				});
			} else {
				PelneVia.pelneVia.AddCoin(currentCoinNumber);
			}
			// The flags reset as soon as the shrink ends, so the popup can reopen while the coin
			// effect is still flying.
			isClosing = false;
			isOpening = false;
			backgroundBG.SetActive(false);
			gameObject.SetActive (false);
		});
	}


}
