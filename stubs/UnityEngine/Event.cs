// Stand-in for the Unity engine (UnityEngine): the GUI event that OnGUI code reads. No GUI pass is run, so the
// current event is always the layout pass's.
namespace UnityEngine
{
    public enum EventType { MouseUp = 1, Layout = 8 }

    public sealed class Event
    {
        public EventType type { get; set; } = EventType.Layout;

        public static Event current { get; } = new Event();
    }
}
