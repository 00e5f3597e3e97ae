/*
 * Adds no behaviour of its own; only its presence on a GameObject can matter.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class IgnoreForPanelBounds : MonoBehaviour
    {
#pragma warning disable 0108
    }
}
