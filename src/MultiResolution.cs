/*
 * Scales this object so a layout 7.2 units wide fills the main camera's view width;
 * orthographicSize is half the view height, hence the doubling. Example: a 9:16 screen at size 6.4
 * gives scale 1.
 */
using UnityEngine;

public class MultiResolution : MonoBehaviour {

	// Use this for initialization
	void Start () {
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        float cameraHeight = Camera.main.orthographicSize;
        float cameraWidth = cameraHeight * aspectRatio;

        float originalResolutionWidth = 7.2f;
        float scaleFactor = (cameraWidth * 2) / originalResolutionWidth;

        this.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1);
    }
}
