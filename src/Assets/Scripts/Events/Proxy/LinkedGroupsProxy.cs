using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Unity.Collections;
using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// Spread the changes to all clients
    /// </summary>
    public class LinkedGroupsProxy : NetworkBehaviour
    {
        #region Private

        /// <summary>
        /// Replicated list of group hashes. _linkedGroups is rebuilt from it on every change.
        /// </summary>
        private NetworkList<int> _linkedGroupsHash;

        private List<Group> _linkedGroups = new List<Group>();

        #endregion



        public override void OnNetworkSpawn()
        {
            if (IsServer)
            {
                // The server seeds the network list from the WorldObject. The resulting change
                // events write the same groups back through UpdateList.
                SetLinkedGroups(GetComponent<WorldObjectAssociated>().GetWorldObject().GetLinkedGroups());
            }
            else
            {
                // Clients receive the list contents on spawn, so the local groups are built once
                // here.
                UpdateList();
            }
        }

        private void Awake()
        {
            // The NetworkList must exist before the object spawns, which is why it is created in
            // Awake and not in OnNetworkSpawn.
            _linkedGroupsHash = new NetworkList<int>();
            // This fires once per list operation. A set of N hashes triggers N+1 rebuilds (one
            // Clear, N Adds), and each rebuild rereads the whole list.
            _linkedGroupsHash.OnListChanged += (e) => UpdateList();
        }

        #region Private

        /// <summary>
        /// Update the local list of linked groups from the network list
        /// </summary>
        private void UpdateList()
        {
            _linkedGroups.Clear();

            foreach (int groupHash in _linkedGroupsHash)
            {
                _linkedGroups.Add(GroupsHandler.GetGroupFromHash(groupHash));
            }

            // Server needs to update the WorldObject
            if (IsServer)
            {
                GetComponent<WorldObjectAssociated>().GetWorldObject().SetLinkedGroups(_linkedGroups);
            }

            // Subscribers get a read-only view of the live list, which changes on the next
            // rebuild.
            OnLinkedGroupsUpdate?.Invoke(_linkedGroups.AsReadOnly());
        }

        /// <summary>
        /// Ask the server to set the linked groups
        /// </summary>
        /// <param name="groupsHash">The hashes of the groups</param>
        [ServerRpc(RequireOwnership = false)]
        private void SetLinkedGroupsServerRpc(int[] groupsHash)
        {
            // Any client may replace the whole list because ownership is not required.
            _linkedGroupsHash.Clear();

            foreach (int hash in groupsHash)
                _linkedGroupsHash.Add(hash);
        }
        #endregion

        #region Public

        /// <summary>
        /// Return the linked groups
        /// </summary>
        public ReadOnlyCollection<Group> GetLinkedGroups()
        {
            return _linkedGroups.AsReadOnly();
        }

        /// <summary>
        /// Set the list of linked groups
        /// </summary>
        /// <param name="groups">The groups</param>
        public void SetLinkedGroups(List<Group> groups)
        {
            if (groups == null)
            {
                // Null is sent as an empty array, which clears the linked groups.
                SetLinkedGroupsServerRpc(new int[0]);
                return;
            }

            int[] groupsHash = new int[groups.Count];
            for (int i = 0; i < groups.Count; ++i)
            {
                groupsHash[i] = groups[i].stableHashCode;
            }


            SetLinkedGroupsServerRpc(groupsHash);
        }
        #endregion
        public event Action<ReadOnlyCollection<Group>> OnLinkedGroupsUpdate;
    }
}
