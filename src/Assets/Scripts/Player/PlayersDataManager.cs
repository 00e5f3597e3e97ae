/*
 * Keeps a network-synchronized list of per-player records (id, name, equipment tiers, skin, light
 * state) and drives the map markers for the other players from it. On spawn it hooks the list's
 * change events to create or destroy markers. On the server it subscribes to the players manager,
 * so a record is added when a player controller starts and removed when it stops. Clients report
 * their own equipment and light changes through server RPCs that find the record by the sender's
 * id. While map updates are enabled, a client polls the server for the other players' positions
 * and moves its markers to match the replies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Serialization;

namespace SpaceCraft
{
    public class PlayersDataManager : NetworkBehaviour
    {
        /// <summary>
        /// Prefab cloned once per remote player; AddMapMarker expects a TMP_Text somewhere under it
        /// and at least one child to rotate.
        /// </summary>
        [SerializeField]
        private GameObject _playerMapMarker;
        /// <summary>
        /// Set when the object spawns on the network, and cleared in OnDestroy only if it still
        /// points at this instance.
        /// </summary>
        public static PlayersDataManager Instance;
        /// <summary>
        /// Local map markers keyed by owner client id. It is not synchronized, so each machine
        /// builds its own from list events and start callbacks.
        /// </summary>
        Dictionary<ulong, GameObject> _mapMarkers = new Dictionary<ulong, GameObject>();

        /// <summary>
        /// Replicated from server to clients; only the server adds, removes or overwrites entries
        /// here.
        /// </summary>
        private NetworkList<PlayerData> _playersData;

        void Awake()
        {
            // Constructed in Awake so the list exists before the object spawns and Netcode starts
            // synchronizing it.
            _playersData = new NetworkList<PlayerData>();
        }

        public override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Linear search by client id; returns null rather than a default record when no entry
        /// matches.
        /// </summary>
        public PlayerData? GetPlayerData(ulong id)
        {
            for (int i = 0; i < _playersData.Count; ++i)
            {
                if (_playersData[i].id == id)
                {
                    return _playersData[i];
                }
            }
            return null;
        }

        public PlayerData GetPlayerDataAtIndex(int index)
        {
            return _playersData[index];
        }

        public int GetPlayerDataCount()
        {
            return _playersData.Count;
        }

        public override void OnNetworkSpawn()
        {
            Instance = this;
            var playersManager = Managers.GetManager<PlayersManager>();
            var controllers = playersManager.playersControllers;
            // Runs for list changes on each peer, so markers follow the additions and removals
            // replicated from the server. Value changes fall through the switch and leave markers
            // untouched.
            _playersData.OnListChanged += (evt) =>
            {
                switch(evt.Type)
                {
                    case NetworkListEvent<PlayerData>.EventType.Add:
                        AddMapMarker(evt.Value);
                        break;
                    case NetworkListEvent<PlayerData>.EventType.Remove:
                    case NetworkListEvent<PlayerData>.EventType.RemoveAt:
                        RemoveMapMarker(evt.Value.id);
                        break;
                }
            };

            // The server builds records from controllers, while clients only read the synchronized
            // records to set up remote controllers.
            if(IsServer)
            {
                // RegisterToPlayerStarted also replays controllers already registered, so players
                // who started before this spawn still get a record.
                playersManager.RegisterToPlayerStarted((controller) =>
                    {
                        PlayerData data = new PlayerData
                        {
                            id = controller.OwnerClientId,
                            name = controller.playerName,
                            backpackTier = (short)controller.GetPlayerEquipment().GetCurrentBackpackTier(),
                            jetpackTier = (short)controller.GetPlayerEquipment().GetCurrentJetpackTier(),
                            skinIndex = (short)controller.GetPlayerEquipment().GetCurrentSkinIndex()
                        };
                        _playersData.Add(data);
                        // Called directly as well as from the Add event; the ContainsKey check in
                        // AddMapMarker keeps the marker from being created twice.
                        AddMapMarker(data);
                    });
                playersManager.RegisterToPlayerStopped((controller) =>
                    {
                        if (NetworkManager.Singleton != null)
                        {
                            for (int i = 0; i < _playersData.Count; ++i)
                            {
                                if (_playersData[i].id == controller.OwnerClientId)
                                {
                                    // Removing the first matching entry raises a RemoveAt event,
                                    // which deletes that player's marker.
                                    _playersData.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                    });
            }
            else
            {
                // Applies the replicated record to a remote controller as it starts: name, light,
                // visible equipment and a map marker. If no record with that id has arrived yet,
                // nothing is applied here; the marker can still come later from the list's Add
                // event.
                playersManager.RegisterToPlayerStarted((controller) => 
                {
                    foreach(var playerData in _playersData)
                    {
                        if(playerData.id == controller.OwnerClientId)
                        {
                            controller.SetName(playerData.name.ToString());
                            controller.GetRemoteMultitoolLight().SetLightStatus(playerData.lightActivated, playerData.lightTier);
                            controller.GetPlayerUpdateVisualEquipment().UpdateEquipements(playerData.backpackTier, playerData.jetpackTier, playerData.skinIndex);
                            AddMapMarker(playerData);
                            break;
                        }
                    }
                });
            }
        }
        
        private void AddMapMarker(PlayerData data)
        {
            // No marker is made for the local player itself, and none for an id that already has
            // one.
            if (NetworkManager.Singleton.LocalClientId != data.id && !_mapMarkers.ContainsKey(data.id))
            {
                GameObject marker = GameObject.Instantiate(_playerMapMarker, transform);
                marker.GetComponentInChildren<TMPro.TMP_Text>().text = data.name.ToString();
                marker.transform.GetChild(0).transform.localRotation = Quaternion.Euler(90, 0, -90);
                _mapMarkers[data.id] = marker;
            }
        }

        private void RemoveMapMarker(ulong id)
        {
            // Removes the dictionary entry even when the marker object was already destroyed, so a
            // later AddMapMarker for that id can build a fresh one.
            if (_mapMarkers.TryGetValue(id, out GameObject marker))
            {
                _mapMarkers.Remove(id);
                if (marker != null)
                {
                    Destroy(marker);
                }
            }
        }

        public void SetLightStatus(bool activated, int tier)
        {
            // The tier is narrowed to short for the RPC, matching how the record stores tiers.
            SetLightStatusServerRpc(activated, (short)tier);
        }

        /// <summary>
        /// Ownership is not required, so any client may call this. The record is chosen by the
        /// sender's client id, so a caller only changes its own entry.
        /// </summary>
        [ServerRpc(RequireOwnership =false)]
        private void SetLightStatusServerRpc(bool activated, short tier, ServerRpcParams serverRpcParams = default)
        {
            for (int i = 0; i < _playersData.Count; ++i)
            {
                var data = _playersData[i];
                if (data.id == serverRpcParams.Receive.SenderClientId)
                {
                    data.lightActivated = activated;
                    data.lightTier = tier;
                    // PlayerData is copied out by value, so it must be written back for the change
                    // to reach the list and replicate.
                    _playersData[i] = data;
                    break;
                }
            }
        }

        public void SetBackpackStatus(bool activated, int tier)
        {
            SetBackpackStatusServerRpc(activated, (short)tier);
        }

        [ServerRpc(RequireOwnership =false)]
        private void SetBackpackStatusServerRpc(bool activated, short tier, ServerRpcParams serverRpcParams = default)
        {
            for (int i = 0; i < _playersData.Count; ++i)
            {
                var data = _playersData[i];
                if (data.id == serverRpcParams.Receive.SenderClientId)
                {
                    // Turning the backpack off stores tier 0; for example (false, 3) saves 0,
                    // while (true, 3) saves 3.
                    data.backpackTier = activated ? tier : (short)0;
                    _playersData[i] = data;
                    break;
                }
            }
        }

        public void SetJetpackStatus(bool activated, int tier)
        {
            SetJetpackStatusServerRpc(activated, (short)tier);
        }

        [ServerRpc(RequireOwnership =false)]
        private void SetJetpackStatusServerRpc(bool activated, short tier, ServerRpcParams serverRpcParams = default)
        {
            for (int i = 0; i < _playersData.Count; ++i)
            {
                var data = _playersData[i];
                if (data.id == serverRpcParams.Receive.SenderClientId)
                {
                    // Same rule as the backpack: inactive means tier 0.
                    data.jetpackTier = activated ? tier : (short)0;
                    _playersData[i] = data;
                    break;
                }
            }
        }

        public void SetSkinStatus(int index)
        {
            SetSkinStatusServerRpc((short)index);
        }

        [ServerRpc(RequireOwnership =false)]
        private void SetSkinStatusServerRpc(short index, ServerRpcParams serverRpcParams = default)
        {
            for (int i = 0; i < _playersData.Count; ++i)
            {
                var data = _playersData[i];
                if (data.id == serverRpcParams.Receive.SenderClientId)
                {
                    data.skinIndex = index;
                    _playersData[i] = data;
                    break;
                }
            }
        }
        
        public void SetMapPositionUpdateEnabled(bool enabled)
        {
            // Stopping every coroutine on this behaviour first means that enabling twice never
            // leaves two polling loops running.
            StopAllCoroutines();
            if(enabled)
            {
                StartCoroutine(UpdatePlayersPositions());
            }
        }

        IEnumerator UpdatePlayersPositions()
        {
            // One WaitForSeconds is reused across iterations; the loop asks for positions about
            // four times per second until it is stopped.
            WaitForSeconds delay = new WaitForSeconds(0.25f);
            while (true)
            {
                GetPlayersPositionsServerRpc();
                yield return delay;
            }
        }

        [ServerRpc(RequireOwnership =false)]
        void GetPlayersPositionsServerRpc(ServerRpcParams serverRpcParams = default)
        {
            // Collects every other player's position, leaving out the requester, whose own marker
            // is never created.
            var positions = new Dictionary<ulong, Vector3>();

            foreach (var player in Managers.GetManager<PlayersManager>().playersControllers)
            {
                if (player != null && player.OwnerClientId != serverRpcParams.Receive.SenderClientId)
                {
                    Vector3 position = player.transform.position;
                    // Players inside a procedural instance are reported at Vector3.zero, which the
                    // client reads as a signal to hide that marker.
                    positions[player.OwnerClientId] = (ProceduralInstancesHandler.Instance.IsInsideAnInstance(position, true) ? Vector3.zero : position);
                }
            }
            // Nothing is sent when the requester is the only player.
            if (positions.Keys.Count > 0)
            {
                // Keys and Values of the same unmodified dictionary enumerate in matching order,
                // so ids[i] lines up with positions[i].
                UpdateMapMarkerPositionsClientRpc(positions.Keys.ToArray(), positions.Values.ToArray(), NetworkUtils.GetSenderClientParams(serverRpcParams));
            }
        }
        
        [ClientRpc]
        void UpdateMapMarkerPositionsClientRpc(ulong[] ids, Vector3[] positions, ClientRpcParams clientRpcParams = default)
        {
            for (int i = 0; i < ids.Length; ++i)
            {
                // Ids without a marker, such as players whose record has not arrived yet, are
                // skipped.
                if (_mapMarkers.ContainsKey(ids[i]))
                {
                    // A squared length below EPSILON marks the zero sentinel as hidden; for
                    // example (0,0,0) gives 0 and deactivates the marker, while (5,0,0) gives 25
                    // and moves it.
                    if(math.lengthsq(positions[i]) < math.EPSILON)
                    {
                        _mapMarkers[ids[i]].SetActive(false);
                    }
                    else
                    {
                        _mapMarkers[ids[i]].SetActive(true);
                        _mapMarkers[ids[i]].transform.position = positions[i];
                    }
                }
            }
        }
    }
}
