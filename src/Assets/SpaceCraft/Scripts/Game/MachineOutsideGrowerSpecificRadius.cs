using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class MachineOutsideGrowerSpecificRadius : MachineGrowerBase
    {
        // Indexes of the things to grow that use a specific radius
        public List<int> indexOfObjectToSpaw;

        // Set the specifc radius for the object of the index
        public List<float> specificRadius;

        /// <summary>
        /// Looks up the radius for a thingsToGrow index through the parallel lists. Returns 0 when
        /// the index is not listed, which the grower reads as its default radius.
        /// </summary>
        public float GetRadiusForObject(int _index)
        {
            if(indexOfObjectToSpaw.Contains(_index))
            {
                return specificRadius[indexOfObjectToSpaw.IndexOf(_index)];
            }
            return 0f;
        }
    }
}
