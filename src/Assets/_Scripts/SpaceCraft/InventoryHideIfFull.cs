using UnityEngine;
using System.Collections.Generic;

namespace SpaceCraft
{
    /// <summary>
    /// Toggles two object sets and plays a sound whenever the watched inventory switches between
    /// full and not full. It works only once an inventory has been delivered through
    /// InventoryAssociated.
    /// </summary>
    public class InventoryHideIfFull : MonoBehaviour
    {
        public List<GameObject> objectsToHide;
        public List<GameObject> objectsToShow;
        public AudioSource audioOnFull;
        public AudioSource audioOnNotFull;

        private Inventory _inventory;
        private bool _hasInited;

        /// <summary>
        /// Subscribe to event on Start
        /// </summary>
        private void Start()
        {
            CheckInventory();
        }

        /// <summary>
        /// Look for Inventory in "worldObjectAssociated" and subscribe for audio.
        ///  Method could be called to update the _inventory if new Inventory is set
        /// </summary>
        private void CheckInventory()
        {
            if (gameObject != null && (GetComponent<InventoryAssociated>() != null))
            {
                GetComponentInParent<InventoryAssociated>().GetInventory(delegate (Inventory currentInventory)
                {
                    // The callback may arrive after this component is destroyed; Unity's null
                    // check on "this" stops it from touching a dead object.
                    if (this != null && gameObject != null)
                    {
                        _inventory = currentInventory;
                        // Syncs the visibility once before subscribing. _hasInited is still false
                        // here, so this first pass never plays audio.
                        OnInventoryModified(null, false);
                        InventoriesHandler.Instance.BeginInventoryWatch(_inventory);
                        _inventory.inventoryContentModified += OnInventoryModified;
                    }
                });
            }
        }


        /// <summary>
        /// Hide (or show) all "objectsToHide" depending on inventory full or not
        /// If a new object is inserted, an audio could be played depending of the status by comparing count of items in _inventory
        /// Also set bool _hasInited to "true"
        /// </summary>
        /// <param name="obj"></param> ignored here
        /// <param name="added"></param> ignored here
        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            // Full means every slot is taken: a size of 10 with 10 objects inside.
            bool inventoryFull = (_inventory.GetSize() == _inventory.GetInsideWorldObjects().Count);
            foreach (GameObject go in objectsToHide)
            {
                if (go != null)
                {
                    go.SetActive(!inventoryFull);
                }
            }
            foreach (GameObject go in objectsToShow)
            {
                if (go != null)
                {
                    go.SetActive(inventoryFull);
                }
            }
            // Sounds play on every later modification, not only on a state change, because the
            // last state is not stored.
            if (_hasInited)
            {
                if (inventoryFull && audioOnFull != null) { audioOnFull.Play(); }
                if (!inventoryFull && audioOnNotFull != null) { audioOnNotFull.Play(); }
            }
            _hasInited = true;
        }


        /// <summary>
        /// Unsubscribing
        /// </summary>
        private void OnDestroy()
        {
            if (_inventory != null && InventoriesHandler.Instance != null)
            {
                _inventory.inventoryContentModified -= OnInventoryModified;
                // Pairs with BeginInventoryWatch in CheckInventory.
                InventoriesHandler.Instance.StopInventoryWatch(_inventory);
            }
        }
    }
}
