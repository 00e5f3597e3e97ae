/*
 * Tracks the player controllers present on this machine, which of them is local, and the callbacks
 * other code registers for player start and stop. Controllers enter and leave through
 * AddPlayerController and RemovePlayerController, which fire those callbacks and keep the local
 * index pointing at the same controller as the list shifts. It also merges live and saved players
 * into an id-to-name map. On the server, each frame it hides or shows player objects to clients
 * depending on how far apart the players are.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class PlayersManager : MonoBehaviour
    {
        /// <summary>
        /// Base hide distance; the effective distance ranges from this value up to twice it,
        /// depending on player count.
        /// </summary>
        [SerializeField]
        float _playerNetworkHideDistance = 100f;

        List<PlayerMainController> _playersControllers = new List<PlayerMainController>();
        /// <summary>
        /// Index of the local controller in _playersControllers, or -1 when there is none.
        /// </summary>
        int _localIndex = -1;
        /// <summary>
        /// Reused by GetAllTimeListOfPlayers and cleared on every call.
        /// </summary>
        readonly Dictionary<ulong, string> _allTimePlayers = new Dictionary<ulong, string>();
        private System.Action _onLocalPlayerStarted;
        private System.Action<PlayerMainController> _onPlayerStarted;
        private System.Action<PlayerMainController> _onPlayerStopped;

        public List<PlayerMainController> playersControllers => _playersControllers;

        public PlayerMainController GetActivePlayerController()
        {
            if (_localIndex <= -1)
                return null;
            return _playersControllers[_localIndex];
        }

        public PlayerMainController GetOwnedPlayerController(ulong clientId)
        {
            foreach (var player in _playersControllers)
            {
                if(player != null && player.GetComponent<Unity.Netcode.NetworkObject>().OwnerClientId == clientId)
                    return player;
            }
            return null;
        }

        /// <summary>
        /// Runs the action at once if the local player has already started. Otherwise it waits for
        /// the next local start and fires only once, since the delegate is cleared after invoking.
        /// </summary>
        public void RegisterToLocalPlayerStarted(System.Action action)
        {
            if(_localIndex > -1)
            {
                action.Invoke();
                return;
            }
            _onLocalPlayerStarted += action;
        }

        /// <summary>
        /// Replays the action for every controller already added before subscribing it, so late
        /// subscribers see the same players as early ones.
        /// </summary>
        public void RegisterToPlayerStarted(System.Action<PlayerMainController> action)
        {
            foreach(var controller in _playersControllers)
            {
                action.Invoke(controller);
            }

            _onPlayerStarted += action;
        }

        public void RegisterToPlayerStopped(System.Action<PlayerMainController> action)
        {
            _onPlayerStopped += action;
        }

        public void AddPlayerController(PlayerMainController controller, bool local)
        {
            _playersControllers.Add(controller);
            // Start callbacks run before _localIndex is set, so during them
            // GetActivePlayerController still returns the previous value.
            _onPlayerStarted?.Invoke(controller);
            if(local)
            {
                Managers.UpdateManagers(true);
                _localIndex = _playersControllers.Count - 1;
                _onLocalPlayerStarted?.Invoke();
                // Local-start callbacks are one-shot.
                _onLocalPlayerStarted = null;
            }
        }

        public void RemovePlayerController(PlayerMainController controller)
        {
            if(_playersControllers.Contains(controller))
            {
                // Stop callbacks run while the controller is still in the list.
                _onPlayerStopped?.Invoke(controller);
                var index = _playersControllers.IndexOf(controller);
                // Keeps _localIndex on the same controller after removal. For example, with the
                // local player at 2: removing index 0 gives 1, removing index 2 clears it to -1,
                // and removing index 3 leaves it at 2.
                if(index == _localIndex)
                {
                    _localIndex = -1;
                }
                else if(index < _localIndex)
                {
                    _localIndex--;
                }
                _playersControllers.RemoveAt(index);
            }
        }

        /// <summary>
        /// Returns the shared dictionary, so a later call rewrites what earlier callers hold. It
        /// stays empty when no saved player data is loaded, even with players connected. Otherwise
        /// live names go in first and win over saved names for the same id.
        /// </summary>
        public Dictionary<ulong, string> GetAllTimeListOfPlayers()
        {
            _allTimePlayers.Clear();
            var dataHandler = Managers.GetManager<SavedDataHandler>();
            if(dataHandler == null || dataHandler.GetLastLoadedPlayerData() == null)
            {
                return _allTimePlayers;
            }

            foreach(var player in playersControllers)
            {
                if(!_allTimePlayers.ContainsKey(player.id))
                {
                    _allTimePlayers.Add(player.id, player.playerName);
                }
            }

            foreach(var player in dataHandler.GetLastLoadedPlayerData())
            {
                if(!_allTimePlayers.ContainsKey(player.id))
                {
                    _allTimePlayers.Add(player.id, player.name);
                }
            }
            return _allTimePlayers;
        }

        // Update is called once per frame
        void Update()
        {
            // Runs on the server only, and only with at least two controllers, since visibility is
            // decided per pair.
            if (Unity.Netcode.NetworkManager.Singleton != null && Unity.Netcode.NetworkManager.Singleton.IsServer
                && _playersControllers.Count > 1)
            {
                var playerController = GetActivePlayerController();
                // Fewer players allow a longer range. With a base of 100, 2 players give lerp(100,
                // 200, 0.8) = 180, 5 players give 150, and 10 or more give 100.
                float distance = math.lerp(_playerNetworkHideDistance, _playerNetworkHideDistance * 2f, 1f - math.min(_playersControllers.Count / 10f, 1f));
                for (int i = 0; i < _playersControllers.Count; ++i)
                {
                    var current = _playersControllers[i];
                    if (current != null && current.IsSpawned)
                    {
                        var currentNetwork = current.GetComponent<Unity.Netcode.NetworkObject>();
                        Vector3 pos = current.transform.position;
                        // Starting j after i visits each unordered pair once and updates
                        // visibility in both directions.
                        for (int j = i + 1; j < _playersControllers.Count; ++j)
                        {
                            var other = _playersControllers[j];
                            if(other != null)
                            {
                                var otherNetwork = other.GetComponent<Unity.Netcode.NetworkObject>();
                                // Compares squared distances to avoid a square root.
                                if (math.distancesq(pos, other.transform.position) > distance * distance)
                                {
                                    // When the server has a local controller, its owner never gets
                                    // hide or show calls, so the server's own client keeps seeing
                                    // every player object.
                                    if (currentNetwork.IsNetworkVisibleTo(otherNetwork.OwnerClientId) && other != playerController)
                                    {
                                        currentNetwork.NetworkHide(otherNetwork.OwnerClientId);
                                    }
                                    if (otherNetwork.IsNetworkVisibleTo(currentNetwork.OwnerClientId) && current != playerController)
                                    {
                                        otherNetwork.NetworkHide(currentNetwork.OwnerClientId);
                                    }
                                }
                                else
                                {
                                    // Within range, each object is shown again to the other
                                    // player's owner if it had been hidden.
                                    if (!currentNetwork.IsNetworkVisibleTo(otherNetwork.OwnerClientId) && other != playerController)
                                    {
                                        currentNetwork.NetworkShow(otherNetwork.OwnerClientId);
                                    }
                                    if (!otherNetwork.IsNetworkVisibleTo(currentNetwork.OwnerClientId) && current != playerController)
                                    {
                                        otherNetwork.NetworkShow(currentNetwork.OwnerClientId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
