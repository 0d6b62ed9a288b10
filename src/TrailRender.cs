/*
 * Raises the sibling TrailRenderer's sorting order to 14 at Start, so the trail draws over
 * renderers with lower orders.
 */
using UnityEngine;

public class TrailRender : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        gameObject.GetComponent<TrailRenderer>().sortingOrder = 14;
    }
}
