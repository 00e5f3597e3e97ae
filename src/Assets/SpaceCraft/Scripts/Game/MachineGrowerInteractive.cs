/*
 * Turns every object in toShowOnGrowing on or off together, following the growing status it is
 * given.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class MachineGrowerInteractive : MonoBehaviour
    {
        public List<GameObject> toShowOnGrowing;

        public void SetGrowingStatus(bool isGrowing)
        {
            foreach (GameObject gameObject in toShowOnGrowing)
            {
                gameObject.SetActive(isGrowing);
            }
        }
    }
}
