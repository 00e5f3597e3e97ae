/*
 * Runs networked weather events: the server picks or queues an event and writes its index, start
 * time, asteroid seed and reference position into network variables, and every peer reacts to
 * those values. Call InitMeteoHandler with the event list. Callbacks are wired only once both that
 * list and network spawn exist, whichever comes second. The change handler on the index starts or
 * stops audio and asteroid events. A per-peer coroutine turns elapsed server time into a 0 to 1
 * intensity that drives environment volume, sound, rain particles and terrain wetness.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(MeteoSendInSpace))]
    public class MeteoHandler : NetworkBehaviour
    {
        /// <summary>
        /// Index into _meteoEvents of the running event, with -1 meaning none; it is synced from
        /// the server and its change handler starts and stops an event.
        /// </summary>
        private NetworkVariable<int> _selectedDataMeteoEventIndex =
            new NetworkVariable<int>(-1);

        /// <summary>
        /// Working copy of the list given to InitMeteoHandler, with the MeteoSendInSpace events
        /// appended after it so indices stay stable.
        /// </summary>
        private List<MeteoEventData> _meteoEvents;
        /// <summary>
        /// Boundary between the two parts of _meteoEvents: random launches draw only below it, so
        /// appended events start only through the queue or an explicit launch.
        /// </summary>
        private int _meteoEventsOriginalCount;
        private AsteroidEventData _selectedAsteroidEventData;
        /// <summary>
        /// Scratch environment volume that is destroyed and re-instantiated on each intensity
        /// change, then handed to the environment updater.
        /// </summary>
        private EnvironmentVolumeVariables _referenceEnvDataMeteoEvent;
        private EnvironmentUpdater _environmentUpdater;
        private WorldUnitsHandler _worldUnitsHandler;
        private AsteroidsHandler _asteroidsHandler;
        private PlayerParticles _playerParticles;
        private TerrainVisualsHandler _terrainVisualsHandler;
        private bool _shouldNotRain;
        [Tooltip("Meteo get update every X seconds")]
        public float updateTimer;
        public MeteoSound meteoSound;

        [Tooltip("Try to launch an event Every X Seconds")]
        public float tryToLaunchEventEvery;
        [Tooltip("X chance on hundred to be launched per try")] 
        public float eventChanceOnOneHundred;

        /// <summary>
        /// Server time at which the current event started; GetMeteoLerpValue measures elapsed time
        /// against it.
        /// </summary>
        private NetworkVariable<double>
            _timeNewMeteoSet = new NetworkVariable<double>(0); 

        /// <summary>
        /// Server-side FIFO of pending events with an optional asteroid reference position; it is
        /// not synced, so it exists only on the server.
        /// </summary>
        private List<(MeteoEventData meteoEvent, Vector3? refPosition)> _meteoEventQueue = new List<(MeteoEventData, Vector3?)>();

        /// <summary>
        /// Asteroid seed shared with clients; LaunchSpecificMeteoEvent draws it from 1 to 999998,
        /// so 0 reliably means never set.
        /// </summary>
        private NetworkVariable<uint> _currentSeed = new NetworkVariable<uint>(0);
        private NetworkVariable<Vector3> _asteroidReferencePosition = new NetworkVariable<Vector3>();
        private NetworkVariable<ulong> _asteroidReferenceClient = new NetworkVariable<ulong>();

        /// <summary>
        /// Guards InitNetworkVariables so that the OnNetworkSpawn and InitMeteoHandler paths cannot
        /// subscribe callbacks or start coroutines twice.
        /// </summary>
        private bool _networkInited;

        public override void OnNetworkSpawn()
        {
            Debug.Log("MeteoHandler: Network Spawn!");
            // May return early if InitMeteoHandler has not run yet; InitMeteoHandler retries it
            // once the event list exists.
            InitNetworkVariables();
        }

        public void InitMeteoHandler(List<MeteoEventData> meteoEvents)
        {
            _meteoEvents = new List<MeteoEventData>(meteoEvents);

            _meteoEventsOriginalCount = _meteoEvents.Count;
            var extraMeteoEvents = GetComponent<MeteoSendInSpace>().meteoEvents;

            foreach (var extraMeteoEvent in extraMeteoEvents)
            {
                _meteoEvents.Add(extraMeteoEvent);
            }

            _environmentUpdater = Managers.GetManager<EnvironmentUpdater>();
            _asteroidsHandler = Managers.GetManager<AsteroidsHandler>();
            _terrainVisualsHandler = Managers.GetManager<TerrainVisualsHandler>();
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                _playerParticles = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerParticles();
            });
            _referenceEnvDataMeteoEvent = ScriptableObject.CreateInstance<EnvironmentVolumeVariables>();

            // An update interval of zero would make the idle loop spin every frame, so it falls
            // back to 0.1 s.
            if (updateTimer == 0)
            {
                updateTimer = 0.1f;
            }

            // If spawn already happened before this call, OnNetworkSpawn's attempt found no event
            // list and bailed, so it is retried here.
            if (IsSpawned && NetworkManager != null)
            {
                InitNetworkVariables();
            }
        }

        private void InitNetworkVariables()
        {
            // Every precondition must hold before callbacks are attached; a later call retries
            // after an early return because _networkInited stays false.
            if (_networkInited || _meteoEvents == null
                               || Managers.GetManager<GameSettingsHandler>() == null
                               || Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings() == null)
            {
                return;
            }
            
            _currentSeed.OnValueChanged += (prev, current) => { _asteroidsHandler.Seed = current;};
            // Each variable's handler is invoked by hand with its current value, so a peer that
            // joins mid-event applies state it never saw change.
            if (_currentSeed.Value > 0) _currentSeed.OnValueChanged.Invoke(0, _currentSeed.Value);
            
            _asteroidReferencePosition.OnValueChanged += (prev, current) => { _asteroidsHandler.ReferencePosition = current;};
            if (_asteroidReferencePosition.Value != Vector3.zero) _asteroidReferencePosition.OnValueChanged.Invoke(Vector3.zero, _asteroidReferencePosition.Value);

            _asteroidReferenceClient.OnValueChanged += (prev, current) => { _asteroidsHandler.ReferenceClientId = current;};
            if (_asteroidReferenceClient.Value != 0) _asteroidReferenceClient.OnValueChanged.Invoke(0, _asteroidReferenceClient.Value);

            // Handles the start (any non -1 value) and the end (-1 following a valid index) of an
            // event on every peer.
            _selectedDataMeteoEventIndex.OnValueChanged += (previousValue, newValue) =>
            {
                if (newValue != -1)
                {
                    // Moment when a meteo event get started
                    var meteoEvent = _meteoEvents[_selectedDataMeteoEventIndex.Value];
                    meteoSound.StartMeteoAudio(meteoEvent); // Moment when a sound get started

                    _selectedAsteroidEventData = null;
                    if (meteoEvent.asteroidEventData != null)
                    {
                        // A private copy is made so that the exact instance added to the asteroids
                        // handler can be removed later at event end.
                        _selectedAsteroidEventData = Instantiate(meteoEvent.asteroidEventData);
                    }

                    // Called even when the event has no asteroid data, in which case null is
                    // passed.
                    _asteroidsHandler
                        .AddAsteroidEvent(_selectedAsteroidEventData);

                    if (Application.isEditor && meteoEvent.environmentVolume != null)
                    {
                        Debug.Log("Start Meteo Event " + meteoEvent.environmentVolume.name);
                    }
                }

                if (newValue == -1 && previousValue >= 0)
                {
                    if (_selectedAsteroidEventData != null)
                    {
                        _asteroidsHandler
                            .RemoveAsteroidEvent(_selectedAsteroidEventData);
                    }

                    _selectedAsteroidEventData = null;
                    meteoSound.StopMeteoAudio(); // Moment when a sound get stopped
                }
            };
            // This replay starts sound and asteroids for an event that was already running when
            // this peer initialised.
            if (_selectedDataMeteoEventIndex.Value != -1)
                _selectedDataMeteoEventIndex.OnValueChanged.Invoke(-1, _selectedDataMeteoEventIndex.Value);

            // Only the server rolls for new events; the interval is divided by the game-setting
            // modifier, e.g. 300 s with modifier 2 gives a try every 150 s.
            if (IsServer)
            {
                StartCoroutine(TryToLaunchAnEvent(tryToLaunchEventEvery /
                                                  Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings()
                                                      .GetMeteoOccurenceModifier()));
            }

            StartCoroutine(UpdateMeteo());
            _networkInited = true;
        }

        /// <summary>
        /// Per-peer loop that applies the current event's intensity; it runs every frame during an
        /// event and every updateTimer seconds otherwise.
        /// </summary>
        private IEnumerator UpdateMeteo()
        {
            var wait = new WaitForSeconds(updateTimer);

            while (true)
            {
                // On the server, computing this may reset the index to -1 once the event has
                // ended, so the check below sees the up-to-date value.
                var meteoLerpValue =
                    GetMeteoLerpValue(); // Calculate the lerp there is a risk that _selectedDataMeteoEventIndex.Value get modified during the calculation

                if (_selectedDataMeteoEventIndex.Value != -1)
                {
                    var meteoEvent = _meteoEvents[_selectedDataMeteoEventIndex.Value];

                    // Update only if there is a change somewhere
                    if (meteoLerpValue != 
                        _referenceEnvDataMeteoEvent.lerpValue)
                    {
                        if (meteoEvent.environmentVolume != null)
                        {
                            // The previous copy is destroyed before being replaced, so only one
                            // scratch volume exists at a time.
                            Destroy(_referenceEnvDataMeteoEvent);
                            _referenceEnvDataMeteoEvent =
                                Instantiate(meteoEvent.environmentVolume);
                            
                            // The fresh copy is both destination and start, and the event asset is
                            // the end, weighted by the intensity.
                            EnvironmentVolumeLerper.LerpEnvironmentVariables(_referenceEnvDataMeteoEvent,
                                _referenceEnvDataMeteoEvent,
                                meteoEvent.environmentVolume,
                                meteoLerpValue);
                            
                            _referenceEnvDataMeteoEvent.lerpValue = meteoLerpValue;
                            _referenceEnvDataMeteoEvent.id = "Meteo";
                            _environmentUpdater.SetVolumeData(_referenceEnvDataMeteoEvent);

                            
                        }

                        meteoSound.SetMeteoLerpValue(meteoLerpValue);
                        if (meteoEvent.rainEmission > 0)
                        {
                            // Emission is first reduced for the particle performance level, then
                            // scaled by intensity, e.g. a reduced 200 at intensity 0.25 gives 50.
                            var rainEmission =
                                Performances.ReduceIntAccordingToLevel(meteoEvent.rainEmission,
                                    (int)PlayerMainController.PlayerEffectsType.Particle, 0);
                            if (_playerParticles != null)
                                _playerParticles
                                    .SetRainParticlesEmission(Mathf.Lerp(0f, rainEmission,
                                        meteoLerpValue));
                        }

                        _terrainVisualsHandler.SetTerrainWetness(meteoLerpValue, meteoEvent.wetness);
                        
                    }

                    // Always reset wet particles if it should not rain
                    if (_shouldNotRain && _playerParticles != null)
                    {
                        _playerParticles.SetRainParticlesEmission(0);
                    }
                    
                }

                // The server publishes whatever seed the asteroids handler currently uses, so
                // clients follow changes made outside LaunchSpecificMeteoEvent.
                if (IsServer && _asteroidsHandler.IsActive)
                {
                    _currentSeed.Value = _asteroidsHandler.Seed;
                }

                if (_selectedDataMeteoEventIndex.Value != -1)
                {
                    yield return null;
                }
                // At base, no meteo event, it stay at 0, we do not need to update it frequently
                else
                {
                    yield return wait;
                }
            }
        }

        /// <summary>
        /// Waits 60 s after start before the first try, then retries at the fixed interval forever.
        /// </summary>
        private IEnumerator TryToLaunchAnEvent(float timeRepeat)
        {
            yield return new WaitForSeconds(60);
            var wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                TryToLaunchAnEventLogic();
                yield return wait;
            }
        }

        private void TryToLaunchAnEventLogic()
        {
            // Launch a queued event if there's no current event
            if (_meteoEventQueue.Count > 0 && _selectedDataMeteoEventIndex.Value == -1)
            {
                LaunchSpecificMeteoEvent(_meteoEventQueue[0].meteoEvent, _meteoEventQueue[0].refPosition);
                _meteoEventQueue.RemoveAt(0);
                return;
            }

            if (_meteoEventQueue.Count == 0 && _selectedDataMeteoEventIndex.Value == -1)
            {
                // The roll is in [0, 100), so eventChanceOnOneHundred 10 succeeds about one try in
                // ten, and 0 never succeeds.
                var roll = Random.Range(0f, 100f);
                if (eventChanceOnOneHundred > roll)
                {
                    LaunchRandomMeteoEvent(); // Activate meteo event
                }
            }
        }

        /// <summary>
        /// Picks a random event from the original list whose terraform stage window contains the
        /// current world values.
        /// </summary>
        private void LaunchRandomMeteoEvent()
        {
            if (GameConfig.IsTrailerBuild) return;
            if (_selectedDataMeteoEventIndex.Value != -1) return;
            if (_worldUnitsHandler == null)
            {
                _worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            }
            const int maxAttempts = 100;

            // Up to 100 random draws; if none fits the current stage, or world units are not
            // ready, nothing launches until the next try.
            for (var i = 0; i < maxAttempts; i++)
            {
                var id = Random.Range(0, _meteoEventsOriginalCount);
                var meteoEvent = _meteoEvents[id];


                if (_worldUnitsHandler != null
                    && _worldUnitsHandler.AreUnitsInited()
                    && _worldUnitsHandler.IsWorldValuesAreBetweenStages(meteoEvent.GetMeteoStartTerraformStage(),
                        meteoEvent.GetMeteoStopTerraformStage()))
                {
                    LaunchSpecificMeteoEvent(id);
                    return;
                }
            }
        }

        /// <summary>
        /// Intensity ramps linearly over the first fifth of the duration, holds at 1, then ramps
        /// down over the last fifth, e.g. duration 50: at 5 s it is 0.5, at 25 s it is 1, at 45 s
        /// it is 0.5.
        /// </summary>
        private float GetMeteoLerpValue()
        {
            if (_selectedDataMeteoEventIndex.Value == -1) return 0.0f;

            var meteoEvent = _meteoEvents[_selectedDataMeteoEventIndex.Value];
            var lerpEffectTime = meteoEvent.duration / 5;
            var timeSinceLaunch = (float)(NetworkManager.Singleton.ServerTime.Time - _timeNewMeteoSet.Value);

            // If in first lerp time
            if (timeSinceLaunch < lerpEffectTime)
            {
                return timeSinceLaunch / lerpEffectTime;
            }

            // If in second lerp time
            if (timeSinceLaunch > lerpEffectTime * 4 && timeSinceLaunch < meteoEvent.duration)
            {
                return (meteoEvent.duration - timeSinceLaunch) / lerpEffectTime;
            }

            // If in meteo event fully applied
            if (timeSinceLaunch < meteoEvent.duration)
            {
                return 1.0f;
            }

            // Only the server may end the event; clients keep returning 0 until the synced -1
            // arrives.
            if (IsServer) _selectedDataMeteoEventIndex.Value = -1;
            return 0.0f;
        }

        /// <summary>
        /// Calls from a client are ignored, so queuing works only on the server.
        /// </summary>
        public void QueueMeteoEvent(MeteoEventData meteoEvent, Vector3? refPosition = null)
        {
            if (!IsServer) return;
            _meteoEventQueue.Add((meteoEvent, refPosition));
        }

        /// <summary>
        /// Resolves the event to its index by matching against _meteoEvents; an event not in the
        /// list launches nothing.
        /// </summary>
        public void LaunchSpecificMeteoEvent(MeteoEventData meteoEvent, Vector3? refPosition)
        {
            for (var i = 0; i < _meteoEvents.Count; i++)
            {
                if (_meteoEvents[i] == meteoEvent)
                {
                    if (!IsServer)
                    {
                        // The RPC carries only the index, so on the server the reference position
                        // is chosen from a random player rather than refPosition.
                        LaunchSpecificMeteoEventServerRpc(i);
                        return;
                    }

                    LaunchSpecificMeteoEvent(i, refPosition);
                    return;
                }
            }
        }

        /// <summary>
        /// Any client may request a launch; the index is range-checked because it arrives from the
        /// network.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void LaunchSpecificMeteoEventServerRpc(int meteoEventIndex)
        {
            var networkManager = NetworkManager;
            if (networkManager == null || !networkManager.IsListening)
            {
                return;
            }

            if (_meteoEvents == null || meteoEventIndex < 0 || meteoEventIndex >= _meteoEvents.Count)
            {
                return;
            }

            LaunchSpecificMeteoEvent(meteoEventIndex);
        }

        /// <summary>
        /// Server-side launch that writes the seed, reference position and client, and start time
        /// before the index, so these values are set before the index change that starts the event.
        /// </summary>
        public void LaunchSpecificMeteoEvent(int meteoEventIndex, Vector3? refPosition = null)
        {
            _currentSeed.Value = (uint)Random.Range(1, 999999);
            if (refPosition.HasValue)
            {
                _asteroidReferencePosition.Value = refPosition.Value;
                // With an explicit position, asteroids reference whichever client is nearest to
                // it.
                _asteroidReferenceClient.Value = NetworkUtils.GetNearestClientId(refPosition.Value);
            }
            else
            {
                var players = Managers.GetManager<PlayersManager>().playersControllers;
                var randomIndex = Random.Range(0, players.Count);
                // Picks again at random until a non-null player controller is found.
                while (players[randomIndex] == null)
                {
                    randomIndex = Random.Range(0, players.Count);
                }
                _asteroidReferencePosition.Value = players[randomIndex].transform.position;
                _asteroidReferenceClient.Value = players[randomIndex].OwnerClientId;
            }
            _timeNewMeteoSet.Value = NetworkManager.Singleton.ServerTime.Time;
            _selectedDataMeteoEventIndex.Value = meteoEventIndex;
        }

        /// <summary>
        /// Turns an object sent to space into its matching event and queues it; groups without a
        /// match, or calls on a client, do nothing.
        /// </summary>
        public void SendSomethingInSpace(Group group, Vector3 sentPosition)
        {
            var meteoEvent = GetComponent<MeteoSendInSpace>().GetCorrespondingMeteoEvent(group);
            if (meteoEvent != null)
            {
                QueueMeteoEvent(meteoEvent, sentPosition);
            }
        }

        public void SetIsInLivable(bool isInLivable)
        {
            meteoSound.IsInLivable(isInLivable);
        }

        public void SetShouldNotRain(bool shouldNotRain)
        {
            _shouldNotRain = shouldNotRain;
            meteoSound.IsWhereItShouldNotRain(shouldNotRain);
        }
    }
}
