/*
 * Holds the game settings for the session and shares them with clients. The server receives a
 * JsonableGameState and its JSON source through InitGameSettings and puts the JSON in a
 * NetworkVariable. Each client rebuilds its own settings from that JSON on spawn. Other code reads
 * the settings through GetCurrentGameSettings, and this handler also applies them to unlocks,
 * group generation multipliers, a player-count terraformation factor and the creative mode toggle.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class GameSettingsHandler : NetworkBehaviour
    {
        public List<GroupData> groupsExtractors;
        public List<GroupData> groupDrones;
        public GroupData groupAutocrafter;
        public GroupData groupTeleporters;
        public GroupData groupSpaceTrading;

        /// <summary>
        /// JSON of the game settings, set by the server and read once by clients when they spawn.
        /// Its size is bounded by the 4096-byte fixed string type.
        /// </summary>
        private NetworkVariable<FixedString4096Bytes> _source = new NetworkVariable<FixedString4096Bytes>();
        /// <summary>
        /// Player count as last written by the server. Clients read it when computing the
        /// terraformation factor.
        /// </summary>
        private NetworkVariable<int> _numPlayers = new NetworkVariable<int>(0);
        private JsonableGameState _gameSettings;
        /// <summary>
        /// Gauge drain saved when creative mode is turned on, so turning it off can restore it.
        /// </summary>
        private float _gaugeDrainBeforeCreative;
        
        public override void OnNetworkSpawn()
        {
            // Clients parse the JSON with FromJsonOverwrite, then convert older formats and string
            // fields to enums. This relies on _source already holding the server's JSON when the
            // client spawns.
            if (!IsServer)
            {
                _gameSettings = ScriptableObject.CreateInstance<JsonableGameState>();
                JsonUtility.FromJsonOverwrite(_source.Value.ToString(), _gameSettings);
                _gameSettings.ConvertOldFormatToNew();
                _gameSettings.ConvertStringsToEnum();
            }
        }

        public void InitGameSettings(JsonableGameState gameSettings, string source)
        {
            // A null or empty source leaves the networked JSON unchanged.
            if (!string.IsNullOrEmpty(source))
            {
                _source.Value = source;
            }
            _gameSettings = gameSettings;
            // The editor overrides change only this object. Clients rebuild from the source
            // string, which was passed in separately and does not carry these overrides.
            if (Application.isEditor)
            {
                _gameSettings.SetFreeCraft(true);
                _gameSettings.SetEverythingUnlocked(true);
                _gameSettings.SetGaugeDrain(0.0f);
            }
        }

        /// <summary>
        /// For each category enabled in the settings, unlocks its group or groups globally, looked
        /// up by id.
        /// </summary>
        public void AddUnlockedGroups()
        {
            if (_gameSettings.GetUnlockedOreExtractors())
            {
                foreach (var extractorGroupData in groupsExtractors)
                {
                    UnlockedGroupsHandler.Instance.UnlockGroupGlobally(
                        GroupsHandler.GetGroupViaId(extractorGroupData.id), false, false);
                }
            }

            if (_gameSettings.GetUnlockedDrones())
            {
                foreach (var droneGroupData in groupDrones)
                {
                    UnlockedGroupsHandler.Instance.UnlockGroupGlobally(
                        GroupsHandler.GetGroupViaId(droneGroupData.id), false, false);
                }
            }

            if (_gameSettings.GetUnlockedAutocrafters())
            {
                UnlockedGroupsHandler.Instance.UnlockGroupGlobally(
                    GroupsHandler.GetGroupViaId(groupAutocrafter.id), false, false);
            }

            if (_gameSettings.GetUnlockedTeleporters())
            {
                UnlockedGroupsHandler.Instance.UnlockGroupGlobally(
                    GroupsHandler.GetGroupViaId(groupTeleporters.id), false, false);
            }

            if (_gameSettings.GetUnlockedSpaceTrading())
            {
                UnlockedGroupsHandler.Instance.UnlockGroupGlobally(
                    GroupsHandler.GetGroupViaId(groupSpaceTrading.id), false, false);
            }
        }

        public void ChangeGenerationForGroups()
        {
            foreach (var groupConstructibles in GroupsHandler.GetGroupsConstructible())
            {
                // Only groups with negative energy generation get the power consumption modifier,
                // so energy producers keep their output.
                if (groupConstructibles.GetGroupUnitGeneration(DataConfig.WorldUnitType.Energy) < 0)
                {
                    groupConstructibles.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Energy,
                        (float)_gameSettings.GetPowerConsumptionModifier());
                }

                // Every constructible group gets the terraformation pace modifier on heat, oxygen,
                // pressure, insects, plants and animals.
                groupConstructibles.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Heat,
                    (float)_gameSettings.GetTerraformationPaceModifier());
                groupConstructibles.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Oxygen,
                    (float)_gameSettings.GetTerraformationPaceModifier());
                groupConstructibles.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Pressure,
                    (float)_gameSettings.GetTerraformationPaceModifier());
                groupConstructibles.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Insects,
                    (float)_gameSettings.GetTerraformationPaceModifier());
                groupConstructibles.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Plants,
                    (float)_gameSettings.GetTerraformationPaceModifier());
                groupConstructibles.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Animals,
                    (float)_gameSettings.GetTerraformationPaceModifier());
            }
        }

        public JsonableGameState GetCurrentGameSettings()
        {
            return _gameSettings;
        }

        public float GetComputedTerraformationMultiplayerFactor(DataConfig.WorldUnitType unit)
        {
            // Only the server reads the player count, and it writes the NetworkVariable only when
            // the count has changed.
            if (IsServer)
            {
                int numPlayers = PlayersDataManager.Instance == null 
                    ? 0
                    : PlayersDataManager.Instance.GetPlayerDataCount();
                if (numPlayers != _numPlayers.Value)
                {
                    _numPlayers.Value = numPlayers;
                }
            }

            // Zero players, or the Energy unit, gives a neutral factor of 1.
            if (_numPlayers.Value == 0 || unit == DataConfig.WorldUnitType.Energy) // Don't apply for energy on multiplayer
            {
                return 1f;
            }
            // Example: 3 players with a multiplayer modifier of 0.5 give 1 / (1 + 2 × 0.5) = 0.5.
            // One player always gives 1.
            return 1f / (1 + (_numPlayers.Value - 1)
                * _gameSettings.GetMultiplayerTerraformationModifier());
        }
        
        /// <summary>
        /// Toggles creative mode on this instance. Free craft and everything-unlocked follow the
        /// new state. Drain goes to 0 in creative mode and back to the saved value afterwards, for
        /// example 1.5, then 0, then 1.5.
        /// </summary>
        public void TogglePlayMode()
        {
            if (!_gameSettings.GetFreeCraft())
            {
                // Saved only when entering creative mode, so leaving it does not overwrite the
                // stored drain with 0.
                _gaugeDrainBeforeCreative = _gameSettings.GetModifierGaugeDrain();
            }
            _gameSettings.SetFreeCraft(!_gameSettings.GetFreeCraft());
            _gameSettings.SetEverythingUnlocked(_gameSettings.GetFreeCraft());
            _gameSettings.SetGaugeDrain(_gameSettings.GetFreeCraft() ? 0.0f : _gaugeDrainBeforeCreative);
            string message = _gameSettings.GetFreeCraft() ? "Creative mode ON" : "Creative mode OFF";
            Managers.GetManager<DisplayersHandler>().GetInformationsDisplayer()
                .AddInformation(0.75f, message, DataConfig.UiInformationsType.Tutorial);
        }
    }
}
