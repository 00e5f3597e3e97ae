using UnityEngine;

namespace SpaceCraft
{
    public class Sector : MonoBehaviour
    {
        // Empty class is just to mark
    }
}
