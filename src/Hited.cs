/*
 * Gives a short knock-back: for 7 frames the object moves STEP*dir per frame, for 7 frames it
 * moves back the same amount, and then this component removes itself.
 */
using UnityEngine;

public class Hited : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{

	}

	private int STEP = 1;
	private Vector3 hitDir = Vector3.zero;

	public void  setHited (int astep, Vector3 dir) {
		STEP = astep;
		hitDir = dir;
		time = 0;
		m_position = transform.localPosition;
		x = m_position.x;
		y = m_position.y;
		z = m_position.z;
	} 
	private float x;
	private float y;
	private float z;
	private int time;
	private Vector3 m_position = Vector3.zero;

	void Update()
	{
		time++;
		if (time == 8) {
			// Reversing at frame 8 gives 7 steps out (frames 1 to 7) and 7 steps back (frames 8 to
			// 14), ending where it started.
			STEP = -STEP;
		}
		x += STEP * hitDir.x;
		y += STEP * hitDir.y;
		m_position.Set(x, y, z);
		transform.localPosition = m_position;
		if (time == 14) {
			hitDir = Vector3.zero;
			Destroy(this);
		}
	}
}
