// Stand-in for UnityEngine.TextMesh: holds the text the game sets.

namespace UnityEngine
{
    public class TextMesh : Component
    {
        string txt = "";

        public string text { get { return txt; } set { txt = value; } }
    }
}
