/*
 * Runs a ghost enemy that sits on a board bubble and later flies off on a fixed frame-counted
 * timeline. While STATIC it copies its hook bubble's position every frame, so setHook must run
 * before the first Update. setOnFly switches to FLY, restarts the frame counter and raises
 * GameManager.NumOfDropBubble; Update then plays the eye, cloud and explosion effects, drifts and
 * spins the avatar, and after frame 360 lowers the counter again and goes DEAD. On the next frame
 * DEAD deactivates the object.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Ghosh : Enemy   {
	
	public enum GHOSHSTATE {
		FLY,
		STATIC,
		DEAD
	}
	
	public GHOSHSTATE state = GHOSHSTATE.STATIC;
	public ParticleSystem cloudSmoke;
	private Animator ghoshAnimator;

	private void Awake() {
		avatar = gameObject.transform.Find("Avatar").gameObject;
		STEP = 0.5f;
		stepx = 0.08f;
		stepy = 0f;
		m_angle = 0f;
		dir = new Vector2(0.03f, 0f);
		setType(ENEMYTYPE.GHOSH);
		ghoshAnimator = avatar.GetComponent<Animator>();
	}
	
	/// <summary>
	/// Stores the bubble and its local position; hookPos is also the pivot doRotate spins around.
	/// </summary>
	public void setHook(Bubble abubble) {
		hook = abubble;
		hookPos = hook.transform.localPosition;
		x = hookPos.x;  
		y = hookPos.y;
	}

	public void playOpenEyes() {
		ghoshAnimator.Rebind();
		ghoshAnimator.Play("GhoshOpenEyes");
	}

	public void playCloseEyes() {
		ghoshAnimator.Rebind();
		ghoshAnimator.Play("GhoshCloseEyes");
	}

	public override void setEnemy(Enemy en) {
		
	}

	public void doRotate(float angle){
		transform.RotateAround(hookPos, Util.getInstance ().getNormal1 (), angle);
	}

	public override void onLavaHit(List<Bubble> lst){

	}

	/// <summary>
	/// x and y restart at 0 because they become the avatar's offset inside this object during
	/// flight. The NumOfDropBubble increment here is undone when the timeline ends.
	/// </summary>
	public void setOnFly() {
		AudioClipManager.instance._Magic_Ghost();
		GameManager.getInstance().NumOfDropBubble++;
		hook.doSetBroken(false);
		state = GHOSHSTATE.FLY;
		time = 0;
		x = 0f;
		y = 0f;
		BubbleBoard.getInstance().IncreaseTargetCount();
	}

	private void Update() {
		// time counts Update calls, so every step below is measured in frames, not seconds.
		time++;
		switch(state) {
		case GHOSHSTATE.STATIC:
			transform.localPosition = hook.transform.localPosition;
			break;
		case GHOSHSTATE.FLY:
			if (time == 1) {
				playOpenEyes();
			}

			if (time == 30) {
				// At frame 30, pool animation 5 is attached as a child at this object's origin, so
				// it moves with the ghost.
				GameObject anim = BubbleBoard.getInstance().getAnimationByID(5);
				anim.SetActive(true);
				MAnimation man = anim.GetComponent<MAnimation>();
				man.setInUsed(true);
				man.setRebind();
				anim.transform.parent = transform;
				anim.transform.localPosition = Vector3.zero;
			}

			if (time == 90) {
				AudioClipManager.instance._destroycloud();
				
				GameObject anim = BubbleBoard.getInstance().getAnimationByID(2);
				anim.SetActive(true); //bubble exploded
				MAnimation man = anim.GetComponent<MAnimation>();
				man.setInUsed(true);
				man.setRebind();
				anim.transform.parent = transform;
				anim.transform.localPosition = Vector3.zero;
			}
			if (time == 95) {
				cloudSmoke.Play();
			}
			// From frame 101 the avatar drifts STEP*dir per frame, 0.5*0.03 = 0.015 along x. It
			// also turns 2 degrees per frame through frame 329, 229 frames or 458 degrees in all.
			if (time > 100) {
				x += STEP * dir.x;
				y += STEP * dir.y;
				avatar.transform.localPosition = new Vector3(x, y, z);
				if (time < 330) {
					m_angle += 2f;
					doRotate(2f);
				}
			}
			// The decrement matches the increment in setOnFly; DEAD then hides the object on the
			// next frame.
			if (time > 360) {
				state = GHOSHSTATE.DEAD;
				GameManager.getInstance().NumOfDropBubble--;

			}
			break;
		case GHOSHSTATE.DEAD:
			gameObject.SetActive(false);
			break;
		}
		
	}

}
