/*
 * Moves the top line vertically with a per-frame state machine. Start scales its width to the
 * camera view, and doInit records the base position oy. ROLLUP advances by SPEED times stepy until
 * the distance covered reaches dsMax, then snaps to oy plus dsMax. setPullUpDown picks a direction
 * and a frame count, and PULLUPDOWN runs until the count ends. x, y, z and oy are zero until
 * doInit runs.
 */
using UnityEngine;

public class Topline : MonoBehaviour
{
    enum ToplineState { STOP, PULLUPDOWN, ROLLUP};

    private float x, y, z, oy;
    private float time = 0;
    private float ds = 0;
    private float dsMax = 1000;
    private float SPEED = 1;
    private float stepy = 0.10f;
    private float PULLSTEPY = 0.03f;

    private ToplineState state = ToplineState.ROLLUP;
    private Vector3 m_position = Vector3.zero;

    private float percentScale;

    public int pullTime = -1;


    private void Start()
    {
		float aspect = (float)Screen.width / Screen.height;
		float height = Camera.main.orthographicSize;
        float width = height * aspect;
		// The scale is 1 when the view is 7.2 units wide. For example, orthographic size 5 with
		// aspect 0.5625 gives a width of 5.625 and a scale of 0.78125.
		percentScale = width* 2/7.2f;
		transform.localScale = new Vector3(percentScale, 1, 1);
    }

    public void doInit()
    {
        x = transform.localPosition.x;
        y = transform.localPosition.y;
        z = transform.localPosition.z;
        oy = y;
        m_position = transform.localPosition;
    }

    public void setDsMax(float dd){
        dsMax = dd;
        ds = 0;
    }

    public void doPullUpDownComplete()
    {
        // Snaps straight to the end of the pull and clears pullTime.
        y = oy + dsMax * SPEED;
        m_position.Set(x, y, z);
        transform.localPosition = m_position;
        pullTime = -1;
        dsMax = -1000;
    }

    public bool isOnPullUpDown()
    {
        return (state == ToplineState.PULLUPDOWN);
    }

    public int getPullTime(){
        return pullTime;
    }

    public float getStep(){
        return SPEED;
    }

    public void setPullUpDown(float distance)
    {
        state = ToplineState.PULLUPDOWN;
        // A positive distance moves the line down and any other moves it up.
        if (distance > 0) SPEED = -1;
        else SPEED = 1;
        if (BubbleBoard.getInstance().isOnHitMode() && SPEED<0)
        {
            // This overwrites PULLSTEPY, and the new value stays for later pulls too.
            PULLSTEPY = Util.getInstance().getPULLSTEPY();
        }
        stepy = PULLSTEPY;
        dsMax = Mathf.Abs(distance);
        // The cast truncates the count. For example, 0.9 / 0.03 gives 30 frames, and any remainder
        // is covered by the snap when the pull ends.
        pullTime = (int)(Mathf.Abs(distance) / PULLSTEPY);
        ds = 0;
        time = 0;
        m_position = transform.localPosition;
        oy = transform.localPosition.y;
    }

    public void doReset()
    {
        state = ToplineState.STOP;
        ds = 0;
    }

    // Update is called once per frame
    void Update()
    {
        time += 1;
        switch (state)
        {
            case ToplineState.STOP:
                // SPEED is zeroed every stopped frame, so getStep returns 0 while stopped.
                SPEED = 0;
                pullTime = -1;
                break;
            case ToplineState.PULLUPDOWN:
                y += SPEED * stepy;
                pullTime -= 1;
                if (pullTime <= 0)
                {
                    state = ToplineState.STOP;
                    ds = 0;
                    // Snapping to the exact endpoint removes truncation and float drift.
                    y = oy + dsMax * SPEED;
                }
                m_position.Set(x, y, z);
                transform.localPosition = m_position;
                break;
            case ToplineState.ROLLUP:
                y += SPEED * stepy;
                ds += SPEED * stepy;
                if (ds >= dsMax){
                    state = ToplineState.STOP;
                    ds = 0;
                    SPEED = 0;
                    // After snapping, dsMax goes back to its default of 1000.
                    y = oy + dsMax;
                    dsMax = 1000;
                    m_position.Set(x, y, z);
                    transform.localPosition = m_position;
                }
                else{
                    m_position.Set(x, y, z);
                    transform.localPosition = m_position;
                }
                break;
        }
    }
}
