// Stand-in for the Unity engine (UnityEngine): Screen, SystemInfo and QualitySettings as plain values.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; } = -2;
        public static Resolution currentResolution => new Resolution { width = width, height = height };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The fullscreen argument is ignored and the size changes at once; Unity applies a
            // resolution switch only when the current frame ends.
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset() => SetResolution(1280, 720, true);
    }

    public enum DeviceType { Handheld = 1 }

    public class SystemInfo
    {
        public static string operatingSystem => "Android OS";
        public static string deviceModel => "stand-in";
        public static DeviceType deviceType => DeviceType.Handheld;
    }

    public class QualitySettings
    {
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }
}
