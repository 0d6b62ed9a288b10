/*
 * Moves one marker of the aiming guide. Each frame Update advances it by a step derived from the
 * arrow's direction, bounces it off the side walls (and at |y| 6.6 in wheel mode), and sends it
 * back to the origin when its time reaches DirectionArrow.dottime. Its look is one of six child
 * sprites chosen by setColor, which setHidden, setVisible and a bubble-contact trigger switch on
 * and off. setDirectionUpdate recomputes where the dot would be on a new path, so the chain
 * redraws at once when the aim changes.
 */
using UnityEngine;

public class Dot : MonoBehaviour {
	private float x;
	private float y;
	private float z;
	private float ox;
	private float oy;
	private float oz;
	private int time;
	private int startTime;
	private GameObject spr;
	private Vector3 m_position = Vector3.zero;
	public Vector3 a_position = Vector3.zero;
	private float bonndY = 6.6f;
	public bool isHidden = true;
	private bool isChecked = false;
	private CircleCollider2D _collider;
	private GameObject  dot1;
	private GameObject  dot2;
	private GameObject  dot3;
	private GameObject  dot4;
	private GameObject  dot5;
	private GameObject  dot6;
	private float bound;
	private float STEP = 1.0f;
	private float stepx = 0.02f;
	private float stepy = 0.01f;
	private int kind = -1;
	private Vector3 dir = Vector3.zero;
	// Use this for initialization
	void Awake () {
		dot1 = transform.Find ("dot_0").gameObject;
		dot2 = transform.Find ("dot_1").gameObject;
		dot3 = transform.Find ("dot_2").gameObject;
		dot4 = transform.Find ("dot_3").gameObject;
		dot5 = transform.Find ("dot_4").gameObject;
		dot6 = transform.Find ("dot_5").gameObject;
		// The trigger collider lets OnTriggerEnter2D hide the dot where it meets a bubble.
		_collider = gameObject.AddComponent<CircleCollider2D>();
		_collider.radius = 0.16f;
		_collider.isTrigger = true;
	}

	void Start()
	{
		bound = Mathf.Abs( GameManager.RIGHTWALL) - Mathf.Abs(GameManager.BUBBLE_RADIUS/2f) + 0.001f;
	}

	public void doInit(int akind)
	{
		setColor (akind);
		x = transform.localPosition.x;
		y = transform.localPosition.y;
		z = transform.localPosition.z;
		ox = x;
		oy = y;
		oz = z;
		m_position = transform.localPosition;
		setKind ();
	}

	public bool getIsChecked()
	{
		return isChecked;
	}

	public void setChecked(bool isok)
	{
		isChecked = isok;
	}

	public void setColor(int akind)
	{
		kind = akind;
		// Kinds 7, 8 and 9 share the dot_5 sprite, and any other kind leaves spr unchanged. All
		// six children, the chosen one included, end up inactive, so showing the dot is left to
		// setHidden or setVisible.
		if (kind == 0) {
			spr = dot5;
		} else if (kind == 1) {
			spr = dot2;
		} else if (kind == 2) {
			spr = dot4;
		} else if (kind == 3) {
			spr = dot3;
		} else if (kind == 4) {
			spr = dot1;
		}
		else if (kind == 7) {
			spr = dot6;
		}
		else if (kind == 8) {
			spr = dot6;
		}
		else if (kind == 9) {
			spr = dot6;
		}

		dot6.SetActive (false);
		dot5.SetActive (false);
		dot4.SetActive (false);
		dot3.SetActive (false);
		dot2.SetActive (false);
		dot1.SetActive (false);
		spr.SetActive (false);
	}

	public void doReset()
	{
		x = ox;
		y = oy;
		z = oz;
		transform.localPosition = new Vector3 (x, y, z);
		m_position = transform.localPosition;
		setKind ();
	}

	public int getStartTime()
	{
		return startTime;
	}

	public int getTime()
	{
		return time;
	}

	public void setPosition(Vector3 apos)
	{
		x = apos.x;
		y = apos.y;
		z = apos.z;
		ox = x;
		oy = y;
		oz = z;
		transform.localPosition = new Vector3 (x, y, z);
		m_position = transform.localPosition;
	}

	public void checkVisible(float ay)
	{
		if (y >= ay) {
			setVisible (false);
		} else {
			setVisible (true);
		}
	}

	public void setVisible(bool ison)
	{
		spr.SetActive (ison);
	}

	/// <summary>
	/// isHidden keeps the sprite off at each wrap in Update; the collider is switched along with it
	/// but is re-enabled at the next wrap.
	/// </summary>
	public void setHidden(bool ison)
	{
		spr.SetActive (!ison);
		isHidden = ison;
		_collider.enabled = !ison;
	}

