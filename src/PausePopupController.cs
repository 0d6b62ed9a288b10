/*
 * Pauses play and scales the pause popup in. On close it scales the popup out and resumes play,
 * but only while the game is still in the PAUSE state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PausePopupController : MonoBehaviour {
	public static PausePopupController instance;
	public GameObject popup;
	public void showPopup() {
		try {
			GameManager.m_instance.state = GameManager.GAMESTATE.PAUSE;
			popup.transform.localScale = Vector3.zero;
			gameObject.SetActive (true);
			popup.transform.DOScale (Vector3.one, 0.4f).SetEase (Ease.OutBack);
		}
		catch (System.Exception ex) {
			Debug.LogException (ex);
		}
	}
	
	public void closePopup() {
		if(GameManager.m_instance.state == GameManager.GAMESTATE.PAUSE){
			popup.transform.DOScale (Vector3.zero, 0.4f).SetEase (Ease.InBack).OnComplete (() => {
				gameObject.SetActive (false);
				GameManager.m_instance.setOnPlaying();
			});
		}
	}

	// Use this for initialization
	void Start () {
			// instance stays null until this object's Start has run.
			instance = this;
	}
}
