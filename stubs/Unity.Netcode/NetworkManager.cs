// Stand-in for Unity.Netcode.NetworkManager (Netcode for GameObjects): the session in one process — host, stand-in clients joining through the approval, a client start that finds no server.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;

        private const string NoServerReason = "Failed to connect to server.";

        private readonly Dictionary<ulong, NetworkClient> _connectedClients = new Dictionary<ulong, NetworkClient>();
        private readonly List<ulong> _connectedClientsIds = new List<ulong>();
        private ulong _nextClientId = 1;
        private bool _clientConnecting;
        private double _startTime;

        public static NetworkManager Singleton { get; private set; }

        public NetworkConfig NetworkConfig = new NetworkConfig();

        public Action<ConnectionApprovalRequest, ConnectionApprovalResponse> ConnectionApprovalCallback;

        // A client RPC aimed only at stand-in clients (their game runs elsewhere, not here): the behaviour, the RPC's name, its arguments.
        public Action<NetworkBehaviour, string, object[]> StandInClientRpc;

        public event Action<ulong> OnClientDisconnectCallback;

        public event Action<bool> OnClientStopped;

        public bool IsServer { get; private set; }

        public bool IsClient { get; private set; }

        public bool IsHost => IsServer && IsClient;

        public bool IsListening { get; private set; }

        public bool ShutdownInProgress { get; private set; }

        public ulong LocalClientId { get; private set; }

        public string DisconnectReason { get; private set; } = string.Empty;

        public NetworkSpawnManager SpawnManager { get; private set; } = new NetworkSpawnManager();

        /// <summary>
        /// These can be read on any side here, unlike Netcode, which throws NotServerException when
        /// a process that is not the server reads ConnectedClients or ConnectedClientsIds.
        /// </summary>
        public IReadOnlyDictionary<ulong, NetworkClient> ConnectedClients => _connectedClients;

        public IReadOnlyList<ulong> ConnectedClientsIds => _connectedClientsIds;

        public NetworkTime ServerTime => new NetworkTime(IsListening ? Time.time - _startTime : 0.0);

        private void Awake()
        {
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            if (_clientConnecting)
            {
                // No server answers in this process: the connection attempt fails.
                _clientConnecting = false;
                DisconnectReason = NoServerReason;
                OnClientDisconnectCallback?.Invoke(LocalClientId);
                Shutdown();
            }
        }

        private void OnDestroy()
        {
            if (IsListening)
            {
                Shutdown();
            }
            if (Singleton == this)
            {
                Singleton = null;
            }
        }

        // Starts the server and the local client 0: spawns the NetworkObjects of the loaded scenes, then approves client 0
        // (ConnectionApprovalCallback with NetworkConfig.ConnectionData) and spawns its player.
        public bool StartHost()
        {
            if (!BeginSession())
            {
                return false;
            }
            IsServer = true;
            IsClient = true;
            IsListening = true;
            ClientRpcDelivery.Install();
            SceneManager.sceneLoaded += OnSceneLoaded;
            SpawnSceneObjects(FindObjectsByType<NetworkObject>(FindObjectsSortMode.None));

            ConnectionApprovalResponse response = RunApproval(ServerClientId, NetworkConfig.ConnectionData);
            if (!response.Approved)
            {
                DisconnectReason = response.Reason ?? string.Empty;
                Debug.LogWarning($"NetworkManager: the host's own connection was not approved ({DisconnectReason})");
                Shutdown();
                return false;
            }
            AddClient(ServerClientId, response);
            return true;
        }

        // Starts a client; no server can be reached, so on the next frame the attempt fails:
        // DisconnectReason is set, OnClientDisconnectCallback and then OnClientStopped(false) are raised.
        public bool StartClient()
        {
            if (!BeginSession())
            {
                return false;
            }
            IsClient = true;
            IsListening = true;
            _clientConnecting = true;
            return true;
        }

        // Stand-in for "a remote client connects": runs the same approval with that client's connection data and,
        // when approved, adds the client (it sees every spawned object) and spawns its player object.
        // Returns false with the decline reason when the server is not running or the approval says no.
        public bool ConnectStandInClient(byte[] connectionData, out ulong clientId, out string declineReason)
        {
            clientId = 0;
            declineReason = null;
            if (!IsListening || !IsServer)
            {
                declineReason = NoServerReason;
                return false;
            }
            clientId = _nextClientId++;
            ConnectionApprovalResponse response = RunApproval(clientId, connectionData);
            if (!response.Approved)
            {
                declineReason = response.Reason ?? string.Empty;
                return false;
            }
            AddClient(clientId, response);
            return true;
        }

        // Server only: the client leaves. Its player object and the objects it owns are despawned and destroyed, except those
        // marked DontDestroyWithOwner, which go back to the server; then OnClientDisconnectCallback is raised.
        public void DisconnectClient(ulong clientId)
        {
            if (!IsListening || !IsServer)
            {
                throw new InvalidOperationException("Only the server can disconnect clients");
            }
            if (clientId == ServerClientId)
            {
                Debug.LogWarning("NetworkManager: the server's own client cannot be disconnected, call Shutdown instead");
                return;
            }
            if (!_connectedClients.ContainsKey(clientId))
            {
                return;
            }
            foreach (NetworkObject networkObject in SpawnManager.SpawnedObjects.Values.ToArray())
            {
                networkObject.RemoveObserver(clientId);
                if (networkObject.OwnerClientId != clientId || !networkObject.IsSpawned)
                {
                    continue;
                }
                if (networkObject.IsPlayerObject || !networkObject.DontDestroyWithOwner)
                {
                    networkObject.Despawn(true);
                }
                else
                {
                    networkObject.RemoveOwnership();
                }
            }
            _connectedClients.Remove(clientId);
            _connectedClientsIds.Remove(clientId);
            OnClientDisconnectCallback?.Invoke(clientId);
        }

        // Ends the session: every spawned object is despawned, those spawned at run time are destroyed.
        public void Shutdown(bool discardMessageQueue = false)
        {
            // Everything is done within this call and discardMessageQueue is ignored. Netcode only
            // flags the shutdown here and finishes it on a later update. Here ShutdownInProgress
            // is true only inside this call, and IsListening is already false on return.
            if (!IsListening)
            {
                return;
            }
            ShutdownInProgress = true;
            bool wasClient = IsClient;
            bool wasHost = IsHost;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            _clientConnecting = false;
            foreach (NetworkObject networkObject in SpawnManager.SpawnedObjects.Values.ToArray())
            {
                networkObject.DespawnInternal();
                if (!networkObject.IsSceneObject && networkObject != null)
                {
                    Destroy(networkObject.gameObject);
                }
            }
            _connectedClients.Clear();
            _connectedClientsIds.Clear();
            IsServer = false;
            IsClient = false;
            IsListening = false;
            ShutdownInProgress = false;
            if (wasClient)
            {
                OnClientStopped?.Invoke(wasHost);
            }
        }

        private bool BeginSession()
        {
            if (IsListening)
            {
                Debug.LogWarning("NetworkManager: a session is already running");
                return false;
            }
            SpawnManager = new NetworkSpawnManager();
            _connectedClients.Clear();
            _connectedClientsIds.Clear();
            _nextClientId = 1;
            DisconnectReason = string.Empty;
            LocalClientId = ServerClientId;
            _startTime = Time.time;
            return true;
        }

        private ConnectionApprovalResponse RunApproval(ulong clientId, byte[] connectionData)
        {
            if (!NetworkConfig.ConnectionApproval)
            {
                return new ConnectionApprovalResponse { Approved = true, CreatePlayerObject = NetworkConfig.PlayerPrefab != null };
            }
            if (ConnectionApprovalCallback == null)
            {
                Debug.LogWarning("NetworkManager: ConnectionApproval is on but no ConnectionApprovalCallback is set, the client is approved");
                return new ConnectionApprovalResponse { Approved = true, CreatePlayerObject = NetworkConfig.PlayerPrefab != null };
            }
            ConnectionApprovalResponse response = new ConnectionApprovalResponse();
            ConnectionApprovalCallback(new ConnectionApprovalRequest
            {
                Payload = connectionData ?? new byte[0],
                ClientNetworkId = clientId
            }, response);
            // Netcode waits while Pending is true and acts on the response once the callback
            // clears it. This stub reads the response at once, so an answer given later is lost,
            // and Approved as it stands now decides the outcome.
            if (response.Pending)
            {
                Debug.LogWarning("NetworkManager: a pending approval is not awaited here, the answer is taken as it stands");
            }
            return response;
        }

        private void AddClient(ulong clientId, ConnectionApprovalResponse response)
        {
            _connectedClients[clientId] = new NetworkClient { ClientId = clientId };
            _connectedClientsIds.Add(clientId);
            foreach (NetworkObject networkObject in SpawnManager.SpawnedObjects.Values)
            {
                networkObject.AddObserver(clientId);
            }
            if (!response.CreatePlayerObject)
            {
                return;
            }
            if (NetworkConfig.PlayerPrefab == null)
            {
                Debug.LogWarning("NetworkManager: no PlayerPrefab is set, no player object is created");
                return;
            }
            GameObject player = Instantiate(NetworkConfig.PlayerPrefab);
            NetworkObject playerNetworkObject = player.GetComponent<NetworkObject>();
            if (playerNetworkObject == null)
            {
                Debug.LogError("NetworkManager: the PlayerPrefab has no NetworkObject");
                return;
            }
            playerNetworkObject.SpawnAsPlayerObject(clientId);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (!IsListening || !IsServer)
            {
                return;
            }
            List<NetworkObject> sceneObjects = new List<NetworkObject>();
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                sceneObjects.AddRange(root.GetComponentsInChildren<NetworkObject>());
            }
            SpawnSceneObjects(sceneObjects);
        }

        // In-scene NetworkObjects (active, in a loaded scene, not spawned yet) are spawned as server-owned scene objects.
        private void SpawnSceneObjects(IEnumerable<NetworkObject> networkObjects)
        {
            foreach (NetworkObject networkObject in networkObjects)
            {
                if (networkObject == null || networkObject.IsSpawned || !networkObject.gameObject.scene.isLoaded)
                {
                    continue;
                }
                try
                {
                    networkObject.SpawnInternal(ServerClientId, false, true, true);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        public struct ConnectionApprovalRequest
        {
            public byte[] Payload;

            public ulong ClientNetworkId;
        }

        public class ConnectionApprovalResponse
        {
            public bool Approved;

            public bool CreatePlayerObject;

            public string Reason;

            public bool Pending;
        }
    }
}
