// Stand-in for UnityEngine.Canvas: holds its sorting; nothing is laid out or drawn.

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        int order;
        string layerName = "Default";

        public int sortingOrder { get { return order; } set { order = value; } }
        public string sortingLayerName { get { return layerName; } set { layerName = value; } }

        public static void ForceUpdateCanvases() { }
    }
}
