/*
 * Creates networked animal populations for spawner markers, keyed by the world object id of each
 * marker's parent. A client registers a marker and the server counts registrations per id. On the
 * first registration, the server asks that client for the marker's data, and the client answers
 * with a second server call. The server then instantiates the spawner prefab, fills its linked
 * inventory with seeded DNA sequences, and clears it all again once every registration for that id
 * is gone.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldAnimalSpawnerHandler : NetworkBehaviour
    {
        /// <summary>
        /// The field is set on network spawn and cleared only when that same instance is destroyed.
        /// </summary>
        public static WorldAnimalSpawnerHandler Instance;

        [SerializeField]
        private GameObject _spawner;

        /// <summary>
        /// This maps a world object id to the number of live registrations the server has received
        /// for it, across all clients.
        /// </summary>
        private Dictionary<int, int> _spawnersCount = new Dictionary<int, int>();
        private Dictionary<int, GameObject> _spawnersInstances = new Dictionary<int, GameObject>();
        /// <summary>
        /// This is client-side. It holds each locally registered marker and its id, so the marker's
        /// data can be sent when the server asks.
        /// </summary>
        private Dictionary<WorldAnimalSpawnerData, int> _sourceSpawnersData = new Dictionary<WorldAnimalSpawnerData, int>();

        public override void OnNetworkSpawn()
        {
            Debug.Log("WorldAnimalSpawnerHandler: Network Spawn!");
            Instance = this;
        }

        public override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }

        public void RegisterSpawner(WorldAnimalSpawnerData spawner)
        {
            int woId = spawner.GetComponentInParent<WorldUniqueId>().GetWorldUniqueId();
            // Dictionary.Add throws if the same marker is registered twice.
            _sourceSpawnersData.Add(spawner, woId);
            SpawnerRegisteredServerRpc(woId);
        }

        public void UnregisterSpawner(WorldAnimalSpawnerData spawner)
        {
            if (_sourceSpawnersData.TryGetValue(spawner, out int woId))
            {
                _sourceSpawnersData.Remove(spawner);
                SpawnerUnregisteredServerRpc(woId);
            }
        }

        [ServerRpc(RequireOwnership = false)]
        private void SpawnerRegisteredServerRpc(int woId, ServerRpcParams param = default)
        {
            // Calls that arrive while the network manager is not listening are ignored. The other
            // RPCs use the same guard.
            if (!NetworkManager.IsListening)
            {
                return;
            }

            // Register spawner and Inform client
            if (!_spawnersCount.ContainsKey(woId))
            {
                _spawnersCount[woId] = 0;
                // Inform client
                SendSpawnerDataClientRpc(woId, NetworkUtils.GetSenderClientParams(param));
            }

            // The count goes up for every registration, including the first. For example, two
            // clients with the same marker give a count of 2, and only the first triggers
            // spawning.
            _spawnersCount[woId] = _spawnersCount[woId] + 1;
        }

        [ServerRpc(RequireOwnership = false)]
        private void SpawnerUnregisteredServerRpc(int woId)
        {
            if (!NetworkManager.IsListening)
            {
                return;
            }

            // The population is torn down only when the count drops to zero.
            _spawnersCount[woId] = _spawnersCount[woId] - 1;
            if (_spawnersCount[woId] == 0)
            {
                // Destroy all instances
                _spawnersCount.Remove(woId);
                if (_spawnersInstances.ContainsKey(woId))
                {
                    GameObject instanceToDestroy = _spawnersInstances[woId];
                    Inventory sequenceHolder = InventoriesHandler.Instance.GetInventoryById(WorldObjectsHandler.Instance.GetAllWorldObjects()[woId].GetLinkedInventoryId());
                    // Each removed item is propagated separately, so the emptying reaches other
                    // peers.
                    List<WorldObject> items = sequenceHolder.DestroyAllItemsInside(false);
                    foreach (WorldObject item in items)
                    {
                        sequenceHolder.PropagateModification(item, false);
                    }

                    Destroy(instanceToDestroy);
                    _spawnersInstances[woId] = null;
                }
            }
        }

        /// <summary>
        /// This runs on the client that asked, via the client params built from the original
        /// request. It sends back the first matching local marker's position, quantity range and
        /// traits.
        /// </summary>
        [ClientRpc]
        private void SendSpawnerDataClientRpc(int woId, ClientRpcParams param = default)
        {
            if (!NetworkManager.IsListening)
            {
                return;
            }

            foreach (KeyValuePair<WorldAnimalSpawnerData, int> item in _sourceSpawnersData)
            {
                if (item.Key.GetComponentInParent<WorldUniqueId>().GetWorldUniqueId() == woId)
                {
                    // Server logic sent back to client
                    GeneticTraitData.SerializedData[] traitsToUse = new GeneticTraitData.SerializedData[item.Key.traitsToUse.Length];
                    int index = 0;
                    foreach (GeneticTraitData trait in item.Key.traitsToUse)
                    {
                        traitsToUse[index++] = trait.AsSerializedData();
                    }
                    SpawnAnimalsServerRpc(woId, item.Key.transform.position, item.Key.quantityRange, traitsToUse);
                    break;
                }
            }
        }

        [ServerRpc(RequireOwnership = false)]
        private void SpawnAnimalsServerRpc(int woId, Vector3 position, Vector2Int quantityRange, GeneticTraitData.SerializedData[] traitsToUse)
        {
            if (!NetworkManager.IsListening)
            {
                return;
            }

            // delayed to handle wo being initialized before instantiating
            StartCoroutine(SpawnAnimalsDelayed(woId, position, quantityRange, traitsToUse));
        }

        private IEnumerator SpawnAnimalsDelayed(int woId, Vector3 position, Vector2Int quantityRange, GeneticTraitData.SerializedData[] traitsToUse)
        {
            GameObject instance = Instantiate(_spawner, position, Quaternion.identity);
            instance.GetComponent<WorldUniqueId>().ChangeWorldObjectIdLive(woId);
            _spawnersInstances[woId] = instance;
            // Waiting one frame lets the new instance set up its world object before the linked
            // inventory is read.
            yield return null;

            Inventory inventory = InventoriesHandler.Instance.GetInventoryById(instance.GetComponent<WorldObjectAssociated>().GetWorldObject().GetLinkedInventoryId());

            // Random shared seed between all players on exterior to get consistent population.
            uint worldSeed = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetWorldSeed();
            // For example, a world seed of 1000 at position (2, 9, 3) gives 1000 / 10 + 2 − 3 =
            // 99. The same seed and position therefore always reproduce the same population.
            uint seed = (uint)(worldSeed / Unity.Mathematics.math.abs(position.y + 1) + Unity.Mathematics.math.abs(position.x) - Unity.Mathematics.math.abs(position.z));
            Unity.Mathematics.Random random = new Unity.Mathematics.Random(seed);

            // Traits are grouped by type, so each sequence gets one random choice per type
            // present.
            Dictionary<DataConfig.GeneticTraitType, List<GeneticTraitData.SerializedData>> traits = new Dictionary<DataConfig.GeneticTraitType, List<GeneticTraitData.SerializedData>>();
            foreach (GeneticTraitData.SerializedData trait in traitsToUse)
            {
                if (!traits.ContainsKey(trait.traitType))
                {
                    traits[trait.traitType] = new List<GeneticTraitData.SerializedData>();
                }
                traits[trait.traitType].Add(trait);
            }

            // NextInt excludes its upper bound, so adding 1 makes quantityRange.y inclusive. For
            // example, a range of (2, 4) yields 2, 3 or 4 sequences.
            int num = random.NextInt(quantityRange.x, quantityRange.y + 1);
            for (int i = 0; i < num; i++)
            {
                WorldObject sequence = WorldObjectsHandler.Instance.CreateNewWorldObject(GeneticTraitHandler.Instance.GetGroupOfDnaSequence());
                // The sequence inventory has one slot per GeneticTraitType value. The callback
                // fills it and then adds the sequence to the spawner's inventory.
                InventoriesHandler.Instance.CreateNewInventory((int)System.Enum.GetValues(typeof(DataConfig.GeneticTraitType)).Length, -1, sequence.GetId(), null, null, (Inventory sequenceInventory) =>
                {
                    foreach (var trait in traits)
                    {
                        GeneticTraitData.SerializedData t = trait.Value[random.NextInt(0, trait.Value.Count)];
                        sequenceInventory.AddItem(GeneticTraitHandler.Instance.CreateNewTraitWorldObject(t));
                    }

                    // Ensure species tag
                    if (!traits.ContainsKey(DataConfig.GeneticTraitType.Species))
                    {
                        // When no species trait was supplied, a species trait with value 0 is
                        // added, so every sequence carries one.
                        WorldObject dnaTraitSpecies = new WorldObject(0, GeneticTraitHandler.Instance.GetGroupOfGeneticTrait());
                        dnaTraitSpecies.SetGeneticTraitType(DataConfig.GeneticTraitType.Species);
                        dnaTraitSpecies.SetGeneticTraitValue(0);
                        sequenceInventory.AddItem(dnaTraitSpecies);
                    }

                    sequence.SetGrowth(100f);
                    inventory.AddItem(sequence);
                    inventory.PropagateModification(sequence, true);
                    }
                );
            }
        }
    }
}
