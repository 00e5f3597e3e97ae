/*
 * Holds a PlanetList reference set in the inspector; it has no behaviour.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class PlanetScene : MonoBehaviour
    {
        public PlanetList planetList;
    }
}
