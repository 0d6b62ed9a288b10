/*
 * Wraps a pooled effect animation. It records its pool ID and in-use flag, can follow a hook
 * object every frame, and can release itself after a set number of frames.
 */
using UnityEngine;

public class MAnimation : MonoBehaviour
{

	public Animator anim;
	private int time;
	private int animID = -1;
	/// <summary>
	/// Frames until self-release. The default -1 never equals the counter, which is always at least
	/// 1, so without setLifeTime the effect does not release itself.
	/// </summary>
	private int lifeTime = -1;
	private bool isInUsed;
	private GameObject hook = null;
	void Start() {

	}
	public void setInUsed(bool ison) {
		isInUsed = ison;
		gameObject.SetActive(isInUsed);
		time = 0;
	}

	public void setRebind() {
		if (anim !=  null) {
			anim.Rebind();
		}
	}

	/// <summary>
	/// An object with no ID counts as free. One with a matching ID reports its own flag. One with
	/// any other ID reports true, so a search for aID skips it.
	/// </summary>
	public bool getInUsed(int aID) {
		if (animID == -1) {
			return false;
		}
		if (animID == aID) {
			return isInUsed;
		} else {
			return true;
		}
	}

	public void setID(int aID) {
		animID = aID;
	}

	public void setLifeTime (int aTime ) {
		lifeTime = aTime;
		time = 0;
	}

	public void ManualInActive() {
		setInUsed(false);
		hook = null;
	}

	public void setHook(GameObject ahook) {
		hook = ahook;
	}
	void Update() {
		time++;
		// On release the effect is detached and moved to the origin, leaving it ready for the next
		// use.
		if (time == lifeTime) {

			setInUsed(false);
			hook = null;
			gameObject.transform.parent = null;
			gameObject.transform.localPosition = Vector3.zero;
		}
		if (hook != null) {
			transform.localPosition = hook.transform.localPosition;
		}
		if(time >= 1000){
			time = 1000;
		}
	}
}
