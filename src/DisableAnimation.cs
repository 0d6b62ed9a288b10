/*
 * Small parameterless callbacks that turn off this object's Animator, destroy the object after 0.1
 * seconds, or deactivate it or its parent; ActiveObject2 first turns on entry 8 of GameManager's
 * FlashLight array.
 */
using UnityEngine;

public class DisableAnimation : MonoBehaviour {
	private Animator animator;
	private float PosX1;
	private float PosY1;
	private float PosX2;
	private float PosY2;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator> ();
	}
	
	void DisableAnimator()
	{
		if (animator != null) {
			animator.enabled = false;
		}
	}

	void DestroyBubble()
	{
		Destroy(this.gameObject, 0.1f);
	}

	void ActiveObject(){
		this.gameObject.SetActive (false);
	}
	void ActiveObject1(){
		transform.parent.gameObject.SetActive (false);
	}
	void ActiveObject2(){
		GameManager.getInstance().FlashLight[8].SetActive (true);
		this.gameObject.SetActive (false);
	}
}
