// Stand-in for UnityEngine.SceneManagement (the engine is not rebuilt): loading a scene clears the scene's objects.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // There are no scene files: the roots not kept by DontDestroyOnLoad go at the end of the frame.
        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (GameObject go in EngineLoop.RootObjects)
            {
                if (!go.m_bDontDestroy)
                    Object.Destroy(go);
            }
        }
    }
}
