/*
 * Periodically crafts the item of the machine's first linked group into its own inventory, using
 * ingredients found nearby. Start staggers the launch of a repeating coroutine. On each tick, when
 * the machine is powered and its output inventory has room, SetItemsInRange asks MachineGetInRange
 * to report every group within range to GetInRange. GetInRange fills shared static lists with
 * loose items and with the contents of nearby inventories. CraftIfPossible then matches one world
 * object per recipe ingredient and, only if every ingredient is matched, destroys those objects
 * and adds the product. SetAutoCrafterInventory and SetHasEnergy must be called before anything is
 * crafted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldObjectAssociated))]
    [RequireComponent(typeof(InventoryAssociated))]
    public class MachineAutoCrafter : ActionCrafter
    {
        public float range;
        public float craftEveryXSec;
        
        private Inventory _autoCrafterInventory;
        private bool _hasEnergy = false;

        /// <summary>
        /// These buffers are static, so every autocrafter shares them. They only hold meaningful
        /// data during a single scan-and-craft pass, which works because each pass runs
        /// synchronously from start to end.
        /// </summary>
        private static List<WorldObject> _worldObjectsInRange = new List<WorldObject>();
        private static List<WorldObject> _worldObjectsRecipe = new List<WorldObject>();
        private static ReadOnlyCollection<WorldObject> _worldObjectsRecipeRO;

        private static List<Group> _recipeCopy = new List<Group>();
        private float _timeHasCrafted;
        /// <summary>
        /// Counts the autocrafters started so far. It is only read to spread their first crafting
        /// attempts apart in time.
        /// </summary>
        private static float _instancedAutocrafters = 0;

        private static List<Group> _groupsInRangeForListing = new List<Group>();
        private MachineGetInRange _machineGetInRange;
        private Action<GameObject, Group> _getInRangeCallback;
        private WorldObjectAssociated _worldObjectAssociated;

        private void Start()
        {
            _machineGetInRange = gameObject.AddComponent<MachineGetInRange>();
            _instancedAutocrafters++;
            _getInRangeCallback = GetInRange;
            _worldObjectsRecipeRO = _worldObjectsRecipe.AsReadOnly();
            _worldObjectAssociated = GetComponent<WorldObjectAssociated>();

            // Delays the first coroutine by a tenth of a second per autocrafter started so far.
            // The third one begins after 0.3 s, so many machines don't all scan on the same frame.
            Invoke(nameof(StartWithDelay), _instancedAutocrafters / 10f);
            
            base.Start();
        }

        private void StartWithDelay()
        {
            StartCoroutine(TryToCraft(craftEveryXSec));
        }

        public void SetAutoCrafterInventory(Inventory autoCrafterInventory)
        {
            this._autoCrafterInventory = autoCrafterInventory;
        }

        public void SetHasEnergy(bool hasEnergy)
        {
            this._hasEnergy = hasEnergy;
        }

        private IEnumerator TryToCraft(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                if (_hasEnergy)
                {
                    // Stamped on every powered tick, whether or not a craft then happens, so
                    // GetLoaderStatus restarts its progress from here each interval.
                    _timeHasCrafted = Time.time;
                    var autoCrafterWo = _worldObjectAssociated.GetWorldObject();
                    if (_autoCrafterInventory != null && !this._autoCrafterInventory.IsFull() && autoCrafterWo != null)
                    {
                        var linkedGroups = autoCrafterWo.GetLinkedGroups();
                        if (linkedGroups != null && linkedGroups.Count > 0)
                        {
                            SetItemsInRange();
                            // Only the first linked group is treated as the product to craft.
                            CraftIfPossible(linkedGroups[0]);
                        }
                    }
                }

                yield return wait;
            }
        }

        private void SetItemsInRange()
        {
            _worldObjectsInRange.Clear();
            _groupsInRangeForListing.Clear();

            _machineGetInRange.GetGroupsInRange(range, _getInRangeCallback);
        }

        private void GetInRange(GameObject go, Group group)
        {
            if (group is GroupItem)
            {
                // Only the server collects world objects to consume; every peer still records the
                // group for the listing.
                if (NetworkManager.Singleton.IsServer)
                {
                    WorldObjectAssociated worldObjectAssociated = go.GetComponentInChildren<WorldObjectAssociated>();
                    if (worldObjectAssociated == null)
                        return;
                    
                    _worldObjectsInRange.Add(worldObjectAssociated.GetWorldObject());
                }
                
                _groupsInRangeForListing.Add(group);
            }
            else if (go.GetComponentInChildren<InventoryAssociated>() != null || go.GetComponentInChildren<InventoryAssociatedProxy>() != null)
            {
                _groupsInRangeForListing.Add(group);

                if (NetworkManager.Singleton.IsServer)
                {
                    // The proxy list is a reused buffer, cleared before each object so that
                    // proxies from an earlier container are not read again.
                    _proxys.Clear();
                    go.GetComponentsInChildren(_proxys);

                    foreach (var proxy in _proxys)
                    {
                        var invData = proxy.GetRequestedInventoryData();
                        var inventory = InventoriesHandler.Instance.GetInventoryById(invData.inventoryid);
                        var wos = inventory.GetInsideWorldObjects();
                        
                        foreach (WorldObject worldObject in wos)
                        {
                            _worldObjectsInRange.Add(worldObject);
                        }
                    }
                }
            }
        }

        private void CraftIfPossible(Group linkedGroup)
        {
            var ingredients = linkedGroup.GetRecipe().GetIngredientsGroupInRecipe();

            _recipeCopy.Clear();
            foreach (var ingredient in ingredients)
            {
                _recipeCopy.Add(ingredient);
            }

            _worldObjectsRecipe.Clear();
            // Each matched object removes one occurrence of its group from the copy, so a recipe
            // with two A entries needs two A objects. For a recipe A, A, B and nearby objects A,
            // B, A, all three objects are taken and the loop stops.
            foreach (WorldObject worldObject in _worldObjectsInRange)
            {
                if (_recipeCopy.Contains(worldObject.GetGroup()))
                {
                    _recipeCopy.Remove(worldObject.GetGroup());

                    _worldObjectsRecipe.Add(worldObject);
                    if (_recipeCopy.Count == 0)
                        break;
                }
            }

            // Ingredients are consumed only when every recipe entry was matched; a partial match
            // leaves everything in place.
            if (_recipeCopy.Count == 0)
            {
                WorldObjectsHandler.Instance.DestroyWorldObjects(_worldObjectsRecipeRO, true);
                InventoriesHandler.Instance.AddItemToInventory(linkedGroup, _autoCrafterInventory);
                CraftAnimation((GroupItem)linkedGroup);
                CraftManager.AddOneToTotalCraft();
            }
        }

        public List<Group> GetGroupsInRangeForListing()
        {
            SetItemsInRange();
            
            // Returns the shared static list, which the next scan by any autocrafter clears and
            // refills.
            return _groupsInRangeForListing;
        }

        public float GetRange()
        {
            return range;
        }

        public float GetLoaderStatus()
        {
            // InverseLerp clamps its result to 0..1. With a stamp at 100 s, a craftEveryXSec of 5
            // and the time at 102.5 s, it returns 0.5.
            return Mathf.InverseLerp(_timeHasCrafted, _timeHasCrafted + craftEveryXSec, Time.time);
        }
        
        private List<InventoryAssociatedProxy> _proxys = new List<InventoryAssociatedProxy>();
    }
}
