using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Locks every item in the inventory and keeps Update running only until every item has reached
    /// lock stage 1.
    /// </summary>
    public class InventoryLockContent : MonoBehaviour
    {
        private Inventory _inventory;
        private List<WorldObject> _worldObjectsThatStartedLockProcess = new List<WorldObject>();
        public bool defaultLockTime = true;
        public float lockTime;


        /// <summary>
        /// Disable updates for start if there is no inventory
        /// Subscribe for new items and do first check
        /// </summary>
        private void Start()
        {
            if (gameObject != null && GetComponent<InventoryAssociated>() != null)
            {
                GetComponent<InventoryAssociated>().GetInventory(delegate (Inventory inventory)
                {
                    if (this != null && gameObject != null)
                    {
                        _inventory = inventory;
                        // Keeps Update from running before the first lock pass has set lock times.
                        enabled = false;
                        _inventory.inventoryContentModified += OnInventoryModified;
                        // The "move all" action is hidden for this inventory.
                        _inventory.SetDisplayOptions(new InventoryDisplayOptions() { showMoveAll = false });
                        FirstInventoryCheck();
                    }
                });
            }
        }


        /// <summary>
        /// Do first check by setting the lock time of all items and activation of updates
        /// </summary>
        private void FirstInventoryCheck()
        {
            // Items already present when the game starts are locked with no delay.
            InventoriesHandler.Instance.LockInventoryContent(_inventory, true, 0.0f);
            enabled = true;
        }


        /// <summary>
        /// Set the lock time of all items and activation of updates
        /// </summary>
        /// <param name="obj">ignored here</param>
        /// <param name="added">ignored here</param>
        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            // Each change restarts the lock pass for all items, using the global delay unless
            // defaultLockTime is cleared.
            InventoriesHandler.Instance.LockInventoryContent(_inventory, true, defaultLockTime ? GameConfig.timeBeforeLockInInventory : lockTime);
            enabled = true;
        }


        /// <summary>
        /// Each frame: Refresh the count when the lock time is reached for items
        /// </summary>
        private void Update()
        {
            // An empty or missing inventory has nothing to wait for, so per-frame work stops.
            if (_inventory == null || _inventory.IsEmpty())
            {
                enabled = false;
                return;
            }
            ReadOnlyCollection<WorldObject> worldObjects = _inventory.GetInsideWorldObjects();
            bool allWorldObjectHaveEndedTheirLocking = true;
            foreach (WorldObject wo in worldObjects)
            {
                if (wo.GetLockStage() >= 1)
                {
                    // This runs once for each item that is already locked, on every frame the
                    // component stays enabled.
                    _inventory.RefreshDisplayerContent();
                }
                else
                {
                    allWorldObjectHaveEndedTheirLocking = false;
                }
            }
            if (!allWorldObjectHaveEndedTheirLocking)
            {
                _inventory.ReEnableRefreshDisplayBlocks();
            }
            // Stays enabled while any item is still below stage 1. The next modification
            // re-enables it.
            enabled = !allWorldObjectHaveEndedTheirLocking;
        }


        /// <summary>
        /// Unsubscribing
        /// </summary>
        private void OnDestroy()
        {
            if (_inventory != null)
            {
                _inventory.inventoryContentModified -= OnInventoryModified;
            }
        }
    }
}
