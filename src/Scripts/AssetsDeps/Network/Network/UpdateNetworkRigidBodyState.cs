/*
 * Server-side loop that hands a physics object's network ownership to the nearest player and
 * switches its Rigidbody between simulated and kinematic by distance. Only the server runs the
 * loop, which starts once the local player has started and then ticks every 0.15 seconds. State
 * changes reach only the owning client through a targeted client RPC, and losing ownership makes
 * the body kinematic and switches off the vehicle components on that peer. Vehicle components can
 * also be toggled on every client by going through a server RPC that is rebroadcast.
 */
using EVP;
using System.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
namespace SpaceCraft
{
    public class UpdateNetworkRigidBodyState : NetworkBehaviour
    {
        /// <summary>
        /// Radius in world units: beyond it the current owner's player loses the object to a nearer
        /// player, and with no player inside it the body is made kinematic.
        /// </summary>
        [SerializeField] private float _disableDistance = 30f;
        private NetworkObject _no;
        private Rigidbody _rb;
        private Vector3 _lastPosition;
        /// <summary>
        /// Server's record of the last simulated state it sent, so the RPC fires only on a change.
        /// </summary>
        private bool _rbEnabled = true;
        public override void OnNetworkSpawn()
        {
            _no = GetComponent<NetworkObject>();
            _rb = GetComponent<Rigidbody>();

            if (IsServer)
            {
                _lastPosition = transform.position;
                // Seeds the record from the current body so the first tick does not send a
                // redundant RPC.
                _rbEnabled = !_rb.isKinematic;

                Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
				{
                    StartCoroutine(UpdateRigidBodyState(0.15f));
                });
            }
        }

        /// <summary>
        /// Resyncs the record with the Rigidbody only on the server.
        /// </summary>
        public override void OnGainedOwnership()
        {
            if (!IsServer) return;

            _rbEnabled = !_rb.isKinematic;
        }

        public override void OnLostOwnership()
        {
            _rb.isKinematic = true;
            SetVehicleControllerEnabled(false);
        }

        /// <summary>
        /// RequireOwnership is false so any client can ask the server to rebroadcast the vehicle
        /// state.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void SetVehicleControllerEnabledServerRpc(bool enabled)
        {
            SetVehicleControllerEnabledClientRpc(enabled);
        }

        [ClientRpc]
        private void SetVehicleControllerEnabledClientRpc(bool enabled)
        {
            // Calls with allClients left false, so the broadcast does not loop back through the
            // server.
            SetVehicleControllerEnabled(enabled);
        }

        /// <summary>
        /// Always applies locally; with allClients true it also asks the server to apply it on
        /// every client.
        /// </summary>
        public void SetVehicleControllerEnabled(bool enabled, bool allClients = false)
        {
            if (allClients)
                SetVehicleControllerEnabledServerRpc(enabled);

            if (TryGetComponent(out VehicleController vc))
                vc.enabled = enabled;

            if (TryGetComponent(out VehicleAudio va))
                va.enabled = enabled;
        }

        private IEnumerator UpdateRigidBodyState(float timeRepeat)
        {
			// Waits 5 seconds while the active player cannot yet move after start, otherwise 1
			// second, before the first check.
			yield return new WaitForSeconds(IsServer && !Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerCanAct().GetCanMoveAfterStart() ? 5.0f : 1.0f);

            var wait = new WaitForSeconds(timeRepeat);

            while (true)
			{
                var t = transform;
                Vector3 position = t.position;

                // Only evaluated while the object moved under 3 units since the last tick, about
                // 20 units per second at a 0.15 second interval.
                if (math.distance(_lastPosition, position) < 3.00f)
                {
                    ulong closestClientId = 0;
                    float closestDistance = float.MaxValue;
                    float thisClientDistance = float.MaxValue;

                    foreach (var player in Managers.GetManager<PlayersManager>().playersControllers)
                    {
                        if (player == null || !player.IsSpawned)
                            continue;

                        var distance = math.distance(position, player.transform.position);

                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                            closestClientId = player.OwnerClientId;
                        }

                        // If no spawned player belongs to the owner, this distance stays at
                        // float.MaxValue and ownership always moves to the closest player.
                        if (player.OwnerClientId == OwnerClientId)
                            thisClientDistance = distance;
                    }

                    // Example with a 30 radius: owner's player at 40 and another at 10 hands
                    // ownership to the other; owner at 25 keeps it.
                    if (thisClientDistance > _disableDistance && closestDistance < thisClientDistance)
                        _no.ChangeOwnership(closestClientId);

                    bool rbEnabled = closestDistance < _disableDistance;

                    if (rbEnabled != _rbEnabled)
                    {
                        _rbEnabled = rbEnabled;
                        // Targets whichever client _no reports as owner at this point.
                        SetRigidBodyEnabledClientRpc(_rbEnabled, NetworkUtils.GetSenderClientParams(_no.OwnerClientId));
                    }
                }

                // Updated every tick, so the movement test compares consecutive samples only.
                _lastPosition = position;

                yield return wait;
            }
        }

        [ClientRpc]
        private void SetRigidBodyEnabledClientRpc(bool enabled, ClientRpcParams rpcParams = default)
        {
            // Disabling only makes the body kinematic; vehicle components are re-enabled only when
            // simulation turns on.
            _rb.isKinematic = !enabled;

            if (enabled)
                SetVehicleControllerEnabled(true);
        }
    }
}
