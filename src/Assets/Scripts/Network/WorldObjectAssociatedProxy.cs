/*
 * Lets a client fetch the world object behind this networked game object from the server, either
 * just its id or its details: energy, per-unit multipliers, hunger and linked inventory id. A
 * public method stores the caller's callback and sends a server RPC. The server reads the object
 * through WorldObjectAssociated and answers with a client RPC sent only to the requesting client.
 * That reply finds or creates the local world object, links it to this game object, caches the id
 * and invokes the stored callback.
 */
using System;
using Unity.Netcode;

namespace SpaceCraft
{
    ///<summary>
    /// This class is used as a network proxy to get the worldobject, its parameter and its (optionnal) inventory content of the connected game object. 
    /// It's should be linked to the prefab network of the game object in network.
    /// </summary>
    public class WorldObjectAssociatedProxy : NetworkBehaviour
    {

        /// <summary>
        /// -1 means the id is not known yet; once either client RPC sets it, GetId answers from
        /// this cache without another request.
        /// </summary>
        private int _worldObjectId = -1;

        /// <summary>
        /// Pending GetId callback; non-null means a request is waiting for its reply, and the reply
        /// clears it after invoking it.
        /// </summary>
        private Action<int> _callbackId;
        private Action<WorldObject> _callbackWO;
        /// <summary>
        /// Set on each details request; when true, the details reply waits for the linked inventory
        /// to be fetched before invoking the callback.
        /// </summary>
        private bool _retrieveInventoryContent;

        [ServerRpc(RequireOwnership = false)]
        private void GetWorldObjectIdServerRpc(ServerRpcParams serverRpcParams = default)
        {
            if (this.NetworkManager == null || !this.NetworkManager.IsListening)
                return;
            WorldObject worldObject = base.GetComponentInChildren<WorldObjectAssociated>().GetWorldObject();
            // The group goes as its stable hash so the client can rebuild the group and create the
            // object if it doesn't have it; the sender params route the reply only to the
            // requesting client.
            GetWorldObjectIdClientRpc(worldObject.GetId(), worldObject.GetGroup().stableHashCode, NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        [ClientRpc]
        private void GetWorldObjectIdClientRpc(int worldObjectId, int worldObjectGroupHash, ClientRpcParams clientRpcParams = default)
        {
            if (this.NetworkManager == null || !this.NetworkManager.IsListening)
                return;
            WorldObject worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldObjectId);
            if (worldObject == null)
            {
                // In case world object does not exists. Create it. 
                worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupFromHash(worldObjectGroupHash), worldObjectId, base.gameObject, true);
            }

            WorldObjectAssociated associated = base.GetComponent<WorldObjectAssociated>();
            if (associated != null)
                associated.SetWorldObject(worldObject);

            _worldObjectId = worldObjectId;
            _callbackId?.Invoke(_worldObjectId);
            _callbackId = null;
        }

        /// <summary>
        /// Get id of the connected worldobject.
        /// 
        /// </summary>
        /// <param name="callback"></param>
        public void GetId(Action<int> callback)
        {
            // Any id of 0 or above counts as cached and is returned at once.
            if (_worldObjectId > -1)
                callback?.Invoke(_worldObjectId);
            else
            {
                // A request is already waiting, so this later callback is dropped, not queued, and
                // will not be called.
                if (_callbackId != null)
                    return;
                _callbackId = callback;
                this.GetWorldObjectIdServerRpc();
            }
        }

        [ServerRpc(RequireOwnership = false)]
        private void GetWorldObjectDetailsServerRpc(ServerRpcParams serverRpcParams = default)
        {
            if (this.NetworkManager == null || !this.NetworkManager.IsListening)
                return;
            WorldUnitsHandler handler = Managers.GetManager<WorldUnitsHandler>();
            WorldObject worldObject = base.GetComponentInChildren<WorldObjectAssociated>().GetWorldObject();
            // Multipliers travel as a flat array in the order GetAllWorldUnits lists the units;
            // the client reads them back by walking that same list, so both sides must list units
            // in the same order.
            float[] multipliers = new float[handler.GetAllWorldUnits().Count];
            int index = 0;
            foreach (WorldUnit worldUnit in handler.GetAllWorldUnits())
                multipliers[index++] = worldObject.GetUnitMultiplier(worldUnit.GetUnitType());
            GetWorldObjectDetailsClientRpc(worldObject.GetId(), worldObject.GetGroup().stableHashCode, worldObject.GetEnergy(), multipliers, worldObject.GetHunger(), worldObject.GetLinkedInventoryId(), NetworkUtils.GetSenderClientParams(serverRpcParams));
        }

        [ClientRpc]
        private void GetWorldObjectDetailsClientRpc(int worldObjectId, int worldObjectGroupHash, float energyLevel, float[] unitMultipliers, float hunger, int inventoryId, ClientRpcParams clientRpcParams = default)
        {
            if (this.NetworkManager == null || !this.NetworkManager.IsListening)
                return;
            WorldObject worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldObjectId);
            if (worldObject == null)
            {
                // In case world object does not exists. Create it. 
                worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupFromHash(worldObjectGroupHash), worldObjectId, base.gameObject, true);
            }
            WorldObjectAssociated associated = base.GetComponent<WorldObjectAssociated>();
            if (associated != null)
                associated.SetWorldObject(worldObject);

            worldObject.SetEnergy(energyLevel);
            int index = 0;
            foreach (WorldUnit worldUnit in Managers.GetManager<WorldUnitsHandler>().GetAllWorldUnits())
            {
                // Resetting before adding makes the received value replace any multiplier already
                // held locally instead of stacking on it.
                worldObject.ResetUnitGenerationMultiplier(worldUnit.GetUnitType());
                worldObject.AddUnitGenerationMultiplier(worldUnit.GetUnitType(), unitMultipliers[index++]);
            }
            worldObject.SetHunger(hunger);
            worldObject.SetLinkedInventoryId(inventoryId);
            _worldObjectId = worldObjectId;

            // If inventory content is asked, get it and invoke calback.
            if (_retrieveInventoryContent)
            {
                // The fetched inventory is not passed on; the fetch only makes sure its content is
                // present locally before the world object is reported.
                InventoriesHandler.Instance.GetInventoryById(inventoryId, (Inventory inventory) =>
                {
                    _callbackWO?.Invoke(worldObject);
                    _callbackWO = null;
                }, null);
                // Returning skips the clear below; here the callback is cleared inside the lambda
                // once the inventory arrives.
                return;
            }
            else
                _callbackWO?.Invoke(worldObject);
            _callbackWO = null;
        }

        /// <summary>
        /// Get WorldObject associated to the game object.
        /// </summary>
        /// <param name="callback"></param>
        public void GetWorldObjectDetails(Action<WorldObject> callback, bool inventoryContent = false)
        {
            // The server already holds the object, so the callback runs immediately and
            // inventoryContent is not used.
            if (this.IsServer)
            {
                callback?.Invoke(base.GetComponentInChildren<WorldObjectAssociated>().GetWorldObject());
                return;
            }
            // As in GetId, a second caller while a request is waiting is dropped.
            if (_callbackWO != null)
                return;
            _callbackWO = callback;
            _retrieveInventoryContent = inventoryContent;
            this.GetWorldObjectDetailsServerRpc();
        }
    }
}
