// Stand-in for UnityEngine.SceneManagement: the scenes the host registered, loaded at the end of
// the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => EngineHost.sceneCount;

        public static Scene GetActiveScene() => EngineHost.activeScene;

        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex);

        public static void LoadScene(string sceneName) => EngineHost.RequestLoad(EngineHost.SceneIndex(sceneName));
    }
}
