/*
 * Picks loot groups from InventoryLootStage assets, either from the stage matching the world's
 * terraform progress or from one fixed asset for world instances. The WorldUnitsHandler is looked
 * up lazily and cached on first use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class InventoryLootHandler : MonoBehaviour
    {
        public List<InventoryLootStage> lootTerraStages;
        public InventoryLootStage lootWorldInstances;
        private WorldUnitsHandler _worldUnitsHandler;

        /// <summary>
        /// Will return a random groupData based on the access links between TerraformStage and InventoryLootStage
        /// </summary>
        /// <returns></returns>
        public GroupData GetLootDepedingOnTerraStage(bool boostedLoot)
        {
            if (_worldUnitsHandler == null)
            {
                _worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            }
            // Returns no loot until the world unit values are initialized.
            if (_worldUnitsHandler == null || !_worldUnitsHandler.AreUnitsInited()) { return null; }
            InventoryLootStage selectedLootStage = null;
            // Walks the stages in list order and keeps the last one whose terraform stage the
            // world values have reached; the first stage that fails ends the search, so the list
            // must be ordered from earliest to latest stage.
            foreach (InventoryLootStage inventoryLootStage in lootTerraStages)
            {
                if (!_worldUnitsHandler.IsWorldValuesAreBetweenStages(inventoryLootStage.GetTerraformStage()))
                {
                    break;
                }
                if (inventoryLootStage != null)
                {
                    selectedLootStage = inventoryLootStage;
                }
            }
            return selectedLootStage.GetLoot(boostedLoot);
        }


        public GroupData GetLootDependingOnInstanceRarity(int instanceRarityLevel)
        {
            return lootWorldInstances.GetLoot(instanceRarityLevel);
        }
    }
}
