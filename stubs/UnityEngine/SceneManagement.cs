// Stand-in for Unity's SceneManager: LoadScene takes effect at the end of the frame, destroying the
// objects not kept by DontDestroyOnLoad; then the active scene's name changes and sceneLoaded is raised
// so that the engine's part can build what the scene holds.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string activeName = "Boot";

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName)
        {
            Engine.sceneToLoad = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = activeName };
        }

        internal static void Loaded(string sceneName)
        {
            activeName = sceneName;
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }
    }
}
