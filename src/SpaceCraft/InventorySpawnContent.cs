/*
 * Holds a group of animals stored as world objects in an inventory and turns them into networked
 * creatures at this machine's position. On the server, start-up finds or creates the linked
 * inventory. After that, each added item is spawned from the planet's animal prefabs using its
 * genetic traits, and each removed item is despawned. _spawned has one entry per stored animal,
 * and the code reads its first value as the state of the whole group, with null meaning despawned.
 * The periodic server update lowers hunger, feeds animals from nearby feeder machines and adds
 * growth. It then spawns, hides, despawns or hands over the group based on player distances.
 */
using Unity.Mathematics;
using UnityEngine;
using Unity.Netcode;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpaceCraft
{
    public class InventorySpawnContent : GlobalCoroutineUpdater<InventorySpawnContent, WorldObjectsHandler>
    {
        /// <summary>
        /// Group of the feeder machines that animals eat from. When it is null there is no hunger,
        /// feeding or growth, and spawned animals move to a random position.
        /// </summary>
        [SerializeField]
        private GroupData _feederGroup;

        /// <summary>
        /// Player distance that decides visibility and spawning. UpdateComponent compares squared
        /// distances, so despawning at 1.5 times the square happens beyond about 1.22 times this
        /// value, which is 245 for the default 200.
        /// </summary>
        [SerializeField]
        private float _distanceToDisable  = 200;

        /// <summary>
        /// Hunger lost per second. UpdateComponent multiplies it by the time since its last run,
        /// and each spawned animal's AI controller also receives it.
        /// </summary>
        [SerializeField]
        private float _hungerDecreasePerSecond = 0.1f;
        /// <summary>
        /// Animals whose hunger is below this value try to eat one consumable item per update from
        /// a feeder.
        /// </summary>
        [SerializeField]
        private float _hungerThresholdToEat = 25f;
        /// <summary>
        /// Radius within which feeder constructibles are picked up, both when they are instantiated
        /// and during the range scan.
        /// </summary>
        [SerializeField]
        private float _feederRange = 50f;

        /// <summary>
        /// Growth percent gained per second while hunger is at or above zero, capped at 100.
        /// </summary>
        [SerializeField]
        private float _growthIncreasePerSecond = 0.01f;
        /// <summary>
        /// Floor applied to the stored growth when an animal spawns, so with 30 a growth of 10
        /// becomes 30.
        /// </summary>
        [SerializeField]
        private int _growthMinPercentValue = 30;

        private Inventory _inventory;
        /// <summary>
        /// Time.time of the previous update. It stays zero until the first run, which skips hunger
        /// and growth so the first step does not cover all the time since start.
        /// </summary>
        private float _lastUpdateTime;

        private MachineGetInRange _machineGetInRange;
        private WorldUnitMultiplierViaInventory _inventoryMultiplier;

        /// <summary>
        /// Static, so every instance shares the manager fetched in the latest RegisterToInventory
        /// call, and UpdateComponent relies on it being set.
        /// </summary>
        private static PlayersManager _playerManager;

        /// <summary>
        /// Maps a world object id to its spawned animal. The value is null while the group is
        /// despawned or the animal waits for the next spawn pass.
        /// </summary>
        private Dictionary<int, GameObject> _spawned = new();
        /// <summary>
        /// World objects of feeder machines in range. Only the server fills this set.
        /// </summary>
        private HashSet<WorldObject> _feeders = new();
        protected override void StartImpl()
        {
            _inventoryMultiplier = GetComponent<WorldUnitMultiplierViaInventory>();
            // Range scanner used by InitFeedersInRange.
            _machineGetInRange = gameObject.AddComponent<MachineGetInRange>();
            // Feeder events are subscribed on every peer, and the handlers separate out the
            // server-only work.
            WorldObjectsHandler.Instance.onConstructibleInstantiated += OnConstructibleInstantiated;
            WorldObjectsHandler.Instance.onConstructibleDestroyed += OnConstructibleDestroyed;


            // A server with an associated world object uses its linked inventory, or creates a
            // 50-slot one and registers once it exists. Pure clients only scan for feeders after
            // half a second so they can hook material changes; they never track animals.
            if (NetworkManager.Singleton.IsServer && GetComponent<WorldObjectAssociated>() != null && GetComponent<WorldObjectAssociated>().GetWorldObject() != null)
            {
                Inventory inventory = InventoriesHandler.Instance.GetInventoryById(GetComponent<WorldObjectAssociated>().GetWorldObject().GetLinkedInventoryId());
                if (inventory == null)
                {
                    InventoriesHandler.Instance.CreateNewInventory(50, -1, GetComponent<WorldObjectAssociated>().GetWorldObject().GetId(), null, null,
                        createdInventory => RegisterToInventory(createdInventory));
                }
                else
                {
                    RegisterToInventory(inventory);
                }
            }
            else if (NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer)
            {
                Invoke("InitFeedersInRange", 0.5f);
            }
        }

        /// <summary>
        /// Stores the inventory, then waits for the local player before the null-item call to
        /// OnInventoryModified, which marks every stored animal as pending and scans for feeders.
        /// Watching and subscribing come next, so later changes arrive one item at a time.
        /// </summary>
        private void RegisterToInventory(Inventory inventory)
        {
            _inventory = inventory;
            _playerManager = Managers.GetManager<PlayersManager>();
            _playerManager.RegisterToLocalPlayerStarted(() =>
            {
                OnInventoryModified(null, false);
            });
            
            InventoriesHandler.Instance.BeginInventoryWatch(_inventory);
            _inventory.inventoryContentModified += OnInventoryModified;
        }

        /// <summary>
        /// An instantiated constructible of the feeder group within range becomes a feeder. The
        /// server records its world object for feeding, and every peer registers this pen with its
        /// material-change action. Constructibles that are not yet network-spawned are ignored.
        /// </summary>
        private void OnConstructibleInstantiated(GameObject constructible)
        {
            if (_feederGroup != null)
            {
                GroupNetworkBase networkBase = constructible.GetComponent<GroupNetworkBase>();
                if (networkBase != null && networkBase.IsSpawned && string.CompareOrdinal(_feederGroup.id, networkBase.GetGroup().GetId()) == 0 &&
                    (math.distance(constructible.transform.position, transform.position) < _feederRange))
                {
                    if (NetworkManager.Singleton.IsServer)
                    {
                        _feeders.Add(constructible.GetComponentInChildren<WorldObjectAssociated>().GetWorldObject());
                    }
                    constructible.GetComponentInChildren<ActionnableChangeMaterialsOfWorldObjects>().Add(gameObject);
                }
            }
        }

        private void OnConstructibleDestroyed(GameObject constructible)
        {
            // Removing a world object that is not a feeder leaves the set unchanged, so every
            // destroyed constructible can pass through here.
            if (_feederGroup != null && NetworkManager.Singleton.IsServer)
            {
                WorldObjectAssociated worldObjectAssociated = constructible != null ? constructible.GetComponentInChildren<WorldObjectAssociated>() : null;

                if (worldObjectAssociated != null)
                {
                    _feeders.Remove(worldObjectAssociated.GetWorldObject());
                }
            }
        }

        /// <summary>
        /// Scans existing groups within range. The callback repeats the id and distance checks
        /// against the position captured before the scan, and splits work between server and all
        /// peers the same way as OnConstructibleInstantiated.
        /// </summary>
        private void InitFeedersInRange()
        {
            if (_feederGroup != null)
            {
                Vector3 currentPosition = transform.position;
                _machineGetInRange.GetGroupsInRange(_feederRange, (go, group) =>
                {
                    if (string.CompareOrdinal(_feederGroup.id, group.GetId()) == 0 && math.distance(go.transform.position, currentPosition) < _feederRange)
                    {
                        if (NetworkManager.Singleton.IsServer)
                        {
                            _feeders.Add(go.GetComponentInChildren<WorldObjectAssociated>().GetWorldObject());
                        }
                        go.GetComponentInChildren<ActionnableChangeMaterialsOfWorldObjects>().Add(gameObject);
                    }
                });
            }
        }

        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            // A null item means a full refresh: every stored animal gets a null entry, which
            // leaves spawning to UpdateComponent once a player is near.
            if (worldObjectModified == null)
            {
                foreach(WorldObject worldObject in _inventory.GetInsideWorldObjects())
                {
                    _spawned[worldObject.GetId()] = null;
                }

                InitFeedersInRange();
            }
            else if (added)
            {
                // New animals in a feeder pen that arrive with hunger 0 start fully fed at 100.
                if (_feederGroup != null && worldObjectModified.GetHunger() == 0)
                {
                    worldObjectModified.SetHunger(100);
                }

                // If the group is currently despawned, the newcomer waits as a null entry.
                // Otherwise it spawns now and joins the live group.
                if (_spawned.Count > 0 && _spawned.ElementAt(0).Value == null)
                {
                    _spawned[worldObjectModified.GetId()] = null;
                }
                else
                {
                    SpawnWorldObject(worldObjectModified);
                }
            }
            else if (_spawned.TryGetValue(worldObjectModified.GetId(), out GameObject gameObject))
            {
                if (gameObject != null)
                    gameObject.GetComponent<NetworkObject>().Despawn();

                _spawned.Remove(worldObjectModified.GetId());
            }
        }

        /// <summary>
        /// Spawns the creature for one stored animal. It returns without recording an entry when no
        /// planet animal id matches the species trait value.
        /// </summary>
        private void SpawnWorldObject(WorldObject wo, ulong owner = 0, bool randomPosition = false)
        {
            WorldObject speciesTrait = GetTraitFromSequence(wo, DataConfig.GeneticTraitType.Species);
            if (speciesTrait == null)
            {
                return;
            }

            GameObject prefab = null;

            List<PlanetData.AnimalDefinition> animalsDefinition = Managers.GetManager<PlanetLoader>().GetPlanetData().animals;

            foreach (PlanetData.AnimalDefinition animalDefinition in animalsDefinition)
            {
                if (animalDefinition.id == speciesTrait.GetGeneticTraitValue())
                {
                    prefab = animalDefinition.prefab;
                    break;
                }
            }

            if (prefab == null)
                return;

            GameObject go = Instantiate(prefab, transform.position, Quaternion.identity);
            // The growth floor is written back to the stored world object before it is attached to
            // the creature.
            wo.SetGrowth(math.max(_growthMinPercentValue, wo.GetGrowth()));
            go.GetComponent<WorldObjectAssociated>().SetWorldObject(wo);
            go.GetComponent<NetworkObject>().DontDestroyWithOwner = true;

            // An explicit owner above 0 takes precedence. Otherwise a group with no live object
            // spawns server-owned, and a live group passes its first object's owner to the
            // newcomer so the group shares one owner.
            if (owner > 0)
                go.GetComponent<NetworkObject>().SpawnWithOwnership(owner, true);
            else if (_spawned.Count == 0 || _spawned.ElementAt(0).Value == null)
                go.GetComponent<NetworkObject>().Spawn(true);
            else
                go.GetComponent<NetworkObject>().SpawnWithOwnership(_spawned.ElementAt(0).Value.GetComponent<NetworkObject>().OwnerClientId, true);

            go.GetComponent<AIAnimalStateController>().SetHungerDecreaseSpeed(_hungerDecreasePerSecond);

            // Random wandering applies only outside feeder pens.
            if (randomPosition && _feederGroup == null)
                go.GetComponent<AIAnimalStateController>().MoveToRandomPosition();

            AnimalCustomizationController customizationController = go.GetComponent<AnimalCustomizationController>();
            if (customizationController != null)
            {
                // Appearance comes from the traits. Variant and pattern values are clamped to the
                // controller's counts, scale is Size plus one (a Size of 0 gives 1), and
                // Bioluminescence is cast to half.
                customizationController.SetCustomizationData(new AnimalCustomizationController.CustomizationData
                {
                    variantIndex = GetIndexFromTrait(GetTraitFromSequence(wo, DataConfig.GeneticTraitType.Variant).GetGeneticTraitValue(), customizationController.GetVariantCount()),
                    colorBelly = GetTraitFromSequence(wo, DataConfig.GeneticTraitType.ColorA).GetColor(),
                    colorTop = GetTraitFromSequence(wo, DataConfig.GeneticTraitType.ColorB).GetColor(),
                    colorPattern = GetTraitFromSequence(wo, DataConfig.GeneticTraitType.PatternColor).GetColor(),
                    patternIndex = GetIndexFromTrait(GetTraitFromSequence(wo, DataConfig.GeneticTraitType.Pattern).GetGeneticTraitValue(), customizationController.GetPatternCount()),
                    scale = (short)(GetTraitFromSequence(wo, DataConfig.GeneticTraitType.Size).GetGeneticTraitValue() + 1),
                    bioluminescenceFactor = (half)GetTraitFromSequence(wo, DataConfig.GeneticTraitType.Bioluminescence).GetGeneticTraitValue(),
                });
            }

            // This overwrites any pending null entry for this id.
            _spawned[wo.GetId()] = go;
        }

        /// <summary>
        /// Returns the sequence's trait of the given type, or else builds a new trait world object
        /// with id 0. Its values are random only when the sequence has no linked inventory or an
        /// empty one. Otherwise Bioluminescence, Size, Variant and Pattern become 0 and
        /// PatternColor becomes white. The integer Range excludes its upper bound, giving 0 to 10
        /// and 0 to 5.
        /// </summary>
        private WorldObject GetTraitFromSequence(WorldObject sequence, DataConfig.GeneticTraitType traitType)
        {
            WorldObject trait = GeneticTraitHandler.Instance.GetTraitFromSequence(sequence, traitType);
            if (trait != null)
            {
                return trait;
            }

            Inventory inventory = InventoriesHandler.Instance.GetInventoryById(sequence.GetLinkedInventoryId());
            WorldObject wo = new WorldObject(0, GeneticTraitHandler.Instance.GetGroupOfGeneticTrait());

            bool random = inventory == null || inventory.GetInsideWorldObjects().Count == 0;

            wo.SetGeneticTraitType(traitType);
            wo.SetColor(UnityEngine.Random.ColorHSV());
            
            if (traitType == DataConfig.GeneticTraitType.Bioluminescence)
            {
                wo.SetGeneticTraitValue(random ? UnityEngine.Random.Range(0, 11) : 0);
            }
            else if (traitType == DataConfig.GeneticTraitType.Size)
            {
                wo.SetGeneticTraitValue(random ? UnityEngine.Random.Range(0, 6) : 0);
            }
            else if (traitType == DataConfig.GeneticTraitType.Variant)
            {
                wo.SetGeneticTraitValue(random ? UnityEngine.Random.Range(0, 6) : 0);
            }
            else if (traitType == DataConfig.GeneticTraitType.Pattern)
            {
                wo.SetGeneticTraitValue(random ? UnityEngine.Random.Range(0, 6) : 0);
            }
            else if (traitType == DataConfig.GeneticTraitType.PatternColor)
            {
                if (!random)
                {
                    wo.SetColor(Color.white);
                }
            }
            else
            {
                // Remaining types keep the random colour and get a value from 0 to 5 whether or
                // not random is set. Species instead draws a random id from the planet's animal
                // definitions.
                int value = UnityEngine.Random.Range(0, 6);
                if (traitType == DataConfig.GeneticTraitType.Species)
                {
                    List<PlanetData.AnimalDefinition> animalsDefinition = Managers.GetManager<PlanetLoader>().GetPlanetData().animals;
                    value = animalsDefinition[UnityEngine.Random.Range(0, animalsDefinition.Count)].id;
                }

                wo.SetGeneticTraitValue(value);
            }

            return wo;
        }

        /// <summary>
        /// Clamps a trait value to the last valid index; for example, value 5 with 3 variants gives
        /// 2.
        /// </summary>
        private short GetIndexFromTrait(int traitValue, int count)
        {
            return (short)math.min(traitValue, count - 1);
        }
        protected override void OnDestroyImpl()
        {
            // Unsubscribes only while the handlers still exist. The scene check skips the
            // WorldObjectsHandler part while the scene is unloading.
            if (_inventory != null && InventoriesHandler.Instance != null)
            {
                _inventory.inventoryContentModified -= OnInventoryModified;
                InventoriesHandler.Instance.StopInventoryWatch(_inventory);
            }
            if (WorldObjectsHandler.Instance != null && gameObject.scene.isLoaded)
            {
                WorldObjectsHandler.Instance.onConstructibleInstantiated -= OnConstructibleInstantiated;
                WorldObjectsHandler.Instance.onConstructibleDestroyed -= OnConstructibleDestroyed;
            }
        }

        /// <summary>
        /// True only when a NetworkManager exists and this peer is not the server, so the periodic
        /// update is for the server.
        /// </summary>
        protected override bool ShouldStopCoroutine()
        {
            return NetworkManager.Singleton != null && !NetworkManager.Singleton.IsServer;
        }
        protected override void UpdateComponent()
        {
            // With no stored animals the timestamp is not advanced, so the next simulated step
            // covers the skipped time.
            if (_spawned.Count == 0)
            {
                return;
            }

            Dictionary<int, WorldObject> worldObjects = WorldObjectsHandler.Instance.GetAllWorldObjects();

            if (_feederGroup != null && _lastUpdateTime > 0)
            {
                float timeSinceLastUpdate = Time.time - _lastUpdateTime;
                foreach (KeyValuePair<int, GameObject> pair in _spawned)
                {
                    // Indexing assumes every tracked id is still registered as a world object.
                    WorldObject wo = worldObjects[pair.Key];

                    bool hadHunger = wo.GetHunger() > 0;

                    // Hunger is floored at -100. For example, hunger 1 with 20 s elapsed at 0.1
                    // per second gives -1, and crossing from positive to negative refreshes the
                    // generation multiplier.
                    wo.SetHunger(math.max(-100, wo.GetHunger() - (timeSinceLastUpdate * _hungerDecreasePerSecond)));

                    if (hadHunger && wo.GetHunger() < 0 && _inventoryMultiplier != null)
                    {
                        _inventoryMultiplier.RefreshGenerationMultiplier(wo);
                    }

                    // Eats at most one item per update: the first consumable in the first feeder
                    // that has one. Hunger rises from at least 0 and is capped at 100, so hunger
                    // -30 with an item value of 40 gives 40. The multiplier refresh uses the
                    // item's animal multiplier divided by 100, never below 1.
                    if (wo.GetHunger() < _hungerThresholdToEat)
                    {
                        foreach(WorldObject feeder in _feeders)
                        {
                            Inventory inventory = InventoriesHandler.Instance.GetInventoryById(feeder.GetLinkedInventoryId());
                            if (inventory != null)
                            {
                                bool hasEaten = false;
                                foreach (WorldObject content in inventory.GetInsideWorldObjects())
                                {
                                    if (content.GetGroup() is GroupItem currentGroupItem && currentGroupItem.GetCanConsume())
                                    {
                                        wo.SetHunger(math.min(100, math.max(0, wo.GetHunger()) + currentGroupItem.GetGroupValue()));

                                        if (_inventoryMultiplier != null)
                                        {
                                            _inventoryMultiplier.RefreshGenerationMultiplier(wo, math.max(1, currentGroupItem.GetGroupUnitMultiplier(DataConfig.WorldUnitType.Animals) / 100f));
                                        }
                                            
                                        InventoriesHandler.Instance.RemoveItemFromInventory(content, inventory);
                                        hasEaten = true;
                                        break;
                                    }
                                }

                                if (hasEaten)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Growth advances only while the animal is fed; at 0.01 per second, 100 s adds
                    // 1 percent.
                    if (wo.GetHunger() >= 0)
                    {
                        wo.SetGrowth(math.min(100, wo.GetGrowth() + (timeSinceLastUpdate * _growthIncreasePerSecond)));
                    }
                }
            }

            _lastUpdateTime = Time.time;

            Vector3 currentPos = transform.position;
            PlayerMainController currentPlayer = _playerManager.GetActivePlayerController(), selectedPlayer = currentPlayer;
            // Distances stay squared to avoid square roots. The active player is the first
            // candidate for closest and is never hidden from.
            float minDistanceSquared = _distanceToDisable * _distanceToDisable, minObjectDistance = math.distancesq(currentPos, currentPlayer.transform.position);

            foreach (PlayerMainController playerController in _playerManager.playersControllers)
            {
                // Every other spawned player is shown the group within the threshold and has it
                // hidden beyond it. The loops stop at the first null value, which marks a
                // despawned group.
                if (playerController != null && playerController != currentPlayer && playerController.IsSpawned)
                {
                    float distance = math.distancesq(currentPos, playerController.transform.position);
                    if (distance > minDistanceSquared)
                    {
                        foreach(KeyValuePair<int, GameObject> pair in _spawned)
                        {
                            if (pair.Value == null)
                            {
                                break;
                            }
                            NetworkObject networkObject = pair.Value.GetComponent<NetworkObject>();
                            if (networkObject.IsSpawned && networkObject.IsNetworkVisibleTo(playerController.OwnerClientId))
                            {
                                networkObject.NetworkHide(playerController.OwnerClientId);
                            }
                        }
                    }
                    else
                    {
                        foreach (KeyValuePair<int, GameObject> pair in _spawned)
                        {
                            if (pair.Value == null)
                            {
                                break;
                            }
                            NetworkObject networkObject = pair.Value.GetComponent<NetworkObject>();
                            if (networkObject.IsSpawned && !networkObject.IsNetworkVisibleTo(playerController.OwnerClientId))
                            {
                                networkObject.NetworkShow(playerController.OwnerClientId);
                            }
                        }
                    }
                    
                    // Tracks the closest player, who becomes the spawn owner or the target for an
                    // ownership change.
                    if (distance < minObjectDistance)
                    {
                        minObjectDistance = distance;
                        selectedPlayer = playerController;
                    }
                }
            }

            // For a despawned group, all pending animals spawn owned by the closest player once
            // one is within the threshold, at random positions outside feeder pens. The loop
            // indexes with ElementAt because each spawn overwrites a value in _spawned, which
            // would break a foreach enumerator.
            if (_spawned.ElementAt(0).Value == null)
            {
                if (minObjectDistance < minDistanceSquared)
                {
                    for (int i = 0; i < _spawned.Count; i++)
                    {
                        KeyValuePair<int, GameObject> pair = _spawned.ElementAt(i);
                        if (pair.Value == null)
                        {
                            SpawnWorldObject(worldObjects[pair.Key], selectedPlayer.OwnerClientId, true);
                        }
                    }
                }
            }
            else
            {
                // A live group despawns only beyond 1.5 times the squared threshold. With 200, it
                // spawns under 200 and despawns past about 245. Entries remain as null so the
                // group respawns when a player returns.
                if (minObjectDistance > minDistanceSquared * 1.5f)
                {
                    for (int i = 0; i < _spawned.Count; i++)
                    {
                        KeyValuePair<int, GameObject> pair = _spawned.ElementAt(i);
                        pair.Value.GetComponent<NetworkObject>().Despawn();
                        _spawned[pair.Key] = null;
                    }
                }
                else
                {
                    // Otherwise the group passes to the closest player once the current owner is
                    // beyond half the squared threshold, about 141 for 200. For example, an owner
                    // at 150 with another player at 50 gives up ownership.
                    ulong objectOwnerId = _spawned.ElementAt(0).Value.GetComponent<NetworkObject>().OwnerClientId;

                    if (objectOwnerId != selectedPlayer.OwnerClientId)
                    {
                        PlayerMainController ownerPlayerController = _playerManager.GetOwnedPlayerController(objectOwnerId);
                        if (math.distancesq(currentPos, ownerPlayerController.transform.position) > minDistanceSquared * 0.5f)
                        {
                            foreach(KeyValuePair<int,GameObject> pair in _spawned)
                            {
                                pair.Value.GetComponent<NetworkObject>().ChangeOwnership(selectedPlayer.OwnerClientId);
                            }
                        }
                    }
                }
            }
        }
    }
}
