/*
 * Serializable layout for one level map: button positions, final gate position and map dimensions.
 */
using UnityEngine;

[System.Serializable]
public class LevelMapInfo
{
    public Vector3[] positionButtons;
    public Vector3 finalGatePos;
    public float totalMapHeight = 2000f;
    public float totalMapWidth = 750f;
}
