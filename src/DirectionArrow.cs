/*
 * Draws an aiming guide as a chain of Dot children that travel outward from this object and loop.
 * doAddDot needs the PrefabManager from setPrefabManager, so that must be set before doInit or
 * setLongLine spawn dots, which are staggered by DTIME frames. setDirectionTo and checkDirectionTo
 * aim the dots, and checkVisible cuts the chain where it first reaches the bubble map. The static
 * dottime and hiddentime are read by every Dot's Update, so they set the loop length and how far
 * along each loop a dot stays shown for all dots at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class DirectionArrow : MonoBehaviour {
	private List<Dot> dots = new List<Dot>();
	private Vector3 dir = new Vector3 (0, 0.08f, 0);
	private Vector3 lastpos = new Vector3 (0, -100, 0);
	private float SPEED = 1.0f;
	private int MAXDOT = 20;
	private int DTIME = 20;
	public static int dottime = 400;
	public static int hiddentime = 600;
	private int color = 1;
	private PrefabManager m_prefabManager;
	private int EXTRA = 0;
	private AMap m_map = null;
	private float bound;
	public static DirectionArrow m_instance = null;

	public DirectionArrow() {
	}

	// Use this for initialization
	void Start () {
		m_instance = this;
	}

	public static DirectionArrow getInstance()
	{
		if (m_instance == null) {
			m_instance = FindObjectOfType<DirectionArrow>();
		}
		return m_instance;
	}

	public void doInit()
	{
		color = 2;
		// This is the same wall limit Dot bounces at, so the cut-off search in setDirection
		// matches where dots reach the wall.
		bound = Mathf.Abs (GameManager.RIGHTWALL) - Mathf.Abs (GameManager.BUBBLE_RADIUS / 2.0f) + 0.001f;
		for (int i = 0; i < 20; i++) {
			doAddDot (i*DTIME);
		}
		m_instance = this;
		MAXDOT = dots.Count;
		// With 20 dots and DTIME 20, each dot loops every 400 frames, and a hiddentime of 401
		// shows the whole loop.
		dottime = MAXDOT * DTIME;
		hiddentime = dottime + 1;
	}

	public void setPrefabManager(PrefabManager prefabM)
	{
		m_prefabManager = prefabM;
	}

	public void setColor(int acolor)
	{	
		color = acolor;
		for (int i = 0; i <dots.Count; i++) {
			Dot dot = dots [i];
			dot.setColor (acolor);
		}
	}

	public void setLongLine()
	{
		// A nonzero EXTRA makes setDirection show the full chain instead of stopping at the first
		// wall.
		EXTRA = MAXDOT;
		for (int i = 0; i <dots.Count; i++) {
			Dot dot = dots [i];
			dot.gameObject.SetActive (false);
			GameObject.Destroy (dot.gameObject);
		}
		dots.Clear ();

		for (int i = 0; i < 80; i++) {
			doAddDot (i*DTIME);
		}
		MAXDOT = dots.Count;
		dottime = MAXDOT * DTIME;
		hiddentime = dottime + 1;
	}

	public void setHiddenTime(int amax)
	{
		// The value is clamped to the dot count; for example, amax 7 gives hiddentime 140, so each
		// dot is hidden once it has travelled for 140 frames.
		int dmax = amax > MAXDOT ? MAXDOT : amax;
		hiddentime = dmax * DTIME;
	}

	private void doAddDot(int aTime)
	{
		float px = aTime * SPEED * dir.x;
		float py = aTime * SPEED * dir.y;
		GameObject adot = m_prefabManager.getDotPrefab ();
		adot.transform.parent = transform;
		adot.transform.localScale = new Vector3 (0.3f, 0.3f, 0.5f);
		adot.AddComponent<Dot> ();
		Dot dot = adot.GetComponent<Dot> ();
		dot.setColor (color);
		dot.setPosition (new Vector3 (px, py, 0));
		dot.setDirection (dir);
		dot.setATime (aTime);
		dot.setHidden (true);
		dots.Add (dot);
	}
		
	private void setCheckDirection(Vector3 adir)
	{
		dir = adir;
		for (int i = 0; i <dots.Count; i++) {
			Dot dot = dots [i];
			dot.setDirectionUpdate (dir);
		}
	}

	private void setDirection(Vector3 adir)
	{
		dir = adir;
		int adot = dots.Count;
		if (EXTRA == 0) {
			bool isFind = false;
			// Only the first 13 dots are checked, so at least 13 must exist. Dot moves dir.x/4 per
			// frame, so startTime*dir.x/4 is a dot's horizontal offset; with |dir.x| 0.1 and a
			// bound of 2.9, dot 6 (time 120) sits at 3.0 and the line is cut after 7 dots.
			for (int i = 0; i < 13; i++) {
				Dot dot = dots [i];
				float centerX = Mathf.Abs (dot.getStartTime () * (dir.x / 4));
				if (centerX >= bound) {
					setHiddenTime (i+1);
					isFind = true;
					break;
				}
			}
			if (!isFind) {
				setHiddenTime (13);
			}
		} else {
			setHiddenTime (adot);
		}

		for (int i = 0; i <dots.Count; i++) {
			Dot dot = dots [i];
			dot.setDirectionUpdate (dir);
			if (i >= MAXDOT) {
				dot.setHidden (true);
			}
		}
	}

	public void setHidden()
	{
		for (int i = 0; i <dots.Count; i++) {
			Dot dot = dots [i];
			dot.setHidden (true);
		}
	}

	public void checkVisible()
	{
		if (m_map == null) {
			m_map = BubbleBoard.getInstance ().getBubbleMap ();
		}
		Dot dotH = null;
		for (int i = 0; i <dots.Count; i++) {
			Dot dot = dots [i];
			dot.enableCollider ();
			// Keeps the earliest-time dot that lies over the map; that dot and every later one are
			// hidden below, so the guide stops where it meets bubbles.
			if (m_map.isDotOverMap (dot.transform.position)) {
				if (dotH == null) {
					dotH = dot;
				} else {
					if (dot.getTime () < dotH.getTime ()) {
						dotH = dot;	
					}
				}
			}
		}
		for (int i = 0; i <dots.Count; i++) {
			Dot dot = dots [i];
			if (dotH != null) {
				if (dot.getTime () >= dotH.getTime ()) {
					dot.setVisible(false);
				} else {
					dot.setVisible (true);
				}
			} else {
				dot.setVisible(true);
			}
		}
	}

	public float getHighestVisibleDot()
	{
		// Returns -100 when none of the first MAXDOT dots is visible.
		float hPos = -100;
		for (int i = 0; i <MAXDOT; i++) {
			
			Dot dot = dots [i];
			if (dot.isVisible ()) {
				if (dot.transform.position.y > hPos) {
					hPos = dot.transform.position.y;
				}
			}

		}
		return hPos;
	}

	public void checkDirectionTo(Vector3 pos)
	{
		float dx = pos.x - transform.position.x;
		float dy = pos.y - transform.position.y;
		Vector3 dir = new Vector3 (dx, dy, 0);
		dir.Normalize ();
		setCheckDirection (new Vector3 (dir.x / 10, dir.y / 10, 0));
	}

	public void setDirectionTo(Vector3 pos)
	{
		// lastpos starts at y -100, so visibility is checked only once a position with y above -10
		// has been recorded.
		if (lastpos.y > -10) {
			checkVisible ();
		}
		float dx = pos.x - transform.position.x;
		float dy = pos.y - transform.position.y;
		Vector3 dir = new Vector3 (dx, dy, 0);
		dir.Normalize ();
		// The direction is normalised and then scaled to length 0.1, which Dot divides by 4 into a
		// per-frame step of at most 0.025.
		setDirection(new Vector3 (dir.x / 10, dir.y / 10, 0));
		lastpos = pos;
	}

	public void SetLayerOrder(int layer) {
		foreach (Dot dot in dots)
		{
			for (int i = 0; i < dot.transform.childCount; i++)
			{
				Transform child = dot.transform.GetChild(i);
				var renderer = child.GetComponent<SpriteRenderer>();

				// Every child of each dot needs a SpriteRenderer.
				renderer.sortingOrder = layer;

			}
		}
	}

    // Update is called once per frame
    void Update () {
	}
}
