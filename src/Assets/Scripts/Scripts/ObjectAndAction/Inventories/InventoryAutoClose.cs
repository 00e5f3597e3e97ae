/*
 * Closes every open window when closeWhenFull is set and the inventory from the sibling
 * InventoryAssociated holds exactly as many objects as its size. It subscribes to
 * inventoryContentModified once the inventory arrives and unsubscribes on destroy.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class InventoryAutoClose : MonoBehaviour
    {
        public bool closeWhenFull;

        Inventory _inventory;

        private void Start()
        {
            if (GetComponent<InventoryAssociated>() != null)
                GetComponent<InventoryAssociated>().GetInventory((Inventory inventory) =>
                {
                    _inventory = inventory;
                    _inventory.inventoryContentModified += OnInventoryModified;
                });
        }

        void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            // Uses equality, so a count above the size after a shrink does not close the windows.
            if (closeWhenFull && _inventory.GetInsideWorldObjects().Count == _inventory.GetSize())
                Managers.GetManager<WindowsHandler>().CloseAllWindows();
        }

        private void OnDestroy()
        {
            if (_inventory != null)
                _inventory.inventoryContentModified -= OnInventoryModified;
        }
    }
}
