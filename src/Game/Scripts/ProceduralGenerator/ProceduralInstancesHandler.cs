/*
 * Tracks spawned procedural generator prefabs per owner, spawns them from scene markers or direct
 * requests, removes them when an owner's instances close, and writes them to and reads them from
 * save data. Instances are kept as (generator index, GameObject) pairs in a dictionary keyed by
 * owner, where owner 0 holds the scene-loaded ones; the index points into the serialized generator
 * array and is what gets saved. LoadInstanceFromScene always ends on the server, because clients
 * forward it through a server RPC. Unloading first deals with players standing inside the instance
 * triggers and strips generated items from their inventories, then tells the generator to unload.
 * IsReady becomes true only after the local player has started, two frames have passed and the
 * generating counter is back to zero.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using Random = Unity.Mathematics.Random;

namespace SpaceCraft
{
    public class ProceduralInstancesHandler : NetworkBehaviour
    {
        /// <summary>
        /// Set when the network object spawns and cleared on destroy only if it still points to
        /// this component.
        /// </summary>
        public static ProceduralInstancesHandler Instance;

        /// <summary>
        /// Each entry pairs a generator prefab with the difficulty it serves. The array position is
        /// saved as the generator index and read back by DeserializeInstances, so reordering or
        /// removing entries changes which prefab a saved instance reloads with.
        /// </summary>
        [SerializeField] private GeneratorData[] _generators;
        // generator, difficulty level

        [SerializeField] private GroupData _proceduralInstanceGeneratorGroup;

        /// <summary>
        /// Set once by CheckIsReady and never reset in this class.
        /// </summary>
        public bool IsReady { get; private set; }

        // server only
        // map of active instances, key is owner identifier and index is to retreive the procedural generator from _generators
        private Dictionary<int, List<(int, GameObject)>> _instances = new Dictionary<int, List<(int, GameObject)>>();

        // Do not use a list, as generation may occur multiple time at the same time
        private int _generatingCount;

        /// <summary>
        /// Creates the owner-0 list for scene-loaded instances, publishes the singleton and
        /// schedules the readiness check for after the local player has started. Dictionary.Add
        /// throws if key 0 is already present, so this must run only once per component.
        /// </summary>
        public override void OnNetworkSpawn()
        {
            // server only
            _instances.Add(0, new List<(int, GameObject)>());

            Debug.Log("ProceduralInstancesHandler: Network Spawn!");

            Instance = this;

            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(delegate
            {
                StartCoroutine(CheckIsReady());
            });
        }

        public override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }

            base.OnDestroy();
        }

        #region public API
        /// <summary>
        /// Callers must pair each increment with one decrement, because CheckIsReady waits for the
        /// count to return to zero before marking the handler ready.
        /// </summary>
        public void IncrementGeneratingCount()
        {
            _generatingCount++;
        }

        public void DecrementGeneratingCount()
        {
            _generatingCount--;
        }

        public int GetGeneratingCount()
        {
            return _generatingCount;
        }

        /// <summary>
        /// Records a client-side instance under its owner and creates the owner's list on first
        /// use; the stored generator index is always 0.
        /// </summary>
        public void RegisterClientInstance(GameObject instance, int owner)
        {
            if (!_instances.ContainsKey(owner))
            {
                _instances[owner] = new List<(int, GameObject)>();
            }
            _instances[owner].Add((0, instance)); // We don't register the index as it does not matter on client
        }

        /// <summary>
        /// Removes the first entry whose GameObject matches and drops the owner's key once its list
        /// is empty. The owner must already be present, since the dictionary indexer throws on a
        /// missing key; a GameObject that is not found leaves everything unchanged.
        /// </summary>
        public void UnRegisterClientInstance(GameObject instance, int owner)
        {
            var ownerInstances = _instances[owner];
            for (var i = 0; i < ownerInstances.Count; i++)
            {
                var go = ownerInstances[i];
                if (go.Item2 == instance)
                {
                    ownerInstances.RemoveAt(i);
                    if (ownerInstances.Count == 0)
                    {
                        _instances.Remove(owner);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Any client, owner or not, may call this to have the server load a scene instance. It
        /// returns silently when there is no NetworkManager, when it is not listening, or when this
        /// peer is neither server nor host.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void LoadInstanceFromSceneServerRpc(int worldObjectId, Vector3 position, Quaternion rotation, int difficultyLevel)
        {
            if (NetworkManager == null)
            {
                return;
            }

            if (!NetworkManager.IsListening)
            {
                return;
            }

            if (NetworkManager.IsServer || NetworkManager.IsHost)
            {
                // server only action
                LoadInstanceFromScene(worldObjectId, position, rotation, difficultyLevel);
            }
        }

        /// <summary>
        /// On a client the request is only forwarded through the RPC. On the server an instance
        /// spawns only when the world object is unknown or still flagged as not to be saved;
        /// because the flag is then cleared, a later call with the same id spawns nothing.
        /// </summary>
        public void LoadInstanceFromScene(int worldObjectId, Vector3 position, Quaternion rotation, int difficultyLevel)
        {
            if (!IsServer)
            {
                LoadInstanceFromSceneServerRpc(worldObjectId, position, rotation, difficultyLevel);
                return;
            }

            var wo = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldObjectId);
            if (wo == null || wo.GetDontSaveMe()) // Ugly but for backward Compatibility
            {
                // Procedural instance world objects seeds must have the same spread as the world seed
                var worldSeed = Managers.GetManager<SavedDataHandler>().GetSavedDataJsonableGameState().GetWorldSeed() * 0.5f;
                // Example: a world seed of 1000 gives 500, and an instance at (3, 4, 0) has length
                // 5, so its seed is 505. Instances at the same distance from the origin get the
                // same seed.
                var instanceSeed = (int)worldSeed + (int)math.length(position);

                if (wo == null)
                {
                    wo = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupViaId(_proceduralInstanceGeneratorGroup.id), worldObjectId, null, true);
                }
                wo.SetDontSaveMe(false);

                // Scene instances always go under owner 0, which IsInsideAnInstance skips by
                // default.
                LoadInstance(0, position, rotation, difficultyLevel, instanceSeed);
            }
        }

        /// <summary>
        /// Picks a generator whose difficulty equals the requested level, using a random generator
        /// seeded by the instance seed so that the same seed picks the same prefab. Example:
        /// difficulties [1, 2, 1] with level 1 give candidates [0, 2], and NextInt(0, 2) selects
        /// one of them. With no match the index stays 0 and the first generator is used; an empty
        /// array spawns nothing.
        /// </summary>
        public void LoadInstance(int owner, Vector3 position, Quaternion rotation, int difficultyLevel, int seed = 0)
        {
            var generatorIndex = 0;
            var candidates = new List<int>();
            for (var i = 0; i < _generators.Length; i++)
            {
                if (_generators[i].difficulty == difficultyLevel)
                {
                    candidates.Add(i);
                }
            }

            if (candidates.Count > 0)
            {
                var random = new Random((uint)seed);
                generatorIndex = candidates[random.NextInt(0, candidates.Count)];
            }

            if (generatorIndex < _generators.Length)
            {
                var go = Instantiate(_generators[generatorIndex].generator, position, rotation);
                go.GetComponent<NetworkObject>().Spawn(true);

                go.GetComponent<GenerateOnTrigger>().SetSeed(seed);
                go.GetComponent<GenerateOnTrigger>().SetOwner(owner);

                if (!_instances.ContainsKey(owner))
                {
                    _instances[owner] = new List<(int, GameObject)>();
                }
                // SerializeInstances later writes this pair, and the index in it identifies the
                // prefab.
                _instances[owner].Add((generatorIndex, go));
            }
        }

        /// <summary>
        /// Each UnloadInstance call removes the entry at index 0, either in its null-object branch
        /// or through removeFromList, so the loop ends once the list is empty and the key can then
        /// be removed. Players found inside any of these instances respawn at respawnPosition.
        /// </summary>
        public void UnloadInstances(int owner, Vector3 respawnPosition)
        {
            if (_instances.ContainsKey(owner)) // Cause this method happens on CloseInstance event wich may happen for other than the unique host
            {
                while (_instances[owner].Count > 0)
                {
                    UnloadInstance(owner, 0, respawnPosition, true, true);
                }
                _instances.Remove(owner);
            }
        }

        /// <summary>
        /// Expects a valid owner and index. Players are handled before the generator unloads, and
        /// the entry stays in the list until the very end, so IsGeneratedByAnInstance can still
        /// match this instance's items while inventories are cleaned.
        /// </summary>
        private void UnloadInstance(int owner, int index, Vector3 respawnPosition, bool removeFromList = true, bool cleanInventory = true)
        {
            var mapValue = _instances[owner][index];

            if (mapValue.Item2 == null) // cause it has already being unloaded via trigger exit event and respawn
            {
                _instances[owner].RemoveAt(index);
                return;
            }

            var generateOnTrigger = mapValue.Item2.GetComponent<GenerateOnTrigger>();

            var localPlayersControllers = Managers.GetManager<PlayersManager>().playersControllers;
            // Holds the ids of local players, so that the saved data of the same players is
            // skipped in the remote pass.
            var handledOwners = new HashSet<ulong>();

            // local players
            for (var i = 0; i < localPlayersControllers.Count; i++)
            {
                var plSelf = localPlayersControllers[i];
                handledOwners.Add(plSelf.id);

                // A local player inside the triggers loses generated items from backpack and
                // equipment when cleanInventory is set, then dies and respawns at respawnPosition
                // with the portal-closed status.
                if (generateOnTrigger.IsInsideTriggers(plSelf.transform.position))
                {
                    if (cleanInventory)
                    {
                        CheckAndRemoveInventoryForGeneratedObjects(plSelf.GetPlayerBackpack().GetInventory());
                        CheckAndRemoveInventoryForGeneratedObjects(plSelf.GetPlayerEquipment().GetInventory());
                    }
                    plSelf.GetPlayerStatus().DieAndRespawn(false, DyingConsequencesHandler.Status.PortalClosed, respawnPosition);
                }
            }

            // remote players
            var lastLoadedStates = Managers.GetManager<SavedDataHandler>().GetLastLoadedPlayerData();
            // Players known only from the last loaded save data are not killed; instead their
            // stored position moves to the first livable position and their inventory and
            // equipment are cleaned the same way.
            for (var i = 0; i < lastLoadedStates.Count; i++)
            {
                var state = lastLoadedStates[i];
                if (!handledOwners.Contains(state.id))
                {
                    if (generateOnTrigger.IsInsideTriggers(state.GetPlayerPosition()))
                    {
                        state.playerPosition = DataTreatments.Vector3ToString(PlayerStatus.GetFirstLivablePosition());
                        if (cleanInventory)
                        {
                            CheckAndRemoveInventoryForGeneratedObjects(InventoriesHandler.Instance.GetInventoryById(state.inventoryId));
                            CheckAndRemoveInventoryForGeneratedObjects(InventoriesHandler.Instance.GetInventoryById(state.equipmentId));
                        }
                    }
                }
            }

            generateOnTrigger.Unload(true, removeFromList);
            if (removeFromList)
            {
                _instances[owner].RemoveAt(index);
            }
        }

        public bool GetHasInstances(int owner)
        {
            if (!_instances.ContainsKey(owner))
            {
                return false;
            }

            return _instances[owner].Count > 0;
        }

        /// <summary>
        /// Nothing is removed when the current settings have no dying consequences; if there is no
        /// settings handler or no current settings, cleaning goes ahead. The loop runs from the
        /// last item backward so that, if removal shrinks the same list, the items not yet visited
        /// keep their indices.
        /// </summary>
        private void CheckAndRemoveInventoryForGeneratedObjects(Inventory inventory)
        {
            if (Managers.GetManager<GameSettingsHandler>() != null && Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings() != null && Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetDyingConsequences() == DataConfig.GameSettingDyingConsequences.NoConsequences)
            {
                return;
            }


            var woInInventory = inventory.GetInsideWorldObjects();
            for (int i = woInInventory.Count - 1; i >= 0; i--)
            {
                var io = woInInventory[i];
                if (IsGeneratedByAnInstance(io.GetId()))
                {
                    InventoriesHandler.Instance.RemoveItemFromInventory(io, inventory);
                }
            }
        }

        /// <summary>
        /// Sets IsReady once and then ends; while the counter stays above zero it keeps yielding
        /// every frame.
        /// </summary>
        private IEnumerator CheckIsReady()
        {
            // At least for a few frames
            for (var i = 0; i < 2; i++)
                yield return null;

            // Then after all instances spawning are finished
            while (_generatingCount > 0)
                yield return null;

            IsReady = true;
        }

        /// <summary>
        /// Asks each live generator, across every owner's list, whether it produced the id.
        /// Destroyed entries are skipped, and the first match returns true.
        /// </summary>
        public bool IsGeneratedByAnInstance(int id)
        {
            foreach (var instance in _instances)
            {
                foreach (var generated in instance.Value)
                {
                    if (generated.Item2 == null)
                    {
                        continue;
                    }
                    var generateOnTrigger = generated.Item2.GetComponent<GenerateOnTrigger>();
                    if (generateOnTrigger.IsGeneratedByThisInstance(id))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// With the default flag only instances of non-zero owners are tested; pass false to
        /// include the scene-loaded owner 0.
        /// </summary>
        public bool IsInsideAnInstance(Vector3 position, bool onlyTemporaryInstances = true)
        {
            foreach (var instance in _instances)
            {
                if (onlyTemporaryInstances && instance.Key == 0) // For now only consider temporary instances and not the scene loaded ones
                {
                    continue;
                }

                foreach (var generated in instance.Value)
                {
                    if (generated.Item2 != null && generated.Item2.GetComponent<GenerateOnTrigger>().IsInsideTriggers(position))
                    {
                        return true; // We do not need associate the drop to the owner, as only for temporary instances
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the world object's id to the dropped list of the first live instance in each
        /// owner's list whose triggers contain its position. The break leaves only the inner loop,
        /// so the scan goes on to the next owner.
        /// </summary>
        public void CheckIfDroppedObjectIsInsideAnInstance(WorldObject wo)
        {
            foreach (var instance in _instances)
            {
                foreach (var generated in instance.Value)
                {
                    if (generated.Item2 == null)
                    {
                        continue;
                    }
                    var generateOnTrigger = generated.Item2.GetComponent<GenerateOnTrigger>();
                    if (generateOnTrigger.IsInsideTriggers(wo.GetPosition()))
                    {
                        generateOnTrigger.GetDroppedNetworkObjectIds().Add(wo.GetId());
                        break; // Found the instance were the dropped WO is inside
                    }
                }
            }
        }

        /// <summary>
        /// Hands prop generation to the owner's first instance. The owner must have a list, and an
        /// empty list does nothing; the random state is passed by reference so the caller's
        /// sequence advances.
        /// </summary>
        public void GenerateRandomPropsFromRoot(int owner, GameObject root, ref Random random)
        {
            if (_instances[owner].Count > 0)
            {
                _instances[owner][0].Item2.GetComponent<GenerateOnTrigger>().GenerateExternalProps(root, ref random);
            }
        }

        /// <summary>
        /// Produces one record per live instance, holding the owner, generator index, seed,
        /// generation flag, generated and dropped id lists, position and rotation. Destroyed
        /// entries are left out.
        /// </summary>
        public List<JsonableProceduralInstance> SerializeInstances()
        {
            // Joins ids with commas: for example {4, 9} becomes "4,9" and an empty set becomes an
            // empty string. The order follows the set's enumeration.
            string GetListToString(HashSet<int> list)
            {
                var result = string.Empty;
                var first = true;
                foreach (var id in list)
                {
                    if (!first)
                    {
                        result += ",";
                    }
                    first = false;
                    result += id.ToString();
                }
                return result;
            }

            var instancesData = new List<JsonableProceduralInstance>();

            foreach (var instance in _instances)
            {
                foreach (var generated in instance.Value)
                {
                    if (generated.Item2 == null)
                    {
                        continue;
                    }
                    var generateOnTrigger = generated.Item2.GetComponent<GenerateOnTrigger>();

                    instancesData.Add(new JsonableProceduralInstance(instance.Key, generated.Item1, generateOnTrigger.GetSeed(), generateOnTrigger.GetHasGeneratedWorldObjects(), GetListToString(generateOnTrigger.GetGeneratedNetworkObjectIds()), GetListToString(generateOnTrigger.GetDroppedNetworkObjectIds()), DataTreatments.Vector3ToString(generateOnTrigger.transform.position)
                        , DataTreatments.QuaternionToString(generateOnTrigger.transform.rotation)));
                }
            }

            return instancesData;
        }

        /// <summary>
        /// Respawns each saved instance whose generator index is still in range and registers it
        /// under its owner again. If any record's version differs from the current generator
        /// version, all instances are unloaded again without inventory cleaning, every world object
        /// of the generator group is deleted and false is returned; otherwise the result is true.
        /// </summary>
        public bool DeserializeInstances(List<JsonableProceduralInstance> instancesData)
        {

            var needExtraCleaning = false;

            foreach (var data in instancesData)
            {
                if (_generators.Length > data.index)
                {
                    var generator = Instantiate(_generators[data.index].generator, DataTreatments.StringToVector3(data.pos), DataTreatments.StringToQuaternion(data.rot));
                    var generateOnTrigger = generator.GetComponent<GenerateOnTrigger>();
                    generateOnTrigger.GetComponent<NetworkObject>().Spawn(true);
                    generateOnTrigger.InitGeneratedNetworkObjects(data.woIdsGenerated, data.wrecksWOGenerated);
                    generateOnTrigger.InitDroppedNetworkObjects(data.woIdsDropped);
                    generateOnTrigger.SetSeed(data.seed);

                    // Records older than version 3 take the opened world instance's seed as their
                    // owner.
                    if (data.version < 3)
                    {
                        // For backward compatibility
                        data.owner = Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData().GetSeed();
                    }

                    generateOnTrigger.SetOwner(data.owner);

                    if (!_instances.ContainsKey(data.owner))
                    {
                        _instances[data.owner] = new List<(int, GameObject)>();
                    }
                    _instances[data.owner].Add((data.index, generator));

                    if (data.version != GameConfig.proceduralGeneratorsVersion)
                    {
                        needExtraCleaning = true;
                    }
                }
            }

            if (needExtraCleaning)
            {
                foreach (var owner in _instances)
                {
                    // Each list is walked backward so that removing index i leaves the lower
                    // indices valid; any player inside respawns at the origin.
                    for (var i = _instances[owner.Key].Count - 1; i >= 0; i--)
                    {
                        UnloadInstance(owner.Key, i, Vector3.zero, true, false);
                    }
                }

                RemoveAllGeneratorsWOs();

                return false;
            }

            // When no scene instance was restored, leftover generator-group world objects are
            // deleted, so LoadInstanceFromScene finds none and creates each instance again.
            if (!_instances.ContainsKey(0) || _instances[0].Count == 0)
            {
                if (WorldObjectsHandler.Instance.GetFirstWorldObjectOfGroup(GroupsHandler.GetGroupViaId(_proceduralInstanceGeneratorGroup.id)) != null)
                {
                    RemoveAllGeneratorsWOs();
                }
            }

            return true;
        }

        /// <summary>
        /// Collects the ids first and removes them in a second pass, so the collection is not
        /// changed while it is being enumerated. The removal acts directly on the collection
        /// returned by GetAllWorldObjects.
        /// </summary>
        private void RemoveAllGeneratorsWOs()
        {
            var proceduralGenerators = GroupsHandler.GetGroupViaId(_proceduralInstanceGeneratorGroup.id);
            var worldObjects = WorldObjectsHandler.Instance.GetAllWorldObjects();
            var idsToRemove = new List<int>();
            foreach (var item in worldObjects)
            {
                if (item.Value.GetGroup() == proceduralGenerators)
                {
                    idsToRemove.Add(item.Key);
                }
            }
            foreach (var id in idsToRemove)
            {
                worldObjects.Remove(id);
            }
        }

        #endregion

        #region Internal

        /// <summary>
        /// Inspector entry for one generator: the prefab to instantiate and the difficulty that
        /// LoadInstance matches; type is not read in this class.
        /// </summary>
        [System.Serializable]
        private struct GeneratorData
        {
            public GameObject generator;
            public int difficulty;
            public int type; // Could be either planet, asteroid, land ... not yet used
        }

        #endregion
    }
}
