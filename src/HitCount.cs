/*
 * Makes a hit-count text slide sideways and back on a 100-frame timeline each time new text is
 * set.
 */
using UnityEngine;

public class HitCount : MonoBehaviour
{
	private int time;
	private float STEP = 1f;
	private float stepx = -0.08f;
	private float y;
	private float x;
	private float z;
	private float ox;
	private TextMesh txt;
	private bool isFlyUp;
	// Use this for initialization
	void Start()
	{
		GameObject temp = transform.Find("hitNumber").gameObject;
		txt = temp.GetComponent<TextMesh>();
		MeshRenderer mesh = temp.GetComponent<MeshRenderer>();
		// Sorting order 33 draws the number above other sprites on the same layer.
		mesh.sortingOrder = 33;
		y = transform.position.y;
		x = transform.position.x;
		z = transform.position.z;
		ox = x;
	}

	public void setText(string alabel) {
		txt.text = alabel;
		setFlyUp(true);
	}

	/// <summary>
	/// Moves back to the starting x (ox) before reading the position again, so a restart mid-slide
	/// does not begin from an offset point.
	/// </summary>
	public void setFlyUp(bool ison) {
		isFlyUp = ison;
		time = 0;
		transform.localPosition = new Vector3(ox, y, z);
		y = transform.position.y;
		x = transform.position.x;
		z = transform.position.z;
		stepx = -0.08f;
	}
	
	// Update is called once per frame
	void Update()
	{
		time++;
		if (time > 1000) {
			time = 1000;
		}
		if (time > 100) {
			return;
		}

		// Frames 1 to 39 move 0.08 left per frame, a total of 3.12. Frames 40 to 59 hold still.
		// Frames 60 to 99 move 0.08 right per frame. Frame 100 snaps back to ox and stops.
		if (time == 40) {
			stepx = 0f;
		} else if (time == 60) {
			stepx = 0.08f;
		} else if (time >= 100) {
			stepx = 0f;
			isFlyUp = false;

			transform.localPosition = new Vector3(ox, y, z);
		}
		if (isFlyUp) {
			x += STEP * stepx;
			transform.localPosition = new Vector3(x, y, z);
		}

		
	}
}
