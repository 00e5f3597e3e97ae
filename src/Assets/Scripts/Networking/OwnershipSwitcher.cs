using System;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class OwnershipSwitcher : NetworkBehaviour
    {
        [SerializeField] private MonoBehaviour[] _toEnableOnOwner;
        [SerializeField] private GameObject[] _toDisableWhenLocked;
        private NetworkVariable<bool> _locked = new(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        private NetworkObject _no;
        /// <summary>
        /// Only one pending callback is kept; a second request made before the reply overwrites the
        /// first.
        /// </summary>
        private Action<bool> _requestCallback;

        public override void OnNetworkSpawn()
        {
            _no = GetComponent<NetworkObject>();

            // disable owner server and clients scripts if not owner
            foreach (var script in _toEnableOnOwner)
                script.enabled = IsOwner;

            // set the initial owner to nearest client on scene start
            if (IsServer && IsOwner)
                ResetOwnership();


            _locked.OnValueChanged += (prev, cur) =>
            {
                // enable or disable graphics for clients
                foreach (var g in _toDisableWhenLocked)
                    g.SetActive(!cur);
            };
            // Runs the handler once by hand so the graphics match the lock state at spawn; the
            // handler ignores the previous value.
            _locked.OnValueChanged(!_locked.Value, _locked.Value);
        }

        public override  void OnGainedOwnership() 
        {
            // if owner change, enable owner scripts
            foreach (var script in _toEnableOnOwner)
                script.enabled = true;
            
            // set to unlocked if gained ownership
            if(IsServer)
                _locked.Value = false;
        }

        public override void OnLostOwnership()
        {
            // disable owner scripts if lost ownership
            foreach (var script in _toEnableOnOwner)
                script.enabled = false;
        }

        [ServerRpc(RequireOwnership = false)]
        private void AskForOwnershipServerRpc(ServerRpcParams rpcParams = default)
        {
            // return asked for ownership of object
            if (!_locked.Value)
            {
                // if sender is different than current owner, change ownership
                if (rpcParams.Receive.SenderClientId != _no.OwnerClientId)
                    _no.ChangeOwnership(rpcParams.Receive.SenderClientId);

                // The reply goes only to the requesting client.
                AskForOwnershipResultClientRpc(true, NetworkUtils.GetSenderClientParams(rpcParams));
                _locked.Value = true;
            }
            else
            {
                AskForOwnershipResultClientRpc(false, NetworkUtils.GetSenderClientParams(rpcParams));
            }
        }

        [ServerRpc(RequireOwnership = false)]
        private void ResetOwnershipServerRpc(ServerRpcParams rpcParams = default)
        {
            // return ownership to nearest client
            ulong nearestClient = NetworkUtils.GetNearestClientId(transform.position);
            if (nearestClient != _no.OwnerClientId)
                _no.ChangeOwnership(nearestClient);
            
            // A reset always unlocks, even when the owner does not change.
            _locked.Value = false;
        }

        [ClientRpc]
        private void AskForOwnershipResultClientRpc(bool result, ClientRpcParams rpcParams = default)
        {
            // return result of ownership ask to client
            _requestCallback?.Invoke(result);
            if (result)
            {
                // A success reply goes only to the asker, which is now the owner.
                foreach (var script in _toEnableOnOwner)
                    script.enabled = true;
            }
        }

        public void AskForOwnership(Action<bool> result)
        {
            // lock callback
            _requestCallback = result;
            
            // send ownership request to server
            AskForOwnershipServerRpc();
        }

        public bool GetIsLocked()
        {
            return _locked.Value;
        }

        public void ResetOwnership()
        {
            // change ownership to nearest client
            ResetOwnershipServerRpc();
        }
    }
}
