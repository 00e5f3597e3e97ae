/*
 * Holds serializable snapshots of a world save: game settings, players, player stats, world
 * objects, inventories, messages, story events, terrain layers and procedural instances. The
 * static JSONExport writes them into one text file and reads them back. On save, each section
 * becomes JsonUtility JSON, list items are joined with '|' and sections with '@', and some
 * default-valued fields are stripped from the text. On load, a few legacy keys are rewritten and
 * player names and the save display name are lifted out of the raw text before splitting. The
 * result lands in static fields that the getters return, with sections read by fixed position in
 * the same order the save methods write them. JsonablesHelper converts between runtime
 * WorldObject/Inventory instances and their jsonable forms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// World settings asset. Mode, dying consequences and start location exist twice: as the string
    /// fields that are written to JSON, and as the enum/string fields the getters read.
    /// ConvertStringsToEnum and ConvertEnumToStrings copy between the two, and
    /// CleanSaveStringOfVariables removes the enum fields from saved text.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(fileName = "GameSettingsPreset", menuName = "Planet Crafter/GameSettingsPreset", order = 0)]
    public class JsonableGameState : ScriptableObject
    {
        public string saveDisplayName;
        public string planetId;
        /// <summary>
        /// These initial values of 1 survive in a loaded instance whenever the JSON chunk lacks the
        /// key, because FromJsonOverwrite only touches keys present in the text.
        /// </summary>
        public double modifierTerraformationPace = 1;
        public double modifierPowerConsumption = 1;
        public double modifierGaugeDrain = 1;
        public double modifierMeteoOccurence = 1;
        public bool unlockedSpaceTrading;
        public bool unlockedOreExtrators;
        public bool unlockedTeleporters;
        public bool unlockedDrones;
        public bool unlockedAutocrafter;
        public bool unlockedEverything;
        public bool freeCraft;
        public bool randomizeMineables;
        /// <summary>
        /// Has no initializer, so it stays 0 when missing from a loaded game-state chunk.
        /// </summary>
        public double modifierMultiplayerTerraformationFactor;
        [HideInInspector] public string mode;                                           // Mode selectionne pour le monde
        [HideInInspector] public string dyingConsequencesLabel;                        // Consequences a la mort
        [HideInInspector] public string startLocationLabel;                            // Ou on start a  l'atterrissage
        /// <summary>
        /// A value of 0 means no seed yet; Awake replaces it with a random one.
        /// </summary>
        [HideInInspector] public uint worldSeed = 0;
        [HideInInspector] public bool hasPlayedIntro = false;

        public DataConfig.GameSettingMode gameMode;
        public DataConfig.GameSettingDyingConsequences gameDyingConsequences;
        public string gameStartLocation;

        private void Awake()
        {
            // Awake runs inside ScriptableObject.CreateInstance, before LoadFromJson overwrites
            // fields. A seed stored in the file therefore wins, and a file without worldSeed keeps
            // the random one.
            if (worldSeed == 0)
            {
                RandomizeWorldSeed();
            }
        }

        public void RandomizeWorldSeed()
        {
            // The int overload of Random.Range excludes the upper bound, so the seed lies in
            // 0..int.MaxValue-1 and always fits a uint. A result of 0 leaves the seed looking
            // unset.
            worldSeed = (uint)UnityEngine.Random.Range(0, int.MaxValue);
        }



        /// <summary>
        /// Enum.Parse throws on a null or unknown name. In LoadFromJson that exception is caught
        /// and the load returns false. ConvertOldFormatToNew runs first there, so
        /// dyingConsequencesLabel has a value by then.
        /// </summary>
        public void ConvertStringsToEnum()
        {
            gameMode = (DataConfig.GameSettingMode) Enum.Parse(typeof(DataConfig.GameSettingMode), mode);
            gameDyingConsequences = (DataConfig.GameSettingDyingConsequences) Enum.Parse(typeof(DataConfig.GameSettingDyingConsequences), dyingConsequencesLabel);
            gameStartLocation = startLocationLabel;
        }

        /// <summary>
        /// Must run before serializing the asset so the string fields carry the selected enums;
        /// CreateNewSaveFile calls it right before ToJson.
        /// </summary>
        public void ConvertEnumToStrings()
        {
            mode = gameMode.ToString();
            dyingConsequencesLabel = gameDyingConsequences.ToString();
            startLocationLabel = gameStartLocation;
        }

        public DataConfig.GameSettingMode GetGameMode()
        { return gameMode; }

        public DataConfig.GameSettingDyingConsequences GetDyingConsequences()
        { return gameDyingConsequences; }

        public string GetStartLocation()
        {return gameStartLocation; }

        public bool GetFreeCraft()
        { return freeCraft; }

        public bool GetCanAlwaysUseLight()
        { return freeCraft; }

        /// <summary>
        /// The modifiers are stored as double and narrowed to float by these getters; the setters
        /// widen back.
        /// </summary>
        public float GetModifierGaugeDrain()
        { return (float)modifierGaugeDrain; }

        public float GetMeteoOccurenceModifier()
        { return (float)modifierMeteoOccurence; }

        public float GetPowerConsumptionModifier()
        { return (float)modifierPowerConsumption; }

        public float GetTerraformationPaceModifier()
        { return (float)modifierTerraformationPace; }

        public float GetMultiplayerTerraformationModifier()
        { return (float)modifierMultiplayerTerraformationFactor; }

        public bool GetEverythingUnlocked()
        { return unlockedEverything; }

        public bool GetUnlockedOreExtractors()
        { return unlockedOreExtrators; }

        public bool GetUnlockedAutocrafters()
        { return unlockedAutocrafter; }

        public bool GetUnlockedDrones()
        { return unlockedDrones; }

        public bool GetUnlockedSpaceTrading()
        { return unlockedSpaceTrading; }

        public bool GetUnlockedTeleporters()
        { return unlockedTeleporters; }

        public bool GetRandomizeMineables()
        { return randomizeMineables; }

        public uint GetWorldSeed()
        { return worldSeed; }

        public void SetFreeCraft(bool _freeCraft)
        { freeCraft = _freeCraft; }

        public void SetGaugeDrain(float _gaugeDrain)
        { modifierGaugeDrain = (double)_gaugeDrain; }

        public void SetEverythingUnlocked(bool _unlocked)
        { unlockedEverything = _unlocked; }

        /// <summary>
        /// Upgrades a settings chunk that has no dyingConsequencesLabel by deriving it from the
        /// mode name. For example, "Intense" becomes DropAllItems with gauge drain 1.2. Standard
        /// and any unknown mode get DropSomeItems with the drain left unchanged. In every upgraded
        /// case the start location label is cleared to an empty string.
        /// </summary>
        public void ConvertOldFormatToNew()
        {
            if (dyingConsequencesLabel == null)
            {
                switch (mode)
                {
                    case "Chill":
                        dyingConsequencesLabel = DataConfig.GameSettingDyingConsequences.NoConsequences.ToString();
                        modifierGaugeDrain = 0.8f;
                        break;
                    case "Standard":
                        dyingConsequencesLabel = DataConfig.GameSettingDyingConsequences.DropSomeItems.ToString();
                        break;
                    case "Intense":
                        dyingConsequencesLabel = DataConfig.GameSettingDyingConsequences.DropAllItems.ToString();
                        modifierGaugeDrain = 1.2f;
                        break;
                    case "Hardcore":
                        dyingConsequencesLabel = DataConfig.GameSettingDyingConsequences.DeleteSaveFile.ToString();
                        modifierGaugeDrain = 1.6f;
                        break;
                    default:
                        dyingConsequencesLabel = DataConfig.GameSettingDyingConsequences.DropSomeItems.ToString();
                        break;
                }

                startLocationLabel = "";
            }
        }

        /// <summary>
        /// JsonUtility writes enums as integers, so each pattern removes a key followed by one
        /// digit. For example, ,"gameMode":2 is deleted entirely.
        /// </summary>
        public string CleanSaveStringOfVariables(string finalSaveString)
        {
            finalSaveString = Regex.Replace(finalSaveString, ",\"gameMode\":[0-9]", "");
            finalSaveString = Regex.Replace(finalSaveString, ",\"gameDyingConsequences\":[0-9]", "");
            finalSaveString = Regex.Replace(finalSaveString, ",\"gameStartLocation\":[0-9]", "");
            return finalSaveString;
        }
    }

    /// <summary>
    /// Inventory record. woIds is a comma-separated list of world object ids. When demandGrps and
    /// supplyGrps are empty and priority is 0, SaveStringsInFile strips all three from the text,
    /// and a later load falls back to field defaults.
    /// </summary>
    [Serializable]
    public class JsonableInventory
    {
        public int id;
        public string woIds;
        public int size;
        public string demandGrps;
        public string supplyGrps;
        public int priority;

        public JsonableInventory(int _id, string _woIds, int _size, string _groupsDemand = "", string _groupsSupply = "", int _priority = 0)
        {
            id = _id;
            woIds = _woIds;
            size = _size;
            demandGrps = _groupsDemand;
            supplyGrps = _groupsSupply;
            priority = _priority;
        }
    }

    [Serializable]
    public class JsonableMessage
    {
        public string stringId;
        public bool isRead;

        public JsonableMessage(string _stringId, bool _isRead)
        {
            stringId = _stringId;
            isRead = _isRead;
        }
    }

    /// <summary>
    /// Position and rotation are kept as strings produced by DataTreatments, and the getters parse
    /// them back on each call.
    /// </summary>
    [Serializable]
    public class JsonablePlayerState
    {
        public ulong id;         // Steam ID
        public string name;
        public int inventoryId;
        public int equipmentId;
        public string playerPosition;
        public string playerRotation;
        public float playerGaugeOxygen;
        public float playerGaugeThirst;
        public float playerGaugeHealth;
        // Indique si le joueur est host, attention a mettre une seul fois true
        public bool host = false;

        /// <summary>
        /// These defaults match the fields LoadFromJson injects into legacy player entries.
        /// Inventory ids 1 and 2 are the ones CreateNewSaveFile gives the player inventory and
        /// equipment. The gauges stay 0 here, unlike the 100 defaults of the other constructor.
        /// </summary>
        public JsonablePlayerState()
        {
            id = 0;
            name = "Convict-1";
            inventoryId = 1;
            equipmentId = 2;
            playerPosition = DataTreatments.Vector3ToString(Vector3.zero);
            playerRotation = DataTreatments.QuaternionToString(Quaternion.identity);
        }

        public JsonablePlayerState(ulong _id, string _name, int _inventoryId, int _equipmentId, Vector3 _playerPosition, Quaternion _playerRotation, float _playerGaugeOxygen = 100, float _playerGaugeThirst = 100, float _playerGaugeHealth = 100, bool _host = false)
        {
            id = _id;
            name = _name;
            inventoryId = _inventoryId;
            equipmentId = _equipmentId;
            playerPosition = DataTreatments.Vector3ToString(_playerPosition);
            playerRotation = DataTreatments.QuaternionToString(_playerRotation);
            playerGaugeOxygen = _playerGaugeOxygen;
            playerGaugeThirst = _playerGaugeThirst;
            playerGaugeHealth = _playerGaugeHealth;
            host = _host;
        }

        public Vector3 GetPlayerPosition()
        { return DataTreatments.StringToVector3(playerPosition); }

        public Quaternion GetPlayerRotation()
        { return DataTreatments.StringToQuaternion(playerRotation); }

        public float GetPlayerGaugeOxygen()
        { return playerGaugeOxygen; }

        public float GetPlayerGaugeThirst()
        { return playerGaugeThirst; }

        public float GetPlayerGaugeHealth()
        { return playerGaugeHealth; }
    }

    /// <summary>
    /// totalSaveFileLoad and totalSaveFileTime are set by neither constructor and start at 0.
    /// </summary>
    [Serializable]
    public class JsonablePlayerStats
    {
        public int craftedObjects;
        public int totalSaveFileLoad;
        public int totalSaveFileTime;

        public JsonablePlayerStats()
        {
            craftedObjects = 0;
        }

        public JsonablePlayerStats(int _craftedObjects)
        {
            craftedObjects = _craftedObjects;
        }

        public int GetCraftedObjectsNumber()
        { return craftedObjects; }
    }

    /// <summary>
    /// A generated instance record. version is stamped from GameConfig.proceduralGeneratorsVersion
    /// when the constructor runs.
    /// </summary>
    [Serializable]
    public class JsonableProceduralInstance
    { 
        public int owner;
        public int index;
        public int seed;
        public string pos;
        public string rot;
        public bool wrecksWOGenerated;
        public string woIdsGenerated;
        public string woIdsDropped;
        public int version;

        public JsonableProceduralInstance(int owner, int index, int seed, bool wrecksWOGenerated, string woIdsGenerated, string woIdsDropped, string pos, string rot)
        {
            this.owner = owner;
            this.index = index;
            this.seed = seed;
            this.wrecksWOGenerated = wrecksWOGenerated;
            this.woIdsGenerated = woIdsGenerated;
            this.woIdsDropped = woIdsDropped;
            this.pos = pos;
            this.rot = rot;
            this.version = GameConfig.proceduralGeneratorsVersion;
        }
    }

    public static class JsonablesHelper
    {
        /// <summary>
        /// Packs a runtime object into string and int fields. Id lists go through IntListToString,
        /// groups through GetGroupsStringIds, and the trait type is cast to int. Wear is always
        /// written as 0. Growth is rounded to the nearest int, so 42.6 becomes 43.
        /// </summary>
        public static JsonableWorldObject WorldObjectToJsonable(WorldObject _worldObject)
        {
            return new JsonableWorldObject(_worldObject.GetId(), _worldObject.GetGroup().id, _worldObject.GetLinkedInventoryId(), DataTreatments.IntListToString(_worldObject.GetSecondaryInventoriesId()), GroupsHandler.GetGroupsStringIds(_worldObject.GetLinkedGroups()),
                DataTreatments.Vector3ToString(_worldObject.GetPosition()), DataTreatments.QuaternionToString(_worldObject.GetRotation()), DataTreatments.ColorToString(_worldObject.GetColor()), _worldObject.GetText(), 0, DataTreatments.IntListToString(_worldObject.GetPanelsId()), Mathf.RoundToInt(_worldObject.GetGrowth()),
                _worldObject.GetSetting(), (int) _worldObject.GetGeneticTraitType(), _worldObject.GetGeneticTraitValue(), _worldObject.GetHunger());
        }

        /// <summary>
        /// Reverses WorldObjectToJsonable, except that wear is not passed on. The `as
        /// List&lt;Group&gt;` cast yields null if GetGroupsViaString returns something other than a
        /// List.
        /// </summary>
        public static WorldObject JsonableToWorldObject(JsonableWorldObject _jsonableWorldObject)
        {
            return new WorldObject(_jsonableWorldObject.id, GroupsHandler.GetGroupViaId(_jsonableWorldObject.gId), DataTreatments.StringToVector3(_jsonableWorldObject.pos), DataTreatments.StringToQuaternion(_jsonableWorldObject.rot), DataTreatments.StringToColor(_jsonableWorldObject.color), _jsonableWorldObject.text,
                GroupsHandler.GetGroupsViaString(_jsonableWorldObject.liGrps, null) as List<Group>, _jsonableWorldObject.liId, DataTreatments.StringToIntList(_jsonableWorldObject.siIds), DataTreatments.StringToIntList(_jsonableWorldObject.pnls), _jsonableWorldObject.grwth, _jsonableWorldObject.set, _jsonableWorldObject.trtInd, _jsonableWorldObject.trtVal, _jsonableWorldObject.hunger);
        }

        /// <summary>
        /// Builds "id," for each contained object and then drops the final comma. For example, ids
        /// 5 and 9 give "5,9", and an empty inventory gives "".
        /// </summary>
        public static JsonableInventory InventoryToJsonable(Inventory _inventory)
        {
            string allWOIds = "";
            foreach (WorldObject worldObject in _inventory.GetInsideWorldObjects())
            {
                allWOIds += (worldObject.GetId().ToString() + ",");
            }
            
            if (allWOIds.Length > 0)
                allWOIds = allWOIds.Remove(allWOIds.Length - 1);

            return new JsonableInventory(_inventory.GetId(), allWOIds, _inventory.GetSize(), GroupsHandler.GetGroupsStringIds(_inventory.GetLogisticEntity().GetDemandGroups()), GroupsHandler.GetGroupsStringIds(_inventory.GetLogisticEntity().GetSupplyGroups()), _inventory.GetLogisticEntity().GetPriority());
        }

        /// <summary>
        /// The object map must already hold every world object, since ids are only looked up, never
        /// created. Ids missing from the map are dropped silently.
        /// </summary>
        public static Inventory JsonableToInventory(JsonableInventory _jsonableInventory, Dictionary<int, WorldObject> _objectMap)
        {
            List<WorldObject> objectsInInventory = new List<WorldObject>();
            // The count argument caps the split at 8000 pieces; any ids beyond that stay joined in
            // the last piece.
            string[] woIdList = _jsonableInventory.woIds.Split(',', 8000);

            foreach (string woId in woIdList)
            {
                if (woId != "")
                {
                    // The TryParse result is ignored, so a piece that does not parse becomes 0 and
                    // is looked up as id 0.
                    Int32.TryParse(woId, out int woIdInt);

                    if (_objectMap.ContainsKey(woIdInt))
                    {
                        WorldObject newObject = _objectMap[woIdInt];
                        objectsInInventory.Add(newObject);
                    }
                }
            }

            return new Inventory(_jsonableInventory.id, _jsonableInventory.size, objectsInInventory, GroupsHandler.GetGroupsViaString(_jsonableInventory.supplyGrps, new HashSet<Group>()) as HashSet<Group>, GroupsHandler.GetGroupsViaString(_jsonableInventory.demandGrps, new HashSet<Group>()) as HashSet<Group>, _jsonableInventory.priority);
        }
    }

    [Serializable]
    public class JsonableStoryEvent
    {
        public string stringId;

        public JsonableStoryEvent(string _stringId)
        {
            stringId = _stringId;
        }
    }

    [Serializable]
    public class JsonableTerrainLayer
    {
        public string layerId;
        public string colorBase;
        public string colorCustom;
        public int colorBaseLerp;
        public int colorCustomLerp;

        public JsonableTerrainLayer(string _layerId, string _colorBase, string _colorCustom, int _colorBaseLerp, int _colorCustomLerp)
        {
            layerId         = _layerId;
            colorBase       = _colorBase;
            colorCustom     = _colorCustom;
            colorBaseLerp   = _colorBaseLerp;
            colorCustomLerp = _colorCustomLerp;
        }
    }

    /// <summary>
    /// Field names are short, which keeps the file small. On save, set, hunger, trtVal, trtInd and
    /// siIds are removed from the text when they hold 0 or an empty string, so a load sees them as
    /// absent and they keep their defaults.
    /// </summary>
    [Serializable]
    public class JsonableWorldObject
    {
        public int id;
        public string gId;
        public int liId;
        public string siIds;
        public string liGrps;
        public string pos;
        public string rot;
        public int wear;
        public string pnls;
        public string color;
        public string text;
        public int grwth;
        public int set;
        public int trtInd;
        public int trtVal;
        public float hunger;

        public JsonableWorldObject(int _id, string _groupId, int _linkedInventoryId, string _secondaryInventoriesIds, string _linkedGroupsId, string _position,
            string _rotation, string _color, string _text, int _wear, string _panels, int _growth, int _setting, int _traitIndex, int _traitValue, float _hunger)
        {
            id = _id;
            gId = _groupId;
            liId = _linkedInventoryId;
            siIds = _secondaryInventoriesIds;
            liGrps = _linkedGroupsId;
            pos = _position;
            rot = _rotation;
            color = _color;
            text = _text;
            wear = _wear;
            pnls = _panels;
            grwth = _growth;
            set = _setting;
            trtInd = _traitIndex;
            trtVal = _traitValue;
            hunger = _hunger;
        }
    }

    /// <summary>
    /// Global terraformation levels and token counts. unlockedGroups is a packed group-id string
    /// that GetUnlockedGroups expands.
    /// </summary>
    [Serializable]
    public class JsonableWorldState
    {
        public float unitOxygenLevel;
        public float unitHeatLevel;
        public float unitPressureLevel;
        public float unitPlantsLevel;
        public float unitInsectsLevel;
        public float unitAnimalsLevel;
        public int terraTokens;
        public int allTimeTerraTokens;
        public string unlockedGroups;
        public int openedInstanceSeed;
        public int openedInstanceTimeLeft;

        public JsonableWorldState()
        {
            unitOxygenLevel             = 0.0F;
            unitHeatLevel               = 0.0F;
            unitPressureLevel           = 0.0F;
            unitPlantsLevel             = 0.0F;
            unitInsectsLevel            = 0.0F;
            unitAnimalsLevel            = 0.0F;
            terraTokens                 = 0;
            allTimeTerraTokens          = 0;
            unlockedGroups              = "";
            openedInstanceSeed          = 0;
            openedInstanceTimeLeft      = 0;

        }

        public JsonableWorldState(float _unitOxygenLevel, float _unitHeatLevel, float _unitPressureLevel, float _unitPlantsLevel, float _unitInsectsLevel,
            float _unitAnimalsLevel, int _terraTokens, int _allTimeTerraTokens, string _unlockedGroupString = "", int _openedInstanceSeed = 0, int _openedInstanceTimeLeft = 0)
        {
            unitOxygenLevel             = _unitOxygenLevel;
            unitHeatLevel               = _unitHeatLevel;
            unitPressureLevel           = _unitPressureLevel;
            unitPlantsLevel             = _unitPlantsLevel;
            unitInsectsLevel            = _unitInsectsLevel;
            unitAnimalsLevel            = _unitAnimalsLevel;
            terraTokens                 = _terraTokens;
            allTimeTerraTokens          = _allTimeTerraTokens;
            unlockedGroups              = _unlockedGroupString;
            openedInstanceSeed          = _openedInstanceSeed;
            openedInstanceTimeLeft      = _openedInstanceTimeLeft;
        }

        /// <summary>
        /// The null passed as the default and the `as List&lt;Group&gt;` cast mean this returns
        /// null whenever the helper does not produce a List.
        /// </summary>
        public List<Group> GetUnlockedGroups()
        {
            return GroupsHandler.GetGroupsViaString(unlockedGroups, null) as List<Group>;
        }
    }

    /// <summary>
    /// The static fields hold the result of the last LoadFromJson. They are null before any load,
    /// and each load replaces them with fresh instances.
    /// </summary>
    [Serializable]
    public static class JSONExport
    {
        static JsonableWorldState worldState;
        static List<JsonablePlayerState> playerState;
        static JsonablePlayerStats playerStats;
        static JsonableGameState gameState;
        static string gameStateSource;
        static List<JsonableWorldObject> worldObjects;
        static List<JsonableInventory> inventories;
        static List<JsonableMessage> messages;
        static List<JsonableStoryEvent> storyEvents;
        static List<JsonableTerrainLayer> terrainLayers;
        static List<JsonableProceduralInstance> proceduralInstances;

        /// <summary>
        /// These two characters split the file: '@' between sections and '|' between list items.
        /// User text is run through CleanStringForInsertInJson so it cannot contain them.
        /// </summary>
        static char chunckDelimiter = '@';
        static char listDelimiter = '|';

        /// <summary>
        /// The order of jsonsToSave is the section layout that LoadFromJson reads by index: world
        /// state 0, players 1, world objects 2, inventories 3, stats 4, messages 5, story events 6,
        /// game state 7, terrain layers 8, procedural instances 9.
        /// </summary>
        public static void SaveToJson(string _saveFileName, JsonableWorldState _worldState, List<JsonablePlayerState> _playerState,
            JsonablePlayerStats _playerStats, JsonableGameState _gameSate, List<JsonableWorldObject> _worldObjects, List<JsonableInventory> _inventories,
            List<JsonableMessage> _messages, List<JsonableStoryEvent> _storyEvents, List<JsonableTerrainLayer> _terrainLayers, List<JsonableProceduralInstance> _proceduralInstances)
        {
            string worldStatesString = JsonUtility.ToJson(_worldState);
            string playerDatasString = GetListForExport(_playerState);
            string playerStatsString = JsonUtility.ToJson(_playerStats);
            string gameStatesString = JsonUtility.ToJson(_gameSate);
            string worldObjectString = GetListForExport(_worldObjects);
            string inventoriesString = GetListForExport(_inventories);
            string messagesString = GetListForExport(_messages);
            string storyEventsString = GetListForExport(_storyEvents);
            string terrainLayersString = GetListForExport(_terrainLayers);
            string proceduralInstancesString = GetListForExport(_proceduralInstances);

            string saveFileName = _saveFileName;
            List<string> jsonsToSave = new List<string>();
            jsonsToSave.Add(worldStatesString);
            jsonsToSave.Add(playerDatasString);
            jsonsToSave.Add(worldObjectString);
            jsonsToSave.Add(inventoriesString);
            jsonsToSave.Add(playerStatsString);
            jsonsToSave.Add(messagesString);
            jsonsToSave.Add(storyEventsString);
            jsonsToSave.Add(gameStatesString);
            jsonsToSave.Add(terrainLayersString);
            jsonsToSave.Add(proceduralInstancesString);
            SaveStringsInFile(saveFileName, jsonsToSave);
        }

        /// <summary>
        /// Returns false on any exception, including a missing file, a bad enum name or a short
        /// player list. In that case the static fields may hold a partly filled result, because
        /// they are reset before parsing begins.
        /// </summary>
        public static bool LoadFromJson(string _saveFileName)
        {
            try
            {
                string filePath = GetWorldStateSaveFilePath(_saveFileName);
                worldState = new JsonableWorldState();
                playerState = new List<JsonablePlayerState>();
                playerStats = new JsonablePlayerStats();
                gameState = ScriptableObject.CreateInstance<JsonableGameState>();
                worldObjects = new List<JsonableWorldObject>();
                inventories = new List<JsonableInventory>();
                messages = new List<JsonableMessage>();
                storyEvents = new List<JsonableStoryEvent>();
                terrainLayers = new List<JsonableTerrainLayer>();
                proceduralInstances = new List<JsonableProceduralInstance>();
                // Removes the \r and \n characters that SaveStringsInFile inserts around sections
                // and after each '|'.
                string saveFileText = File.ReadAllText(filePath).Replace("\n", "").Replace("\r", "");

                // Moves unlockedGroups to the end of the first object in the file, which is the
                // world state. For example, {"a":1,"unlockedGroups":"x","b":2} becomes
                // {"a":1,"b":2,"unlockedGroups":"x"}. The pattern requires a trailing comma, so a
                // key that is already last is left alone.
                MatchCollection groupStringMatches = new Regex("\"unlockedGroups\":\"[^\"]*?\",", RegexOptions.CultureInvariant).Matches(saveFileText);
                if (groupStringMatches.Count > 0)
                {
                    saveFileText = saveFileText.Replace(groupStringMatches[0].Value, "");
                    saveFileText = saveFileText.Insert(saveFileText.IndexOf('}'), "," + groupStringMatches[0].Value.Replace("\",", "\""));
                }

                // These lines handle the switch from Custom Name to Steam Name, by making sure custom names are not displayed and just updating the name index.
                List<string> playerIds = new List<string>();
                // Substring(8, length-10) drops the 8-character prefix "name":" and the
                // 2-character suffix ",. The i-th name is then replaced by its index, and the real
                // names are restored by position after parsing. Replace affects every identical
                // occurrence, so a duplicate name is already gone by its own iteration, yet its
                // entry still lines up by index.
                MatchCollection matches = new Regex("\"name\":\"[^\"]*?\",", RegexOptions.CultureInvariant).Matches(saveFileText);
                for (int i = 0; i < matches.Count; i++)
                {
                    playerIds.Add(matches[i].Value.Substring(8, matches[i].Value.Length - 10));
                    saveFileText = saveFileText.Replace(matches[i].Value, String.Format("\"name\":\"{0}\",", i));
                }

                string saveFileDisplayName = string.Empty;
                MatchCollection matchesSaveDisplayName = new Regex("\"saveDisplayName\":\"[^\"]*?\",", RegexOptions.CultureInvariant).Matches(saveFileText);
                if (matchesSaveDisplayName.Count > 0)
                {
                    // The prefix "saveDisplayName":" is 19 characters long and the suffix is 2.
                    // The value is blanked in the text and assigned to gameState once section 7 is
                    // parsed.
                    saveFileDisplayName = matchesSaveDisplayName[0].Value.Substring(19, matchesSaveDisplayName[0].Value.Length - 21);
                    saveFileText = saveFileText.Replace(matchesSaveDisplayName[0].Value, "\"saveDisplayName\":\"\",");
                }

                // Every section is followed by '@', so a current file splits into eleven parts,
                // the last one empty. Indices 0 to 4 are read unconditionally; older files with
                // fewer sections only skip the guarded reads below.
                string[] saveFileParts = saveFileText.Split(chunckDelimiter);

                // Renames a legacy key so older files fill unitPlantsLevel.
                JsonUtility.FromJsonOverwrite(saveFileParts[0].Replace("unitBiomassLevel", "unitPlantsLevel"), worldState);
                // Player entries that begin directly with playerPosition come from the older
                // layout, so id, name and the two inventory ids are inserted with the same values
                // as the JsonablePlayerState default constructor.
                ParseStringAndAddJsonablesToList(saveFileParts[1].Replace("{\"playerPosition\"", "{\"id\":0,\"name\":\"Convict-1\",\"inventoryId\":1,\"equipmentId\":2,\"playerPosition\""), ref playerState);

                // This relies on the player list holding at least as many entries as names found;
                // otherwise the index throws and the load returns false.
                for (int i = 0; i < playerIds.Count; i++)
                {
                    playerState[i].name = playerIds[i];
                }

                JsonUtility.FromJsonOverwrite(saveFileParts[4], playerStats);

                // Replace Function to change BiomassMultiplier in SpaceCraft to PlantsMultiplier
                ParseStringAndAddJsonablesToList(saveFileParts[2].Replace("SpaceMultiplierBiomass", "SpaceMultiplierPlants"), ref worldObjects);
                ParseStringAndAddJsonablesToList(saveFileParts[3], ref inventories);

                if(saveFileParts.Length > 5)
                    ParseStringAndAddJsonablesToList(saveFileParts[5], ref messages);

                if (saveFileParts.Length > 6)
                    ParseStringAndAddJsonablesToList(saveFileParts[6], ref storyEvents);

                if (saveFileParts.Length > 7)
                {
                    // Keeps the raw settings text, which already has player names replaced and the
                    // display name blanked by the edits above.
                    gameStateSource = saveFileParts[7];
                    JsonUtility.FromJsonOverwrite(saveFileParts[7], gameState);
                    // The order matters: the legacy upgrade fills dyingConsequencesLabel before
                    // Enum.Parse reads it.
                    gameState.ConvertOldFormatToNew();
                    gameState.ConvertStringsToEnum();
                    gameState.saveDisplayName = saveFileDisplayName;
                }

                if (saveFileParts.Length > 8)
                    ParseStringAndAddJsonablesToList(saveFileParts[8], ref terrainLayers);

                if (saveFileParts.Length > 9)
                    ParseStringAndAddJsonablesToList(saveFileParts[9], ref proceduralInstances);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static JsonableWorldState GetWorldStateData()
        { return worldState; }

        public static List<JsonablePlayerState> GetPlayerStateData()
        { return playerState; }

        public static JsonablePlayerStats GetPlayerStatsData()
        { return playerStats; }

        public static JsonableGameState GetGameStateData()
        { return gameState; }

        public static string GetGameStateDataSource()
        { return gameStateSource; }

        public static List<JsonableWorldObject> GetWorldObjectsData()
        { return worldObjects; }

        public static List<JsonableInventory> GetInventoriesData()
        { return inventories; }

        public static List<JsonableMessage> GetMessagesData()
        { return messages; }

        public static List<JsonableStoryEvent> GetStoryEventsData()
        { return storyEvents; }

        public static List<JsonableTerrainLayer> GetTerrainLayersData()
        { return terrainLayers; }

        public static List<JsonableProceduralInstance> GetProceduralInstancesData()
        { return proceduralInstances; }

        /// <summary>
        /// Writes a fresh save with a default world state, no players, empty inventories 1 and 2
        /// sized from GameConfig, and a single starting pod placed according to the chosen start
        /// location. It calls ConvertEnumToStrings on the caller's settings object, which changes
        /// that object.
        /// </summary>
        public static void CreateNewSaveFile(string saveFileName, JsonableGameState gameSettings, PlanetData planet)
        {
            // WORLD STATE - NEW SAVE
            JsonableWorldState worldState = new JsonableWorldState();

            string worldStatesStrings = JsonUtility.ToJson(worldState);
            string playerStatesString = JsonUtility.ToJson(new JsonablePlayerStats());

            gameSettings.ConvertEnumToStrings();
            string gameStateString = JsonUtility.ToJson(gameSettings);

            // PLAYER INVENTORIES - NEW SAVE
            List<JsonableInventory> inventories = new List<JsonableInventory>();
            inventories.Add(new JsonableInventory(1, "", GameConfig.startPlayerInventorySize));
            inventories.Add(new JsonableInventory(2, "", GameConfig.startPlayerEquipmentSize));

            // WORLD OBJECTS - NEW SAVE
            List<JsonableWorldObject> worldObjects = new List<JsonableWorldObject>();

            // The pod takes a new id from WorldObjectsIdHandler and the planet's starting-pod
            // group.
            WorldObject startingPod = new WorldObject(WorldObjectsIdHandler.GetNewWorldObjectIdForDb(), GroupsHandler.GetStartingPodGroup(planet.GetPlanetId()));
            PositionAndRotation startingPodLocation = SpawnLocationHandler.GetPositionDependingOnSpawnSetting(gameSettings.GetStartLocation(), planet);
            startingPod.SetPositionAndRotation(startingPodLocation.position, startingPodLocation.rotation);
            worldObjects.Add(JsonablesHelper.WorldObjectToJsonable(startingPod));

            // MESSAGES - NEW SAVE
            List<JsonableMessage> messages = new List<JsonableMessage>();

            // STORY EVENTS - NEW SAVE
            List<JsonableStoryEvent> storyEvents = new List<JsonableStoryEvent>();

            //TERRAIN LAYER - NEW SAVE
            List<JsonableTerrainLayer> terrainLayers = new List<JsonableTerrainLayer>();

            // PROCEDURAL INSTANCE - NEW SAVE
            List<JsonableProceduralInstance> proceduralInstances = new List<JsonableProceduralInstance>();

            // An empty player section. LoadFromJson skips empty pieces, so a freshly created save
            // loads with no player entries.
            string playerState = string.Empty;
            string worldObjectString = GetListForExport(worldObjects);
            string inventoriesString = GetListForExport(inventories);
            string messagesString = GetListForExport(messages);
            string storyEventsString = GetListForExport(storyEvents);
            string terrainLayersString = GetListForExport(terrainLayers);
            string proceduralInstancesString = GetListForExport(proceduralInstances);

            string fileName = saveFileName;
            List<string> jsonsToSave = new List<string>();
            jsonsToSave.Add(worldStatesStrings);
            jsonsToSave.Add(playerState);
            jsonsToSave.Add(worldObjectString);
            jsonsToSave.Add(inventoriesString);
            jsonsToSave.Add(playerStatesString);
            jsonsToSave.Add(messagesString);
            jsonsToSave.Add(storyEventsString);
            jsonsToSave.Add(gameStateString);
            jsonsToSave.Add(terrainLayersString);
            jsonsToSave.Add(proceduralInstancesString);
            SaveStringsInFile(fileName, jsonsToSave);
        }

        /// <summary>
        /// Saves live in Application.persistentDataPath as "&lt;name&gt;.json".
        /// </summary>
        private static string GetWorldStateSaveFilePath(string _saveFileName)
        {
            return string.Format("{0}/{1}.json", Application.persistentDataPath, _saveFileName);
        }

        /// <summary>
        /// Serializes each element and joins them with '|', then removes the trailing delimiter;
        /// two elements give "{...}|{...}". A null or empty list returns "". The 32768 value is
        /// only the initial buffer capacity.
        /// </summary>
        private static string GetListForExport<T>(List<T> list)
        {
            if (list != null && list.Count > 0)
            {
                StringBuilder result = new StringBuilder(32768);  // 32KiB
                foreach (T element in list)
                {
                    result.Append(JsonUtility.ToJson(element)).Append(listDelimiter);
                }
                result.Remove(result.Length - 1, 1);

                return result.ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// Appends to the list it is given rather than replacing it, and skips empty pieces, so an
        /// empty section adds nothing.
        /// </summary>
        private static void ParseStringAndAddJsonablesToList<T>(string listString, ref List<T> listToStore)
        {
            string[] objectStrings = listString.Split(listDelimiter);

            foreach (string objectString in objectStrings)
            {
                if (objectString != "")
                {
                    listToStore.Add(JsonUtility.FromJson<T>(objectString));
                }
            }
        }

        /// <summary>
        /// Each section is wrapped in \r, has \n added after every '|', and is followed by '@'. For
        /// example, "{a}|{b}" becomes "\r{a}|\n{b}\r@". The replacements below then act on the
        /// whole file as plain text.
        /// </summary>
        private static void SaveStringsInFile(string _saveFileName, List<string> _saveStrings)
        {
            string fileText = "";
            foreach(string jsonString in _saveStrings)
            {
                string chunck = "\r" + jsonString.Replace(listDelimiter.ToString(), listDelimiter.ToString() + "\n") + "\r";
                fileText += chunck + chunckDelimiter;
            }
            Debug.Log("Saving in : " + GetWorldStateSaveFilePath(_saveFileName));

            // Special case - remove demand and supply groups in inventories that dont need it
            fileText = fileText.Replace(",\"demandGrps\":\"\",\"supplyGrps\":\"\",\"priority\":0", "");
            // Special case - remove int set as 0 too
            fileText = fileText.Replace(",\"set\":0", "");
            // Special case - remove float hunger as 0 too
            fileText = fileText.Replace(",\"hunger\":0.0}", "}");
            // Special case - remove int trtVal as 0 too
            fileText = fileText.Replace(",\"trtVal\":0", "");
            // Special case - remove int trtInd as 0 too
            fileText = fileText.Replace(",\"trtInd\":0", "");
            // Special case - remove string siIds as empty too
            fileText = fileText.Replace(",\"siIds\":\"\"", "");
            
            // A throwaway settings instance is created just to call CleanSaveStringOfVariables;
            // its Awake also runs.
            fileText = ScriptableObject.CreateInstance<JsonableGameState>().CleanSaveStringOfVariables(fileText);
            
            // Overwrites any existing file with the same name.
            File.WriteAllText(GetWorldStateSaveFilePath(_saveFileName), fileText);
        }

        public static void DeleteSaveFile(string _saveFileName)
        {
            string filePath = GetWorldStateSaveFilePath(_saveFileName);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Replaces '|' and '@' with spaces so text stored in a save cannot split it on load;
        /// "A|B@C" becomes "A B C".
        /// </summary>
        public static string CleanStringForInsertInJson(string _originalString)
        {
            _originalString = _originalString.Replace(listDelimiter, ' ');
            _originalString = _originalString.Replace(chunckDelimiter, ' ');
            return _originalString;
        }
    }

    /// <summary>
    /// Asset that only holds an array of materials, created from the editor menu.
    /// </summary>
    [CreateAssetMenu(fileName = "MaterialList", menuName = "Planet Crafter/MaterialList", order = 0)]
    public class MaterialList : ScriptableObject
    {
        public Material[] materials;
    }
}
