/*
 * Spins this object about its own position around Util's shared normal, slowing down over a frame
 * countdown started by setRotate.
 */
using UnityEngine;

public class OnRotate : MonoBehaviour {

    private Vector3 anchorPos = new Vector3(0, 0, 0);
    private int time = 0, rotateTime = 0;
    private float STEP;
    private float stepAngle;

    public bool isOnRotate = false;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        time++;
        // While frames remain, the per-frame angle stays the same at counts of 30 or more, drops
        // by 0.01 per frame from 29 to 21 and by 0.02 from 20 down, and is clamped at zero. The
        // rotation applied is STEP times that angle.
        if (rotateTime > 0)
        {
            rotateTime--; ;
            float c = 0f;
            if (rotateTime > 0)
            {
                if (rotateTime >= 30)
                {
                    c = 0;
                }
                else if (rotateTime > 20 && rotateTime < 30)
                {
                    c = - 0.01f;
                }
                else if (rotateTime <= 20)
                {
                    c = - 0.02f;
                }
                stepAngle += c;
                if (stepAngle < 0)
                {
                    stepAngle = 0f;
                }
                doRotate(STEP * stepAngle);
            }
        }

        if (rotateTime <= 0)
        {
            rotateTime = 0;
        }
    }

    /// <summary>
    /// Resets the orientation to Euler(0, 90, 90) and applies Util's current angle, then starts a
    /// countdown of rotime frames at Util's step angle.
    /// </summary>
    public void setRotate(Vector3 anchor, int rotime, float astep){
        time = 0;
        anchorPos = anchor;
        rotateTime = rotime;
        STEP = astep;
        stepAngle = Util.getInstance().getStepAngle();
        this.transform.rotation = Quaternion.Euler(0, 90, 90);
        this.transform.RotateAround(this.transform.position, Util.getInstance().getNormal1(), Util.getInstance().m_angle);
    }

    public void doRotate(float angle)
    {
        this.transform.RotateAround(this.transform.position, Util.getInstance().getNormal1(), angle);
    }

}
