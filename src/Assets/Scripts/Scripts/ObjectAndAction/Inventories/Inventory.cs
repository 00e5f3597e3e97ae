/*
 * Models one item container: an ordered list of WorldObjects with a capacity, an optional set of
 * allowed groups, equipment and DNA placement rules, and a LogisticEntity that holds its supply
 * groups, demand groups and priority. An addition passes GetIsAuthorized and then
 * AddItemInInventory, which checks capacity and the DNA rule; a removal just takes objects out of
 * the list. The constructor builds a read-only view that wraps that same list, so every later
 * change shows through it. DisplayIn builds an InventoryDisplayer UI for the inventory, and
 * StopDisplay ends any watch it started. Listeners of inventoryContentModified hear of changes
 * only when a caller invokes PropagateModification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace SpaceCraft
{
    public class Inventory
    {
        int _inventoryId;
        int _inventorySize;
        InventoryDisplayer _inventoryDisplayer;
        /// <summary>
        /// Order matters: index positions decide what DropObjectsIfNotEnoughSpace removes and how
        /// AutoSort arranges the contents.
        /// </summary>
        List<WorldObject> _worldObjectsInInventory;
        /// <summary>
        /// An empty set means no group restriction; see GetIsAuthorized.
        /// </summary>
        HashSet<Group> _authorizedGroups;
        InventoryDisplayOptions _inventoryDisplayOptions;
        LogisticEntity _logisticEntity;
        /// <summary>
        /// Wraps _worldObjectsInInventory rather than copying it, so that list must be changed in
        /// place and never replaced by a new one.
        /// </summary>
        ReadOnlyCollection<WorldObject> _readOnlyInventory;
        /// <summary>
        /// Set when DisplayIn began an InventoriesHandler watch, so StopDisplay stops only a watch
        /// that this inventory started.
        /// </summary>
        bool _watchingInventory = false;

        bool _isDnaInventory = false;
        bool _isEquipment = false;

        /// <summary>
        /// Used to tell interested classes that the inventory content has been
        /// modified by removing or adding a WO
        /// </summary>
        public Action<WorldObject, bool> inventoryContentModified;
        /// <summary>
        /// The list passed in becomes the backing store and is shared with the caller; null gives a
        /// new empty list. The size is not checked against the list's count.
        /// </summary>
        public Inventory(int inventoryId, int inventorySize, List<WorldObject> worldObjectsInInventory = null, HashSet<Group> supplyGroups = null, HashSet<Group> demandGroups = null, int priority = 0)
        {
            _inventoryId = inventoryId;
            _inventorySize = inventorySize;
            _worldObjectsInInventory = worldObjectsInInventory ?? new List<WorldObject>();
            _authorizedGroups = new HashSet<Group>();
            _logisticEntity = new LogisticEntity();
            _logisticEntity.SetSupplyGroups(supplyGroups);
            _logisticEntity.SetDemandGroups(demandGroups);
            _logisticEntity.SetPriority(priority);
            _readOnlyInventory = _worldObjectsInInventory.AsReadOnly();
        }

        /// <summary>
        /// Clean the inventory of any existing inventory and insert inventory of a new size
        /// </summary>
        /// <param name="size">New inventory size</param>
        public void ClearContent(int size)
        {
            // Clearing the existing list, instead of assigning a new one, keeps the read-only view
            // from GetInsideWorldObjects in step with the contents.
            _inventorySize = size;
            _worldObjectsInInventory.Clear();
        }


        /// <summary>
        /// Get if the authorized groups of the inventory contain the worldobject group and if the object can be added if the inventory equipment
        /// </summary>
        public bool GetIsAuthorized(WorldObject worldObject)
        {
            // An equipment inventory rejects any object whose group is not a GroupItem, and any
            // item sharing an equipable type with one already inside, so each equipable type
            // appears at most once.
            if (_isEquipment)
            {
                GroupItem groupItem = worldObject.GetGroup() as GroupItem;
                if (groupItem == null || HasSameEquipableTypeItemInEquipment(this, groupItem))
                    return false;
            }

            // The group filter applies only when the set is non-empty. For example, an empty set
            // admits every group, while the set {A} rejects an object of group B.
            if (_authorizedGroups.Count > 0 && !_authorizedGroups.Contains(worldObject.GetGroup()))
                return false;

            return true;
        }

        /// <summary>
        /// Try to add an item to the inventory
        /// </summary>
        /// <returns>boolean</returns>
        public bool AddItem(WorldObject worldObject)
        {
            if (!GetIsAuthorized(worldObject))
                return false;

            // Beyond these two checks AddItem does nothing more and raises no change event.
            if (!AddItemInInventory(worldObject))
                return false;

            return true;
        }

        /// <summary>
        /// Just Add WO to the inventory
        /// </summary>
        bool AddItemInInventory(WorldObject worldObject)
        {
            // Capacity is checked before the duplicate test, so an object already inside a full
            // inventory still yields false.
            if (!IsFull() && CanAddItInsideIfDnaInventory(worldObject))
            {
                // An object already present is not added again, yet it still has its position
                // reset and the call returns true.
                if (!_worldObjectsInInventory.Contains(worldObject))
                    _worldObjectsInInventory.Add(worldObject);
                worldObject.ResetPositionAndRotation();
                // Clears the lock time on each successful add.
                worldObject.SetLockInInventoryTime(0);
                return true;
            }
            return false;
        }

        public bool RemoveItem(WorldObject worldObject)
        {
            return _worldObjectsInInventory.Remove(worldObject);
        }

        /// <summary>
        /// All-or-nothing: the first loop confirms every object is present before the second
        /// removes any, so one missing object leaves the inventory untouched and returns false.
        /// </summary>
        public bool RemoveItems(ReadOnlyCollection<WorldObject> worldObjects)
        {
            foreach (WorldObject wo in worldObjects)
            {
                if (!_worldObjectsInInventory.Contains(wo))
                    return false;
            }

            foreach (WorldObject wo in worldObjects)
                _worldObjectsInInventory.Remove(wo);

            return true;
        }

        /// <summary>
        /// Removes one object for each entry in groups, taking the last match in list order because
        /// of the backward scan and break. Repeat a group to remove several: groups [A, A] with
        /// three A objects inside removes two and returns them. A group with no match is skipped
        /// silently.
        /// </summary>
        public List<WorldObject> RemoveItems(List<Group> groups)
        {
            List<WorldObject> worldObjects = new List<WorldObject>();

            foreach (Group group in groups)
            {
                for (int i = _worldObjectsInInventory.Count - 1; i > -1; i--)
                {
                    if (_worldObjectsInInventory[i].GetGroup() == group)
                    {
                        worldObjects.Add(_worldObjectsInInventory[i]);
                        RemoveItem(_worldObjectsInInventory[i]);
                        break;
                    }
                }
            }
            return worldObjects;
        }

        public List<WorldObject> DestroyAllItemsInside(bool destroyWo = true)
        {
            List<WorldObject> removedWorldObjects = new List<WorldObject>();
            // Iterating backward keeps the indices of unvisited items valid while RemoveItem
            // shifts the list.
            for (int i = _worldObjectsInInventory.Count - 1; i > -1; i--)
            {
                WorldObject worldObject = _worldObjectsInInventory[i];
                GroupItem groupItem = worldObject.GetGroup() as GroupItem;
                // Items whose GroupItem is marked as not destroyable stay inside; objects without
                // a GroupItem are removed. With destroyWo false, objects are only taken out and
                // returned, not destroyed.
                if (groupItem == null || !groupItem.GetCantBeDestroyed())
                {
                    RemoveItem(worldObject);
                    if (destroyWo)
                        WorldObjectsHandler.Instance.DestroyWorldObject(worldObject, false);
                    removedWorldObjects.Add(worldObject);
                }
            }
            return removedWorldObjects;
        }

        public ReadOnlyCollection<WorldObject> GetInsideWorldObjects()
        {
            return _readOnlyInventory;
        }

        public void SetId(int id)
        {
            _inventoryId = id;
        }

        public int GetId()
        {
            return _inventoryId;
        }

        public int GetSize()
        {
            return _inventorySize;
        }

        public LogisticEntity GetLogisticEntity()
        {
            return _logisticEntity;
        }

        /// <summary>
        /// Only stores the new capacity; objects beyond it stay inside until
        /// DropObjectsIfNotEnoughSpace is called.
        /// </summary>
        public void SetSize(int inventorySize)
        {
            if (inventorySize == _inventorySize)
                return;

            _inventorySize = inventorySize;
        }

        public bool IsFull()
        {
            // Uses >= so that an inventory holding more objects than its size, after a shrink,
            // still reports full.
            return _worldObjectsInInventory.Count >= _inventorySize;
        }

        public bool IsEmpty()
        {
            return _worldObjectsInInventory.Count <= 0;
        }

        /// <summary>
        /// Check the existence inside the inventory of an amount of group thanks to a list.
        /// </summary>
        public bool ContainsItems(List<Group> groups)
        {
            // Each requested group must be matched by a distinct object (see ItemsContainsStatus),
            // and an empty list returns true.
            return !ItemsContainsStatus(groups).Contains(false);
        }

        public bool ContainWorldObject(WorldObject worldObject)
        {
            return _worldObjectsInInventory.Contains(worldObject);
        }

        /// <summary>
        /// Works on a copy of the contents and removes each matched object from that copy, so one
        /// object satisfies at most one request. For example, groups [A, A, B] against contents {A,
        /// B} give [true, false, true]. The result has one entry per requested group, in the same
        /// order.
        /// </summary>
        public List<bool> ItemsContainsStatus(List<Group> groups)
        {
            List<WorldObject> inventoryList = new List<WorldObject>(_worldObjectsInInventory);
            List<bool> inventoryListStatus = new List<bool>();

            foreach (Group group in groups)
            {
                WorldObject groupToCheck = null;
                foreach (WorldObject wo in inventoryList)
                {
                    if (wo != null && wo.GetGroup() == group)
                    {
                        groupToCheck = wo;
                        break;
                    }
                }

                if (groupToCheck != null)
                    inventoryList.Remove(groupToCheck);

                inventoryListStatus.Add(groupToCheck != null);
            }

            return inventoryListStatus;
        }

        public void AddAuthorizedGroup(Group group)
        {
            _authorizedGroups.Add(group);
        }

        public HashSet<Group> GetAuthorizedGroups()
        {
            return _authorizedGroups;
        }

        /// <summary>
        /// Stores the passed set itself, not a copy. Only the first group enumerated is inspected:
        /// if it is an Equipment GroupItem the inventory becomes an equipment inventory, and either
        /// way the loop then returns.
        /// </summary>
        public void SetAuthorizedGroups(HashSet<Group> authorizedGroups)
        {
            _authorizedGroups = authorizedGroups;

            if (authorizedGroups.Count > 0)
                foreach (Group group in authorizedGroups)
                    if (group is GroupItem groupItem && groupItem.GetItemCategory() == DataConfig.ItemCategory.Equipment)
                    {
                        _isEquipment = true;
                        return;
                    }
                    else
                        return;
        }

        public List<WorldObject> GetWorldObjectsOfGroup(Group group)
        {
            return GetWorldObjectsOfGroup(group, new List<WorldObject>());
        }

        /// <summary>
        /// Clears and fills the caller's list so it can be reused as a buffer across calls; that
        /// same list is returned.
        /// </summary>
        public List<WorldObject> GetWorldObjectsOfGroup(Group group, List<WorldObject> result)
        {
            result.Clear();
            foreach (WorldObject wo in _worldObjectsInInventory)
                if (wo.GetGroup() == group)
                    result.Add(wo);

            return result;
        }

        /// <summary>
        /// Drop extra worldobjects if the size is lesser after.
        /// </summary>
        public List<WorldObject> DropObjectsIfNotEnoughSpace(Vector3 dropPosition, bool removeOnly = false)
        {
            List<WorldObject> dropWOList = new List<WorldObject>();

            // Acts only when the count has reached the size. Scanning backward, it removes every
            // object at an index at or beyond the size. For example, size 3 with 5 objects removes
            // indices 4 then 3 and returns them in that order. With removeOnly, the objects are
            // removed but not placed on the floor.
            if (IsFull())
                for (int i = _worldObjectsInInventory.Count - 1; i > -1; i--)
                    if (i >= _inventorySize)
                    {
                        WorldObject wo = _worldObjectsInInventory[i];
                        if (!removeOnly)
                            WorldObjectsHandler.Instance.DropOnFloor(wo, dropPosition);
                        dropWOList.Add(wo);
                        _worldObjectsInInventory.Remove(wo);
                    }

            return dropWOList;
        }

        public void RefreshDisplayerContent()
        {
            if (_inventoryDisplayer == null)
                return;
            _inventoryDisplayer.RefreshContent();
        }

        public void ReEnableRefreshDisplayBlocks()
        {
            if (_inventoryDisplayer == null)
                return;

            foreach (InventoryBlock block in _inventoryDisplayer.GetInventoryBlocks())
                block.EnableRefreshDisplay();           
        }

        /// <summary>
        /// None of this class's add or remove methods invoke this, so a caller must call it after
        /// changing the contents for listeners to hear of the change.
        /// </summary>
        public void PropagateModification(WorldObject worldObjectModified, bool added)
        {
            inventoryContentModified?.Invoke(worldObjectModified, added);
        }

        /// <summary>
        /// Orders by group id first. For equal ids, when x has a genetic trait type other than
        /// Null, it then orders by trait type, then trait value, then the color's string form. For
        /// example, two objects of one group with the same trait type and values 2 and 5 put the 2
        /// first.
        /// </summary>
        static int SortInventory(WorldObject x, WorldObject y)
        {
            int itemValue = x.GetGroup().id.CompareTo(y.GetGroup().id);
            
            if (itemValue == 0 && x.GetGeneticTraitType() != DataConfig.GeneticTraitType.Null)
            {
                int genTypeValue = x.GetGeneticTraitType().CompareTo(y.GetGeneticTraitType());
                if (genTypeValue == 0)
                {
                    int geValue = x.GetGeneticTraitValue().CompareTo(y.GetGeneticTraitValue());
                    return geValue == 0 ? x.GetColor().ToString().CompareTo(y.GetColor().ToString()) : geValue;
                }
                else
                    return genTypeValue;
            }
                
            return itemValue;
        }

        /// <summary>
        /// Sorts the backing list in place, so the read-only view reflects the new order.
        /// </summary>
        public void AutoSort()
        { 
            _worldObjectsInInventory.Sort(SortInventory);

            // Should not be necessary because no inventories content are got from references but just in case :
            if (_inventoryDisplayer != null)
                _inventoryDisplayer.RefreshContent();
        }

        public void SetDisplayOptions(InventoryDisplayOptions inventoryDisplayOptions)
        {
            _inventoryDisplayOptions = inventoryDisplayOptions;
        }

        /// <summary>
        /// Rebuilds the UI under parent. Existing children are destroyed, then the default
        /// displayer prefab or the given special one is instantiated, configured and re-parented.
        /// It is stretched to the parent's size, at local origin and unit scale. Display options,
        /// when set, override showMoveAllIcon. With externalEdits a watch begins, which StopDisplay
        /// ends.
        /// </summary>
        public void DisplayIn(GameObject parent, bool showMoveAllIcon = false, bool isRightInventory = false, bool showLogistics = false, bool externalEdits = false, InventoryDisplayer specialInventoryDisplayer = null)
        {
            GameObject displayerPrefab = Managers.GetManager<VisualsResourcesHandler>().GetInventoryDisplayer();
            if (specialInventoryDisplayer != null)
                displayerPrefab = specialInventoryDisplayer.gameObject;

            GameObjects.DestroyAllChildren(parent);
            GameObject displayerObject = GameObject.Instantiate(displayerPrefab);
            _inventoryDisplayer = displayerObject.GetComponent<InventoryDisplayer>();
            _inventoryDisplayer.SetInventory(this, !isRightInventory);

            if (_inventoryDisplayOptions == null)
                _inventoryDisplayer.SetMoveAllDisplay(showMoveAllIcon, isRightInventory);
            else
                _inventoryDisplayer.SetMoveAllDisplay(_inventoryDisplayOptions.showMoveAll, isRightInventory);

            _inventoryDisplayer.SetLogisticsDisplay(showLogistics);
            _inventoryDisplayer.RefreshContent();

            RectTransform parentRect = parent.GetComponent<RectTransform>();
            RectTransform childRect = _inventoryDisplayer.GetComponent<RectTransform>();
            _inventoryDisplayer.transform.SetParent(parent.transform);
            childRect.localPosition = new Vector3(0, 0, 0);
            childRect.sizeDelta = new Vector2(parentRect.sizeDelta.x, parentRect.sizeDelta.y);
            childRect.localScale = new Vector3(1, 1, 1);

            if (externalEdits)
            {
                _watchingInventory = true;
                InventoriesHandler.Instance.BeginInventoryWatch(this);
            }
        }

        public void StopDisplay()
        {
            if (_watchingInventory)
            {
                InventoriesHandler.Instance.StopInventoryWatch(this);
                _watchingInventory = false;
            }
            // The logistic callback is reset on every call, whether or not a watch was running.
            _logisticEntity.ResetChangeCallback();
        }

        public void SetIsDNAInventory(bool isDnaInventory)
        {
            _isDnaInventory = isDnaInventory;
        }

        /// <summary>
        /// A DNA inventory holds at most one object per genetic trait type; any other inventory
        /// accepts every object here.
        /// </summary>
        bool CanAddItInsideIfDnaInventory(WorldObject worldObject)
        {
            if (!_isDnaInventory)
                return true;

            foreach (WorldObject wo in _worldObjectsInInventory)
            {
                if (wo.GetGeneticTraitType() == worldObject.GetGeneticTraitType())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// An item with a Null equipable type never conflicts. Otherwise each object inside is cast
        /// to GroupItem and its equipable type is compared.
        /// </summary>
        public static bool HasSameEquipableTypeItemInEquipment(Inventory inventory, GroupItem groupItemClicked)
        {
            if (groupItemClicked.GetEquipableType() == DataConfig.EquipableType.Null)
                return false;

            foreach (WorldObject wo in inventory.GetInsideWorldObjects())
                if (((GroupItem)wo.GetGroup()).GetEquipableType() == groupItemClicked.GetEquipableType())
                    return true;

            return false;
        }
    }
}
