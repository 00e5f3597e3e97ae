/*
 * Declares the task states drones step through and the logistics settings of one inventory: which
 * groups it asks for, which it offers, and its priority. SanitizeGroups keeps the demand and
 * supply sets disjoint, and the set just changed wins over the other. SetDirty reports changes to
 * listeners and, on the server, to LogisticManager. Serialize and Deserialize turn the settings
 * into stable group hashes and back.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Class containing all common types for logistic features
    /// </summary>
    public class LogisticData
    {
        /// <summary>
        /// Drone.UpdateState moves a task through these in order: ToSupply, Loading, ToDemand,
        /// Unloading, Done; NotAttributed means no drone has taken it yet.
        /// </summary>
        public enum TaskState
        {
            NotAttributed,
            ToSupply,
            ToDemand,
            Loading,
            Unloading,
            Done
        }
    }

    /// <summary>
    /// Class representing a network or an inventory for the logistic handler (serialized version)
    /// This is called LogisticEntity because it is used in both inventories and networks
    /// The method Serialize and Deserialize are for inventories (the selialized inventories store the informations to reload as a save)
    /// </summary>
    public class LogisticEntity
    {
        #region Properties

        public int waitingDemandSlots { get; set; } = 0;
        public event Action OnChanged;

        private HashSet<Group> _demandGroups = new HashSet<Group>();
        private HashSet<Group> _supplyGroups = new HashSet<Group>();

        private int _priority;
        #endregion
        #region Public Methods

        /// <summary>
        /// Returns the stored set itself, so changes made through it bypass SanitizeGroups.
        /// </summary>
        public HashSet<Group> GetDemandGroups()
        {
            return _demandGroups;
        }

        /// <summary>
        /// A null argument becomes an empty set; groups in the new demand set are then removed from
        /// supply.
        /// </summary>
        public void SetDemandGroups(HashSet<Group> demandGroups)
        {
            _demandGroups = demandGroups ?? new HashSet<Group>();
            SanitizeGroups(_demandGroups,_supplyGroups);
        }

        /// <summary>
        /// Example: with supply {A, B}, AddDemandGroup(B) leaves demand {B} and supply {A}.
        /// </summary>
        public void AddDemandGroup(Group group)
        {
            _demandGroups ??= new HashSet<Group>();
            if (!_demandGroups.Contains(group))
            {
                _demandGroups.Add(group);
            }

            SanitizeGroups(_demandGroups, _supplyGroups);
        }

        public bool HasDemandGroups()
        {
            return _demandGroups != null && _demandGroups.Count > 0;
        }
        
        public HashSet<Group> GetSupplyGroups()
        {
            return _supplyGroups;
        }

        public void SetSupplyGroups(HashSet<Group> supplyGroups)
        {
            _supplyGroups = supplyGroups ?? new HashSet<Group>();
            SanitizeGroups(_supplyGroups, _demandGroups);
        }

        public void AddSupplyGroup(Group group)
        {
            _supplyGroups ??= new HashSet<Group>();
            if (!_supplyGroups.Contains(group))
            {
                _supplyGroups.Add(group);
            }

            SanitizeGroups(_supplyGroups, _demandGroups);
        }
        
        public bool HasSupplyGroups()
        {
            return _supplyGroups != null && _supplyGroups.Count > 0;
        }

        public void ClearDemandGroups()
        {
            _demandGroups.Clear();
        }

        public void ClearSupplyGroups()
        {
            _supplyGroups.Clear();
        }

        public bool HasDemandOrSupplyGroups()
        {
            return HasSupplyGroups() || HasDemandGroups();
        }

        /// <summary>
        /// Removes from the second set every group found in the first, and does nothing if either
        /// set is null.
        /// </summary>
        private void SanitizeGroups(HashSet<Group> groupsToPrioritize, HashSet<Group> groupsToRemoveFrom)
        {
            if (groupsToPrioritize == null || groupsToRemoveFrom == null)
            {
                return;
            }
            
            foreach (var gp in groupsToPrioritize)
            {
                if (groupsToRemoveFrom.Contains(gp))
                {
                    groupsToRemoveFrom.Remove(gp);
                }
            }
        }

        public int GetPriority()
        {
            return _priority;
        }
        
        public void SetPriority(int newPriority)
        {
            _priority = newPriority;
        }

        /// <summary>
        /// Handles update of logistics on server side when the inventory changed its values
        /// </summary>
        /// <param name="inventory"></param>
        public void SetDirty(Inventory inventory)
        {
            OnChanged?.Invoke();
            // OnChanged fires on every peer; only the server recomputes the inventory's logistics
            // status.
            if (NetworkManager.Singleton.IsServer)
            {
                Managers.GetManager<LogisticManager>().SetInventoryStatusInLogistics(inventory);
            }
        }

        public void ResetChangeCallback()
        {
            // Drops every subscriber at once.
            OnChanged = null;
        }
        #endregion
        #region Serialised methods
        /// <summary>
        /// Serialize methods, see why in the class comment
        /// </summary>
        /// <returns></returns>
        public (int[], int[],int) Serialize()
        {
            // The arrays are sized from the sets and filled in their enumeration order, so the
            // order of the hashes carries no meaning.
            var dem = new int[GetDemandGroups().Count];
            var sup = new int[GetSupplyGroups().Count];
            int c = 0;
            foreach(var group in GetDemandGroups())
            {
                dem[c++] = group.stableHashCode;
            }
            c = 0;
            foreach(var group in GetSupplyGroups())
            {
                sup[c++] = group.stableHashCode;
            }
            return (dem, sup,_priority);
        }
        /// <summary>
        /// Deserialize methods, see why in the class comment
        /// </summary>
        /// <param name="demand"></param>
        /// <param name="supply"></param>
        /// <param name="priority"></param>
        public void Deserialize(int[] demand, int[] supply, int priority)
        {
            var dem = new HashSet<Group>();
            var sup = new HashSet<Group>();
            foreach (var g in demand)
            {
                dem.Add(GroupsHandler.GetGroupFromHash(g));
            }
            foreach (var g in supply)
            {
                sup.Add(GroupsHandler.GetGroupFromHash(g));
            }
            // Demand is applied before supply, so a hash present in both arrays ends up only in
            // supply.
            SetDemandGroups(dem);
            SetSupplyGroups(sup);
            SetPriority(priority);
        }
        #endregion
    }
}
