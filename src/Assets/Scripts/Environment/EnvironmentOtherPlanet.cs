/*
 * Marker component; EnvironmentUpdater recolors the sky blend of each marked mesh's material.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class EnvironmentOtherPlanet : MonoBehaviour
    {
    }
}
