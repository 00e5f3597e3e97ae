using System;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class GrowthProxy : NetworkBehaviour
    {
        [SerializeField]
        private bool _initOnSpawn = true;
        private float _currentGrowth;
        private Action<float> _growthInitCallback;
        private bool _init;
        private bool _growthInit;


        /// <summary>
        /// Every peer initializes here. InitGrowth returns early once it has run, so an earlier
        /// call before spawn is not repeated.
        /// </summary>
        public override void OnNetworkSpawn()
        {
            InitGrowth();
        }

        /// <summary>
        /// Initialize the growth variable
        /// </summary>
        public void InitGrowth()
        {
            // Runs only once per component. A second call does nothing, even if the first call
            // only sent a request to the server.
            if (!_growthInit)
            {
                // If not spawned yet or is server, we can take the variable from the local WorldObject
                if (!IsSpawned || IsServer)
                {
                    // Before spawn or on the server, the local WorldObject holds the authoritative
                    // value, so no round trip is needed.
                    _currentGrowth = GetComponent<WorldObjectAssociated>().GetWorldObject().GetGrowth();
                    _init = true;

                    // With _initOnSpawn off, any waiting callbacks are dropped without being
                    // called. Later registrations still fire at once because _init is true.
                    if (_initOnSpawn)
                        _growthInitCallback?.Invoke(_currentGrowth);
                    _growthInitCallback = null;
                }
                // Otherwise, we need to ask the server for the value
                else
                {
                    // _init stays false until SetCurrentGrowthClientRpc answers, so callbacks
                    // registered in the meantime queue up in _growthInitCallback.
                    if (_initOnSpawn)
                        GetCurrentGrowthServerRpc();
                    else
                    {
                        // Without an initial fetch, the growth stays at its default until
                        // SetGrowth or a server broadcast changes it.
                        _init = true;
                        _growthInitCallback = null;
                    }
                }

                _growthInit = true;
            }
        }

        /// <summary>
        /// Set the growth value of the growth in the proxy and the world object if server side this one
        /// </summary>
        /// <param name="value">The new growth</param>
        public void SetGrowth(float value, bool forceUpdate = false)
        {
            _currentGrowth = value;

            if (IsServer)
                GetComponent<WorldObjectAssociated>().GetWorldObject().SetGrowth(value);


            // Only an exact 0 or a forced update is relayed through the server to every client.
            // Other values stay local on clients.
            if ((value == 0 || forceUpdate) && IsSpawned)
                ResetCurrentGrowthServerRpc(value);

        }


        #region RPC

        /// <summary>
        /// Ask the server for the current growth
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void GetCurrentGrowthServerRpc(ServerRpcParams rpcParams = default)
        {
            // You are the server, set the current growth
            SetCurrentGrowthClientRpc(_currentGrowth, NetworkUtils.GetSenderClientParams(rpcParams));
        }

        /// <summary>
        /// Ask the server to reset the current growth value
        /// </summary>
        /// <param name="value">The new growth</param>
        [ServerRpc(RequireOwnership = false)]
        private void ResetCurrentGrowthServerRpc(float value)
        {
            // You are the server, set the current growth
            GetComponent<WorldObjectAssociated>().GetWorldObject().SetGrowth(value);
            _currentGrowth = value;
            SetCurrentGrowthClientRpc(_currentGrowth);
        }

        /// <summary>
        /// Ask all the clients to set the current growth value
        /// </summary>
        /// <param name="value">The new growth</param>
        [ClientRpc]
        private void SetCurrentGrowthClientRpc(float value, ClientRpcParams rpcParams = default)
        {
            // You are the client, set the current growth if not init
            _currentGrowth = value;

            // The callbacks fire only on the first value received. Later broadcasts update
            // _currentGrowth silently.
            if (!_init)
            {
                _init = true;
                _growthInitCallback?.Invoke(_currentGrowth);
                _growthInitCallback = null;
            }
        }
        #endregion

        /// <summary>
        /// Return the current local growth
        /// </summary>
        public float GetGrowth()
        {
            return _currentGrowth;
        }

        /// <summary>
        /// Register to the initialization of the growth
        /// </summary>
        /// <param name="callback">Callback to call when the growth is initialized</param>
        public void RegisterToGrowthInit(Action<float> callback)
        {
            if (_init)
            {
                if (callback != null)
                    callback(_currentGrowth);
            }
            else
            {
                // Callbacks registered before initialization are combined and invoked together
                // once. They are then cleared.
                _growthInitCallback += callback;
            }
        }
    }
}
