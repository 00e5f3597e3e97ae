// Stand-in for UnityEngine.RuntimeInitializeLoadType (Unity engine): when a RuntimeInitializeOnLoadMethod runs.
namespace UnityEngine
{
    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad = 0,
        BeforeSceneLoad = 1,
        /// <summary>
        /// Unity also has AfterAssembliesLoaded (2) and BeforeSplashScreen (3); this stub does not.
        /// </summary>
        SubsystemRegistration = 4
    }
}
