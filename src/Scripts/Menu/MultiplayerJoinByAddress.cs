using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    // The main menu's multiplayer page: the address typed in its field (host or host:port) is the server to join, and its
    // join button starts the game scene as that server's client (no save of this machine is played).
    public class MultiplayerJoinByAddress : MonoBehaviour
    {
        public TMP_InputField addressInput;
        public SaveFilesSelector saveFilesSelector;

        public void OnClickJoin()
        {
            Managers.GetManager<SavedDataHandler>().serverJoinAddress = addressInput.text;
            saveFilesSelector.SelectedSaveFile(string.Empty);
        }
    }
}
