/*
 * Empties an inventory automatically when it is full and the world object's setting selects the
 * destruct-when-full mode, then fires a linked interactive action. The world object should be set
 * before the inventory, so that the check made on assignment can apply; after that, every content
 * change rechecks.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class MachineDestructInventoryIfFull : MonoBehaviour
    {
        public ActionnableInteractive actionnableInteractiveToAction = null;
        private WorldObject _worldObject = null;
        private Inventory _inventory = null;

        public void SetWorldObjectForDestructIfFull(WorldObject worldObject)
        {
            _worldObject = worldObject;
        }

        public void SetDestructInventoryInventory(Inventory inventory)
        {
            _inventory = inventory;
            // Plain assignment replaces any handler already on this delegate instead of adding to
            // it.
            _inventory.inventoryContentModified = OnInventoryModified;
            TryToCleanInventory();
        }

        private void TryToCleanInventory()
        {
            if(_worldObject != null && _worldObject.GetSetting() == (int)DataConfig.MachineAlarmReactorDestructMode.DestructWhenInventoryIsFull 
                && _inventory.IsFull())
            {
                InventoriesHandler.Instance.RemoveAndDestroyAllItemsFromInventory(_inventory);
                // Called without a null check whenever the inventory is cleared, so
                // actionnableInteractiveToAction must be assigned.
                actionnableInteractiveToAction.OnActionInteractive(true);
            }
        }

        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            TryToCleanInventory();
        }
    }
}
