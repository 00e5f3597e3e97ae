/*
 * Holds one delivery: the object to move, its source and destination inventories with their world
 * objects, whether it is a loose spawned object, and its state. Constructing a task reserves one
 * slot in the destination's waitingDemandSlots, and setting Done releases that slot, never letting
 * the count go below zero.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class LogisticTask
    {
        private WorldObject worldObjectToMove;
        private WorldObject supplyInventoryWorldObject;
        private WorldObject demandInventoryWorldObject;
        private Inventory supplyInventory;
        private Inventory demandInventory;
        private LogisticData.TaskState taskState;
        private bool isSpawnedObject;
        
        
        /// <summary>
        /// Starts as NotAttributed. For spawned objects both supply arguments are null, and the
        /// demand inventory must not be null because the reservation is taken from it.
        /// </summary>
        public LogisticTask(WorldObject _worldObjectToMove, Inventory _supplyInventory, Inventory _demandInventory,
            WorldObject _supplyInventoryWorldObject, WorldObject _demandInventoryWorldObject, bool _isSpawnedObject =false)
        {
            supplyInventory = _supplyInventory;
            demandInventory = _demandInventory;
            worldObjectToMove = _worldObjectToMove;
            supplyInventoryWorldObject = _supplyInventoryWorldObject;
            demandInventoryWorldObject = _demandInventoryWorldObject;
            taskState = LogisticData.TaskState.NotAttributed;
            demandInventory.GetLogisticEntity().waitingDemandSlots += 1;
            isSpawnedObject = _isSpawnedObject;
        }

        public Inventory GetSupplyInventory()
        {
            return supplyInventory;
        }
        
        public Inventory GetDemandInventory()
        {
            return demandInventory;
        }
        
        public WorldObject GetSupplyInventoryWorldObject()
        {
            return supplyInventoryWorldObject;
        }
        
        public WorldObject GetDemandInventoryWorldObject()
        {
            return demandInventoryWorldObject;
        }
        
        public WorldObject GetWorldObjectToMove()
        {
            return worldObjectToMove;
        }
        
        public LogisticData.TaskState GetTaskState()
        {
            return taskState;
        }
        
        public bool GetIsSpawnedObject()
        {
            return isSpawnedObject;
        }
        
        /// <summary>
        /// Every call with Done decrements the reservation, and the clamp keeps it at zero or
        /// above: with 1 waiting, two Done calls give 0 and then -1, which is reset to 0.
        /// </summary>
        public void SetTaskState(LogisticData.TaskState _taskState)
        {
            taskState = _taskState;
            if (taskState == LogisticData.TaskState.Done)
            {
                demandInventory.GetLogisticEntity().waitingDemandSlots -= 1;
            }

            if (demandInventory.GetLogisticEntity().waitingDemandSlots < 0)
            {
                demandInventory.GetLogisticEntity().waitingDemandSlots = 0;
            }
            
        }
    }
    
}
