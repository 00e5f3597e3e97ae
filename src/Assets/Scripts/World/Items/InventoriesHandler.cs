using UnityEngine;
using Unity.Netcode;
using System.Collections.Generic;
using System.Linq; 
using System; 
using System.Collections.ObjectModel;
using JetBrains.Annotations;
using Unity.Mathematics;

namespace SpaceCraft
{
    /// <summary>
    /// Keeps every inventory by id and routes inventory requests through the server. Each client
    /// request queues a callback that is completed by the server's reply, and watchers of an
    /// inventory are kept in sync with pushes of its full content.
    /// </summary>
    public class InventoriesHandler : NetworkBehaviour
    {
        public static InventoriesHandler Instance;
        private Dictionary<int, Inventory> _allWorldInventories = new Dictionary<int, Inventory>();
        /// <summary>
        /// Replies are matched to requests by order alone. Each request that expects
        /// RetrieveInventoryClientRpc enqueues exactly one entry here before its server RPC is
        /// sent, and each reply dequeues one. A request with no reply, or a reply with no request,
        /// shifts every later callback onto the wrong answer.
        /// </summary>
        private Queue<Action<Inventory>> _callbackQueue = new Queue<Action<Inventory>>();
        /// <summary>
        /// Shared by every request answered through AddOrRemoveItemClientRpc: transfers, add/remove
        /// of existing objects, resize, lock and world-object pickup. Callers with no use for the
        /// result still enqueue null, so the count stays in step with the replies.
        /// </summary>
        private Queue<Action<bool>> _callbackAddOrRemoveQueue = new Queue<Action<bool>>();
        private Queue<Action<bool, int>> _callbackAddNewQueue = new Queue<Action<bool, int>>();
        private Action _logisticsCallback;
        /// <summary>
        /// Temporary ids count down from -2: the first is -2, the next -3, and so on. -1 is never
        /// handed out because it is the "not found" id in replies, and these negative ids never
        /// raise GetBiggestInventoryId.
        /// </summary>
        private int _tmpInventoriesId = -2;
        /// <summary>
        /// Populated only on the server, since the watch RPCs run there. An inventory key exists
        /// only while at least one client watches it.
        /// </summary>
        private Dictionary<int, Dictionary<ulong, uint>> _clientInventoryWatchers = new Dictionary<int, Dictionary<ulong, uint>>(); // <InventoryId, <ClientIds, count>>

        #region Mono Behaviors

        public override void OnNetworkSpawn()
        {
            Debug.Log("InventoriesHandler: Network Spawn!");
            Instance = this;
            // Watchers are kept only on the server, so only the server has to forget a client that
            // disconnects.
            if (IsServer)
                NetworkManager.OnClientDisconnectCallback += OnClientDisconnectCallback;
        }

        public override void OnDestroy()
        {
            // Cleanup runs only for the live instance. NetworkManager can already be gone during
            // shutdown, so it is checked before unsubscribing.
            if (Instance == this)
            {
                if (IsServer && NetworkManager != null)
                    NetworkManager.OnClientDisconnectCallback -= OnClientDisconnectCallback;
                Instance = null;
            }
            base.OnDestroy();
        }

        public void SetAllWorldInventories(Dictionary<int, Inventory> worldInventories)
        {
            // The dictionary is stored as given, not copied, so later changes by either side are
            // seen by both.
            _allWorldInventories = worldInventories;
        }

        public Dictionary<int, Inventory> GetAllInventories()
        {
            return _allWorldInventories;
        }

        #endregion

        #region GetInventory

