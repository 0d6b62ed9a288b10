// Stand-in for UnityEngine.UI graphics (Graphic, Text, Image): they hold the text, sprite, fill and colour the game
// sets; nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        Color tint = Color.white;

        public Color color { get { return tint; } set { tint = value; } }
    }

    public class Text : Graphic
    {
        string txt = "";

        public string text { get { return txt; } set { txt = value; } }
    }

    public class Image : Graphic
    {
        Sprite spr;
        float fill = 1f;

        public Sprite sprite { get { return spr; } set { spr = value; } }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }
}
