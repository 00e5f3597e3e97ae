/*
 * Turns the host world object's generation of one world unit on or off depending on whether a
 * linked inventory holds anything. SetReferenceInventory subscribes to content changes and
 * evaluates once right away. Each evaluation sets generation to zero when the inventory is empty
 * and otherwise calls ResetUnitGeneration, then asks the unit to recompute its totals.
 */
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldObjectAssociated))]
    public class WorldUnitGenerationViaInventory : MonoBehaviour
    {
        public DataConfig.WorldUnitType worldUnitType;

        Inventory inventory;
        WorldObjectAssociated worldObjectAssociated;

        public void SetReferenceInventory(Inventory _inventory)
        {
            this.inventory = _inventory;
            worldObjectAssociated = GetComponent<WorldObjectAssociated>();
            inventory.inventoryContentModified += OnInventoryModified;
            OnInventorySet();
        }

        void OnInventorySet()
        {
            // OnInventoryModified ignores these arguments and only looks at the current item
            // count.
            OnInventoryModified(null, true);
        }

        void OnInventoryModified(WorldObject _worldObjectModified, bool _added)
        {
            if (inventory.GetInsideWorldObjects().Count == 0)
            {
                worldObjectAssociated.GetWorldObject().SetUnitGeneration(worldUnitType, 0);
            }
            else
            {
                worldObjectAssociated.GetWorldObject().ResetUnitGeneration(worldUnitType);
            }

            Managers.GetManager<WorldUnitsHandler>().GetUnit(worldUnitType).ForceResetValues();
        }
    }
}
