// Stand-in for the Unity engine (UnityEngine): Input with no input device attached — no touches, no button
// or key held, the mouse at the screen's origin.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
    }

    public enum TouchPhase { Ended = 3 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static Touch[] touches => new Touch[0];
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButtonUp(int button) => false;
    }
}
