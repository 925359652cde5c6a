using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZendaRa
{
    /// <summary>
    /// 场景切换
    /// </summary>
    public class SMSceneManager : MonoBehaviour
    {
        public static SMSceneManager Instance;

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Empties the context stack, since the views die with the scene, and loads the scene.
        /// </summary>
        public void LoadScreen(string sceneName)
        {
            Singleton<ContextManager>.Instance.Clear();
            SceneManager.LoadScene(sceneName);
        }
    }
}
