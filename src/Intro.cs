/*
 * Drives the title screen. Awake picks the language from saved options and refreshes translated
 * texts, and Start shows the main menu and switches widgets on or off depending on whether
 * SteamManager is initialized. The Show methods change which panels are active, and the other
 * public methods are button targets that open fixed web pages or quit. Execution order -1 makes
 * its Awake and Start run before scripts left at the default order, so the language is set before
 * they read it.
 */
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Behaviour = UnityEngine.Behaviour;
using static SpaceCraft.EventTriggerCallbackData;

namespace SpaceCraft
{
    [DefaultExecutionOrder(-1)]
    public class Intro : MonoBehaviour
    {
        public GameObject saveFilesContainer;
        public GameObject baseContainer;
        public GameObject loadingContainer;
        public GameObject optionsMenu;
        public GameObject prologueSubtitle;
        public SaveFilesSelector saveFileSelector;
        public GameObject multiplayerButton;
        public GameObject multiplayerMenu;
        public GameObject multiplayerJoindCodeMenu;
        public GameObject socialCorner;
        public GameObject steamButton;
        public GameObject DLCCanvas;
        
        /// <summary>
        /// The language must be set before the texts are refreshed, or they would keep the previous
        /// language.
        /// </summary>
        private void Awake()
        {
            Debug.unityLogger.filterLogType = LogType.Exception;
            Localization.SetAvailableLanguages(GameConfig.TranslatedLangages);
            Localization.SetCsvName("LocalizationSpaceCrafter");
            var languageOption = GameOptionsUtility.GameOption.Get<GameOptionsUtility.GeneralOption>().language;
            // A saved index beyond the list falls back to the first language: with three languages
            // (indices 0 to 2), a saved value of 5 becomes 0.
            if (languageOption > Localization.GetLangagesIdentifiers().Count - 1) languageOption = 0;
            Localization.SetLangage(Localization.GetLangagesIdentifiers()[languageOption]);
            // Only objects found at this moment are refreshed; this overload leaves out inactive
            // objects.
            foreach (LocalizedText localizedText in FindObjectsByType<LocalizedText>(FindObjectsSortMode.None))
            {
                localizedText.UpdateTranslation();
            }
        }
        
        /// <summary>
        /// ShowMainMenu runs first to set the panels to their base state; the platform-dependent
        /// toggles follow.
        /// </summary>
        private void Start()
        {
            ShowMainMenu();
            prologueSubtitle.SetActive(GameConfig.IsPrologue);
            // The plain multiplayer button and the join-code menu are exclusive: the first shows
            // only without Steam, the second only with it.
            multiplayerButton.SetActive(!SteamManager.Initialized);
            multiplayerJoindCodeMenu.SetActive(SteamManager.Initialized);
            steamButton.SetActive(SteamManager.Initialized);
            DLCCanvas.SetActive(SteamManager.Initialized);
            // When the join-code menu is hidden, the first child of the save-files container has
            // its bottom offset set to 85 to change its layout.
            if (!multiplayerJoindCodeMenu.activeSelf)
            {
                var rt = saveFilesContainer.transform.GetChild(0).GetComponent<RectTransform>();
                rt.offsetMin = new Vector2(rt.offsetMin.x, 85f);
            }
        }

        /// <summary>
        /// Resets the menu to its base state. It is also called from Start, so it decides the
        /// initial layout.
        /// </summary>
        public void ShowMainMenu()
        {
            baseContainer.SetActive(true);
            socialCorner.SetActive(true);
            saveFilesContainer.SetActive(false);
            loadingContainer.SetActive(false);
            optionsMenu.SetActive(false);
            multiplayerMenu.SetActive(false);
        }

        /// <summary>
        /// This leaves the multiplayer menu as it is; only the panels listed here are changed.
        /// </summary>
        public void ShowOptionsMenu()
        {
            saveFilesContainer.SetActive(false);
            baseContainer.SetActive(false);
            loadingContainer.SetActive(false);
            socialCorner.SetActive(false);
            optionsMenu.SetActive(true);
        }

        public void ShowSaveFilesList()
        {
            baseContainer.SetActive(false);
            optionsMenu.SetActive(false);
            socialCorner.SetActive(false);
            saveFilesContainer.SetActive(true);
        }
        
        /// <summary>
        /// The options, save-files and loading panels are not touched here, so they keep whatever
        /// state they had.
        /// </summary>
        public void ShowMultiplayerMenu()
        {
            socialCorner.SetActive(false);
            baseContainer.SetActive(false);
            multiplayerMenu.SetActive(true);
        }

        public void OnClickUpdate()
        {
            Application.OpenURL("https://store.steampowered.com/news/app/YOUR_APP_ID/view/YOUR_NEWS_ID");
        }

        public void OnClickSteam()
        {
            Application.OpenURL("https://store.steampowered.com/developer/ExampleStudio");
        }
        
        public void OnClickTwitter()
        {
            Application.OpenURL("https://twitter.com/ExampleStudio");
        }

        public void OnClickYoutube()
        {
            Application.OpenURL("https://www.youtube.com/@ExampleStudio/videos");
        }

        public void OnClickDLC()
        {
            Application.OpenURL("https://store.steampowered.com/app/YOUR_DLC_APP_ID");
        }

        public void OnQuit()
        {
            Application.Quit();
        }

        /// <summary>
        /// This runs every frame, so any negative target frame rate (the platform default) is set
        /// back to 60 whenever it reappears.
        /// </summary>
        private void Update()
        {
            if (Application.targetFrameRate < 0) Application.targetFrameRate = 60;
        }
    }
}
