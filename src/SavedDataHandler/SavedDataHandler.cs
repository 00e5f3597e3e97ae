using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A single instance survives scene loads. It holds the loaded player states and the save lock
    /// count.
    /// </summary>
    public class SavedDataHandler : MonoBehaviour
    {
        public string saveFileName;

        private static SavedDataHandler Instance;
        public string localPlayerName { get; set; }
        public string serverJoinAddress { get; set; }
        public ulong hostId { get; set; }
        public int sessionId { get; set; }

        private List<JsonablePlayerState> _playersData;
        private int _saveLockCount;
        private bool _saving;
        private JsonableGameState lastSaveGameSettings;
        private bool lastSaveIsCorrupted;
        private WorldUnit lastSaveTerraformValue;

        private void Awake()
        {
            // Unity's null check means a destroyed instance counts as absent here.
            if (!Instance)
            {
                Instance = this;
                // DontDestroyOnLoad applies only to root objects, so the object is detached from
                // its parent first.
                gameObject.transform.parent = null;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                // Later copies destroy themselves, so a reloaded scene never adds a second
                // handler.
                Destroy(gameObject);
            }
        }

        //Set name of savefile to target
        public void SetSaveFileName(string _saveFileName)
        {
            saveFileName = _saveFileName;
        }

        //Get name of savefile
        public string GetCurrentSaveFileName()
        {
            return saveFileName;
        }

        //Initialize the static data to be kept for the next loading save
        public void InitSavedData()
        {
            // The timer started here is stopped by LoadSavedData as "Instantiate world", so the
            // measurement spans both calls.
            Performances.ExecutionTime(true, "");
            JSONExport.LoadFromJson(saveFileName);
            lastSaveGameSettings = JSONExport.GetGameStateData();
        }

        //Loads data based on the savefile name and save directorys
        public void LoadSavedData()
        {
            //Check if save file name exists and validate files
            if (!string.IsNullOrEmpty(saveFileName))
            {
                // The JSONExport getters take no file name. They read what the last LoadFromJson
                // call loaded, so call InitSavedData for this file first. GetSavedDataInfos and
                // GetSavedDataPlayedIntro(string) call LoadFromJson too.
                GameSettingsHandler gameSettingsHandler = Managers.GetManager<GameSettingsHandler>();
                gameSettingsHandler.InitGameSettings(JSONExport.GetGameStateData(), JSONExport.GetGameStateDataSource());
                gameSettingsHandler.ChangeGenerationForGroups();
                CraftManager.SetTotalCraftedObjects(JSONExport.GetPlayerStatsData().GetCraftedObjectsNumber());
                // World objects load before inventories because inventory conversion receives the
                // world object dictionary.
                LoadWorldObjectsData(JSONExport.GetWorldObjectsData());
                LoadInventoriesData(JSONExport.GetInventoriesData());
                JsonableWorldState worldState = JSONExport.GetWorldStateData();
                Managers.GetManager<WorldUnitsHandler>().CreateAndSetUnits(worldState);
                TokensHandler.Instance.SetTotalTokens(worldState.terraTokens);
                TokensHandler.Instance.SetAllTimeTokensNumber(worldState.allTimeTerraTokens);
                UnlockedGroupsHandler.Instance.SetUnlockedGroups(worldState.GetUnlockedGroups());
                _playersData = JSONExport.GetPlayerStateData();
                // Placement runs after units, tokens and unlocked groups are set, and before
                // messages and instances.
                WorldObjectsHandler.Instance.PlaceAllWorldObjects();
                LoadMessagesData(JSONExport.GetMessagesData());
                LoadStoryEventsData(JSONExport.GetStoryEventsData());
                LoadTerrainLayersData(JSONExport.GetTerrainLayersData());

                if (ProceduralInstancesHandler.Instance.DeserializeInstances(JSONExport.GetProceduralInstancesData())) //has instances
                {
                    // A seed of 0 means no instance was open, which matches the 0 the save writes.
                    // An unknown seed is also ignored.
                    if (worldState.openedInstanceSeed != 0 && ProceduralInstancesHandler.Instance.GetHasInstances(worldState.openedInstanceSeed))//instance open and seed is ok
                    {
                        WorldInstanceData worldInstanceData = Managers.GetManager<WorldInstanceHandler>()
                        .GetWorldInstanceDataViaSeed(worldState.openedInstanceSeed, worldState.openedInstanceTimeLeft, true);
                        Managers.GetManager<WorldInstanceHandler>().SetAndOpenWorldInstanceScene(worldInstanceData);
                    }
                }

                // Unit computation starts only after every other part of the world is restored.
                Managers.GetManager<WorldUnitsHandler>().StartUnitsCompute();
                Performances.ExecutionTime(false, "Instantiate world");
                // Clears any locks taken before or during loading. With an empty file name nothing
                // is loaded and the count is kept.
                _saveLockCount = 0;
            }
        }

        //Get saved playerdata
        public List<JsonablePlayerState> GetLastLoadedPlayerData()
        {
            return _playersData;
        }

        //Loads data based on the savefile name and save directorys
        public void GetSavedDataInfos(string _saveFileName)
        {
            if (JSONExport.LoadFromJson(_saveFileName))
            {
                JsonableWorldState worldState = JSONExport.GetWorldStateData();
                if (Managers.GetManager<WorldUnitsHandler>() != null)
                {
                    // On success the terraformation unit is cached only if a WorldUnitsHandler
                    // exists. Otherwise the previous value stays.
                    Managers.GetManager<WorldUnitsHandler>().CreateUnits(worldState);
                    WorldUnit worldUnit = Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Terraformation);
                    worldUnit.SetCurrentLabelIndex();
                    lastSaveTerraformValue = worldUnit;
                }
                lastSaveIsCorrupted = false;
                lastSaveGameSettings = JSONExport.GetGameStateData();
            }
            else
            {
                // On failure the mode comes from a default JsonableGameState, and the terraform
                // unit keeps the value from an earlier call.
                lastSaveIsCorrupted = true;
                lastSaveGameSettings = new JsonableGameState();
            }
        }

        //Get last save was corrupted
        public bool GetSavedDataInfosCorrupted()
        {
            return lastSaveIsCorrupted;
        }

        //Get last save mode
        public DataConfig.GameSettingMode GetSavedDataInfosMode()
        {
            return lastSaveGameSettings.GetGameMode();
        }

        //Get last save terraform value
        public WorldUnit GetSavedDataTerraformUnit()
        {
            return lastSaveTerraformValue;
        }

        //Get last save jsonable GameState
        public JsonableGameState GetSavedDataJsonableGameState()
        {
            return lastSaveGameSettings;
        }

        //Get value if the savefile had played the intro
        public bool GetSavedDataPlayedIntro(string _saveFileName)
        {
            return JSONExport.LoadFromJson(_saveFileName) && JSONExport.GetGameStateData().hasPlayedIntro;
        }

        //Get value if the current savefile had played the intro
        public bool GetSavedDataPlayedIntro()
        {
            // With no file name this returns true without reading any data.
            return string.IsNullOrEmpty(saveFileName) || JSONExport.GetGameStateData().hasPlayedIntro ;
        }

        //Get a count of total players in the saved file
        public int GetNumOfSavedPlayers()
        {
            // 0 before any load or player update.
            return _playersData?.Count ?? 0;
        }

        //Get and Set the place in memory for the Worldobjects
        private void LoadWorldObjectsData(List<JsonableWorldObject> _jsonableWorldObjects)
        {
            List<WorldObject> loadedWorldObjects = new List<WorldObject>();
            foreach (JsonableWorldObject jsonableWorldObject in _jsonableWorldObjects)
            {
                // Objects whose group id is not known are dropped, so they are missing from the
                // next save.
                if (GroupsHandler.GetGroupViaId(jsonableWorldObject.gId) != null) // group doesnt exist - so not creating it
                {
                    WorldObject worldObject = JsonablesHelper.JsonableToWorldObject(jsonableWorldObject);
                    loadedWorldObjects.Add(worldObject);
                }
            }
            WorldObjectsHandler.Instance.SetAllWorldObjects(loadedWorldObjects);
        }

        //Get and Set the place in memory for the Inventories
        private void LoadInventoriesData(List<JsonableInventory> _jsonableInventories)
        {
            Dictionary<int, Inventory> loadedInventories = new Dictionary<int, Inventory>();

            // We need to keep current default inventories
            Dictionary<int, WorldObject> worldObjects = WorldObjectsHandler.Instance.GetAllWorldObjects();

            foreach (JsonableInventory jsonableInventory in _jsonableInventories)
            {
                Inventory inventory = JsonablesHelper.JsonableToInventory(jsonableInventory, worldObjects);
                // Keyed by id. If the file holds the same id twice, the later entry wins.
                loadedInventories[inventory.GetId()] = inventory;
            }
            InventoriesHandler.Instance.SetAllWorldInventories(loadedInventories);
        }

        //Get and Set the place in memory for the Messages
        private void LoadMessagesData(List<JsonableMessage> _jsonableMessages)
        {
            List<Message> loadedMessages = new List<Message>();
            foreach (JsonableMessage jsonableMessage in _jsonableMessages)
            {
                MessageData messageData = MessagesHandler.Instance.GetMessageDataViaId(jsonableMessage.stringId);
                // Messages with an unknown id are skipped and are not written by the next save.
                if (messageData == null) continue;
                loadedMessages.Add(new Message(messageData, jsonableMessage.isRead));
            }
            MessagesHandler.Instance.SetReceivedMessages(loadedMessages);
        }

        //Get and Set the place in memory for the StoryEvents
        private void LoadStoryEventsData(List<JsonableStoryEvent> _jsonableStoryEvents)
        {
            List<StoryEventData> loadedMessages = new List<StoryEventData>();
            StoryEventsHandler storyEventsHandler = Managers.GetManager<StoryEventsHandler>();
            foreach (JsonableStoryEvent jsonablestoryEvent in _jsonableStoryEvents)
            {
                StoryEventData storyEvent = storyEventsHandler.GetStoryEventDataViaId(jsonablestoryEvent.stringId);
                // Unknown story event ids are skipped the same way.
                if (storyEvent == null) continue;
                loadedMessages.Add(storyEvent);
            }
            storyEventsHandler.SetTriggeredEvents(loadedMessages);
        }

        // Load data from DB
        private void LoadTerrainLayersData(List<JsonableTerrainLayer> _jsonableTerrainLayers)
        {
            Managers.GetManager<TerrainVisualsHandler>().StoreTerrainDataFromDb(_jsonableTerrainLayers);
        }

        //This method udpdates the playerstate data from player
        public void UpdatePlayerStateData(PlayerMainController player)
        {
            if (!player) return;
            // With either inventory missing the player is not updated, and any older entry for
            // that id is left in place.
            if (player.GetPlayerBackpack().GetInventory()==null || player.GetPlayerEquipment().GetInventory() == null) return;
            // Remove the player from the list if it exists
            RemovePlayerStateData(player.id);

            // Now append the current player state to the end of the list
            PlayerGaugesHandler gaugesHandler = player.GetPlayerGaugesHandler();
            // Offset added only to the saved position. The live transform is not moved.
            Vector3 offsetPosition = Vector3.zero;
            if (player.GetPlayerThirdPersonView() != null && player.GetPlayerThirdPersonView().GetIsActive()) {
                // In third person, saved position is raised by twice the controller centre. A
                // centre y of 1 gives +2.
                offsetPosition.y = player.GetComponent<CharacterController>().center.y*2;
            }
            // If player is sitting on a seat/sofa, temporarily store their position to make them sit above ground.
            else if (player.GetPlayerShareState().GetEmote() > 0)
            {
                // Any emote above 0 is treated as seated. A height of 2 raises the saved position
                // by 4.
                offsetPosition.y = player.GetComponent<CharacterController>().height*2;
            }
            // The removal above creates the list if needed and leaves at most one entry per id.
            // The last argument marks the active player.
            _playersData.Add(new JsonablePlayerState(player.id, player.playerName, player.GetPlayerBackpack().GetInventory().GetId(),
                player.GetPlayerEquipment().GetInventory().GetId(), player.transform.position + offsetPosition, player.transform.rotation,
                gaugesHandler.GetPlayerOxygenValue(), gaugesHandler.GetPlayerThirstValue(), gaugesHandler.GetPlayerHealthValue(),
                Managers.GetManager<PlayersManager>() != null && Managers.GetManager<PlayersManager>().GetActivePlayerController() == player));
        }

        //This method removes the playerstate data from player
        public void RemovePlayerStateData(PlayerMainController player)
        {
            if (!player) return;
            if (player.GetPlayerBackpack().GetInventory()==null || player.GetPlayerEquipment().GetInventory() == null) return;
            // Remove the player from the list if it exists
            RemovePlayerStateData(player.id);
        }

        //This method removes the playerstate data by player.id
        public void RemovePlayerStateData(ulong id)
        {
            // Creating the list here lets callers Add right after this call.
            if (_playersData == null) _playersData = new List<JsonablePlayerState>();
            foreach (JsonablePlayerState playerData in _playersData)
            {
                if (playerData.id == id)
                {
                    _playersData.Remove(playerData);
                    // Break right after Remove, because a List enumerator throws if it advances
                    // over a modified list. Only the first match is removed.
                    break;
                }
            }
        }

        //A save lock is incremented when something wants to prevent any save process from happening during its execution.
        //When the save is performed, it will be wait for all locks to be released before saving data.
        public void IncrementSaveLock()
        {
            _saveLockCount++;
        }

        //A save lock can be release when the save is no longer needed - e.g., if the process was canceled before finishing
        public void DecrementSaveLock()
        {
            _saveLockCount--;
        }

        //Save is possible if no save lock are present
        public bool IsSavePossible()
        {
            // Each IncrementSaveLock needs one matching DecrementSaveLock. A pending save waits
            // while the count is above zero.
            return _saveLockCount == 0;
        }

        //Is currently saving ?
        public bool IsSaving()
        {
            return _saving;
        }

        //This method saves all data to the DataHandler - can take a force save file name
        public void SaveWorldData(string forceSaveFileName = null)
        {
            // Cancels a pending save on this object, so only the latest request writes. _saving
            // stays true until the new coroutine finishes.
            StopAllCoroutines();
            _saving = true;
            StartCoroutine(SaveWorldDataWhenPossible(forceSaveFileName));
        }

        //This coroutine make sure no save lock are present before saving data
        private IEnumerator SaveWorldDataWhenPossible(string forceSaveFileName)
        {
            while (_saveLockCount > 0)
            {
                yield return null;
            }
            //Force save file name from parameter if defined
            string useFileName = forceSaveFileName ?? saveFileName;
            Performances.ExecutionTime(true, "");
            // Everything from here to the write runs in one frame, so no lock can be taken between
            // the wait and the save.
            JsonableWorldState jsonableWorldState = SetAndGetWorldStateValues();
            List<JsonablePlayerState> jsonablePlayersStates = SetAndGetPlayerStateValues();
            JsonablePlayerStats jsonablePlayerStats = SetAndGetPlayerStatsValues();
            JsonableGameState jsonableGameState = GetGameSettingsValues();
            List<JsonableWorldObject> jsonableWorldObjects = SetAndGetWorldObjects();
            List<JsonableInventory> jsonableInventories = SetAndGetInventories();
            List<JsonableMessage> jsonableMessages = SetAndGetMessages();
            List<JsonableStoryEvent> jsonableStoryEvents = SetAndGetStoryEvents();
            List<JsonableTerrainLayer> jsonableTerrainLayers = SetAndGetTerrainLayers();
            List<JsonableProceduralInstance> jsonableProceduralInstances = SetAndGetProceduralInstances();

            //Save has player played intro
            jsonableGameState.hasPlayedIntro = true;

            // hasPlayedIntro is set to true above on every save, so a reloaded file reports the
            // intro as played.
            JSONExport.SaveToJson(useFileName, jsonableWorldState, jsonablePlayersStates, jsonablePlayerStats, jsonableGameState, jsonableWorldObjects, jsonableInventories, jsonableMessages, jsonableStoryEvents, jsonableTerrainLayers, jsonableProceduralInstances);
            Performances.ExecutionTime(false, "TextfileSave");

            _saving = false;
        }

        //Creates a jsonable worldstate and returns it
        private JsonableWorldState SetAndGetWorldStateValues()
        {
            WorldUnitsHandler worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            WorldInstanceHandler worldInstanceHandler = Managers.GetManager<WorldInstanceHandler>();
            // Arguments are positional and must follow JsonableWorldState's parameter order. Seed
            // and time left are 0 when no instance is open.
            return new JsonableWorldState(
                worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Oxygen).GetValue(),
                worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Heat).GetValue(),
                worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Pressure).GetValue(),
                worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Plants).GetValue(),
                worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Insects).GetValue(),
                worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Animals).GetValue(),
                TokensHandler.Instance.GetTokensNumber(),
                TokensHandler.Instance.GetAllTimeTokensNumber(),
                GroupsHandler.GetGroupsStringIds(UnlockedGroupsHandler.Instance.GetUnlockedGroups()),
                worldInstanceHandler.GetOpenedWorldInstanceData() != null ? worldInstanceHandler.GetOpenedWorldInstanceData().GetSeed() : 0,
                worldInstanceHandler.GetOpenedWorldInstanceData() != null ? worldInstanceHandler.GetOpenedWorldInstanceData().GetTimeLeft() : 0
            );
        }

        //Creates a list of jsonable players and returns it
        private List<JsonablePlayerState> SetAndGetPlayerStateValues()
        {
            // Only connected players are refreshed. Entries for other ids, such as those from the
            // loaded file, stay and are saved too.
            foreach (var playerController in Managers.GetManager<PlayersManager>().playersControllers)
            {
                UpdatePlayerStateData(playerController);
            }
            // Returns the live list, not a copy.
            return _playersData;
        }

        //Creates a jsonable playerstats and returns it
        private JsonablePlayerStats SetAndGetPlayerStatsValues()
        {
            return new JsonablePlayerStats(CraftManager.GetTotalCraftedObjects());
            
        }

        //Creates a jsonable game setting
        private JsonableGameState GetGameSettingsValues()
        {
            GameSettingsHandler gameSettingsHandler = Managers.GetManager<GameSettingsHandler>();
            return gameSettingsHandler.GetCurrentGameSettings();
        }

        //Creates a jsonable representation of the scenes worldobjects
        private List<JsonableWorldObject> SetAndGetWorldObjects()
        {
            Performances.ExecutionTime(true, "");
            List<WorldObject> worldObjects = WorldObjectsHandler.Instance.GetWorldObjectsToSave();
            List<JsonableWorldObject> jsonableWorldObjects = new List<JsonableWorldObject>();
            foreach (var worldObject in worldObjects)
            {                
                JsonableWorldObject jsonableWorldObject = JsonablesHelper.WorldObjectToJsonable(worldObject);
                jsonableWorldObjects.Add(jsonableWorldObject);
            }
            Performances.ExecutionTime(false, "WorldObject Save");
            return jsonableWorldObjects;
        }

        //Creates a jsonable representation of current inventories
        private List<JsonableInventory> SetAndGetInventories()
        {
            Performances.ExecutionTime(true, "");
            Dictionary<int, Inventory> inventories = InventoriesHandler.Instance.GetAllInventories();
            List<JsonableInventory> jsonableInventories = new List<JsonableInventory>();

            foreach (var inventory in inventories)
            {
                // Inventories with a negative id are never written.
                if (inventory.Value.GetId() >= 0)
                {
                    JsonableInventory jsonableInventory = JsonablesHelper.InventoryToJsonable(inventory.Value);
                    jsonableInventories.Add(jsonableInventory);
                }
            }
            Performances.ExecutionTime(false, "Inventories Save");
            return jsonableInventories;
        }

        //Creates a jsonable representation of current received messages
        private List<JsonableMessage> SetAndGetMessages()
        {
            List<JsonableMessage> jsonableMessages = new List<JsonableMessage>();
            for (int i = 0; i < MessagesHandler.Instance.GetReceivedMessageCount(); i++)
            {
                Message message = MessagesHandler.Instance.GetReceivedMessage(i);
                JsonableMessage jsonableMessage = new JsonableMessage(message.GetMessageData().stringId, message.GetIsRead());
                jsonableMessages.Add(jsonableMessage);
            }
            return jsonableMessages;
        }

        //Creates a jsonable representation of current story events
        private List<JsonableStoryEvent> SetAndGetStoryEvents()
        {
            List<StoryEventData> triggeredStoryEvents = Managers.GetManager<StoryEventsHandler>().GetTriggeredStoryEvents();
            List<JsonableStoryEvent> jsonableStoryEvents = new List<JsonableStoryEvent>();
            foreach (StoryEventData storyEvent in triggeredStoryEvents)
            {
                JsonableStoryEvent jsonableStoryEvent = new JsonableStoryEvent(storyEvent.id);
                jsonableStoryEvents.Add(jsonableStoryEvent);
            }
            return jsonableStoryEvents;
        }

        //Creates a jsonable representation of current terrain layers
        private List<JsonableTerrainLayer> SetAndGetTerrainLayers()
        {
            TerrainVisualsHandler terrainVisualsHandler = Managers.GetManager<TerrainVisualsHandler>();
            List<JsonableTerrainLayer> jsonableTerrainLayers = new List<JsonableTerrainLayer>();
            for (int i = 0; i < terrainVisualsHandler.GetTerrainLayerDataCount(); i++)
            {
                TerrainLayerData terrainLayerData = terrainVisualsHandler.GetTerrainLayerData(i);
                JsonableTerrainLayer jsonableTerrainLayer = new JsonableTerrainLayer(terrainLayerData.GetName(),
                DataTreatments.ColorToString(terrainLayerData.colorBase),
                DataTreatments.ColorToString(terrainLayerData.colorCustom),
                terrainLayerData.GetColorBaseLerp(),
                terrainLayerData.GetColorCustomLerp());
                jsonableTerrainLayers.Add(jsonableTerrainLayer);
            }
            return jsonableTerrainLayers;
        }

        // Creates a jsonable representation of current Instances
        private List<JsonableProceduralInstance> SetAndGetProceduralInstances()
        {
            return ProceduralInstancesHandler.Instance.SerializeInstances();
        }

        //This method parses a hexa string connection to local structure
        public void ParseConnectionString(string value)
        {
            // The last four characters are the session id and the rest goes to Decode. For a
            // 10-character value, 6 are decoded and 4 are parsed. Shorter than 4 characters, or
            // non-digits at the end, throws.
            hostId = EncodingHelpers.Decode(value.Substring(0, value.Length - 4));
            sessionId = int.Parse(value.Substring(value.Length - 4));
        }
    }
}
