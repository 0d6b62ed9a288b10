/*
 * Orbits this object around center at a fixed radius and keeps it facing along its path. Start
 * stores the offset from center, and Update rotates that offset about the z axis each frame.
 */
using UnityEngine;

public class CircleMove : MonoBehaviour
{
    public Transform center;
    /// <summary>
    /// A negative value turns clockwise. At 65 degrees per second, one lap takes about 5.5 seconds.
    /// </summary>
    public float degreesPerSecond = -65f;
    Vector3 v;

    void Start()
    {
        v = transform.localPosition - center.localPosition;
    }

    void Update()
    {
        var angle = degreesPerSecond * Time.deltaTime; // around z axis
        v = Quaternion.AngleAxis(angle, Vector3.forward) * v;
        transform.localPosition = center.localPosition + v;
        // The cross product of the radius with the z axis gives the tangent, which LookRotation
        // uses as the forward direction.
        Vector3 mRadialAxis = Vector3.Cross(transform.localPosition - center.localPosition, Vector3.forward);
        transform.localRotation = Quaternion.LookRotation(mRadialAxis, Vector3.forward);
    }
}
