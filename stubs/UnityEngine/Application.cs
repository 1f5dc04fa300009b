// Stand-in for the Unity engine (UnityEngine): Application — paths (set by the host through PlayerLoop), platform
// (Android), level loading, Quit.
namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }

    public enum SystemLanguage { English = 10 }

    public class Application
    {
        public static string dataPath => PlayerLoop.DataPath;
        public static string persistentDataPath => PlayerLoop.PersistentDataPath;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static bool isPlaying { get; private set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName => PlayerLoop.sceneName;

        public static void LoadLevel(string name) => PlayerLoop.LoadScene(name, true);
        public static AsyncOperation LoadLevelAsync(string name) => PlayerLoop.LoadScene(name, false);

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        // the player stops: every behaviour gets OnApplicationQuit, and isPlaying turns false
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            foreach (GameObject root in PlayerLoop.LiveRoots())
                root.BroadcastMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
            isPlaying = false;
        }

        internal static void Reset()
        {
            isPlaying = true;
            targetFrameRate = -1;
        }
    }
}
