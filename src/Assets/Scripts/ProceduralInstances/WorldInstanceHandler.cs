/*
 * Coordinates a networked, additively loaded world-instance scene. The server owns two network
 * variables, the opened instance data and the offered seed/time choices, and every peer reacts to
 * their changes through handlers subscribed in Awake. Clients call the same public methods, which
 * forward to server RPCs that re-enter those methods on the server. Setting opened data loads the
 * scene, starts a per-second countdown and, once loading finishes, places and initialises the
 * scene and opens each registered portal. Clearing it closes the portals, stops coroutines and
 * unloads the scene a few frames later; removing the last portal on the server also clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JetBrains.Annotations;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldInstanceGenerator))]
    public class WorldInstanceHandler : NetworkBehaviour
    {
        /// <summary>
        /// Offered choices as two parallel arrays: index i of seeds pairs with index i of
        /// timeLefts, as filled by UpdateChoices.
        /// </summary>
        public struct InstanceChoices : INetworkSerializable
        {
            public int[] seeds;
            public int[] timeLefts;
            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                // Writes each array as an int count followed by that many ints, seeds first and
                // then timeLefts. A null array is written as count 0, so the reader always sees
                // the same layout.
                if (serializer.IsWriter)
                {
                    if (seeds != null)
                    {
                        var writer = serializer.GetFastBufferWriter();
                        int length = seeds.Length;
                        writer.WriteValueSafe(length);
                        foreach (int i in seeds) 
                        {
                            int index = i;
                            writer = serializer.GetFastBufferWriter();
                            writer.WriteValueSafe(index);
                        }
                    } else {
                        var writer = serializer.GetFastBufferWriter();
                        int length = 0;
                        writer.WriteValueSafe(length);
                    }
                    if (timeLefts != null)
                    {
                        var writer = serializer.GetFastBufferWriter();
                        int length = timeLefts.Length;
                        writer.WriteValueSafe(length);
                        foreach (int i in timeLefts) 
                        {
                            int index = i;
                            writer = serializer.GetFastBufferWriter();
                            writer.WriteValueSafe(index);
                        }
                    } else {
                        var writer = serializer.GetFastBufferWriter();
                        int length = 0;
                        writer.WriteValueSafe(length);
                    }
                }
                else
                {
                    // Reads in the order written. When a count is 0 the matching field is not
                    // assigned and keeps its previous value.
                    var reader = serializer.GetFastBufferReader();
                    reader.ReadValueSafe(out int arrayLength);
                    if (arrayLength > 0)
                    {
                        seeds = new int[arrayLength];
                        for (int i = 0; i < arrayLength; ++i)
                        {
                            reader = serializer.GetFastBufferReader();
                            reader.ReadValueSafe(out int entry);
                            seeds[i] = entry;
                        }
                    }
                    reader = serializer.GetFastBufferReader();
                    reader.ReadValueSafe(out int arrayLength2);
                    if (arrayLength2 > 0)
                    {
                        timeLefts = new int[arrayLength2];
                        for (int i = 0; i < arrayLength2; ++i)
                        {
                            reader = serializer.GetFastBufferReader();
                            reader.ReadValueSafe(out int entry);
                            timeLefts[i] = entry;
                        }
                    }
                }
            }
        }
        public event Action<InstanceChoices> OnChoicesUpdated;
        public event Action OnInstanceOpened, OnInstanceClosed;
        /// <summary>
        /// Null means no instance is open. It is assigned only in server branches, and each change
        /// runs the open/close handler set up in Awake.
        /// </summary>
        private NetworkVariable<WorldInstanceData> _openedWorldInstanceData = new NetworkVariable<WorldInstanceData>(null);
        /// <summary>
        /// The default value has null arrays, which GetCurrentChoices reports as no choices.
        /// </summary>
        private NetworkVariable<InstanceChoices> _currentChoices = new NetworkVariable<InstanceChoices>();
        public GameObject positionToInstantiate;
        private Scene _loadedWorldInstanceScene;
        private Action _onWorldInstanceLoaded;
        private WorldInstanceGenerator _worldInstanceGenerator;
        /// <summary>
        /// Filled by RegisterMachinePortalGenerator. Portals are opened in registration order after
        /// a load and closed when the instance is cleared.
        /// </summary>
        private List<MachinePortalGenerator> _allMachinePortalGenerator = new List<MachinePortalGenerator>();
        void Awake()
        {
            // A null value means close. StopAllCoroutines ends the countdown, and it must run
            // before the unload coroutine is started or it would cancel that too. The unload only
            // starts here if a scene was recorded as loaded; a load still in progress unloads
            // itself in its own completion callback.
            _openedWorldInstanceData.OnValueChanged += (oldValue, newValue) => {
                if (newValue == null) {
                    StopAllCoroutines();
                    foreach (MachinePortalGenerator machinePortalGenerator in _allMachinePortalGenerator)
                    {
                        machinePortalGenerator.ClosePortal();
                    }
                    OnInstanceClosed?.Invoke();
                    if (_loadedWorldInstanceScene.isLoaded) {
                        StartCoroutine(UnloadSceneAfterAFewFrames(_loadedWorldInstanceScene.name));
                    }
                } else {
                    LoadWorldInstanceScene(newValue);
                    OnInstanceOpened?.Invoke();
                }
            };
            _currentChoices.OnValueChanged += (oldValue, newValue) => {
                OnChoicesUpdated?.Invoke(newValue);
            };
            _worldInstanceGenerator = GetComponent<WorldInstanceGenerator>();
        }

        public override void OnNetworkSpawn()
        {
            Debug.Log("WorldInstanceHandler: Network Spawn!");
            // The server fires these handlers itself when it assigns the values. A client replays
            // them on spawn: it opens the current instance, passing null as the old value, and
            // publishes the current choices so its state matches the other peers.
            if (!IsServer) 
            {
                if (_openedWorldInstanceData.Value != null)
                {
                    _openedWorldInstanceData.OnValueChanged(null, _openedWorldInstanceData.Value);
                }
                _currentChoices.OnValueChanged(_currentChoices.Value, _currentChoices.Value);
            }
        }

        /// <summary>
        /// Returns null until the server has assigned choices, because the default struct has null
        /// seeds.
        /// </summary>
        public InstanceChoices? GetCurrentChoices()
        {
            if (_currentChoices.Value.seeds != null) 
            {
                return _currentChoices.Value;
            } else {
                return null;
            }
        }

        /// <summary>
        /// On the server, replaces the choices with numChoices fresh seed/time pairs from the
        /// generator; for example, 3 gives two arrays of length 3. The assignment replicates and
        /// fires OnChoicesUpdated on each peer. Clients forward the request by RPC.
        /// </summary>
        public void UpdateChoices(int numChoices)
        {
            if (IsServer)
            {
                int[] seeds = new int[numChoices];
                int[] timeLefts = new int[numChoices];
                for (int i = 0; i < numChoices; i++)
                {
                    var choice = _worldInstanceGenerator.GenerateRandomWorldSeedAndTime();
                    seeds[i] = choice.seed;
                    timeLefts[i] = choice.timeLeft;
                }
                _currentChoices.Value = new InstanceChoices()
                {
                    seeds = seeds,
                    timeLefts = timeLefts
                };
            } else {
                UpdateChoicesServerRpc(numChoices);
            }
        }

        /// <summary>
        /// Any client may call this. It runs UpdateChoices on the server, where the IsServer branch
        /// is taken.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void UpdateChoicesServerRpc(int numChoices)
        {
            UpdateChoices(numChoices);
        }

        public WorldInstanceData GetWorldInstanceDataViaSeed(int seed, int timeLeft, bool loadedFromDb = false)
        {
            return _worldInstanceGenerator.GetWorldInstanceDataViaSeed(seed, timeLeft, loadedFromDb);
        }

        /// <summary>
        /// The server accepts a new instance only while none is open, so a second open request is
        /// ignored until the first is closed. Null is always accepted and closes the current
        /// instance.
        /// </summary>
        public void SetAndOpenWorldInstanceScene(WorldInstanceData worldInstanceData) 
        {
            if (IsServer)
            {
                if (_openedWorldInstanceData.Value == null || worldInstanceData == null)
                {
                    _openedWorldInstanceData.Value = worldInstanceData;
                }
            }
            else
            {
                SetAndOpenWorldInstanceSceneServerRpc(worldInstanceData);
            }
        }

        [ServerRpc(RequireOwnership = false)]
        private void SetAndOpenWorldInstanceSceneServerRpc([CanBeNull] WorldInstanceData worldInstanceData)
        {
            SetAndOpenWorldInstanceScene(worldInstanceData);
        }
        
        /// <summary>
        /// Returns early if a scene with this name is already loaded. Otherwise it starts an
        /// additive async load and the countdown coroutine, started by name with a 1-second
        /// interval. If the opened data became null before loading completed, the new scene is
        /// unloaded instead of initialised.
        /// </summary>
        private void LoadWorldInstanceScene(WorldInstanceData worldInstanceData) 
        {
            for (int i = 0; i < SceneManager.sceneCount; i++) {
                if (SceneManager.GetSceneAt(i).name == worldInstanceData.GetSceneName()) {
                    return;
                }
            }
            string sceneName = worldInstanceData.GetSceneName();
            AsyncOperation asyncOp = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            StartCoroutine("ReduceTimeOpenedWorldInstance", 1f);
            asyncOp.completed += obj => {
                if (_openedWorldInstanceData.Value == null) {
                    StartCoroutine(UnloadSceneAfterAFewFrames(sceneName));
                    return;
                }
                HandleDataAfterLoad(obj);
            };
        }

        /// <summary>
        /// Moves each root of the new scene to positionToInstantiate, then initialises the scene
        /// with the opened data. Wrecks and shared props are generated only on the server, and only
        /// when GetLoadedFromDb is false. Every portal is then opened toward the scene's spawn
        /// location, with isFirst true for the first registered portal only. Finally the roots are
        /// shown only if the active player's position is inside an instance.
        /// </summary>
        private void HandleDataAfterLoad(AsyncOperation obj)
        {
            _loadedWorldInstanceScene = SceneManager.GetSceneByName(_openedWorldInstanceData.Value.GetSceneName());
            foreach (GameObject root in _loadedWorldInstanceScene.GetRootGameObjects())
            {
                root.transform.position = positionToInstantiate.transform.position;
            }
            WorldInstanceScene worldInstanceSceneCmp = GetWorldInstanceSceneCmp();
            worldInstanceSceneCmp.InitSceneVariables(_openedWorldInstanceData.Value, IsServer && !_openedWorldInstanceData.Value.GetLoadedFromDb());
            GameObject spawnLocation = worldInstanceSceneCmp.GetPlayerSpawnLocation();
            bool isFirst = true;
            foreach (MachinePortalGenerator machinePortalGenerator in _allMachinePortalGenerator)
            {
                machinePortalGenerator.OpenPortal(worldInstanceSceneCmp, spawnLocation, isFirst);
                isFirst = false;
            }
            SetWorldInstanceActive(ProceduralInstancesHandler.Instance.IsInsideAnInstance(Managers.GetManager<PlayersManager>().GetActivePlayerController().transform.position, true));
        }

        /// <summary>
        /// Toggles every root object of the scene recorded by HandleDataAfterLoad.
        /// </summary>
        public void SetWorldInstanceActive(bool active) 
        {
            foreach (GameObject root in _loadedWorldInstanceScene.GetRootGameObjects())
            {
                root.SetActive(active);
            }
        }

        /// <summary>
        /// Applies on a spawned server that has an instance open. It asks
        /// ProceduralInstancesHandler to unload instances for this seed, passing a point 7 units
        /// above the first registered portal, or Vector3.zero when none are registered. It then
        /// clears the data, which runs the close handler on every peer. In every other case the
        /// request goes through the RPC.
        /// </summary>
        public void UnloadInstance()
        {
            if (IsServer && IsSpawned)
            {
                if (_openedWorldInstanceData.Value != null)
                {
                    ProceduralInstancesHandler.Instance.UnloadInstances(_openedWorldInstanceData.Value.GetSeed(), _allMachinePortalGenerator.Count > 0 ? _allMachinePortalGenerator[0].transform.position + Vector3.up * 7 : Vector3.zero);
                    _openedWorldInstanceData.Value = null;
                }
            }
            else
            {
                UnloadInstanceServerRpc();
            }
        }
        
        [ServerRpc(RequireOwnership = false)]
        private void UnloadInstanceServerRpc()
        {
            UnloadInstance();
        }

        /// <summary>
        /// Returns the first WorldInstanceScene found under any root of the loaded scene, or null
        /// if there is none.
        /// </summary>
        private WorldInstanceScene GetWorldInstanceSceneCmp()
        {
            foreach (GameObject root in _loadedWorldInstanceScene.GetRootGameObjects())
            {
                if (root.GetComponentInChildren<WorldInstanceScene>() != null) 
                {
                    return root.GetComponentInChildren<WorldInstanceScene>();
                }
            }
            return null;
        }

        public WorldInstanceData GetOpenedWorldInstanceData()
        {
            return _openedWorldInstanceData.Value;
        }

        /// <summary>
        /// Lowers the opened data's time left by 1 every timeRepeat seconds. The loop never exits
        /// by itself; StopAllCoroutines in the close handler ends it.
        /// </summary>
        IEnumerator ReduceTimeOpenedWorldInstance(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                _openedWorldInstanceData.Value.SetTimeLeft(_openedWorldInstanceData.Value.GetTimeLeft() - 1);
                yield return wait;
            }
        }

        public void RegisterMachinePortalGenerator(MachinePortalGenerator machinePortalGenerator)
        {
            _allMachinePortalGenerator.Add(machinePortalGenerator);
        }

        /// <summary>
        /// Removing the last portal on the server unloads the instance.
        /// </summary>
        public void UnregisterMachinePortalGenerator(MachinePortalGenerator machinePortalGenerator)
        {
            _allMachinePortalGenerator.Remove(machinePortalGenerator);
            if (IsServer && _allMachinePortalGenerator.Count == 0)
            {
                UnloadInstance();
            }
        }

        /// <summary>
        /// Appends the localized location prefix, a space and the opened seed's label. It needs an
        /// opened instance.
        /// </summary>
        public void GetCurrentInstanceLabel(StringBuilder sb)
        {
            sb.Append(Localization.GetLocalizedString("Ui_instances_location"));
            sb.Append(" ");
            sb.Append(_openedWorldInstanceData.Value.GetSeedLabel());
        }

        /// <summary>
        /// Waits five frames, then starts an async unload of the named scene with
        /// UnloadAllEmbeddedSceneObjects.
        /// </summary>
        IEnumerator UnloadSceneAfterAFewFrames(string name)
        {
            for (int i = 0; i < 5; i++)
            {
                yield return null;
            }
            SceneManager.UnloadSceneAsync(name, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
        }
    }
}
