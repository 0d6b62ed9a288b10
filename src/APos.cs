/*
 * Pairs a local position with a row index; the index stays 1000 until setAPos stores both.
 */
using UnityEngine;

public class APos
{
    private Vector3 position = Vector3.zero;
    private int rIndex = 1000;
    public APos()
    {
    }

    public void setAPos(Vector3 apos, int row)
    {
        position = apos;
        rIndex = row;
    }

    public Vector3 getPosition()
    {
        return position;
    }

    public int getRowIndex()
    {
        return rIndex;
    }
}
