// Stand-in for the Unity engine (UnityEngine.SceneManagement): loading a scene drops the objects not kept by
// DontDestroyOnLoad and sets the scene's name; scenes hold nothing.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => PlayerLoop.LoadScene(sceneName, false);
    }
}
