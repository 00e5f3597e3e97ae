using UnityEngine;

namespace SpaceCraft
{
    public class SectorEnter : MonoBehaviour
    {
        // Empty class is just to mark
    }
}
