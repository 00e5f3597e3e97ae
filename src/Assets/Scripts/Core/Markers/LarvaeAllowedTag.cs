using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Marker component: only its presence on an object matters, it holds no data.
    /// </summary>
    public class LarvaeAllowedTag : MonoBehaviour
    {
        // Empty class is just to mark
    }
}
