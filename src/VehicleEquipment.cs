/*
 * Keeps a vehicle's visible equipment models, storage sizes, speed and logistics option in line
 * with the contents of its equipment inventory. Start waits for the InventoryAssociatedProxy to
 * spawn, then gets the inventory in a callback. CheckInventory resets every model list to its
 * first entry, replays each item already inside as a first-time addition, and then subscribes to
 * later changes. OnDestroy undoes the watch and the subscription. Storage and equipment size
 * changes run only on the server; speed, models and the logistics flag are updated on every peer.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using EVP;
using Unity.Mathematics;
using Unity.Netcode;

namespace SpaceCraft
{
    public class VehicleEquipment : MonoBehaviour
    {
        /// <summary>
        /// Links one equipable type to its model objects in tier order; index 0 is the default
        /// look.
        /// </summary>
        [System.Serializable]
        private struct EquipmentModels
        {
            public DataConfig.EquipableType equipableType;
            public List<GameObject> gameObjects;
        }

        [SerializeField] private List<EquipmentModels> _equipmentModels;
        [SerializeField] private ActionOpenable _storageOpenable;
        private Inventory _equipment;
        private WorldObject _wo;
        private float _initialSpeed;
        
        /// <summary>
        /// If there is no InventoryAssociatedProxy, the coroutine ends at once and nothing is set
        /// up.
        /// </summary>
        private IEnumerator Start()
        {
            var inventoryAssociatedProxy = GetComponent<InventoryAssociatedProxy>();
            if(inventoryAssociatedProxy != null)
            {
                // Checks once per frame until the proxy is spawned, because the inventory cannot
                // be requested before then.
                while (!inventoryAssociatedProxy.IsSpawned)
                {
                    yield return null;
                }
                inventoryAssociatedProxy.GetInventory((Inventory inventory, WorldObject wo) =>
                {
                    CheckInventory(inventory, wo);
                });
            }
        }

        private void CheckInventory(Inventory inventory, WorldObject wo)
        {
            _equipment = inventory;
            _wo = wo;
            foreach (var equipmentModel in _equipmentModels)
            {
                // Only the first model of each list is turned on; null entries are skipped.
                for(int i = 0; i < equipmentModel.gameObjects.Count; ++i)
                {
                    var go = equipmentModel.gameObjects[i];
                    if (go != null)
                    {
                        go.SetActive(i == 0);
                    }
                }
            }
            var insideWorldObjects = _equipment.GetInsideWorldObjects();
            foreach (var worldObject in insideWorldObjects)
            {
                // Items already in the inventory go through the same handler marked as first-time,
                // so sizes are not changed for them.
                OnInventoryModified(worldObject, true, true);
            }
            // The watch begins before the handler is subscribed; OnDestroy stops both.
            InventoriesHandler.Instance.BeginInventoryWatch(_equipment);
            _equipment.inventoryContentModified += OnInventoryModified;
        }

        /// <summary>
        /// This two-argument overload matches the inventory change event and passes isFirstInit as
        /// false.
        /// </summary>
        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            OnInventoryModified(worldObjectModified, added, false);
        }

        private void OnInventoryModified(WorldObject worldObjectModified, bool added, bool isFirstInit)
        {
            // The explicit cast throws if the item's group is not a GroupItem.
            GroupItem group = (GroupItem)worldObjectModified.GetGroup();
            
            //Storage Chip
            if (NetworkManager.Singleton.IsServer)
            {
                if (group.GetEquipableType() == DataConfig.EquipableType.BackpackIncrease && !isFirstInit)
                {
                    var storage = InventoriesHandler.Instance.GetInventoryById(_wo.GetLinkedInventoryId());
                    int gain = added ? group.GetGroupValue() : -group.GetGroupValue();
                    // A resize runs only if the size after the change would be above 1: removing a
                    // value-2 chip from a size-2 storage gives 0, so nothing changes.
                    if (storage.GetSize() + gain > 1)
                    {
                        // The same signed amount is passed on, positive for an addition and
                        // negative for a removal.
                        InventoriesHandler.Instance.SetInventorySize(storage, added ? group.GetGroupValue() : -group.GetGroupValue(), this.transform.position, null);
                    }
                }
                
                //Expansion Kit
                if (group.GetEquipableType() == DataConfig.EquipableType.EquipmentIncrease && !isFirstInit)
                {
                    int gain = added ? group.GetGroupValue() : -group.GetGroupValue();
                    if (_equipment.GetSize() + gain > 1)
                    {
                        InventoriesHandler.Instance.SetInventorySize(_equipment, added ? group.GetGroupValue() : -group.GetGroupValue(), this.transform.position, null);
                    }
                }
            }
            
            //Speed upgrade
            if (group.GetEquipableType() == DataConfig.EquipableType.Speed)
            {
                var vehicleController = GetComponentInParent<VehicleController>();

                // The forward top speed is recorded the first time a speed item is handled, and
                // every later change is measured against it.
                if (_initialSpeed < math.EPSILON)
                    _initialSpeed = vehicleController.maxSpeedForward;
                // Each item adds or removes its value as a percentage of that recorded speed: 25
                // with a base of 20 adds 5, and removing it takes the 5 away. This also runs for
                // items handled during setup.
                vehicleController.maxSpeedForward += (group.GetGroupValue() / 100f) * _initialSpeed * (added ? 1f : -1f);
            }

            foreach (var equipmentModel in _equipmentModels)
            {
                if (equipmentModel.equipableType == group.GetEquipableType())
                {
                    // On an addition the tier comes from the whole inventory; on a removal the
                    // model falls back to index 0.
                    var tier = added ? PlayerEquipment.GetEquipmentTier(equipmentModel.equipableType, _equipment) : 0;
                    for(int i = 0; i < equipmentModel.gameObjects.Count; ++i)
                    {
                        var go = equipmentModel.gameObjects[i];
                        if (go != null)
                        {
                            go.SetActive(false);
                        }
                    }
                    // If the tier has no matching entry in the list, every model of that type
                    // stays hidden.
                    if (tier < equipmentModel.gameObjects.Count && equipmentModel.gameObjects[tier] != null)
                    {
                        equipmentModel.gameObjects[tier].SetActive(true);
                    }
                }
            }
            
            //Logistics
            if (group.GetEquipableType() == DataConfig.EquipableType.LogisticChip)
            {
                // The logistics option is shown only while a logistic chip has just been added; a
                // removal hides it on every peer.
                _storageOpenable.hideLogistics = !added;
                if (NetworkManager.Singleton.IsServer && !added)
                {
                    // On the server, removing the chip clears the linked storage's demand and
                    // supply groups and then pushes the updated entity.
                    var storage = InventoriesHandler.Instance.GetInventoryById(_wo.GetLinkedInventoryId());
                    storage.GetLogisticEntity().ClearDemandGroups();
                    storage.GetLogisticEntity().ClearSupplyGroups();
                    InventoriesHandler.Instance.UpdateLogisticEntity(storage);
                }
            }
        }

        private void OnDestroy()
        {
            // If setup never finished, _equipment is still null and there is nothing to undo.
            if (_equipment != null && InventoriesHandler.Instance != null)
            {
                _equipment.inventoryContentModified -= OnInventoryModified;
                InventoriesHandler.Instance.StopInventoryWatch(_equipment);
            }
        }

        /// <summary>
        /// A type counts as equipped only when its tier is above 0.
        /// </summary>
        public bool GetHasEquipment(DataConfig.EquipableType equipmentType)
        {
            return PlayerEquipment.GetEquipmentTier(equipmentType, _equipment) > 0;
        }
    }
}