	public bool isVisible()
	{
		return spr.activeSelf;
	}

	public void enableCollider()
	{
		_collider.enabled =  true;
	}	

	public void setDirectionUpdate(Vector3 dir)
	{
		// Clearing isHidden lets the next wrap in Update show the dot again.
		if (isHidden) {
			isHidden = false;
		}

		// Places the dot at time*step along the new path, then folds it back inside the walls,
		// flipping stepx on each fold. For example, with a bound of 3, an x of 4 mirrors to 2.
		stepx = dir.x / 4;
		stepy = dir.y / 4;
		x = time * (STEP * stepx);
		y = time * (STEP * stepy);
		ox = x;
		oy = y;
		this.dir = dir;
		float centerX = Mathf.Abs(x);
		float centerY = Mathf.Abs(y);
		if (centerX >= bound) {
			while (centerX > bound) {
				stepx = -stepx;
				if (x >= bound) {
					x = x - (2 * (centerX - bound));
				} else {
					x = x + (2 * (centerX - bound));
				}
				centerX = Mathf.Abs (x);
			}
		}
		// In wheel mode only one fold is made at the top, and only when y is at least 4.
		if (BubbleBoard.getInstance ().isOnWheelMode () && centerY >= bonndY) {
			stepy = -stepy;
			if (y >= 4f) {
				y = y - (2 * (centerY - bonndY));
			}
		}
		m_position.Set (x, y, z);
		transform.localPosition = m_position;
	}

	public void setDirection(Vector3 dir)
	{
		stepx = dir.x / 4;
		stepy = dir.y / 4;
		this.dir = dir;
		float centerX = Mathf.Abs (x);
		if (centerX >= bound) {
				stepx = -stepx;
			if (x >= bound) {
				x = x - (2 * (centerX - bound));
			} else {
				x = x + (2 * (centerX - bound));
			}
		} 
	}

	public void setATime(int aTime)
	{
		startTime = aTime;
		time = aTime;
	}

	private void setKind()
	{
	}

	void doBounce(float angle)
	{
		float theta = angle;
		Vector2 textvec = new Vector2 (-1, 0);
		float rad = Mathf.PI * theta / 180.0f;
		Vector2 rotatedv = new Vector2 (textvec.x * Mathf.Cos (rad) - textvec.y * Mathf.Sin (rad),
			                   textvec.x * Mathf.Sin (rad) + textvec.y * Mathf.Cos (rad));
		Vector2 cvector = new Vector2 (stepx, stepy);
		cvector.Normalize ();
		// Adds √2 times the unit vector (-1,0) rotated by angle to the normalised motion, then
		// scales by 1/40; angle 0 and motion (1,0) give (1-√2, 0), a stepx of about -0.0104.
		Vector2 rk2 = rotatedv * Mathf.Sqrt (2.0f) + cvector;
		stepx = rk2.x/40f;
		stepy = rk2.y/40f;
		m_position = transform.localPosition;
	}
		
	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.transform.tag.Equals ("BubbleActive")) {
			Bubble b = col.transform.gameObject.GetComponent<Bubble> ();
			// Only a shown dot reacts; isHidden stays false, so the dot reappears after its next
			// wrap.
			if (b != null && b.getAlive () && spr.activeSelf) {
				spr.SetActive(false);
				_collider.enabled = false;
				isHidden = false;
			}
		}
	}

	// Update is called once per frame
	void Update () {
		time++;
		// The wrap restarts from the origin with the current direction and re-enables a collider
		// that a bubble hit may have turned off.
		if (time >= DirectionArrow.dottime) {
			time = 0;
			stepx = dir.x / 4;
			stepy = dir.y / 4;
			if (!isHidden) {
				setVisible (true);
			}
			x = 0;
			y = 0;
			_collider.enabled = true;
			isChecked = false;
			m_position.Set (x, y, z);
			transform.localPosition = m_position;
			return;
		}
		// Past hiddentime, or below its parent's origin, the dot is hidden for the rest of this
		// loop.
		if (time > DirectionArrow.hiddentime) {
			setVisible (false);
		} else if (y < 0){
			setVisible (false);
		}
		if (time > 10000) {
			time = 10000;
		}
		if (Mathf.Abs (x) >= bound) {
			stepx = -stepx;
		}

		if (BubbleBoard.getInstance ().isOnWheelMode () && Mathf.Abs (y) >= bonndY) {
			stepy = -stepy;
		}
		x += STEP * stepx;
		y += STEP * stepy;
		m_position.Set (x, y, z);
		transform.localPosition = m_position;
	}
}
