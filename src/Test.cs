using UnityEngine;

public class Test : MonoBehaviour {

	float x,y;
	// Use this for initialization
	void Start () {
		x = transform.localPosition.x;
		y = transform.localPosition.y;
	}

	protected void goTo()
	{
		x += 0.01f;

		y = y;
		transform.localPosition = new Vector3 (x, y, 0);
	}
	// Update is called once per frame
	void Update () {
		transform.RotateAround (Vector3.zero, Util.getInstance ().getNormal1 (), 0.5f);
		goTo ();
	}
}
