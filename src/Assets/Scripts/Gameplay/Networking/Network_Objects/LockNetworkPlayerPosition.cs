/*
 * Locks a chosen player's transform to this object while a server-held flag is set. Any client
 * sets the flag and player id through an RPC, and every peer, in LateUpdate, disables that
 * player's NetworkTransform and copies this object's pose onto the player. Clearing the flag, or
 * destroying this object while the lock is active, re-enables the NetworkTransform. On the owning
 * peer the player is also teleported to this object. The server clears the lock when the locked
 * client disconnects.
 */
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class LockNetworkPlayerPosition : NetworkBehaviour
    {
        private NetworkVariable<bool> _active = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        /// <summary>
        /// Id of the locked player; 0 is both the default and the value the unlock call sends.
        /// </summary>
        private NetworkVariable<ulong> _playerId = new NetworkVariable<ulong>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

        public override void OnNetworkSpawn()
        {
            _active.OnValueChanged += (prev, value) =>
            {
                // Only unlocking is handled here; locking takes effect through LateUpdate on the
                // next frame.
                if (!value)
                {
                    SetNetworkTransformActive(true);
                }
            };
            //Listen server side client disconnection
            if (IsServer)
            {
                NetworkManager.OnClientDisconnectCallback += OnClientDisconnectCallback;
            }
        }

        public override void OnDestroy()
        {
            // The players manager check avoids lookups when it is gone.
            if (_active.Value && Managers.GetManager<PlayersManager>() != null)
            {
                SetNetworkTransformActive(true);
            }

            // NetworkManager can already be null during shutdown, so the unsubscribe is guarded.
            if (IsServer && NetworkManager != null) 
            {
                NetworkManager.OnClientDisconnectCallback -= OnClientDisconnectCallback;
            }

            base.OnDestroy();
        }

        private void OnClientDisconnectCallback(ulong cliendId)
        {
            // Releases the lock only if the disconnecting client is the one currently locked.
            if (_active.Value && _playerId.Value == cliendId)
            {
                SetPlayerLocked(false);
            }
        }

        public void SetPlayerLocked(bool locked, ulong playerId = 0)
        {
            SetPlayerLockedServerRpc(locked, playerId);
        }

        public bool GetLockActive()
        {
            return _active.Value;
        }

        /// <summary>
        /// Ownership is not required, so any client can lock or unlock through this RPC.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void SetPlayerLockedServerRpc(bool locked, ulong playerId)
        {
            _active.Value = locked;
            _playerId.Value = playerId;
        }

        private void LateUpdate()
        {
            if (_active.Value)
            {
                // The NetworkTransform is disabled every frame while the lock holds, so a player
                // that spawns during the lock is still caught.
                PlayerMainController player = Managers.GetManager<PlayersManager>().GetOwnedPlayerController(_playerId.Value);
                if (player != null)
                {
                    SetNetworkTransformActive(false);
                    player.transform.SetPositionAndRotation(transform.position, transform.rotation);
                }
            }
        }

        private void SetNetworkTransformActive(bool active)
        {
            PlayerMainController player = Managers.GetManager<PlayersManager>().GetOwnedPlayerController(_playerId.Value);
            if (player != null && player.IsSpawned)
            {
                // Non-owners reset the rotation before sync resumes. The owner instead teleports
                // to this object's position with identity rotation and unit scale.
                if (active && !player.IsOwner)
                {
                    player.transform.rotation = Quaternion.identity;
                }
                player.GetComponent<NetworkTransform>().enabled = active;
                if (active && player.IsOwner)
                {
                    player.GetComponent<NetworkTransform>().Teleport(transform.position, Quaternion.identity, Vector3.one);
                }
            }
        }
    }
}
