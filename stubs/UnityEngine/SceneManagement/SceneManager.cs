// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: scenes are builders the host registers (EngineHost.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
