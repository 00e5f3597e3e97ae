/*
 * Applies the game's death-penalty setting to a player who has just died and reports which penalty
 * was applied. With no consequences nothing happens. Inside a procedural instance, only items
 * generated by that instance are dropped on the floor. Elsewhere, the backpack is either partly
 * moved into a spawned canister or emptied, or the save or session is ended. Spawning the canister
 * and moving items both run through callbacks, so the returned status is known before the items
 * have moved.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    public static class DyingConsequencesHandler
    {
        public enum Status
        {
            None,
            DropItems,
            DropAllItems,
            Quit,
            PortalClosed
        }

        /// <summary>
        /// Base chance, in percent, that each backpack item is dropped under the DropSomeItems
        /// setting. It rises to 100 for small backpacks.
        /// </summary>
        private static float _percentageChanceToLoseItemOnDeathStandard = 50.0f;

        /// <summary>
        /// containerGroup is the group created as the canister that receives dropped items. Returns
        /// None whenever no penalty was applied, which includes an empty backpack and a death
        /// inside an instance.
        /// </summary>
        public static Status HandleDyingConsequences(PlayerMainController playerMainController, Group containerGroup)
        {
            DataConfig.GameSettingDyingConsequences currentDyingConsequences =
                Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetDyingConsequences();

            if (currentDyingConsequences == DataConfig.GameSettingDyingConsequences.NoConsequences)
            {
                return Status.None;
            }

            bool shouldPlayerBeRepawned = true;
            // A death inside an instance skips every other penalty. Only instance-generated
            // objects leave the backpack and equipment, and the method falls through to return
            // None.
            if (ProceduralInstancesHandler.Instance.IsInsideAnInstance(playerMainController.transform.position, true))
            {
                CheckInventoryForGeneratedObjects(playerMainController.GetPlayerBackpack().GetInventory());
                CheckInventoryForGeneratedObjects(playerMainController.GetPlayerEquipment().GetInventory());
                shouldPlayerBeRepawned = false;
            }
            else
            {
                if (currentDyingConsequences == DataConfig.GameSettingDyingConsequences.DropSomeItems)
                {
                    Inventory playerBackpackInventory = playerMainController.GetPlayerBackpack().GetInventory();
                    System.Collections.ObjectModel.ReadOnlyCollection<WorldObject> playerBackpackObjects =
                        playerBackpackInventory.GetInsideWorldObjects();
                    float percentageChanceToLoseItemOnDeath = (float)_percentageChanceToLoseItemOnDeathStandard;
                    // An empty backpack stops here with nothing to drop.
                    if (playerBackpackObjects.Count == 0) return Status.None;
                    // With four or fewer items every roll succeeds. For example, three items give
                    // a chance of 100, so all three are dropped unless their group marks them as
                    // not destroyable.
                    if (playerBackpackObjects.Count <= 4) percentageChanceToLoseItemOnDeath = 100;

                    List<WorldObject> droppedObjects = new List<WorldObject>();
                    if (shouldPlayerBeRepawned)
                    {
                        for (int i = playerBackpackObjects.Count - 1; i > -1; i--)
                        {
                            // Random.Range with ints returns 0 to 99, so a chance of 50 passes on
                            // rolls 0 to 49, which is half the time. Once 30 objects are
                            // collected, no more are added.
                            if (percentageChanceToLoseItemOnDeath > UnityEngine.Random.Range(0, 100)
                                && droppedObjects.Count < 30)
                            {
                                WorldObject currentWorldObject = playerBackpackObjects[i];
                                // Items whose GroupItem is flagged as not destroyable stay in the
                                // backpack.
                                if (!(currentWorldObject.GetGroup() is GroupItem gItem && gItem.GetCantBeDestroyed()))
                                {
                                    droppedObjects.Add(currentWorldObject);
                                }
                            }
                        }
                    }

                    if (droppedObjects.Count > 0)
                    {
                        // Everything inside this lambda runs only when the canister creation
                        // callback fires with the new GameObject.
                        SpawnAndReturnCanister(playerMainController.transform.position, containerGroup,
                            (GameObject canister) =>
                            {
                                InventoryAssociated inventoryAssociated =
                                    canister.GetComponent<InventoryAssociated>();
                                if (inventoryAssociated != null)
                                {
                                    inventoryAssociated.GetInventory((canisterInventory) =>
                                    {
                                        canister.AddComponent<InventoryDestroyWhenEmpty>()
                                            .SetReferenceInventory(canisterInventory);
                                        // The canister inventory is resized to 15 before any
                                        // transfer. The chosen objects are moved only inside the
                                        // resize callback, in the order they were collected, which
                                        // is from the last backpack slot backward.
                                        InventoriesHandler.Instance.SetInventorySize(canisterInventory, 15,
                                            Vector3.zero, (success) =>
                                            {
                                                foreach (WorldObject droppedObject in droppedObjects)
                                                {
                                                    InventoriesHandler.Instance.TransferItem(playerBackpackInventory,
                                                        canisterInventory, droppedObject, null);
                                                }
                                            });
                                    });
                                }
                            });
                        // Returned as soon as the canister is requested, not after the transfer
                        // finishes.
                        return Status.DropItems;
                    }

                    return Status.None;
                }
                else if (currentDyingConsequences == DataConfig.GameSettingDyingConsequences.DropAllItems)
                {
                    Inventory playerBackpackInventory = playerMainController.GetPlayerBackpack().GetInventory();
                    System.Collections.ObjectModel.ReadOnlyCollection<WorldObject> playerBackpackObjects =
                        playerBackpackInventory.GetInsideWorldObjects();

                    // Iterating backward keeps the remaining indexes valid if each removal shrinks
                    // the collection.
                    for (int i = playerBackpackObjects.Count - 1; i > -1; i--)
                    {
                        WorldObject currentWorldObject = playerBackpackObjects[i];
                        if (!(currentWorldObject.GetGroup() is GroupItem gItem && gItem.GetCantBeDestroyed()))
                        {
                            InventoriesHandler.Instance.RemoveItemFromInventory(currentWorldObject,
                                playerBackpackInventory, true);
                        }
                    }

                    // Returned even when the backpack was empty or held only undestroyable items.
                    return Status.DropAllItems;
                }
                else if (currentDyingConsequences == DataConfig.GameSettingDyingConsequences.DeleteSaveFile)
                {
                    // On the dying player's own machine, the current save is deleted and the game
                    // returns to the Intro scene with the cursor unlocked. Time.timeScale is not
                    // reset by a scene load, so it is set back to 1 here.
                    if (playerMainController.OwnerClientId == NetworkManager.Singleton.LocalClientId)
                    {
                        JSONExport.DeleteSaveFile(Managers.GetManager<SavedDataHandler>().GetCurrentSaveFileName());
                        CursorStateManager.SetLockCursorStatus(false);
                        Time.timeScale = 1.0f;
                        SceneManager.LoadScene("Intro");
                    }
                    else
                    {
                        // For a remote player, the client is disconnected and that player's saved
                        // state is removed instead of deleting the save file.
                        NetworkManager.Singleton.DisconnectClient(playerMainController.OwnerClientId);
                        Managers.GetManager<SavedDataHandler>().RemovePlayerStateData(playerMainController);
                    }

                    return Status.Quit;
                }
            }

            return Status.None;

            // Local helper that captures playerMainController. It takes every instance-generated
            // object out of the given inventory and drops it above the player.
            void CheckInventoryForGeneratedObjects(Inventory inventory)
            {
                System.Collections.ObjectModel.ReadOnlyCollection<WorldObject> insideWorldObjects =
                    inventory.GetInsideWorldObjects();
                // The drop point is the player position raised along the player's up axis by the
                // CharacterController height. For example, a height of 2 puts it 2 units above the
                // player's origin.
                Vector3 dropPosition = playerMainController.transform.position +
                                       playerMainController.transform.up *
                                       playerMainController.GetComponent<CharacterController>().height;
                for (int i = insideWorldObjects.Count - 1; i >= 0; i--)
                {
                    WorldObject worldObject = insideWorldObjects[i];
                    if (ProceduralInstancesHandler.Instance.IsGeneratedByAnInstance(worldObject.GetId()))
                    {
                        InventoriesHandler.Instance.RemoveItemFromInventory(worldObject, inventory, false);
                        WorldObjectsHandler.Instance.DropOnFloor(worldObject, dropPosition, 0f, false, true, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the ground under the player with a downward raycast and asks WorldObjectsHandler
        /// to create the canister there. The GameObject arrives later through the result callback,
        /// and the bool returned is whatever CreateAndInstantiateWorldObject returns.
        /// </summary>
        private static bool SpawnAndReturnCanister(Vector3 _playerPosition, Group _containerGroup, System.Action<GameObject> result)
        {
            // The ray starts half a unit offset on X and Z and one unit above the player. The mask
            // excludes the layers named in GameConfig.commonIgnoredAndWater.
            Vector3 raycastOrigin = new Vector3(_playerPosition.x + 0.5f, _playerPosition.y + 1, _playerPosition.z + 0.5f);
            Ray ray = new Ray(raycastOrigin, Vector3.up * -1);
            // Fallback used when nothing is hit within 500 units. Subtracting up times -0.75
            // places the canister 0.75 above the player position, with no rotation.
            Vector3 position = _playerPosition - Vector3.up * -0.75f;
            Quaternion rotation = Quaternion.identity;
            LayerMask layerMask = ~LayerMask.GetMask(GameConfig.commonIgnoredAndWater);
            if (Physics.Raycast(ray, out RaycastHit hit, 500f, layerMask))
            {
                // On a hit, the canister sits 0.1 below the hit point.
                position = hit.point + Vector3.up * -0.1f;
                float randomYRotation = UnityEngine.Random.value * 360f;
                Quaternion randomRotation = Quaternion.Euler(0, 0, randomYRotation);
                // LookRotation points forward along the surface normal. That is combined with a
                // random angle of 0 to 360 degrees about Z and a 90 degree turn about X, so the
                // canister follows the slope with a random spin.
                rotation = Quaternion.LookRotation(hit.normal) * (randomRotation * Quaternion.Euler(90, 0, 0));
            }

            return WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(_containerGroup, position, rotation,
                false, false, true, false, result);
        }
    }
}
