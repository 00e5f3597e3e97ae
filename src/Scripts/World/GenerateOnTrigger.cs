/*
 * Builds a procedurally generated interior, made of Tessera tiles plus randomly chosen props, when
 * the local player enters this object's trigger colliders, and clears it again once the player has
 * stayed outside all of them for 30 seconds. The server writes the seed, the owner and a "network
 * objects created" flag. Every peer runs the same seeded walk over tiles and RandomizePropData
 * markers in a fixed order, and clients ask the server by RPC to create the networked world
 * objects. During the walk, networked markers are collected into _serverBuffer, and the server
 * then turns them into world objects, with a per-group cap for limited groups. Generate and Clear
 * both wait on and set _generating, so on one instance they do not run at the same time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tessera;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using Random = Unity.Mathematics.Random;

namespace SpaceCraft
{
    public class GenerateOnTrigger : NetworkBehaviour
    {
        /// <summary>
        /// The tiles are instantiated under this generator's transform; if it is null, Generate
        /// ends at once.
        /// </summary>
        [SerializeField]
        private TesseraGenerator _generator;

        /// <summary>
        /// Groups whose networked props are capped at maxQuantity in each generation; lookups
        /// convert a Group to LimitedGroup through the implicit operator.
        /// </summary>
        [SerializeField]
        private List<LimitedGroup> _limitedGroups;

        /// <summary>
        /// When the owner changes to 0 and this is positive, the sphere trigger radius is
        /// multiplied by it, e.g. radius 10 with ratio 1.5 becomes 15.
        /// </summary>
        [SerializeField]
        private float _sceneInstanceRadiusRatio;

        /// <summary>
        /// Holds props generated from the non-tile children; if it already has children, that pass
        /// is skipped, and Clear empties it.
        /// </summary>
        [SerializeField]
        private GameObject _randomGeneratedPropsContainer;

        /// <summary>
        /// 0 means no seed has been chosen yet; clients wait in Generate until the server sets a
        /// non-zero value.
        /// </summary>
        private NetworkVariable<uint> _seed = new NetworkVariable<uint>(default, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        /// <summary>
        /// -1 means no owner has been assigned; clients register with ProceduralInstancesHandler
        /// under this value.
        /// </summary>
        private NetworkVariable<int> _owner = new NetworkVariable<int>(-1, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        /// <summary>
        /// Set once the server has created the networked world objects, so they are not created a
        /// second time.
        /// </summary>
        private NetworkVariable<bool> _networkObjectGenerated = new NetworkVariable<bool>(default, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

        /// <summary>
        /// Scratch list shared by every marker walk and cleared at the start of each one, so a walk
        /// must finish iterating it before another walk starts.
        /// </summary>
        private List<RandomizePropData> _buffer = new List<RandomizePropData>(10);
        /// <summary>
        /// Networked markers paired with their world matrices, filled only on the server during the
        /// prop walk and cleared at the end of every Generate.
        /// </summary>
        private List<(RandomizePropData, Matrix4x4)> _serverBuffer = new List<(RandomizePropData, Matrix4x4)>(126);
        /// <summary>
        /// IDs are added asynchronously from spawn callbacks and from save data; Clear destroys the
        /// ones still inside the triggers.
        /// </summary>
        private HashSet<int> _generatedNetworkObjects = new HashSet<int>();
        /// <summary>
        /// Filled only from save data here; it is destroyed in Clear together with the generated
        /// set.
        /// </summary>
        private HashSet<int> _droppedNetworkObjects = new HashSet<int>();

        /// <summary>
        /// Result of the last successful Tessera run; while it is null, Generate keeps rerunning
        /// Tessera, and only full runs reset it.
        /// </summary>
        private IList<TesseraTileInstance> _instances;

        /// <summary>
        /// Each trigger collider on this object fires its own enter and exit events, so this counts
        /// how many of them currently contain the player.
        /// </summary>
        private int _insideTriggerCount;
        private bool _generating;
        /// <summary>
        /// True from the first trigger entry until Clear, so later entries do not start another
        /// generation.
        /// </summary>
        private bool _generatedFromTrigger;
        /// <summary>
        /// Lets OnDestroy release the save lock that an interrupted Generate would otherwise never
        /// release.
        /// </summary>
        private bool _holdingGenerationSaveLock;
        private Coroutine _unloadCheck;

        /// <summary>
        /// Last value reported by Tessera; GetProgress replaces it with 1 once the instance is
        /// ready.
        /// </summary>
        private float _progress;

        /// <summary>
        /// Raised only by full runs, not by the server's network-only run.
        /// </summary>
        public event Action OnStartGeneration;
        /// <summary>
        /// Raised at the start of Clear, before anything is removed.
        /// </summary>
        public event Action OnUnloadedGeneration;

        public override void OnNetworkSpawn()
        {
            // Each time the owner changes, clients register this instance under the new owner, and
            // owner 0 enlarges the trigger radius.
            _owner.OnValueChanged += (int prev, int cur) =>
            {
                if (!IsServer)
                {
                    ProceduralInstancesHandler.Instance.RegisterClientInstance(gameObject, cur);
                }
                if (cur == 0)
                {
                    if (_sceneInstanceRadiusRatio > 0f)
                    {
                        SphereCollider sc = GetComponent<SphereCollider>();
                        sc.radius = _sceneInstanceRadiusRatio * sc.radius;
                    }
                }
            };
            // A client that spawns after the owner was set would not see that value as a change,
            // so the handler is called manually with 0 as the previous value.
            if (!IsServer && _owner.Value > -1)
            {
                _owner.OnValueChanged?.Invoke(0, _owner.Value);
            }
        }

        /// <summary>
        /// StopAllCoroutines keeps Generate from reaching its own cleanup, so the global generating
        /// count and the save lock are released here instead.
        /// </summary>
        public override void OnDestroy()
        {
            StopAllCoroutines();

            if (_generating && ProceduralInstancesHandler.Instance != null)
            {
                ProceduralInstancesHandler.Instance.DecrementGeneratingCount();
            }
            if (_holdingGenerationSaveLock)
            {
                _holdingGenerationSaveLock = false;
                SavedDataHandler savedDataHandler = Managers.GetManager<SavedDataHandler>();
                if (savedDataHandler != null)
                {
                    savedDataHandler.DecrementSaveLock();
                }
            }
            if (!IsServer && ProceduralInstancesHandler.Instance != null)
            {
                ProceduralInstancesHandler.Instance.UnRegisterClientInstance(gameObject, _owner.Value);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// All three conditions must hold; on a client, readiness also waits for the server to flag
        /// the networked objects as created.
        /// </summary>
        public bool GetIsReady() => _generatedFromTrigger && !_generating && _networkObjectGenerated.Value;

        public bool GetIsGenerating() => _generating;

        public bool GetHasGeneratedWorldObjects() => _networkObjectGenerated.Value;

        public HashSet<int> GetGeneratedNetworkObjectIds() => _generatedNetworkObjects;
        public HashSet<int> GetDroppedNetworkObjectIds() => _droppedNetworkObjects;

        /// <summary>
        /// The int is reinterpreted as uint, e.g. -1 becomes 4294967295, and GetSeed turns it back
        /// into -1.
        /// </summary>
        public void SetSeed(int seed) => _seed.Value = (uint)seed;

        public int GetSeed() => (int)_seed.Value;

        public void SetOwner(int owner) => _owner.Value = owner;

        public int GetOwner() => _owner.Value;

        public float GetProgress()
        {
            if (GetIsReady())
            {
                return 1f;
            }

            return _progress;
        }

        /// <summary>
        /// Collider.ClosestPoint returns the position itself when the point is inside the collider,
        /// so a squared distance below EPSILON counts as inside; non-trigger colliders are ignored.
        /// </summary>
        public bool IsInsideTriggers(Vector3 position)
        {
            Collider[] colliders = GetComponents<Collider>();
            foreach (Collider c in colliders)
            {
                if(c.isTrigger && math.distancesq(c.ClosestPoint(position), position) < math.EPSILON)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsGeneratedByThisInstance(int id) => _generatedNetworkObjects.Contains(id);

        private void OnTriggerEnter(Collider other)
        {
            PlayerMainController controller = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            // Only the active local player's collider counts; other players and objects are
            // ignored.
            if (controller != null && other == controller.GetComponent<Collider>())
            {
                _insideTriggerCount++;

                if (!_generatedFromTrigger)
                {
                    _generatedFromTrigger = true;
                    StartCoroutine(Generate());
                }
            }
        }

        private IEnumerator Generate(bool generateOnlyNetworkObjects = false)
        {
            if (_generator == null)
            {
                print("Generator Missing!");
                yield break;
            }

            // The server picks a seed lazily if neither SetSeed nor save data gave one; the range
            // keeps the later cast to int positive.
            if (IsServer && _seed.Value == 0)
            {
                _seed.Value = (uint)UnityEngine.Random.Range(1, Int32.MaxValue / 2);
            }

            // Waits for any Generate or Clear on this instance to finish before claiming the flag.
            while (_generating)
            {
                yield return null;
            }
            _generating = true;

            // The count is read before incrementing, and the wait lasts until it falls back to
            // that value, e.g. read 2, increment to 3, continue once it is 2, which means one
            // other instance has finished.
            int currentGeneratingCount = ProceduralInstancesHandler.Instance.GetGeneratingCount();
            ProceduralInstancesHandler.Instance.IncrementGeneratingCount();
            if (currentGeneratingCount > 0)
            {
                while (ProceduralInstancesHandler.Instance.GetGeneratingCount() > currentGeneratingCount)
                {
                    yield return null;
                }
            }

            print("Starting generation...");
            if (!generateOnlyNetworkObjects)
            {
                OnStartGeneration?.Invoke();
            }

            // A client asks the server to run Generate(true), which creates the networked objects
            // without instantiating tiles.
            if (!IsServer && !_networkObjectGenerated.Value)
            {
                GenerateNetworkObjectsServerRpc();
            }
            while (_seed.Value == 0)
            {
                yield return null;
            }

            // The random draws depend on the order of the walk, so peers that use the same seed
            // and walk the same hierarchy make the same choices.
            Random random = new Random(_seed.Value);
            // Children other than the generator and the container are treated as prop roots, and
            // this runs only while the container is still empty.
            if (_randomGeneratedPropsContainer.transform.childCount == 0)
            {
                List<GameObject> toRemove = new List<GameObject>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    Transform child = transform.GetChild(i);
                    if (child.gameObject != _generator.gameObject && child.gameObject != _randomGeneratedPropsContainer)
                    {
                        toRemove.Add(child.gameObject);
                    }
                }
                foreach (GameObject go in toRemove)
                {
                    GenerateRandomPropsFromRoot(go, ref random);
                }
                // Reseeding makes the tile pass start from the same state, however many values the
                // child pass drew.
                random = new Random(_seed.Value);
            }

            uint currentSeed = _seed.Value;
            // Each failed attempt retries with the next seed, e.g. 500 fails and 501 is tried;
            // onComplete sets _instances only on success, which ends the loop.
            while (_instances == null)
            {
                TesseraGenerateOptions generateOptions = new TesseraGenerateOptions
                {
                    seed = (int)currentSeed,
                    onComplete = (TesseraCompletion completion) =>
                    {
                        if (completion.success)
                        {
                            _instances = completion.tileInstances;
                        }
                        else
                        {
                            print("Generation failed, retrying...");
                        }
                    },
                    progress = (string description, float value) =>
                    {
                        _progress = value;
                    },
                };

                yield return _generator.StartGenerate(generateOptions);
                currentSeed++;
            }

            int instanceCount = 0;
            // At most 20 objects are instantiated per frame, and the counter carries over into the
            // server's world-object pass.
            int maxInstantiatePerFrame = 20;
            foreach (TesseraTileInstance instance in _instances)
            {
                if (!generateOnlyNetworkObjects)
                {
                    TesseraGenerator.Instantiate(instance, _generator.transform);

                    instanceCount++;
                    if (instanceCount >= maxInstantiatePerFrame)
                    {
                        instanceCount = 0;
                        yield return null;
                    }
                }

                // random
                InstantiateRandomPropsInHierarchy(
                    instance.Tile.gameObject,
                    Matrix4x4.TRS(instance.LocalPosition, instance.LocalRotation, Vector3.one),
                    ref random,
                    generateOnlyNetworkObjects,
                    _generator.transform);
            }

            // Only the server creates world objects, and only once; the save lock is held for the
            // whole pass.
            if (IsServer && !_networkObjectGenerated.Value)
            {
                Managers.GetManager<SavedDataHandler>().IncrementSaveLock();
                _holdingGenerationSaveLock = true;

                // limited
                Dictionary<Group, List<(RandomizePropData.RandomData, Matrix4x4)>> currentlyLimited = new Dictionary<Group, List<(RandomizePropData.RandomData, Matrix4x4)>>();
                // A separate stream keeps the networked choices independent of how many values the
                // visual pass drew.
                random = new Random(_seed.Value + 1); // +1 to be different from the previous random seed in the same method

                foreach((RandomizePropData, Matrix4x4) pair in _serverBuffer)
                {
                    RandomizePropData.RandomData? randomData = RandomizePropData.RetrieveRandomProp(pair.Item1, ref random);
                    if (randomData.HasValue)
                    {
                        Group group = GroupsHandler.GetGroupsViaGameObject(randomData.Value.prop);
                        if (group != null)
                        {
                            // Props in limited groups are only collected here unless the marker
                            // opts out with noCountLimited; all other props are created at once.
                            if (!pair.Item1.noCountLimited && _limitedGroups.Contains(group))
                            {
                                if (!currentlyLimited.ContainsKey(group))
                                {
                                    currentlyLimited.Add(group, new List<(RandomizePropData.RandomData, Matrix4x4)>());
                                }
                                currentlyLimited[group].Add((randomData.Value, pair.Item2));
                            }
                            else
                            {
                                CreateAndInstantiateWorldObject(group, randomData.Value, pair.Item2, ref random);

                                instanceCount++;
                                if (instanceCount >= maxInstantiatePerFrame)
                                {
                                    instanceCount = 0;
                                    yield return null;
                                }
                            }
                        }
                    }
                }

                // Candidates are drawn at random without replacement until the cap or the list
                // runs out, e.g. 5 candidates with maxQuantity 2 create 2 objects and drop 3.
                foreach(KeyValuePair<Group, List<(RandomizePropData.RandomData, Matrix4x4)>> pair in currentlyLimited)
                {
                    // IndexOf matches through LimitedGroup.Equals on the Group converted by the
                    // implicit operator.
                    int maxQuantity = _limitedGroups[_limitedGroups.IndexOf(pair.Key)].maxQuantity;
                    while (maxQuantity > 0 && pair.Value.Count > 0)
                    {
                        int index = random.NextInt(0, pair.Value.Count);
                        (RandomizePropData.RandomData, Matrix4x4) toCreate = pair.Value[index];
                        CreateAndInstantiateWorldObject(pair.Key, toCreate.Item1, toCreate.Item2, ref random);
                        pair.Value.RemoveAt(index);
                        maxQuantity--;

                        instanceCount++;
                        if (instanceCount >= maxInstantiatePerFrame)
                        {
                            instanceCount = 0;
                            yield return null;
                        }
                    }
                }

                _networkObjectGenerated.Value = true;

                Managers.GetManager<SavedDataHandler>().DecrementSaveLock();
                _holdingGenerationSaveLock = false;
            }
            _serverBuffer.Clear();

            // After a network-only run the tile result is kept, so a later full run instantiates
            // it without running Tessera again.
            if (!generateOnlyNetworkObjects)
            {
                // cleaning tile data
                _instances = null;
            }

            _generating = false;
            ProceduralInstancesHandler.Instance.DecrementGeneratingCount();
            print("Generation done!");
        }

        // if generating from script (external), we want to specify our seed instead of using the current one
        public void GenerateExternalProps(GameObject root, ref Random random)
        {
            // This walk uses the caller's stream, does not add a random Y rotation and applies no
            // group limits, and it shares _buffer with the other walks.
            _buffer.Clear();
            GetComponentsInChildrenOrdered(root.transform, _buffer);
            foreach (RandomizePropData prop in _buffer)
            {
                RandomizePropData.RandomData? data = RandomizePropData.RetrieveRandomProp(prop, ref random);
                if (data != null)
                {
                    CreateAndInstantiateWorldObject(GroupsHandler.GetGroupsViaGameObject(data.Value.prop), prop.transform.position, prop.transform.rotation);
                }
            }
        }

        private void GenerateRandomPropsFromRoot(GameObject root, ref Random random)
        {
            // Root is detached with its local values kept, so its localToWorldMatrix is just its
            // own local pose. That matrix is taken as the argument before the callee moves root to
            // the origin, and the parent, pose and sibling index are restored afterwards.
            Transform parent = root.transform.parent;
            int siblingIndex = root.transform.GetSiblingIndex();
            root.transform.GetLocalPositionAndRotation(out Vector3 originalPosition, out Quaternion originaleRotation);
            root.transform.SetParent(null, false);
            InstantiateRandomPropsInHierarchy(
                root,
                root.transform.localToWorldMatrix,
                ref random,
                false,
                _randomGeneratedPropsContainer.transform);
            //reaffect real parenting
            root.transform.SetParent(parent, false);
            root.transform.SetLocalPositionAndRotation(originalPosition, originaleRotation);
            root.transform.SetSiblingIndex(siblingIndex);
        }

        /// <summary>
        /// The random Y rotation is applied in the local space of ltw; the random value is drawn
        /// only when randomizeRotationY is set, which shifts every later draw.
        /// </summary>
        private void CreateAndInstantiateWorldObject(Group group, RandomizePropData.RandomData prop, Matrix4x4 ltw, ref Random random)
        {
            Matrix4x4 result = ltw * Matrix4x4.Rotate(Quaternion.Euler(
            0,
            prop.randomizeRotationY ? random.NextFloat(0, 360) : 0,
            0));
            CreateAndInstantiateWorldObject(group, result.GetPosition(), result.rotation);
        }

        private void CreateAndInstantiateWorldObject(Group group, Vector3 position, Quaternion rotation)
        {
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(
                group,
                position,
                rotation,
                false,
                false,
                true,
                true,
                (GameObject go) =>
                {
                    // The spawn callback links the inventory event to this object's dispatcher and
                    // records the new object's ID and the IDs of its inventory contents, so Clear
                    // can remove them.
                    if (go != null)
                    {
                        // assign this instance's dispatcher to handle new object
                        InventoryEventIfFull ievf = go.GetComponentInChildren<InventoryEventIfFull>();
                        if (ievf != null)
                        {
                            ievf.SetEventDispatcher(GetComponent<EventDispatcher>());
                        }

                        go.GetComponent<WorldObjectAssociatedProxy>().GetId((int id) =>
                        {
                            _generatedNetworkObjects.Add(id);
                        });
                        if (go.GetComponent<InventoryAssociatedProxy>() != null)
                        {
                            go.GetComponent<InventoryAssociatedProxy>().GetInventory((Inventory inventory, WorldObject wo) =>
                            {
                                foreach (WorldObject inside in inventory.GetInsideWorldObjects())
                                {
                                    _generatedNetworkObjects.Add(inside.GetId());
                                }
                            });
                        }
                    }
                });
        }

        /// <summary>
        /// Walks the markers under root in depth-first order with the same random stream in every
        /// mode, so network-only runs draw exactly what a full run draws. Each chosen prop prefab
        /// is then walked recursively with the combined matrix ltw * result, so markers nested
        /// inside prefabs are resolved too. The recursion happens after the loop because each call
        /// clears the shared _buffer.
        /// </summary>
        private void InstantiateRandomPropsInHierarchy(
            GameObject root,
            Matrix4x4 ltw,
            ref Random random,
            bool generateOnlyNetworkObjects,
            Transform parent)
        {
            List<(GameObject, Matrix4x4)> toInstantiate = new List<(GameObject, Matrix4x4)>();

            // Putting root at the origin makes each marker's localToWorldMatrix relative to root.
            root.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity); // cleaning up by putting back to "origin" because it put it at the wrong place for the geneartion

            _buffer.Clear();
            GetComponentsInChildrenOrdered(root.transform, _buffer);
            foreach (RandomizePropData s in _buffer)
            {
                // do stuff on network objects
                if (s.networkObjects)
                {
                    if (IsServer && !s.ignore)
                    {
                        // The stored matrix is the marker's world pose: parent, then tile, then
                        // marker.
                        _serverBuffer.Add((s, parent.localToWorldMatrix * ltw * s.transform.localToWorldMatrix));
                    }
                    // ignore skips a marker for one walk only and then returns to its default.
                    s.ignore = false; // default
                    continue;
                }

                // re generate random chosen prop if has any
                RandomizePropData.RandomData? data = RandomizePropData.RetrieveRandomProp(s, ref random);
                if (data != null)
                {
                    Matrix4x4 result = s.transform.localToWorldMatrix * Matrix4x4.Rotate(Quaternion.Euler(
                        0,
                        data.Value.randomizeRotationY ? random.NextFloat(0, 360) : 0,
                        0));

                    if (!generateOnlyNetworkObjects)
                    {
                        Matrix4x4 parentLtwResult = parent.localToWorldMatrix * ltw * result;
                        GameObject go = Instantiate(data.Value.prop, parentLtwResult.GetPosition(), parentLtwResult.rotation, parent);
                        // Instantiate does not take a scale, so the prefab's own scale is
                        // multiplied by the scale of the combined matrix.
                        go.transform.localScale = new Vector3(
                            parentLtwResult.lossyScale.x * go.transform.localScale.x,
                            parentLtwResult.lossyScale.y * go.transform.localScale.y,
                            parentLtwResult.lossyScale.z * go.transform.localScale.z);
                    }
                    toInstantiate.Add((data.Value.prop, result));
                }
            }

            // update hierarchy
            foreach ((GameObject, Matrix4x4) pair in toInstantiate)
            {
                InstantiateRandomPropsInHierarchy(
                    pair.Item1,
                    ltw * pair.Item2,
                    ref random,
                    generateOnlyNetworkObjects,
                    parent);
            }
        }

        /// <summary>
        /// Collects markers in pre-order, root included, and skips inactive objects together with
        /// their whole subtree; the fixed order is what keeps random draws the same on every peer.
        /// </summary>
        private void GetComponentsInChildrenOrdered(Transform current, List<RandomizePropData> result)
        {
            if (!current.gameObject.activeSelf)
            {
                return;
            }

            RandomizePropData comp = current.GetComponent<RandomizePropData>();
            if (comp != null)
            {
                result.Add(comp);
            }

            for (int i = 0; i < current.childCount; i++)
            {
                GetComponentsInChildrenOrdered(current.GetChild(i), result);
            }
        }

        /// <summary>
        /// Any client may call this; the request is ignored if the objects already exist or a run
        /// is in progress on the server.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void GenerateNetworkObjectsServerRpc()
        {
            if (!_networkObjectGenerated.Value && !_generating)
            {
                StartCoroutine(Generate(true));
            }
        }

        private void OnTriggerExit(Collider other)
        {
            PlayerMainController controller = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            if (controller != null && other == controller.GetComponent<Collider>())
            {
                _insideTriggerCount--;

                // Only the last exit starts the check, and it restarts any pending one;
                // re-entering within 30 seconds raises the count, so the check does not unload.
                if (_insideTriggerCount == 0)
                {
                    if(_unloadCheck != null)
                    {
                        StopCoroutine(_unloadCheck);
                    }
                    _unloadCheck = StartCoroutine(CheckIfOutside());
                }
            }
        }

        /// <summary>
        /// Unload is called with its defaults here, so networked objects are kept and the object is
        /// not despawned.
        /// </summary>
        private IEnumerator CheckIfOutside()
        {
            yield return new WaitForSeconds(30);

            if (_insideTriggerCount == 0)
            {
                print("Unloading wreck!");
                Unload();
            }

            _unloadCheck = null;
        }

        /// <summary>
        /// The destroy argument matters only when clearNetworkObjects is true and this runs on the
        /// server.
        /// </summary>
        public void Unload(bool clearNetworkObjects = false, bool destroy = true)
        {
            StartCoroutine(Clear(clearNetworkObjects, destroy));
        }

        private IEnumerator Clear(bool clearNetworkObjects, bool destroy)
        {
            while (_generating)
            {
                yield return null;
            }
            // Holding _generating blocks a new Generate until the clearing is finished.
            _generating = true;

            Managers.GetManager<SavedDataHandler>().IncrementSaveLock();
            
            OnUnloadedGeneration?.Invoke();

            if (_generator != null)
            {
                _generator.Clear();
            }
            // Resetting this lets the next trigger entry generate again.
            _generatedFromTrigger = false;
            _progress = 0f;

            // clean _randomGeneratedPropsContainer (as tile clearing only clean one level deep)
            while(_randomGeneratedPropsContainer.transform.childCount > 0)
            {
                Transform child = _randomGeneratedPropsContainer.transform.GetChild(0);
                Destroy(child.gameObject);
                // Destroy is deferred, so without detaching, childCount would never drop and the
                // loop would not end.
                child.SetParent(null); // set to null because destroy happen at the end of the frame
            }

            if (IsServer && clearNetworkObjects)
            {
                CheckListForUnload(_generatedNetworkObjects);
                CheckListForUnload(_droppedNetworkObjects);

                _networkObjectGenerated.Value = false;

                if (destroy)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        yield return null;
                    }

                    Managers.GetManager<SavedDataHandler>().DecrementSaveLock();

                    _generating = false;

                    GetComponent<NetworkObject>().Despawn();
                    // The early exit skips the release below, so the save lock is released exactly
                    // once on each path.
                    yield break;
                }
            }

            Managers.GetManager<SavedDataHandler>().DecrementSaveLock();

            _generating = false;
        }

        /// <summary>
        /// Destroys only objects that still exist, have a GameObject and sit inside a trigger;
        /// objects moved outside are kept, but the whole set is cleared either way.
        /// </summary>
        private void CheckListForUnload(HashSet<int> list)
        {
            if (list.Count > 0)
            {
                Dictionary<int, WorldObject> allWorldObjects = WorldObjectsHandler.Instance.GetAllWorldObjects();
                foreach (int entry in list)
                {
                    if (allWorldObjects.TryGetValue(entry, out WorldObject value) && value.GetGameObject() != null && IsInsideTriggers(value.GetGameObject().transform.position))
                    {
                        WorldObjectsHandler.Instance.DestroyWorldObject(entry, true);
                    }
                }
                list.Clear();
            }
        }

        /// <summary>
        /// Takes comma-separated IDs, and an empty string means none; Int32.Parse throws on a
        /// malformed entry. A saved object of group ProceduralWreckSafe turns the flag on even if
        /// the saved flag was false.
        /// </summary>
        public void InitGeneratedNetworkObjects(string woIds, bool networkObjectGenerated)
        {
            _networkObjectGenerated.Value = networkObjectGenerated;

            if (woIds.Length > 0)
            {
                Dictionary<int, WorldObject> allWorldObjects = WorldObjectsHandler.Instance.GetAllWorldObjects();
                string[] ids = woIds.Split(',');
                foreach (string id in ids)
                {
                    int intId = Int32.Parse(id);
                    _generatedNetworkObjects.Add(intId);

                    if (!_networkObjectGenerated.Value &&
                        allWorldObjects.TryGetValue(intId, out WorldObject value) &&
                        string.CompareOrdinal(value.GetGroup().id, "ProceduralWreckSafe") == 0)
                    {
                        _networkObjectGenerated.Value = true;
                    }

                    if (allWorldObjects.TryGetValue(intId, out WorldObject w) &&
                        w.GetGameObject() != null &&
                        w.GetGameObject().TryGetComponent(out ConstructibleProxy cp))
                    {
                        cp.SetWorldObjectFromGeneratedWreck();
                    }
                }
            }
        }

        /// <summary>
        /// Same format as the generated list; IDs are not checked against existing world objects.
        /// </summary>
        public void InitDroppedNetworkObjects(string woIds)
        {
            if (woIds.Length > 0)
            {
                string[] ids = woIds.Split(',');
                foreach (string id in ids)
                {
                    _droppedNetworkObjects.Add(Int32.Parse(id));
                }
            }
        }

        /// <summary>
        /// Equals reads groupData from this value and group from the other, so it matches a
        /// configured entry against a value made from a Group by the implicit conversion.
        /// </summary>
        [Serializable]
        private struct LimitedGroup : IEquatable<LimitedGroup>
        {
            public GroupData groupData;

            public int maxQuantity;

            private Group group;

            public bool Equals(LimitedGroup other)
            {
                return string.CompareOrdinal(groupData.id, other.group.id) == 0;
            }

            public static implicit operator LimitedGroup(Group e) => new LimitedGroup() { group = e };
        }
    }
}
