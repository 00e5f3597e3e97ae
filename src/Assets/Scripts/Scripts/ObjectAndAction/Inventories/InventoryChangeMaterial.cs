/*
 * Swaps the shared material of a set of renderers to show what the inventory holds. The inventory
 * comes from a proxy on the same object if present, otherwise from InventoryAssociated when
 * InventoryFromScene is also present. CheckInventory applies the starting state once, then starts
 * an InventoriesHandler watch and subscribes to content changes; OnDestroy undoes both.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class InventoryChangeMaterial : MonoBehaviour
    {
        [SerializeField] Renderer[] _meshToBeUpdatedWithMaterial;

        [SerializeField] MaterialList _materials;
        Inventory _inventory;

        private void Start()
        {
            if (GetComponent<InventoryAssociatedProxy>() != null)
                GetComponent<InventoryAssociatedProxy>().GetInventory((Inventory inventory, WorldObject wo) =>
                {
                    CheckInventory(inventory);
                });

            else if (GetComponent<InventoryFromScene>() != null && GetComponent<InventoryAssociated>() != null)
                GetComponent<InventoryAssociated>().GetInventory(CheckInventory);
        }

        void CheckInventory(Inventory inventory)
        {
            _inventory = inventory;
            // Init once
            if (_inventory.IsFull())
                OnInventoryModified(_inventory.GetInsideWorldObjects()[0], true);
            else
                OnInventoryModified(null, false);

            InventoriesHandler.Instance.BeginInventoryWatch(_inventory);
            _inventory.inventoryContentModified += OnInventoryModified;
        }

        void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            // A change reported with added false selects index 0, while an add selects the item
            // group's value. For example, adding an item of value 2 applies materials[2] if at
            // least three materials exist; otherwise nothing changes.
            int index = added ? (worldObjectModified.GetGroup() as GroupItem).GetGroupValue() : 0;
            if (_materials.materials.Length > index)
            {
                foreach (Renderer renderer in _meshToBeUpdatedWithMaterial)
                {
                    // Empty renderer slots are skipped.
                    if (renderer != null)
                        renderer.sharedMaterial = _materials.materials[index];
                }
            }
        }

        private void OnDestroy()
        {
            if (_inventory != null && InventoriesHandler.Instance != null)
            {
                _inventory.inventoryContentModified -= OnInventoryModified;
                InventoriesHandler.Instance.StopInventoryWatch(_inventory);
            }
        }
    }
}
