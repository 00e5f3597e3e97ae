/*
 * Keeps a FlockController's population in step with what sits in the machine's associated
 * inventory. Start scales the per-item count by the performance level, fetches the inventory
 * through a callback, subscribes to its changes and adds children for items already inside. Each
 * added or removed item whose subcategory is authorized adds or removes children built from its
 * growable group's prefab. A sibling MachineFlockSpawnerCountConditions can set a per-subcategory
 * count, and a sibling MachineFlockSpawnerInteractive is told of each change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Find a flock of creatures defined by authorizedSubCategoryToSpawn (like "larvae")
    /// will add numberOfFlockChildPerItem child to the controller with numberOfFlockChildPerItem subitems  per item
    /// </summary>
    public class MachineFlockSpawner : MachineGrowerBase
    {
        public FlockController flockController;
        public List<DataConfig.ItemSubCategory> authorizedSubCategoryToSpawn;
        [Tooltip("Each larvae will add this number to the flock")]
        public int numberOfFlockChildPerItem;
        [Tooltip("If performances are very low, set a minimum of creatures to spawn")]
        public int minimumCreatureIfPerformanced;

        private Inventory _inventory;

        // Start is called before the first frame update
        void Start()
        {
            // The reduced value overwrites the serialized field, so every later add and removal
            // uses the same count and they stay balanced.
            numberOfFlockChildPerItem = Performances.ReduceIntAccordingToLevel(numberOfFlockChildPerItem, 30, minimumCreatureIfPerformanced);
            // Setup is skipped when the reduced count is zero, unless a count-conditions component
            // can still supply counts per subcategory.
            if (numberOfFlockChildPerItem > 0 || GetComponent<MachineFlockSpawnerCountConditions>() != null)
            {
                // get worldUnit inventory
                InventoryAssociatedProxy inventoryAssociated = GetComponent<InventoryAssociatedProxy>();
                if (inventoryAssociated != null)
                {
                    // The inventory arrives through a callback, so _inventory stays null until it
                    // fires, and OnDestroy checks for that before unsubscribing.
                    inventoryAssociated.GetInventory((inventory, wo) =>
                    {
                        _inventory = inventory;
                        InventoriesHandler.Instance.BeginInventoryWatch(_inventory);
                        _inventory.inventoryContentModified += OnInventoryModified;
                        // Items already inside before the subscription raise no modification
                        // event, so they are added here once.
                        if (_inventory.GetInsideWorldObjects().Count > 0)
                        {
                            AddInventoryFlockChildren();
                        }
                    });
                }
            }
        }

        private void OnDestroy()
        {
            // Cleanup is skipped when the inventory never arrived or the handler singleton is
            // already gone.
            if (_inventory != null && InventoriesHandler.Instance != null)
            {
                _inventory.inventoryContentModified -= OnInventoryModified;
                InventoriesHandler.Instance.StopInventoryWatch(_inventory);
            }
        }

        /// <summary>
        /// Add everything on your inventory if something is wrong somewhere
        /// </summary>
        private void AddInventoryFlockChildren()
        {
            foreach (WorldObject item in _inventory.GetInsideWorldObjects())
            {
                AddOrRemoveIfAuthorized(item, true);
            }
        }

        /// <summary>
        /// Inventory has been updated, refresh flock
        /// </summary>
        /// <param name="worldObjectModified"></param>
        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            AddOrRemoveIfAuthorized(worldObjectModified, added);
        }

        /// <summary>
        /// Validate or not the flock child and add to flock
        /// </summary>
        /// <param name="worldobject"></param>
        /// <param name="add"></param>
        private void AddOrRemoveIfAuthorized(WorldObject worldobject, bool add)
        {
            if (this.gameObject == null)
            {
                return;
            }

            MachineFlockSpawnerCountConditions machineFlockSpawnerCountConditions = GetComponent<MachineFlockSpawnerCountConditions>();

            // Same gate as in Start: no count from either source means nothing to add or remove.
            if (numberOfFlockChildPerItem == 0 && machineFlockSpawnerCountConditions == null)
            {
                return;
            }

            if (worldobject.GetGroup() is GroupItem groupItem)
            {
                if (authorizedSubCategoryToSpawn.Contains(groupItem.GetItemSubCategory()))
                {
                    int numberOfFlockChildPerItemToUse = numberOfFlockChildPerItem;
                    // Counts are matched by position, taking the entry at the same index as the
                    // subcategory in GetSubCategories. Example: subcategories [A, B] and counts
                    // [5, 12] give 12 children for an item of subcategory B, whatever
                    // numberOfFlockChildPerItem holds.
                    if (machineFlockSpawnerCountConditions != null && machineFlockSpawnerCountConditions.GetSubCategories().Contains(groupItem.GetItemSubCategory()))
                    {
                        numberOfFlockChildPerItemToUse = machineFlockSpawnerCountConditions.GetCountForCategories()[machineFlockSpawnerCountConditions.GetSubCategories().IndexOf(groupItem.GetItemSubCategory())];
                    }

                    // An item with no growable group has no prefab to spawn, so it changes nothing
                    // and the interactive component is not notified.
                    if (groupItem.GetGrowableGroup() == null)
                    {
                        return;
                    }

                    if (add)
                    {
                        // The child added is the prefab of the growable group, not of the item's
                        // own group.
                        flockController.AddToFlock(groupItem.GetGrowableGroup().GetAssociatedGameObject(), numberOfFlockChildPerItemToUse);
                    }
                    else
                    {
                        flockController.RemoveFromFlock(groupItem.GetGrowableGroup().GetAssociatedGameObject(), numberOfFlockChildPerItemToUse);
                    }

                    // if has interactive script, notify
                    if (GetComponent<MachineFlockSpawnerInteractive>() != null)
                    {
                        // Called after the flock change with the same add flag, so shown objects
                        // follow what was added or removed.
                        GetComponent<MachineFlockSpawnerInteractive>().OnSpawnChange(groupItem, add);
                    }
                }
            }
        }
    }
}
