/*
 * Starts a multiplayer session when the game scene opens. It sets the language, creates the
 * network manager if needed, picks the transport, and joins as a client or starts as host
 * depending on whether a save file name is set. The host checks each connecting client's version
 * and session id and runs two autosave loops. After the planet loads, the game managers are
 * initialized in a fixed order, and clients defer part of that work until their local player
 * starts. When the client connection stops, the game returns to the Intro scene.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using Netcode.Transports;

using Unity.Netcode;
using Unity.Netcode.Transports.UTP;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    /// <summary>
    /// Runs before components with the default order, so language and network setup come before
    /// their own Awake and Start.
    /// </summary>
    [DefaultExecutionOrder(-1)]
    public class SessionController : MonoBehaviour
    {
        public GameObject NetworkManagerPrefab;

        /// <summary>
        /// Interval of the visible autosave; the hidden autosave uses the same interval, offset by
        /// half of it.
        /// </summary>
        private float _autoSaveIntervalInMin = 10f;

        /// <summary>
        /// The stored language option is an index into the localization identifiers.
        /// </summary>
        private void Awake()
        {
            Localization.SetAvailableLanguages(GameConfig.TranslatedLangages);
            Localization.SetCsvName("LocalizationSpaceCrafter");
            var i = GameOptionsUtility.GameOption.Get<GameOptionsUtility.GeneralOption>().language;
            Localization.SetLangage(Localization.GetLangagesIdentifiers()[i]);
        }

        /// <summary>
        /// Without Steam the Unity transport is forced on and set as the active transport; with
        /// Steam the transports stay as configured.
        /// </summary>
        private void Start()
        {
            // Create NetworkManager from prefab if not created yet
            // We have to create it ourselves rather than simply having an instance in each scene, because for dedicated server, the client scene (environment) would be loaded on top of that already existing instance
            if (NetworkManager.Singleton == null)
            {
                Instantiate(NetworkManagerPrefab);
            }

            var isConnectedToSteam = SteamManager.Initialized;

            if (!isConnectedToSteam)
            {
                // Choose between UnityTransport or SteamSockets
                NetworkManager.Singleton.GetComponent<UnityTransport>().enabled = true;
                NetworkManager.Singleton.GetComponent<SteamNetworkingSocketsTransport>().enabled = false;
                NetworkManager.Singleton.NetworkConfig.NetworkTransport = NetworkManager.Singleton.GetComponent<UnityTransport>();
            }

            if (string.IsNullOrEmpty(Managers.GetManager<SavedDataHandler>().saveFileName))
            {
                // join request from MainMenu

                if (isConnectedToSteam)
                {
                    NetworkManager.Singleton.GetComponent<SteamNetworkingSocketsTransport>().ConnectToSteamID = Managers.GetManager<SavedDataHandler>().hostId;
                }
                else // Otherwise, the server information will be from direct connect
                {
                    var addressText = Managers.GetManager<SavedDataHandler>().serverJoinAddress;
                    var port = GameConfig.defaultMultiplayerPort;
                    var portSeparator = addressText.LastIndexOf(':');
                    // The port is split off only when there is a single colon or the colon follows
                    // ']'. For example "example:8000" gives host "example" and port 8000, a
                    // bracketed IPv6 form "[...]:8000" is split at its last colon, and a bare IPv6
                    // form with several colons is kept whole with the default port. If the port
                    // text does not parse, the default port is kept but the suffix is still cut
                    // off.
                    if (portSeparator > 0 && (addressText.IndexOf(':') == portSeparator || addressText[portSeparator - 1] == ']'))
                    {
                        if (ushort.TryParse(addressText.Substring(portSeparator + 1), out var parsedPort))
                        {
                            port = parsedPort;
                        }
                        addressText = addressText.Substring(0, portSeparator);
                    }

                    NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Port = port;
                    NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address = addressText;
                }

                // We add connection data for client so the server can verify the client before accepting a network connection
                NetworkManager.Singleton.NetworkConfig.ConnectionData = Encoding.ASCII.GetBytes($"{Application.version}|{Managers.GetManager<SavedDataHandler>().sessionId}");
                // Lets a refused or ended connection send this client back to Intro.
                NetworkManager.Singleton.OnClientStopped += ClientDisconnected;
                NetworkManager.Singleton.StartClient();
            }
            else // offline request from main menu
            {
                if (!isConnectedToSteam)
                {
                    // Server.conf in the persistent data folder can set the host player name and
                    // port; without that file the default port is used.
                    var serverConfig = Path.Combine(Application.persistentDataPath, "Server.conf");
                    var port = GameConfig.defaultMultiplayerPort;
                    if (File.Exists(serverConfig))
                    {
                        var configuration = JsonUtility.FromJson<ServerConfiguration>(File.ReadAllText(serverConfig));
                        Managers.GetManager<SavedDataHandler>().localPlayerName = configuration.hostPlayerName;
                        port = configuration.hostPort;
                    }
                    NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Port = port;

                    Managers.GetManager<SavedDataHandler>().sessionId = 0; // allow disk multi players on same IP
                }
                else
                {
                    // With Steam the host picks a random id from 0 to 9998, and clients must send
                    // the same id to be approved.
                    Managers.GetManager<SavedDataHandler>().sessionId = UnityEngine.Random.Range(0, 9999);
                }

                NetworkManager.Singleton.NetworkConfig.ConnectionData = Encoding.ASCII.GetBytes($"{Application.version}|{Managers.GetManager<SavedDataHandler>().sessionId}");
                NetworkManager.Singleton.ConnectionApprovalCallback = ApprovalCheck;
                NetworkManager.Singleton.StartHost();
            }

            if (NetworkManager.Singleton.IsServer)
            {
                // Only the server autosaves. The visible loop saves every 10 minutes, and the
                // hidden one starts 5 minutes later, so from minute 10 onward the saves alternate
                // every 5 minutes. Invoke finds StartHiddenAutoSave by name, so renaming that
                // method stops the hidden save.
                StartCoroutine(AutoSave(_autoSaveIntervalInMin * 60));
                Invoke("StartHiddenAutoSave", _autoSaveIntervalInMin * 60 / 2f); // Not datas breaking saving to avoid blocking frame too much (Quite flaky for now (corrupted saves))
            }

            Managers.GetManager<SavedDataHandler>().InitSavedData();

            Managers.GetManager<StaticDataHandler>().LoadStaticData();

            // Runs when the planet has loaded. Static planet data, story events and saved data
            // come first, then the shared systems. The server sets up terrain visuals, evolution,
            // weather and global values at once and frees the player after the local player
            // starts; a client does all of these only after its local player starts.
            Managers.GetManager<PlanetLoader>().planetIsLoaded += delegate
            {
                var planetData = Managers.GetManager<PlanetLoader>().GetPlanetData();
                Managers.GetManager<StaticDataHandler>().LoadStaticPlanetData(planetData);

                Managers.GetManager<StoryEventsHandler>().InitStoryEvents(planetData);

                Managers.GetManager<SavedDataHandler>().LoadSavedData();

                Managers.GetManager<TutorialHandler>().StartTutorial(planetData);

                Managers.GetManager<WaterHandler>().InitWaterVolumes();
                Managers.GetManager<TerrainPerformanceHandler>().InitTerrainsPerformancesHandler();
                Managers.GetManager<EnvironmentUpdater>().InitEnvironmentUpdate();
                Managers.GetManager<AsteroidsHandler>().InitAsteroidsHandler();

                GeneticTraitHandler.Instance.InitAvailableGeneticTraits(planetData.GetAvailableGeneticsTraits());
                Managers.GetManager<MusicsHandler>().InitMusicHandler(planetData.GetPlanetMusicTracks(), planetData.disableMusicsSectorsLimitations);

                if (NetworkManager.Singleton.IsServer)
                {
                    Managers.GetManager<LogisticManager>().InitLogistics();
                    Managers.GetManager<GameSettingsHandler>().AddUnlockedGroups();
                    Managers.GetManager<TerrainVisualsHandler>().InitTerrainVisualsHandler(planetData);

                    // make the evolution of the value in the UI (like air/temperatures/life percentage) depend of the player actions
                    Managers.GetManager<TerraformationEvolutionnersHandler>().AddTerraformationEvolutionners(planetData.GetPlanetEvolutionners());
                    Managers.GetManager<MeteoHandler>().InitMeteoHandler(planetData.GetPlanetMeteoEvents());
                    Managers.GetManager<EnvironmentGlobalValues>().InitEnvironmentGlobalValues(planetData);

                    Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(delegate
                    {
                        Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerCanAct().LiberateAfterPlanetLoading();
                    });
                }
                else
                {
                    Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(delegate
                    {
                        Managers.GetManager<TerrainVisualsHandler>().InitTerrainVisualsHandler(planetData);

                        // make the evolution of the value in the UI (like air/temperatures/life percentage) depend of the player actions
                        Managers.GetManager<TerraformationEvolutionnersHandler>().AddTerraformationEvolutionners(planetData.GetPlanetEvolutionners());
                        Managers.GetManager<MeteoHandler>().InitMeteoHandler(planetData.GetPlanetMeteoEvents());
                        Managers.GetManager<EnvironmentGlobalValues>().InitEnvironmentGlobalValues(planetData);

                        Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerCanAct().LiberateAfterPlanetLoading();
                    });
                }
            };
        }

        /// <summary>
        /// Splits the payload at '|' into version and session id. The client is accepted, with a
        /// player object, only if its version matches this build exactly and its session id equals
        /// the host's; either mismatch returns the version-mismatch reason key. The answer is final
        /// rather than pending.
        /// </summary>
        void ApprovalCheck(NetworkManager.ConnectionApprovalRequest request, NetworkManager.ConnectionApprovalResponse response)
        {
            var payload = Encoding.ASCII.GetString(request.Payload);
            var payloadSplit = payload.Split('|');
            var version = payloadSplit[0];
            var sessionId = Int32.Parse(payloadSplit[1]);

            response.Approved = string.CompareOrdinal(version, Application.version) == 0 && sessionId == Managers.GetManager<SavedDataHandler>().sessionId;
            if (!response.Approved)
            {
                response.Reason = "MENU_Network_Error_version_mismatch";
            }
            else
            {
                response.CreatePlayerObject = true;
            }

            response.Pending = false;
        }

        /// <summary>
        /// Removes the disconnect handler before shutting the network manager down, then calls
        /// GroupsHandler.Init.
        /// </summary>
        void OnDestroy()
        {
            if (NetworkManager.Singleton != null)
            {
                NetworkManager.Singleton.OnClientStopped -= ClientDisconnected;
                NetworkManager.Singleton.Shutdown(false);
                GroupsHandler.Init();
            }
        }

        /// <summary>
        /// The disconnect reason is a localization key and is logged translated. Outside the Intro
        /// scene the cursor is unlocked, the time scale is set back to 1 and Intro is loaded;
        /// inside Intro nothing more happens.
        /// </summary>
        public void ClientDisconnected(bool server)
        {
            if (!string.IsNullOrEmpty(NetworkManager.Singleton.DisconnectReason))
            {
                Debug.Log($"SessionController Error: approval declined reason \"{Localization.GetLocalizedString(NetworkManager.Singleton.DisconnectReason)}\"");
            }

            var activeSceneIsNotIntro = string.Compare(SceneManager.GetActiveScene().name, "Intro") != 0;
            if (activeSceneIsNotIntro)
            {
                CursorStateManager.SetLockCursorStatus(false);
                Time.timeScale = 1;
                SceneManager.LoadScene("Intro");
            }
        }

        /// <summary>
        /// Waits first and then saves, without end, so the first save comes one full interval after
        /// the start; a null file name is passed through to SaveWorldData.
        /// </summary>
        private IEnumerator AutoSave(float timeRepeat, string fileName = null)
        {
            var wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                yield return wait;
                Managers.GetManager<SavedDataHandler>().SaveWorldData(fileName);
            }
        }

        void StartHiddenAutoSave()
        {
            StartCoroutine(AutoSave(_autoSaveIntervalInMin * 60, GameConfig.saveHiddenIdentifier));
        }
    }
}
