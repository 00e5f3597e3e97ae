/*
 * Holds drones as items in a station inventory and releases them when logistics has work. Once
 * SetDroneStationInventory is called, the station registers with LogisticManager and polls every
 * quarter second. The manager sets the flag through LogisticsHasNonAttributedTasks, and while the
 * flag is true, each poll lets out at most one drone. Drones are recognised by matching the groups
 * listed in droneGroupsData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
   /// <summary>
   /// Class representing a drone station that can be inside a machine
   /// </summary>
   public class MachineDroneStation : MonoBehaviour
   {
      public List<GroupData> droneGroupsData;

      public AudioSource soundOnEnter;
      public AudioSource soundOnRelease;

      private Inventory _inventory;
      
      private List<Group> _dronesGroups = new List<Group>();
      
      //Store the state of the logistics so we can skip the periodic check if no logistics to be done
      private bool _logisticsNeedDrones;

      public void SetDroneStationInventory(Inventory inventory)
      {
         // Disabling the component leaves the coroutine started below running, because coroutines
         // continue on disabled MonoBehaviours. Calling this method again appends the groups a
         // second time and starts a second loop.
         enabled = false;
         _inventory = inventory;
         foreach (var droneGroup in droneGroupsData)
         {
            _dronesGroups.Add(GroupsHandler.GetGroupViaId(droneGroup.id));
         }
         
         Managers.GetManager<LogisticManager>().AddDroneStation(this);
         StartCoroutine(ReleaseDroneIfNeeded(0.25f));
      }

      /// <summary>
      /// Loops until the component's object is destroyed or deactivated.
      /// </summary>
      IEnumerator ReleaseDroneIfNeeded(float timeRepeat)
      {
         var wait = new WaitForSeconds(timeRepeat);
         while (true)
         {
            if (_logisticsNeedDrones)
            {
               TryToReleaseOneDrone();
            }
            yield return wait;
         }
      }

      public void OnDroneEnter()
      {
         soundOnEnter.Play();
      }

      public Inventory GetDroneStationInventory()
      {
         return _inventory;
      }

      public void LogisticsHasNonAttributedTasks(bool hasNonAttributedTasks)
      {
         _logisticsNeedDrones = hasNonAttributedTasks;
      }
      
      /// <summary>
      /// Takes the first inventory item whose group is a drone group, removes it, places it two
      /// units above the station and spawns it. Returns null when no drone is stored.
      /// </summary>
      public GameObject TryToReleaseOneDrone()
      {
         foreach (var worldObject in _inventory.GetInsideWorldObjects())
         {
            foreach (var group in _dronesGroups)
            {
               if (worldObject.GetGroup() == group)
               {
                  soundOnRelease.Play();
                  InventoriesHandler.Instance.RemoveItemFromInventory(worldObject, _inventory);
                  worldObject.SetPositionAndRotation(gameObject.transform.position + Vector3.up * 2, Quaternion.identity);
                  return WorldObjectsHandler.Instance.InstantiateWorldObject(worldObject);
               }
            }
         }

         return null;
      }

      /// <summary>
      /// An item counts once for each matching entry, so duplicate groups in droneGroupsData count
      /// it more than once.
      /// </summary>
      public int GetNumberOfDronesInStation()
      {
         var count = 0;
         foreach (var worldObject in _inventory.GetInsideWorldObjects())
         {
            foreach (var group in _dronesGroups)
            {
               if (worldObject.GetGroup() == group)
               {
                  count++;
               }
            }
         }

         return count;
      }

      private void OnDestroy()
      {
         //In case the station get destroy before the editor updated
         if (Managers.GetManager<LogisticManager>() != null)
         {
            Managers.GetManager<LogisticManager>().RemoveDroneStation(this);
         }
      }
   }
}
