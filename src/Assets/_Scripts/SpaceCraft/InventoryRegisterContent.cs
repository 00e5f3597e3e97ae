using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Mirrors the inventory's matching items into InventoriesRegister. An item matches on either
    /// its sub-category or its category.
    /// </summary>
    public class InventoryRegisterContent : MonoBehaviour
    {
        public DataConfig.ItemCategory itemCategory;
        public DataConfig.ItemSubCategory itemSubCategory;
        private Inventory _inventory;

        /// <summary>
        /// Subscribe to item changes
        /// </summary>
        private void Start()
        {
            if (GetComponent<InventoryAssociatedProxy>() != null)
            {
                GetComponent<InventoryAssociatedProxy>().GetInventory(delegate (Inventory inventory, WorldObject wo)
                {
                    // The callback can arrive after destruction.
                    if (gameObject != null)
                    {
                        this._inventory = inventory;
                        // Existing items are replayed as additions before subscribing, so each
                        // item is registered once.
                        OnFirstInventoryInit();
                        _inventory.inventoryContentModified += OnInventoryModified;
                    }
                });
            }
        }

        /// <summary>
        /// For each item present on launch, will select if it must be added in the register depending of Category / SubCategory
        /// </summary>
        private void OnFirstInventoryInit()
        {
            foreach (WorldObject worldObject in _inventory.GetInsideWorldObjects())
            {
                OnInventoryModified(worldObject, true);
            }
        }


        /// <summary>
        /// On a new event, will select if a object must be added in the register depending of Category / SubCategory
        /// </summary>
        /// <param name="_"></param> Not used here
        /// <param name="added"></param> Not used here
        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            if (worldObjectModified == null) { return; }
            // Every object passed in must belong to a GroupItem. The cast throws
            // InvalidCastException otherwise.
            GroupItem groupItem = (GroupItem)(worldObjectModified.GetGroup());
            if (groupItem.GetItemSubCategory() == itemSubCategory || groupItem.GetItemCategory() == itemCategory)
            {
                if (added)
                {
                    InventoriesRegister.AddToRegisteredGroups(groupItem);
                }
                else
                {
                    InventoriesRegister.RemoveFromRegisteredGroups(groupItem);
                }
            }
        }


        /// <summary>
        /// Unsubscribing and resetting all
        /// </summary>
        private void OnDestroy()
        {
            if (_inventory != null && InventoriesHandler.Instance != null)
            {
                _inventory.inventoryContentModified -= OnInventoryModified;
                foreach (WorldObject worldObject in _inventory.GetInsideWorldObjects())
                {
                    // Every matching item is removed from the register when this component goes
                    // away, so the register no longer counts this inventory.
                    OnInventoryModified(worldObject, false);
                }
            }
        }
    }
}
