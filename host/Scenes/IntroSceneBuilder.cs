using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The main menu scene "Intro": the menu (Intro and the containers it shows and hides), the save choice
    // (SaveFilesSelector: its list and the prefab of a save's button) with its new-game settings window (GameSettingsUi),
    // the gamepad's GamepadConfig, the menu's keys (IntroPressKeys: F1 opens the data folder) and the handlers the game
    // keeps across scenes (SavedDataHandler, StaticDataHandler, SteamRichPresence: a Steam invite's join).
    public class IntroSceneBuilder
    {
        public const string SceneName = "Intro";

        private readonly GameAssets _assets;

        public IntroSceneBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public void Build(Scene scene)
        {
            GameObject handlers = new GameObject("SavedDataHandler");
            handlers.AddComponent<SavedDataHandler>();
            GameObject staticData = new GameObject("StaticDataHandler");
            staticData.AddComponent<StaticDataHandler>().staticAvailableObjects = _assets.StaticAvailableObjects;

            GamepadConfigBuilder.EventSystem(_assets.Controls);
            new GameObject("SteamRichPresence").AddComponent<SteamRichPresence>();
            GameObject pressKeys = new GameObject("IntroPressKeys");
            pressKeys.AddComponent<IntroPressKeys>();
            PlayerInput keys = pressKeys.AddComponent<PlayerInput>();
            keys.defaultActionMap = "Intro";
            keys.actions = _assets.Controls.Asset;

            GameObject canvas = Ui.Canvas("Canvas");
            GameObject loading = Ui.Node("LoadingContainer", canvas, false);
            Ui.Text("Loading", loading, "Loading...");
            SaveFilesSelector selector = Ui.Node("SaveFilesSelector", canvas).AddComponent<SaveFilesSelector>();
            selector.loadingContainer = loading;
            selector.gameSettingsUi = BuildGameSettings(canvas);
            GamepadConfigBuilder.Build(canvas, _assets.Controls);

            GameObject saveFiles = Ui.Node("SaveFilesContainer", canvas, false);
            selector.saveFilesList = Ui.Node("SaveFilesList", saveFiles);
            selector.saveFileButton = Objects.CreatePrefab("SaveFile", root =>
            {
                root.AddComponent<RectTransform>();
                root.AddComponent<Button>();
                Ui.Text("Label", root);
            }).GetComponent<Button>();

            Intro intro = new GameObject("Intro").AddComponent<Intro>();
            intro.saveFilesContainer = saveFiles;
            intro.baseContainer = Ui.Node("BaseContainer", canvas);
            intro.loadingContainer = loading;
            intro.optionsMenu = Ui.Node("OptionsMenu", canvas, false);
            intro.prologueSubtitle = Ui.Node("PrologueSubtitle", canvas, false);
            intro.saveFileSelector = selector;
            intro.multiplayerButton = Ui.Node("MultiplayerButton", intro.baseContainer);
            intro.multiplayerMenu = Ui.Node("MultiplayerMenu", canvas, false);
            intro.multiplayerJoindCodeMenu = Ui.Node("MultiplayerJoinCodeMenu", intro.multiplayerMenu, false);
            intro.socialCorner = Ui.Node("SocialCorner", canvas);
            intro.steamButton = Ui.Node("SteamButton", intro.socialCorner, false);
            intro.DLCCanvas = Ui.Node("DLCCanvas", canvas, false);
            MainMenuBuilder.Build(intro, _assets);
        }

        // The new-game settings window (hidden until a new save is chosen): the presets, the planets, the prefabs of
        // its settings, their two grids, the warning shown once a setting differs from the preset, and the validate button.
        private GameSettingsUi BuildGameSettings(GameObject canvas)
        {
            GameObject window = Ui.Node("GameSettings", canvas, false);
            GameSettingsUi settings = window.AddComponent<GameSettingsUi>();
            settings.titleText = Ui.Text("Title", window);
            settings.jsonableGameStatePresests = new List<JsonableGameState>(_assets.GameSettingsPresets);
            settings.planets = _assets.PlanetList;
            settings.dropDownAndHoverGameObject = GameSettingsPrefabs.DropDown();
            settings.buttonBoolGameObject = GameSettingsPrefabs.ButtonBool();
            settings.sliderFloatGameObject = GameSettingsPrefabs.SliderFloat();
            settings.gridLeftContainer = Ui.Node("GridLeft", window);
            settings.gridLeftContainer.AddComponent<GridLayoutGroup>();
            settings.gridRightContainer = Ui.Node("GridRight", window);
            settings.gridRightContainer.AddComponent<GridLayoutGroup>();
            settings.warningContainer = Ui.Text("Warning", window).gameObject;
            settings.warningContainer.AddComponent<LocalizedText>().textId = "Menu_GameSettings_warning";
            settings.buttonValidate = Ui.Button("Validate", window, settings.OnClickValidateSettings, "Validate").gameObject;
            return settings;
        }
    }
}
