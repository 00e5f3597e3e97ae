/*
 * Flies one logistics drone, on the server, through its assigned task and back to a station.
 * LogisticManager registers the drone, hands it tasks and calls UpdateState repeatedly. Each call
 * reads the task state, steers the drone root toward the matching target and moves the task
 * through ToSupply, Loading, ToDemand, Unloading and Done. Item transfers go through
 * InventoriesHandler, some with callbacks that run after the transfer reports its result. With no
 * task left, the drone flies to its closest station with room and is put into that station's
 * inventory.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using quaternion = Unity.Mathematics.quaternion;
using Vector3 = UnityEngine.Vector3;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldObjectAssociated))]
    public class Drone : MonoBehaviour
    {
        /// <summary>
        /// Shared by every drone and fetched by the first Start that finds it null.
        /// </summary>
        private static LogisticManager _logisticManager;
        private LogisticTask _logisticTask;

        private Inventory _droneInventory;
        public float distanceMinToTarget;
        public float forwardSpeed;
        public float rotationSpeed;
        [Tooltip("Forward speed will be added between 0 and this")]
        public float forwardSpeedIntervalModifier;
        public GameObject marker;
        private MachineDroneStation _associatedDroneStation;
        private bool _isAtStation;
        private WorldObject _droneWorldObject;
        private GameObject _droneRoot;

        private Action<bool> _goInStationCallback;


        private Action<bool> _transferCallback;
        private WorldObject _woToRemove;
        // Start is called before the first frame update
        void Start()
        {
            // Movement, rotation and the saved position all act on the networked parent root, not
            // on this component's own transform.
            _droneRoot = GetComponentInParent<NetworkObject>().gameObject;
            // Only the server resolves the world object, inventory, speed and callbacks; every
            // instance, server or client, still joins the fleet below.
            if (NetworkManager.Singleton.IsServer)
            {
                _droneWorldObject = GetComponent<WorldObjectAssociated>().GetWorldObject();
                if (_droneWorldObject == null)
                {
                    return;
                }

                // The inventory arrives through a callback, so _droneInventory can still be null
                // right after Start returns.
                InventoriesHandler.Instance.GetInventoryById(
                    _droneWorldObject.GetLinkedInventoryId(),
                    inventory =>
                    {
                        _droneInventory = inventory;
                    });
                // Gives each drone its own speed; for example forwardSpeed 5 and
                // forwardSpeedIntervalModifier 2 give a value from 5 to 7.
                forwardSpeed += UnityEngine.Random.Range(0, forwardSpeedIntervalModifier);
                marker.SetActive(false);

                // The delegates are created once here, so the same instances are passed to every
                // later transfer.
                _goInStationCallback = EnteredInStation;
                _transferCallback = RemoveWorldObjectFromInventory;
            }

            if (_logisticManager == null)
            {
                _logisticManager = Managers.GetManager<LogisticManager>();
            }

            _logisticManager.AddDroneToFleet(this);
        }
        
        public Inventory GetDroneInventory()
        {
            return _droneInventory;
        }

        public LogisticTask GetLogisticTask()
        {
            return _logisticTask;
        }

        /// <summary>
        /// Taking a NotAttributed task moves it to ToSupply, which marks it as claimed by this
        /// drone. Clearing _isAtStation makes a later return trip fly to the station again before
        /// entering it.
        /// </summary>
        public void SetLogisticTask(LogisticTask droneTask)
        {
            _logisticTask = droneTask;
            if (_logisticTask != null && _logisticTask.GetTaskState() == LogisticData.TaskState.NotAttributed)
            {
                _logisticTask.SetTaskState(LogisticData.TaskState.ToSupply);
            }

            _isAtStation = false;
        }

        /// <summary>
        /// Runs one step of the task state machine. A step that reaches its target only changes the
        /// state, and the next call acts on the new state.
        /// </summary>
        public void UpdateState(List<MachineDroneStation> allDroneStations)
        {
            // Picks a station here only when none is set; with no task, the else branch below
            // re-picks on every call.
            if (_associatedDroneStation == null)
            {
                SetClosestAvailableDroneStation(allDroneStations);
            }
            
            if (_logisticTask != null)
            {
                var state = _logisticTask.GetTaskState();
                var pos = Vector3.zero;
                if (state == LogisticData.TaskState.ToSupply)
                {
                    // A spawned object lies loose in the world, so the drone flies to the object
                    // itself; if its game object is gone, the task is ended.
                    if (_logisticTask.GetIsSpawnedObject())
                    {
                        if (_logisticTask.GetWorldObjectToMove().GetGameObject() != null)
                        {
                            pos = _logisticTask.GetWorldObjectToMove().GetGameObject().transform.position;
                            MoveToTarget(pos);
                            if (IsAtTarget(pos))
                            {
                                _logisticTask.SetTaskState(LogisticData.TaskState.Loading);
                            }
                        }
                        else
                        {
                            EndAssignement();
                        }
                    }
                    else
                    {
                        // Supply from an inventory needs an empty drone. A drone still holding
                        // something ends the task instead, and EndAssignement destroys what it
                        // carries.
                        if (!_droneInventory.IsEmpty())
                        {
                            EndAssignement();
                        }
                        else if (_logisticTask.GetSupplyInventoryWorldObject() == null || _logisticTask.GetSupplyInventoryWorldObject().GetGameObject() == null)
                        {
                            EndAssignement();
                        }
                        else
                        {
                            pos = _logisticTask.GetSupplyInventoryWorldObject().GetGameObject().transform.position;
                            MoveToTarget(pos);
                            if (IsAtTarget(pos))
                            {
                                _logisticTask.SetTaskState(LogisticData.TaskState.Loading);
                            }
                        }
                    }
                }
                else if (state == LogisticData.TaskState.ToDemand)
                {
                    if (_logisticTask.GetDemandInventoryWorldObject() == null || _logisticTask.GetDemandInventoryWorldObject().GetGameObject() == null)
                    {
                        EndAssignement();
                    }
                    else
                    {
                        pos = _logisticTask.GetDemandInventoryWorldObject().GetGameObject().transform.position;
                        MoveToTarget(pos);
                        if (IsAtTarget(pos))
                        {
                            _logisticTask.SetTaskState(LogisticData.TaskState.Unloading);
                        }
                    }
                }
                else if (state == LogisticData.TaskState.Loading)
                {
                    DroneLoad();
                }
                else if (state == LogisticData.TaskState.Unloading)
                {
                    DroneUnload();
                }
                else if (state == LogisticData.TaskState.Done)
                {
                    EndAssignement();
                }
                
                // Position is written back to the world object only while a task is running.
                SaveDronePosition();
            }
            else
            {
                SetClosestAvailableDroneStation(allDroneStations);
                GoToStation();
            }
        }

        /// <summary>
        /// Spawned objects go straight into the drone inventory. Otherwise the item must still be
        /// in the supply inventory; it is removed from there and added to the drone. If it has left
        /// the supply in the meantime, the task ends.
        /// </summary>
        private void DroneLoad()
        {
            var toMove = _logisticTask.GetWorldObjectToMove();
            if (_logisticTask.GetIsSpawnedObject())
            {
                InventoriesHandler.Instance.AddWorldObjectToInventory(toMove, _droneInventory);
                _logisticTask.SetTaskState(LogisticData.TaskState.ToDemand);
            }
            else if (_logisticTask.GetSupplyInventory() != null && _logisticTask.GetSupplyInventory().ContainWorldObject(toMove))
            {
                InventoriesHandler.Instance.RemoveItemFromInventory(toMove, _logisticTask.GetSupplyInventory(), false);
                InventoriesHandler.Instance.AddItemToInventory(toMove, _droneInventory);
                _logisticTask.SetTaskState(LogisticData.TaskState.ToDemand);
            }
            else
            {
                EndAssignement();   
            }
        }

        /// <summary>
        /// The drone keeps the item until the demand inventory reports the add through
        /// _transferCallback, which then removes _woToRemove from the drone. EndAssignement runs
        /// straight after that transfer starts, whatever its result.
        /// </summary>
        private void DroneUnload()
        {
            var toMove = _logisticTask.GetWorldObjectToMove();
            if (_droneInventory.ContainWorldObject(toMove))
            {
                if (_logisticTask.GetDemandInventory() != null)
                {
                    _woToRemove = toMove;
                    InventoriesHandler.Instance.AddItemToInventory(toMove, _logisticTask.GetDemandInventory(), _transferCallback);
                }
            }
            EndAssignement();
        }

        void RemoveWorldObjectFromInventory(bool success)
        {
            if (success)
            {
                InventoriesHandler.Instance.RemoveItemFromInventory(_woToRemove, _droneInventory, false);
            }
        }

        /// <summary>
        /// Destroys the first object still inside the drone, marks the current task Done, then
        /// claims the next non-attributed task from the manager through SetLogisticTask. With none
        /// left, the drone starts heading to its station in the same call.
        /// </summary>
        private void EndAssignement()
        {
            if (_droneInventory.GetInsideWorldObjects().Count > 0)
            {
                var wo = _droneInventory.GetInsideWorldObjects()[0];
                WorldObjectsHandler.Instance.DestroyWorldObject(wo, false);
            }

            if (_logisticTask != null)
            {
                _logisticTask.SetTaskState(LogisticData.TaskState.Done);
                _logisticTask = null;
            }
            
            _logisticTask = _logisticManager.GetANonAttributedTask();
            SetLogisticTask(_logisticTask);
            if (_logisticTask == null)
            {
                GoToStation();
            }
        }
        
        /// <summary>
        /// Works over two passes. Calls fly the drone toward the station until IsAtTarget sets
        /// _isAtStation; the next call then hands the drone's world object to the station
        /// inventory.
        /// </summary>
        private void GoToStation()
        {
            if (_associatedDroneStation == null)
            {
                return;
            }

            //Go in station
            if (_isAtStation)
            {
                GoInStation();
                return;
            }

            var pos = _associatedDroneStation.gameObject.transform.position;
            MoveToTarget(pos);
            _isAtStation = IsAtTarget(pos);
        }

        private void GoInStation()
        {
            var droneStationInventory = _associatedDroneStation.GetDroneStationInventory();
            // The drone's own world object becomes an item of the station inventory.
            // EnteredInStation plays the station sound only if the add succeeded and a station is
            // still set.
            InventoriesHandler.Instance.AddWorldObjectToInventory(_droneWorldObject, droneStationInventory, false, _goInStationCallback);
        }

        private void EnteredInStation(bool success)
        {
            if (success && _associatedDroneStation != null)
            {
                _associatedDroneStation.OnDroneEnter();
            }
        }

        private void SaveDronePosition()
        {
            _droneWorldObject?.SetPositionAndRotation(_droneRoot.transform.position, _droneRoot.transform.rotation);
        }

        /// <summary>
        /// Aims two units above the target, moves forward along the root's local z by deltaTime
        /// times forwardSpeed, then turns toward the aim point with a slerp scaled by
        /// rotationSpeed. With forwardSpeed 10 at 50 frames per second, the drone advances 0.2
        /// units each frame while curving in.
        /// </summary>
        private void MoveToTarget(Vector3 targetPosition)
        {
            targetPosition += Vector3.up * 2;
            _droneRoot.transform.Translate(0,0,Time.deltaTime * forwardSpeed);
            _droneRoot.transform.rotation = Quaternion.Slerp(_droneRoot.transform.rotation, Quaternion.LookRotation(targetPosition - _droneRoot.transform.position), rotationSpeed * Time.deltaTime);
        }

        /// <summary>
        /// Measures to the unraised target, so arrival registers only when the drone comes within
        /// distanceMinToTarget of a point two units below the one it steers at.
        /// </summary>
        private bool IsAtTarget(Vector3 targetPosition)
        {
            return Vector3.Distance(_droneRoot.transform.position, targetPosition) < distanceMinToTarget;
        }

        /// <summary>
        /// Removes the drone from the fleet and marks any unfinished task Done.
        /// </summary>
        private void OnDestroy()
        {
            if (_logisticManager != null)
            {
                _logisticManager.RemoveDroneFromFleet(this);
            }

            if (_logisticTask != null && _logisticTask.GetTaskState() != LogisticData.TaskState.Done)
            {
                _logisticTask.SetTaskState(LogisticData.TaskState.Done);
                _logisticTask = null;
            }
        }

        public void SetMapMarkerVisibility(bool show)
        {
            marker.SetActive(show);
        }

        /// <summary>
        /// Picks the nearest station whose inventory is not full, comparing squared distances; a
        /// single non-full station is taken directly. The field is not cleared first, so when every
        /// station is full, a station chosen earlier is kept. A random station is chosen only if
        /// none was set yet.
        /// </summary>
        private void SetClosestAvailableDroneStation(List<MachineDroneStation> allDroneStations)
        {
            if (allDroneStations.Count == 1 && !allDroneStations[0].GetDroneStationInventory().IsFull())
            {
                _associatedDroneStation = allDroneStations[0];
                return;
            }
            
            var minDist = float.MaxValue;
            foreach (var droneStation in allDroneStations)
            {
                if (!droneStation.GetDroneStationInventory().IsFull()) //Take one with place
                {
                    var dist = math.distancesq(droneStation.gameObject.transform.position, _droneRoot.transform.position);
                    if (dist < minDist)
                    {
                        minDist = dist;
                        _associatedDroneStation = droneStation;
                    }
                }
            }

            if (_associatedDroneStation == null && allDroneStations.Count > 0) //Assign a random one
            {
                _associatedDroneStation = allDroneStations[UnityEngine.Random.Range(0,allDroneStations.Count)];
            }
        }
    }
}
