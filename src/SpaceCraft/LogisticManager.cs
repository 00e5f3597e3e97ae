/*
 * Coordinates drone deliveries between inventories on the server. It keeps the demand and supply
 * inventory lists, a dictionary of logistic tasks keyed by the id of the world object to move, the
 * drone fleet and the drone stations. InitLogistics starts a one-second loop that fills the
 * inventory lists once. On each tick it then recomputes whether logistics is enabled, and while it
 * is, runs SetLogisticTasks, which creates tasks, prunes finished ones, gives unassigned tasks to
 * idle fleet drones and releases docked drones from the nearest stations. Update advances fleet
 * drones each frame on the server when there is enough energy, and clients query counts through
 * ServerRpc/ClientRpc pairs that each hold one pending callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

namespace SpaceCraft
{
    public class LogisticManager : NetworkBehaviour
    {
        /// <summary>
        /// Logistics is switched on while an object of this group is constructed.
        /// </summary>
        public GroupData droneStationGroup;
        private List<Drone> _droneFleet = new List<Drone>();
        private List<Inventory> _supplyInventories = new List<Inventory>();
        private List<Inventory> _demandInventories = new List<Inventory>();
        private List<MachineDroneStation> _allDroneStations = new List<MachineDroneStation>();
        /// <summary>
        /// Keyed by the moved object's id, so an object can be in at most one task at a time; the
        /// two Create methods refuse a second task for the same id.
        /// </summary>
        private Dictionary<int, LogisticTask> _allLogisticTasks = new Dictionary<int, LogisticTask>();
        /// <summary>
        /// Only the server may write this flag, and every peer reads the replicated value.
        /// </summary>
        private NetworkVariable<bool> _hasLogisticsEnabled = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        private RequireEnergyHandler _requireEnergyHandler;
        private bool _isMapActivated;
        /// <summary>
        /// Passed by reference to HasNewConstructed on every tick, so the enabled flag is only
        /// recomputed when that call reports new construction.
        /// </summary>
        private float _constructedIndex;
        /// <summary>
        /// Set for the whole of a SetLogisticTasks pass, which spans several frames, so the
        /// repeating loop never starts a second pass on top of a running one.
        /// </summary>
        private bool _updatingLogisticTasks = false;
        /// <summary>
        /// Only one request of each kind can be pending; a new request made while this is non-null
        /// is ignored.
        /// </summary>
        private Action<Group.GroupCountData[], Group.GroupCountData[]> _retrieveGroupsCountCallback = null;
        private Action<int, int, int> _retrieveDronesCountCallback = null;
        public override void OnNetworkSpawn()
        {
            Debug.Log("LogisticManager: Network Spawn!");
        }
        
        /// <summary>
        /// Must be called for any task to be created, because the repeating loop is only started
        /// here; it ticks once per second.
        /// </summary>
        public void InitLogistics() 
        {
            _requireEnergyHandler = Managers.GetManager<RequireEnergyHandler>();
            StartCoroutine(SetTasksCoroutine(1));
        }

        void Update()
        {
            // Drones only move on the server, while logistics is enabled and the energy handler
            // exists and reports enough energy.
            if (!IsServer
                || !_hasLogisticsEnabled.Value
                || _requireEnergyHandler == null
                || !_requireEnergyHandler.HasEnoughEnergy())
            {
                return;
            }
            foreach (Drone drone in _droneFleet)
            {
                drone.UpdateState(_allDroneStations);
            }
        }

        /// <summary>
        /// Never ends; each iteration waits the same reused WaitForSeconds.
        /// </summary>
        IEnumerator SetTasksCoroutine(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat); 
            bool inventoriesInited = false;
            while (true)
            {
                // The lists are filled only once, on the first tick where the handler exists, and
                // later changes arrive through SetInventoryStatusInLogistics and
                // RemoveInventoryFromLogistics. An inventory with both kinds of groups lands in
                // both lists.
                if (!inventoriesInited && InventoriesHandler.Instance != null)
                {
                    foreach (KeyValuePair<int, Inventory> inventory in InventoriesHandler.Instance.GetAllInventories())
                    {
                        if (inventory.Value.GetLogisticEntity().HasDemandGroups())
                        {
                            _demandInventories.Add(inventory.Value);
                        }
                        if (inventory.Value.GetLogisticEntity().HasSupplyGroups())
                        {
                            _supplyInventories.Add(inventory.Value);    
                        }
                    }
                    // Highest priority first, so later passes serve important demands before
                    // others.
                    _demandInventories.Sort(CompareInventoryPriority);
                    inventoriesInited = true;   
                }
                // No new pass starts while the previous one is still yielding across frames.
                if (!_updatingLogisticTasks  && inventoriesInited && WorldObjectsHandler.Instance != null)
                {
                    SetGlobalLogisticsEnabled();
                    if (_hasLogisticsEnabled.Value)
                    {
                        StartCoroutine(SetLogisticTasks());
                    }
                }
                yield return wait;
            }
        }

        /// <summary>
        /// The flag is only reassigned when new construction is reported, so it keeps its old value
        /// between such events.
        /// </summary>
        private void SetGlobalLogisticsEnabled()
        {
            if (WorldObjectsHandler.Instance.HasNewConstructed(ref _constructedIndex))
            {
                _hasLogisticsEnabled.Value =
                    WorldObjectsHandler.Instance.HasConstructedGroup(droneStationGroup);
            }
        }

        public bool GetGlobalLogisticsEnabled()
        {
            return _hasLogisticsEnabled.Value;
        }

        /// <summary>
        /// On the server, a drone that already holds a task keeps it, a drone carrying something
        /// gets a delivery for that item, and an empty drone gets the first unattributed task. Map
        /// marker visibility is applied on every peer.
        /// </summary>
        public void AddDroneToFleet(Drone drone)
        {
            _droneFleet.Add(drone);
            if (IsServer)
            {
                if (drone.GetLogisticTask() != null)
                {
                    return;
                }
                
                if (drone.GetDroneInventory().GetInsideWorldObjects().Count > 0)
                {
                    FindDemandForDroneOrDestroyContent(drone);
                }
                else
                {
                    // May be null when no task is waiting; the next SetLogisticTasks pass will
                    // give this drone a task once one exists.
                    drone.SetLogisticTask(GetANonAttributedTask());
                }
            }
            drone.SetMapMarkerVisibility(_isMapActivated);
        }

        public void RemoveDroneFromFleet(Drone drone)
        {
            _droneFleet.Remove(drone);
        }

        /// <summary>
        /// Only the first carried object is considered. Demand inventories are walked in priority
        /// order, and the first non-full one whose demand groups contain the object's group by
        /// reference gets a task that starts directly in ToDemand. If no task can be created,
        /// including when the object's id already has a task, the object is destroyed.
        /// </summary>
        private void FindDemandForDroneOrDestroyContent(Drone drone)
        {
            WorldObject containedWorldObject = drone.GetDroneInventory().GetInsideWorldObjects()[0];
            drone.SetLogisticTask(null);
            foreach (Inventory demandInventory in _demandInventories)
            {
                if (demandInventory.IsFull())
                {
                    continue;
                }
                foreach (Group demandGroup in demandInventory.GetLogisticEntity().GetDemandGroups())
                {
                    if (ReferenceEquals(demandGroup, containedWorldObject.GetGroup()))
                    {
                        LogisticTask logisticTask = CreateNewTaskForWorldObject(drone.GetDroneInventory(), demandInventory, containedWorldObject);
                        if (logisticTask != null)
                        {
                            logisticTask.SetTaskState(LogisticData.TaskState.ToDemand);
                            drone.SetLogisticTask(logisticTask);
                            return;
                        }
                    }
                }
            }

            if (drone.GetLogisticTask() == null)
            {
                WorldObjectsHandler.Instance.DestroyWorldObject(containedWorldObject, false);
            }
        }

        /// <summary>
        /// Compares y to x so the sort is descending; priorities 1, 3, 2 sort to 3, 2, 1.
        /// </summary>
        private static int CompareInventoryPriority(Inventory x, Inventory y) => 
            y.GetLogisticEntity().GetPriority().CompareTo(x.GetLogisticEntity().GetPriority());
        
        
        /// <summary>
        /// Keeps the list in descending priority by inserting before the first entry whose priority
        /// is lower or equal. Inserting priority 3 into 5, 3, 1 gives 5, 3 (new), 3, 1; an empty
        /// list or a lowest priority appends.
        /// </summary>
        private void AddNewDemandInventory(Inventory inventory)
        {
            for (int i = 0; i < _demandInventories.Count; i++)
            {
                if (inventory.GetLogisticEntity().GetPriority() >= _demandInventories[i].GetLogisticEntity().GetPriority())
                {
                    _demandInventories.Insert(i, inventory);
                    return;
                }
            }
            _demandInventories.Add(inventory);
        }

        /// <summary>
        /// Buffers reused by every pass so that no new lists are allocated each second.
        /// </summary>
        private List<int> _keysToDestroyBuffer = new List<int>();
        private List<LogisticStationDistanceToTask> _stationsDistancesBuffer = new List<LogisticStationDistanceToTask>();

        /// <summary>
        /// Runs in four phases: create tasks, prune finished ones, assign tasks to fleet drones,
        /// and release docked drones. A single counter shared by all phases yields one frame after
        /// every 50 loop steps, so with 120 demand inventories the first phase yields twice and
        /// carries 20 steps into the next phase.
        /// </summary>
        private IEnumerator SetLogisticTasks()
        {
            _updatingLogisticTasks = true;
            // Captured once at the start, so objects spawned during the pass are seen on the next
            // pass.
            List<WorldObject> allPickableWorldObject = WorldObjectsHandler.Instance.GetPickablesByDronesWorldObjects();
            int loopFrameLimit = 50;
            int loopFrameCount = 0;
            // Supply tasks
            for (int index = 0; index < _demandInventories.Count; index++)
            {
                Inventory demandInventory = _demandInventories[index];
                if (demandInventory.IsFull())
                {
                    continue;
                }

                foreach (Group demandGroup in demandInventory.GetLogisticEntity().GetDemandGroups())
                {
                    foreach (Inventory supplyInventory in _supplyInventories)
                    {
                        // An inventory never supplies itself, and it is only used if it supplies
                        // the demanded group.
                        if(ReferenceEquals(supplyInventory,demandInventory) || 
                           !supplyInventory.GetLogisticEntity().GetSupplyGroups().Contains(demandGroup))
                        {
                            continue;
                        }
                        
                        foreach (WorldObject worldObject in supplyInventory.GetInsideWorldObjects())
                        {
                            // Capacity counts items inside plus slots already reserved by tasks.
                            // Each new task increments waitingDemandSlots in its constructor, so
                            // with size 4, 2 items and 1 reservation one task is created, then 2 +
                            // 2 is not below 4 and creation stops. An object that already has a
                            // task reserves nothing more.
                            if (ReferenceEquals(worldObject.GetGroup(), demandGroup) &&
                                demandInventory.GetInsideWorldObjects().Count + demandInventory.GetLogisticEntity().waitingDemandSlots<demandInventory.GetSize())
                            {
                                CreateNewTaskForWorldObject(supplyInventory, demandInventory, worldObject);
                            }
                        }
                    }
                    
                    // Spawnable supply Task
                    foreach (WorldObject _worldObject in allPickableWorldObject)
                    {
                        // A loose object qualifies only if it has a game object, is not at the
                        // world origin, and has a grabbable component that currently allows
                        // grabbing.
                        if (ReferenceEquals(_worldObject.GetGroup(), demandGroup) &&
                            _worldObject.GetGameObject() != null &&
                            _worldObject.GetPosition() != Vector3.zero &&
                            _worldObject.GetGameObject().GetComponentInChildren<ActionGrabable>() != null &&
                            _worldObject.GetGameObject().GetComponentInChildren<ActionGrabable>().GetCanGrab() &&
                            demandInventory.GetInsideWorldObjects().Count + demandInventory.GetLogisticEntity().waitingDemandSlots<demandInventory.GetSize())
                        {
                            // Shares the same capacity check as inventory supplies, so loose
                            // objects and stored ones compete for the same free slots.
                            CreateNewTaskForWorldObjectForSpawnedObject(demandInventory, _worldObject);
                        }
                    }
                }

                // Frame manager
                loopFrameCount++;
                // Yields a frame after every 50 demand inventories to spread the work over frames.
                if (loopFrameCount == loopFrameLimit)
                {
                    yield return null;
                    loopFrameCount = 0;
                }
            }
            
            // Task to Remove
            _keysToDestroyBuffer.Clear();
            // Tasks whose destination is full are marked Done, which releases their slot
            // reservation. Keys are only collected here and removed afterwards, so the dictionary
            // is not changed while it is being walked by index.
            for (int index = 0; index < _allLogisticTasks.Count; index++)
            {
                KeyValuePair<int, LogisticTask> indexedValue = _allLogisticTasks.ElementAt(index);
                if (indexedValue.Value.GetDemandInventory().IsFull())
                {
                    indexedValue.Value.SetTaskState(LogisticData.TaskState.Done);
                    _keysToDestroyBuffer.Add(indexedValue.Key);
                }
                else if (indexedValue.Value.GetTaskState() == LogisticData.TaskState.Done)
                {
                    _keysToDestroyBuffer.Add(indexedValue.Key);
                }
                loopFrameCount++;
                if (loopFrameCount == loopFrameLimit)
                {
                    yield return null;
                    loopFrameCount = 0;
                }
            }

            // Done tasks, whether set here or earlier by the inventory methods, leave the
            // dictionary at this point.
            foreach (int keyToDestroy in _keysToDestroyBuffer)
            {
                _allLogisticTasks.Remove(keyToDestroy);
            }
            
            // Set Tasks for Drones
            for (int index = 0; index < _droneFleet.Count; index++)
            {
                Drone drone = _droneFleet[index];
                // Stops the phase as soon as no task is NotAttributed; drones that already hold a
                // task keep it.
                LogisticTask logisticTask = GetANonAttributedTask();
                if (logisticTask == null)
                {
                    break;
                }
                if(drone.GetLogisticTask() == null){
                    drone.SetLogisticTask(logisticTask);
                }
                loopFrameCount++;
                if (loopFrameCount == loopFrameLimit)
                {
                    yield return null;
                    loopFrameCount = 0;
                }
            }
            
            // Send Drone Stations Drones
            if (GetANonAttributedTask() != null)
            {
                // Runs only when at least one task is waiting. Each waiting task is offered to
                // docked drones, starting with the station nearest the object's source.
                for (int index = 0; index < _allLogisticTasks.Count; index++)
                {
                    KeyValuePair<int, LogisticTask> indexedValue = _allLogisticTasks.ElementAt(index);
                    if(indexedValue.Value.GetTaskState() == LogisticData.TaskState.NotAttributed) {
                        LogisticTask currentLogisticTask = indexedValue.Value;
                        // A stored-object task needs its supply inventory's world object for a
                        // source position; without one it is skipped.
                        if(!currentLogisticTask.GetIsSpawnedObject() && currentLogisticTask.GetSupplyInventoryWorldObject() == null) {
                            continue;
                        }

                        _stationsDistancesBuffer.Clear();
                        
                        foreach (MachineDroneStation droneStation in _allDroneStations)
                        {
                            // Loose objects are fetched from their own position, stored ones from
                            // their supply inventory's position.
                            Vector3 supplyPosition = currentLogisticTask.GetIsSpawnedObject() ?
                                currentLogisticTask.GetWorldObjectToMove().GetPosition() :
                                currentLogisticTask.GetSupplyInventoryWorldObject().GetPosition();
                            // Rounded to whole units, so stations within half a unit of the same
                            // distance compare equal and keep no guaranteed order.
                            int distance = Mathf.RoundToInt(
                                Vector3.Distance(droneStation.gameObject.transform.position, supplyPosition));
                            _stationsDistancesBuffer.Add(new LogisticStationDistanceToTask(droneStation, distance));
                        }

                        // Ascending, nearest station first, through
                        // LogisticStationDistanceToTask.CompareTo.
                        _stationsDistancesBuffer.Sort();

                        foreach (LogisticStationDistanceToTask logisticStationDistance in _stationsDistancesBuffer)
                        {
                            // The first station that releases a drone carrying a Drone component
                            // gets the task. If none does, the task stays NotAttributed and is
                            // tried again on the next pass.
                            GameObject dockedDrone = logisticStationDistance.GetMachineDroneStation().TryToReleaseOneDrone();
                            if (dockedDrone != null && dockedDrone.GetComponent<Drone>())
                            {
                                dockedDrone.GetComponent<Drone>().SetLogisticTask(currentLogisticTask);
                                break;
                            }
                        }
                    }

                    loopFrameCount++;
                    if (loopFrameCount == loopFrameLimit)
                    {
                        yield return null;
                        loopFrameCount = 0;
                    }
                }
            }

            // Lets the repeating loop start the next pass.
            _updatingLogisticTasks = false;
        }

        /// <summary>
        /// Returns the first waiting task in dictionary enumeration order, or null when none is
        /// waiting.
        /// </summary>
        public LogisticTask GetANonAttributedTask()
        {
            foreach (KeyValuePair<int, LogisticTask> logisticTask in _allLogisticTasks)
            {
                if (logisticTask.Value.GetTaskState() == LogisticData.TaskState.NotAttributed)
                {
                    return logisticTask.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Re-files an inventory after its logistic settings change. It is removed from the demand
        /// list and reinserted, so its position follows its current priority, and it is added to or
        /// removed from the supply list. Tasks whose group it no longer demands or supplies are
        /// marked Done and dropped on the next pass.
        /// </summary>
        public void SetInventoryStatusInLogistics(Inventory inventory)
        {
            _demandInventories.Remove(inventory);
            if (inventory.GetLogisticEntity().HasDemandGroups())
            {
                AddNewDemandInventory(inventory);
            }
            if(inventory.GetLogisticEntity().HasSupplyGroups() && !_supplyInventories.Contains(inventory))
            {
                _supplyInventories.Add(inventory);
            } 
            else if(!inventory.GetLogisticEntity().HasSupplyGroups())
            {
                _supplyInventories.Remove(inventory);
            }

            foreach (var logisticTask in _allLogisticTasks)
            {
                LogisticTask task = logisticTask.Value;
                if (ReferenceEquals(task.GetDemandInventory(), inventory))
                {
                    // When the inventory is the task's destination, only its demand groups are
                    // checked, because the supply branch is an else-if.
                    if (!inventory.GetLogisticEntity().GetDemandGroups().Contains(task.GetWorldObjectToMove().GetGroup()))
                    {
                        task.SetTaskState(LogisticData.TaskState.Done);
                    }
                }
                else if (ReferenceEquals(task.GetSupplyInventory(), inventory))
                {
                    if (!inventory.GetLogisticEntity().GetSupplyGroups().Contains(task.GetWorldObjectToMove().GetGroup()))
                    {
                        task.SetTaskState(LogisticData.TaskState.Done);
                    }
                }
            }
        }
        
        /// <summary>
        /// Tasks delivering to this inventory are ended. Tasks taking from it end only while still
        /// in ToSupply, so tasks past that state keep running.
        /// </summary>
        public void RemoveInventoryFromLogistics(Inventory inventory)
        {
            _demandInventories.Remove(inventory);
            _supplyInventories.Remove(inventory);
            foreach (var logisticTask in _allLogisticTasks)
            {
                if (ReferenceEquals(logisticTask.Value.GetDemandInventory(), inventory))
                {
                    logisticTask.Value.SetTaskState(LogisticData.TaskState.Done);
                }
                else if (ReferenceEquals(logisticTask.Value.GetSupplyInventory(), inventory) &&
                         logisticTask.Value.GetTaskState() == LogisticData.TaskState.ToSupply)
                {
                    logisticTask.Value.SetTaskState(LogisticData.TaskState.Done);
                }
            }
        }

        /// <summary>
        /// Returns null without reserving a slot when the object's id already has a task or when
        /// either inventory has no world object. On success, the new task's constructor reserves
        /// one slot in the demand inventory.
        /// </summary>
        private LogisticTask CreateNewTaskForWorldObject(Inventory supplyInventory, Inventory demandInventory, WorldObject worldObject)
        {
            if (!_allLogisticTasks.ContainsKey(worldObject.GetId()))
            {
                WorldObject supplyInventoryWorldObject = WorldObjectsHandler.Instance.GetWorldObjectForInventory(supplyInventory);
                WorldObject demandInventoryWorldObject = WorldObjectsHandler.Instance.GetWorldObjectForInventory(demandInventory);
                if (demandInventoryWorldObject == null || supplyInventoryWorldObject == null)
                {
                    return null;
                }
                LogisticTask newTask = new LogisticTask(worldObject, supplyInventory, demandInventory, supplyInventoryWorldObject, demandInventoryWorldObject);
                _allLogisticTasks[worldObject.GetId()] = newTask;
                return newTask;
            }
            return null;
        }

        /// <summary>
        /// Variant for loose objects: there is no supply inventory, so both supply arguments are
        /// null and the task is flagged as spawned.
        /// </summary>
        private LogisticTask CreateNewTaskForWorldObjectForSpawnedObject(Inventory demandInventory, WorldObject worldObject)
        {
            if (!_allLogisticTasks.ContainsKey(worldObject.GetId()))
            {
                WorldObject demandInventoryWorldObject = WorldObjectsHandler.Instance.GetWorldObjectForInventory(demandInventory);
                if (demandInventoryWorldObject == null)
                {
                    return null;
                }
                LogisticTask newTask = new LogisticTask(worldObject, null, demandInventory, null, demandInventoryWorldObject, true);
                _allLogisticTasks[worldObject.GetId()] = newTask;
                return newTask;
            }
            return null;
        }

        /// <summary>
        /// True only when the object has a task that has left NotAttributed, which includes Done
        /// tasks that have not been pruned yet.
        /// </summary>
        public bool WorldObjectIsInTasks(WorldObject worldObject)
        {
            if (_allLogisticTasks.TryGetValue(worldObject.GetId(), out LogisticTask task))
            {
                return !task.GetTaskState().Equals(LogisticData.TaskState.NotAttributed);
            }
            return false;
        }

        public void AddDroneStation(MachineDroneStation machineDroneStation)
        {
            if (!_allDroneStations.Contains(machineDroneStation))
            {
                _allDroneStations.Add(machineDroneStation);
            }
        }

        public void RemoveDroneStation(MachineDroneStation machineDroneStation)
        {
            _allDroneStations.Remove(machineDroneStation);
        }

        /// <summary>
        /// Remembered so that drones added later start with the same visibility.
        /// </summary>
        public void SetDronesMapVisibility(bool show)
        {
            _isMapActivated = show;
            foreach (Drone drone in _droneFleet)
            {
                drone.SetMapMarkerVisibility(_isMapActivated);
            }
        }

        /// <summary>
        /// Returns the manager's own dictionary, so changes a caller makes affect the task state
        /// seen here.
        /// </summary>
        public Dictionary<int, LogisticTask> GetAllCurrentTasks()
        {
            return _allLogisticTasks;
        }

        /// <summary>
        /// Counts drones docked in every registered station plus every drone in the fleet.
        /// </summary>
        public int GetDronesInLogistics()
        {
            int total = 0;
            
            foreach (MachineDroneStation droneStation in _allDroneStations)
            {
                total += droneStation.GetNumberOfDronesInStation();
            }

            total += _droneFleet.Count;
            return total;
        }

        /// <summary>
        /// A request made while another is pending is dropped, and its callback is never invoked.
        /// </summary>
        public void RetrieveSupplyAndDemandGroups(Action<Group.GroupCountData[], Group.GroupCountData[]> callback)
        {
            if (_retrieveGroupsCountCallback == null)
            {
                _retrieveGroupsCountCallback = callback;
                RetrieveSupplyAndDemandGroupsServerRpc();
            }
        }
        
        [ServerRpc(RequireOwnership = false)]
        void RetrieveSupplyAndDemandGroupsServerRpc(ServerRpcParams serverRpcParams = default)
        {
            // Counts, for each group, how many inventories list it. The found entry is removed and
            // re-added with its incremented count, so the set holds the updated value.
            HashSet<Group.GroupCountData> RetrieveGroups(List<Inventory> inventories, bool demand)
            {
                HashSet<Group.GroupCountData> groups = new HashSet<Group.GroupCountData>();
                foreach (Inventory inventory in inventories)
                {
                    foreach(Group group in demand ? inventory.GetLogisticEntity().GetDemandGroups() : inventory.GetLogisticEntity().GetSupplyGroups())
                    {
                        if (groups.TryGetValue((Group.GroupCountData)group.stableHashCode, out Group.GroupCountData groupData))
                        {
                            groupData.count++;
                            groups.Remove((Group.GroupCountData)group.stableHashCode);
                            groups.Add(groupData);
                        }
                        else
                        {
                            groups.Add((Group.GroupCountData)group.stableHashCode);
                        }
                    }
                }
                
                return groups;
            }
            
            // The reply is sent only to the client that asked.
            RetrieveSupplyAndDemandGroupsClientRpc(RetrieveGroups(_demandInventories, true).ToArray(),
                RetrieveGroups(_supplyInventories, false).ToArray(),
                NetworkUtils.GetSenderClientParams(serverRpcParams));
        }
        
        [ClientRpc]
        void RetrieveSupplyAndDemandGroupsClientRpc(Group.GroupCountData[] demand, Group.GroupCountData[] supply, ClientRpcParams clientRpcParams = default)
        {
            // Cleared after the callback runs so that a new request can be made.
            _retrieveGroupsCountCallback?.Invoke(demand, supply);
            _retrieveGroupsCountCallback = null;
        }
        
        public void RetrieveDronesCount(Action<int, int, int> callback)
        {
            if (_retrieveDronesCountCallback == null)
            {
                _retrieveDronesCountCallback = callback;
                RetrieveDronesCountServerRpc();
            }
        }
        
        [ServerRpc(RequireOwnership = false)]
        void RetrieveDronesCountServerRpc(ServerRpcParams serverRpcParams = default)
        {
            // Counts tasks that are in ToSupply or in ToDemand; tasks in other states are not
            // counted.
            Dictionary<int, LogisticTask> dict = GetAllCurrentTasks();
                    
            int nbSupply = 0;
            int nbDemand = 0;
            foreach (var logisticTask in dict)
            {
                if ((logisticTask.Value.GetTaskState() == LogisticData.TaskState.ToSupply))
                {
                    nbSupply++;
                }
                else if (logisticTask.Value.GetTaskState() == LogisticData.TaskState.ToDemand)
                {
                    nbDemand++;
                }
            }
            
            // Argument order is total, demand, supply, matching the callback's parameters.
            RetrieveDronesCountClientRpc(GetDronesInLogistics(), nbDemand, nbSupply,
                NetworkUtils.GetSenderClientParams(serverRpcParams));
        }
        
        [ClientRpc]
        void RetrieveDronesCountClientRpc(int total, int demand, int supply, ClientRpcParams clientRpcParams = default)
        {
            _retrieveDronesCountCallback?.Invoke(total, demand, supply);
            _retrieveDronesCountCallback = null;
        }
    }

    /// <summary>
    /// Pairs a station with its rounded distance to a task's source so that the stations can be
    /// sorted nearest first.
    /// </summary>
    public struct LogisticStationDistanceToTask:IComparable<LogisticStationDistanceToTask> 
    {
        private MachineDroneStation _machineDroneStation;
        private float _distanceToSupply;

        public LogisticStationDistanceToTask
            (MachineDroneStation machineDroneStation,float distanceToSupply)
        {
            _machineDroneStation = machineDroneStation;
            _distanceToSupply = distanceToSupply;
        }

        public float GetDistance()
        {
            return _distanceToSupply;
        }
        
        public MachineDroneStation GetMachineDroneStation()
        {
            return _machineDroneStation;
        }
        /// <summary>
        /// Ascending by distance: comparing 3 with 7 returns -1, so 3 sorts first, and equal
        /// distances return 0.
        /// </summary>
        public int CompareTo(LogisticStationDistanceToTask obj)
        {
            float distanceOther = obj.GetDistance();
            if (distanceOther > _distanceToSupply)
            {
                return -1;
            }
            if (distanceOther < _distanceToSupply)
            {
                return 1;
            }
            return 0;
        }
    }
}
