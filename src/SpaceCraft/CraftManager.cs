/*
 * Static crafting entry points used by crafter actions: one adds the crafted item to the player's
 * backpack and can draw missing ingredients from the player's equipment, the other spawns the item
 * in the world at the crafter's spawn point. A single static _crafting flag blocks any new craft
 * until the asynchronous callbacks of the current one clear it. Both paths increment a static
 * craft total, seeded from the save through SetTotalCraftedObjects, which drives the crafted-count
 * achievements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public static class CraftManager
    {

        /// <summary>
        /// ItemsContainsStatus gives one bool per ingredient, aligned by index with groupsNeeded;
        /// each missing ingredient found in the equipment is flipped to true and remembered as
        /// coming from there. Equipment comes from the active player controller, not from the
        /// playerController argument. The return value is craftability, so true is also returned
        /// when a craft in progress blocked this one.
        /// </summary>
        public static bool TryToCraftInInventory(ActionCrafter sourceCrafter, PlayerMainController playerController, GroupItem groupItem)
        {
            List<Group> groupsNeeded = groupItem.GetRecipe().GetIngredientsGroupInRecipe();
            Inventory playerInventory = playerController.GetPlayerBackpack().GetInventory();
            List<bool> containsItemStatus = playerInventory.ItemsContainsStatus(groupsNeeded);
            var freeCraft = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft();

            var playerEquipment = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerEquipment();
            var groupsUsedFromEquipment = new List<Group>();
            if (containsItemStatus.Contains(false))
            {
                List<bool> containsItemStatusInEquipment = playerEquipment.GetInventory().ItemsContainsStatus(groupsNeeded);
                for (int i = 0; i < containsItemStatusInEquipment.Count; i++)
                {
                    if (!containsItemStatus[i] && containsItemStatusInEquipment[i])
                    {
                        containsItemStatus[i] = true;
                        groupsUsedFromEquipment.Add(groupsNeeded[i]);
                    }
                }
            }
            // Free craft makes the recipe craftable even with every ingredient missing.
            bool craftable = !containsItemStatus.Contains(false) || freeCraft;
            if (craftable && !_crafting)
            {
                // A full backpack is rejected only for recipes with no ingredients or under free
                // craft; these early returns leave _crafting false.
                if(groupsNeeded.Count < 1 &&playerInventory.IsFull())
                {
                    Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_InventoryFull", 2f, "", "");
                    return false;
                }
                else if(freeCraft && playerInventory.IsFull())
                {
                    Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_InventoryFull", 2f, "", "");
                    return false;
                }
                _crafting = true;
                sourceCrafter.CraftAnimation(groupItem, true);
                // Both inventories are enlarged by _tempSpaceInInventory while equipment items are
                // involved; the matching negative calls in the callbacks below undo it.
                if (groupsUsedFromEquipment.Count > 0)
                {
                    InventoriesHandler.Instance.SetInventorySize(playerEquipment.GetInventory(), _tempSpaceInInventory, Vector3.zero, null);
                    InventoriesHandler.Instance.SetInventorySize(playerInventory, _tempSpaceInInventory, Vector3.zero, null);
                }

                // The new item is added only after the equipment destruction callback fires, and
                // _crafting is cleared in the add callback whatever its success value.
                InventoriesHandler.Instance.RemoveItemsFromInventory(groupsNeeded, playerInventory, true, true, null);
                playerEquipment.DestroyItemsFromEquipment(groupsUsedFromEquipment, delegate (bool a)
                {
                    InventoriesHandler.Instance.AddItemToInventory(groupItem, playerInventory, delegate (bool success, int woId)
                    {
                        _crafting = false;

                        // When an ingredient came from equipment and the result is equipable, the
                        // new item is moved from the backpack into the equipment with modification
                        // watching on, and the temporary space is removed only after that transfer
                        // completes; otherwise it is removed right away.
                        if (groupsUsedFromEquipment.Count > 0 && groupItem != null && groupItem.GetEquipableType() != DataConfig.EquipableType.Null)
                        {
                            playerEquipment.WatchForModifications(enabled: true);
                            InventoriesHandler.Instance.TransferItem(playerInventory, playerEquipment.GetInventory(), WorldObjectsHandler.Instance.GetWorldObjectViaId(woId), delegate (bool a)
                            {
                                if (groupsUsedFromEquipment.Count > 0)
                                {
                                    playerEquipment.WatchForModifications(enabled: false);
                                    InventoriesHandler.Instance.SetInventorySize(playerEquipment.GetInventory(), -_tempSpaceInInventory, Vector3.zero, null);
                                    InventoriesHandler.Instance.SetInventorySize(playerInventory, -_tempSpaceInInventory, Vector3.zero, null);
                                }
                            });
                        }
                        else
                        {
                            if (groupsUsedFromEquipment.Count > 0)
                            {
                                playerEquipment.WatchForModifications(enabled: false);
                                InventoriesHandler.Instance.SetInventorySize(playerEquipment.GetInventory(), -_tempSpaceInInventory, Vector3.zero, null);
                                InventoriesHandler.Instance.SetInventorySize(playerInventory, -_tempSpaceInInventory, Vector3.zero, null);
                            }
                        }
                    });
                });
                // Counted as soon as the craft starts, before any of the asynchronous steps
                // finish.
                AddOneToTotalCraft();
            }

            return craftable;
        }
        /// <summary>
        /// Needs all ingredients in the backpack with no equipment fallback and no full-inventory
        /// check. Ingredients are removed only after a non-null object has spawned; a null spawn
        /// clears the flag and consumes nothing, yet the craft total is still incremented.
        /// </summary>
        public static bool TryToCraftInWorld(ActionCrafter sourceCrafter, PlayerMainController playerController, GroupItem groupItem)
        {
            List<Group> constructibleRecipeGroups = groupItem.GetRecipe().GetIngredientsGroupInRecipe();
            Inventory playerInventory = playerController.GetPlayerBackpack().GetInventory();
            bool containsItems = playerInventory.ContainsItems(constructibleRecipeGroups);
            bool freeCraft = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft();
            bool craftable = containsItems || freeCraft;
            if (craftable && !_crafting)
            {
                _crafting = true;
                WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(groupItem, sourceCrafter.GetSpawnPosition(), sourceCrafter.GetSpawnRotation(), true, true, true, false, delegate (GameObject newSpawnedObject)
                {
                    if (newSpawnedObject != null)
                    {
                        sourceCrafter.PlayCraftSound();
                        InventoriesHandler.Instance.RemoveItemsFromInventory(constructibleRecipeGroups, playerInventory, true, true, delegate (bool success)
                        {
                            _crafting = false;
                        });
                    }
                    else
                    {
                        _crafting = false;
                    }
                });
                AddOneToTotalCraft();
            }

            return craftable;
        }

        /// <summary>
        /// Amount added to both the backpack and the equipment inventory for the duration of an
        /// equipment-assisted craft, then subtracted again.
        /// </summary>
        private static int _tempSpaceInInventory = 50;
        /// <summary>
        /// Shared by both craft methods and cleared only inside their asynchronous callbacks.
        /// </summary>
        private static bool _crafting = false;

        /// <summary>
        /// Overwrites the total without running the achievement checks.
        /// </summary>
        public static void SetTotalCraftedObjects(int _totalCraftFromDb)
        {
            _totalCraft = _totalCraftFromDb;
        }
        static int _totalCraft;
        public static int GetTotalCraftedObjects()
        {
            return _totalCraft;
        }
        /// <summary>
        /// Expects an AchievementsHandler to be registered with Managers, since the lookup result
        /// is used directly.
        /// </summary>
        public static void AddOneToTotalCraft()
        {
            _totalCraft++;
            Managers.GetManager<AchievementsHandler>().CraftedNumberVerifications(_totalCraft);
        }
    }

}
