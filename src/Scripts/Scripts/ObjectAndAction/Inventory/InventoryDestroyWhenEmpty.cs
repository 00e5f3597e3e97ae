/*
 * Removes any deconstruct action on start, then listens for content changes once it is given a
 * reference inventory. When that inventory reaches zero objects, it destroys its own WorldObject
 * after a 0.15 second delay.
 */
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Destroys the associated WorldObject shortly after its reference inventory becomes empty.
    /// The object can not be deconstructed.
    /// </summary>
    public class InventoryDestroyWhenEmpty : MonoBehaviour
    {
        private Inventory inventory;

        void Start()
        {
            if (gameObject.GetComponentInChildren<ActionDeconstructible>() != null)
                Destroy(gameObject.GetComponentInChildren<ActionDeconstructible>());
        }

        public void SetReferenceInventory(Inventory _inventory)
        {
            inventory = _inventory;
            inventory.inventoryContentModified += OnInventoryModified;
        }


        void OnInventoryModified(WorldObject _worldObjectModified, bool _added)
        {
            // Invoke calls the method by name after 0.15 seconds; that method destroys the
            // WorldObject rather than closing windows.
            if (inventory.GetInsideWorldObjects().Count <= 0)
                Invoke("CloseAllWindows", 0.15f);
        }

        void CloseAllWindows()
        {
            // Looks up the WorldObject through the sibling WorldObjectAssociated at the moment it
            // is destroyed.
            WorldObjectsHandler.Instance.DestroyWorldObject(GetComponent<WorldObjectAssociated>().GetWorldObject(), true);
        }
    }
}
