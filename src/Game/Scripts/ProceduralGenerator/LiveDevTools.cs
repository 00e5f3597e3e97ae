/*
 * Declares an empty MonoBehaviour component with no data or behaviour of its own.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class LiveDevTools : MonoBehaviour
    {
    }
}
