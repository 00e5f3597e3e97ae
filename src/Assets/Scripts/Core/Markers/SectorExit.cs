using UnityEngine;

namespace SpaceCraft
{
    public class SectorExit : MonoBehaviour
    {
        // Empty class is just to mark
    }
}
