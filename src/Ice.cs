/*
 * Puts an ice cover over a board bubble. While STATIC it follows its hook bubble. It keeps
 * whatever enemy was on that bubble in m_enemy. setOnBreakIce breaks the cover: it plays an
 * explosion, gives the kept enemy back to the bubble, and takes the bubble out of the board's ice
 * list. It then deactivates the object and frees its sprite pool slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ice : Enemy   {

	public enum ICESTATE {
		STATIC,
		DEAD,
		MOVETO,
		HITED
	}

	public ICESTATE state;
	public Enemy m_enemy;
	public GameObject effect;
	public GameObject active;

	private void Awake() {
        transform.localScale = new Vector3(GameManager.BUBBLE_SCALE, GameManager.BUBBLE_SCALE, 1);
		STEP = 1f;
		stepx = 0.08f;
		stepy = 0f;
		m_angle = 0f;
		dir = new Vector2(0.01f, 0f);
		setType(ENEMYTYPE.ICE);
	}

	private void OnEnable() {
		active.SetActive(true);
		// The active object shows for 1.5 s each time the ice is enabled.
		LeanTween.delayedCall(1.5f, ()=>{
			active.SetActive(false);
		});
	}

	/// <summary>
	/// Keeps the enemy that was underneath and hides it if it is a TopStar, so it stays out of
	/// sight while covered.
	/// </summary>
	public override void setEnemy (Enemy aenemy) {
		m_enemy = aenemy;
		if (m_enemy!= null && m_enemy.isTopStar) {
			((TopStar) m_enemy).setVisible(false);
		}
	}
	public void setEnemyUnder()
	{
		// Passes this ice to the enemy currently on the hook bubble; the hook must be set first.
		hook.getEnemy().setEnemy(this);
	}     
	
	public void setHook(Bubble abubble) {
		hook = abubble;
		hookPos = hook.transform.localPosition;
		x = hookPos.x;  
		y = hookPos.y;
		m_position = hookPos;
	}



	public bool isOnDead() {
		return (state == ICESTATE.DEAD);
	}

	public void doRotate(float angle){
		transform.RotateAround(Vector3.zero, Util.getInstance ().getNormal1 (), angle);
	}

	public override void onLavaHit(List<Bubble> lst){
		
	}


	/// <summary>
	/// Does nothing unless a hook is set. Carnivorous leaf and root bubbles keep their modifier;
	/// all other bubbles get -1.
	/// </summary>
	public void setOnBreakIce() {
		time = 0;
		if (hook != null) {
			if (!hook.isCarnivousLeaf() && !hook.isCarnivousRoot()) {
				hook.modifier = -1;

			}

			state = ICESTATE.DEAD;
			AudioClipManager.instance._destroycloud();


			// The explosion gets a 50-frame lifetime, so MAnimation releases it by itself. It is
			// parented to the ice's parent rather than to the ice, so it keeps playing after this
			// object is deactivated below.
			GameObject anim = BubbleBoard.getInstance().getAnimationByID(2);
			anim.SetActive(true); //bubble exploded
			MAnimation animComp = anim.GetComponent<MAnimation>();
			animComp.setInUsed (true);
			animComp.setRebind ();
			animComp.setLifeTime(50);
			anim.transform.parent = transform.parent;
			anim.transform.localPosition = transform.localPosition;

			// Gives the covered enemy back to the bubble, or clears it when there was none.
			if (m_enemy != null) {
				hook.setEnemyNoDummy(m_enemy);
			} else {
				hook.setEnemyNoDummy(null);
			}
			BubbleBoard.getInstance().RemoveIceBubble(hook);
			
			gameObject.SetActive(false);
			// Frees the pool slot so MSprite.getInUsed no longer reports this sprite as taken.
			MSprite sprite = gameObject.GetComponent<MSprite> ();
			if (sprite != null) {
				sprite.setInUsed (false);
			}
		}
	}

	void Update() {
		time++;
		switch(state) {
			case ICESTATE.STATIC:
			if (hook != null) {
				float hookX = hook.transform.localPosition.x;
				float hookY = hook.transform.localPosition.y;
				m_position.Set(hookX, hookY, 0);
				transform.localPosition = m_position;
			}

			break;
			case ICESTATE.DEAD:
			break;
			case ICESTATE.HITED:
			break;
		}
	}
}
