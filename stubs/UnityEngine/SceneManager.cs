// Stand-in for the Unity engine (UnityEngine.SceneManagement): loading a scene drops the objects not kept by
// DontDestroyOnLoad and sets the scene's name; scenes hold nothing.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => PlayerLoop.LoadScene(sceneName, true);
        public static AsyncOperation LoadSceneAsync(string sceneName) => PlayerLoop.LoadScene(sceneName, false);
        public static Scene GetActiveScene() => new Scene { name = PlayerLoop.sceneName };
    }
}
