/*
 * Marks a water area and flags whether WaterHandler should leave it out of its underwater checks.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class WaterVolume : MonoBehaviour
    {
        public bool ignoreForEnergyDetection = false;

        public bool GetIgnoreForEnergyDetection() { return ignoreForEnergyDetection; }
    }
}
