/*
 * Lazily created singleton holding shared board geometry and tuning values. It keeps three local
 * axis vectors and a local up vector that rotate together, plus the rotation normal, colours, pull
 * step, max offset and row positions. updateLocalAsix rotates all four vectors by step times angle
 * degrees and adds that to m_angle, so the getters reflect the total rotation so far. It also
 * provides 2D helpers: rotating a vector, the signed angle between two vectors, and projection
 * onto the local up vector.
 */
using UnityEngine;

public class Util
{
    public static Util m_instance=null;// singleton

    public Vector3 dumyVector =new Vector3(0, -1000, 0);

    private float pullDownY;
    private float wheelAngle;

    /// <summary>
    /// The three axes are about 0.6 long, at 0, about 60 and about 120 degrees.
    /// </summary>
    private Vector2 localAsix1 = new Vector2(0.6f, 0.0f);
    private Vector2 localAsix2 = new Vector2(0.3f, 0.52f);
    private Vector2 localAsix3 = new Vector2(-0.3f, 0.52f);
    private Vector2 up = new Vector2(0.0f, 1.0f);
    private Vector2 localUp = new Vector2(0.0f, 1.0f);

    private Vector3 normal1 = new Vector3(0.0f, 0.0f, 1.0f);

    private Color fadeColor = new Color(1, 1, 1, 0.4f);
    private Color fillColor = new Color(1, 1, 1, 1);

    public float m_angle=0;
    private float m_stepAngle= 0.4f;
    private float MAXOFFSET = 4;
    private float PULLSTEPY = 0.02f;
    private float bottomY=-100;

    public static Util getInstance(){
        if (m_instance == null)
        {
            m_instance = new Util();
        }
        return m_instance;
    }

    public Vector2 rotate(Vector2 avector, float angle){
        // Degrees are converted to radians and the vector is rotated counterclockwise. For
        // example, (1, 0) rotated by 90 gives about (0, 1).
        float radian = Mathf.PI * angle / 180;
        Vector2 temp = new Vector2(avector.x * Mathf.Cos(radian) - avector.y * Mathf.Sin(radian),
                              avector.x * Mathf.Sin(radian) + avector.y * Mathf.Cos(radian));
        return temp;
    }

    public void updateLocalAsix(float step, float angle)
    {
        // For example, step 2 with angle 0.4 rotates by 0.8 degrees. m_stepAngle keeps only angle,
        // while m_angle adds the full product.
        float radian = Mathf.PI * angle * step / 180;
        Vector2 temp1 = new Vector2(localAsix1.x * Mathf.Cos(radian) - localAsix1.y * Mathf.Sin(radian),
                              localAsix1.x * Mathf.Sin(radian) + localAsix1.y * Mathf.Cos(radian));

        Vector2 temp2 = new Vector2(localAsix2.x * Mathf.Cos(radian) - localAsix2.y * Mathf.Sin(radian),
                             localAsix2.x * Mathf.Sin(radian) + localAsix2.y * Mathf.Cos(radian)); ;

        Vector2 temp3 = new Vector2(localAsix3.x * Mathf.Cos(radian) - localAsix3.y * Mathf.Sin(radian),
                             localAsix3.x * Mathf.Sin(radian) + localAsix3.y * Mathf.Cos(radian)); ;

        Vector2 temp4 = new Vector2(localUp.x * Mathf.Cos(radian) - localUp.y * Mathf.Sin(radian),
                             localUp.x * Mathf.Sin(radian) + localUp.y * Mathf.Cos(radian));

        localAsix1 = temp1;
        localAsix2 = temp2;
        localAsix3 = temp3;
        localUp = temp4;
        m_stepAngle = angle;
        m_angle+=step*angle;
    }

    public Vector2 getLocalAsix1()
    {
        return localAsix1;
    }

    public Vector2 getLocalAsix2()
    {
        return localAsix2;
    }

    public Vector2 getLocalAsix3()
    {
        return localAsix3;
    }

    public Vector3 getNormal1()
    {
        return normal1;
    }

    public void SetLocalAsix1(Vector2 v2)
    { 
        localAsix1 = v2;
    }

    public void SetLocalAsix2(Vector2 v2)
    {
        localAsix2 = v2;
    }

    public void SetLocalAsix3(Vector2 v2)
    {
        localAsix3 = v2;
    }

    public void SetNormal1(Vector2 v2)
    {
        // The Vector2 converts implicitly to a Vector3 with z set to 0.
        normal1 = v2;
    }

    public Color getFadeColor()
    {
        return fadeColor;
    }

    public Color getFillColor()
    {
        return fillColor;
    }

    public float getStepAngle(){
        return m_stepAngle;
    }

    public void setStepAngle(float angle)
    {
        m_stepAngle = angle;
    }

    public void setMaxOffset(float max)
    {
        MAXOFFSET = max;
    }

    public float getMaxOffset()
    {
        return MAXOFFSET;
    }

    public float PullDownY
    {
        get
        {
            return pullDownY;
        }
        set
        {
            pullDownY = value;
        }
    }

    public float WheelAngle
    {
        get
        {
            return wheelAngle;
        }
        set
        {
            wheelAngle = value;
        }
    }

    public void setPULLSTEPY(float aValue){
        PULLSTEPY = aValue;
    }

    public float getPULLSTEPY(){
        return PULLSTEPY;
    }

    public float bottomRowY
    {
        get
        {
            return bottomY;
        }
        set
        {
            bottomY = value;
        }
    }

    public float getAngleOfTwoVector(Vector2 v1, Vector2 v2){
        // The z of the 2D cross product gives the sign: positive means v2 lies counterclockwise
        // from v1.
        Vector3 cross = new Vector3(0, 0, v1.x * v2.y - v1.y * v2.x);
        float dot = v1.x * v2.x + v1.y * v2.y;
        // The clamp keeps rounding from pushing Acos's input past ±1. For example, v1 (1, 0) and
        // v2 (0, -1) give dot 0, cross z -1, and a result of -90.
        float d = Mathf.Clamp((dot) / (v1.magnitude * v2.magnitude), -1f, 1f);
        float theta = Mathf.Acos(d) *180/Mathf.PI;
        if(cross.z<0){ theta = -theta;}
        return theta;
    }

    public Vector2 getUp(){
        return up;
    }

    public Vector2 getLocalUp(){
        return localUp;
    }

    public Vector3 getProjectedOnLocalUp(Vector3 v1){
        Vector3 v = Vector3.zero;
        // d is the dot product with localUp. This is a true projection because localUp starts at
        // unit length and rotation keeps its length. The result's z is always 0.
        float d = v1.x * localUp.x + v1.y * localUp.y;
        v.Set (d * localUp.x, d * localUp.y, 0);
        return v;
    }

    public Vector3 getVectorMoveTo(Vector3 v1, Vector3 newOrgin){
        // Adds newOrgin as an offset to v1.
        Vector3 v = v1 + newOrgin;
        return v;
    }
}
