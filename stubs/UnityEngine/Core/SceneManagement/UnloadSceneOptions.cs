// Stand-in for UnityEngine.SceneManagement.UnloadSceneOptions (Unity engine): options of UnloadSceneAsync (every object of the scene is destroyed either way).
namespace UnityEngine.SceneManagement
{
    public enum UnloadSceneOptions
    {
        UnloadAllEmbeddedSceneObjects = 1
    }
}
