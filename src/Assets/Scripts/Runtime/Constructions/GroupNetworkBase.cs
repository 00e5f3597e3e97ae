/*
 * Keeps a constructed object's group hash in sync over the network and runs its server-checked
 * deconstruction. Before spawn the hash lives in a local field. On server spawn it is copied into
 * the replicated variable, and GetGroupHash reads whichever one applies. Deconstruct sends a
 * server RPC. The server checks the child ActionDeconstructible, then broadcasts the dissolve
 * effect, starts the deconstruct animation and releases panels. After the given delay,
 * FinalDeconstructServer returns resources to the requester's backpack, destroys the world object
 * and despawns. A failed check sends the status to the client RPC instead of starting any of this.
 */
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public partial class GroupNetworkBase : NetworkBehaviour
    {
        /// <summary>
        /// Replicated group hash; it is the authoritative value only while spawned, and its default
        /// of 0 is never copied over from the pre-spawn field.
        /// </summary>
        protected NetworkVariable<int> _groupHash = new();

        /// <summary>
        /// Holds the hash set while unspawned; GetGroupHash reads it then, and OnNetworkSpawn
        /// copies it into _groupHash on the server.
        /// </summary>
        private int _groupHashBeforeSpawn;

        /// <summary>
        /// Set once a request passes the check, so later requests arriving before
        /// FinalDeconstructServer runs are ignored.
        /// </summary>
        private bool _isDestroying;
        private ActionDeconstructible _actionDeconstruct;

        /// <summary>
        /// Sender of the accepted request, stored because Invoke cannot pass arguments to
        /// FinalDeconstructServer.
        /// </summary>
        private ulong _destroyingClientId;

        private void Start()
        {
            // if there is a network object, disable it
            var networkObject = GetComponent<NetworkObject>();
            if (networkObject != null)
            {
                networkObject.enabled = false;
            }
        }

        public override void OnNetworkSpawn()
        {
            if (IsServer)
            {
                // Copied only if the object has children and a nonzero hash was set; otherwise the
                // variable keeps its current value.
                if (transform.childCount > 0 && _groupHashBeforeSpawn != 0)
                {
                    _groupHash.Value = _groupHashBeforeSpawn;
                }
            }
        }

        public void SetGroup(int groupHash)
        {
            if (IsSpawned)
            {
                _groupHash.Value = groupHash;
            }
            else
            {
                _groupHashBeforeSpawn = groupHash;
                // Subscribers are invoked by hand with 0 as the previous value, so the same
                // handlers react to a pre-spawn hash; with no subscribers nothing happens.
                _groupHash.OnValueChanged?.Invoke(0, _groupHashBeforeSpawn);
            }
        }

        public int GetGroupHash()
        {
            // Example: unspawned after SetGroup(42), this returns 42; once spawned it returns the
            // replicated value instead.
            return IsSpawned ? _groupHash.Value : _groupHashBeforeSpawn;
        }

        public Group GetGroup()
        {
            return GroupsHandler.GetGroupFromHash(GetGroupHash());
        }

        [ClientRpc]
        public void StartDisolveAnimationClientRpc()
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            // Base duration of one second; raised to four only for GroupItem groups craftable in
            // CraftRocket.
            var durationDisolve = 1f;

            // if the group is in rocket, then we need a much bigger disolve time
            var group = GetGroup();
            if (group is GroupItem && (group as GroupItem).CanBeCraftedIn(DataConfig.CraftableIn.CraftRocket))
                durationDisolve = 4f;

            gameObject.AddComponent<GhostFx>().StartConstructionDisolveAnimation(durationDisolve);
        }

        public void Deconstruct(float time)
        {
            DeconstructServerRpc(time);
        }

        [ServerRpc(RequireOwnership = false)]
        private void DeconstructServerRpc(float time, ServerRpcParams serverRpcParams = default)
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;
            // A duplicate request during the delay returns without any RPC or error status.
            if (_isDestroying) return; // already destroying
            if (_actionDeconstruct == null)
                _actionDeconstruct = GetComponentInChildren<ActionDeconstructible>();

            if (_actionDeconstruct == null) return; // no action available for this object

            var status = _actionDeconstruct.CheckDeconstructOnServer();
            // On failure the status is sent back and _isDestroying stays false, so a later request
            // can try again.
            if (status != DeconstructStatus.Ok)
            {
                DeconstructErrorClientRpc(status, NetworkUtils.GetSenderClientParams(serverRpcParams));
                return;
            }

            // Set before the RPCs and the Invoke so the whole delay window counts as in progress.
            _isDestroying = true;

            DeconstructClientRpc(time); // we call it via clientRPC to make it more synchronous.
            StartDeconstructClientRpc(NetworkUtils.GetSenderClientParams(serverRpcParams));

            // released the panels so the ContigousPanels update while destroying the objects
            var panels = gameObject.GetComponentsInChildren<Panel>();
            foreach (var panel in panels)
            {
                panel.ResetContigousPanel();
            }

            _destroyingClientId = serverRpcParams.Receive.SenderClientId;
            // Example: with time 2, FinalDeconstructServer runs two seconds after the dissolve
            // broadcast, using the saved sender id.
            Invoke(nameof(FinalDeconstructServer), time);
        }

        [ClientRpc]
        private void DeconstructErrorClientRpc(DeconstructStatus status, ClientRpcParams clientRpcParams = default)
        {
            // Resolved lazily here too, since this RPC can run on a client that never did the
            // server-side lookup.
            if (_actionDeconstruct == null) _actionDeconstruct = GetComponentInChildren<ActionDeconstructible>();
            if (_actionDeconstruct != null) _actionDeconstruct.DisplayStatus(status);
        }

        private void FinalDeconstructServer()
        {
            var worldObject = gameObject.GetComponentInChildren<WorldObjectAssociated>();

            // store the deconstruction back to the worldObject, because it was deconstructed now and we don't want it to reexist after a restart
            // we also don't want the "reattach" message in a canvas comeback to circle around and re appear in the same scene again.
            if (gameObject.GetComponent<WorldObjectFromScene>() != null)
                worldObject.GetWorldObject().SetDontSaveMe(false);

            // Requester's player controller; if none is found, a null inventory is passed for the
            // resources.
            var playerController = Managers.GetManager<PlayersManager>().GetOwnedPlayerController(_destroyingClientId);
            WorldObjectsHandler.Instance.RetrieveResourcesFromDeconstruction(
                worldObject.GetWorldObject(), playerController != null ? playerController.GetPlayerBackpack().GetInventory() : null,
                gameObject.transform.position, _destroyingClientId);


            WorldObjectsHandler.Instance.DestroyWorldObject(worldObject.GetWorldObject(), false);

            // Despawning comes last, after resources and the world object are handled.
            gameObject.GetComponent<NetworkObject>().Despawn();
        }

        [ClientRpc]
        private void DeconstructClientRpc(float time)
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            // Energy status is checked with false before the dissolve starts on each client.
            if (gameObject.GetComponent<RequireEnergy>() != null)
                gameObject.GetComponent<RequireEnergy>().CheckEnergyStatus(false);

            gameObject.AddComponent<GhostFx>().StartDestructDisolveAnimation(time);
        }

        [ClientRpc]
        private void StartDeconstructClientRpc(ClientRpcParams clientRpcParams = default)
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            if (_actionDeconstruct == null)
                _actionDeconstruct = GetComponentInChildren<ActionDeconstructible>();

            if (_actionDeconstruct == null) return; // no action available for this object
            _actionDeconstruct.StartDeconstructAnim();
        }

        public void SetWorldObjectFromGeneratedWreck()
        {
            // If it was from a generated wreckage world object, we don't have the requirement of energy.
            var requireEnergy = GetComponentInChildren<RequireEnergy>();
            if (requireEnergy != null)
                Destroy(requireEnergy);

            if (GetGroup() is GroupConstructible)
            {
                var worldObjectsConstructed = WorldObjectsHandler.Instance.GetConstructedWorldObjects();
                var worldObject = gameObject.GetComponentInChildren<WorldObjectAssociated>();
                // Searches from the end and stops at the first match, so at most one matching
                // entry is removed.
                for (var i = worldObjectsConstructed.Count - 1; i >= 0; i--)
                {
                    if (worldObjectsConstructed[i] != worldObject.GetWorldObject()) continue;
                    worldObjectsConstructed.RemoveAt(i);
                    break;
                }
            }

            // Broadcast so every client can add the tooltip, not only the server.
            AddDeconstructIconClientRpc();
        }

        [ClientRpc]
        private void AddDeconstructIconClientRpc()
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            // A tooltip is added only when a deconstruct action exists and no tooltip is present,
            // which avoids duplicates; it goes on the first child collider's object.
            if (GetComponentInChildren<ActionDeconstructible>() != null && GetComponentInChildren<ActionTooltip>() == null)
            {
                var col = gameObject.GetComponentInChildren<Collider>();
                if (col != null)
                    col.gameObject.AddComponent<ActionTooltip>();
            }
        }
    }
}
