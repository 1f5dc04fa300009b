// Stand-in for the Kochava attribution tracker (Kochava): events are recorded in SdkLog, not sent.
namespace Kochava
{
    public static class Tracker
    {
        public static void SendEvent(string eventName)
        {
            SdkLog.Record("Kochava.Tracker.SendEvent", eventName);
        }

        public static void SendEvent(string eventName, string eventInfo)
        {
            SdkLog.Record("Kochava.Tracker.SendEvent", eventName, eventInfo);
        }
    }
}
