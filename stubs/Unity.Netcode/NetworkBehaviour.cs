// Stand-in for Unity.Netcode.NetworkBehaviour (Netcode for GameObjects): a MonoBehaviour on a NetworkObject, told when it is spawned and despawned.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Unity.Netcode
{
    /// <summary>
    /// Finds its NetworkObject lazily up the parent chain; ownership flags come from that object,
    /// while IsServer, IsClient and IsHost come from its NetworkManager, or the singleton, and stay
    /// false until that manager is listening. InternalOnNetworkSpawn, given the NetworkObject,
    /// initializes every network variable field, marks the behaviour spawned and runs
    /// OnNetworkSpawn; InternalOnNetworkDespawn runs OnNetworkDespawn, and exceptions from either
    /// hook are logged, not thrown.
    /// </summary>
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        private static readonly Dictionary<Type, FieldInfo[]> _variableFieldsByType = new Dictionary<Type, FieldInfo[]>();

        private NetworkObject _networkObject;
        private bool _networkSpawned;

        public NetworkObject NetworkObject
        {
            get
            {
                if (_networkObject == null)
                {
                    _networkObject = GetComponentInParent<NetworkObject>();
                }
                return _networkObject;
            }
        }

        public NetworkManager NetworkManager
        {
            get
            {
                NetworkObject networkObject = NetworkObject;
                return networkObject != null ? networkObject.NetworkManager : NetworkManager.Singleton;
            }
        }

        public bool IsServer => IsRunning && NetworkManager.IsServer;

        public bool IsClient => IsRunning && NetworkManager.IsClient;

        public bool IsHost => IsRunning && NetworkManager.IsHost;

        public bool IsOwner => NetworkObject != null && NetworkObject.IsOwner;

        public bool IsOwnedByServer => NetworkObject != null && NetworkObject.IsOwnedByServer;

        public bool IsLocalPlayer => NetworkObject != null && NetworkObject.IsLocalPlayer;

        public bool IsSpawned => NetworkObject != null && NetworkObject.IsSpawned;

        public ulong OwnerClientId => NetworkObject != null ? NetworkObject.OwnerClientId : NetworkManager.ServerClientId;

        public ulong NetworkObjectId => NetworkObject != null ? NetworkObject.NetworkObjectId : 0;

        private bool IsRunning
        {
            get
            {
                NetworkManager networkManager = NetworkManager;
                return networkManager != null && networkManager.IsListening;
            }
        }

        public virtual void OnNetworkSpawn()
        {
        }

        public virtual void OnNetworkDespawn()
        {
        }

        public virtual void OnGainedOwnership()
        {
        }

        public virtual void OnLostOwnership()
        {
        }

        // When the whole GameObject is being destroyed, its NetworkObject despawns now (OnNetworkDespawn on every behaviour,
        // whichever component hears OnDestroy first); a behaviour destroyed alone just leaves its spawned NetworkObject.
        public virtual void OnDestroy()
        {
            NetworkObject networkObject = _networkObject;
            if (!_networkSpawned || ReferenceEquals(networkObject, null))
            {
                return;
            }
            if (networkObject._destroying)
            {
                networkObject.DespawnInternal();
            }
            else
            {
                _networkSpawned = false;
                networkObject.RemoveBehaviour(this);
            }
        }

        internal void InternalOnNetworkSpawn(NetworkObject networkObject)
        {
            _networkObject = networkObject;
            foreach (FieldInfo field in GetVariableFields(GetType()))
            {
                if (field.GetValue(this) is NetworkVariableBase variable)
                {
                    variable.Initialize(this);
                }
            }
            _networkSpawned = true;
            try
            {
                OnNetworkSpawn();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        internal void InternalOnNetworkDespawn()
        {
            // This guard makes a second despawn, say from OnDestroy after an earlier despawn, do
            // nothing.
            if (!_networkSpawned)
            {
                return;
            }
            _networkSpawned = false;
            try
            {
                OnNetworkDespawn();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        // Every field, declared by this class or the game's classes above it, that holds a network variable or list.
        private static FieldInfo[] GetVariableFields(Type type)
        {
            // Results are cached per concrete type in a static dictionary, so reflection runs once
            // per type.
            if (_variableFieldsByType.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type current = type; current != null && current != typeof(NetworkBehaviour); current = current.BaseType)
            {
                foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(NetworkVariableBase).IsAssignableFrom(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }
            }
            FieldInfo[] result = fields.ToArray();
            _variableFieldsByType[type] = result;
            return result;
        }
    }
}
