/*
 * Manages the player's equipment inventory and applies each equipped item's effect to the other
 * player components. Items move between the backpack and the equipment inventory through
 * InventoriesHandler. The callback of each successful transfer runs UpdateAfterEquipmentChange,
 * which switches on the item's equipable type to resize inventories and update gauges, multitool
 * states, movement, HUD flags and shared player data. SetInventory must run before InitEquipment,
 * which authorizes equipment groups and then replays every equipped item with isFirstInit set. A
 * reference-counted subscription to the equipment inventory sends content changes caused by
 * resizes or removals through the same update path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerEquipment : MonoBehaviour
    {
        /// <summary>
        /// Backpack inventory, fetched lazily from PlayerBackpack by DefinePlayerInventory before
        /// any transfer.
        /// </summary>
        private Inventory playerInventory;
        private Inventory equipmentInventory;
        private bool hasCleanConstructionChip;
        private bool hasCompassChip;
        private int deconstructorLevel;
        private bool hasMapChip;
        /// <summary>
        /// Number of outstanding WatchForModifications(true) calls; the callback stays subscribed
        /// while this is above zero.
        /// </summary>
        private int _watchCount;

        #region Equipment

        public void InitEquipment()
        {
            // Only groups in the Equipment category are authorized for the equipment inventory.
            foreach (var group in GroupsHandler.GetGroupsItem())
            {
                if (group.GetItemCategory() == DataConfig.ItemCategory.Equipment)
                {
                    equipmentInventory.AddAuthorizedGroup(group);
                }
            }

            UpdateOnFirstEquipmentInit();
        }

        public void SetInventory(Inventory _equipmentInventory)
        {
            equipmentInventory = _equipmentInventory;
        }

        public Inventory GetInventory()
        {
            return equipmentInventory;
        }

        private void DefinePlayerInventory()
        {
            if (playerInventory != null)
            {
                return;
            }

            // Cached after the first lookup, so later calls return at once.
            playerInventory = GetComponent<PlayerBackpack>().GetInventory();
        }

        public void AddItemInEquipment(WorldObject worldObject)
        {
            // Constructibles and vehicle equipment never go into the player's equipment.
            if (worldObject.GetGroup() is GroupConstructible) return;

            DefinePlayerInventory(); 

            GroupItem groupItemToRemove = worldObject.GetGroup() as GroupItem;
            if (groupItemToRemove.GetItemSubCategory() == DataConfig.ItemSubCategory.VehicleEquipment) return;
            
            // Add to equipment only if no other item with  the same equipable type already exists in the equipment
            if (!Inventory.HasSameEquipableTypeItemInEquipment(equipmentInventory, groupItemToRemove))
            {
                // The transfer completes through a callback. Effects are applied only on success;
                // a failed transfer changes no player state here.
                InventoriesHandler.Instance.TransferItem(playerInventory, equipmentInventory, worldObject, (success) => {
                    if (success)
                    {
                        UpdateAfterEquipmentChange(worldObject, true);
                    }
                    else
                    {
                        InventoriesHandler.Instance.CheckInventoryWatchAndDirty(playerInventory);
                        InventoriesHandler.Instance.CheckInventoryWatchAndDirty(equipmentInventory);
                    }
                });
            }
        }

        public void RemoveItemFromEquipment(WorldObject worldObject)
        {
            DefinePlayerInventory();
            // Items that are not in the equipment are ignored, and no transfer is started.
            if (equipmentInventory.GetInsideWorldObjects().Contains(worldObject))
            {
                InventoriesHandler.Instance.TransferItem(equipmentInventory, playerInventory, worldObject, (success) => {
                    if (success)
                    {
                        UpdateAfterEquipmentChange(worldObject, false);
                    }
                    else
                    {
                        InventoriesHandler.Instance.CheckInventoryWatchAndDirty(playerInventory);
                        InventoriesHandler.Instance.CheckInventoryWatchAndDirty(equipmentInventory);
                    }
                });
            }
        }

        void InventoryModifiedCallback(WorldObject droppedWorldObject, bool added)
        {
            UpdateAfterEquipmentChange(droppedWorldObject, added);
        }

        /// <summary>
        /// Reference counting lets nested operations share one subscription. For example, two
        /// enables followed by one disable leave the callback attached; it is removed only when the
        /// count returns to zero.
        /// </summary>
        public void WatchForModifications(bool enabled)
        {
            if (enabled)
            {
                if (_watchCount == 0)
                {
                    equipmentInventory.inventoryContentModified += InventoryModifiedCallback;
                }
                ++_watchCount;
            }
            else
            {
                --_watchCount;
                if (_watchCount == 0)
                {
                    equipmentInventory.inventoryContentModified -= InventoryModifiedCallback;
                }
            }
        }

        public void DestroyItemsFromEquipment(List<Group> usedGroups, Action<bool> callback = null)
        {
            if (usedGroups.Count > 0)
            {
                DefinePlayerInventory(); 
                WatchForModifications(true);
                // While watching, any content change during the removal runs
                // InventoryModifiedCallback, so the effects of removed items are undone through
                // UpdateAfterEquipmentChange.
                InventoriesHandler.Instance.RemoveItemsFromInventory(usedGroups, equipmentInventory, true, true, (success) => { 
                    WatchForModifications(false);
                    if (callback != null) callback(success); 
                });
            }
            else
            {
                // An empty list counts as success without touching any inventory.
                if (callback != null) callback(true);
            }
        }

        // Update necessary component and values after an equipment change.
        void UpdateOnFirstEquipmentInit()
        {
            // Because isFirstInit is set, backpack and equipment resizing, the jetpack status
            // update and skin handling are skipped. Every other effect is reapplied for each
            // stored item.
            foreach (WorldObject equpmentWo in equipmentInventory.GetInsideWorldObjects())
            {
                UpdateAfterEquipmentChange(equpmentWo, true, true);
            }
        }

        public void UpdateAfterEquipmentChange(WorldObject worldObject, bool hasBeenAdded, bool isFirstInit = false)
        {
            GroupItem usedGroupItem = worldObject.GetGroup() as GroupItem;
            // Distance along the aim ray of the point that is passed to SetInventorySize.
            float aimDistance = 0.7f;

            // BACKPACK
            if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.BackpackIncrease && !isFirstInit)
            {
                // Transfer any leftover for the player in deposit
                InventoriesHandler.Instance.SetInventorySize(playerInventory, hasBeenAdded ? usedGroupItem.GetGroupValue() : -usedGroupItem.GetGroupValue(), GetComponent<PlayerAimController>().GetAimRay().GetPoint(aimDistance));
                // The size change above is signed: a backpack with group value 12 grows the
                // inventory by 12 when equipped and shrinks it by 12 when removed. The tier is the
                // last character of the group id parsed as an integer, so an id ending in 2 gives
                // tier 2.
                PlayersDataManager.Instance.SetBackpackStatus(hasBeenAdded, int.Parse(usedGroupItem.id[^1..]));
            }


            // EQUIPMENT
            if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.EquipmentIncrease && !isFirstInit)
            {
                // Watching during the resize sends any content change it causes through
                // InventoryModifiedCallback. The watch is released in the resize callback.
                WatchForModifications(true);
                InventoriesHandler.Instance.SetInventorySize(equipmentInventory, hasBeenAdded ? usedGroupItem.GetGroupValue() : -usedGroupItem.GetGroupValue(), GetComponent<PlayerAimController>().GetAimRay().GetPoint(aimDistance), (success) => {
                    WatchForModifications(false);
                });
            }

            // OXYGEN TANK
            if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.OxygenTank)
            {
                // The gauge handler reads the whole equipment inventory, so the same call serves
                // both adding and removing.
                GetComponent<PlayerGaugesHandler>().UpdateGaugesDependingOnEquipment(equipmentInventory);
            }

            // AIR FILTER
            if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.AirFilter)
            {
                GetComponent<PlayerGaugesHandler>().SetHasRebreather(equipmentInventory);
            }

            // TOOL
            var playerTool = GetComponent<PlayerMultitool>();
            // All multitool effects are skipped when the player has no PlayerMultitool.
            if (playerTool != null)
            {
                // LIGHT
                if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.MultiToolLight)
                {
                    if (hasBeenAdded)
                    {
                        // The light receives the item's group value on both equip and unequip.
                        playerTool.SetCanUseLight(true, usedGroupItem.GetGroupValue());
                    }
                    if (!hasBeenAdded)
                    {
                        playerTool.SetCanUseLight(false, usedGroupItem.GetGroupValue());
                    }
                }

                // DECONSTRUCT
                if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.MultiToolDeconstruct)
                {
                    if (hasBeenAdded)
                    {
                        playerTool.AddEnabledState(DataConfig.MultiToolState.Deconstruct);
                    }
                    if (!hasBeenAdded)
                    {
                        playerTool.RemoveEnabledState(DataConfig.MultiToolState.Deconstruct);
                    }

                    if (hasBeenAdded)
                    {
                        // The group value becomes the deconstructor level; unequipping resets it
                        // to 0.
                        deconstructorLevel =  usedGroupItem.GetGroupValue();
                    }
                    else
                    {
                        deconstructorLevel = 0;
                    }
                }

                // BUILD
                if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.MultiToolBuild)
                {
                    if (hasBeenAdded)
                    {
                        playerTool.AddEnabledState(DataConfig.MultiToolState.Build);
                    }
                    if (!hasBeenAdded)
                    {
                        playerTool.RemoveEnabledState(DataConfig.MultiToolState.Build);
                    }
                }

                // MINE SPEED
                if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.MultiToolMineSpeed)
                {
                    if (hasBeenAdded)
                    {
                        // Unequipping sets the mining time reducer to 0 rather than restoring an
                        // earlier value.
                        playerTool.GetMultiToolMine().SetMineTimeReducer(usedGroupItem.GetGroupValue());
                    }
                    if (!hasBeenAdded)
                    {
                        playerTool.GetMultiToolMine().SetMineTimeReducer(0);
                    }
                }
            }

            // MOVEMENT
            var playerMovable = GetComponent<PlayerMovable>();
            if (playerMovable != null)
            {
                if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.Speed)
                {
                    if (hasBeenAdded)
                    {
                        // The group value is passed as a percentage change to move speed; removal
                        // resets it to 0.
                        playerMovable.SetMoveSpeedChangePercentage(usedGroupItem.GetGroupValue());
                    }
                    if (!hasBeenAdded)
                    {
                        playerMovable.SetMoveSpeedChangePercentage(0);
                    }
                }

                if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.Jetpack)
                {
                    if (hasBeenAdded)
                    {
                        // The group value is a percentage, so 150 gives a jetpack factor of 1.5;
                        // removal sets the factor to 0.
                        playerMovable.SetJetpackFactor((float)usedGroupItem.GetGroupValue() / 100f);
                    }
                    if (!hasBeenAdded)
                    {
                        playerMovable.SetJetpackFactor(0);
                    }

                    if (!isFirstInit)
                    {
                        // Uses the same last-character tier rule as the backpack.
                        PlayersDataManager.Instance.SetJetpackStatus(hasBeenAdded, int.Parse(usedGroupItem.id[^1..]));
                    }
                }
            }

            // Others
            if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.CompassHUD)
            {
                hasCompassChip = hasBeenAdded;
                // The compass canvas is shown or hidden together with the flag.
                Managers.GetManager<CanvasCompass>().SetStatus(hasBeenAdded);
            }

            if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.MultiToolCleanConstruction)
            {
                hasCleanConstructionChip = hasBeenAdded;
            }

            if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.MapChip)
            {
                hasMapChip = hasBeenAdded;
            }

            if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.PinChip)
            {
                if (hasBeenAdded)
                {
                    // The group value sets the maximum number of pinned recipes; removal sets it
                    // to 0.
                    Managers.GetManager<CanvasPinedRecipes>().SetMaxPinedItems(usedGroupItem.GetGroupValue());
                }
                else
                {
                    Managers.GetManager<CanvasPinedRecipes>().SetMaxPinedItems(0);
                }
            }

            if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.Skin && !isFirstInit)
            {
                // The shared skin status is the group value when a skin is equipped and 0 when it
                // is removed.
                PlayersDataManager.Instance.SetSkinStatus (hasBeenAdded ? usedGroupItem.GetGroupValue() : 0);
                if (hasBeenAdded)
                {
                    var playerController = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                    Managers.GetManager<WindowsHandler>().CloseAllWindows();
                    playerController.GetComponent<PlayerThirdPersonView>().PlayEmote(2, true);
                }
            }

        }
        #endregion

        public bool GetHasCleanConstructionChip()
        {
            return hasCleanConstructionChip;
        }

        public bool GetHasCompassChip()
        {
            return hasCompassChip;
        }

        public int GetDeconstructorLevel()
        {
            return (deconstructorLevel);
        }

        public bool GetHasMapChip()
        {
            return (hasMapChip);
        }

        /// <summary>
        /// Returns the tier of the first item of the given type, read from the last character of
        /// its group id, or 0 when no such item is equipped.
        /// </summary>
        public static int GetEquipmentTier(DataConfig.EquipableType type, Inventory inventory)
        {
            foreach (WorldObject worldObject in inventory.GetInsideWorldObjects())
            {
                GroupItem usedGroupItem = worldObject.GetGroup() as GroupItem;

                if (usedGroupItem.GetEquipableType() == type)
                {
                    return int.Parse(usedGroupItem.id[^1..]);
                }
            }
            return 0;
        }

        public int GetCurrentBackpackTier()
        {
            return GetEquipmentTier(DataConfig.EquipableType.BackpackIncrease, equipmentInventory);
        }

        public int GetCurrentJetpackTier()
        {
            return GetEquipmentTier(DataConfig.EquipableType.Jetpack, equipmentInventory);
        }

        /// <summary>
        /// Unlike the tier lookups, this returns the group value of the first skin found, or 0 when
        /// none is equipped.
        /// </summary>
        public int GetCurrentSkinIndex()
        {
            foreach (WorldObject worldObject in equipmentInventory.GetInsideWorldObjects())
            {
                GroupItem usedGroupItem = worldObject.GetGroup() as GroupItem;

                if (usedGroupItem.GetEquipableType() == DataConfig.EquipableType.Skin)
                {
                    return usedGroupItem.GetGroupValue();
                }
            }
            return 0;
        }
    }
}
