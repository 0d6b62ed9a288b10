/*
 * Drives a help overlay on a frame counter. The first frame is shown and faded out, then the
 * second frame appears, and after that a tap opens a watch dialog. Start registers the instance
 * that getInstance returns. reset restores the starting layout and restarts the counter.
 * TapToPlay, YesBtn, showClaimReward and NoBtn move the overlay toward closing, and each closing
 * path ends by telling GameManager that help is off. setType fills in the reward title on the
 * congratulation panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpClip : MonoBehaviour
{
	public GameObject bg;
	public GameObject[] frames;
	public GameObject watchDialog;
	public GameObject giftbox;
	public GameObject giftCongrat;

	public GameObject avatar;
	public GameObject frame;
	public GameObject name;

	public Text giftname;

	/// <summary>
	/// Frame counter read by Update and TapToPlay; reset and TapToPlay set it back to 0.
	/// </summary>
	private int time;
	public bool isOkToTap = true;
	public static HelpClip m_instance = null;
	
	public static HelpClip getInstance ()
	{
		if (m_instance == null) {
			m_instance = new HelpClip ();
		}
		return m_instance;
	}

	// Use this for initialization
	void Start ()
	{
		m_instance = this;
	}
	
	// Update is called once per frame
	void Update ()
	{
		time++;
		// frames[0] shows for frames 1 to 139 and frames[1] from frame 151 on, so for frames 140
		// to 150 neither is shown.
		frames [0].SetActive (time < 140);
		frames [1].SetActive (time > 150);
		if (time == 120) {
			// At frame 120 the first frame starts a 0.5 s fade to transparent, before it is hidden
			// at frame 140.
			LeanTween.alpha(frames[0].gameObject, 0f, 0.5f );
		}
		// Clamping keeps the counter from growing without bound once the timeline is over.
		if (time > 1000) {
			time = 1000;
		}

	}



	public void reset ()
	{
		avatar.SetActive(true);
		name.SetActive(true);
		frames [0].SetActive (false);
		frames [1].SetActive (false);
		watchDialog.SetActive (false);
		giftbox.SetActive (false);
		giftCongrat.SetActive (false);
		frame.SetActive(true);
		time = 0;
	}

	public void showOff ()
	{
		avatar.SetActive(false);
		name.SetActive(false);
		frame.SetActive(false);
	}

	public void TapToPlay ()
	{
		// Taps count only after frame 150, while the dialog is hidden and isOkToTap is true.
		// Setting time to 0 restarts the frame timeline in Update.
		if (time > 150 && !watchDialog.activeSelf && isOkToTap) {
			time = 0;
			isOkToTap = false;
			watchDialog.SetActive (true);
			// The dialog pops to 1.2 times its size on both axes over 0.5 s, then settles back to
			// 1 over another 0.5 s.
			LeanTween.scaleX(watchDialog, 1.2f, 0.5f).setEaseInOutBack().setEaseInBounce().setOnComplete(()=>{
				LeanTween.scaleX(watchDialog, 1f, 0.5f);
			});
			LeanTween.scaleY(watchDialog, 1.2f, 0.5f).setEaseInOutBack().setOnComplete(()=>{
				LeanTween.scaleY(watchDialog, 1f, 0.5f);
			});

			showOff();
		}
	}
	public void YesBtn ()
	{
		avatar.SetActive(false);
		name.SetActive(false);
		frame.SetActive(false);
		watchDialog.SetActive (false);
		giftbox.SetActive (false);
		giftCongrat.SetActive (false);
		bg.SetActive(false);
		// The visible parts go at once, but the object stays active for 10 s before it deactivates
		// and GameManager is told help is off.
		LeanTween.delayedCall(10f, ()=>{
			gameObject.SetActive(false);
			GameManager.m_instance.setHelpOnOff (false);
		});
	}

	public void showClaimReward()
	{
		avatar.SetActive(false);
		name.SetActive(false);
		frame.SetActive(false);
		watchDialog.SetActive (false);
		giftbox.SetActive (false);
		giftCongrat.SetActive (false);
		bg.SetActive(false);
		LeanTween.delayedCall(10f, ()=>{
			gameObject.SetActive(false);
			GameManager.m_instance.setHelpOnOff (false);
		});
	}

	/// <summary>
	/// Closes immediately, with no delay.
	/// </summary>
	public void NoBtn ()
	{
		watchDialog.SetActive (false);
		gameObject.SetActive(false);
		GameManager.m_instance.setHelpOnOff (false);

		
	}
	/// <summary>
	/// Shows the congratulation panel and picks a display title for the reward. For a type not
	/// listed here, giftname keeps its previous text.
	/// </summary>
	public void setType(BonusGift.RewardType atype)
	{
		
			giftCongrat.SetActive (true);
			if (atype == BonusGift.RewardType.AIMLIME) {
				giftname.text = "\"Super Aimline\"";
			} else if (atype == BonusGift.RewardType.EXTRA10) {
				giftname.text = "\"10 Extra\"";
			} else if (atype == BonusGift.RewardType.LAVA) {
				giftname.text = "\"Lava Bubble\"";
			} else if (atype == BonusGift.RewardType.RAINBOW) {
				giftname.text = "\"Rainbow Booster\"";
			} else if (atype == BonusGift.RewardType.FIREBALL) {
				giftname.text = "\"Fire Booster\"";
			}else if (atype == BonusGift.RewardType.FAIRY) {
				giftname.text = "\"Fairy\"";
			} 
			
			
		
	}

}
