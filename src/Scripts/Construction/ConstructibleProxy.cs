/*
 * Keeps construction machines in step between the Netcode server and its clients. On spawn,
 * clients that hold a grower ask the server for its current state, clients recompute the optimizer
 * multiplier, and every instance adds a MeshOccluder. Most machine actions follow one pattern: a
 * public method forwards to a ServerRpc that needs no ownership, the server runs or checks the
 * action, and a ClientRpc repeats it on the clients. Replies meant for one requester are sent only
 * to that client, and most ClientRpc bodies return early on the host because the host has already
 * run the logic as server.
 */
using Netcode;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Proxy added to every constructions to let it Spawn with Netcode
    /// </summary>
    public class ConstructibleProxy : GroupNetworkBase
    {
        #region NetworkSpawn

        public override void OnNetworkSpawn()
        {
            // The base spawn runs first, before the init helpers and the group checks below.
            base.OnNetworkSpawn();

            MachineGrowerInit();
            MachineOutsideGrowerInit();
            MachineOptimizerInit();

            gameObject.AddComponent<MeshOccluder>();

            // The instantiated event fires only when a group hash is set, that group is a
            // GroupConstructible, and the handler reports its data as loaded. Before then the
            // event is not raised for this object.
            if (_groupHash.Value != 0 && GetGroup() is GroupConstructible && WorldObjectsHandler.Instance.GetHasLoadedData())
            {
                WorldObjectsHandler.Instance.onConstructibleInstantiated?.Invoke(gameObject);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // The destroyed event is skipped when no WorldObjectsHandler instance exists.
            if (WorldObjectsHandler.Instance != null)
            {
                WorldObjectsHandler.Instance.onConstructibleDestroyed?.Invoke(gameObject);
            }
        }
        #endregion

        #region RecycleMachine
        public void RecycleContent(Bounds spawnBounds)
        {
            // Bounds travels to the server as its center and size and is rebuilt there.
            RecycleContentServerRpc(spawnBounds.center, spawnBounds.size);
        }
        [ServerRpc(RequireOwnership = false)]
        private void RecycleContentServerRpc(Vector3 boundsCenter, Vector3 boundsSize)
        {
            // Runs on the server only. It looks up the machine's linked inventory and returns at
            // once if that inventory is empty.
            WorldObject worldObject = GetComponent<WorldObjectAssociated>().GetWorldObject();
            Inventory inventory = InventoriesHandler.Instance.GetInventoryById(worldObject.GetLinkedInventoryId());

            if (inventory.GetInsideWorldObjects().Count == 0) return;

            Bounds spawnBounds = new(boundsCenter, boundsSize);
            // Only the first stored object is handled per call, so recycling a full machine takes
            // one call per object.
            WorldObject worldObjectToRecycle = inventory.GetInsideWorldObjects()[0];
            List<Group> groupsInRecipe = worldObjectToRecycle.GetGroup().GetRecipe().GetIngredientsGroupInRecipe();

            // Empty content of the group if something in it
            if (worldObjectToRecycle.HasLinkedInventory() && !InventoriesHandler.Instance.GetInventoryById(worldObjectToRecycle.GetLinkedInventoryId()).IsEmpty())
            {
                // If the object has its own inventory and it is not empty, the object is not
                // broken into ingredients. Its contents are dropped at the bounds center and the
                // object is then destroyed.
                InventoriesHandler.Instance.RemoveItemFromInventory(worldObjectToRecycle, inventory, false, (success) =>
                {
                    if (success)
                    {
                        Inventory inventoryToRemoveFrom = InventoriesHandler.Instance.GetInventoryById(worldObjectToRecycle.GetLinkedInventoryId());
                        // The loop counts down so the indices still to be read stay valid while
                        // objects are removed from the same inventory.
                        for (int i = inventoryToRemoveFrom.GetInsideWorldObjects().Count - 1; i >= 0; i--)
                        {
                            WorldObject insideWorldObject = inventoryToRemoveFrom.GetInsideWorldObjects()[i];
                            InventoriesHandler.Instance.RemoveItemFromInventory(insideWorldObject, inventoryToRemoveFrom, false);
                            WorldObjectsHandler.Instance.DropOnFloor(insideWorldObject, spawnBounds.center, 0);
                        }
                        // The container is destroyed only after the removal succeeded and all of
                        // its contents were dropped.
                        WorldObjectsHandler.Instance.DestroyWorldObject(worldObjectToRecycle);
                    }
                });
            }
            else
            {
                // No recipe or is an item that cant be recycled
                if (groupsInRecipe.Count == 0 || ((GroupItem)worldObjectToRecycle.GetGroup()).GetCantBeRecycled())
                {
                    // With an empty recipe, or an item flagged as not recyclable, the object is
                    // dropped whole at the bounds center.
                    InventoriesHandler.Instance.RemoveItemFromInventory(worldObjectToRecycle, inventory, false, (success) =>
                {
                    if (success) WorldObjectsHandler.Instance.DropOnFloor(worldObjectToRecycle, spawnBounds.center, 0);
                });
                }
                // Drop recipe ingredients
                else
                {
                    // Otherwise the object is removed and one new object is created for each entry
                    // in the recipe's ingredient list.
                    InventoriesHandler.Instance.RemoveItemFromInventory(worldObjectToRecycle, inventory, true, (success) =>
                    {
                        if (success)
                        {
                            foreach (Group groupInRecipe in groupsInRecipe)
                            {
                                // Each ingredient gets its own random point inside the spawn
                                // bounds. With bounds min (0,0,0) and max (2,1,2), x and z each
                                // fall between 0 and 2 and y between 0 and 1.
                                Vector3 randomizedPosition = new(Random.Range(spawnBounds.min.x, spawnBounds.max.x), Random.Range(spawnBounds.min.y, spawnBounds.max.y), Random.Range(spawnBounds.min.z, spawnBounds.max.z));
                                WorldObjectsHandler.Instance.CreateAndDropOnFloor(groupInRecipe, randomizedPosition, 0.6f);
                            }
                        }
                    });
                }
            }
        }
        #endregion

        #region MachineGrower
        private void MachineGrowerInit()
        {
            // Only clients that hold a MachineGrower ask for state at spawn, since the server
            // already has it.
            if (!IsServer && GetComponent<MachineGrower>() != null) MachineGrowerUpdateStartServerRpc();
        }
        public void MachineGrowerUpdate(int growGroupHash, float growth)
        {
            // Called on the server to push a new grow state to every client. A hash of 0 makes
            // clients stop growing.
            MachineGrowerUpdateStartClientRpc(growGroupHash, growth);
        }
        //Send the growth value
        [ServerRpc(RequireOwnership = false)]
        private void MachineGrowerUpdateStartServerRpc(ServerRpcParams serverRpcParams = default)
        {
            WorldObject worldObject = GetComponent<WorldObjectAssociated>().GetWorldObject();
            // The inventory arrives through a callback, so the reply is sent from inside it and
            // goes only to the requesting client.
            GetComponent<InventoryAssociated>().GetInventory((inventory) =>
            {
                if (inventory.IsEmpty())
                {
                    // An empty inventory sends hash 0 as the stop signal.
                    MachineGrowerUpdateStartClientRpc(0, 0, NetworkUtils.GetSenderClientParams(serverRpcParams));
                }
                else
                {
                    // Otherwise the server sends the growable group of the first stored item
                    // together with the world object's saved growth.
                    MachineGrowerUpdateStartClientRpc(((GroupItem)inventory.GetInsideWorldObjects()[0].GetGroup()).GetGrowableGroup().stableHashCode, worldObject.GetGrowth(), NetworkUtils.GetSenderClientParams(serverRpcParams));
                }
            });
        }
        //Start Growing the fruit
        [ClientRpc]
        private void MachineGrowerUpdateStartClientRpc(int growGroupHash, float growth, ClientRpcParams clientRpcParams = default)
        {
            if (IsServer) return; // failsafe, they are the same machine

            // 0 is the stop value used by the server methods above.
            if (growGroupHash == 0)
            {
                GetComponent<MachineGrower>().StopGrowing();
            }
            else
            {
                GetComponent<MachineGrower>().StartGrowing(GroupsHandler.GetGroupFromHash(growGroupHash), growth);
            }
        }
        [ServerRpc(RequireOwnership = false)]
        public void MachineGrowerDestroyGrowingServerRpc()
        {
            // The server only relays the request. The host's grower is left alone here and the
            // clients destroy their growing object.
            MachineGrowerDestroyGrowingClientRpc();
        }
        [ClientRpc]
        private void MachineGrowerDestroyGrowingClientRpc()
        {
            if (IsServer) return; // failsafe, they are the same machine

            GetComponent<MachineGrower>().DestroyGrowing();
        }
        #endregion

        #region MachineOutsideGrower
        private void MachineOutsideGrowerInit()
        {
            // Same pattern as the grower: only clients with a MachineOutsideGrower request state
            // on spawn.
            if (!IsServer && GetComponent<MachineOutsideGrower>() != null) MachineOutsideGrowerUpdateStartServerRpc();
        }
        public void MachineOutsideGrowerUpdate(uint randomState, List<int> blockedSpots, float growth)
        {
            // Blocked spots are sent as an array. The random state, blocked spots and growth
            // together let clients rebuild the server's layout.
            MachineOutsideGrowerUpdateStartClientRpc(randomState, blockedSpots.ToArray(), growth);
        }
        //Send the growth value
        [ServerRpc(RequireOwnership = false)]
        private void MachineOutsideGrowerUpdateStartServerRpc(ServerRpcParams serverRpcParams = default)
        {
            WorldObject worldObject = GetComponent<WorldObjectAssociated>().GetWorldObject();
            MachineOutsideGrower machineOutsideGrower = GetComponent<MachineOutsideGrower>();
            // The reply carries the server grower's current random state and blocked spots plus
            // the saved growth, and goes only to the requester.
            MachineOutsideGrowerUpdateStartClientRpc(machineOutsideGrower.GetRandomState(), machineOutsideGrower.GetBlockedSpots().ToArray(), worldObject.GetGrowth(), NetworkUtils.GetSenderClientParams(serverRpcParams));
        }
        //Start Growing the fruit
        [ClientRpc]
        private void MachineOutsideGrowerUpdateStartClientRpc(uint randomState, int[] blockedSpots, float growth, ClientRpcParams clientRpcParams = default)
        {
            if (IsServer) return; // failsafe, they are the same machine

            MachineOutsideGrower machineOutsideGrower = GetComponent<MachineOutsideGrower>();
            // The state is applied inside the UpdateThingsToGrow callback. Blocked spots, random
            // state and growth are all set before LaunchGrowingProcess, so the process starts from
            // the server's values.
            machineOutsideGrower.UpdateThingsToGrow(() =>
            {
                machineOutsideGrower.SetBlockedSpots(new List<int>(blockedSpots));
                machineOutsideGrower.SetRandomState(randomState);
                machineOutsideGrower.SetGrowthValue(growth);
                machineOutsideGrower.LaunchGrowingProcess();
            });
        }
        [ServerRpc(RequireOwnership = false)]
        public void MachineOutsideGrowerSpawnNewServerRpc(int index)
        {
            MachineOutsideGrowerSpawnNewClientRpc(index);
        }
        [ClientRpc]
        private void MachineOutsideGrowerSpawnNewClientRpc(int index)
        {
            if (IsServer) return; // failsafe, they are the same machine

            // Clients spawn at the same index the server chose, which keeps spot positions
            // matched.
            GetComponent<MachineOutsideGrower>().SpawnAndCheckGrowing(index);
        }
        [ServerRpc(RequireOwnership = false)]
        public void MachineOutsideGrowerDestroyGrowingServerRpc(int index)
        {
            MachineOutsideGrowerDestroyGrowingClientRpc(index);
        }
        [ClientRpc]
        private void MachineOutsideGrowerDestroyGrowingClientRpc(int index)
        {
            if (IsServer) return;// failsafe, they are the same machine

            GetComponent<MachineOutsideGrower>().DestroyGrowing(index);
            // Besides destroying the object, the client marks the index as blocked so its
            // blocked-spot list matches the one sent on later syncs.
            GetComponent<MachineOutsideGrower>().GetBlockedSpots().Add(index);
        }
        #endregion

        #region MachineSendInSpace
        public void SendInSpace()
        {
            SendInSpaceServerRpc();
        }

        [ServerRpc(RequireOwnership = false)]
        private void SendInSpaceServerRpc(ServerRpcParams serverRpcParams = default)
        {
            // The server alone decides whether the rocket can go. On success every client is told
            // to ignite; on failure only the requester is shown the error.
            bool success = GetComponentInChildren<ActionSendInSpace>().SendRocket();

            if (success)
            {
                SendInSpaceClientRpc();
            }
            else
            {
                SendInSpaceDisplayErrorClientRpc(NetworkUtils.GetSenderClientParams(serverRpcParams));
            }
        }

        [ClientRpc]
        private void SendInSpaceClientRpc()
        {
            // This method has no IsServer guard, so the host also ignites its rocket here.
            GetComponentInChildren<ActionSendInSpace>().IgniteRocket(); 
        }

        [ClientRpc]
        private void SendInSpaceDisplayErrorClientRpc(ClientRpcParams clientRpcParams = default)
        {
            GetComponentInChildren<ActionSendInSpace>().DisplayNothingToSend();
        }
        #endregion

        #region MachineSendTrade
        public void SendInSpaceTrade()
        {
            SendInSpaceTradeServerRpc();
        }

        [ServerRpc(RequireOwnership = false)]
        private void SendInSpaceTradeServerRpc(ServerRpcParams serverRpcParams = default)
        {
            // The server sends first and only broadcasts when that succeeds. A failure message
            // goes back only to the requester.
            bool success = GetComponentInChildren<MachineTradePlatform>().SendTradeRocketFromProxy();

            if (success)
            {
                SendInSpaceTradeClientRpc();
            }
            else
            {
                SendInSpaceTradeDisplayErrorClientRpc(NetworkUtils.GetSenderClientParams(serverRpcParams));
            }
        }

        [ClientRpc]
        private void SendInSpaceTradeClientRpc()
        {
            // The host already sent the trade rocket in the ServerRpc, so it skips the repeat call
            // to avoid sending it twice.
            if (IsServer) return;
            GetComponentInChildren<MachineTradePlatform>().SendTradeRocketFromProxy();
        }

        [ClientRpc]
        private void SendInSpaceTradeDisplayErrorClientRpc(ClientRpcParams clientRpcParams = default)
        {
            GetComponentInChildren<MachineTradePlatform>().DisplayNothingToSend();
        }
        #endregion

        #region MachineOptimizer
        private void MachineOptimizerInit()
        {
            // Clients recompute the multiplier from the fuses at spawn; the server skips this
            // step.
            if (IsServer) return;

            if (GetComponent<MachineOptimizer>() != null) GetComponent<MachineOptimizer>().ChangeMultiplierDependingOnFuses(false);
        }

        public void MachineOptimizerUpdate()
        {
            // Server-side trigger that makes every client recompute its optimizer multiplier.
            MachineOptimizerUpdateClientRpc();
        }

        [ClientRpc]
        private void MachineOptimizerUpdateClientRpc()
        {
            if (IsServer) return;
            GetComponent<MachineOptimizer>().ChangeMultiplierDependingOnFuses(false);
        }
        #endregion

        #region ActionCrafter
        public void StartCraftAnimation(int groupHash)
        {
            StartCraftAnimationServerRpc(groupHash);
        }
        /// <summary>
        /// Delivery is unreliable, so a lost message only means a missed animation. The server does
        /// not play the animation itself.
        /// </summary>
        [ServerRpc(RequireOwnership = false, Delivery = RpcDelivery.Unreliable)]
        private void StartCraftAnimationServerRpc(int groupHash, ServerRpcParams serverRpcParams = default)
        {
            // no use serverSide
            StartCraftAnimationClientRpc(groupHash, NetworkUtils.GetAllButSenderClientParams(serverRpcParams));
        }
        [ClientRpc(Delivery = RpcDelivery.Unreliable)]
        private void StartCraftAnimationClientRpc(int groupHash, ClientRpcParams clientRpcParams = default)
        {
            // We are sure it is a GroupItem, because this method would never be used otherwise
            ActionCrafter actionCrafter = GetComponentInChildren<ActionCrafter>();
            Group group = GroupsHandler.GetGroupFromHash(groupHash);
            // An unknown hash or a missing crafter skips the animation, and `as` gives null for a
            // group that is not a GroupItem. The dispatchToServer flag is false so the receiving
            // client does not send the animation request back to the server.
            if (actionCrafter != null && group != null) actionCrafter.CraftAnimation(group as GroupItem, dispatchToServer: false);
        }
        #endregion
    }
}
