// Stand-in for Unity.Netcode.NetworkObject (Netcode for GameObjects): a GameObject known to the session: spawn, ownership, visibility, despawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    [DisallowMultipleComponent]
    public sealed class NetworkObject : MonoBehaviour
    {
        private readonly List<NetworkBehaviour> _behaviours = new List<NetworkBehaviour>();
        private readonly HashSet<ulong> _observers = new HashSet<ulong>();
        private NetworkManager _networkManager;

        public bool DontDestroyWithOwner;

        public ulong NetworkObjectId { get; private set; }

        public ulong OwnerClientId { get; private set; }

        public bool IsSpawned { get; private set; }

        public bool IsPlayerObject { get; private set; }

        internal bool IsSceneObject { get; private set; }

        internal bool DestroyWithScene { get; private set; }

        public NetworkManager NetworkManager => _networkManager != null ? _networkManager : NetworkManager.Singleton;

        public bool IsOwner => NetworkManager != null && OwnerClientId == NetworkManager.LocalClientId;

        public bool IsOwnedByServer => OwnerClientId == NetworkManager.ServerClientId;

        public bool IsLocalPlayer => IsPlayerObject && IsOwner;

        public void Spawn(bool destroyWithScene = false)
        {
            SpawnInternal(NetworkManager.ServerClientId, false, false, destroyWithScene);
        }

        public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false)
        {
            SpawnInternal(clientId, false, false, destroyWithScene);
        }

        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false)
        {
            SpawnInternal(clientId, true, false, destroyWithScene);
        }

        public void Despawn(bool destroy = true)
        {
            if (!IsSpawned)
            {
                throw new InvalidOperationException($"Cannot despawn {name}: it is not spawned");
            }
            ThrowIfNotServer("despawn");
            DespawnInternal();
            if (destroy)
            {
                Destroy(gameObject);
            }
        }

        public void ChangeOwnership(ulong newOwnerClientId)
        {
            ThrowIfNotServer("change the ownership of");
            if (!IsSpawned)
            {
                throw new InvalidOperationException($"Cannot change the ownership of {name}: it is not spawned");
            }
            if (!NetworkManager.ConnectedClients.ContainsKey(newOwnerClientId))
            {
                throw new InvalidOperationException($"Cannot give {name} to client {newOwnerClientId}: no such connected client");
            }
            SetOwner(newOwnerClientId);
        }

        public void RemoveOwnership()
        {
            ThrowIfNotServer("remove the ownership of");
            if (!IsSpawned)
            {
                throw new InvalidOperationException($"Cannot remove the ownership of {name}: it is not spawned");
            }
            SetOwner(NetworkManager.ServerClientId);
        }

        public bool IsNetworkVisibleTo(ulong clientId)
        {
            return _observers.Contains(clientId);
        }

        public void NetworkShow(ulong clientId)
        {
            ThrowIfNotServer("show");
            if (!IsSpawned)
            {
                throw new InvalidOperationException($"Cannot show {name}: it is not spawned");
            }
            if (!_observers.Add(clientId))
            {
                throw new InvalidOperationException($"{name} is already visible to client {clientId}");
            }
        }

        public void NetworkHide(ulong clientId)
        {
            ThrowIfNotServer("hide");
            if (!IsSpawned)
            {
                throw new InvalidOperationException($"Cannot hide {name}: it is not spawned");
            }
            if (clientId == NetworkManager.ServerClientId)
            {
                throw new InvalidOperationException($"Cannot hide {name} from the server");
            }
            if (!_observers.Remove(clientId))
            {
                throw new InvalidOperationException($"{name} is already hidden from client {clientId}");
            }
        }

        // The whole GameObject going away while spawned despawns it (OnNetworkDespawn on its behaviours).
        private void OnDestroy()
        {
            if (IsSpawned)
            {
                DespawnInternal();
            }
        }

        internal void SpawnInternal(ulong ownerClientId, bool playerObject, bool sceneObject, bool destroyWithScene)
        {
            NetworkManager networkManager = NetworkManager;
            if (networkManager == null || !networkManager.IsListening)
            {
                throw new InvalidOperationException($"Cannot spawn {name}: the NetworkManager is not listening, start a host or server first");
            }
            if (!networkManager.IsServer)
            {
                throw new InvalidOperationException($"Cannot spawn {name}: only the server can spawn objects");
            }
            if (IsSpawned)
            {
                throw new InvalidOperationException($"{name} is already spawned");
            }
            _networkManager = networkManager;
            NetworkObjectId = networkManager.SpawnManager.Register(this);
            OwnerClientId = ownerClientId;
            IsPlayerObject = playerObject;
            IsSceneObject = sceneObject;
            DestroyWithScene = destroyWithScene;
            IsSpawned = true;
            _observers.Clear();
            // Every connected client becomes an observer at spawn. In Netcode for GameObjects, a
            // CheckObjectVisibility delegate on the object can keep chosen clients from observing
            // it; this stub consults no such delegate.
            foreach (ulong clientId in networkManager.ConnectedClientsIds)
            {
                _observers.Add(clientId);
            }
            if (playerObject && networkManager.ConnectedClients.TryGetValue(ownerClientId, out NetworkClient client))
            {
                client.PlayerObject = this;
            }

            _behaviours.Clear();
            foreach (NetworkBehaviour behaviour in GetComponentsInChildren<NetworkBehaviour>(true))
            {
                if (behaviour.NetworkObject == this)
                {
                    _behaviours.Add(behaviour);
                }
            }
            foreach (NetworkBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour != null && IsSpawned)
                {
                    behaviour.InternalOnNetworkSpawn(this);
                }
            }
        }

        internal void DespawnInternal()
        {
            if (!IsSpawned)
            {
                return;
            }
            IsSpawned = false;
            if (_networkManager != null)
            {
                _networkManager.SpawnManager.Unregister(this);
                if (IsPlayerObject && _networkManager.ConnectedClients.TryGetValue(OwnerClientId, out NetworkClient client) && client.PlayerObject == this)
                {
                    client.PlayerObject = null;
                }
            }
            foreach (NetworkBehaviour behaviour in _behaviours.ToArray())
            {
                behaviour.InternalOnNetworkDespawn();
            }
            _behaviours.Clear();
            _observers.Clear();
        }

        internal void RemoveBehaviour(NetworkBehaviour behaviour)
        {
            _behaviours.Remove(behaviour);
        }

        internal void AddObserver(ulong clientId)
        {
            _observers.Add(clientId);
        }

        internal void RemoveObserver(ulong clientId)
        {
            _observers.Remove(clientId);
        }

        // The server, and the old owner if it is this process, lose ownership; the new owner gains it.
        private void SetOwner(ulong newOwnerClientId)
        {
            if (newOwnerClientId == OwnerClientId)
            {
                return;
            }
            bool wasLocalOwner = IsOwner;
            OwnerClientId = newOwnerClientId;
            foreach (NetworkBehaviour behaviour in _behaviours.ToArray())
            {
                if (wasLocalOwner && behaviour != null)
                {
                    SafeCall(behaviour.OnLostOwnership);
                }
            }
            foreach (NetworkBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour != null && (NetworkManager.IsServer || IsOwner))
                {
                    SafeCall(behaviour.OnGainedOwnership);
                }
            }
        }

        private static void SafeCall(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        private void ThrowIfNotServer(string action)
        {
            NetworkManager networkManager = NetworkManager;
            if (networkManager == null || !networkManager.IsListening || !networkManager.IsServer)
            {
                throw new InvalidOperationException($"Only the server can {action} {name}");
            }
        }
    }
}
