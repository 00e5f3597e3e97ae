using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    // The main menu's choice of a save: the chosen save becomes the one the session plays, and the game scene is loaded.
    // An empty name joins the game of another player (the address or host is set beforehand on SavedDataHandler).
    public class SaveFilesSelector : MonoBehaviour
    {
        public GameObject loadingContainer;

        public void SelectedSaveFile(string saveFileName)
        {
            Managers.GetManager<SavedDataHandler>().SetSaveFileName(saveFileName);
            if (loadingContainer != null)
            {
                loadingContainer.SetActive(true);
            }
            SceneManager.LoadScene(GameConfig.mainSceneName);
        }
    }
}
