/*
 * Builds and runs a game-settings panel. It hides a parent panel, generates drop-downs, toggle
 * buttons and sliders from a cloned JsonableGameState, and writes edited values back into that
 * clone by reflection on field names. The dictionary keys, the reflection lookups and the
 * drop-down order therefore form one contract. Picking a game mode rebuilds everything from the
 * matching preset, while any other edit selects game-mode option 5 and shows a warning. Validating
 * or hiding reactivates the parent; validating also hands the edited clone to onValidateSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class GameSettingsUi : MonoBehaviour
    {
        /// <summary>
        /// Preset assets indexed by game-mode drop-down position, since OnChangeGameMode uses the
        /// selected index directly; ShowGameSettingsUi falls back to index 1.
        /// </summary>
        public List<JsonableGameState> jsonableGameStatePresests;
        public GameObject dropDownAndHoverGameObject;
        public GameObject buttonBoolGameObject;
        public GameObject sliderFloatGameObject;
        public GameObject gridLeftContainer;
        public GameObject gridRightContainer;
        public GameObject warningContainer;
        public GameObject buttonValidate;
        public TextMeshProUGUI titleText;
        public OnValidateSettings onValidateSettings;
        public PlanetList planets;
        /// <summary>
        /// Keys are JsonableGameState field names; the navigation setup also picks entries by
        /// enumeration position with ElementAt.
        /// </summary>
        private Dictionary<string, UiDropDownAndHover> _uiDropDowns;
        private Dictionary<string, UiButtonBool> _uiButtonsBool;
        private Dictionary<string, UiSliderFloat> _uiSlidersFloat;
        /// <summary>
        /// Working copy that edits are written into, replaced by a fresh Instantiate clone on every
        /// rebuild so preset assets are not modified.
        /// </summary>
        private JsonableGameState _jsonableGameStateActiv;
        private PlanetData _currentPlanet;
        private bool _canEdit = false;
        
        GameObject _parent;

        public void ShowGameSettingsUi(bool canEdit, GameObject parent, string title = "")
        {
            _parent = parent;
            _parent.SetActive(false);
            gameObject.SetActive(true);
            _canEdit = canEdit;
            // An empty title uses the localized default.
            titleText.text = title == "" ? Localization.GetLocalizedString("Menu_GameSettings_title") : title;
            // Reopening rebuilds from the current working copy, which holds values from the last
            // ApplyVariablesToJsonable or mode change, not unapplied widget edits.
            if(_jsonableGameStateActiv != null)
                CreateUiWithPreset(_jsonableGameStateActiv);
            else
                CreateUiWithPreset(jsonableGameStatePresests[1]);
            
        }
        

        public void SetPresets(JsonableGameState jsonablePreset)
        {
            _jsonableGameStateActiv = jsonablePreset;
        }

        private void CreateUiWithPreset(JsonableGameState jsonablePreset)
        {
            _jsonableGameStateActiv = Instantiate(jsonablePreset);
            // Requires at least one planet; if none has a matching planetId, the first one is
            // used.
            _currentPlanet = planets.GetPlanetList(false)[0];
            foreach (var planet in planets.GetPlanetList(false))
            {
                if (string.CompareOrdinal(planet.id, _jsonableGameStateActiv.planetId) == 0)
                {
                    _currentPlanet = planet;
                    break;
                }
            }
            // Clears widgets from any earlier build, and the dictionaries are recreated so no
            // stale entries survive.
            GameObjects.DestroyAllChildren(gridLeftContainer, false);
            GameObjects.DestroyAllChildren(gridRightContainer, false);
            _uiDropDowns = new Dictionary<string, UiDropDownAndHover>();
            _uiButtonsBool = new Dictionary<string, UiButtonBool>();
            _uiSlidersFloat = new Dictionary<string, UiSliderFloat>();
            
            // Null placeholders; each key must exactly name a bool field of JsonableGameState,
            // because GetField returns null for an unknown name and the following call on it
            // throws.
            _uiButtonsBool.Add("freeCraft", null);
            _uiButtonsBool.Add("unlockedEverything", null);
            _uiButtonsBool.Add("unlockedAutocrafter", null);
            _uiButtonsBool.Add("unlockedDrones", null);
            _uiButtonsBool.Add("unlockedOreExtrators", null);
            _uiButtonsBool.Add("unlockedSpaceTrading", null);
            _uiButtonsBool.Add("unlockedTeleporters", null);
            _uiButtonsBool.Add("randomizeMineables", null);
            
            // Each key must name a double field of JsonableGameState.
            _uiSlidersFloat.Add("modifierTerraformationPace", null);
            _uiSlidersFloat.Add("modifierGaugeDrain", null);
            _uiSlidersFloat.Add("modifierMeteoOccurence", null);
            _uiSlidersFloat.Add("modifierPowerConsumption", null);
            _uiSlidersFloat.Add("modifierMultiplayerTerraformationFactor", null);


            // Order matters: drop-downs enter the left grid before sliders, and every widget must
            // exist before the unlock handler, interactability and navigation are set.
            SetDropDownsValues();
            SetBoolValues();
            SetFloatValues();
            SetWarningStatus(false);
            // Added on top of the OnChangeBoolOrFloat handler from SetBoolValues, so this toggle
            // also shows the warning.
            _uiButtonsBool["unlockedEverything"].onChangeButtonBool += OnChangeUnlockEverything;
            SetInteractibleStatus();
            // Explicit links are set only at group ends: first drop-down down to the second, last
            // slider up to the previous slider and down to the first button, first button up to
            // the last slider, last button down to validate, and validate up to the last button.
            // One Navigation value is reused, but as a struct each assignment stores a copy, so
            // later edits don't alter earlier controls.
            if (_canEdit)
            {
                Selectable validate = buttonValidate.GetComponentInChildren<Selectable>();
                Navigation nav = new Navigation { mode = Navigation.Mode.Explicit };
                Selectable first = _uiDropDowns.ElementAt(0).Value.GetSelectable();
                nav.selectOnDown = _uiDropDowns.ElementAt(1).Value.GetSelectable();
                first.navigation = nav;
                Selectable lastSlider = _uiSlidersFloat.ElementAt(_uiSlidersFloat.Count - 1).Value.GetSlider();
                nav.selectOnUp = _uiSlidersFloat.ElementAt(_uiSlidersFloat.Count - 2).Value.GetSlider();
                nav.selectOnDown = _uiButtonsBool.ElementAt(0).Value.GetButton();
                lastSlider.navigation = nav;
                Selectable firstButton = _uiButtonsBool.ElementAt(0).Value.GetButton();
                nav.selectOnUp = _uiSlidersFloat.ElementAt(_uiSlidersFloat.Count - 1).Value.GetSlider();
                nav.selectOnDown = _uiButtonsBool.ElementAt(1).Value.GetButton();
                firstButton.navigation = nav;
                Selectable lastButton = _uiButtonsBool.ElementAt(_uiButtonsBool.Count - 1).Value.GetButton();
                nav.selectOnUp = _uiButtonsBool.ElementAt(_uiButtonsBool.Count - 2).Value.GetButton();
                nav.selectOnDown = validate;
                lastButton.navigation = nav;
                nav.selectOnUp = lastButton;
                nav.selectOnDown = null;
                validate.navigation = nav;
                StartCoroutine(SelectFirstElement());
            }
                
        }

        IEnumerator SelectFirstElement()
        {
            // Selection happens one frame after the build.
            yield return null;
            if (GamepadConfig.Instance.GetIsUsingController())
                _uiDropDowns.ElementAt(0).Value.Select();
            // Registers the first drop-down as the start point for input changes, with GamePadBack
            // as the back handler.
            GamepadConfig.Instance.SetCurrentStartOnInputChange(_uiDropDowns.ElementAt(0).Value.GetSelectable(), GamePadBack);
        }

        void GamePadBack(UnityEngine.InputSystem.InputAction.CallbackContext a)
        {
            // Back closes the panel only when every drop-down's selectable has exactly three
            // children; any other count keeps it open.
            foreach (var drop in _uiDropDowns)
            {
                if (drop.Value.GetSelectable() != null && drop.Value.GetSelectable().transform.childCount != 3)
                    return;
            }
            OnHideGameSettingsUi();
        }

        private void SetDropDownsValues()
        {
            //GameMode
            var gameModeValues = (DataConfig.GameSettingMode[])Enum.GetValues(typeof(DataConfig.GameSettingMode));
            var gameMode = CreateDropDown(gameModeValues, "GameMode_");
            // The stored value is found by its position in Enum.GetValues (-1 if absent), while
            // ApplyVariablesToJsonable casts the selected position straight back; the two agree
            // only when the enum values are 0, 1, 2… in that order.
            gameMode.SelectOption(Array.IndexOf(Enum.GetValues(typeof(DataConfig.GameSettingMode)), _jsonableGameStateActiv.gameMode));
            _uiDropDowns.Add("gameMode", gameMode);
            // A mode change rebuilds from a preset, while the other two drop-downs only select
            // mode option 5 and show the warning.
            gameMode.onChangeSelection += OnChangeGameMode;
            //GameStartLocation
            var startLocations = _currentPlanet.spawnPositions;
            var gameStartLocation = CreateDropDown(startLocations, "SpawnLocation_");
            gameStartLocation.SelectOption(_currentPlanet.GetSpawnPositionIndex(_jsonableGameStateActiv.gameStartLocation));
            _uiDropDowns.Add("gameStartLocation", gameStartLocation);
            gameStartLocation.onChangeSelection += OnChangeDropDowns;
            //GameDyingConsequences
            var gameDyingConseqs = (DataConfig.GameSettingDyingConsequences[])Enum.GetValues(typeof(DataConfig.GameSettingDyingConsequences));
            var gameDyingConsequences = CreateDropDown(gameDyingConseqs, "GameSetting_Dying_");
            gameDyingConsequences.SelectOption(Array.IndexOf(Enum.GetValues(typeof(DataConfig.GameSettingDyingConsequences)), _jsonableGameStateActiv.gameDyingConsequences));
            _uiDropDowns.Add("gameDyingConsequences", gameDyingConsequences);
            gameDyingConsequences.onChangeSelection += OnChangeDropDowns;
        }

        private UiDropDownAndHover CreateDropDown<T>(T[] startLocationValues, string localizationCode)
        {
            List<string> labels = new List<string>();
            List<string> descs = new List<string>();
            var dropDown = Instantiate(dropDownAndHoverGameObject, gridLeftContainer.transform).GetComponent<UiDropDownAndHover>();
            dropDown.ClearOptions();
            for (var i = 0; i < startLocationValues.Length; i++)
            {
                var value = startLocationValues[i];
                // Keys are prefix plus the value's string form: prefix GameMode_ and value X give
                // label GameMode_X and description GameMode_Desc_X, and the drop-down's own label
                // is GameMode_Label.
                labels.Add(Localization.GetLocalizedString(localizationCode + value));
                descs.Add(Localization.GetLocalizedString(localizationCode + "Desc_" + value));
            }
            dropDown.AddOptions(labels, descs);
            dropDown.SetLabel(Localization.GetLocalizedString(localizationCode + "Label"));
            return dropDown;
        }

        

        private void SetBoolValues()
        {
            // Enumerates a copy so that replacing the null placeholders inside the loop does not
            // modify the dictionary being enumerated.
            foreach (var uiButton in new Dictionary<string, UiButtonBool>(_uiButtonsBool))
            {
                string fieldName = uiButton.Key;
                // The unboxing cast requires the named field to be a bool.
                bool value = (bool) typeof(JsonableGameState).GetField(fieldName).GetValue(_jsonableGameStateActiv);
                UiButtonBool uiCurrentButton = Instantiate(buttonBoolGameObject, gridRightContainer.transform).GetComponent<UiButtonBool>();
                uiCurrentButton.SetState(value);
                uiCurrentButton.SetButtonBoolLabel(Readable.GetGameSettingsLabel(fieldName));
                uiCurrentButton.SetTooltipText(Readable.GetGameSettingsInfos(fieldName));
                uiCurrentButton.onChangeButtonBool += OnChangeBoolOrFloat;
                _uiButtonsBool[fieldName] = uiCurrentButton;
            }
            
        }

        private void SetFloatValues()
        {
            foreach (var uiSlider in new Dictionary<string, UiSliderFloat>(_uiSlidersFloat))
            {
                string fieldName = uiSlider.Key;
                // Fields are doubles shown on a fixed 0 to 2 float slider; a stored 1.0 puts the
                // handle in the middle.
                var value = (double) typeof(JsonableGameState).GetField(fieldName).GetValue(_jsonableGameStateActiv);
                UiSliderFloat uiCurrentSlider = Instantiate(sliderFloatGameObject, gridLeftContainer.transform).GetComponent<UiSliderFloat>();
                uiCurrentSlider.SetDataForSlider((float) value, 0, 2, Readable.GetGameSettingsLabel(fieldName), Readable.GetGameSettingsInfos(fieldName));
                uiCurrentSlider.onChangeSliderFloat += OnChangeBoolOrFloat;
                _uiSlidersFloat[fieldName] = uiCurrentSlider;
            }
                
        }

        private void ApplyVariablesToJsonable()
        {
            string fieldName = "gameMode";
            typeof(JsonableGameState).GetField(fieldName).SetValue(_jsonableGameStateActiv, (DataConfig.GameSettingMode)_uiDropDowns[fieldName].GetIndexOfSelectedItem());
            fieldName = "gameStartLocation";
            // The start location is stored as the id of the current planet's spawn position at the
            // selected index.
            typeof(JsonableGameState).GetField(fieldName).SetValue(_jsonableGameStateActiv, _currentPlanet.spawnPositions[_uiDropDowns[fieldName].GetIndexOfSelectedItem()].id);
            fieldName = "gameDyingConsequences";
            typeof(JsonableGameState).GetField(fieldName).SetValue(_jsonableGameStateActiv, (DataConfig.GameSettingDyingConsequences)_uiDropDowns[fieldName].GetIndexOfSelectedItem());
            foreach (KeyValuePair<string, UiButtonBool> uiButton in _uiButtonsBool)
            {
                string bField = uiButton.Key;
                typeof(JsonableGameState).GetField(bField).SetValue(_jsonableGameStateActiv, uiButton.Value.GetStatus());
            }
            foreach (KeyValuePair<string, UiSliderFloat> uiSlider in _uiSlidersFloat)
            {
                string fField = uiSlider.Key;
                typeof(JsonableGameState).GetField(fField).SetValue(_jsonableGameStateActiv, uiSlider.Value.GetValue());
            }
        }

        private void SetInteractibleStatus()
        {
            // A read-only panel disables every control and hides validate; GetComponentsInChildren
            // skips inactive children by default.
            foreach (var uiButton in gameObject.GetComponentsInChildren<UiButtonBool>())
                uiButton.GetComponentInChildren<Button>().interactable = _canEdit;
            foreach (var uiSlider in gameObject.GetComponentsInChildren<UiSliderFloat>())
                uiSlider.GetComponentInChildren<Slider>().interactable = _canEdit;
            foreach (var uiDropDown in gameObject.GetComponentsInChildren<UiDropDownAndHover>())
                uiDropDown.GetComponentInChildren<TMP_Dropdown>().interactable = _canEdit;
            buttonValidate.SetActive(_canEdit);
        }

        public JsonableGameState GetJsonableGameState()
        {
            // Flushes widget values into the working copy first; the caller receives that live
            // object, not a copy.
            ApplyVariablesToJsonable();
            return _jsonableGameStateActiv;
        }

        public List<JsonableGameState> GetAllAvailableGameSettings()
        {
            return jsonableGameStatePresests;
        }
        private void OnChangeGameMode(int indexOfSelection)
        {
            // Indices past the preset list are ignored; with five presets (indices 0 to 4), option
            // 5 returns here.
            if (indexOfSelection > jsonableGameStatePresests.Count - 1)
                return;
            var jsonableGameState = Instantiate(jsonableGameStatePresests[indexOfSelection]);
            // The new preset keeps the current planet, and CreateUiWithPreset clones it once more.
            ChangeSelectionPlanet(_currentPlanet, jsonableGameState);
            CreateUiWithPreset(jsonableGameState);
            SetWarningStatus(false);
        }

        public void OnHideGameSettingsUi()
        {
            gameObject.SetActive(false);
            _parent.SetActive(true);
        }

        public void OnClickValidateSettings()
        {
            // Values are applied before invoking, so listeners receive the edited working copy
            // itself.
            ApplyVariablesToJsonable();
            onValidateSettings?.Invoke(_jsonableGameStateActiv);
            gameObject.SetActive(false);
            _parent.SetActive(true);
        }

        private void OnChangeDropDowns(int index = 0)
        {
            _uiDropDowns["gameMode"].SelectOption(5);
            SetWarningStatus(true);
        }
        private void OnChangeBoolOrFloat()
        {
            _uiDropDowns["gameMode"].SelectOption(5);
            SetWarningStatus(true);
        }
        private void SetWarningStatus(bool show)
        {
            warningContainer.SetActive(show);
            // The localized text is refreshed on every show or hide.
            warningContainer.GetComponent<LocalizedText>().UpdateTranslation();
        }

        private void OnChangeUnlockEverything()
        {
            // Switching it on turns five specific unlocks on; switching it off leaves them as they
            // are.
            if (_uiButtonsBool["unlockedEverything"].GetStatus())
            {
                _uiButtonsBool["unlockedAutocrafter"].SetState(true);
                _uiButtonsBool["unlockedDrones"].SetState(true);
                _uiButtonsBool["unlockedSpaceTrading"].SetState(true);
                _uiButtonsBool["unlockedOreExtrators"].SetState(true);
                _uiButtonsBool["unlockedTeleporters"].SetState(true);
            }
        }

        public void ChangeSelectionPlanet(PlanetData planet, JsonableGameState jsonableGameSettings)
        {
            // Keeps the start location only if the planet has a spawn position with exactly that
            // id; otherwise it becomes the planet's first spawn id, or an empty string when the
            // planet has none.
            jsonableGameSettings.planetId = planet.id;
            var spawnRefFound = false;
            foreach (var spawnPos in planet.spawnPositions)
                if (string.CompareOrdinal(jsonableGameSettings.gameStartLocation, spawnPos.id) == 0)
                {
                    spawnRefFound = true;
                    break;
                }
            if (!spawnRefFound)
                jsonableGameSettings.gameStartLocation = planet.spawnPositions.Length != 0 ? planet.spawnPositions[0].id : string.Empty;
        }
    }
}
