/*
 * Scatters spawNumber spots in a circle around the machine, raycasts each down to a surface, and
 * scales the spawned prefabs up over time while the linked group has energy.
 * SetWorldObjectForGrower seeds the shared random and calls LaunchGrowingProcess, whose first call
 * only starts a coroutine that waits for units and the network before calling it again to spawn
 * and start the UpdateGrowing loop. Inventory items can add growable prefabs to thingsToGrow, and
 * any inventory change resets growth and relaunches. On the server, grown grabable instances are
 * replaced by world objects, and their spot index stays in _blockedSpots until grabbed, which
 * respawns that spot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class MachineOutsideGrower : MachineGrowerBase
    {
        /// <summary>
        /// When true, spawned objects face along the hit surface normal; otherwise they face
        /// straight up.
        /// </summary>
        public bool alignWithNormal = true;

        /// <summary>
        /// Each spawned object is sunk this far below the hit point.
        /// </summary>
        public float downValue = 0.1f;

        /// <summary>
        /// Spot indexes run from 0 to spawNumber - 1, and each index picks its own prefab, position
        /// and rotation.
        /// </summary>
        public int spawNumber;

        public List<GameObject> thingsToGrow;

        /// <summary>
        /// Matched by index to thingsToGrow: a non-null entry replaces the prefab that gets
        /// instantiated, and on the server the group of the world object made from it.
        /// </summary>
        public List<GameObject> modelsToOverride;

        /// <summary>
        /// Upper bound of the random scale increase added to each instance per tick; multiplied by
        /// 100 in the editor.
        /// </summary>
        public float growSpeed;

        /// <summary>
        /// Seconds between growth ticks, raised to at least 0.1 at launch.
        /// </summary>
        public float updateInterval;

        public float radius;

        /// <summary>
        /// Target local scale; growth percent is scale divided by this, so a scale of 0.8 with
        /// growSize 2 reads as 40.
        /// </summary>
        public float growSize;

        public GameObject grownThingsContainer;

        public bool spawnOnWater;

        public bool spawnOnTerrain;

        /// <summary>
        /// When set, its collider is raycast first, and a hit on it always allows spawning.
        /// </summary>
        public GameObject spawnOnThis;

        public bool perfSpawnedObjects = true;

        /// <summary>
        /// When false, colliders are stripped from spawned instances; when true, the server turns
        /// grabable prefabs into world objects once they pass canGrabAtXPercent.
        /// </summary>
        public bool canRecolt;

        public int canGrabAtXPercent;

        private Inventory _inventory;

        // <index of the spot, (original prefab, instantiated)>
        private Dictionary<int, (GameObject, GameObject)> _instantiatedGameObjects = new Dictionary<int, (GameObject, GameObject)>();

        // If true, won't be instantiated in the Grow method cause someone already grabbed it
        private List<int> _blockedSpots = new List<int>();

        // True if the linked group has energy
        private bool _hasEnergy = false;

        private MachineOutsideGrowerSpecificRadius _machineOutsideGrowerSpecificRadius;

        /// <summary>
        /// Seeded from the world object id and exchanged through Get/SetRandomState; as a struct it
        /// advances in place in this field, and Grow draws every growth increment from it.
        /// </summary>
        private Unity.Mathematics.Random _random;

        private GrowthProxy _growth;

        /// <summary>
        /// Copy of the serialized list, captured on the first inventory rebuild and used as the
        /// base of every later rebuild, so prefabs of removed inventory items drop out.
        /// </summary>
        private List<GameObject> _originalThingsToGrow;

        /// <summary>
        /// Set by the first real launch; until then SpawnAndCheckGrowing only unblocks a spot and
        /// spawns nothing.
        /// </summary>
        private bool _growingProcessStarted = false;


        private void Start()
        {
            // don't launch it on constructibles (in inventory)
            if (GetComponentInParent<ConstructibleGhost>() != null || GetComponent<ConstructibleGhost>() != null)
            {
                // Disabled and destroyed on ghosts so no coroutine or later call runs on a
                // placement preview.
                this.enabled = false;
                Destroy(this);
                return;
            }

            _growth = GetComponent<GrowthProxy>();

            // reduce the number to spawn according to performances
            if (perfSpawnedObjects)
            {
                // The reduced count can reach zero, which leaves SpawnRandom with nothing to
                // place.
                spawNumber = Performances.ReduceIntAccordingToLevel(spawNumber, 15, 0);
            }

            _machineOutsideGrowerSpecificRadius = GetComponent<MachineOutsideGrowerSpecificRadius>();

            if (Application.isEditor)
            {
                // Growth runs a hundred times faster in the editor.
                this.growSpeed *= 100;
            }
        }


        /// <summary>
        /// Makes the first LaunchGrowingProcess call defer to WaitForInitBeforeGrowing instead of
        /// spawning.
        /// </summary>
        private bool _firstInit = true;
        public void SetWorldObjectForGrower(WorldObject worldObject)
        {
            // Seeding from the world object id gives every peer the same starting sequence for
            // growth increments.
            _random.InitState((uint)worldObject.GetId());
            _growth = GetComponent<GrowthProxy>();
            _growth.InitGrowth();
            SetGrowthValue(_growth.GetGrowth());
            // On the first call this only starts the wait coroutine; spawning happens later.
            LaunchGrowingProcess();
        }

        /// <summary>
        /// Wait for units and network to be ready, then launch the growing process
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitForInitBeforeGrowing()
        {
            // wait for unit init
            WorldUnitsHandler unitsHandler = Managers.GetManager<WorldUnitsHandler>();
            // The manager is fetched again each frame because it may not be registered yet.
            while (unitsHandler == null || unitsHandler.AreUnitsInited() == false)
            {
                unitsHandler = Managers.GetManager<WorldUnitsHandler>();
                yield return null;
            }

            // wait for network/worldObjectSpawned handler
            while (Unity.Netcode.NetworkManager.Singleton == null || WorldObjectsHandler.Instance == null)
            {
                yield return null;
            }

            // A fixed two-second delay after both conditions hold before anything is spawned.
            yield return new WaitForSeconds(2f);
            // _firstInit is already false here, so this call does the actual spawning and starts
            // the growth loop.
            LaunchGrowingProcess();
        }

        /// <summary>
        /// Set the inventory of the Grower
        /// </summary>
        /// <param name="inventory"></param>
        public void SetGrowerInventory(Inventory inventory)
        {
            _inventory = inventory;
            _inventory.inventoryContentModified += OnInventoryModified;

            // retrieve things already in the inventory
            if (thingsToGrow.Count > 0 || _inventory.GetInsideWorldObjects().Count > 0)
            {
                // Skipped only when both the serialized list and the inventory are empty, where a
                // rebuild would change nothing; it does not relaunch, so spawned instances stay
                // until the next launch.
                UpdateThingsToGrowFromInventory(_inventory);
            }
        }

        /// <summary>
        /// When the inventory has been updated
        /// </summary>
        /// <param name="worldObjectModified"></param>
        /// <param name="added"></param>
        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            // Any change, added or removed, rebuilds the list and then runs the reset callback,
            // which may happen later when the inventory callback fires.
            UpdateThingsToGrow(() =>
            {
                // this will reset machine and remove all growing things
                _blockedSpots.Clear();
                SetGrowthValue(0);
                LaunchGrowingProcess();
                // Sends the random state, the now empty blocked spots and the growth through the
                // ConstructibleProxy after the relaunch.
                GetComponent<ConstructibleProxy>().MachineOutsideGrowerUpdate(GetRandomState(), _blockedSpots, _growth.GetGrowth());
            });
        }

        /// <summary>
        /// Random state used to randomize stuffs (So that it has always the same random) (Client and server)
        /// </summary>
        /// <param name="state"></param>
        public void SetRandomState(uint state)
        {
            // Assigning the state directly makes this side continue the sequence from exactly
            // where the sender stopped.
            _random.state = state;
        }

        public uint GetRandomState()
        {
            // Reports the current position in the sequence that SetRandomState can restore.
            return _random.state;
        }

        /// <summary>
        /// Set growth value percentage on server via Active, given by SetStatusBasedOnInput, given by LogisticIsPowerConsumer
        /// </summary>
        /// <param name="value"></param>
        public void SetGrowthValue(float value)
        {
            // Fetched lazily because this can run before Start or SetWorldObjectForGrower has set
            // _growth.
            if(_growth == null)
            {
                _growth = GetComponent<GrowthProxy>();
            }
            _growth.SetGrowth(value, false);
        }


        /// <summary>
        /// Initial blocked spotss where something has already been picked
        /// </summary>
        /// <param name="blockedSpots"></param>
        public void SetBlockedSpots(List<int> blockedSpots)
        {
            // Stores the given list itself, not a copy, so later Add and Remove here also change
            // the caller's list.
            this._blockedSpots = blockedSpots;
        }

        public List<int> GetBlockedSpots()
        {
            // Returns the live list, so callers see later changes.
            return this._blockedSpots;
        }

        /// <summary>
        /// Launch or Relaunch everything to be grown
        /// </summary>
        public void LaunchGrowingProcess()
        {
            // The first call only defers; every later call is a full relaunch.
            if (_firstInit)
            {
                _firstInit = false;
                StartCoroutine(WaitForInitBeforeGrowing());
                return;
            }

            _growingProcessStarted = true;
            // A relaunch destroys all previous instances, forgets their entries and stops every
            // coroutine here, including the growth loop, before spawning again.
            GameObjects.DestroyAllChildren(grownThingsContainer, false);
            _instantiatedGameObjects.Clear();
            StopAllCoroutines();

            // With an empty list nothing is spawned and no growth loop runs, so the stored growth
            // stays as is.
            if (thingsToGrow.Count == 0)
            {
                return;
            }

            // instantiate things
            SpawnRandom();

            // Prevents a zero or tiny interval from ticking almost every frame.
            if (updateInterval <= .1f)
            {
                updateInterval = .1f;
            }
            StartCoroutine(UpdateGrowing(updateInterval));
        }


        /// <summary>
        /// Based on random
        /// </summary>
        public void SpawnRandom()
        {
            if (thingsToGrow.Count <= 0)
            {
                return;
            }
            // Every spot spawns at the current growth, so a relaunch at 40% growth places
            // instances already at 40% of growSize.
            for (int i = 0; i < spawNumber; i++)
            {
                SpawnRandom(i, _growth.GetGrowth());
            }
        }


        /// <summary>
        /// Based on random
        /// </summary>
        public void SpawnRandom(int index, float growth)
        {
            // A blocked spot holds a world object that has not been grabbed yet, so nothing is
            // placed there.
            if (_blockedSpots.Contains(index) || thingsToGrow.Count <= 0)
            {
                return;
            }

            // The per-spot random is seeded from the floored squared horizontal distance of the
            // machine from the world origin plus the spot index, so a spot always gets the same
            // prefab, position and rotation on every peer and after relaunches. Example: a machine
            // at x 3, z 4 gives 25, so spot 2 uses seed 27.
            Unity.Mathematics.Random random = Unity.Mathematics.Random.CreateFromIndex((uint)(math.floor(math.lengthsq(new float3(transform.position.x, 0, transform.position.z))) + index));
            // The upper bound is exclusive, so any entry of thingsToGrow can be picked.
            GameObject thingToGrow = thingsToGrow[random.NextInt(0, thingsToGrow.Count)];
            InstantiateAtRandomPosition(index, thingToGrow, random, growth);
        }

        /// <summary>
        /// Update the things to grow based on inventory
        /// </summary>
        public void UpdateThingsToGrow(System.Action callback = null)
        {
            // Without an inventory proxy the callback runs at once and the list is left unchanged.
            InventoryAssociatedProxy inventoryProxy = GetComponent<InventoryAssociatedProxy>();
            if (inventoryProxy != null)
            {
                inventoryProxy.GetInventory((inventory, worldObject) =>
                {
                    UpdateThingsToGrowFromInventory(inventory);
                    callback?.Invoke();
                });
            }
            else
            {
                callback?.Invoke();
            }
        }
        private void UpdateThingsToGrowFromInventory(Inventory inventory)
        {
            // Captured once, before any inventory prefab is added, so the originals never include
            // inventory additions.
            if (_originalThingsToGrow == null)
            {
                _originalThingsToGrow = new List<GameObject>(thingsToGrow);
            }
            thingsToGrow.Clear();
            foreach (GameObject originalThing in _originalThingsToGrow)
            {
                thingsToGrow.Add(originalThing);
            }
            foreach (WorldObject inventoryObject in inventory.GetInsideWorldObjects())
            {
                // Only items with a growable group contribute, and its prefab is added once even
                // when several items share it.
                GroupItem inventoryGroup = ((GroupItem)inventoryObject.GetGroup()).GetGrowableGroup();
                if (inventoryGroup != null)
                {
                    if (!thingsToGrow.Contains(inventoryGroup.GetAssociatedGameObject()))
                    {
                        thingsToGrow.Add(inventoryGroup.GetAssociatedGameObject());
                    }
                }
            }
        }

        /// <summary>
        /// Instantiate a prefab on a random position, writes it down
        /// </summary>
        /// <param name="index"></param>
        /// <param name="objectToInstantiate"></param>
        /// <param name="currentRandom"></param>
        /// <param name="currentGrowth"></param>
        private void InstantiateAtRandomPosition(int index, GameObject objectToInstantiate, Unity.Mathematics.Random currentRandom, float currentGrowth = 0)
        {
            // The downward raycast ignores the common ignored layers.
            int layerMask = ~LayerMask.GetMask(GameConfig.commonIgnoredLayers);

            // Get a random position
            float radiusToUse = radius;
            // The specific radius is looked up by the prefab's index in thingsToGrow, with 0
            // meaning use the default radius; inventory prefabs have indexes after the originals.
            if (_machineOutsideGrowerSpecificRadius != null)
            {
                int indexObject = thingsToGrow.IndexOf(objectToInstantiate);
                if (_machineOutsideGrowerSpecificRadius.GetRadiusForObject(indexObject) != 0)
                {
                    radiusToUse = _machineOutsideGrowerSpecificRadius.GetRadiusForObject(indexObject);
                }
            }

            // position
            float2 positionRand = currentRandom.NextFloat2Direction() * currentRandom.NextFloat(radiusToUse);
            // A random direction times a random length below the radius gives a point in the disc
            // around the machine, at the machine's own height.
            Vector3 position = new Vector3(gameObject.transform.position.x + positionRand.x, gameObject.transform.position.y, gameObject.transform.position.z + positionRand.y);

            // raycast from the sky to get the position
            Vector3 origin = new Vector3(position.x, position.y + 5, position.z);
            // The ray starts 5 units above that point and searches 50 units down, so no surface
            // more than 45 units below the machine is found.
            Vector3 direction = Vector3.up * -1;
            Ray downRay = new Ray(origin, direction);

            // using itemGroup id ("flower", "tree" to authorize it on water)
            Group groupGrowed = GroupsHandler.GetGroupsViaGameObject(objectToInstantiate);

            // spawn only on selected thing to spawn on
            RaycastHit hit;
            // The spawnOnThis collider is tried first; only if it misses is the general physics
            // raycast used.
            if ((spawnOnThis != null && spawnOnThis.GetComponent<Collider>().Raycast(downRay, out hit, 50f))
                || Physics.Raycast(downRay, out hit, 50f, layerMask))
            {
                GroupNetworkBase groupNetworkContainer = hit.collider.gameObject.GetComponentInParent<GroupNetworkBase>();
                // The hit object's group is taken only from a spawned network object with a
                // non-zero group hash, otherwise null.
                Group groupClickable = groupNetworkContainer != null && groupNetworkContainer.IsSpawned && groupNetworkContainer.GetGroupHash() != 0 ? groupNetworkContainer.GetGroup() : null;
                // Starts true when the spot already had an entry, so a respawn skips the surface
                // checks; a new spot needs one of the checks below to accept the hit.
                bool shouldSpawn = _instantiatedGameObjects.ContainsKey(index);

                if (spawnOnTerrain)
                {
                    if (hit.collider.gameObject.GetComponent<Terrain>() != null)
                    {
                        shouldSpawn = true;
                    }
                }
                if (spawnOnWater)
                {
                    // On water, spawning is allowed on the water layer or on an object of the same
                    // group as the prefab.
                    if (hit.collider.gameObject.layer == LayerMask.NameToLayer(GameConfig.layerWaterName) || (groupGrowed != null && groupClickable == groupGrowed))
                    {
                        shouldSpawn = true;
                    }
                }
                if (spawnOnThis != null && hit.collider.gameObject == spawnOnThis)
                {
                    shouldSpawn = true;
                }

                // A rejected spot stays empty and is not retried elsewhere, so fewer than
                // spawNumber instances can exist.
                if (!shouldSpawn)
                {
                    return;
                }

                // forget existing one
                if (_instantiatedGameObjects.ContainsKey(index))
                {
                    // Removing the old entry lets the Add calls below succeed, since
                    // Dictionary.Add throws on an existing key.
                    _instantiatedGameObjects.Remove(index);
                }

                // position
                Vector3 positionB = hit.point - new Vector3(0, downValue, 0);

                // rotation
                Quaternion rotation = Quaternion.LookRotation(alignWithNormal ? hit.normal : Vector3.up) * (Quaternion.Euler(new Vector3(0, 0, currentRandom.NextFloat(360))) * Quaternion.Euler(new Vector3(90, 0, 0)));

                // Growing onto an object of the same group copies its exact position and rotation,
                // dropping downValue and the random spin.
                if (spawnOnWater && groupGrowed != null && groupClickable == groupGrowed)
                {
                    // position and rotation on the same as the water tile
                    hit.collider.gameObject.transform.GetPositionAndRotation(out positionB, out rotation);
                }

                // instantiate object
                if (canRecolt && NetworkManager.Singleton.IsServer && objectToInstantiate.GetComponent<ActionGrabable>() != null)
                {
                    // On the server a recoltable grabable prefab is first matched to an existing
                    // world object of the same group within 0.01 units, measured horizontally on
                    // water. On a match the spot is blocked, the object's grab event is hooked to
                    // reopen it, and the entry is stored with no instance, so Grow skips it.
                    Dictionary<int, WorldObject> allWorldObjects = WorldObjectsHandler.Instance.GetAllWorldObjects();
                    float maxDistanceKeep = 0.01f;
                    foreach (KeyValuePair<int, WorldObject> tmpWorldObject in allWorldObjects)
                    {
                        WorldObject worldObject = tmpWorldObject.Value;
                        if (worldObject != null && worldObject.GetGameObject() != null && worldObject.GetGroup() == groupGrowed)
                        {
                            float distance;
                            if (spawnOnWater)
                            {
                                distance = math.distance(new float2(worldObject.GetPosition().x, worldObject.GetPosition().z), new float2(positionB.x, positionB.z));
                            }
                            else
                            {
                                distance = math.distance(worldObject.GetPosition(), positionB);
                            }
                            if (distance < maxDistanceKeep)
                            {
                                // replace by overriden gameObject ?
                                GameObject overriden = GetObjectOverride(objectToInstantiate);
                                if (overriden != null)
                                {
                                    worldObject.GetGameObject().GetComponentInParent<GroupNetworkContainer>().SetGroupOverride(GroupsHandler.GetGroupsViaGameObject(overriden).stableHashCode);
                                    worldObject.GetGameObject().GetComponentInChildren<WorldObjectAssociated>().SetWorldObject(worldObject);
                                }

                                ActionGrabable grabable = worldObject.GetGameObject().GetComponentInChildren<ActionGrabable>();
                                if (grabable != null)
                                {
                                    grabable.grabedEvent += (WorldObject worldObjectGrabed, bool showNotification) =>
                                    {
                                        OnGrabedAGrowing(index, worldObjectGrabed, showNotification);
                                    };
                                    _blockedSpots.Add(index);
                                    _instantiatedGameObjects.Add(index, (objectToInstantiate, null));
                                    return;
                                }
                            }
                        }
                    }
                }
                GameObject objectOverride = GetObjectOverride(objectToInstantiate);
                GameObject instantiatedGameobject = Instantiate(objectOverride == null ? objectToInstantiate : objectOverride, positionB, rotation, grownThingsContainer.transform);
                // Groups whose id contains "tree", in any case, also get a MeshOccluder.
                if (groupGrowed != null && groupGrowed.id.Contains("tree", System.StringComparison.OrdinalIgnoreCase))
                {
                    instantiatedGameobject.AddComponent<MeshOccluder>();
                }

                if (!canRecolt)
                {
                    GameObjects.RemoveCollidersOnChildren(instantiatedGameobject, false);
                }

                // size
                float sizeWanted = 0;
                // Scale is growSize times growth over 100, at least 0.01. Example: growSize 2 at
                // growth 40 gives 0.8, and growth 0 gives 0.01.
                if (currentGrowth > 0)
                {
                    sizeWanted = growSize * currentGrowth / 100;
                }

                sizeWanted = math.max(sizeWanted, 0.01f);
                instantiatedGameobject.transform.localScale = new Vector3(sizeWanted, sizeWanted, sizeWanted);

                if (instantiatedGameobject.GetComponent<ActionGrabable>() != null)
                {
                    // The growing instance itself can't be grabbed; on the server Grow replaces it
                    // with a grabable world object once it is grown enough.
                    instantiatedGameobject.GetComponent<ActionGrabable>().SetCanGrab(false);
                }

                // An entry for this index was either absent or removed above, so Add does not hit
                // a duplicate key here.
                _instantiatedGameObjects.Add(index, (objectToInstantiate, instantiatedGameobject));
            }


        }

        private GameObject GetObjectOverride(GameObject source)
        {
            int index = thingsToGrow.IndexOf(source);
            // Returns null when the prefab is not in thingsToGrow or modelsToOverride is shorter
            // than its index.
            if (index >= 0 && index < modelsToOverride.Count)
            {
                return modelsToOverride[index];
            }
            return null;
        }

        /// <summary>
        /// Fired by the linked group when it has energy
        /// </summary>
        /// <param name="hasEnergy"></param>
        public void SetHasEnergy(bool hasEnergy)
        {
            this._hasEnergy = hasEnergy;
        }

        /// <summary>
        /// Grow things every timeRepeat seconds
        /// </summary>
        /// <param name="timeRepeat"></param>
        /// <returns></returns>
        IEnumerator UpdateGrowing(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                // Waits first, so the first growth tick comes one interval after launch.
                yield return wait;
                Grow();
            }
        }

        /// <summary>
        /// Grow things
        /// </summary>
        private void Grow()
        {
            // Without energy nothing grows, but the loop keeps running and resumes once
            // SetHasEnergy(true) is called.
            if (_instantiatedGameObjects != null && _instantiatedGameObjects.Count > 0 && _hasEnergy)
            {
                bool isGrown = true;
                foreach (KeyValuePair<int, (GameObject, GameObject)> instantiatedGameObjectPair in _instantiatedGameObjects)
                {
                    GameObject instantiatedGameObject = instantiatedGameObjectPair.Value.Item2;
                    int currentIndex = instantiatedGameObjectPair.Key;
                    // Destroyed instances compare equal to null through Unity's overloaded
                    // operator, so harvested spots and spots reused by world objects are skipped.
                    if (instantiatedGameObject == null)
                    {
                        continue;
                    }
                    // One more step is still applied when the scale equals growSize, so the final
                    // scale can end slightly above it.
                    if (instantiatedGameObject.transform.localScale.x <= growSize)
                    {
                        // One number per growing instance is drawn from _random each tick, so the
                        // sequence advances by the count of instances still growing.
                        float growing = growSpeed * _random.NextFloat();
                        instantiatedGameObject.transform.localScale += new Vector3(growing, growing, growing);
                        isGrown = false;
                        VegetationTree[] vegetations = instantiatedGameObject.GetComponentsInChildren<VegetationTree>();
                        foreach (VegetationTree vegetation in vegetations)
                        {
                            vegetation.UpdateConditions();
                        }
                    }
                    // update legacy
                    int growthPercent = Mathf.RoundToInt(Mathf.InverseLerp(0, growSize, instantiatedGameObject.transform.localScale.x) * 100);
                    // Written once per instance, so the stored growth ends each tick as the
                    // percentage of the last instance visited.
                    SetGrowthValue(growthPercent);
                    // if fully grown, can grab and server
                    if (NetworkManager.Singleton.IsServer && canRecolt && instantiatedGameObject.GetComponent<ActionGrabable>() != null && growthPercent >= canGrabAtXPercent)
                    {
                        // destroy remaining 
                        GetComponent<ConstructibleProxy>().MachineOutsideGrowerDestroyGrowingServerRpc(currentIndex);

                        // The spot is blocked and a world object is created at the instance's
                        // transform; its callback applies the override group and hooks the grab
                        // event so grabbing reopens the spot.
                        Group groupGrowed = GroupsHandler.GetGroupsViaGameObject(instantiatedGameObjectPair.Value.Item1);
                        if (groupGrowed != null)
                        {
                            _blockedSpots.Add(currentIndex);
                            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(groupGrowed, instantiatedGameObject.transform.position, instantiatedGameObject.transform.rotation, false, false, true, false, (GameObject spawnedGameObject) =>
                            {
                                GameObject objectOverride = GetObjectOverride(instantiatedGameObjectPair.Value.Item1);
                                if (objectOverride != null)
                                {
                                    WorldObject worldObject = spawnedGameObject.GetComponentInChildren<WorldObjectAssociated>().GetWorldObject();
                                    spawnedGameObject.GetComponentInParent<GroupNetworkContainer>().SetGroupOverride(GroupsHandler.GetGroupsViaGameObject(objectOverride).stableHashCode);
                                    spawnedGameObject.GetComponentInChildren<WorldObjectAssociated>().SetWorldObject(worldObject);
                                }
                                spawnedGameObject.GetComponentInChildren<ActionGrabable>().grabedEvent += (WorldObject worldObjectGrabed, bool showNotification) =>
                                {
                                    OnGrabedAGrowing(currentIndex, worldObjectGrabed, showNotification);
                                };
                            });
                        }

                        // The visual is destroyed but its entry stays, and later ticks skip it as
                        // null.
                        Destroy(instantiatedGameObject);
                    }
                    else if (_blockedSpots.Contains(currentIndex))
                    {
                        // A blocked spot whose visual still exists has it removed.
                        Destroy(instantiatedGameObject);
                    }
                }

                // True only when no instance grew this tick, including when every entry is null;
                // growth is then set to 100 and the loop stops.
                if (isGrown)
                {
                    SetGrowthValue(100);
                    // Stops the growth loop until a relaunch or SpawnAndCheckGrowing starts it
                    // again.
                    StopAllCoroutines();
                }
            }
        }

        /// <summary>
        /// On grabbed a recolt...
        /// </summary>
        /// <param name="index"></param>
        /// <param name="worldObjectGrabed"></param>
        /// <param name="showNotification"></param>
        private void OnGrabedAGrowing(int index, WorldObject worldObjectGrabed, bool showNotification = true)
        {
            // The checks cover a destroyed or inactive machine and a grab that arrives after the
            // network manager is gone.
            if (this == null || worldObjectGrabed == null || this.gameObject == null || !this.gameObject.activeInHierarchy || NetworkManager.Singleton == null)
            {
                return;
            }

            SpawnAndCheckGrowing(index);
            // The local respawn runs first, then the server RPC carries the same spot index.
            GetComponent<ConstructibleProxy>().MachineOutsideGrowerSpawnNewServerRpc(index);
        }

        /// <summary>
        /// Will spawn a new index and check growing process
        /// </summary>
        /// <param name="index"></param>
        public void SpawnAndCheckGrowing(int index)
        {
            // The old visual is destroyed and the spot unblocked before respawning, so SpawnRandom
            // is not skipped as blocked.
            DestroyGrowing(index);
            _blockedSpots.Remove(index);
            if (_growingProcessStarted)
            {
                // The spot respawns at growth 0 in the same place, since its random seed depends
                // only on the machine position and the index.
                SpawnRandom(index, 0);
                StopAllCoroutines();
                // The loop restarts even if it had stopped as fully grown, so the new instance
                // grows.
                StartCoroutine(UpdateGrowing(updateInterval));
            }
        }

        public void DestroyGrowing(int index)
        {
            // Only the instance is destroyed; the dictionary entry stays, so a respawn on this
            // index reuses it.
            if (_instantiatedGameObjects != null && _instantiatedGameObjects.ContainsKey(index) && _instantiatedGameObjects[index].Item2 != null)
            {
                Destroy(_instantiatedGameObjects[index].Item2);
            }
        }
    }
}
