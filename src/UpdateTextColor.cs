/*
 * Sets the text's color on Awake from red, green and blue fields given on a 0–255 scale, each
 * divided by 255.
 */
using UnityEngine;
using UnityEngine.UI;


public class UpdateTextColor : MonoBehaviour {

    public Text txt;
    public float r;
    public float b;
    public float g;

    void Awake()
    {
        txt.color = new Color(r/255, g/255, b/255);
    }
}
