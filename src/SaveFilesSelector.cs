using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    // The main menu's choice of a save: the chosen save becomes the one the session plays, and the game scene is loaded.
    // An empty name joins the game of another player (the address or host is set beforehand on SavedDataHandler).
    // A new save first goes through the game settings window; validating it writes the new save file, then plays it.
    public class SaveFilesSelector : MonoBehaviour
    {
        public GameObject loadingContainer;
        public GameSettingsUi gameSettingsUi;

        private string _newSaveFileName;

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
