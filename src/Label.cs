/*
 * Shows a whole number as up to four digit sprites, lays them out centred, and can float the label
 * upward for a short time. Awake hides every digit and sets a default of 100. setFlyUp takes the
 * current position as the starting point, and Update then raises the label for 24 frames.
 */
using UnityEngine;

public class Label : MonoBehaviour
{
	private int time;
	private float STEP = 1f;
	private float stepy = 0.08f;
	private float y;
	private float x;
	private float z;
	public SpriteRenderer N1;
	public SpriteRenderer N2;
	public SpriteRenderer N3;
	public SpriteRenderer N4;
	/// <summary>
	/// Must hold the sprites for the digits 0 to 9, in order, because each digit value is used
	/// directly as an index.
	/// </summary>
	public Sprite[] Number;
	private bool isFlyUp;
	private Vector3 m_position = Vector3.zero;
	private Vector3 pos1 = Vector3.zero;
	/// <summary>
	/// Digit offsets for centring: two digits at plus or minus 0.18, three at -0.38, 0 and +0.38,
	/// four at -0.59, -0.18, +0.18 and +0.6.
	/// </summary>
	private Vector3 pos21 = new Vector3(-0.18f, 0f, 0f);
	private Vector3 pos22 = new Vector3(0.18f, 0f, 0f);
	private Vector3 pos31 = new Vector3(-0.38f, 0f, 0f);
	private Vector3 pos32 = new Vector3(0.38f, 0f, 0f);
	private Vector3 pos41 = new Vector3(-0.59f, 0f, 0f);
	private Vector3 pos42 = new Vector3(0.6f, 0f, 0f);
	
	void Awake ()
	{
		N1.gameObject.SetActive (false);
		N2.gameObject.SetActive (false);
		N3.gameObject.SetActive (false);
		N4.gameObject.SetActive (false);
		setText ("100");
		y = transform.position.y;
		x = transform.position.x;
		z = transform.position.z;
		m_position = transform.position;
	}



	public void setText (string alabel)
	{

		// int.Parse throws FormatException when the text is not an integer.
		int val = int.Parse (alabel);
		if (val < 10) {
			N1.gameObject.SetActive (true);
			N1.transform.localPosition = pos1;
			N1.sprite = Number [val];
			N2.gameObject.SetActive (false);
			N3.gameObject.SetActive (false);
			N4.gameObject.SetActive (false);
		} else if (val >= 10 && val < 100) {

			N1.gameObject.SetActive (true);
			N1.transform.localPosition = pos21;
			// For example, 57 gives N1 = 57 / 10 = 5 and N2 = 57 % 10 = 7.
			N1.sprite = Number [val / 10];
			N2.gameObject.SetActive (true);
			N2.transform.localPosition = pos22;
			N2.sprite = Number [val % 10];
			N3.gameObject.SetActive (false);
			N4.gameObject.SetActive (false);
		} else if (val >= 100 && val < 1000) {

			N1.gameObject.SetActive (true);
			N1.transform.localPosition = pos31;
			N1.sprite = Number [val / 100];
			N2.gameObject.SetActive (true);
			N2.transform.localPosition = pos1;
			N2.sprite = Number [(val % 100) / 10];
			N3.gameObject.SetActive (true);
			N3.transform.localPosition = pos32;
			N3.sprite = Number [(val % 100) % 10];
			N4.gameObject.SetActive (false);
		} else if (val >= 1000) {
			N1.gameObject.SetActive (true);
			N1.transform.localPosition = pos41;
			N1.sprite = Number [val / 1000];
			int val1 = val % 1000;
			N2.gameObject.SetActive (true);
			N2.transform.localPosition = pos21;
			N2.sprite = Number [val1 / 100];
			N3.gameObject.SetActive (true);
			N3.transform.localPosition = pos22;
			N3.sprite = Number [(val1 % 100) / 10];
			N4.gameObject.SetActive (true);
			N4.transform.localPosition = pos42;
			N4.sprite = Number [(val1 % 100) % 10];
		}
		
	}

	public void setFlyUp (bool ison)
	{
		isFlyUp = ison;
		time = 0;
		y = transform.position.y;
		x = transform.position.x;
		z = transform.position.z;
		m_position = transform.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
		time++;
		if (time > 1000) {
			time = 1000;
		}
		
		// The label rises 0.08 per frame for frames 1 to 24, 1.92 units in total, and then holds.
		if (time >= 25) {
			return;
		}
		if (isFlyUp) {
			y += STEP * stepy;
			m_position.Set(x, y, z);
			transform.localPosition = m_position;
		}
	}


}
