// Stand-in for Unity's UnityEngine.SceneManagement (the engine is not rebuilt): only the load mode enum that src passes around.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Additive = 1
    }
}
