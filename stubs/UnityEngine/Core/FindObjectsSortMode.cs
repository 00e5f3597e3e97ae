// Stand-in for UnityEngine.FindObjectsSortMode (Unity engine): order of FindObjectsByType results (None: hierarchy order).
namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        /// <summary>
        /// Unity also has InstanceID (1); this stub does not.
        /// </summary>
        None = 0
    }
}
