using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SpaceCraft
{
    // The main menu's choice of a save: the saves page lists each save of the data folder as a button named by the save;
    // the chosen save becomes the one the session plays, and the game scene is loaded.
    // An empty name joins the game of another player (the address or host is set beforehand on SavedDataHandler).
    // A new save first goes through the game settings window; validating it writes the new save file, then plays it.
    public class SaveFilesSelector : MonoBehaviour
    {
        public GameObject loadingContainer;
        public GameSettingsUi gameSettingsUi;
        public GameObject saveFilesList;
        public Button saveFileButton;

        private string _newSaveFileName;

        private void Start()
        {
            foreach (string saveFilePath in Directory.GetFiles(Application.persistentDataPath, "*.json"))
            {
                string saveFileName = Path.GetFileNameWithoutExtension(saveFilePath);
                Button button = Instantiate(saveFileButton, saveFilesList.transform);
                button.name = saveFileName;
                button.GetComponentInChildren<TMP_Text>(true).text = saveFileName;
                button.onClick.AddListener(() => SelectedSaveFile(saveFileName));
            }
        }

        public void SelectedSaveFile(string saveFileName)
        {
            Managers.GetManager<SavedDataHandler>().SetSaveFileName(saveFileName);
            if (loadingContainer != null)
            {
                loadingContainer.SetActive(true);
            }
            SceneManager.LoadScene(GameConfig.mainSceneName);
        }

        public void NewSaveFile(string saveFileName)
        {
            _newSaveFileName = saveFileName;
            gameSettingsUi.onValidateSettings = OnNewGameSettingsValidated;
            gameSettingsUi.ShowGameSettingsUi(true, gameObject);
        }

        private void OnNewGameSettingsValidated(JsonableGameState gameSettings)
        {
            Managers.GetManager<StaticDataHandler>().LoadStaticData();
            PlanetData planet = gameSettingsUi.planets.GetPlanetList().First(p => p.id == gameSettings.planetId);
            JSONExport.CreateNewSaveFile(_newSaveFileName, gameSettings, planet);
            SelectedSaveFile(_newSaveFileName);
        }
    }
}
