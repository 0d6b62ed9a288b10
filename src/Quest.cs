/*
 * A component whose constructor, Start and Update do nothing.
 */
using UnityEngine;

public class Quest : MonoBehaviour
{
    public Quest()
    {
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
