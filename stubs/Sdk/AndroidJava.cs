// Stand-in for the engine's Java bridge (UnityEngine.AndroidJavaClass/AndroidJavaObject): there is no Android
// device; an object is a named handle and each Call on it is recorded in SdkLog.
namespace UnityEngine
{
    public class AndroidJavaObject : System.IDisposable
    {
        internal readonly string name;

        internal AndroidJavaObject(string name)
        {
            this.name = name;
        }

        public void Dispose()
        {
        }

        public void Call(string methodName, params object[] args)
        {
            object[] all = new object[args.Length + 2];
            all[0] = name;
            all[1] = methodName;
            args.CopyTo(all, 2);
            SdkLog.Record("AndroidJavaObject.Call", all);
        }

        // A static field holding a Java object, e.g. UnityPlayer.currentActivity: a handle named "Class.field".
        public T GetStatic<T>(string fieldName)
        {
            return (T)(object)new AndroidJavaObject(name + "." + fieldName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
