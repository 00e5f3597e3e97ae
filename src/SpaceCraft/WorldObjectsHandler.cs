/*
 * Keeps the authoritative registry of every world object by id on the server, plus derived lists
 * and networked per-group counts that clients can query without a round trip. Loading fills the
 * registry through SetAllWorldObjects and then PlaceAllWorldObjects spawns the placed ones. At
 * runtime, creation, dropping, destruction and scene-object bookkeeping go from a public method to
 * a ServerRpc, and often back through a ClientRpc aimed at the sender. Most request/response pairs
 * keep one pending callback field, so a second request made before the reply is refused or
 * ignored. Genetic trait lookups instead queue their callbacks and answer them in order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldObjectsHandler : NetworkBehaviour
    {
        /// <summary>
        /// Set when the network object spawns and cleared in OnDestroy, so it is null before spawn
        /// and after teardown.
        /// </summary>
        public static WorldObjectsHandler Instance = null;

        /// <summary>
        /// Holds every known object, including ones flagged not to be saved, because lookups by id
        /// must still find them. Scene-origin objects are never removed from it by
        /// DestroyWorldObject.
        /// </summary>
        private Dictionary<int, WorldObject> _allWorldObjects = new Dictionary<int, WorldObject>(); // key is the unique id, value the world object
        /// <summary>
        /// Constructible groups and Buildable items whose ids are not scene ids; it is filled by
        /// AddToSpecificLists and searched by the inventory lookup and the energy summary.
        /// </summary>
        List<WorldObject> _constructedWorldObjects = new List<WorldObject>();
        /// <summary>
        /// Items that drones can pick up from the world. A constructible or buildable object never
        /// lands here because the two branches in AddToSpecificLists are exclusive.
        /// </summary>
        List<WorldObject> _itemsPickablesWorldObjects = new List<WorldObject>();

        public Action<GameObject> onConstructibleInstantiated;
        public Action<GameObject> onConstructibleDestroyed;

        /// <summary>
        /// Prefab used for groups whose own prefab has no NetworkObject, no inventory, and that are
        /// created fresh at runtime.
        /// </summary>
        [SerializeField] private GameObject _groupNetworkContainer;
        /// <summary>
        /// Same container role as the one above, chosen instead when the object is being
        /// instantiated from loaded data.
        /// </summary>
        [SerializeField] private GameObject _groupNetworkContainerStatic;
        /// <summary>
        /// Container prefab chosen whenever the group has an inventory size above zero, whether the
        /// object is fresh or loaded.
        /// </summary>
        [SerializeField] private GameObject _groupNetworkContainerWithInventory;
        /// <summary>
        /// Change counter bumped when a non-scene constructible is added or destroyed; callers
        /// compare it against their last seen value through HasNewConstructed.
        /// </summary>
        float _stateConstructedObjectsIndex = 0;
        bool _hasLoadedData = false;
        /// <summary>
        /// Becomes true only after PlaceAllWorldObjects has walked the whole registry.
        /// </summary>
        bool hasInitiatedAllObjects = false;

        /// <summary>
        /// Each of these fields holds the single callback waiting for a reply to the matching
        /// ServerRpc; the ClientRpc invokes it and then clears it to null so the next request can
        /// be made.
        /// </summary>
        Action<GameObject> _instantiateCallback;
        Action<bool> _destroyWorldObjectFromSceneCallback;
        Action<bool> _hasObjectAtPositionCallback;
        /// <summary>
        /// FIFO of handlers for genetic trait replies; each request enqueues one and each reply
        /// dequeues the oldest, so replies must come back in request order.
        /// </summary>
        Queue<Action<bool, short[], int[]>> _callbackUpdateTraits = new Queue<Action<bool, short[], int[]>>();

        // Are used mostly for performance Issues 
        NetworkList<Group.GroupCountData> _allWorldObjectsGroups;
        /// <summary>
        /// Counts of constructed objects per group hash. Only the server writes to it, in
        /// AddToSpecificLists and UpdateNetworkList.
        /// </summary>
        NetworkList<Group.GroupCountData> _constructedWorldObjectsGroups;

        /// <summary>
        /// Counts per panel type integer, raised by PanelConstructed; no method here lowers them.
        /// </summary>
        NetworkList<Group.GroupCountData> _constructedPanelTypes;
        //Power
        List<Group.EnergyGroupData> _energyGroupData = new List<Group.EnergyGroupData>();
        /// <summary>
        /// Single pending callback for the energy summary; while it is set, further
        /// GetEnergyGroupData calls are dropped.
        /// </summary>
        Action<List<Group.EnergyGroupData>> _energyGroupDataCallback;


        /// <summary>
        /// The three NetworkLists are constructed here, before the behaviour is spawned on the
        /// network, so they already exist when spawning sets up the networked lists.
        /// </summary>
        private void Awake()
        {
            _allWorldObjectsGroups = new NetworkList<Group.GroupCountData>();
            _constructedWorldObjectsGroups = new NetworkList<Group.GroupCountData>();
            _constructedPanelTypes = new NetworkList<Group.GroupCountData>();
        }

        public override void OnNetworkSpawn()
        {
            Debug.Log("WorldObjectsHandler: Network Spawn!");
            // The singleton is assigned at spawn and not in Awake, so Instance stays null until
            // the network object exists.
            Instance = this;

            if (IsClient)
            {
                // IsClient is also true on a host. A client never receives SetAllWorldObjects, so
                // it marks itself as loaded as soon as it spawns.
                _hasLoadedData = true;
            }
        }

        public override void OnDestroy()
        {
            // Clears the singleton only if it still points here, so destroying a stale copy does
            // not wipe out a newer instance.
            if (Instance == this)
            {
                Instance = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Loads a saved set into the registry. The derived lists are rebuilt from empty, but the
        /// dictionary is only overwritten per id, so entries that already exist and are absent from
        /// the input stay. Each object is classified and may bump the change counter.
        /// </summary>
        public void SetAllWorldObjects(List<WorldObject> allWorldObjects)
        {
            // Fresh lists mean a second load does not keep constructed or pickable entries from an
            // earlier load.
            _constructedWorldObjects = new List<WorldObject>();
            _itemsPickablesWorldObjects = new List<WorldObject>();

            foreach (WorldObject worldObject in allWorldObjects)
            {
                _allWorldObjects[worldObject.GetId()] = worldObject;
                AddToSpecificLists(worldObject);
                ChangeStateIndex(worldObject);
            }

            // Set after the loop, so GetHasLoadedData reports true only once every object is
            // registered, and only if groups are also available.
            _hasLoadedData = true;
        }

        /// <summary>
        /// Spawns a scene object for every registry entry marked as placed, passing fromDb true so
        /// that panel neighbours, energy updates and random inventory filling are skipped for
        /// loaded objects.
        /// </summary>
        public void PlaceAllWorldObjects()
        {
            Dictionary<int, WorldObject>.KeyCollection keyColl = _allWorldObjects.Keys;
            // Walks the keys by index, using ElementAt on each pass to turn the index back into a
            // key.
            for (int i = 0; i < keyColl.Count; i++)
            {
                WorldObject worldObject = _allWorldObjects[keyColl.ElementAt<int>(i)];
                if (worldObject.GetIsPlaced())
                {
                    InstantiateWorldObject(worldObject, true);
                }
            }

            // Flag read through GetHasInitiatedAllObjects, so other code can wait until loading
            // has finished spawning objects.
            hasInitiatedAllObjects = true;
        }

        /// <summary>
        /// Does the same placement as PlaceAllWorldObjects, and also counts placed objects per
        /// group id. It does not set hasInitiatedAllObjects.
        /// </summary>
        public void PlaceAllWorldObjectsWithStats() //used only for debug stats at scene launch
        {
            Dictionary<string, int> numberPerGroupName = new Dictionary<string, int>();
            // Reads the registry through the static Instance rather than this object, so Instance
            // must already be set, which happens in OnNetworkSpawn.
            foreach (KeyValuePair<int, WorldObject> entry in Instance._allWorldObjects)
            {
                WorldObject worldObject = entry.Value;
                if (worldObject.GetIsPlaced())
                {
                    InstantiateWorldObject(worldObject, true);

                    // adding to the debug counter
                    string groupId = worldObject.GetGroup().GetId();
                    if (numberPerGroupName.ContainsKey(groupId))
                    {
                        numberPerGroupName[groupId]++;
                    }
                    else
                    {
                        numberPerGroupName[groupId] = 1;
                    }
                }
            }

            // Log object counts with name
            foreach (KeyValuePair<string, int> entry in numberPerGroupName.OrderBy(entry => entry.Value))
            {
                Debug.Log(entry.Key + " : " + entry.Value);
            }

        }

        /// <summary>
        /// An id of 0 asks the id handler for a new database id; any other id is kept as given,
        /// which is how records are recreated with an id that a client already knows. With save
        /// false the object is still registered but left out of GetWorldObjectsToSave.
        /// </summary>
        public WorldObject CreateNewWorldObject(Group group, int worldObjectId = 0, GameObject gameObject = null, bool save = true)
        {
            WorldObject worldObject = new WorldObject(worldObjectId == 0 ? WorldObjectsIdHandler.GetNewWorldObjectIdForDb() : worldObjectId, group);

            // A random genetic trait is rolled only for brand-new objects of the genetic trait
            // group. Recreated ones with an explicit id keep whatever they are given later.
            if (worldObjectId == 0 && group == GeneticTraitHandler.Instance.GetGroupOfGeneticTrait())
            {
                GeneticTraitData geneticTraitData = GeneticTraitHandler.Instance.GetRandomGeneticTraitWithRarity();
                // The rarity roll may return nothing, in which case the object is created with no
                // trait values set.
                if (geneticTraitData != null)
                {
                    GeneticTraitHandler.Instance.SetWorldObjectValuesForAGivenGeneticTrait(worldObject, geneticTraitData.AsSerializedData());
                }
            }

            worldObject.SetGameObject(gameObject);
            worldObject.SetDontSaveMe(!save);
            // Registering is the last step, so classification in AddToSpecificLists already sees
            // the final DontSaveMe flag and the attached game object.
            StoreNewWorldObject(worldObject);

            return worldObject;
        }

        private void StoreNewWorldObject(WorldObject worldObject)
        {
            // A later entry with the same id replaces the earlier one in the dictionary, but
            // AddToSpecificLists still appends to the lists and adds to the counts again.
            _allWorldObjects[worldObject.GetId()] = worldObject; // storing even if not saved to be able to retrieve it later
            AddToSpecificLists(worldObject);
            ChangeStateIndex(worldObject);
        }

        /// <summary>
        /// Returns null for unknown ids instead of throwing, and many RPC handlers below depend on
        /// that to detect objects they have to recreate.
        /// </summary>
        public WorldObject GetWorldObjectViaId(int id)
        {
            if (_allWorldObjects.TryGetValue(id, out WorldObject worldObject))
            {
                return worldObject;
            }

            return null;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so a caller that changes it changes the
        /// registry directly.
        /// </summary>
        public Dictionary<int, WorldObject> GetAllWorldObjects()
        {
            return _allWorldObjects;
        }

        public List<WorldObject> GetConstructedWorldObjects()
        {
            return _constructedWorldObjects;
        }

        public List<WorldObject> GetPickablesByDronesWorldObjects()
        {
            return _itemsPickablesWorldObjects;
        }

        /// <summary>
        /// Linear scan over the registry that returns whichever match the dictionary enumerates
        /// first; it returns null when no object of that group exists.
        /// </summary>
        public WorldObject GetFirstWorldObjectOfGroup(Group group)
        {
            foreach (KeyValuePair<int, WorldObject> entry in _allWorldObjects)
            {
                if (entry.Value.GetGroup() == group)
                {
                    return entry.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new list on every call from all entries whose DontSaveMe flag is false.
        /// </summary>
        public List<WorldObject> GetWorldObjectsToSave()
        {
            List<WorldObject> worldObjectsToSave = new List<WorldObject>();

            foreach (KeyValuePair<int, WorldObject> entry in _allWorldObjects)
            {
                if (!entry.Value.GetDontSaveMe())
                {
                    worldObjectsToSave.Add(entry.Value);
                }
            }

            return worldObjectsToSave;
        }

        /// <summary>
        /// Both the local flag and the group catalogue must be ready. On a client the flag is true
        /// from spawn, so there the result depends only on the groups.
        /// </summary>
        public bool GetHasLoadedData()
        {
            return _hasLoadedData && GroupsHandler.GetAllGroups(true) != null;
        }

        public bool GetHasInitiatedAllObjects()
        {
            return hasInitiatedAllObjects;
        }

        /// <summary>
        /// Linear scan that matches on squared distance below about 1.19e-7, which means positions
        /// closer than roughly 0.00035 units, so in practice only exact placements match.
        /// </summary>
        public WorldObject GetWorldObjectAtPosition(Vector3 position)
        {
            foreach (KeyValuePair<int, WorldObject> entry in _allWorldObjects)
            {
                if (math.distancesq(entry.Value.GetPosition(), position) < 1.1920929e-07f)
                {
                    return entry.Value;
                }
            }

            return null;
        }

        [ServerRpc(RequireOwnership = false)]
        private void HasWorldObjectAtPositionServerRpc(Vector3 position, ServerRpcParams rpcParams = default)
        {
            // Runs on the server against the authoritative registry and replies only to the client
            // that asked.
            WorldObject worldObject = GetWorldObjectAtPosition(position);
            HasWorldObjectAtPositionClientRpc(worldObject != null, NetworkUtils.GetSenderClientParams(rpcParams));
        }

        [ClientRpc]
        private void HasWorldObjectAtPositionClientRpc(bool result, ClientRpcParams clientRpcParams = default)
        {
            // Calls the stored callback and then frees the slot, so a new HasWorldObjectAtPosition
            // request is possible only after this reply has arrived.
            _hasObjectAtPositionCallback(result);
            _hasObjectAtPositionCallback = null;
        }

        public void HasWorldObjectAtPosition(Vector3 position, Action<bool> callback)
        {
            // While one query is pending, or when no callback is given, the call does nothing and
            // the given callback is never invoked.
            if (_hasObjectAtPositionCallback == null && callback != null)
            {
                _hasObjectAtPositionCallback = callback;
                HasWorldObjectAtPositionServerRpc(position);
            }
        }

        /// <summary>
        /// Runs classification again for an object already in the registry, for example after its
        /// DontSaveMe flag has been cleared, so that it begins to count in the all-groups tally. It
        /// appends to the derived lists again without checking for an existing entry.
        /// </summary>
        public void UpdateWorldObjectSaveState(WorldObject worldObject)
        {
            AddToSpecificLists(worldObject);
        }

        /// <summary>
        /// Sorts one object into the derived collections. Group counts change only on the server,
        /// and clients read them once they are replicated.
        /// </summary>
        private void AddToSpecificLists(WorldObject worldObject)
        {
            //all object in the construction handler
            if (IsServer && !worldObject.GetDontSaveMe())
            {
                // The int hash is handed straight to the NetworkList of count entries; when it is
                // found, the count is raised and the changed struct is written back, because the
                // indexer returns a copy.
                int index = _allWorldObjectsGroups.IndexOf(worldObject.GetGroup().stableHashCode);
                if (index < 0)
                {
                    _allWorldObjectsGroups.Add(worldObject.GetGroup().stableHashCode);
                }
                else
                {
                    var val = _allWorldObjectsGroups[index];
                    val.count++;
                    _allWorldObjectsGroups[index] = val;
                }
            }

            // Constructible groups, and items whose usable type is Buildable, both count as
            // constructed.
            if (worldObject.GetGroup() is GroupConstructible || (worldObject.GetGroup() is GroupItem && ((GroupItem)worldObject.GetGroup()).GetUsableType() == DataConfig.UsableType.Buildable))
            {
                // Objects whose ids mark them as part of the scene are never counted as
                // constructed, which keeps built-in structures out of the constructed lists and
                // counts.
                if (!WorldObjectsIdHandler.IsWorldObjectFromScene(worldObject.GetId()))
                {
                    _constructedWorldObjects.Add(worldObject);
                    if (IsServer)
                    {
                        int index = _constructedWorldObjectsGroups.IndexOf(worldObject.GetGroup().stableHashCode);
                        if (index < 0)
                        {
                            _constructedWorldObjectsGroups.Add(worldObject.GetGroup().stableHashCode);
                        }
                        else
                        {
                            var val = _constructedWorldObjectsGroups[index];
                            val.count++;
                            _constructedWorldObjectsGroups[index] = val;
                        }
                    }

                }
            }
            else
            {

                // This branch is reached only by objects that are not constructible or buildable,
                // so a buildable item is never drone-pickable here.
                if (worldObject.GetGroup() is GroupItem && ((GroupItem)worldObject.GetGroup()).GetCanBePickedUpFromWorldByDrones())
                {
                    _itemsPickablesWorldObjects.Add(worldObject);
                }
            }
        }

        /// <summary>
        /// A null GroupData gives false rather than throwing; the Group and string overloads do not
        /// check for null.
        /// </summary>
        public bool HasObjectInWorldObjects(GroupData groupData, bool checkOnlyOnConstructed = false)
        {
            if (groupData == null)
            {
                return false;
            }

            return HasObjectInWorldObjects(groupData.id, checkOnlyOnConstructed);
        }

        public bool HasObjectInWorldObjects(Group group, bool checkOnlyOnConstructed = false)
        {
            return HasObjectInWorldObjects(group.id, checkOnlyOnConstructed);
        }

        /// <summary>
        /// Checks whether the group id's stable hash has an entry in one of the two replicated
        /// tallies. Entries are removed when their count falls to zero, so being present means at
        /// least one object.
        /// </summary>
        public bool HasObjectInWorldObjects(string groupId, bool checkOnlyOnConstructed = false)
        {
            if (checkOnlyOnConstructed)
            {
                return _constructedWorldObjectsGroups.Contains(groupId.GetStableHashCode());
            }

            return _allWorldObjectsGroups.Contains(groupId.GetStableHashCode());
        }

        //constructed use _constructedWorldObjectsGroups, all other objects in the world use _allWorldObjectsGroups
        public bool HasConstructedGroup(GroupData groupData)
        {
            return HasObjectInWorldObjects(groupData, true);
        }

        /// <summary>
        /// Returns the replicated count for the group, or 0 when it has no entry. For example,
        /// after two saved objects of a group are registered and one is destroyed, the all-objects
        /// count reads 1.
        /// </summary>
        public int GetObjectInWorldObjectsCount(GroupData groupData, bool checkOnlyOnConstructed = false)
        {
            if (checkOnlyOnConstructed)
            {
                int index = _constructedWorldObjectsGroups.IndexOf(groupData.id.GetStableHashCode());
                if (index < 0)
                {
                    return 0;
                }
                else
                {
                    return _constructedWorldObjectsGroups[index].count;
                }
            }
            else
            {
                int index = _allWorldObjectsGroups.IndexOf(groupData.id.GetStableHashCode());
                if (index < 0)
                {
                    return 0;
                }
                else
                {
                    return _allWorldObjectsGroups[index].count;
                }
            }
        }


        /// <summary>
        /// Only constructible groups move the counter, so Buildable items, which do enter the
        /// constructed list, do not.
        /// </summary>
        private void ChangeStateIndex(WorldObject worldObject) // if something is built, the state needs to change
        {
            if (worldObject.GetGroup() is GroupConstructible && !WorldObjectsIdHandler.IsWorldObjectFromScene(worldObject.GetId()))
            {
                // Called on both creation and deletion, so the counter only rises. Any change,
                // including a removal, differs from an older snapshot.
                _stateConstructedObjectsIndex++;
            }
        }

        /// <summary>
        /// For example, if a caller holds 3 and the counter is now 5, it returns true and updates
        /// the caller's copy to 5; a second call with that copy returns false.
        /// </summary>
        public bool HasNewConstructed(ref float previousKnownIndex)
        {
            if (_stateConstructedObjectsIndex != previousKnownIndex)
            {
                previousKnownIndex = _stateConstructedObjectsIndex;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Searches constructed objects only, matching either the main inventory id or any
        /// secondary inventory id, and returns the first match or null.
        /// </summary>
        public WorldObject GetWorldObjectForInventory(Inventory inventory)
        {
            foreach (WorldObject worldObject in _constructedWorldObjects)
            {
                if (worldObject.GetLinkedInventoryId() == inventory.GetId()
                    || (worldObject.GetSecondaryInventoriesId() != null && worldObject.GetSecondaryInventoriesId().Contains(inventory.GetId()))
                )
                {
                    return worldObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Clients never change the registry themselves; they forward the id to the server, and the
        /// server resolves it and runs the object overload.
        /// </summary>
        public void DestroyWorldObject(int woId, bool destroyGameObject = false)
        {
            if (!IsServer)
            {
                DestroyWorldObjectServerRpc(woId, destroyGameObject);
                return;
            }

            DestroyWorldObject(GetWorldObjectViaId(woId), destroyGameObject);
        }

        /// <summary>
        /// On the server this removes an object and cleans up after it: inventory references,
        /// registry entry, list memberships, group counts, owned inventories, the change counter,
        /// energy requesters and, when asked, the game object.
        /// </summary>
        public void DestroyWorldObject(WorldObject worldObject, bool destroyGameObject = false)
        {
            if (worldObject == null)
            {
                Debug.Log("WorldObjectsHandler Error: Trying to delete a server unknown worldObject!");
                return;
            }

            // A client sends only the id; the server looks the object up again in its own
            // registry.
            if (!IsServer)
            {
                DestroyWorldObjectServerRpc(worldObject.GetId(), destroyGameObject);
                return;
            }

            // Runs before the scene-id check, so scene-origin objects are also taken out of any
            // inventory holding them, even though they stay in the registry.
            InventoriesHandler.Instance.RemoveFromInventoryWhenDeleted(worldObject);

            if (!WorldObjectsIdHandler.IsWorldObjectFromScene(worldObject.GetId()))
            {
                // Remove returns false when the id is already gone, which skips every later step;
                // this keeps counts from being lowered twice by repeated delete requests.
                if (_allWorldObjects.Remove(worldObject.GetId()))
                {
                    bool wasConstructed = _constructedWorldObjects.Remove(worldObject);
                    _itemsPickablesWorldObjects.Remove(worldObject);
                    if (wasConstructed)
                    {
                        // The constructed tally is lowered only when the object was really in the
                        // constructed list, matching the conditions that raised it.
                        UpdateNetworkList(_constructedWorldObjectsGroups, worldObject.GetGroup().stableHashCode);
                    }
                    // Only saved objects were counted in the all-groups tally, so only they are
                    // subtracted from it.
                    if (!worldObject.GetDontSaveMe())
                    {
                        UpdateNetworkList(_allWorldObjectsGroups, worldObject.GetGroup().stableHashCode);
                    }

                    if (worldObject.HasLinkedInventory())
                    {
                        InventoriesHandler.Instance.DestroyInventory(worldObject.GetLinkedInventoryId());
                    }

                    if (worldObject.GetSecondaryInventoriesId() != null)
                    {
                        foreach (int inventoryid in worldObject.GetSecondaryInventoriesId())
                        {
                            InventoriesHandler.Instance.DestroyInventory(inventoryid);
                        }
                    }

                    // Bumps the same change counter used on creation, so observers also see
                    // demolitions.
                    ChangeStateIndex(worldObject);

                    GroupConstructible groupConstructible = worldObject.GetGroup() as GroupConstructible;
                    // Removing something that generates or draws energy makes every requester
                    // recompute its supply.
                    if (groupConstructible != null && groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Energy) != 0)
                    {
                        Managers.GetManager<RequireEnergyHandler>().UpdateAllEnergyRequester();
                    }

                    if (destroyGameObject && worldObject.GetGameObject() != null)
                    {
                        // Networked instances are despawned with destroy set to true so that all
                        // clients lose them; plain objects are destroyed locally with Unity's
                        // Destroy.
                        if (worldObject.GetGameObject().GetComponent<NetworkObject>())
                        {
                            worldObject.GetGameObject().GetComponent<NetworkObject>().Despawn(true);
                        }
                        else
                        {
                            Destroy(worldObject.GetGameObject());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lowers a group's count by one and removes the entry once it hits zero, so Contains-based
        /// checks turn false. For example, count 2 becomes 1 and is written back, while count 1
        /// becomes 0 and is removed. An unknown hash is ignored.
        /// </summary>
        void UpdateNetworkList(NetworkList<Group.GroupCountData> list, int groupHashCode)
        {
            int index = list.IndexOf(groupHashCode);
            if (index >= 0)
            {
                var val = list[index];
                val.count--;
                if (val.count == 0)
                {
                    list.RemoveAt(index);
                }
                else
                {
                    list[index] = val;
                }
            }
        }

        /// <summary>
        /// Accepts deletes from any client, because RequireOwnership is false.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void DestroyWorldObjectServerRpc(int worlObjectId, bool destroyGameObject)
        {
            DestroyWorldObject(GetWorldObjectViaId(worlObjectId), destroyGameObject);
        }

        /// <summary>
        /// Each element goes through the single-object path, so on a client this sends one
        /// ServerRpc per object.
        /// </summary>
        public void DestroyWorldObjects(ReadOnlyCollection<WorldObject> worldObjects, bool destroyGameObject = false)
        {
            foreach (WorldObject worldObject in worldObjects)
            {
                DestroyWorldObject(worldObject, destroyGameObject);
            }
        }

        /// <summary>
        /// Runs on each targeted client, which is every client when no params are given. The local
        /// game object is removed, after an optional dissolve effect of the given length.
        /// </summary>
        [ClientRpc]
        private void DestroyWorldObjectGOClientRpc(int worldObjectId, int groupHash, float disolveTime, ClientRpcParams clientRpcParams = default)
        {
            WorldObject worldObject = GetWorldObjectViaId(worldObjectId);
            if (worldObject != null)
            {
                if (worldObject.GetGameObject() != null)
                {
                    if (disolveTime > 0)
                    {
                        worldObject.GetGameObject().AddComponent<GhostFx>().StartDestructDisolveAnimation(disolveTime);
                        // Destroy with a delay equal to the dissolve time lets the added effect
                        // play out before the object is gone.
                        Destroy(worldObject.GetGameObject(), disolveTime);
                    }
                    else
                    {
                        Destroy(worldObject.GetGameObject());
                    }
                }
            }

            // A client that has no record for the id builds one from the group hash, so afterwards
            // the client and the server both hold a saved record for the removed scene object.
            if (worldObject == null)
            {
                worldObject = CreateNewWorldObject(GroupsHandler.GetGroupFromHash(groupHash), worldObjectId, null);
            }
            // The record is marked as saved, so the removal of this scene object is kept in the
            // save.
            worldObject.SetDontSaveMe(false);
            worldObject.ResetPositionAndRotation();
        }


        /// <summary>
        /// Only one request can be pending. A second call made while a reply is still outstanding
        /// reports false at once and sends nothing to the server.
        /// </summary>
        public void DestroyWorldObjectFromScene(WorldObject worldObject, float disolveTime, Action<bool> callback = null)
        {
            if (_destroyWorldObjectFromSceneCallback == null)
            {
                _destroyWorldObjectFromSceneCallback = (bool success) =>
                {
                    callback?.Invoke(success);
                };
                // The group hash travels with the id so that the server can rebuild the record if
                // it no longer has it.
                DestroyWorldObjectFromSceneServerRpc(worldObject.GetId(), worldObject.GetGroup().stableHashCode, disolveTime);
            }
            else
            {
                callback?.Invoke(false);
            }
        }

        [ClientRpc]
        private void DestroyWorldObjectFromSceneResultClientRpc(bool success, ClientRpcParams clientRpcParams)
        {
            // The reply is addressed only to the requester, so only the client that holds the
            // pending slot runs and clears it.
            _destroyWorldObjectFromSceneCallback(success);
            _destroyWorldObjectFromSceneCallback = null;
        }

        [ServerRpc(RequireOwnership = false)]
        private void DestroyWorldObjectFromSceneServerRpc(int worldObjectId, int groupHash, float disolveTime, ServerRpcParams serverRpcParams = default)
        {
            WorldObject worldObject = GetWorldObjectViaId(worldObjectId);

            bool success = false;
            bool wasNull = false;

            // A missing record is recreated with the original id, and the result is treated as
            // success in every such case.
            if (worldObject == null) // if null, means it was deleted, we recreate it to make it appear again
            {
                worldObject = CreateNewWorldObject(GroupsHandler.GetGroupFromHash(groupHash), worldObjectId);
                wasNull = true;
            }

            // A record that is known but no longer placed is left alone and reported as a failure,
            // so two clients removing the same object cannot both succeed.
            if (wasNull || worldObject.GetIsPlaced())
            {
                worldObject.SetDontSaveMe(false);
                worldObject.ResetPositionAndRotation();
                // Updates the server record first and then tells all clients to drop the object,
                // using the given dissolve time.
                DestroyWorldObjectGOOnAllClients(worldObjectId, disolveTime);
                success = true;
            }


            DestroyWorldObjectFromSceneResultClientRpc(success, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        /// <summary>
        /// Sends the request and expects no reply: the server updates or recreates the record, but
        /// no game object is destroyed here.
        /// </summary>
        public void DisableWorldObjectFromScene(WorldObject worldObject, bool updateLists = false)
        {
            DisableWorldObjectFromSceneServerRpc(worldObject.GetId(), worldObject.GetGroup().stableHashCode, updateLists);
        }

        /// <summary>
        /// Mirrors the scene destroy handler without its ClientRpc; updateLists additionally
        /// reclassifies the record so that it enters the group tallies once saved.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void DisableWorldObjectFromSceneServerRpc(int worldObjectId, int groupHash, bool updateLists)
        {
            WorldObject worldObject = GetWorldObjectViaId(worldObjectId);

            bool wasNull = false;
            if (worldObject == null) // if null, means it was deleted, we recreate it to make it appear again
            {
                worldObject = CreateNewWorldObject(GroupsHandler.GetGroupFromHash(groupHash), worldObjectId);
                wasNull = true;
            }

            if (wasNull || worldObject.GetIsPlaced())
            {
                worldObject.SetDontSaveMe(false);
                worldObject.ResetPositionAndRotation();
                if (updateLists)
                {
                    UpdateWorldObjectSaveState(worldObject);
                }

            }
        }

        /// <summary>
        /// A client reports a scene object it has spawned. If the server already has a saved record
        /// for that id, the object was removed earlier, so only that client is told to destroy its
        /// copy.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void IsWorldObjectFromSceneActiveServerRpc(int worldObjectId, ServerRpcParams serverRpcParams = default)
        {
            WorldObject worldObject = GetWorldObjectViaId(worldObjectId);

            // turn the game object OFF
            if (worldObject != null && !worldObject.GetDontSaveMe())
            {
                DestroyWorldObjectGOOnClient(worldObjectId, serverRpcParams);
            }
        }

        /// <summary>
        /// Sends the destroy to the requesting client only, with no dissolve. Both callers check
        /// that the record exists first, because the group lookup dereferences it.
        /// </summary>
        private void DestroyWorldObjectGOOnClient(int worldObjectId, ServerRpcParams serverRpcParams)
        {
            DestroyWorldObjectGOClientRpc(worldObjectId, GetWorldObjectViaId(worldObjectId).GetGroup().stableHashCode, 0f, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        /// <summary>
        /// Server-side removal of an object's visual. Scene-placed objects, meaning those with no
        /// game object or with a non-zero WorldUniqueId, are destroyed on every client by RPC.
        /// Spawned networked objects are despawned instead.
        /// </summary>
        public void DestroyWorldObjectGOOnAllClients(int worldObjectId, float disolveTime = 0f)
        {
            WorldObject worldObject = GetWorldObjectViaId(worldObjectId);
            if (worldObject == null)
            {
                Debug.Log("WorldObjectsHandler Error: Trying to destroy a server unknown worldObject GameObject!");
                return;
            }

            GameObject go = worldObject.GetGameObject();
            // Objects built into the scene are not network-spawned, so the server cannot despawn
            // them and each client has to destroy its own copy.
            if (go == null || (go.GetComponent<WorldUniqueId>() != null && go.GetComponent<WorldUniqueId>().GetWorldUniqueId() != 0))
            {
                DestroyWorldObjectGOClientRpc(worldObjectId, worldObject.GetGroup().stableHashCode, disolveTime);
                return;
            }

            // Looks for the NetworkObject on the object or its parents, since the world object may
            // sit on a child of the spawned container.
            if (go != null && go.GetComponentInParent<NetworkObject>() != null)
            {
                go.GetComponentInParent<NetworkObject>().Despawn(true);
            }
        }

        public void IsWorldObjectFromSceneActive(WorldObject worldObject)
        {
            IsWorldObjectFromSceneActiveServerRpc(worldObject.GetId());
        }

        /// <summary>
        /// Sends ids instead of references. A missing inventory is sent as -1, and a destroyingId
        /// of 0 means the local client, who will get the result message.
        /// </summary>
        public void RetrieveResourcesFromDeconstruction(WorldObject wo, Inventory playerInventory, Vector3 dropPosition, ulong destroyingId = 0)
        {
            RetrieveResourcesFromDeconstructionServerRpc(wo.GetId(), wo.GetGroup().stableHashCode, playerInventory == null ? -1 : playerInventory.GetId(), dropPosition, destroyingId == 0 ? NetworkManager.Singleton.LocalClientId : destroyingId);
        }

        /// <summary>
        /// Builds new world objects for the deconstructed group's ingredients, for ingredients of
        /// any panels on its game object, and for a blueprint if the group is still locked. Each is
        /// then placed in the player's inventory or dropped.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void RetrieveResourcesFromDeconstructionServerRpc(int woId, int groupHash, int playerInventoryId, Vector3 dropPosition, ulong destroyingClientId)
        {
            List<int> groupsDroppedHash = new List<int>();
            List<int> groupsStoredHash = new List<int>();
            Group group = GroupsHandler.GetGroupFromHash(groupHash);

            List<Group> recipesGroup = new List<Group>(group.GetRecipe().GetIngredientsGroupInRecipe());
            List<WorldObject> allRecipesGroupWorldObjects = new List<WorldObject>();
            foreach (Group recipesGroup0 in recipesGroup)
            {
                // Every ingredient becomes a new, saved world object with its own id, created
                // before anyone knows where it will go.
                allRecipesGroupWorldObjects.Add(CreateNewWorldObject(recipesGroup0));
            }

            WorldObject worldObject = GetWorldObjectViaId(woId);
            // Panels can be read only while the game object still exists, so ingredients for
            // panels on an object already gone are not given back.
            if (worldObject != null && worldObject.GetGameObject() != null)
            {
                Panel[] panels = worldObject.GetGameObject().GetComponentsInChildren<Panel>();
                foreach (Panel panel in panels)
                {
                    GroupConstructible panelGroupConstructible = panel.GetPanelGroupConstructible();
                    if (panelGroupConstructible != null)
                    {
                        foreach (Group recipesGroup0 in panelGroupConstructible.GetRecipe().GetIngredientsGroupInRecipe())
                        {
                            allRecipesGroupWorldObjects.Add(CreateNewWorldObject(recipesGroup0));
                        }
                    }
                }
            }

            // Loot a recipe if the group is still locked
            if (group.GetLootRecipeOnDeconstruct() && !group.GetIsGloballyUnlocked())
            {
                Group blueprint = GroupsHandler.GetGroupViaId(Managers.GetManager<UnlockingHandler>().GetBlueprintGroupData().id);
                WorldObject recipe = CreateNewWorldObject(blueprint);
                recipe.SetLinkedGroups(new List<Group>() { group });
                allRecipesGroupWorldObjects.Add(recipe);
            }

            // Without free craft, each item goes to the inventory if there is room and to the
            // floor if not.
            if (!Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft())
            {
                Inventory playerInventory = playerInventoryId == -1 ? null : InventoriesHandler.Instance.GetInventoryById(playerInventoryId);
                foreach (WorldObject recipeGroupWorldObj in allRecipesGroupWorldObjects)
                {
                    Group recipesWOGroup = recipeGroupWorldObj.GetGroup();
                    // Room is checked again for every item, so once the inventory fills the rest
                    // are dropped. For example, with space for one of three items, the message
                    // lists one stored and two dropped.
                    if (playerInventory == null || playerInventory.IsFull())
                    {
                        // Dropped items are lifted one unit above the drop position before their
                        // physics begins.
                        DropOnFloor(recipeGroupWorldObj, dropPosition + new Vector3(0f, 1f, 0f));
                        groupsDroppedHash.Add(recipesWOGroup.stableHashCode);
                    }
                    else
                    {
                        InventoriesHandler.Instance.AddItemToInventory(recipeGroupWorldObj, playerInventory);
                        groupsStoredHash.Add(recipesWOGroup.stableHashCode);
                    }
                }
            }
            else
            {
                // Under free craft the ingredient objects just created are deleted again straight
                // away, so nothing is returned and no message is shown.
                foreach (WorldObject recipeGroupWorldObj in allRecipesGroupWorldObjects)
                {
                    DestroyWorldObject(recipeGroupWorldObj);
                }
            }

            if (groupsDroppedHash.Count > 0 || groupsStoredHash.Count > 0)
            {
                // Only the client that started the deconstruction is told, and only when something
                // was actually stored or dropped.
                DisplayDeconstructResultClientRpc(groupsDroppedHash.ToArray(), groupsStoredHash.ToArray(), NetworkUtils.GetSenderClientParams(destroyingClientId));
            }
        }

        [ClientRpc]
        private void DisplayDeconstructResultClientRpc(int[] dropped, int[] stored, ClientRpcParams clientRpcParams = default)
        {
            // Shows one notice of 2.5 seconds per returned item, with dropped items listed first,
            // each showing the group's readable name and image.
            InformationsDisplayer informationsDisplayer = Managers.GetManager<DisplayersHandler>().GetInformationsDisplayer();

            float informationDuration = 2.5f;
            foreach (int groupHash in dropped)
            {
                Group group = GroupsHandler.GetGroupFromHash(groupHash);
                informationsDisplayer.AddInformation(informationDuration, Readable.GetGroupName(group), DataConfig.UiInformationsType.DropOnFloor, group.GetImage());
            }
            foreach (int groupHash in stored)
            {
                Group group = GroupsHandler.GetGroupFromHash(groupHash);
                informationsDisplayer.AddInformation(informationDuration, Readable.GetGroupName(group), DataConfig.UiInformationsType.InInventory, group.GetImage());
            }
        }

        /// <summary>
        /// Builds and network-spawns the scene object for a record, links the two both ways,
        /// creates missing inventories, sets up panels and energy, and returns the spawned object.
        /// It returns null when there is no group or no prefab.
        /// </summary>
        public GameObject InstantiateWorldObject(WorldObject worldObject, bool fromDb = false, ulong owner = 0)
        {
            if (worldObject.GetGroup() == null)
            {
                return null;
            }

            // The fromDb flag is stored on the record before anything else, and it is also read
            // below to pick container prefabs and to skip steps that apply only to fresh builds.
            worldObject.SetIsFromDb(fromDb);

            GameObject go = worldObject.GetGroup().GetAssociatedGameObject();
            if (go == null)
            {
                return null;
            }

            GameObject newPlacedWorldObject;
            WorldObjectAssociated worldObjectAssociated;
            // Prefabs that carry their own NetworkObject are spawned directly; any other prefab is
            // wrapped in one of the three container prefabs.
            if (worldObject.GetGroup().GetAssociatedGameObject().GetComponent<NetworkObject>()) // networked object
            {
                // Networked objects that belong to the scene already exist there, so returning
                // null here avoids spawning a second copy.
                if (WorldObjectsIdHandler.IsWorldObjectFromScene(worldObject.GetId())) // already in scene
                {
                    return null;
                }

                newPlacedWorldObject = Instantiate(go, worldObject.GetPosition(), worldObject.GetRotation());
                if (newPlacedWorldObject.GetComponent<GroupNetworkBase>() != null)
                {
                    newPlacedWorldObject.GetComponent<GroupNetworkBase>().SetGroup(worldObject.GetGroup().stableHashCode);
                }

                worldObjectAssociated = newPlacedWorldObject.GetComponent<WorldObjectAssociated>();
                if (worldObjectAssociated == null)
                {
                    worldObjectAssociated = newPlacedWorldObject.AddComponent<WorldObjectAssociated>();
                }
            }
            else// network container, not really a networked object
            {
                // Picks a container prefab: an inventory size above zero selects the inventory
                // container; otherwise loaded objects use the static one and fresh ones the plain
                // one. For example, a fresh object with inventory size 0 uses
                // _groupNetworkContainer.
                newPlacedWorldObject = Instantiate(worldObject.GetGroup().GetInventorySize() > 0 ? _groupNetworkContainerWithInventory : fromDb ? _groupNetworkContainerStatic : _groupNetworkContainer, worldObject.GetPosition(), worldObject.GetRotation());
                newPlacedWorldObject.GetComponent<GroupNetworkContainer>().SetGroup(worldObject.GetGroup().stableHashCode);

                worldObjectAssociated = newPlacedWorldObject.GetComponentInChildren<WorldObjectAssociated>();
                if (worldObjectAssociated == null)
                {
                    // When the container has no WorldObjectAssociated, one is added on its first
                    // child rather than on the container root.
                    worldObjectAssociated = newPlacedWorldObject.transform.GetChild(0).gameObject.AddComponent<WorldObjectAssociated>();
                }
            }

            worldObject.SetGameObject(newPlacedWorldObject);
            worldObjectAssociated.SetWorldObject(worldObject);

            // A main inventory is created only if none is linked yet, so a loaded object keeps its
            // saved inventory. The id arrives later through the callback.
            if (worldObject.GetGroup().GetInventorySize() > 0 && worldObject.GetLinkedInventoryId() == 0)
            {
                InventoriesHandler.Instance.CreateNewInventory(worldObject.GetGroup().GetInventorySize(), 0, 0, null, null, (Inventory newInventory) =>
                {
                    worldObject.SetLinkedInventoryId(newInventory.GetId());
                });
            }

            // Secondary inventories are created only while the record has none, one for each
            // configured size, and each new id is appended as its callback runs.
            if (worldObject.GetGroup().GetSecondaryInventoriesSize() != null
                && worldObject.GetGroup().GetSecondaryInventoriesSize().Count > 0
                && worldObject.GetSecondaryInventoriesId().Count == 0)
            {
                for (int i = 0; i < worldObject.GetGroup().GetSecondaryInventoriesSize().Count; i++)
                {
                    InventoriesHandler.Instance.CreateNewInventory(worldObject.GetGroup().GetSecondaryInventoriesSize()[i], 0, 0, null, null, (Inventory newInventory) =>
                    {
                        worldObject.GetSecondaryInventoriesId().Add(newInventory.GetId());
                    });
                }
            }

            if (worldObject.GetLinkedInventoryId() != 0)
            {
                InventoryAssociated assoInventory = newPlacedWorldObject.GetComponent<InventoryAssociated>();
                // Inside a container, the inventory link component may sit on a child, so children
                // are searched before a new component is added to the root.
                if (assoInventory == null && newPlacedWorldObject.GetComponent<GroupNetworkContainer>() != null)
                {
                    assoInventory = newPlacedWorldObject.GetComponentInChildren<InventoryAssociated>();
                }
                if (assoInventory == null)
                {
                    assoInventory = newPlacedWorldObject.AddComponent<InventoryAssociated>();
                }

                InventoriesHandler.Instance.GetInventoryById(worldObject.GetLinkedInventoryId(), (Inventory inventory) =>
                {
                    assoInventory.SetInventory(inventory);
                });

                // Random contents are rolled only for freshly placed containers that hold a scene
                // inventory marker; loaded objects keep their saved contents.
                if (!fromDb && newPlacedWorldObject.GetComponentInChildren<InventoryFromScene>() && newPlacedWorldObject.GetComponent<GroupNetworkContainer>()!=null)
                {
                    assoInventory.PopulateRandomInventory();
                }
            }

            if (worldObject.HasUnitGeneration() && newPlacedWorldObject.GetComponent<ActionnableShowInfos>() == null)
            {
                newPlacedWorldObject.AddComponent<ActionnableShowInfos>();
            }

            // Panel subtypes saved on the record are applied in every case, while updating
            // neighbouring panels and refreshing energy happen only for new builds, since loaded
            // objects are already consistent.
            if (worldObject.GetGroup() is GroupConstructible)
            {
                GroupConstructible groupConstructible = (GroupConstructible)worldObject.GetGroup();
                SetPanelsForNewlyInstantiatedWorldObject(worldObject, newPlacedWorldObject);
                if (!fromDb)
                {
                    ChangeContingousPanels(newPlacedWorldObject);
                }

                if (!fromDb && groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Energy) != 0)
                {
                    Managers.GetManager<RequireEnergyHandler>().UpdateAllEnergyRequester();
                }
            }


            if (owner > 0)
            {
                // When an owner is given, the object is spawned with that client's ownership,
                // unless the container asks to stay server-owned. DontDestroyWithOwner keeps it in
                // the world after that client leaves.
                if (newPlacedWorldObject.GetComponent<GroupNetworkContainer>() == null || !newPlacedWorldObject.GetComponent<GroupNetworkContainer>().GetKeepServerOwnership())
                {
                    newPlacedWorldObject.GetComponent<NetworkObject>().SpawnWithOwnership(owner, true);
                    newPlacedWorldObject.GetComponent<NetworkObject>().DontDestroyWithOwner = true;
                }
                else
                {
                    newPlacedWorldObject.GetComponent<NetworkObject>().Spawn(true);
                }
            }
            else
            {
                newPlacedWorldObject.GetComponent<NetworkObject>().Spawn(true);
            }

            return newPlacedWorldObject;
        }

        [ServerRpc(RequireOwnership = false)]
        private void CreateAndInstantiateWorldObjectServerRpc(int groupHash, Vector3 position, Quaternion rotation, bool disolve, bool checkSpawnPosition, bool save, bool addDeconstructIcon, ServerRpcParams serverRpcParams = default)
        {
            // When checking is requested and the spot is taken, the server replies with id 0 so
            // that the client's callback gets null and nothing is created.
            if (checkSpawnPosition && GetWorldObjectAtPosition(position) != null)
            {
                CreateAndInstantiateWorldObjectClientRpc(0, NetworkUtils.GetSenderClientParams(serverRpcParams));
                return;
            }

            Group group = GroupsHandler.GetGroupFromHash(groupHash);

            WorldObject worldObject = CreateNewWorldObject(group, WorldObjectsIdHandler.GetNewWorldObjectIdForDb(), null, save);
            worldObject.SetPositionAndRotation(position, rotation);
            // Buildable items are owned by the client nearest the position, so that client can
            // move the object locally before the position replicates. Other objects remain
            // server-owned.
            GameObject go = InstantiateWorldObject(worldObject, false, (group is GroupItem && ((GroupItem)group).GetUsableType() == DataConfig.UsableType.Buildable) ? NetworkUtils.GetNearestClientId(position) : 0); // use ownership if buildable (so local client can move his object before replicates)

            // The non-short-circuit OR is used on two flags, and each effect is applied on its own
            // only if the object has a GroupNetworkBase.
            if (disolve | addDeconstructIcon)
            {
                if (go.TryGetComponent<GroupNetworkBase>(out GroupNetworkBase groupNetworkBase))
                {
                    if (disolve) groupNetworkBase.StartDisolveAnimationClientRpc();
                    if (addDeconstructIcon) groupNetworkBase.SetWorldObjectFromGeneratedWreck();
                }
            }

            // The reply carries the NetworkObjectId, and the requesting client resolves that id to
            // its own spawned copy.
            CreateAndInstantiateWorldObjectClientRpc(go.GetComponent<NetworkObject>().NetworkObjectId, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        [ClientRpc]
        private void CreateAndInstantiateWorldObjectClientRpc(ulong objectId, ClientRpcParams clientRpcParams = default)
        {
            // An id of 0 means refused; any other id is looked up in the spawned objects, so the
            // object must already be spawned on this client when the reply arrives.
            _instantiateCallback(objectId > 0 ? NetworkManager.Singleton.SpawnManager.SpawnedObjects[objectId].gameObject : null);
            _instantiateCallback = null;
        }

        /// <summary>
        /// Returns false without sending anything while an earlier request is waiting; otherwise it
        /// stores the result handler, sends the request and returns true.
        /// </summary>
        public bool CreateAndInstantiateWorldObject(Group group, Vector3 position, Quaternion rotation, bool disolve = false, bool checkSpawnPosition = false, bool save = true, bool addDeconstructIcon = false, Action<GameObject> result = null)
        {
            if (_instantiateCallback == null)
            {
                _instantiateCallback = (GameObject go) =>
                {
                    result?.Invoke(go);
                };
                CreateAndInstantiateWorldObjectServerRpc(group.stableHashCode, position, rotation, disolve, checkSpawnPosition, save, addDeconstructIcon);
                return true;
            }

            return false;
        }

        [ServerRpc(RequireOwnership = false)]
        private void CreateAndDropOnFloorServerRpc(int groupHash, Vector3 position, float dropSize, bool save, bool ownershipToNearestClient, float despawnTime, ServerRpcParams serverRpcParams = default)
        {
            // The new object gets a generated id. The drop is then run with no drop sound and no
            // setting value, and the original request's params are passed on.
            WorldObject worldObject = CreateNewWorldObject(GroupsHandler.GetGroupFromHash(groupHash), 0, null, save);
            DropOnFloorServerRpc(worldObject.GetId(), position, dropSize, false, ownershipToNearestClient, 0, despawnTime, serverRpcParams);
        }

        public void CreateAndDropOnFloor(Group group, Vector3 position, float dropSize = 0, bool save = true, bool ownershipToNearestClient = true, float despawnTime = 0f)
        {
            CreateAndDropOnFloorServerRpc(group.stableHashCode, position, dropSize, save, ownershipToNearestClient, despawnTime);
        }

        /// <summary>
        /// Drop requests carry only the object id, so the object must already be registered on the
        /// server, or the server logs an error and ignores the request.
        /// </summary>
        public void DropOnFloor(WorldObject worldObject, Vector3 position, float dropSize = 0, bool dropSound = true, bool ownershipToNearestClient = false, int settingValue = 0)
        {
            DropOnFloorServerRpc(worldObject.GetId(), position, dropSize, dropSound, ownershipToNearestClient, settingValue, 0f);
        }

        /// <summary>
        /// Unlike plain drops, this path passes dissolve true, so the dropped object also plays the
        /// dissolve animation.
        /// </summary>
        public void DropOnFloorWithRotation(WorldObject worldObject, Vector3 position, Quaternion rotation, float dropSize = 0, bool dropSound = true, bool ownershipToNearestClient = false, int settingValue = 0)
        {
            DropOnFloorWithRotationServerRpc(worldObject.GetId(), position, rotation, dropSize, dropSound, ownershipToNearestClient, settingValue, 0f);
        }

        [ServerRpc(RequireOwnership = false)]
        private void DropOnFloorServerRpc(int worldObjectId, Vector3 position, float dropSize, bool dropSound, bool ownershipToNearestClient, int settingValue, float despawnTime, ServerRpcParams serverRpcParams = default)
        {
            DropOnFloorImplentation(worldObjectId, position, Quaternion.identity, dropSize, dropSound, ownershipToNearestClient, settingValue, despawnTime, false, serverRpcParams.Receive.SenderClientId);
        }

        [ServerRpc(RequireOwnership = false)]
        private void DropOnFloorWithRotationServerRpc(int worldObjectId, Vector3 position, Quaternion rotation, float dropSize, bool dropSound, bool ownershipToNearestClient, int settingValue, float despawnTime, ServerRpcParams serverRpcParams = default)
        {
            DropOnFloorImplentation(worldObjectId, position, rotation, dropSize, dropSound, ownershipToNearestClient, settingValue, despawnTime, true, serverRpcParams.Receive.SenderClientId);
        }

        /// <summary>
        /// Server-side body of both drop RPCs: it moves the record, applies the setting, spawns the
        /// object owned by the chosen client, starts physics on that client, and schedules position
        /// saves and an optional despawn.
        /// </summary>
        private void DropOnFloorImplentation(int worldObjectId, Vector3 position, Quaternion rotation, float dropSize, bool dropSound, bool ownershipToNearestClient, int settingValue, float despawnTime, bool disolve, ulong senderClientId)
        {
            WorldObject worldObject = GetWorldObjectViaId(worldObjectId);
            if (worldObject == null)
            {
                Debug.Log("WorldObjectsHandler Error: Trying to drop a server unknown worldObject!");
                return;
            }

            worldObject.SetPositionAndRotation(position, rotation);

            // A setting value of 0 means that no setting is applied.
            if (settingValue != 0)
            {
                worldObject.SetSetting(settingValue);
            }

            if (ProceduralInstancesHandler.Instance != null)
            {
                // Lets the procedural instances handler check whether the drop point lies inside
                // an instance; it is skipped when no such handler exists.
                ProceduralInstancesHandler.Instance.CheckIfDroppedObjectIsInsideAnInstance(worldObject);
            }

            // Ownership, and with it the client that runs the drop physics, goes to the nearest
            // client or to the sender. For example, a server-side drop with the flag false ends up
            // with the server's own id as owner.
            ulong otherClientId = ownershipToNearestClient ? NetworkUtils.GetNearestClientId(position) : senderClientId;
            GameObject go = InstantiateWorldObject(worldObject, false, otherClientId);

            // auto random only for auto generated
            if (rotation== Quaternion.identity)
            {
                go.transform.Rotate(0f, UnityEngine.Random.Range(90, 180), 0f);
            }
           

            if (go.GetComponent<WorldObjectFromScene>() != null)
            {
                go.GetComponent<WorldObjectFromScene>().SetDoNotRandomize();
            }

            // Only the owning client simulates the fall, and this call also relies on the spawned
            // object having a GroupNetworkContainer.
            go.GetComponent<GroupNetworkContainer>().StartAndStopPhysicsAfterDelayClientRpc(dropSize, dropSound, NetworkUtils.GetSenderClientParams(otherClientId));
            WorldObjectAssociated worldObjectAssoc = go.GetComponentInChildren<WorldObjectAssociated>();
            // Several saves at 2, 7, 14 and 25 seconds record the position while the object may
            // still be moving, so the last save sees it at rest.
            worldObjectAssoc.AutoSavePositionAfterDelay(2f); // velocity applied (just in case the player throw an item) is around 0.5s, used for the throw only
            worldObjectAssoc.AutoSavePositionAfterDelay(7f); // time to be sure the item as stopped, after the physics
            worldObjectAssoc.AutoSavePositionAfterDelay(14f); // time to be sure the item as stopped, after the physics
            worldObjectAssoc.AutoSavePositionAfterDelay(25f); // time to be sure the item as stopped, after the physics

            // A despawn time at or below the epsilon means the dropped object stays.
            if (despawnTime > math.EPSILON) go.GetComponent<GroupNetworkContainer>().DespawnAfterDelay(despawnTime);

            if (disolve)
            {
                GroupNetworkBase wo = go.GetComponent<GroupNetworkBase>();
                if (wo != null)
                {
                    wo.StartDisolveAnimationClientRpc();
                }
            }
        }

        /// <summary>
        /// While one request is pending, a new call is dropped and its callback never runs.
        /// </summary>
        public void GetEnergyGroupData(Action<List<Group.EnergyGroupData>> callback)
        {
            if (_energyGroupDataCallback == null)
            {
                _energyGroupDataCallback = callback;
                GetEnergyGroupDataServerRpc();
            }
        }

        /// <summary>
        /// Rebuilt on every request from the constructed list only, with one entry per group for
        /// every object whose generation is non-zero. Negative values count too, because of abs.
        /// For example, two objects of one group at 1.5 each give a single entry with generation
        /// 3.0.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void GetEnergyGroupDataServerRpc(ServerRpcParams serverRpcParams = default)
        {
            _energyGroupData.Clear();
            foreach (WorldObject wO in _constructedWorldObjects)
            {
                float generation = wO.GetUnitGeneration(DataConfig.WorldUnitType.Energy);
                if (math.abs(generation) > 0)
                {
                    int index = _energyGroupData.IndexOf(wO.GetGroup().stableHashCode);
                    if (index < 0)
                    {
                        _energyGroupData.Add(new Group.EnergyGroupData(wO.GetGroup(), generation));
                    }
                    else
                    {
                        // The entry is a struct, so it is copied, changed and written back to
                        // store the new sum and count.
                        var val = _energyGroupData[index];
                        val.generation += generation;
                        val.number++;
                        _energyGroupData[index] = val;
                    }
                }
            }

            GetEnergyGroupDataClientRpc(_energyGroupData.ToArray(), NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        [ClientRpc]
        private void GetEnergyGroupDataClientRpc(Group.EnergyGroupData[] data, ClientRpcParams clientRpcParams = default)
        {
            // Wraps the received array in a new list for the caller and then frees the slot.
            _energyGroupDataCallback?.Invoke(new List<Group.EnergyGroupData>(data));
            _energyGroupDataCallback = null;
        }

        /// <summary>
        /// Decides on the server whether a randomly appearing scene object exists. Known saved
        /// records are final; otherwise one roll decides, and its result is saved so that later
        /// visits get the same answer.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void GenerateRandomAppearanceObjectServerRpc(float chanceToAppear, int groupHash, int worldObjectId, int inventoryId, Vector3 position, Quaternion rotation, ServerRpcParams serverRpcParams = default)
        {
            WorldObject worldObject = GetWorldObjectViaId(worldObjectId);
            // Once a record is saved, the decision has already been made; the client copy is
            // removed only if the record is not placed or lies more than 2 units away from where
            // the client put it.
            if (worldObject != null && !worldObject.GetDontSaveMe()) // not null & client instance known
            {
                if (!worldObject.GetIsPlaced() || Vector3.Distance(worldObject.GetPosition(), position) > 2f)
                {
                    DestroyWorldObjectGOOnClient(worldObjectId, serverRpcParams);
                }
                return;
            }

            if (worldObject == null) // unknown by client, create with random ID from the client
            {
                // Unknown ids are registered under the id that the client sent, so both sides
                // refer to the same object.
                worldObject = CreateNewWorldObject(GroupsHandler.GetGroupFromHash(groupHash), worldObjectId);
            }

            // Marked as saved before the roll, so whichever way the roll goes, later requests take
            // the known-record branch.
            worldObject.SetDontSaveMe(false);
            // The roll is a float from 1 to 100, so chance 100 always appears, chance 0 never
            // does, and chance 50 appears about half the time.
            if (chanceToAppear >= UnityEngine.Random.Range(1f, 100f))
            {
                worldObject.SetPositionAndRotation(position, rotation);
                // A negative inventory id means that no inventory is linked.
                if (inventoryId >= 0)
                {
                    worldObject.SetLinkedInventoryId(inventoryId);
                }
            }
            else
            {
                DestroyWorldObjectGOOnClient(worldObjectId, serverRpcParams); // need to make the go disapear
            }
        }

        public void GenerateRandomAppearanceObject(float chanceToAppear, Group groupData, int worldObjectId, int inventoryId, Vector3 position, Quaternion rotation)
        {
            GenerateRandomAppearanceObjectServerRpc(chanceToAppear, groupData.stableHashCode, worldObjectId, inventoryId, position, rotation);
        }

        /// <summary>
        /// On the server the data is already local, so the callback runs at once with true. A
        /// client queues a handler that writes the returned traits into its own records and then
        /// asks the server.
        /// </summary>
        public void GetGeneticsDetails(int[] worldObjectsIds, Action<bool> callback)
        {
            if (IsServer)
            {
                callback?.Invoke(true);
                return;
            }

            _callbackUpdateTraits.Enqueue((bool success, short[] types, int[] values) =>
            {
                if (success)
                {
                    for (int i = 0; i < worldObjectsIds.Length; i++)
                    {
                        // Each returned pair is applied to the record at the same index, which
                        // assumes the client still holds every requested id.
                        WorldObject worldObject = _allWorldObjects[worldObjectsIds[i]];
                        DataConfig.GeneticTraitType geneticTraitType = (DataConfig.GeneticTraitType)types[i];
                        worldObject.SetGeneticTraitType(geneticTraitType); // should we replace to only give the value? we do not know on prefab the trait type for formulas

                        // For colour traits the int holds the four colour bytes in the order r, g,
                        // b, a, read back with BitConverter. For example, bytes {255, 0, 0, 255}
                        // give an int of -16776961 on a little-endian machine.
                        if (geneticTraitType.ToString().Contains("Color")) // color encoded in the int value using 4 bytes : rgba
                        {
                            byte[] byteArray = BitConverter.GetBytes(values[i]);
                            Color32 color32 = new Color32(byteArray[0], byteArray[1], byteArray[2], byteArray[3]);
                            worldObject.SetColor(color32);
                        }
                        else
                        {
                            worldObject.SetGeneticTraitValue(values[i]);
                        }
                    }
                }

                // The caller's callback runs after the traits are applied, and it also runs on
                // failure, with false.
                callback?.Invoke(success);
            });
            GetGeneticsDetailsServerRpc(worldObjectsIds);
        }

        /// <summary>
        /// Collects the ids in collection order and defers to the id-array overload, which keeps
        /// the same server short-circuit.
        /// </summary>
        public void GetGeneticsDetails(ReadOnlyCollection<WorldObject> worldObjects, Action<bool> callback)
        {
            if (IsServer)
            {
                callback?.Invoke(true);
                return;
            }

            int[] worldObjectsIds = new int[worldObjects.Count];
            int i = 0;
            foreach (WorldObject worldObject in worldObjects)
            {
                worldObjectsIds[i++] = worldObject.GetId();
            }

            GetGeneticsDetails(worldObjectsIds, callback);
        }

        public void GetGeneticsDetails(WorldObject worldObject, Action<bool> callback)
        {
            GetGeneticsDetails(new int[] { worldObject.GetId() }, callback);
        }

        /// <summary>
        /// Sends back parallel arrays with a trait type and a value for each id. The first id the
        /// server does not know stops the loop and sends a failure with arrays filled only up to
        /// that point.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void GetGeneticsDetailsServerRpc(int[] worldObjects, ServerRpcParams serverRpcParams = default)
        {
            short[] types = new short[worldObjects.Length];
            int[] values = new int[worldObjects.Length];
            for (int i = 0; i < worldObjects.Length; i++)
            {
                if (_allWorldObjects.TryGetValue(worldObjects[i], out WorldObject worldObject))
                {
                    int value = worldObject.GetGeneticTraitValue();
                    DataConfig.GeneticTraitType geneticTraitType = worldObject.GetGeneticTraitType();
                    if (geneticTraitType.ToString().Contains("Color")) // color encoded in the int value using 4 bytes : rgba
                    {
                        Color32 curr = worldObject.GetColor(); // cast in 32 bits
                        // Packs the colour bytes into one int with BitConverter, the reverse of
                        // the client's unpacking, so both ends use the same byte order.
                        value = BitConverter.ToInt32(new byte[] { curr.r, curr.g, curr.b, curr.a }); // use bytes for each values
                    }

                    // The enum is narrowed to a short for transport, and the client casts it back
                    // when applying the trait.
                    types[i] = (short)worldObject.GetGeneticTraitType(); // we do not take anything bigger than a short (16 bits)
                    values[i] = value;
                }
                else
                {
                    GetGeneticsDetailsClientRpc(false, types, values, NetworkUtils.GetSenderClientParams(serverRpcParams));
                    return;
                }
            }

            GetGeneticsDetailsClientRpc(true, types, values, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        [ClientRpc]
        private void GetGeneticsDetailsClientRpc(bool success, short[] types, int[] values, ClientRpcParams clientRpcParams = default)
        {
            // Takes the oldest waiting handler, so each reply must answer the oldest request this
            // client still has open.
            _callbackUpdateTraits.Dequeue()?.Invoke(success, types, values);
        }

        /// <summary>
        /// Applies the stored panel subtypes to the object's Panel components in child order. The
        /// index moves forward only after a panel succeeds, and any exception, such as running past
        /// the stored list, is caught and that panel is left unchanged.
        /// </summary>
        private void SetPanelsForNewlyInstantiatedWorldObject(WorldObject worldObject, GameObject newPlacedWorldObject)
        {
            if (worldObject.GetPanelsId() != null && worldObject.GetPanelsId().Count > 0)
            {
                Panel[] panels = newPlacedWorldObject.GetComponentsInChildren<Panel>();
                int j = 0;
                foreach (Panel panel in panels)
                {
                    try
                    {
                        DataConfig.BuildPanelSubType panelSubType = (DataConfig.BuildPanelSubType)worldObject.GetPanelsId()[j];
                        panel.ChangePanel(panelSubType, false, false);
                        j++;
                    }
                    catch (Exception)
                    { }

                }
            }
        }

        /// <summary>
        /// Used only for new builds; every panel updates itself and the panels next to it.
        /// </summary>
        private void ChangeContingousPanels(GameObject newPlacedWorldObject)
        {
            Panel[] panels = newPlacedWorldObject.GetComponentsInChildren<Panel>();
            foreach (Panel panel in panels)
            {
                panel.ChangePanelAndContigousPanel();
            }
        }


        /// <summary>
        /// Adds one to the tally for a panel type, creating the entry on first use, and writes the
        /// struct copy back after raising its count.
        /// </summary>
        public void PanelConstructed(int type)
        {
            int index = _constructedPanelTypes.IndexOf(type);
            if (index < 0)
            {
                _constructedPanelTypes.Add(type);
            }
            else
            {
                var val = _constructedPanelTypes[index];
                val.count++;
                _constructedPanelTypes[index] = val;
            }
        }

        /// <summary>
        /// True once PanelConstructed has been called for the type at least once, since nothing
        /// here lowers or removes the tally.
        /// </summary>
        public bool HasConstructedPanel(int type)
        {
            return _constructedPanelTypes.Contains(type);
        }
    }
}
