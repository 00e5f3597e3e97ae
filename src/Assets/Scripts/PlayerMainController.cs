/*
 * Controls one networked player object. It caches the sibling player components and hands them out
 * through getters. On remote copies it removes local-only parts, and it drives the join handshake.
 * The owning client polls until inventories, world units and groups exist, then sends its id and
 * name to the server. The server then either matches a saved player state or creates fresh
 * inventory and equipment, and JoinWorld binds them, registers the controller, sets the gauges and
 * sends InitPlayerClientRpc to the joining client only. That RPC places the player, starts herb
 * and larvae placement, applies the options and enables the CharacterController; on despawn the
 * server saves the player's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.Rendering;

namespace SpaceCraft
{
    public class PlayerMainController : NetworkBehaviour 
    {
        /// <summary>
        /// Destroyed on remote copies in OnNetworkSpawn; the local player keeps them.
        /// </summary>
        public List<GameObject> _GOToRemoveOnProxy;
        /// <summary>
        /// Components destroyed on remote copies in OnNetworkSpawn.
        /// </summary>
        public List<Behaviour> _ComponentsToRemoveOnProxy;
        /// <summary>
        /// Activated on remote copies in OnNetworkSpawn and deactivated again by HidePlayerModel.
        /// </summary>
        public List<GameObject> _GOToActivateOnProxy;
        /// <summary>
        /// Multiplies the CharacterController radius on remote copies, e.g. a radius of 0.4 becomes
        /// 0.2 with the default 0.5.
        /// </summary>
        public float _remotePlayerCollisionRadiusFactor = 0.5f;

        public TMP_Text _name;
        public TMP_Text _nameMap;

        private PlayerAnimations _playerAnimations;
        private PlayerAimController _playerAimController;
        private PlayerMultitool _playerMultitool;
        private MultiToolLight _playerMultitoolLight;
        private PlayerBuilder _playerBuilder;
        private PlayerEquipment _playerEquipment;
        private PlayerGaugesHandler _playerGaugesHandler;
        private PlayerBackpack _playerBackpack;
        private PlayerCanAct _playerCanAct;
        private PlayerAudio _playerAudio;
        private PlayerStatus _playerStatus;
        private PlayerLookable _playerLookable;
        private PlayerMovable _playerMovable;
        private PlayerParticles _playerParticles;
        private PlayerCameraShake _playerCameraShake;
        private PlayerVegetationAround _playerVegetationAround;
        private PlayerView _playerView;
        private PlayerDirectEnvironment _playerDirectEnvironment;
        private PlayerInputDispatcher _playerInputDispatcher;
        private PlayerPerformances _playerPerformances;
        private PlayerLarvaeAround _playerLarvaeAround;
        private PlayerEffects _playerEffects;
        private PlayerShareState _playerShareState;
        private PlayerUpdateVisualEquipment _playerUpdateVisualEquipment;
        private PlayerThirdPersonView _playerThirdPersonView;

        /// <summary>
        /// The Steam id when Steam is initialized, otherwise the owner client id; the owner sets it
        /// in OnNetworkSpawn and the server copies it in PlayerReadyServerRpc.
        /// </summary>
        public ulong id { get; set; }
        public string playerName { get; set; }

        /// <summary>
        /// Groups and counts added to a freshly created player's inventory, only when another
        /// player controller is already active on the server.
        /// </summary>
        public SerializedDictionary<GroupData, int> _joiningPlayersInventory; 

        // Percentages by which the quality level lowers (Moins: raises) these effects, see Performances
        public enum PlayerEffectsType { Particle = 50, ReflectionProbeUpdateMoins = 50 }

        /// <summary>
        /// Each getter returns the reference cached in Awake, which is null when the component is
        /// missing; parts destroyed on remote copies leave destroyed references behind.
        /// </summary>
        public PlayerAnimations GetAnimations() { return _playerAnimations; }
        public PlayerAimController GetAimController() { return _playerAimController; }
        public PlayerMultitool GetMultitool() { return _playerMultitool; }
        public MultiToolLight GetRemoteMultitoolLight() { return _playerMultitoolLight; }
        public PlayerBuilder GetPlayerBuilder() { return _playerBuilder; }
        public PlayerEquipment GetPlayerEquipment() { return _playerEquipment; }
        public PlayerGaugesHandler GetGaugesHandler() { return _playerGaugesHandler; }
        public PlayerBackpack GetPlayerBackpack() { return _playerBackpack; }
        public PlayerCanAct GetPlayerCanAct() { return _playerCanAct; }
        public PlayerAudio GetPlayerAudio() { return _playerAudio; }
        public PlayerStatus GetPlayerStatus() { return _playerStatus; }
        public PlayerLookable GetPlayerLookable() { return _playerLookable; }
        public PlayerMovable GetPlayerMovable() { return _playerMovable; }
        public PlayerParticles GetPlayerParticles() { return _playerParticles; }
        public PlayerCameraShake GetPlayerCameraShake() { return _playerCameraShake; }
        public PlayerGaugesHandler GetPlayerGaugesHandler() { return _playerGaugesHandler; }
        public PlayerVegetationAround GetPlayerVegetationAround() { return _playerVegetationAround; }
        public PlayerView GetPlayerView() { return _playerView; }
        public PlayerDirectEnvironment GetPlayerDirectEnvironment() { return _playerDirectEnvironment; }
        public PlayerInputDispatcher GetPlayerInputDispatcher() { return _playerInputDispatcher; }
        public PlayerPerformances GetPlayerPerformances() { return _playerPerformances; }
        public PlayerLarvaeAround GetPlayerLarvaeAround() { return _playerLarvaeAround; }
        public PlayerEffects GetPlayerEffects() { return _playerEffects; }
        public PlayerShareState GetPlayerShareState() { return _playerShareState; }
        public PlayerUpdateVisualEquipment GetPlayerUpdateVisualEquipment() { return _playerUpdateVisualEquipment; }
        public PlayerThirdPersonView GetPlayerThirdPersonView() { return _playerThirdPersonView; }

        /// <summary>
        /// Caches every sibling component once, so the getters and the other methods never search
        /// again.
        /// </summary>
        void Awake()
        {
            _playerAnimations = GetComponent<PlayerAnimations>();
            _playerAimController = GetComponent<PlayerAimController>();
            _playerMultitool = GetComponent<PlayerMultitool>();
            _playerBuilder = GetComponent<PlayerBuilder>();
            _playerEquipment = GetComponent<PlayerEquipment>();
            _playerGaugesHandler = GetComponent<PlayerGaugesHandler>();
            _playerBackpack = GetComponent<PlayerBackpack>();
            _playerCanAct = GetComponent<PlayerCanAct>();
            _playerAudio = GetComponent<PlayerAudio>();
            _playerStatus = GetComponent<PlayerStatus>();
            _playerLookable = GetComponent<PlayerLookable>();
            _playerMovable = GetComponent<PlayerMovable>();
            _playerParticles = GetComponent<PlayerParticles>();
            _playerCameraShake = GetComponent<PlayerCameraShake>();
            _playerVegetationAround = GetComponent<PlayerVegetationAround>();
            _playerView = GetComponent<PlayerView>();
            _playerDirectEnvironment = GetComponent<PlayerDirectEnvironment>();
            _playerInputDispatcher = GetComponent<PlayerInputDispatcher>();
            _playerPerformances = GetComponent<PlayerPerformances>();
            _playerLarvaeAround = GetComponent<PlayerLarvaeAround>();
            _playerEffects = GetComponent<PlayerEffects>();
            _playerShareState = GetComponent<PlayerShareState>();
            // Searches children, inactive ones included, and keeps the last match; Last() throws
            // if there is none.
            _playerMultitoolLight = GetComponentsInChildren<MultiToolLight>(true).Last();
            _playerUpdateVisualEquipment = GetComponent<PlayerUpdateVisualEquipment>();
            _playerThirdPersonView = GetComponent<PlayerThirdPersonView>();
        }

        /// <summary>
        /// Updates the stored name, the overhead label and the map label together.
        /// </summary>
        public void SetName(string name)
        {
            playerName = name;
            _name.text = name;
            _nameMap.text = name;
        }

        /// <summary>
        /// Only the overhead label is toggled; the map label stays as it is.
        /// </summary>
        public void SetNameVisibility(bool visible)
        {
            _name.gameObject.SetActive(visible);
        }

        #region InitPlayerAfterInventory

        // We need to send the inventory and equipment IDs because we need them to be sure they're properly sent and associated with the right player (otherwise we could just rely on the respective player owners)
        [ClientRpc] private void InitPlayerClientRpc( int inventoryId, int equipmentId, Vector3 position, Quaternion rotation, ClientRpcParams clientRpcParams = default)
        {
            // The server already bound these inventories in JoinWorld, so only a non-host client
            // fetches them here. Every receiver then places the player with the rotation reduced
            // to its yaw.
            if (!IsServer)
            {
                // Callback-based lookups: the backpack and the equipment are bound whenever each
                // inventory arrives, and the placement below does not wait for them.
                InventoriesHandler.Instance.GetInventoryById(inventoryId, inventory =>
                {
                    GetPlayerBackpack().SetInventory(inventory);
                    InventoriesHandler.Instance.BeginInventoryWatch(inventory);
                });

                InventoriesHandler.Instance.GetInventoryById(equipmentId, inventory =>
                {
                    GetPlayerEquipment().SetInventory(inventory);
                    GetPlayerEquipment().InitEquipment();
                    InventoriesHandler.Instance.BeginInventoryWatch(inventory);
                });

                // Add the new player to the player manager
                Managers.GetManager<PlayersManager>().AddPlayerController(this, IsOwner);
            }

            // Set starting position
            SetPlayerPlacement(position, Quaternion.LookRotation(Quaternion.Euler(0.0f, rotation.eulerAngles.y, 0.0f) * Vector3.forward, Vector3.up), true);

            // Set up herb and larvae around spawn
            GetPlayerVegetationAround().StartHerbsPlacement();
            // Herbs and larvae are placed after the player has been moved to the spawn, so they
            // form around the new position.
            GetPlayerLarvaeAround().StartLarvaePlacement();

            // Apply global option for player
            GameOptionsUtility.GameOptions.Apply();

            // Enable player collider after init
            GetComponent<CharacterController>().enabled = true;
        }

        /// <summary>
        /// Runs on the server and picks, in order, a saved state matching this player, the saved
        /// host entry for the host, or a new player.
        /// </summary>
        [ServerRpc]
        private void PlayerReadyServerRpc(ulong id, string playerName, ServerRpcParams serverRpcParams = default)
        {
            // The sender's client id appears only in this log; matching below uses the sent id and
            // name.
            Debug.Log($"PlayerMainController: Player joined with id={id}, name={playerName} and clientId={serverRpcParams.Receive.SenderClientId}");
            this.id = id;
            this.playerName = playerName;

            // Handle restore for existing player (when server woke up from an existing game save)
            List<JsonablePlayerState> lastLoadedPlayersState = Managers.GetManager<SavedDataHandler>().GetLastLoadedPlayerData();
            bool isSteamManagerInited = SteamManager.Initialized;
            foreach (JsonablePlayerState playerState in lastLoadedPlayersState)
            {
                // With Steam, an entry matches by Steam id, or an entry with id 0 matches when
                // this instance is the host. Without Steam it matches by name, or by id 0 on both
                // sides, e.g. owner client 0 renamed to "Bob" still claims the saved entry with id
                // 0.
                if ((isSteamManagerInited && (playerState.id == id || NetworkManager.IsHost &&playerState.id == 0)) ||
                    (!isSteamManagerInited && (playerState.name == playerName || id == 0 && playerState.id == 0)))
                {
                    // Without Steam the saved name replaces the sent one; this only differs when
                    // the match came from the id 0 rule.
                    if (isSteamManagerInited == false)
                        this.playerName = playerState.name;

                    JoinWorld(playerState.inventoryId, playerState.equipmentId, playerState.GetPlayerPosition(), playerState.GetPlayerRotation(),
                        playerState.playerGaugeOxygen, playerState.playerGaugeThirst, playerState.playerGaugeHealth, serverRpcParams);

                    // The entry leaves the loaded list so no later join from it can claim it; the
                    // immediate return stops the foreach before the changed list would make it
                    // throw.
                    lastLoadedPlayersState.Remove(playerState);
                    return;
                }
            }

            // Special case for server-saved data on local play, get the player1 entry if we can't find a proper one (in case the player changed his name)
            if (serverRpcParams.Receive.SenderClientId == 0)
            {
                // Sender client 0 is the host. The loop takes the first entry flagged as host, or
                // any entry when exactly one is left.
                foreach (JsonablePlayerState playerState in lastLoadedPlayersState)
                {
                    // With one remaining entry whose host flag is false, Count == 1 still makes it
                    // match.
                    if (playerState.host || lastLoadedPlayersState.Count == 1)
                    {
                        Debug.Log("Retrieving last host data!");
                        JoinWorld(playerState.inventoryId, playerState.equipmentId, playerState.GetPlayerPosition(), playerState.GetPlayerRotation(),
                            playerState.playerGaugeOxygen, playerState.playerGaugeThirst, playerState.playerGaugeHealth, serverRpcParams);

                        lastLoadedPlayersState.Remove(playerState);
                        return;
                    }
                }
            }

            // We're creating the player from scratch
            Vector3 startingPosition = Vector3.zero;
            // A new player defaults to the origin with no rotation unless one of the branches
            // below changes that.
            Quaternion startingRotation = Quaternion.identity;

            // If a player is already in game, we use their position for the new player
            if (Managers.GetManager<PlayersManager>().GetActivePlayerController() != null)
            {
                // Spawns next to the active player at their respawn position; the rotation stays
                // identity.
                startingPosition = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerStatus().GetRespawnPosition();
            }
            // Otherwise, we retrieve the last starting pod position for the planet we're landed at
            else
            {
                // Get POD data for current planet
                WorldObject startingPod = WorldObjectsHandler.Instance.GetFirstWorldObjectOfGroup(GroupsHandler.GetStartingPodGroup(Managers.GetManager<SavedDataHandler>().GetSavedDataJsonableGameState().planetId));
                // Without a starting pod the method returns early, so the joining client never
                // gets InitPlayerClientRpc and is never placed or given a collider.
                if (startingPod == null)
                {
                    Debug.LogError("Can't retrieve starting POD position for player creation process!");
                    return;
                }

                startingPosition = startingPod.GetPosition();
                // Only the pod's yaw is kept, so the player starts upright.
                startingRotation = Quaternion.Euler(0.0f, startingPod.GetRotation().eulerAngles.y, 0.0f);
            }

            // The callbacks are chained: inventory first, then equipment inside its callback, then
            // JoinWorld once both ids exist. The starting position and rotation are captured from
            // the enclosing method.
            void OnPlayerInventoryInited(Inventory inventory)
            {
                void OnPlayerEquipmentInited(Inventory equipment)
                {
                    // Add items from the player manager
                    if (Managers.GetManager<PlayersManager>().GetActivePlayerController() != null)
                    {
                        // Each group is looked up again by id and added Value times, e.g. an entry
                        // with count 3 adds three items one by one.
                        foreach (KeyValuePair<GroupData, int> pair in _joiningPlayersInventory)
                        {
                            for (int i = 0; i < pair.Value; i++) 
                                InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId(pair.Key.id), inventory, null);
                        }
                    }

                    // A new player starts with every gauge at 100.
                    JoinWorld(inventory.GetId(), equipment.GetId(), startingPosition, startingRotation, 100, 100, 100, serverRpcParams);
                }

                // Init player equipment
                InventoriesHandler.Instance.CreateNewInventory(GameConfig.startPlayerEquipmentSize, 0, 0, null, null, OnPlayerEquipmentInited);
            }

            // Init player inventory
            InventoriesHandler.Instance.CreateNewInventory(GameConfig.startPlayerInventorySize, 0, 0, null, null, OnPlayerInventoryInited);
        }
        #endregion
        
        /// <summary>
        /// The owner reads its identity and starts the ready handshake. A remote copy strips its
        /// local-only parts and gets a reduced collider at once.
        /// </summary>
        public override void OnNetworkSpawn()
        {
            if (IsOwner)
            {
                // Remove the camera we're using when starting the game
                Managers.GetManager<PlanetLoader>().DestroyTmpCamera();

                Debug.Log($"PlayerMainController: Local player spawned!");
                // Renames the GameObject, which only shows up in the hierarchy and in logs.
                name = $"Player {NetworkObject.OwnerClientId} (local player)";

                // Get player name and id depending on network config
                if (SteamManager.Initialized)
                {
                    // The Steam id is cast to ulong so it fits the id property used in the
                    // saved-state match.
                    id = (ulong) SteamUser.GetSteamID();
                    playerName = SteamFriends.GetPersonaName();
                }
                else
                {
                    id = NetworkObject.OwnerClientId;
                    playerName = Managers.GetManager<SavedDataHandler>().localPlayerName;
                    // With no local name, owner client 2 is named "Convict-3".
                    if (String.IsNullOrEmpty(playerName) ) playerName = $"Convict-{NetworkObject.OwnerClientId + 1}";
                }

                // Returning here skips the collider setup below; the local player's
                // CharacterController is enabled later by InitPlayerClientRpc.
                StartCoroutine(WaitForInventorySpawn());
                return;
            }
            else
            {
                name = $"Player {NetworkObject.OwnerClientId} (remote player)";

                // Remove local only component/GO from the player prefab
                foreach (Behaviour go in _ComponentsToRemoveOnProxy)
                {
                    // DestroyImmediate removes them inside this callback instead of at the end of
                    // the frame, before anything else touches the remote copy.
                    DestroyImmediate(go);
                }
                foreach (GameObject go in _GOToRemoveOnProxy)
                {
                    DestroyImmediate(go);
                }
                foreach (GameObject go in _GOToActivateOnProxy)
                {
                    go.SetActive(true);
                }

                // On the host, JoinWorld registers players, so only non-host clients register
                // remote copies here.
                if (IsServer == false)
                {
                    // Add the new player to the player manager
                    Managers.GetManager<PlayersManager>().AddPlayerController(this, false);
                }
            }

            GetComponent<CharacterController>().enabled = true;
            // Applied once per spawn and only to remote copies; the local player's radius is left
            // as it is.
            GetComponent<CharacterController>().radius *= _remotePlayerCollisionRadiusFactor; // Bandaid for offset between networkTransform and character controller
        }

        /// <summary>
        /// Runs for every despawning copy. Remote ones leave the manager, and on the server the
        /// state is saved and a leave message sent.
        /// </summary>
        public override void OnNetworkDespawn()
        {
            if (IsOwner == false)
            {
                // Removing from the manager before calling base is important because it uses objects references that exists only on base.OnNetworkSpawn
                if (Managers.GetManager<PlayersManager>() != null) Managers.GetManager<PlayersManager>().RemovePlayerController(this);
            }

            if (IsServer)
            {
                // The server writes this player's current state into the save data as the object
                // despawns.
                Managers.GetManager<SavedDataHandler>().UpdatePlayerStateData(this);

                if (ChatHandler.Instance != null)
                {
                    ChatHandler.Instance.DispatchServicePlayerLeftMessage(playerName, OwnerClientId);
                }
            }
        }

        /// <summary>
        /// Moves the player and then refreshes everything that depends on position: physics, fall
        /// damage, ground colliders and performancers.
        /// </summary>
        public void SetPlayerPlacement(Vector3 position, Quaternion rotation, bool teleport = false)
        {
            // Stop any ongoing emote
            _playerThirdPersonView.StopEmote();

            if (teleport)
            {
                // Teleport goes through NetworkTransform, so the jump is handled as a teleport by
                // the network transform instead of as a normal move.
                GetComponent<NetworkTransform>().Teleport(position, rotation, transform.localScale);
            }
            else
            {
                // A plain transform set, used for moves that are not teleports.
                transform.SetPositionAndRotation(position, rotation);
            }

            // Force sync transforms
            Physics.SyncTransforms();

            // Apply falldamage protection on TP playing
            if (TryGetComponent(out PlayerFallDamage playerFallDamage))
            {
                // Resets the last ground point so the fall distance is measured from the new place
                // and not the old one.
                playerFallDamage.ResetLastGroundPlace();
            }
            
            // Update ground check on any velocity effectors (prevent floating on lava planets
            _playerDirectEnvironment.VerifyLivableColliders();

            // Force check all performancers check
            Managers.GetManager<PerformancersManager>().ForceCheckAllPerformancers();
        }

        
        /// <summary>
        /// Polls once per frame until inventories, world units and groups are ready, then sends the
        /// ready RPC exactly once.
        /// </summary>
        System.Collections.IEnumerator WaitForInventorySpawn()
        {
            WorldUnitsHandler worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            while (true)
            {
                // Wait for player inventory manager
                if (InventoriesHandler.Instance != null && worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited() 
                                                        && GroupsHandler.GetAllGroups(true) != null)
                {
                    Debug.Log($"PlayerMainController: Notifying the server that client is ready!");
                    PlayerReadyServerRpc(id, playerName);
                    break;
                }
                // Fetched again each frame because the manager may not exist yet when the
                // coroutine starts.
                worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                yield return null;
            }
        }

        /// <summary>
        /// Server-side join: binds the inventories, registers the player, sends the client init,
        /// then sets the gauges and starts their consumption.
        /// </summary>
        private void JoinWorld(int inventoryId, int equipmentId, Vector3 position, Quaternion rotation, float oxygen, float thirst, float health, ServerRpcParams serverRpcParams)
        {
            // Inventory watching starts only when the server also owns this player, which is the
            // host's own player.
            void OnPlayerInventoryInited(Inventory inventory)
            {
                GetPlayerBackpack().SetInventory(inventory);

                // Start inventory watch
                if (IsOwner)
                    InventoriesHandler.Instance.BeginInventoryWatch(inventory);
            }

            void OnPlayerEquipmentInited(Inventory inventory)
            {
                GetPlayerEquipment().SetInventory(inventory);
                GetPlayerEquipment().InitEquipment();
                // Start inventory watch
                if (IsOwner)
                    InventoriesHandler.Instance.BeginInventoryWatch(inventory);
            }

            // Each lookup calls back with its inventory; the steps below run right away and do not
            // wait for them.
            InventoriesHandler.Instance.GetInventoryById(inventoryId, OnPlayerInventoryInited);
            // After the equipment inventory is bound, InitEquipment runs on it.
            InventoriesHandler.Instance.GetInventoryById(equipmentId, OnPlayerEquipmentInited);

            // Add the new player to the player manager
            Managers.GetManager<PlayersManager>().AddPlayerController(this, IsOwner);

            // Start player initialization
            InitPlayerClientRpc(inventoryId, equipmentId, position, rotation, NetworkUtils.GetSenderClientParams(serverRpcParams));

            // Apply oxygen and thirst
            GetPlayerGaugesHandler().SetPlayerOxygenValue(oxygen);
            GetPlayerGaugesHandler().SetPlayerThirstValue(thirst);
            GetPlayerGaugesHandler().SetPlayerHealthValue(health);
            // Consumption starts only after all three values are set, so it works from the
            // restored or starting values.
            GetPlayerGaugesHandler().StartGaugesConsumption();

            // The join message is only sent when a chat handler exists.
            if (ChatHandler.Instance != null)
            {
                ChatHandler.Instance.DispatchServicePlayerJoinedMessage(playerName, OwnerClientId);
            }
                
            Debug.Log($"{nameof(PlayerMainController)}: Player {id} properly joined the game!");
        }

        /// <summary>
        /// Hides the parts shown on remote copies and disables the collider, so the player is
        /// neither seen nor collided with.
        /// </summary>
        public void HidePlayerModel()
        {
            foreach (GameObject go in _GOToActivateOnProxy)
            {
                go.SetActive(false);
            }
            
            // InitPlayerClientRpc and OnNetworkSpawn enable the CharacterController; this method
            // only disables it again.
            GetComponent<CharacterController>().enabled = false;
        }
    }
}
