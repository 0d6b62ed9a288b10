// Stand-in for UnityEngine.UI controls (Selectable, Button, Toggle, ScrollRect) and canvas helpers (CanvasScaler,
// GraphicRaycaster): they hold their state (interactable, isOn, content, reference resolution, enabled).
using UnityEngine;

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        bool canInteract = true;
        Image target;

        public bool interactable { get { return canInteract; } set { canInteract = value; } }
        // The button's own graphic: the Image wired to it, else the Image on its object (as the editor wires it).
        public Image image { get { return target != null ? target : (target = GetComponent<Image>()); } set { target = value; } }
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        bool on = true;

        public bool isOn { get { return on; } set { on = value; } }
    }

    public class ScrollRect : Behaviour
    {
        RectTransform contentRect;

        public RectTransform content { get { return contentRect; } set { contentRect = value; } }
    }

    public class CanvasScaler : Behaviour
    {
        Vector2 resolution = new Vector2(800f, 600f);

        public Vector2 referenceResolution { get { return resolution; } set { resolution = value; } }
    }

    public class GraphicRaycaster : Behaviour { }
}
