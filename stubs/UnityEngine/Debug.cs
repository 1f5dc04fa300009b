// Stand-in for the Unity engine (UnityEngine): Debug, writing to the console (nothing is drawn).
using System;

namespace UnityEngine
{
    public class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }
}
