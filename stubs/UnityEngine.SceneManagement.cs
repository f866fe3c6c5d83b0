// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): a load takes effect at the end
// of the frame, when Engine runs the example's builder for that build index.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };

        public static int sceneCountInBuildSettings => Engine.scenes.Count;

        public static void LoadScene(int sceneBuildIndex)
        {
            if (Engine.scenes.ContainsKey(sceneBuildIndex)) Engine.pendingScene = sceneBuildIndex;
            else Debug.Log("Scene with build index " + sceneBuildIndex + " couldn't be loaded: it is not in the build");
        }
    }
}