        [ServerRpc(RequireOwnership = false)]
        private void GetOrCreateNewInventoryFromWoIDServerRpc(int woId, ServerRpcParams serverRpcParams = default)
        {
            // An unknown world object id, or one whose linked inventory does not exist, is
            // answered with id -1, so the client callback receives null.
            if (WorldObjectsHandler.Instance.GetAllWorldObjects().TryGetValue(woId, out WorldObject wo))
                GetOrCreateNewInventory(false, 0, wo.GetLinkedInventoryId(), 0, null, null, serverRpcParams);
            else
                RetrieveInventoryClientRpc(0, -1, new int[0], new int[0], false,
                    NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        [ServerRpc(RequireOwnership = false)]
        private void GetOrCreateNewInventoryServerRpc(bool create, int size, int inventoryId, int ownerId, int[] content, int[] authorized, ServerRpcParams serverRpcParams = default)
        {
            GetOrCreateNewInventory(create, size, inventoryId, ownerId, content, authorized, serverRpcParams);
        }

        private void GetOrCreateNewInventory(bool create, int size, int inventoryId, int ownerId, int[] content, int[] authorized, ServerRpcParams serverRpcParams)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            if (create && inventory == null)
            {
                // -1 takes the next temporary id, 0 takes the highest id below 9999999 plus one,
                // and any other value is kept. For example, stored ids {3, 7} and a request with 0
                // give 8, and an empty store gives 1.
                int newId = inventoryId == -1 ? _tmpInventoriesId-- : inventoryId == 0 ? GetBiggestInventoryId() + 1 : inventoryId;
                inventory = new Inventory(newId, size, null, null, null);
                _allWorldInventories[newId] = inventory;

                if (content != null)
                {
                    foreach (int groupHash in content)
                    {
                         inventory.AddItem(WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupFromHash(groupHash), 0, null, true));
                    }
                }

                // Only ids above 0 link an owner, and the link is made only for newly created
                // inventories.
                if (ownerId > 0 && WorldObjectsHandler.Instance.GetAllWorldObjects().TryGetValue(ownerId, out WorldObject wo))
                    wo.SetLinkedInventoryId(newId);
            }

            // Apply authorized groups.
            if (inventory != null && inventory.GetAuthorizedGroups().Count == 0 &&
                authorized != null && authorized.Length > 0)
            {
                HashSet<Group> authorizedGroups = inventory.GetAuthorizedGroups();
                foreach (int authGroupHash in authorized)
                {
                    authorizedGroups.Add(GroupsHandler.GetGroupFromHash(authGroupHash));
                }
                inventory.SetAuthorizedGroups(authorizedGroups);
            }

            // The reply is sent even on failure, because the requesting client has a callback
            // queued for it.
            if (inventory == null)
            {
                RetrieveInventoryClientRpc(0, -1, new int[0], new int[0], false,
                    NetworkUtils.GetSenderClientParams(serverRpcParams));
                return;
            }

            int[] idContent = new int[inventory.GetInsideWorldObjects().Count];
            int[] combinedContent = new int[inventory.GetInsideWorldObjects().Count];
            int index = 0;
            bool hasGeneticTraits = false;
            foreach (var item in inventory.GetInsideWorldObjects())
            {
                idContent[index] = item.GetGroup().stableHashCode;
                combinedContent[index++] = item.GetId();
                if (item.GetGeneticTraitType() != DataConfig.GeneticTraitType.Null)
                {
                    hasGeneticTraits = true;
                }
            }

            RetrieveInventoryClientRpc(inventory.GetSize(), inventory.GetId(), idContent, combinedContent, hasGeneticTraits,
                NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        [ClientRpc]
        private void RetrieveInventoryClientRpc(int size, int inventoryId, [CanBeNull] int[] content, [CanBeNull] int[] contentIds, bool containsGeneticTraits, ClientRpcParams clientRpcParams = default)
        {
            Inventory inventory = null;
            var result = _callbackQueue.Dequeue();
            // Host and server share one dictionary, so only a remote client rebuilds or refreshes
            // its local copy from the message.
            if (!IsServer)
            {
                // Don't duplicate the inventory if we are hosting
                inventory = inventoryId >= 0 ? UpdateOrCreateInventoryFromMessage(size, inventoryId,
                    content, contentIds, GetInventoryById(inventoryId)) : null;
                _allWorldInventories[inventoryId] = inventory;
            }
            else
            {
                inventory = GetInventoryById(inventoryId);
            }

            // The caller's callback is held back until the genetics details of the content are
            // loaded. Without traits it runs immediately.
            if (containsGeneticTraits && inventory != null)
                WorldObjectsHandler.Instance.GetGeneticsDetails(inventory.GetInsideWorldObjects(), delegate(bool success)
                {
                    result?.Invoke(inventory);
                });
            else
                result?.Invoke(inventory);
        }

        /// <summary>
        /// Create or update a inventory reference on client side from it's id and his content (content and ids array must have the same length!).
        /// </summary>
        /// <param name="size"></param>
        /// <param name="inventoryId"></param>
        /// <param name="content"></param>
        /// <param name="contentIds"></param>
        /// <param name="newInventory"></param>
        private Inventory UpdateOrCreateInventoryFromMessage(int size, int inventoryId, [CanBeNull] int[] content, int[] contentIds, Inventory newInventory = null)
        {
            if (newInventory == null)
                newInventory = new Inventory(inventoryId, size, null, null, null);
            else
                newInventory.ClearContent(size);

            // content and contentIds are read pairwise, so they must be non-null and of the same
            // length. The existing inventory is cleared to the new size first, and then every
            // entry is re-added.
            for (int i = 0; i < content.Length; i++)
            {
                WorldObject wo = WorldObjectsHandler.Instance.GetWorldObjectViaId(contentIds[i]);
                // only create new world object if they don't exists.
                newInventory.AddItem(wo == null ? WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupFromHash(content[i]), contentIds[i], null, true) : wo);
            }

            return newInventory;
        }

        /// <summary>
        /// Will create the given inventory and will fill it from the content if content is not null.
        /// Use callback to get the result!
        /// </summary>
        /// <param name="size"> size of the inventory</param>
        /// <param name="inventoryId">if = -1 it's a temporary id so it will create a new world object, otherwise it will use the inventory in world or create a new one if not exists.</param>
        /// <param name="ownerId">use this value if your inventory is owned by a world object</param>
        /// <param name="content">should contain the default content of this inventory only the firsts time.</param>
        /// <param name="authorized"></param>
        /// <param name="callback">called when the server sent us the information.</param>
        public void CreateNewInventory(int size, int inventoryId = 0, int ownerId = 0, List<Group> content = null, HashSet<Group> authorized = null, Action<Inventory> callback = null)
        {
            int[] contentTable = new int[content != null ? content.Count : 0];
            int index = 0;
            if (content != null)
            {
                foreach (Group c in content)
                {
                    contentTable[index++] = c.stableHashCode;
                }

                // The reset is required because the authorized table below reuses the same index
                // and must start filling at 0.
                index = 0;
            }

            int[] authorizedTable = new int[authorized != null ? authorized.Count : 0];
            if (authorized != null)
            {
                foreach (Group c in authorized)
                {
                    authorizedTable[index++] = c.stableHashCode;
                }

                index = 0;
            }

            _callbackQueue.Enqueue(callback);
            GetOrCreateNewInventoryServerRpc(true, size, inventoryId, ownerId, contentTable, authorizedTable);
        }

        /// <summary>
        /// Get an inventory from an id use callback to get the result!
        /// </summary>
        /// <param name="inventoryId">if = -1 it's a temporary id so it will create a new world object, otherwise it will use the inventory in world and create a new one if not exists.</param>
        /// <param name="callback">called when the server sent us the information.</param>
        public void GetInventoryById(int inventoryId, Action<Inventory> callback, HashSet<Group> authorized = null)
        {
            _callbackQueue.Enqueue(callback);
            int[] authorizedTable = null;
            if (authorized != null)
            {
                int index = 0;
                authorizedTable = new int[authorized != null ? authorized.Count : 0];
                foreach (Group c in authorized)
                {
                    authorizedTable[index++] = c.stableHashCode;
                }
            }
            GetOrCreateNewInventoryServerRpc(false, 0, inventoryId, 0, null, authorizedTable);
        }

        public Inventory GetInventoryById(int inventoryId)
        {
            if (_allWorldInventories.TryGetValue(inventoryId, out Inventory toReturn))
                return toReturn;
            return null;
        }

        public void GetWorldObjectInventory(WorldObject wo, Action<Inventory> callback)
        {
            if (IsServer)
            {
                // Server path: a linked id of 0 means no inventory and returns null. Any other id
                // is read straight from the dictionary, so it must exist.
                callback?.Invoke(wo == null || wo.GetLinkedInventoryId() == 0? null : _allWorldInventories[wo.GetLinkedInventoryId()]);
            }
            else
            {
                // The client stores the id the server resolved, so later lookups on this world
                // object find the inventory locally.
                _callbackQueue.Enqueue(delegate(Inventory inventory)
                {
                    if (inventory != null)
                        wo.SetLinkedInventoryId(inventory.GetId());
                    callback?.Invoke(inventory);
                });
                // wo must be non-null on a client.
                GetOrCreateNewInventoryFromWoIDServerRpc(wo.GetId());
            }
        }

        public void DestroyInventory(int inventoryId)
        {
            if (_allWorldInventories.TryGetValue(inventoryId, out Inventory inventory))
            {
                // The entry is removed first, then its contents are destroyed, it leaves
                // logistics, and any watcher windows are closed. This only changes the local
                // dictionary and sends no request to other peers.
                _allWorldInventories.Remove(inventoryId);
                WorldObjectsHandler.Instance.DestroyWorldObjects(inventory.GetInsideWorldObjects());
                Managers.GetManager<LogisticManager>().RemoveInventoryFromLogistics(inventory);
                CloseInventoryOnWatchers(inventoryId);
            }
        }

        private int GetBiggestInventoryId()
        {
            int toReturn = 0;
            foreach (KeyValuePair<int, Inventory> item in _allWorldInventories)
            {
                // Ids of 9999999 and above are skipped, so they never push auto-assigned ids up.
                // For example, stored ids {4, 12000000} give 4, and the next auto id is 5.
                if (item.Value.GetId() < 9999999 && item.Value.GetId() > toReturn)
                    toReturn = item.Value.GetId();
            }

            return toReturn;
        }

        public void RemoveFromInventoryWhenDeleted(WorldObject worldObject)
        {
            // Stops at the first inventory holding the object, since an object is removed from one
            // inventory only.
            foreach (KeyValuePair<int, Inventory> inventory in _allWorldInventories)
            {
                if (inventory.Value.GetInsideWorldObjects().Contains(worldObject))
                {
                    // Goes through the request path, so a callback slot is queued and the removal
                    // is made on the server.
                    RemoveItemFromInventory(worldObject, inventory.Value);
                    break;
                }
            }
        }

        #endregion

        #region TransferItemBetweenInventories

        /// <summary>
        /// Transfer item from to inventory.
        /// The world object needs to be authorized and not locked!
        /// The inventory somehow must have at least one of the world object beeing transfered.
        /// </summary>
        /// <param name="fromInventoryId"></param>
        /// <param name="toInventoryId"></param>
        /// <param name="worldObjectId"></param>
        /// <param name="serverRpcParams"></param>
        [ServerRpc(RequireOwnership = false)]
        private void TransferItemServerRpc(int fromInventoryId, int toInventoryId, int worldObjectId, ServerRpcParams serverRpcParams = default)
        {
            Inventory clickedInventory = GetInventoryById(fromInventoryId);
            Inventory inventory = GetInventoryById(toInventoryId);
            WorldObject wo = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldObjectId);

            bool added = false;
            if (clickedInventory != null && inventory != null && wo != null &&
                !wo.GetIsLockedInInventory() && clickedInventory.GetInsideWorldObjects().Contains(wo))
            {
                // The target must accept the item before it leaves the source. If AddItem refuses,
                // for example when the target is full or unauthorized, the item stays where it was
                // and is never lost between inventories.
                added = inventory.AddItem(wo);
                if (added)
                    clickedInventory.RemoveItem(wo);
            }

            if (added)
            {
                clickedInventory.PropagateModification(wo, false);
                inventory.PropagateModification(wo, true);
                // The sender is excluded here because its TransferItem callback replays the move
                // locally.
                DirtyInventory(fromInventoryId, serverRpcParams.Receive.SenderClientId);
                DirtyInventory(toInventoryId, serverRpcParams.Receive.SenderClientId);
            }
            
            AddOrRemoveItemClientRpc(added, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        /// <summary>
        /// Transfer item from to inventory.
        /// The world object needs to be authorized and not locked!
        /// The inventory somehow must have at least one of the world object beeing transfered.
        /// </summary>
        /// <param name="fromInventory"></param>
        /// <param name="toInventory"></param>
        /// <param name="item"></param>
        /// <param name="result"></param>
        public void TransferItem(Inventory fromInventory, Inventory toInventory, WorldObject item, Action<bool> result = null)
        {
            // Clients reject an unauthorized item locally to save a round trip. The host skips
            // this check and lets the server RPC decide.
            if (!IsServer && !toInventory.GetIsAuthorized(item))
            {
                result?.Invoke(false);
                return;
            }
            _callbackAddOrRemoveQueue.Enqueue(delegate (bool succes)
            {
                if (succes)
                {
                    // The host already changed these same Inventory objects inside the server RPC.
                    // Only a remote client replays the move on its local copies, otherwise the
                    // host would add and remove twice.
                    if (!IsServer)
                    {
                        fromInventory.RemoveItem(item);
                        toInventory.AddItem(item);
                        fromInventory.PropagateModification(item, false);
                        toInventory.PropagateModification(item, true);
                    }
                    fromInventory.RefreshDisplayerContent();
                    toInventory.RefreshDisplayerContent();
                }

                result?.Invoke(succes);
            });
            TransferItemServerRpc(fromInventory.GetId(), toInventory.GetId(), item.GetId());
        }

        /// <summary>
        /// Transfert all wo from two same groups.
        /// The world object needs to be authorized and not locked!
        /// The inventory somehow must have at least one of the world object beeing transfered.
        /// </summary>
        /// <param name="fromInventoryId"></param>
        /// <param name="toInventoryId"></param>
        /// <param name="groupHash"></param>
        /// <param name="serverRpcParams"></param>
        [ServerRpc(RequireOwnership = false)]
        private void TransferAllSameGroupServerRpc(int fromInventoryId, int toInventoryId, int groupHash, ServerRpcParams serverRpcParams = default)
        {
            Inventory clickedInventory = GetInventoryById(fromInventoryId);
            Inventory inventory = GetInventoryById(toInventoryId);

            bool containsModification = false;
            List<WorldObject> changedTargets = new List<WorldObject>();
            if (clickedInventory != null && inventory != null)
            {
                // Walks backwards because RemoveItem shrinks the source list during the loop, and
                // a forward index would skip the element that shifts into the removed slot.
                for (int i = clickedInventory.GetInsideWorldObjects().Count - 1; i > -1; i--)
                {
                    WorldObject wo = clickedInventory.GetInsideWorldObjects()[i];
                    if (wo.GetGroup().stableHashCode == groupHash && 
                        !wo.GetIsLockedInInventory() && inventory.AddItem(wo))
                    {
                        changedTargets.Add(wo);
                        clickedInventory.RemoveItem(wo);
                        containsModification = true;
                    }
                }
            }

            if (containsModification)
            {
                foreach (WorldObject t in changedTargets)
                {
                    clickedInventory.PropagateModification(t, false);
                    inventory.PropagateModification(t, true);
                }
                // ignoreEditingClient is set here because the requesting client enqueued a null
                // callback and never mirrors this bulk move locally. It has to receive the full
                // content like every other watcher.
                DirtyInventory(fromInventoryId, 0 , true);
                DirtyInventory(toInventoryId, 0, true);
            }
            AddOrRemoveItemClientRpc(containsModification,
                NetworkUtils.GetSenderClientParams(serverRpcParams));
            
        }

        /// <summary>
        /// Transfer all wo from two same groups. 
        /// The world object needs to be authorized and not locked!
        /// The inventory somehow must have at least one of the world object beeing transfered.
        /// </summary>
        /// <param name="fromInventory"></param>
        /// <param name="toInventory"></param>
        /// <param name="item"></param>
        public void TransferAllSameGroup(Inventory fromInventory, Inventory toInventory, WorldObject item)
        {
            // The callback is useless here because the server is always authoritative on this!
            _callbackAddOrRemoveQueue.Enqueue(null);
            TransferAllSameGroupServerRpc(fromInventory.GetId(), toInventory.GetId(), item.GetGroup().stableHashCode);
        }

        /// <summary>
        /// Transfer all items inside an inventory to another one.
        /// The world objects need to be authorized and not locked!
        /// The target inventory must be authorized!
        /// </summary>
        /// <param name="fromInventoryId"></param>
        /// <param name="toInventoryId"></param>
        /// <param name="serverRpcParams"></param>
        [ServerRpc(RequireOwnership = false)]
        private void TransferAllItemsServerRpc(int fromInventoryId, int toInventoryId, ServerRpcParams serverRpcParams = default)
        {
            Inventory clickedInventory = GetInventoryById(fromInventoryId);
            Inventory inventory = GetInventoryById(toInventoryId);

            bool containsModification = false;
            List<WorldObject> changedTargets = new List<WorldObject>();
            // Backwards for the same reason: removing the current item must not move unvisited
            // items under the index.
            for (int i = clickedInventory.GetInsideWorldObjects().Count - 1; i > -1; i--)
            {
                if (!clickedInventory.GetInsideWorldObjects()[i].GetIsLockedInInventory())
                {
                    WorldObject wo = clickedInventory.GetInsideWorldObjects()[i];
                    if (inventory.AddItem(wo))
                    {
                        changedTargets.Add(wo);
                        clickedInventory.RemoveItem(wo);
                        containsModification = true;
                    }
                }
            }

            if (containsModification)
            {
                foreach (WorldObject t in changedTargets)
                {
                    clickedInventory.PropagateModification(t, false);
                    inventory.PropagateModification(t, true);
                }
                DirtyInventory(fromInventoryId, 0, true);
                DirtyInventory(toInventoryId, 0, true);
            }
            AddOrRemoveItemClientRpc(containsModification,
                NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        /// <summary>
        /// Transfer all items inside an inventory to another one.
        /// The world objects need to be authorized and not locked!
        /// The target inventory must be authorized!
        /// </summary>
        /// <param name="fromInventory"></param>
        /// <param name="toInventory"></param>
        public void TransferAllItems(Inventory fromInventory, Inventory toInventory)
        {
            // The callback is useless here because the server is always authoritative on this!
            _callbackAddOrRemoveQueue.Enqueue(null);
            TransferAllItemsServerRpc(fromInventory.GetId(), toInventory.GetId());
        }

        [ClientRpc]
        private void AddOrRemoveItemClientRpc(bool result, ClientRpcParams clientRpcParams = default)
        {
            _callbackAddOrRemoveQueue.Dequeue()?.Invoke(result);
        }

        [ClientRpc]
        private void AddNewItemClientRpc(bool result, int worldObjectId, ClientRpcParams clientRpcParams = default)
        {
            _callbackAddNewQueue.Dequeue()?.Invoke(result, worldObjectId);
        }

        #endregion

        #region AddWorldObject

        /// <summary>
        /// Create a new world object and add it in the inventory.
        /// You can use the result callback to check if the product creation is successfull..
        /// </summary>
        /// <param name="group"></param>
        /// <param name="inventory"></param>
        /// <param name="result"></param>
        public void AddItemToInventory(Group group, Inventory inventory, Action<bool, int> result = null)
        {
            if (IsServer)
            {
                // The host queues only the caller's callback, since the server RPC already adds to
                // the shared inventory. A remote client instead wraps the callback to build its
                // local copy.
                _callbackAddNewQueue.Enqueue(result);
                AddNewItemToInventoryServerRpc(group.stableHashCode, inventory.GetId());
            }
            else
                AddItemToInventoryFromClient(group, inventory, result);
        }

        private void AddItemToInventoryFromClient(Group group, Inventory inventory, Action<bool, int> result)
        {
            _callbackAddNewQueue.Enqueue(delegate (bool succes, int id)
            {
                if (succes)
                {
                    // The client creates its copy under the id the server assigned, so both sides
                    // refer to the same object.
                    WorldObject wo = WorldObjectsHandler.Instance.CreateNewWorldObject(group, id, null, true);
                    inventory.AddItem(wo);
                    inventory.PropagateModification(wo, true);
                    inventory.RefreshDisplayerContent();
                }

                result?.Invoke(succes, id);
            });
            AddNewItemToInventoryServerRpc(group.stableHashCode, inventory.GetId());
        }

        /// <summary>
        /// Add a world object existing in world in the inventory.
        /// Also add restriction on inventory, look at AddExistingItemToInventoryServerRpc for more informations.
        /// You can use the result callback to check if the product has been added the inventory.
        /// </summary>
        /// <param name="worldObject"></param>
        /// <param name="inventory"></param>
        /// <param name="result"></param>
        public void AddItemToInventory(WorldObject worldObject, Inventory inventory, Action<bool> result = null)
        {
            if (IsServer)
            {
                _callbackAddOrRemoveQueue.Enqueue(result);
                AddExistingItemToInventoryServerRpc(worldObject.GetId(), inventory.GetId());
            }
            else
                AddItemToInventoryFromClient(worldObject, inventory, result);
        }

        private void AddItemToInventoryFromClient(WorldObject worldObject, Inventory inventory, Action<bool> result)
        {
            _callbackAddOrRemoveQueue.Enqueue(delegate (bool succes)
            {
                if (succes)
                {
                    inventory.AddItem(worldObject);
                    inventory.PropagateModification(worldObject, true);
                    inventory.RefreshDisplayerContent();
                }

                result?.Invoke(succes);
            });
            AddExistingItemToInventoryServerRpc(worldObject.GetId(), inventory.GetId());
        }

        /// <summary>
        /// Add a world object existing in world in the inventory found from its id.
        /// You can use the result callback to check if the product has been added the inventory.
        /// </summary>
        /// <param name="worldObject"></param>
        /// <param name="inventoryId"></param>
        /// <param name="result"></param>
        public void AddItemToInventory(WorldObject worldObject, int inventoryId, Action<bool> result = null)
        {
            AddItemToInventory(worldObject, GetInventoryById(inventoryId), result);
        }

        [ServerRpc(RequireOwnership = false)]
        private void AddNewItemToInventoryServerRpc(int groupHash, int inventoryId, ServerRpcParams serverRpcParams = default)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            int itemId = 0;
            bool added = false;
            if (inventory != null)
            {
                WorldObject worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupFromHash(groupHash), 0, null, true);
                // On failure the id is still 0 when the inventory is missing, and the client
                // receives it along with false.
                itemId = worldObject.GetId();
                added = inventory.AddItem(worldObject);
            }

            if (added)
            {
                inventory.PropagateModification(WorldObjectsHandler.Instance.GetWorldObjectViaId(itemId), true);
                inventory.RefreshDisplayerContent();
                DirtyInventory(inventoryId, serverRpcParams.Receive.SenderClientId);
            }

            AddNewItemClientRpc(added, itemId, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        /// <summary>
        /// Add a world object existing in world in the inventory.
        /// </summary>
        /// <param name="worldObjectId"></param>
        /// <param name="inventoryId"></param>
        /// <param name="serverRpcParams"></param>
        [ServerRpc(RequireOwnership = false)]
        private void AddExistingItemToInventoryServerRpc(int worldObjectId, int inventoryId, ServerRpcParams serverRpcParams = default)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            WorldObject worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldObjectId);
            bool added = false;
            if (inventory != null && worldObject != null)
            {
                added = inventory.AddItem(worldObject);
            }

            if (added)
            {
                inventory.PropagateModification(worldObject, true);
                inventory.RefreshDisplayerContent();
                DirtyInventory(inventoryId, serverRpcParams.Receive.SenderClientId);
            }
            AddOrRemoveItemClientRpc(added, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        #endregion

        #region RemoveWorldObject

        /// <summary>
        /// Remove a world object in the given inventory.
        /// You can use the result callback to check if it has been removed or not.
        /// </summary>
        /// <param name="worldObject"></param>
        /// <param name="inventory"></param>
        /// <param name="destroy"></param>
        /// <param name="result"></param>
        public void RemoveItemFromInventory(WorldObject worldObject, Inventory inventory, bool destroy = false, Action<bool> result = null)
        {
            if (IsServer)
            {
                _callbackAddOrRemoveQueue.Enqueue(result);
                RemoveItemFromInventoryServerRpc(worldObject.GetId(), inventory.GetId(), destroy);
            }
            else
                RemoveItemFromInventoryFromClient(worldObject, inventory, destroy, result);
        }

        private void RemoveItemFromInventoryFromClient(WorldObject worldObject, Inventory inventory, bool destroy, Action<bool> result)
        {
            _callbackAddOrRemoveQueue.Enqueue(delegate (bool succes)
            {
                if (succes)
                {
                    inventory.RemoveItem(worldObject);
                    inventory.PropagateModification(worldObject, false);
                    inventory.RefreshDisplayerContent();
                }

                result?.Invoke(succes);
            });
            RemoveItemFromInventoryServerRpc(worldObject.GetId(), inventory.GetId(), destroy);
        }

        /// <summary>
        /// Check all the removed world objects in the given inventory, if at least one of the items is in the inventory, it success.
        /// You can use the result callback to check if the world items has been removed or not.
        /// </summary>
        /// <param name="groups"> Group to remove from inventory </param>
        /// <param name="inventory"> To remove from</param>
        /// <param name="destroy"> destroy the world  objects .</param>
        /// <param name="displayInformation">Display a UI icon with out inventory information</param>
        /// <param name="result"></param>
        public void RemoveItemsFromInventory(List<Group> groups, Inventory inventory, bool destroy = false, bool displayInformation = false, Action<bool> result = null)
        {
            _callbackAddOrRemoveQueue.Enqueue(delegate (bool succes)
            {
                if (succes)
                {
                    if (!IsServer)
                    {
                        // Remote clients remove by the same groups on their copy to match the
                        // server's removal.
                        var removedItems = inventory.RemoveItems(groups);
                        foreach (WorldObject obj in removedItems)
                        {
                            inventory.PropagateModification(obj, false);
                        }
                    }
                    inventory.RefreshDisplayerContent();
                }

                if (succes && displayInformation)
                {
                    InformationsDisplayer informationsDisplayer = Managers.GetManager<DisplayersHandler>().GetInformationsDisplayer();
                    foreach (Group group in groups)
                    {
                        informationsDisplayer.AddInformation(2, Readable.GetGroupName(group), DataConfig.UiInformationsType.OutInventory, group.GetImage());
                    }
                }
                result?.Invoke(succes);
            });

            int[] hashGroupContent = new int[groups.Count];
            int index = 0;
            foreach (Group group in groups)
            {
                hashGroupContent[index++] = group.stableHashCode;
            }
            RemoveItemsFromInventoryServerRpc( hashGroupContent, inventory.GetId(), destroy);
        }

        /// <summary>
        /// Check all the removed world objects in the given inventory, if at least one of the items is in the inventory, it success.
        /// You can use the result callback to check if the world items has been removed or not.
        /// Don't use this to add world objects that are already in an inventory to avoid an infinity loop!
        /// </summary>
        /// <param name="worldObjects"> Group to remove from inventory </param>
        /// <param name="inventory"> To remove from</param>
        /// <param name="destroy"> destroy the world  objects .</param>
        /// <param name="displayInformation"> Display a UI icon with out inventory information</param>
        /// <param name="result"> Check the success .</param>
        public void RemoveItemsFromInventory(ReadOnlyCollection<WorldObject> worldObjects, Inventory inventory, bool destroy = false, bool displayInformation = false, Action<bool> result = null)
        {
            _callbackAddOrRemoveQueue.Enqueue(delegate (bool succes)
            {
                if (succes)
                {
                    // Only a successful local removal is propagated to listeners.
                    if (!IsServer && inventory.RemoveItems(worldObjects))
                    {
                        foreach (WorldObject obj in worldObjects)
                        {
                            inventory.PropagateModification(obj, false);
                        }
                    }
                    inventory.RefreshDisplayerContent();
                }

                if (succes && displayInformation)
                {
                    InformationsDisplayer informationsDisplayer = Managers.GetManager<DisplayersHandler>().GetInformationsDisplayer();
                    foreach (WorldObject worldObject in worldObjects)
                    {
                        informationsDisplayer.AddInformation(2, Readable.GetGroupName(worldObject.GetGroup()), DataConfig.UiInformationsType.OutInventory, worldObject.GetGroup().GetImage());
                    }
                }
                result?.Invoke(succes);
            });

            int[] hashGroupContent = new int[worldObjects.Count];
            int index = 0;
            foreach (WorldObject worldObject in worldObjects)
            {
                // This array carries world object ids, not group hashes.
                hashGroupContent[index++] = worldObject.GetId();
            }

            RemoveWorldObjectsFromInventoryServerRpc(hashGroupContent, inventory.GetId(), destroy);
        }

        /// <summary>
        /// Remove and destroy all items inside the inventory.
        /// </summary>
        /// <param name="inventory"></param>
        public void RemoveAndDestroyAllItemsFromInventory(Inventory inventory)
        {
            _callbackAddOrRemoveQueue.Enqueue(delegate (bool succes)
            {
                if (succes)
                {
                    if (!IsServer)
                    {
                        // Remote clients clear their copy. The server RPC has already destroyed
                        // the objects.
                        var removedItems = inventory.DestroyAllItemsInside(false);
                        foreach (WorldObject obj in removedItems)
                        {
                            inventory.PropagateModification(obj, false);
                        }
                    }
                    inventory.RefreshDisplayerContent();
                }
            });
            // The server always answers, so the queued callback is always dequeued even when the
            // inventory is missing.
            RemoveAndDestroyAllItemsFromInventoryServerRpc(inventory.GetId());
        }

        /// <summary>
        /// Remove the given world object from the inventory
        /// If the inventory doesn't has the world object it returns false! 
        /// Makes propagation to UI of the modification if succes
        /// </summary>
        /// <param name="worldObjectId"></param>
        /// <param name="inventoryId"></param>
        /// <param name="destroy"> Will destroyed the object after it has been removed from the inventory if true</param>
        /// <param name="serverRpcParams"></param>
        [ServerRpc(RequireOwnership = false)]
        private void RemoveItemFromInventoryServerRpc(int worldObjectId, int inventoryId, bool destroy, ServerRpcParams serverRpcParams = default)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            WorldObject worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldObjectId);
            bool removal = false;
            if (inventory != null && worldObject != null)
            {
                removal = inventory.RemoveItem(worldObject);
                if (removal && destroy)
                    WorldObjectsHandler.Instance.DestroyWorldObject(worldObject);
            }

            if (removal)
            {
                inventory.PropagateModification(worldObject, false);
                inventory.RefreshDisplayerContent();
                DirtyInventory(inventoryId, serverRpcParams.Receive.SenderClientId);
            }

            AddOrRemoveItemClientRpc(removal, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        /// <summary>
        /// remove all world objects of the group inside the inventory, it succeed if it remove at least one.
        /// Makes propagation to UI of the modification if succes.
        /// </summary>
        /// <param name="groupHashes">look for world objects with a similar group</param>
        /// <param name="inventoryId">inventory target</param>
        /// <param name="destroy">will destroy the world objects removed from the inventory</param>
        /// <param name="serverRpcParams"></param>
        [ServerRpc(RequireOwnership = false)]
        private void RemoveItemsFromInventoryServerRpc(int[] groupHashes, int inventoryId, bool destroy, ServerRpcParams serverRpcParams = default)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            bool removal = false;
            List<WorldObject> removedObjects = null;

            if (inventory != null)
            {
                var groups = new List<Group>(groupHashes.Length);
                foreach (var hash in groupHashes)
                {
                    groups.Add(GroupsHandler.GetGroupFromHash(hash));
                }
                removedObjects = inventory.RemoveItems(groups);
                if (destroy)
                    WorldObjectsHandler.Instance.DestroyWorldObjects(removedObjects.AsReadOnly());
                removal = true;
            }

            if (removal)
            {
                foreach (WorldObject obj in removedObjects)
                {
                    inventory.PropagateModification(obj, false);
                }
                DirtyInventory(inventoryId, serverRpcParams.Receive.SenderClientId);
            }

            AddOrRemoveItemClientRpc(removal, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        /// <summary>
        /// remove all given world objects inside the inventory, it succeed if it remove at least one.
        /// Makes propagation to UI of the modification if succes.
        /// </summary>
        /// <param name="woIds">ids of the world objects to remove</param>
        /// <param name="inventoryId">inventory target</param>
        /// <param name="destroy">will destroy the world objects removed from the inventory</param>
        /// <param name="serverRpcParams"></param>
        [ServerRpc(RequireOwnership = false)]
        private void RemoveWorldObjectsFromInventoryServerRpc(int[] woIds, int inventoryId, bool destroy, ServerRpcParams serverRpcParams = default)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            bool removal = false;
            List<WorldObject> removedObjects = new List<WorldObject>(woIds.Length);

            if (inventory != null)
            {
                foreach (var id in woIds)
                {
                    removedObjects.Add(WorldObjectsHandler.Instance.GetWorldObjectViaId(id));
                }
                if (inventory.RemoveItems(removedObjects.AsReadOnly()))
                {
                    if (destroy)
                    {
                        WorldObjectsHandler.Instance.DestroyWorldObjects(removedObjects.AsReadOnly());
                    }

                    removal = true;
                }
            }

            if (removal)
            {
                foreach (WorldObject obj in removedObjects)
                {
                    inventory.PropagateModification(obj, false);
                }
                DirtyInventory(inventoryId, serverRpcParams.Receive.SenderClientId);
            }

            AddOrRemoveItemClientRpc(removal, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        /// <summary>
        /// Remove and destroy all items inside the inventory on the server.
        /// </summary>
        /// <param name="inventoryId"></param>
        /// <param name="serverRpcParams"></param>
        [ServerRpc(RequireOwnership = false)]
        private void RemoveAndDestroyAllItemsFromInventoryServerRpc(int inventoryId, ServerRpcParams serverRpcParams = default)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            bool removal = false;
            List<WorldObject> removedObjects = null;

            if (inventory != null)
            {
                removedObjects = inventory.DestroyAllItemsInside(true);
                removal = true;
            }

            if (removal)
            {
                foreach (WorldObject obj in removedObjects)
                {
                    inventory.PropagateModification(obj, false);
                }
                DirtyInventory(inventoryId, serverRpcParams.Receive.SenderClientId);
            }

            AddOrRemoveItemClientRpc(removal, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        #endregion

        #region LogisticEntity

        public void RetrieveLogisticEntity(Inventory inventory, Action callback)
        {
            // The server already holds the authoritative logistic data, so the callback runs at
            // once.
            if (IsServer)
                callback();
            else if (_logisticsCallback == null)
            {
                _logisticsCallback = callback;
                RetrieveInventoryLogisticsServerRpc(inventory.GetId());
            }
        }

        [ServerRpc(RequireOwnership = false)]
        private void RetrieveInventoryLogisticsServerRpc(int inventoryId, ServerRpcParams rpcParams = default)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            var tuple = inventory.GetLogisticEntity().Serialize();
            DirtyInventoryLogisticsClientRpc(inventory.GetId(), tuple.Item1, tuple.Item2, tuple.Item3, 
                NetworkUtils.GetSenderClientParams(rpcParams));
        }

        public void UpdateLogisticEntity(Inventory inventory)
        {
            // The state is serialized before SetDirty, and the same values are sent to the server
            // or to the watchers.
            var tuple = inventory.GetLogisticEntity().Serialize();
            inventory.GetLogisticEntity().SetDirty(inventory); 
            if (IsServer)
            {
                // On the host the local client is passed as the editor, so it is excluded from the
                // broadcast because it already holds the change.
                DirtyInventoryLogistics(inventory.GetId(), tuple.Item1, tuple.Item2, tuple.Item3,
                    NetworkManager.Singleton.LocalClientId);
            }
            else
                DirtyInventoryLogisticsServerRpc(inventory.GetId(), tuple.Item1, tuple.Item2, tuple.Item3);
        }

        [ServerRpc(RequireOwnership = false)]
        private void DirtyInventoryLogisticsServerRpc(int inventoryId, int[] demand, int[] supply, int priority, ServerRpcParams rpcParams = default)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            inventory.GetLogisticEntity().Deserialize(demand, supply, priority);
            inventory.GetLogisticEntity().SetDirty(inventory);

            DirtyInventoryLogistics(inventory.GetId(), demand, supply, priority, rpcParams.Receive.SenderClientId);
        }

        private void DirtyInventoryLogistics(int inventoryId, int[] demand, int[] supply, int priority, ulong clientEditing, bool ignoreEditingClient = false)
        {
            if (_clientInventoryWatchers.ContainsKey(inventoryId))
            {
                // The same watcher rule as DirtyInventory applies: nothing is sent when the editor
                // is the only watcher.
                if (ignoreEditingClient || _clientInventoryWatchers[inventoryId].Count > 1
                                  || (_clientInventoryWatchers[inventoryId].Count == 1
                                                          && !_clientInventoryWatchers[inventoryId].ContainsKey(clientEditing)))
                {
                    foreach (var item in _clientInventoryWatchers[inventoryId])
                    {
                        if (ignoreEditingClient || item.Key != clientEditing)
                            DirtyInventoryLogisticsClientRpc(inventoryId, demand, supply, priority,
                             NetworkUtils.GetSenderClientParams(item.Key));
                    }
                }
            }
        }

        [ClientRpc]
        private void DirtyInventoryLogisticsClientRpc(int inventoryId, int[] demand, int[] supply, int priority, ClientRpcParams clientRpcParams = default)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            if (!IsServer)
            {
                // The host skips this because it already holds the deserialized state.
                inventory.GetLogisticEntity().Deserialize(demand, supply, priority);
                inventory.GetLogisticEntity().SetDirty(inventory);
            }

            // Any logistics message for this client completes the pending request, including a
            // push caused by another client's edit.
            if (_logisticsCallback != null)
            {
                _logisticsCallback();
                _logisticsCallback = null;
            }

        }
        #endregion

        #region Developer Interface

        /// <summary>
        /// This function should be used by ui only inventories to execute action when the ui inventory is called.
        /// For example on a Container you need to transfert item when you press on the item.
        /// </summary>
        /// <param name="inventoryClicked"></param>
        /// <param name="itemClicked"></param>
        public void AnInventoryHasBeenClicked(Inventory inventoryClicked, WorldObject itemClicked)
        {
            // A pending add/remove/transfer reply blocks further clicks. This keeps a fast second
            // click from queueing a request whose local result would be applied against content
            // the first reply has not updated yet.
            if (_callbackAddOrRemoveQueue.Count > 0)
                return;

            DataConfig.UiType uiTypeOpened = Managers.GetManager<WindowsHandler>().GetOpenedUi();
            PlayerMainController player = Managers.GetManager<PlayersManager>().GetActivePlayerController();

            switch (uiTypeOpened)
            {
                case DataConfig.UiType.Container:
                case DataConfig.UiType.Genetics:

                case DataConfig.UiType.DNAExtractor:
                case DataConfig.UiType.DNASynthetizer:
                case DataConfig.UiType.GroupSelector:
                {
                    UiWindowContainer windowContainer = (UiWindowContainer)Managers.GetManager<WindowsHandler>()
                        .GetWindowViaUiId(uiTypeOpened);
                    Inventory targetInventory = windowContainer.GetOtherInventory(inventoryClicked);
                    if (inventoryClicked != null && targetInventory != null)
                    {
                        if (!player.GetPlayerInputDispatcher().IsPressingAccessibilityKey())
                        {
                            TransferItem(inventoryClicked, targetInventory, itemClicked, delegate(bool success)
                            {
                                if (!success && windowContainer.IsOpen)
                                {
                                    // Check beginning of inventory synchronization
                                    CheckInventoryWatchAndDirty(inventoryClicked);
                                    // Check beginning of other inventory synchronization
                                    CheckInventoryWatchAndDirty(targetInventory);
                                }
                            });
                        }
                        else
                        {
                            TransferAllSameGroup(inventoryClicked, targetInventory, itemClicked);
                        }
                    }

                    break;
                }
                case DataConfig.UiType.Equipment:
                {
                    PlayerEquipment equipment = player.GetPlayerEquipment();
                    if (inventoryClicked == equipment.GetInventory())
                        equipment.RemoveItemFromEquipment(itemClicked);
                    else
                        equipment.AddItemInEquipment(itemClicked);
                    break;
                }
            }
        }

        /// <summary>
        /// This function should be used by ui only inventories to execute action when the ui inventory is called.
        /// For example on a Container you need to transfert item when you press on the item.
        /// </summary>
        /// <param name="inventoryClicked"></param>
        public void AMoveAllInventoryHasBeenClicked(Inventory inventoryClicked)
        {
            if (_callbackAddOrRemoveQueue.Count > 0)
                return;

            DataConfig.UiType uiTypeOpened = Managers.GetManager<WindowsHandler>().GetOpenedUi();

            switch (uiTypeOpened)
            {
                case DataConfig.UiType.Container:
                case DataConfig.UiType.Genetics:

                case DataConfig.UiType.DNAExtractor:
                case DataConfig.UiType.DNASynthetizer:
                case DataConfig.UiType.GroupSelector:
                {
                    UiWindowContainer windowContainer = (UiWindowContainer)Managers.GetManager<WindowsHandler>()
                        .GetWindowViaUiId(uiTypeOpened);
                    Inventory targetInventory = windowContainer.GetOtherInventory(inventoryClicked);
                    if (inventoryClicked != null && targetInventory != null)
                    {
                        TransferAllItems(inventoryClicked, targetInventory);
                    }

                    break;
                }
            }
        }

        #endregion

        #region Ui REQUESTS

        /// <summary>
        /// Increase inventory size, you can use sizeOffset to specify an amount to add or remove to the current size.
        /// result is a callback that checks if the operation has succeed.
        /// </summary>
        /// <param name="inventory"></param>
        /// <param name="sizeOffset">value to add the current size.</param>
        /// <param name="dropPosition">if the new size is less than the occupied slots, the rest of the objects will be dropped at the given drop position.</param>
        /// <param name="result"></param>
        public void SetInventorySize(Inventory inventory, int sizeOffset, Vector3 dropPosition, Action<bool> result = null)
        {
            _callbackAddOrRemoveQueue.Enqueue(delegate (bool succes)
            {
                // The modification will be done on the server and the clients after the server has done the update.
                if (succes)
                {
                    if (!IsServer)
                    {
                        // The client applies the same offset to its copy, so its size matches the
                        // server's after the reply.
                        inventory.SetSize(inventory.GetSize() + sizeOffset);
                        var removedObjects = inventory.DropObjectsIfNotEnoughSpace(dropPosition, true);
                        foreach (WorldObject wo in removedObjects)
                        {
                            inventory.PropagateModification(wo, false);
                        }
                    }
                    inventory.RefreshDisplayerContent();
                }
                result?.Invoke(succes);
            });
            SetInventorySizeServerRpc(inventory.GetId(), sizeOffset, dropPosition);
        }

        [ServerRpc(RequireOwnership = false)]
        private void SetInventorySizeServerRpc(int inventoryId, int sizeOffset,
            Vector3 dropPosition, ServerRpcParams serverRpcParams = default)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            if (inventory != null)
            {
                inventory.SetSize(inventory.GetSize() + sizeOffset);
                var removedObjects = inventory.DropObjectsIfNotEnoughSpace(dropPosition, false);
                foreach (WorldObject wo in removedObjects)
                {
                    inventory.PropagateModification(wo, false);
                }
            }
            if (inventory != null)
                DirtyInventory(inventoryId, serverRpcParams.Receive.SenderClientId);
            // Always answers true, even when the inventory id is unknown, so the caller's callback
            // still runs and the queue stays aligned.
            AddOrRemoveItemClientRpc(true,
                NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        /// <summary>
        /// Lock manually the dispenser or prevent it to dispense new itmes.
        /// locked = false will remove the lock!
        /// result is a callback that checks if the operation has succeed.
        /// </summary>
        /// <param name="inventory"></param>
        /// <param name="locked"></param>
        /// <param name="lockTime"></param>
        /// <param name="result"></param>
        public void LockInventoryContent(Inventory inventory, bool locked, float lockTime = 0, Action<bool> result = null)
        {
            _callbackAddOrRemoveQueue.Enqueue(delegate(bool succes)
            {
                // The modification will be done on the server and the clients after the server has done the update.
                if (succes)
                {
                    inventory.RefreshDisplayerContent();
                }

                result?.Invoke(succes);
            });
            LockInventoryContentServerRpc(inventory.GetId(), locked, lockTime);
        }

        [ServerRpc(RequireOwnership = false)]
        private void LockInventoryContentServerRpc(int inventoryId, bool locked, float lockTime,
            ServerRpcParams serverRpcParams = default)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            // Locking to now plus lockTime: with Time.time 100 and lockTime 5 the value is 105.
            // With lockTime near 0 the value is 99.99, just before the current time.
            float time = lockTime < math.EPSILON ? Time.time - .01f : Time.time + lockTime;
            foreach (WorldObject wo in inventory.GetInsideWorldObjects())
            {
                // When locking, items that are already locked keep their existing time. Unlocking
                // resets every item to 0.
                if (!locked || !wo.GetIsLockedInInventory())
                    wo.SetLockInInventoryTime(locked ? time : 0);
            }

            AddOrRemoveItemClientRpc(true,
                NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        /// <summary>
        /// Automatically sort the inventory content.
        /// </summary>
        /// <param name="inventoryId"></param>
        [ServerRpc(RequireOwnership = false)]
        private void SortInventoryServerRpc(int inventoryId)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            inventory.AutoSort();
        }

        public void SortInventory(Inventory inventory)
        {
            if (inventory != null)
            {
                // Sorted locally for immediate display. A client also asks the server to sort its
                // copy. No reply is sent and no callback is queued.
                inventory.AutoSort();
                if (!IsServer)
                {
                    SortInventoryServerRpc(inventory.GetId());
                }
            }
        }
        #endregion

        #region Client

        private void OnClientDisconnectCallback(ulong cliendId)
        {
            // Clean watches
            for (int i = _clientInventoryWatchers.Count - 1; i >= 0; i--)
            {
                StopInventoryWatch(_clientInventoryWatchers.ElementAt(i).Key, cliendId);
            }
        }

        public void BeginInventoryWatch(Inventory inventory)
        {
            BeginInventoryWatchServerRpc(inventory.GetId());
        }

        public void StopInventoryWatch(Inventory inventory)
        {
            StopInventoryWatchServerRpc(inventory.GetId());
        }

        [ServerRpc(RequireOwnership = false)]
        private void BeginInventoryWatchServerRpc(int inventoryId, ServerRpcParams serverRpcParams = default)
        {
            if (!_clientInventoryWatchers.ContainsKey(inventoryId))
                _clientInventoryWatchers[inventoryId] = new Dictionary<ulong, uint>();
            ulong clientId = serverRpcParams.Receive.SenderClientId;
            // A per-client counter, so the same client can begin watching an inventory several
            // times, and its watch ends only after the same number of stops.
            _clientInventoryWatchers[inventoryId][clientId] = (uint)(_clientInventoryWatchers[inventoryId].ContainsKey(clientId)
                                                                         ? _clientInventoryWatchers[inventoryId][clientId] + 1
                                                                         : 1);
        }

        [ServerRpc(RequireOwnership = false)]
        private void StopInventoryWatchServerRpc(int inventoryId, ServerRpcParams serverRpcParams = default)
        {
            StopInventoryWatch(inventoryId, serverRpcParams.Receive.SenderClientId);
        }

        private void StopInventoryWatch(int inventoryId, ulong clientId)
        {
            // Precondition: the inventory must already have a watcher entry. This indexer throws
            // if the inventory id is absent.
            if (_clientInventoryWatchers[inventoryId].ContainsKey(clientId))
            {
                // An entry is removed as soon as it reaches 0, so a stored count is always at
                // least 1 here and the unsigned subtraction cannot wrap.
                _clientInventoryWatchers[inventoryId][clientId] = math.max(0, _clientInventoryWatchers[inventoryId][clientId] - 1);
                if (_clientInventoryWatchers[inventoryId][clientId] == 0)
                    _clientInventoryWatchers[inventoryId].Remove(clientId);
                if (_clientInventoryWatchers[inventoryId].Count == 0)
                    _clientInventoryWatchers.Remove(inventoryId);
            }
        }

        private void DirtyInventory(int inventoryId, ulong clientEditing, bool ignoreEditingClient = false)
        {
            if (_clientInventoryWatchers.ContainsKey(inventoryId))
            {
                // Content is pushed only when someone other than the editor is watching, because
                // the editor applies the change itself from its own callback. For example,
                // watchers {A} edited by A sends nothing, and watchers {A, B} edited by A sends
                // only to B. ignoreEditingClient sends to every watcher.
                if (ignoreEditingClient || _clientInventoryWatchers[inventoryId].Count > 1
                             || (_clientInventoryWatchers[inventoryId].Count == 1
                                 && !_clientInventoryWatchers[inventoryId].ContainsKey(clientEditing)))
                {
                    Inventory inventory = GetInventoryById(inventoryId);
                    int[] idContent = new int[inventory.GetInsideWorldObjects().Count];
                    int[] combinedContent = new int[inventory.GetInsideWorldObjects().Count];
                    int index = 0;
                    bool hasGeneticTraits = false;
                    foreach (var item in inventory.GetInsideWorldObjects())
                    {
                        idContent[index] = item.GetGroup().stableHashCode;
                        combinedContent[index++] = item.GetId();
                        if (item.GetGeneticTraitType() != DataConfig.GeneticTraitType.Null)
                        {
                            hasGeneticTraits = true;
                        }
                    }

                    foreach (var item in _clientInventoryWatchers[inventoryId])
                    {
                        if (ignoreEditingClient || item.Key != clientEditing)
                            DirtyInventoryClientRpc(inventory.GetSize(), inventoryId, idContent, combinedContent, hasGeneticTraits, NetworkUtils.GetSenderClientParams(item.Key));
                    }
                }
            }
        }

        [ClientRpc]
        private void DirtyInventoryClientRpc(int size, int inventoryId, [CanBeNull] int[] content, [CanBeNull] int[] contentIds, bool containsGeneticTraits, ClientRpcParams clientRpcParams = default)
        {
            Inventory inventory = GetInventoryById(inventoryId);
            // On the host the server already holds the updated content in the same objects, so
            // only the display is refreshed.
            if (IsServer)
            {
                inventory.RefreshDisplayerContent();
            }
            else
            {
                // The previous content is copied before UpdateOrCreateInventoryFromMessage clears
                // the inventory in place, since the diff needs both the old and the new state.
                HashSet<WorldObject> previousContent = new HashSet<WorldObject>();
                foreach (var item in inventory.GetInsideWorldObjects())
                {
                    previousContent.Add(item);
                }

                UpdateOrCreateInventoryFromMessage(size, inventoryId, content, contentIds, inventory);

                // When any item carries a genetic trait, the diff waits until the genetics details
                // arrive, so listeners never see those items before their details are loaded.
                if (containsGeneticTraits)
                    WorldObjectsHandler.Instance.GetGeneticsDetails(contentIds, delegate(bool success)
                {
                    DiffInventories(previousContent, inventory);
                });
                else
                    DiffInventories(previousContent, inventory);
            }
        }

        private void DiffInventories(HashSet<WorldObject> previousContent, Inventory inventory)
        {
            // feed modifications
            ReadOnlyCollection<WorldObject> currentContent = inventory.GetInsideWorldObjects();

            // Removals are propagated before additions. An object is reported as changed only if
            // it is actually absent from, or new to, the current list.
            foreach (WorldObject previous in previousContent)
            {
                    if (!currentContent.Contains(previous))
                        inventory.PropagateModification(previous, false);
            }

            foreach (WorldObject new_obj in currentContent)
            {
                if (!previousContent.Contains(new_obj))
                    inventory.PropagateModification(new_obj, true);
            }
            inventory.RefreshDisplayerContent();
        }

        private void CloseInventoryOnWatchers(int inventoryId)
        {
            if (_clientInventoryWatchers.ContainsKey(inventoryId))
            {
                Dictionary<ulong, uint> inventoryWatchers = _clientInventoryWatchers[inventoryId]; 
                // Every watching client closes all of its windows, not just this inventory's
                // window, because the inventory no longer exists.
                for (int i = inventoryWatchers.Count - 1; i >= 0; i--)
                {
                    CloseInventoryOnWatchersClientRpc(NetworkUtils.GetSenderClientParams(inventoryWatchers.ElementAt(i).Key));
                }
            }
        }

        [ClientRpc]
        private void CloseInventoryOnWatchersClientRpc(ClientRpcParams clientRpcParams = default)
        {
            Managers.GetManager<WindowsHandler>().CloseAllWindows();
        }

        public void CheckInventoryWatchAndDirty(Inventory inventory)
        {
            CheckInventoryWatchAndDirtyServerRpc(inventory.GetId());
        }

        /// <summary>
        /// Used to check that the inventory watch is still active after. This prevent bugs with inventories not syncing from server to clients.  
        /// </summary>
        /// <param name="inventoryId"></param>
        /// <param name="serverRpcParams"></param>
        [ServerRpc(RequireOwnership = false)]
        private void CheckInventoryWatchAndDirtyServerRpc(int inventoryId, ServerRpcParams serverRpcParams = default)
        {
            // Recreates the sender's watch with a count of 1 if it was lost. Without it,
            // DirtyInventory would skip this client and its open window would stop syncing.
            bool needRestoration = false;
            if (!_clientInventoryWatchers.ContainsKey(inventoryId))
            {
                _clientInventoryWatchers[inventoryId] = new Dictionary<ulong, uint>();
                needRestoration = true;
            }
            ulong clientId = serverRpcParams.Receive.SenderClientId;
            if (!_clientInventoryWatchers[inventoryId].ContainsKey(clientId) ||
                _clientInventoryWatchers[inventoryId][clientId] <= 0)
            {
                _clientInventoryWatchers[inventoryId][clientId] = 1;
                needRestoration = true;
            }

            if (needRestoration)
            {
                Debug.Log($"{nameof(InventoriesHandler)} Warning: Restoring watcher for inventory {inventoryId} and client {clientId}!");
            }
            // The full content goes to every watcher, the sender included, so a client whose local
            // copy drifted after a failed transfer is overwritten with the server state.
            DirtyInventory(inventoryId, 0, true);

        }
        #endregion

        #region WorldObjectIntegration

        [ServerRpc(RequireOwnership = false)]
        private void AddWorldObjectToInventoryServerRpc(int worldObjectId, int groupHash, int inventoryId, bool grabbed, ServerRpcParams serverRpcParams = default)
        {
            WorldObject worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldObjectId);
            bool toSavedImmediatly = false;
            if (worldObject == null)
            {
                // An id the server does not know yet is created here under the client's id and
                // must be saved. Otherwise only objects placed in the world may be picked into an
                // inventory.
                worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupFromHash(groupHash), worldObjectId, null, false);
                toSavedImmediatly = true;
            }
            if (worldObject.GetIsPlaced() || toSavedImmediatly)
            {
                Inventory inventory = GetInventoryById(inventoryId);
                if (inventory != null && (inventory.AddItem(worldObject)))
                {
                    inventory.PropagateModification(worldObject, true);
                    inventory.RefreshDisplayerContent();
                    // An object stored in an inventory must be saved, even if it was flagged as
                    // not to be saved while lying in the world.
                    worldObject.SetDontSaveMe(false);
                    WorldObjectsHandler.Instance.UpdateWorldObjectSaveState(worldObject);
                    if (grabbed && worldObject.GetGameObject() != null)
                    {
                        ActionGrabable actionGrabable = worldObject.GetGameObject().GetComponentInChildren<ActionGrabable>();
                        if (actionGrabable != null)
                        {
                            // Unlock the action grabable, since it wasn't done on world object picking.
                            actionGrabable.grabedEvent?.Invoke(worldObject, true);
                            actionGrabable.grabedEvent = null;
                        }
                    }
                    // The world GameObject is removed on every client only after the object is
                    // safely in the inventory. A failed add leaves it in the world.
                    WorldObjectsHandler.Instance.DestroyWorldObjectGOOnAllClients(worldObjectId);
                    
                    DirtyInventory(inventoryId, serverRpcParams.Receive.SenderClientId);
                    AddOrRemoveItemClientRpc(true,
                        NetworkUtils.GetSenderClientParams(serverRpcParams));
                    return;
                }

            }

            AddOrRemoveItemClientRpc(false, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        public void AddWorldObjectToInventory(WorldObject worldObject, Inventory inventory, bool grabbed = false, Action<bool> result = null)
        {
            if (IsServer)
            {
                _callbackAddOrRemoveQueue.Enqueue(result);
                AddWorldObjectToInventoryServerRpc(worldObject.GetId(), worldObject.GetGroup().stableHashCode, inventory.GetId(), grabbed);
            }
            else
                AddWorldObjectToInventoryFromClient(worldObject, inventory, grabbed, result);
        }

        private void AddWorldObjectToInventoryFromClient(WorldObject worldObject, Inventory inventory, bool grabbed, Action<bool> result)
        {
            _callbackAddOrRemoveQueue.Enqueue(delegate (bool succes)
            {
                Action applyResult = delegate
                {
                    if (succes)
                    {
                        inventory.AddItem(worldObject);
                        inventory.PropagateModification(worldObject, true);
                        inventory.RefreshDisplayerContent();
                    }
                    result?.Invoke(succes);
                };

                // Objects of the genetic trait group need their genetics details loaded before
                // they are added locally and shown.
                if (succes && GeneticTraitHandler.Instance.GetGroupOfGeneticTrait() == worldObject.GetGroup())
                    WorldObjectsHandler.Instance.GetGeneticsDetails(worldObject, delegate(bool success)
                    {
                        applyResult();
                    });
                else
                    applyResult();
            });
            AddWorldObjectToInventoryServerRpc(worldObject.GetId(), worldObject.GetGroup().stableHashCode, inventory.GetId(), grabbed);
        }

        #endregion
    }

}
