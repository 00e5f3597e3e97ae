using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Inventory added to the WorldObject gameobject so that he has inventory. The traits of the inventory are set at start
    /// by the InventoryFromScene class. A WorldObject can contains multiple InventoryAssociated classes.
    /// </summary>
    public class InventoryAssociated : MonoBehaviour
    {
        /// <summary>
        /// -1 means no inventory is bound yet. SetInventory replaces it with the bound inventory's
        /// id.
        /// </summary>
        int _inventoryId = -1;

        IEnumerator Start()
        {
            // Self-instantiates only when both components are present. Other objects wait for a
            // GetInventory call.
            if (GetComponent<InventoryShowContent>() != null && GetComponent<InventoryFromScene>() != null)
            {
                // Wait for each object to be properly registered into databases.
                yield return new WaitForSeconds(2);

                AutoInstantiate();
            }
        }


        public void SetInventory(Inventory inventory)
        {
            // Unity's overloaded equality makes this true for a destroyed component, which can
            // happen when the async callback arrives late.
            if (this == null || gameObject == null || inventory == null)
                return;

            // Update Server referenced Inventory depending of inventoryId
            _inventoryId = inventory.GetId();

            // Check if we are on server
            if (NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer)
            {
                // If back after show inventory
                if (GetComponent<InventoryAuthorizedGroups>())
                    inventory.SetAuthorizedGroups(GetComponent<InventoryAuthorizedGroups>().GetAuthorizedGroups());

                if (GetComponent<MachineGrower>() != null)
                    GetComponent<MachineGrower>().SetGrowerInventory(inventory);

                if (GetComponent<MachineOutsideGrower>() != null)
                    GetComponent<MachineOutsideGrower>().SetGrowerInventory(inventory);

                if (GetComponent<MachineGenerator>() != null)
                    GetComponent<MachineGenerator>().SetGeneratorInventory(inventory);

                if (GetComponent<MachineConvertRecipe>() != null)
                    GetComponent<MachineConvertRecipe>().SetConverterInventory(inventory);

                if (GetComponent<MachineAutoCrafter>() != null)
                    GetComponent<MachineAutoCrafter>().SetAutoCrafterInventory(inventory);

                if (GetComponent<MachineDroneStation>() != null)
                    GetComponent<MachineDroneStation>().SetDroneStationInventory(inventory);

                if (GetComponent<MachineTradePlatform>() != null)
                    GetComponent<MachineTradePlatform>().SetInventoryTradePlatform(inventory);

                if (GetComponent<MachineDestructInventoryIfFull>() != null)
                    GetComponent<MachineDestructInventoryIfFull>().SetDestructInventoryInventory(inventory);

                if (GetComponent<MachineOptimizer>() != null)
                    GetComponent<MachineOptimizer>().SetOptimizerInventory(inventory);

                if (GetComponent<MachineDisintegrator>() != null)
                    GetComponent<MachineDisintegrator>().SetDisintegratorInventory(inventory);

                if (GetComponent<WorldUnitGenerationViaInventory>() != null)
                    GetComponent<WorldUnitGenerationViaInventory>().SetReferenceInventory(inventory);

                if (GetComponent<WorldUnitMultiplierViaInventory>() != null)
                    GetComponent<WorldUnitMultiplierViaInventory>().SetReferenceInventory(inventory);
            }
        }

        public int GetInventoryId()
        {
            return _inventoryId;
        }

        public void GetInventory(Action<Inventory> callback)
        {
            // Three paths: an unbound object with a networked proxy asks the proxy; an unbound
            // object without one creates or loads its own; a bound object looks up its id.
            if (_inventoryId == -1)
            {
                // Get the reference inventory via proxy if the object supports it
                if (GetComponentInParent<NetworkObject>() != null && GetComponentInParent<InventoryAssociatedProxy>() != null)
                {
                    GetComponentInParent<InventoryAssociatedProxy>().GetInventory((Inventory inventory, WorldObject wo) =>
                    {
                        callback?.Invoke(inventory);
                    });
                }
                else // else will instantiate a new one
                    AutoInstantiate(callback);
            }
            else // if Load was done before a GetInventory is called
                InventoriesHandler.Instance.GetInventoryById(_inventoryId, callback);
        }

        void AutoInstantiate(Action<Inventory> callback = null)
        {
            // Auto instantiate if written in script (caution the object should not be inside a WorldObjectSceneLoaded, prefer WorldObjectInScene instead)
            if (_inventoryId == -1)
            {
                // Requires InventoryFromScene on this object; its generated id is both the lookup
                // key and the id given to a new inventory.
                InventoryFromScene inventoryFromScene = GetComponent<InventoryFromScene>();
                InventoryAuthorizedGroups authorizedGroups = GetComponent<InventoryAuthorizedGroups>();
                HashSet<Group> groupsAuthorized = authorizedGroups != null ? authorizedGroups.GetAuthorizedGroups() : null;

                // Take inventory from Database
                InventoriesHandler.Instance.GetInventoryById(inventoryFromScene.GetInventoryGeneratedId(), (Inventory inventoryInDb) =>
                {
                    // An inventory saved earlier under the generated id is reused. Otherwise one
                    // is created with the scene size and generated groups.
                    if (inventoryInDb == null)
                    {
                        // Create a new inventory via handler
                        InventoriesHandler.Instance.CreateNewInventory(inventoryFromScene.GetSize(),
                            inventoryFromScene.GetInventoryGeneratedId(),
                            0,
                            inventoryFromScene.GetGeneratedGroups(),
                            groupsAuthorized,
                            (Inventory newInventory) =>
                            {
                                SetInventory(newInventory);
                                callback?.Invoke(newInventory);
                            });
                    }
                    else
                    {
                        // Get the reference of the inventory
                        SetInventory(inventoryInDb);

                        // Callback towards interested ones
                        callback?.Invoke(inventoryInDb);
                    }
                }, groupsAuthorized);
            }
        }

        /// <summary>
        /// For Debug, this method can be called per script inventoryFormScene used by InventoryAssociated
        /// </summary>
        public void PopulateRandomInventory()
        {
            // Server only. Unlike SetInventory, this assumes NetworkManager.Singleton exists. Adds
            // one item per entry in the generated group list.
            if (NetworkManager.Singleton.IsServer)
            {
                List<Group> groups = GetComponent<InventoryFromScene>().GetGeneratedGroups();
                Inventory inventory = InventoriesHandler.Instance.GetInventoryById(_inventoryId);
                foreach (Group group in groups)
                    InventoriesHandler.Instance.AddItemToInventory(group, inventory);
            }
        }
    }
}
