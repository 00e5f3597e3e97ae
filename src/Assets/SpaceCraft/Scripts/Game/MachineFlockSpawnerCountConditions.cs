using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// This used by MachineFlockSpawner to define a min/max flock number if the inventory object is of the specified subcategories
    /// </summary>
    public class MachineFlockSpawnerCountConditions : MonoBehaviour
    {
        // If the item is in this subcategory...
        public List<DataConfig.ItemSubCategory> subCategories;

        // Then spawn (add to flock)...
        public List<int> countForCategories;

        /// <summary>
        /// subCategories and countForCategories are parallel. countForCategories needs at least as
        /// many entries, as MachineFlockSpawner reads it at the subcategory's position.
        /// </summary>
        public List<DataConfig.ItemSubCategory> GetSubCategories()
        {
            return this.subCategories;
        }

        public List<int> GetCountForCategories()
        {
            return this.countForCategories;
        }
    }
}
