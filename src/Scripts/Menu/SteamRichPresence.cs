#region Using Statements
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Netcode;
using Steamworks;
#endregion

namespace SpaceCraft
{
    /// <summary>
    /// Handle Steam rich presence gamejoin.
    /// </summary>
    public class SteamRichPresence : MonoBehaviour
    {
        [SerializeField]
        private string _baseCanvasName = "CanvasBase";

        [SerializeField]
        private string _loadingCanvasName = "CanvasLoading";

        [SerializeField]
        private string _introSceneName = "Intro";

        private static SteamRichPresence _instance;
        private string _currentConnectionString;
        private Callback<GameRichPresenceJoinRequested_t> _gameRichPresenceJoinRequested;

        private void Awake()
        {
            // Only the first instance survives. A duplicate from reloading the scene is destroyed
            // before Start, so it never registers callbacks.
            if (_instance != null)
            {
                DestroyImmediate(this.gameObject);
                return;
            }
            _instance = this;
        }

        private void Start()
        {
            // Kept across scene loads so invites are still handled after going back to the intro
            // scene.
            DontDestroyOnLoad(this.gameObject);
            if (SteamManager.Initialized)
            {
                _gameRichPresenceJoinRequested = Callback<GameRichPresenceJoinRequested_t>.Create(OnGameRichPresenceJoinRequested);

                // Hook into the SceneManager.sceneLoaded event to check for friend invites when the game is loaded
                // If a player receives a friend invite before the game is loaded, we have to wait until the app is fully
                // loaded to join the friend
                SceneManager.sceneLoaded += OnSceneLoaded;
                // A non-empty launch command line means the game was started from an invite. The
                // join waits 0.5 seconds for the scene to set up.
                SteamApps.GetLaunchCommandLine(out var commandLine, 1024);
                if (!string.IsNullOrEmpty(commandLine))
                {
                    _currentConnectionString = commandLine;
                    // Invoked by name, so renaming JoinFriend silently breaks this call.
                    Invoke("JoinFriend", 0.5f);
                }
            }
        }

        /// <summary>
        /// Called when you invite the player into a game and they don't have the game running yet.
        /// </summary>
        /// <param name="pCallback"></param>
        private void OnGameRichPresenceJoinRequested(GameRichPresenceJoinRequested_t pCallback)
        {
            // Ignores a new invite while another is still waiting to be joined.
            if (!string.IsNullOrEmpty(_currentConnectionString))
            {
                return;
            }
            _currentConnectionString = pCallback.m_rgchConnect;

            if (string.CompareOrdinal(SceneManager.GetActiveScene().name, _introSceneName) == 0)
            {
                // Intro scene is already loaded
                JoinFriend();
            }
            else
            {
                // Saves only with no network manager or as host, before leaving the world. Clients
                // don't save.
                if (Unity.Netcode.NetworkManager.Singleton == null || NetworkManager.Singleton.IsServer)
                    Managers.GetManager<SavedDataHandler>().SaveWorldData(null);

                // Invoke delays use scaled time. If the game were paused, the delayed JoinFriend
                // after the intro loads would never run.
                Time.timeScale = 1f;
                // Go to Intro screen then join
                SceneManager.LoadScene(_introSceneName);
            }
        }

        /// <summary>
        /// Called when a player is invited into a game and the game has already been loaded.
        /// </summary>
        private void JoinFriend()
        {
            GameObject baseCanvas = GameObject.Find(_baseCanvasName);
            if (baseCanvas != null)
            {
                baseCanvas.SetActive(false);
            }
            GameObject loadingCanvas = GameObject.Find(_loadingCanvasName);
            if (loadingCanvas != null)
            {
                loadingCanvas.SetActive(true);
            }
            // Included even when inactive. The intro scene must contain it, because it isn't
            // null-checked.
            SaveFilesSelector selector = FindFirstObjectByType<SaveFilesSelector>(FindObjectsInactive.Include);
            Managers.GetManager<SavedDataHandler>().ParseConnectionString(_currentConnectionString);
            // Cleared before joining so the next invite is accepted.
            _currentConnectionString = string.Empty;
            selector.SelectedSaveFile("");
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // The handler is never removed from the static event, so it skips calls after this
            // object is destroyed.
            if (this != null && string.CompareOrdinal(scene.name, _introSceneName) == 0)
            {
                // Clears the "connect" rich presence key when the player is back at the intro
                // screen.
                SteamFriends.SetRichPresence("connect", string.Empty);
                // Check for a friend invite
                if (!string.IsNullOrEmpty(_currentConnectionString))
                {
                    Invoke("JoinFriend", 0.5f);
                }
            }
        }
    }
}
