/*
 * Shows the contents of an inventory as visual copies of its items, one per container slot. Start
 * finds the inventory through an InventoryAssociatedProxy or, failing that, an InventoryFromScene
 * with an InventoryAssociated. RegisterToInventory then builds the group filter, draws the first
 * view, starts watching the inventory and subscribes to its changes. Every change rebuilds all
 * slots from scratch. OnDestroy reverses the watch and the subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class InventoryShowContent : MonoBehaviour
    {
        private Inventory _inventory;
        public List<GameObject> objectsContainer;
        [Tooltip("If set : Will only show growable groups gameobject")]
        public bool showGrowable;
        [Tooltip("If set : even growable from seeds will be shown (used for flower pots for example)")]
        public bool evenSeeds;
        [Tooltip("If set : Will only show groups in that list")]
        public List<GroupDataItem> showOnlyThisGroups;
        [Tooltip("If set : Will replace the materials of spawned object by this")]
        public Material autoReplaceByThisMaterial;

        /// <summary>
        /// Resolved from showOnlyThisGroups on registration. An empty list means every group may be
        /// shown.
        /// </summary>
        private List<Group> _groupsAuthorized = new List<Group>();



        /// <summary>
        /// Subscribe to inventory for item change required
        /// </summary>
        private void Start()
        {
            if (GetComponent<InventoryAssociatedProxy>() != null)
            {
                GetComponent<InventoryAssociatedProxy>().GetInventory(delegate (Inventory inventory, WorldObject wo)
                {
                    RegisterToInventory(inventory);
                });
            }
            else if (GetComponent<InventoryFromScene>() != null && GetComponent<InventoryAssociated>() != null)
            {
                GetComponent<InventoryAssociated>().GetInventory(delegate (Inventory inventory)
                {
                    RegisterToInventory(inventory);
                });
            }
        }

        /// <summary>
        /// Register to the inventory given
        /// </summary>
        /// <param name="inventory">inventory to give</param>
        private void RegisterToInventory(Inventory inventory)
        {
            this._inventory = inventory;
            foreach (GroupDataItem gd in showOnlyThisGroups)
            {
                // Null entries in the inspector list are skipped.
                if (gd == null) { continue; }
                _groupsAuthorized.Add(GroupsHandler.GetGroupViaId(gd.id));
            }
            // Draws the initial view before subscribing, so items already present are shown.
            OnInventoryModified(null, false);
            InventoriesHandler.Instance.BeginInventoryWatch(_inventory);
            _inventory.inventoryContentModified += OnInventoryModified;
        }


        /// <summary>
        /// On inventory change : Destroy and re-create all objects in "objectsContainer"
        /// </summary>
        /// <param name="obj"></param> not used here
        /// <param name="added"></param> not used here
        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            foreach (GameObject go in objectsContainer)
            {
                // Clears every container first, so slots left without an item end up empty.
                go.DestroyAllChildren();
            }
            // Slot i shows the inventory's i-th item. Items beyond the number of containers are
            // not shown.
            for (int i = 0; i < objectsContainer.Count; i++)
            {
                if (_inventory.GetInsideWorldObjects().Count <= i) { continue; }
                WorldObject currentWo = _inventory.GetInsideWorldObjects()[i];
                GameObject goResource = currentWo.GetGroup().GetAssociatedGameObject();
                GameObject goGrowable = null;
                GroupItem groupItem = currentWo.GetGroup() as GroupItem;
                if (groupItem != null && groupItem.GetGrowableGroup() != null)
                {
                    goGrowable = groupItem.GetGrowableGroup().GetAssociatedGameObject();
                }
                GameObject goToSpawn = goResource;
                // Example: a seed item with a growable group shows the growable object only when
                // evenSeeds is set, while any other item with a growable group shows it whenever
                // showGrowable is set.
                if (showGrowable && goGrowable != null)
                {
                    if (!((groupItem.GetItemCategory() == ItemCategory.SeedTree || groupItem.GetItemCategory() == ItemCategory.SeedVegetable || groupItem.GetItemCategory() == ItemCategory.SeedPlant) && !evenSeeds))
                    {
                        goToSpawn = goGrowable;
                    }
                }
                if (goToSpawn != null)
                {
                    // The filter is checked against the item's own group, not the growable group
                    // chosen for display.
                    if (_groupsAuthorized.Count <= 0 || _groupsAuthorized.Contains(currentWo.GetGroup()))
                    {
                        GameObject go = Instantiate(goToSpawn, objectsContainer[i].transform);
                        // Resets the scale so the copy takes its size from the container's
                        // transform.
                        go.transform.localScale = Vector3.one;
                        // Strips lights, colliders, particles and vehicle audio and controller
                        // components from the copy, so it shows only the item's appearance.
                        go.DestroyComponentsInChildren<UnityEngine.Rendering.Universal.UniversalAdditionalLightData>();
                        go.DestroyComponentsInChildren<Light>();
                        go.RemoveCollidersOnChildren();
                        go.RemoveParticlesOnChildren();
                        go.DestroyComponentsInChildren<EVP.VehicleAudio>();
                        go.DestroyComponentsInChildren<EVP.VehicleController>();

                        if (autoReplaceByThisMaterial != null)
                        {
                            // The first call covers all children and the second call covers mesh
                            // renderers, both with the same material.
                            go.AddComponent<ReplaceAllMaterials>().SetMaterialOnAllChildren(autoReplaceByThisMaterial);
                            go.GetComponent<ReplaceAllMaterials>().SetMaterialOnMeshRenderers(autoReplaceByThisMaterial);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Unsubscribing to inventory
        /// </summary>
        private void OnDestroy()
        {
            // Skipped when no inventory was ever received or the handler singleton is already
            // gone.
            if (_inventory != null && InventoriesHandler.Instance != null)
            {
                _inventory.inventoryContentModified -= OnInventoryModified;
                InventoriesHandler.Instance.StopInventoryWatch(_inventory);
            }
        }
    }
}
