/*
 * Shows a per-level hint popup. On listed levels, showtutorial turns on a shared backdrop from
 * StateController, scales PopupTutorial in from zero, and fills it with a localized I2 term and a
 * sprite loaded from Resources. On any other level it scales the popup out instead.
 * scaleShowTransform and scaleHideTransform run the DOTween animation and switch the object's
 * active flag, while Play is the dismiss path that also turns the backdrop off. Other scripts
 * reach the instance through the static m_tutorial set in Awake, and removeTutor tears the popup
 * down for good.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialController : MonoBehaviour {

	/// <summary>
	/// Awake sets this, so it holds the most recently awakened instance and stays null until one
	/// has awakened.
	/// </summary>
	public static TutorialController m_tutorial = null;

	public GameObject PopupTutorial;
	public Text text_tutorial;
	public Image Image_tutorial;
	public Image Frame_tutorial;
	public GameObject Frametutorial;

	/// <summary>
	/// These are I2 Localization term names, passed unchanged to ScriptLocalization.Get when the
	/// popup is shown. Their spelling and capitals differ from level to level, so each one must
	/// match the term exactly as it is stored.
	/// </summary>
	private const string HELP_LV1 = "help_lv_1";
	private const string HELP_LV2 = "help_lv_2";
	private const string HELP_LV3 = "help_lv_3";
	private const string HELP_LV4 = "Help_lv_4";
	private const string HELP_LV5 = "help_lv_5";
	private const string HELP_LV6 = "Help_lv_6";
	private const string HELP_LV7 = "help_lv_7";
	private const string HELP_LV8 = "Help_lv_8";
	private const string HELP_LV9 = "Help_lv_9";
	private const string HELP_LV11 = "Help_lv_11";
	private const string HELP_LV13 = "Help_lv_13";
	private const string HELP_LV15 = "Help_lv_15";
	private const string HELP_LV17 = "Help_lv_17";
	private const string HELP_LV20 = "Super_aim";
	private const string HELP_LV21 = "Help_lv_21";
	private const string HELP_LV21_2 = "";
	private const string HELP_LV26 = "Help_lv_26";
	private const string HELP_LV41 = "Help_lv_41";
	private const string HELP_LV56 = "Help_lv_56";
	private const string HELP_LV63 = "Help_lv_63";
	private const string HELP_LV71 = "Help_lv_71";
	private const string HELP_LV91 = "Help_lv_91";
	private const string HELP_LV111 = "Help_lv_111";
	private const string HELP_LV131 = "Help_lv_131";

	/// <summary>
	/// These are sprite names inside a Resources folder called Tutorial. They count 0 to 22 in
	/// showtutorial's level order and are not level numbers: level 20 loads "Tutorial/13" and level
	/// 131 loads "Tutorial/22". Putting a new level between two others means shifting the later
	/// numbers and renaming the matching sprite files.
	/// </summary>
	private const int iHelp_lv1 = 0;
	private const int iHelp_lv2 = 1;
	private const int iHelp_lv3 = 2;
	private const int iHelp_lv4 = 3;
	private const int iHelp_lv5 = 4;
	private const int iHelp_lv6 = 5;
	private const int iHelp_lv7 = 6;
	private const int iHelp_lv8 = 7;
	private const int iHelp_lv9 = 8;
	private const int iHelp_lv11 = 9;
	private const int iHelp_lv13 = 10;
	private const int iHelp_lv15 = 11;
	private const int iHelp_lv17 = 12;
	private const int iHelp_lv20 = 13;
	private const int iHelp_lv21 = 14;
	private const int iHelp_lv26 = 15;
	private const int iHelp_lv41 = 16;
	private const int iHelp_lv56 = 17;
	private const int iHelp_lv63 = 18;
	private const int iHelp_lv71 = 19;
	private const int iHelp_lv91 = 20;
	private const int iHelp_lv111 = 21;
	private const int iHelp_lv131 = 22;

		/// <summary>
		/// Registers the static handle during Awake, which runs before Start on objects active at
		/// scene load, so their Start can already use m_tutorial.
		/// </summary>
		void Awake(){
			 m_tutorial = this;
		}

		/// <summary>
		/// Reads the current level and picks exactly one branch. Each tutorial branch turns on the
		/// backdrop, starts the popup's grow tween, then sets the text and sprite. All of this
		/// happens in the same call, so the first frame of the tween already shows the new content.
		/// </summary>
		public void showtutorial(){

			// Full-size target scale for the show tween, shared by every branch.
			Vector3 scale = new Vector3 (1, 1, 1);
			if (GlobalData.GetCurrentLevel () == 1) {
				StateController.state.popupBackEnd.SetActive (true);

				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV1);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv1);

			} else if (GlobalData.GetCurrentLevel () == 2) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV2);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv2);

			} else if (GlobalData.GetCurrentLevel () == 3) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV3);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv3);

			} else if (GlobalData.GetCurrentLevel () == 4) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV4);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv4);

			} else if (GlobalData.GetCurrentLevel () == 5) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				// Level 5 is the only branch that hides Frametutorial, and nothing in this class
				// turns it back on.
				Frametutorial.SetActive (false);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV5);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv5);
			} else if (GlobalData.GetCurrentLevel () == 6) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV6);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv6);

			} else	if (GlobalData.GetCurrentLevel () == 7) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV7);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv7);
			} else	if (GlobalData.GetCurrentLevel () == 8) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV8);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv8);
			} else	if (GlobalData.GetCurrentLevel () == 9) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV9);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv9);

			} else	if (GlobalData.GetCurrentLevel () == 11) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV11);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv11);

			} else	if (GlobalData.GetCurrentLevel () == 13) {
				// Level 13 turns the popup on directly with no tween, so it appears at whatever
				// scale its transform already has. For example, after an earlier Play it is still
				// at zero.
				PopupTutorial.SetActive(true);
				StateController.state.popupBackEnd.SetActive (true);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV13);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv13);

			} else	if (GlobalData.GetCurrentLevel () == 15) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV15);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv15);
			} else	if (GlobalData.GetCurrentLevel () == 17) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV17);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv17);
			} else	if (GlobalData.GetCurrentLevel () == 20) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV20);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv20);
			} else	if (GlobalData.GetCurrentLevel () == 21) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV21);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv21);

		}
			else	if (GlobalData.GetCurrentLevel () == 26) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV26);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv26);
			} else	if (GlobalData.GetCurrentLevel () == 41) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV41);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv41);
			} else	if (GlobalData.GetCurrentLevel () == 56) {
				StateController.state.popupBackEnd.SetActive (true);
				scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
				text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV56);
				Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv56);
		} else	if (GlobalData.GetCurrentLevel () == 63) {
			StateController.state.popupBackEnd.SetActive (true);
			scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
			text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV63);
			Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv63);
		} else	if (GlobalData.GetCurrentLevel () == 70+1) {
			StateController.state.popupBackEnd.SetActive (true);
			scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
			text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV71);
			Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv71);
		} else	if (GlobalData.GetCurrentLevel () == 90+1) {
			StateController.state.popupBackEnd.SetActive (true);
			scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
			text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV91);
			Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv91);
		}else	if (GlobalData.GetCurrentLevel () == 110+1) {
			StateController.state.popupBackEnd.SetActive (true);
			scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
			text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV111);
			Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv111);
		} else	if (GlobalData.GetCurrentLevel () == 130+1) {
			StateController.state.popupBackEnd.SetActive (true);
			scaleShowTransform (PopupTutorial, Vector3.zero, scale, Ease.OutBack);
			text_tutorial.text = I2.Loc.ScriptLocalization.Get (HELP_LV131);
			Image_tutorial.sprite = Resources.Load<Sprite> ("Tutorial/" + iHelp_lv131);
		}else{
				// Any level without a hint shrinks the popup from its current scale to zero and
				// deactivates it when done. The backdrop is left as it is, so this path does not
				// turn off a backdrop shown earlier.
				scaleHideTransform(PopupTutorial,PopupTutorial.transform.localScale,Vector3.zero,Ease.InBack);
			}

		}
		/// <summary>
		/// Sets the start scale before activating, so an inactive object never shows a frame at its
		/// old size, then tweens to scaleTo over 0.5 seconds. Unity's == treats destroyed objects
		/// as null, so a destroyed target is skipped rather than throwing.
		/// </summary>
		public void scaleShowTransform(GameObject obj, Vector3 scaleFrom, Vector3 scaleTo,Ease easeType)
		{

			if (obj == null || obj.transform == null)
				return;
			obj.transform.localScale = scaleFrom;
			if (!obj.activeSelf)
			{
				obj.SetActive(true);
			}

			obj.transform.DOScale(scaleTo, 0.5f).SetEase(easeType);
		}
		/// <summary>
		/// Tweens from scaleFrom to scaleTo over 0.5 seconds and deactivates the object only in
		/// OnComplete, so it stays visible while it shrinks. The activeSelf check skips SetActive
		/// when the object has already been hidden.
		/// </summary>
		public void scaleHideTransform(GameObject obj, Vector3 scaleFrom, Vector3 scaleTo,Ease easeType)
		{
			if (obj == null || obj.transform == null)
				return;
			obj.transform.localScale = scaleFrom;

			obj.transform.DOScale(scaleTo, 0.5f).SetEase(easeType).OnComplete(() =>
				{
					if (obj.activeSelf)
					{
						obj.SetActive(false);

					}


				});
		}
		/// <summary>
		/// Dismiss handler: plays the click sound, then shrinks the popup in 0.4 seconds, a little
		/// faster than the 0.5-second show. The popup and backdrop are switched off only in
		/// OnComplete, so the backdrop stays on until the shrink ends. The scale is left at zero,
		/// and the tweened show branches start again from zero.
		/// </summary>
		public void Play(){
		AudioClipManager.instance._clickgeneric ();
		PopupTutorial.transform.DOScale (new Vector3(0,0,0), 0.4f).SetEase(Ease.InBack).OnComplete(() => {

			PopupTutorial.SetActive(false);
			StateController.state.popupBackEnd.SetActive (false);
		});

		}
	/// <summary>
	/// Destroys the hint Image component, the frame GameObject, the frame Image component, the
	/// popup GameObject together with its children, and finally this component. Unity carries these
	/// out at the end of the frame, so code that runs later in the same frame still sees them.
	/// </summary>
	public void removeTutor(){
		Destroy (Image_tutorial);
		Destroy (Frametutorial);
		Destroy (Frame_tutorial);
		Destroy (PopupTutorial);
		Destroy (this);
	}
}
