// Stand-in for FingerGestures: the gesture event data the recognisers send (OnFingerUp, OnDrag, OnPinch messages).
// The input device and recognisers are not rebuilt; the host or tests build these and send the messages.
using UnityEngine;

public enum ContinuousGesturePhase { Started = 1, Updated, Ended }

public class FingerGestures
{
    public class Finger
    {
        public bool Moved { get; set; }
        public Vector2 StartPosition { get; set; }
        public Vector2 Position { get; set; }
    }
}

public class FingerUpEvent
{
    public FingerGestures.Finger Finger { get; set; }
    public Vector2 Position { get; set; }
}

public class DragGesture
{
    public ContinuousGesturePhase Phase { get; set; }
    public Vector2 Position { get; set; }
    public Vector2 DeltaMove { get; set; }
}

public class PinchGesture
{
    public float Delta { get; set; }
}
