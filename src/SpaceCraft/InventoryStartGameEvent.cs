/*
 * Starts its listed game events whenever its inventory is found full. Start waits for the
 * associated inventory, stores it and checks it once, then watches it so every content change
 * repeats the check; OnDestroy ends the watch.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class InventoryStartGameEvent : MonoBehaviour
    {
        public List<GameEvent> gameEvents;

        private Inventory _inventory;

        void Start()
        {
            if (GetComponent<InventoryAssociated>() != null)
            {
                GetComponent<InventoryAssociated>().GetInventory(inventory =>
                {
                    if (gameObject != null) // object not destroyed
                    {
                        _inventory = inventory;
                        OnInventoryModified(null, false);
                        InventoriesHandler.Instance.BeginInventoryWatch(_inventory);
                        _inventory.inventoryContentModified += OnInventoryModified;
                    }
                });
            }
        }

        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            // Full means the item count equals the inventory size. Each change that leaves the
            // inventory full launches every event again.
            if (_inventory.GetSize() == _inventory.GetInsideWorldObjects().Count)
            {
                LaunchEvents();
            }
        }

        private void LaunchEvents()
        {
            foreach (GameEvent gameEvent in gameEvents)
            {
                gameEvent.StartEvent();
            }
        }

        private void OnDestroy()
        {
            if (_inventory != null && InventoriesHandler.Instance != null)
            {
                _inventory.inventoryContentModified -= OnInventoryModified;
                InventoriesHandler.Instance.StopInventoryWatch(_inventory);
            }
        }
    }
}
