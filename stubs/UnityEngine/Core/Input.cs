// Stand-in for UnityEngine.Input (mouse, touches, keys), Touch, TouchPhase, KeyCode and DeviceOrientation. The player
// sets the pointer and keys (StubPointer, StubKey); the edges (down/up, began/ended) are computed at the start of
// the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Vector2 nextPos, pos, prevPos;
        static bool nextPressed, pressed, wasPressed;
        static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }

        public static Vector3 mousePosition { get { return new Vector3(pos.x, pos.y, 0f); } }
        public static bool GetMouseButton(int button) { return button == 0 && pressed; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && pressed && !wasPressed; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !pressed && wasPressed; }

        // One finger follows the pointer while it is pressed, and in the frame it is lifted.
        public static int touchCount { get { return pressed || wasPressed ? 1 : 0; } }
        public static Touch[] touches { get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; } }
        public static Touch GetTouch(int index)
        {
            if (index >= touchCount) throw new System.ArgumentException("Index out of bounds.");
            TouchPhase phase = !pressed ? TouchPhase.Ended : !wasPressed ? TouchPhase.Began
                : pos != prevPos ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { fingerId = 0, position = pos, phase = phase };
        }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        /// <summary>The player's pointer (mouse and one finger), in screen pixels; seen from the next frame on.</summary>
        public static void StubPointer(Vector2 screenPosition, bool isPressed)
        {
            nextPos = screenPosition;
            nextPressed = isPressed;
        }

        /// <summary>A key pressed for the next frame.</summary>
        public static void StubKey(KeyCode key) { nextKeys.Add(key); }

        internal static void BeginFrame()
        {
            prevPos = pos; wasPressed = pressed;
            pos = nextPos; pressed = nextPressed;
            prevKeys = keys; keys = nextKeys; nextKeys = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            nextPos = pos = prevPos = Vector2.zero;
            nextPressed = pressed = wasPressed = false;
            nextKeys.Clear(); keys.Clear(); prevKeys.Clear();
            multiTouchEnabled = true;
        }
    }
}
