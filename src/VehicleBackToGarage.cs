/*
 * Moves a vehicle back to a given position and rotation under server control. Any client calls
 * MoveVehicleToPosition, which sends the vehicle's network id to the server. If the vehicle is not
 * locked, the server stores it as the pending vehicle and starts a cooldown. Over the following
 * LateUpdate calls the server takes ownership, makes the body kinematic with its controller turned
 * off, and teleports it until it is within one unit of the target. It then restores the body's
 * state and clears the pending vehicle. The cooldown is a network variable, so every peer can read
 * the remaining time.
 */
using EVP;
using Unity.Mathematics;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

namespace SpaceCraft
{
    public class VehicleBackToGarage : NetworkBehaviour
    {
        private GameObject _vehicle;
        private Vector3 _position;
        private Quaternion _rotation;
        private bool _kinematic;
        private bool _updateRB;
        /// <summary>
        /// This starts at 5 seconds at spawn, so GetIsCoolingDown reports true until the server has
        /// counted that down.
        /// </summary>
        private NetworkVariable<float> _cooldown =
            new NetworkVariable<float>(5f);

        /// <summary>
        /// Any client may call this RPC. It runs only on the server, which records the move that
        /// LateUpdate carries out.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void MoveVehicleToPositionServerRpc(ulong networkId, Vector3 position, Quaternion rotation)
        {
            // Vehicles not found among the spawned objects, or locked by their OwnershipSwitcher,
            // are ignored and no cooldown starts.
            if(NetworkManager.Singleton.SpawnManager.SpawnedObjects.TryGetValue(networkId, out var networkObject) && !networkObject.GetComponent<OwnershipSwitcher>().GetIsLocked())
            {
                _vehicle = networkObject.gameObject;
                _position = position;
                _rotation = rotation;
                if (!_vehicle.GetComponent<NetworkObject>().IsOwnedByServer) _vehicle.GetComponent<NetworkObject>().ChangeOwnership(OwnerClientId);
                // Clearing this flag makes LateUpdate save the body's kinematic state again for
                // this new move.
                _updateRB = false;
                // The cooldown is 5 seconds in the editor and 600 seconds (ten minutes) in builds.
                _cooldown.Value = Application.isEditor ? 5f : 60f * 10f;
            }
        }

        public void MoveVehicleToPosition(GameObject vehicle, Vector3 position, Quaternion rotation)
        {
            // The id comes from the nearest NetworkObject in the vehicle's parents, so a child
            // part of the vehicle can be passed in.
            MoveVehicleToPositionServerRpc(vehicle.GetComponentInParent<NetworkObject>().NetworkObjectId, position, rotation);
        }
        
        public bool GetIsCoolingDown()
        {
            return _cooldown.Value > 0f;
        }

        /// <summary>
        /// Rounded up for display: 4.2 seconds left is shown as 5.
        /// </summary>
        public float GetCoolDownTime()
        {
            return math.ceil(_cooldown.Value);
        }

        private void LateUpdate()
        {
            if (!IsServer) return;
            // Only the server counts the cooldown down, by one frame's time each call, and it
            // never goes below zero.
            _cooldown.Value = math.max(0f, _cooldown.Value - Time.deltaTime);
            if (_vehicle == null) return;
            // The move waits, asking for ownership again each frame, until the vehicle reports it
            // is owned by the server.
            if (!_vehicle.GetComponent<NetworkObject>().IsOwnedByServer)
            {
                _vehicle.GetComponent<NetworkObject>().ChangeOwnership(OwnerClientId);
                return;
            }
            // On the first owned frame, the original kinematic flag is saved and the vehicle is
            // frozen, so physics and driving input cannot fight the teleport.
            if (!_updateRB)
            {
                _kinematic = _vehicle.GetComponent<Rigidbody>().isKinematic;
                _vehicle.GetComponent<Rigidbody>().isKinematic = true;
                _updateRB = true;
                _vehicle.GetComponent<UpdateNetworkRigidBodyState>().SetVehicleControllerEnabled(false);
            }
            if (math.distance(_vehicle.transform.position, _position) > 1f)
            {
                // NetworkTransform.Teleport moves the vehicle and keeps its current scale; the
                // distance is checked again on the next frame.
                _vehicle.GetComponent<NetworkTransform>().Teleport(_position, _rotation, _vehicle.transform.localScale);
            }
            else
            {
                // Once within one unit, the saved kinematic state and the controller are restored
                // and the move ends.
                _vehicle.GetComponent<Rigidbody>().isKinematic = _kinematic;
                _vehicle.GetComponent<UpdateNetworkRigidBodyState>().SetVehicleControllerEnabled(true);
                _vehicle = null;
            }
        }
    }
}
