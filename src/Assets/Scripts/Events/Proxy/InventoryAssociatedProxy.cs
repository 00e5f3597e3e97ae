using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Give access to the inventory associated to the world object, clients ask the server for the inventory id.
    /// </summary>
    public class InventoryAssociatedProxy : NetworkBehaviour
    {
        #region Private
        [SerializeField]
        private int _secondaryInventoryIndex = -1;
        private WorldObject _worldObject;
        /// <summary>
        /// -1 means the id has not been received from the server yet. Any value above -1 lets the
        /// client skip the ServerRpc.
        /// </summary>
        private int _inventoryId = -1;
        /// <summary>
        /// Pending client callbacks. Each inventory response dequeues one, so callbacks are matched
        /// to responses strictly in arrival order.
        /// </summary>
        private Queue<Action<Inventory, WorldObject>> _callbackQueue = new Queue<Action<Inventory, WorldObject>>();
        #endregion

        [ServerRpc(RequireOwnership = false)]
        private void GetInventoryIdServerRpc(ServerRpcParams serverRpcParams = default)
        {
            // If on server, send the answer back to the client
            (WorldObject worldObject, int inventoryid) requestedInventoryData = GetRequestedInventoryData();
            // The world object id and group hash are sent so the client can rebuild its own
            // WorldObject instance. The reply goes only to the requesting client.
            GetInventoryIdClientRpc(requestedInventoryData.worldObject.GetId(), requestedInventoryData.worldObject.GetGroup().stableHashCode, requestedInventoryData.inventoryid, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        [ClientRpc]
        private void GetInventoryIdClientRpc(int worldObjectId, int worldObjectGroupHash, int inventoryId, ClientRpcParams clientRpcParams = default)
        {
            // If on client, received the information from the server
            _inventoryId = inventoryId;
            // The client builds its local WorldObject from the server's id and group. It is then
            // attached to the WorldObjectAssociated child, if there is one.
            _worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupFromHash(worldObjectGroupHash), worldObjectId, gameObject, true);
            if (GetComponentInChildren<WorldObjectAssociated>() != null)
                GetComponentInChildren<WorldObjectAssociated>().SetWorldObject(_worldObject);

            // This consumes the callback that was enqueued just before GetInventoryIdServerRpc.
            InventoriesHandler.Instance.GetInventoryById(_inventoryId, (Inventory) => {
                _callbackQueue.Dequeue()?.Invoke(Inventory, _worldObject);
            });
        }

        #region Public
        /// <summary>
        /// Get the inventory associated to the world object
        /// </summary>
        /// <param name="callback">Callback receiving the inventory and its world object</param>
        public void GetInventory(Action<Inventory, WorldObject> callback)
        {
            // Server can get it directly
            if (IsServer)
            {
                (WorldObject worldObject, int inventoryid) requestedInventoryData = GetRequestedInventoryData();
                // The server resolves the inventory synchronously, so the callback runs before
                // GetInventory returns.
                Inventory inventory = InventoriesHandler.Instance.GetInventoryById(requestedInventoryData.inventoryid);
                callback?.Invoke(inventory, requestedInventoryData.worldObject);
                return;
            }

            // Client
            if (_inventoryId > -1) // Client can get inventory if not -1 => linked on the server
            {
                // Enqueue happens before the request, so the callback is already queued whatever
                // the timing of the answer.
                _callbackQueue.Enqueue(callback);
                InventoriesHandler.Instance.GetInventoryById(_inventoryId, (Inventory) => {
                    _callbackQueue.Dequeue()?.Invoke(Inventory, _worldObject);
                });
            }
            else // Ask the server for the inventory id
            {
                _callbackQueue.Enqueue(callback);
                GetInventoryIdServerRpc();
            }
        }


        /// <summary>
        /// Return the linked world object info required for client/server initialization
        /// </summary>
        public (WorldObject worldObject, int inventoryid) GetRequestedInventoryData()
        {
            WorldObject worldObject;
            // A non-negative index selects a secondary inventory, read from the
            // WorldObjectAssociated on the parent.
            if (_secondaryInventoryIndex >= 0) /// Secondary (parent because of the individual proxy added by the group holder), use parent
                worldObject = GetComponentInParent<WorldObjectAssociated>().GetWorldObject();
            else
                worldObject = GetComponentInChildren<WorldObjectAssociated>().GetWorldObject();

            // _secondaryInventoryIndex must be within the bounds of GetSecondaryInventoriesId()
            // when it is 0 or more.
            return (worldObject, _secondaryInventoryIndex < 0 ? worldObject.GetLinkedInventoryId() : worldObject.GetSecondaryInventoriesId()[_secondaryInventoryIndex]);
        }
        #endregion
    }
}
