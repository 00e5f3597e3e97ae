/*
 * Builds and manages a networked container whose visible child is made from a synced group hash,
 * or from an override hash that takes precedence. Change callbacks registered in Awake drive all
 * client-side effects, and the code replays them by hand in OnNetworkSpawn and CreateChild because
 * they only fire on a change. A drop RPC makes the rigidbody dynamic and turns transform sync on.
 * After a set time a coroutine freezes the body and asks the server to drop ownership and stop
 * syncing. Containers flagged to always keep rigidbody and network transform active skip that
 * cycle and instead guard their spawn position for a short time.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;
using Unity.Netcode.Components;
using Unity.Mathematics;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class GroupNetworkContainer : GroupNetworkBase
    {
        [SerializeField]
        private float _physicsTime = 20;
        [SerializeField]
        private float _dropScale = 0.85f;
        [SerializeField]
        private float _movingObjectPrecisionFactor = 10f;
        [SerializeField]
        private bool _alwaysKeepRigidBodyAndNetworkTransformActive;

        /// <summary>
        /// Server-written scale applied uniformly to the child; its default matches the default of
        /// _dropScale.
        /// </summary>
        private NetworkVariable<float> _scale = new NetworkVariable<float>(0.85f, default, NetworkVariableWritePermission.Server);
        /// <summary>
        /// Mirrors onto the NetworkTransform's enabled flag through its change callback.
        /// </summary>
        private NetworkVariable<bool> _transformSync = new NetworkVariable<bool>(false, default, NetworkVariableWritePermission.Server);
        /// <summary>
        /// When nonzero, this hash decides the child instead of the base group hash.
        /// </summary>
        private readonly NetworkVariable<int> _groupHashOverride = new NetworkVariable<int>();
        private Rigidbody _rb;
        /// <summary>
        /// Set when the spawned child carries its own Rigidbody; callers read it through
        /// GetKeepServerOwnership.
        /// </summary>
        private bool _keepServerOwnership;
        /// <summary>
        /// Shared by all instances; 0 means the layer has not been looked up yet.
        /// </summary>
        private static int _minableLayer = 0;

        void Awake()
        {
            if (_minableLayer == 0)
            {
                _minableLayer = LayerMask.NameToLayer("Minable");
            }

            _groupHash.OnValueChanged += (prev, value) =>
            {
                // A child is built at most once from the group hash: the callback skips a zero or
                // unchanged hash, an existing child, and any active override.
                if (value != 0 && prev != value && transform.childCount == 0 && _groupHashOverride.Value == 0)
                {
                    CreateChild(value);
                }
            };

            _groupHashOverride.OnValueChanged += (prev, value) =>
            {
                if (_groupHashOverride.Value != 0)
                {
                    if (transform.childCount > 0)
                    {
                        Transform child = transform.GetChild(0);
                        // Destroy is deferred to the end of the frame, so the old child is
                        // detached first; otherwise GetChild(0) in the scale callback would still
                        // hit it.
                        child.SetParent(null);
                        Destroy(child.gameObject);
                    }
                    CreateChild(_groupHashOverride.Value);
                }
            };
            _transformSync.OnValueChanged += (prev, value) =>
            {
                // Always-active containers leave the NetworkTransform in whatever state it already
                // has.
                if (_alwaysKeepRigidBodyAndNetworkTransformActive)
                {
                    return; //Keep this vehicle always synced
                }
                NetworkTransform netTransform = GetComponent<NetworkTransform>();
                if (netTransform != null)
                {
                    netTransform.enabled = value;
                }
            };
            _scale.OnValueChanged += (prev, value) =>
            {
                if (transform.childCount > 0)
                {
                    // Reads _scale.Value rather than the callback argument, so manual replays with
                    // any previous value give the same result.
                    transform.GetChild(0).transform.localScale = new Vector3(_scale.Value, _scale.Value, _scale.Value);
                }
            };

            // Ordinary containers start kinematic until a drop turns physics on.
            if (!_alwaysKeepRigidBodyAndNetworkTransformActive)
            {
                _rb = GetComponent<Rigidbody>();
                if (_rb != null)
                {
                    _rb.isKinematic = true;
                }
            }
        }

        private void CreateChild(int groupHash)
        {
            // The child is instantiated under this container from the group's associated prefab.
            GameObject go = Instantiate(GroupsHandler.GetGroupFromHash(groupHash).GetAssociatedGameObject(), transform);

            if (go.GetComponentInChildren<ActionOpenable>() != null)
            {
                // Openable children lose the container's rigidbody, and _rb is nulled so later
                // null checks skip the physics path.
                Destroy(_rb);
                _rb = null; //Allow length update
            }
            // Only children that are neither grabable nor openable get a grabable action added.
            if (go.GetComponent<ActionGrabable>() == null && go.GetComponentInChildren<ActionOpenable>() == null)
            {
                go.AddComponent<ActionGrabable>();
            }

            Destroy(go.GetComponent<ActionMinable>());
            Destroy(go.GetComponent<WorldObjectFromScene>());

            // A child with its own Rigidbody replaces the container's body, and sync is kept on
            // with coarser thresholds. For example, a factor of 10 turns a 0.01 position threshold
            // into 0.1. Only the Y rotation angle stays synced.
            if (go.GetComponent<Rigidbody>() != null)
            {
                NetworkTransform networkTransform = GetComponent<NetworkTransform>();
                Destroy(_rb);
                _rb = null;
                networkTransform.PositionThreshold *= _movingObjectPrecisionFactor;
                networkTransform.RotAngleThreshold *= _movingObjectPrecisionFactor;
                networkTransform.enabled = true;
                networkTransform.SyncRotAngleX = false;
                networkTransform.SyncRotAngleZ = false;
                _keepServerOwnership = true;
                Destroy(go.GetComponent<ActionGrabable>());
            }

            // Applies the current scale to the new child at once, since the network callback would
            // not fire without a value change.
            _scale.OnValueChanged?.Invoke(_scale.Value, _scale.Value);

        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            if (transform.childCount == 0 && !_alwaysKeepRigidBodyAndNetworkTransformActive)
            {
                // Replays each callback with a zero or false previous value, so the group hash
                // check prev != value passes and a client that spawns later builds the current
                // child.
                _transformSync.OnValueChanged?.Invoke(false, _transformSync.Value);
                _groupHash.OnValueChanged?.Invoke(0, _groupHash.Value);
                _groupHashOverride.OnValueChanged?.Invoke(0, _groupHashOverride.Value);
                _scale.OnValueChanged?.Invoke(0, _scale.Value);
            }
            //If this always enabled object is a server, it should never be destroyed when the owner disconnects
            if (IsServer && _alwaysKeepRigidBodyAndNetworkTransformActive)
            {
                GetComponent<NetworkObject>().DontDestroyWithOwner = true;
            }
            // The owner starts with the vehicle controller disabled, and the coroutine turns it
            // back on when it ends.
            if (IsOwner && _alwaysKeepRigidBodyAndNetworkTransformActive)
            {
                GetComponent<UpdateNetworkRigidBodyState>().SetVehicleControllerEnabled(false, false);
                StartCoroutine(CheckSpawnPosition(transform.position));
            }
        }

        private IEnumerator CheckSpawnPosition(Vector3 initialPosition)
        {
            Vector3 lastPosition = initialPosition;
            // Runs for about ten seconds of frame time, or until ownership is lost. Any
            // single-frame jump over 3 units is undone: a move from (5,0,0) to (20,0,0) is 15
            // units, so the container is put back at (5,0,0).
            for (float time = 10; time > 0 && IsOwner; time -= Time.deltaTime)
            {
                if (math.distance(transform.position, lastPosition) > 3)
                {
                    transform.position = lastPosition;
                }
                lastPosition = transform.position;
                yield return null;
            }

            GetComponent<UpdateNetworkRigidBodyState>().SetVehicleControllerEnabled(true, false);
        }

        [ClientRpc]
        public void StartAndStopPhysicsAfterDelayClientRpc(float dropScale, bool sound, ClientRpcParams clientRpcParams = default)
        {
            // The drop sound plays even for always-active containers, which return right after it.
            if (sound)
            {
                Managers.GetManager<GlobalAudioHandler>().PlayDropObject();
            }

            if (_alwaysKeepRigidBodyAndNetworkTransformActive)
            {
                return; //Keep this vehicle always synced
            }

            // The scale falls back to _dropScale when dropScale is 0 or less, so 0 gives 0.85 with
            // the default.
            if (_rb != null)
            {
                if (transform.childCount > 0 && transform.GetChild(0).gameObject.layer == _minableLayer)
                {
                    // A child on the minable layer moves the whole container hierarchy to layer 0.
                    GameObjects.SetLayerRecursively(this.transform, 0);
                }

                //Listen this cals to force avoid not ownerships
                _scale.Value = dropScale > 0f ? dropScale : _dropScale;
                _transformSync.Value = true;
                _rb.isKinematic = false;
                // Physics runs for _physicsTime seconds (20 by default) before StopPhysics freezes
                // the body.
                StartCoroutine(StopPhysics(_physicsTime));
            }
            else
            {
                // To avoid missing link with map god case.
                _transformSync.Value = true;
            }
        }

        [ServerRpc]
        private void RemoveOwnershipServerRpc()
        {
            // Ownership is removed only when the server is not already the owner, and the object
            // goes back to being destroyed with its owner.
            if (!IsOwner)
            {
                NetworkObject no = GetComponent<NetworkObject>();
                no.RemoveOwnership();
                no.DontDestroyWithOwner = false;
            }

            // Transform sync is turned off in every case once the object is settled.
            _transformSync.Value = false;
        }

        public override void OnGainedOwnership()
        {
            // Whenever the server gains ownership of an ordinary container, syncing is turned off.
            if (IsServer && !_alwaysKeepRigidBodyAndNetworkTransformActive)
            {
                _transformSync.Value = false;
            }
        }

        private IEnumerator StopPhysics(float delay)
        {
            // Waits in real seconds, then freezes the body before handing ownership back through
            // the server RPC.
            yield return new WaitForSeconds(delay);
            _rb.isKinematic = true;
            RemoveOwnershipServerRpc();
        }

        public bool GetKeepServerOwnership()
        {
            return _keepServerOwnership;
        }

        public void SetGroupOverride(int groupHash)
        {
            _groupHashOverride.Value = groupHash;
        }

        public void DespawnAfterDelay(float delay)
        {
            // Invoke looks the method up by its name, so renaming Despawn would silently stop the
            // delayed despawn.
            Invoke("Despawn", delay);
        }

        private void Despawn()
        {
            // The world-object id arrives through a callback, and only then is the object
            // destroyed through the handler.
            GetComponent<WorldObjectAssociatedProxy>().GetId(id => { WorldObjectsHandler.Instance.DestroyWorldObject(id, true); });
        }
    }
}
