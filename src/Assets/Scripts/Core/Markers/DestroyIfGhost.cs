using UnityEngine;

namespace SpaceCraft
{
    public class DestroyIfGhost : MonoBehaviour
    {
        // Empty class is just to mark
    }
}
