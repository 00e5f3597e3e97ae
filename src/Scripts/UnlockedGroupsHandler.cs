/*
 * Keeps the server-authoritative set of globally unlocked group hashes in a NetworkList, which is
 * replicated to clients so any peer can test whether a group is unlocked. Clients request unlocks
 * and chip decoding through server RPCs. The server skips duplicates, updates the list, destroys
 * the decoded chip and answers with client RPCs for the popup, the decode sound or a warning.
 * Instance points to the spawned handler and is cleared when that object is destroyed.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class UnlockedGroupsHandler : NetworkBehaviour
    {
        // Instance
        public static UnlockedGroupsHandler Instance;
        
        NetworkList<int> _unlockedGroups;

        private void Awake()
        {
            // Created in Awake so the list exists before the object spawns and its contents can
            // replicate.
            _unlockedGroups = new NetworkList<int>();
        }

        public override void OnNetworkSpawn()
        {
            Debug.Log("UnlockedGroupsHandler: Network Spawn!");

            Instance = this;
        }

        public override void OnDestroy()
        {
            if(Instance == this)
                Instance = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Adds every hash without a duplicate check, unlike the RPC path.
        /// </summary>
        public void SetUnlockedGroups(List<Group> unlockedGroups)
        {
            foreach (var group in unlockedGroups)
            {
                _unlockedGroups.Add(group.stableHashCode);
            }
        }

        public void UnlockGroupGlobally(Group group, bool forceDisplayImmediate = true, bool showPopup = true)
        {
            UnlockGroupGloballyServerRpc(group.stableHashCode, forceDisplayImmediate, showPopup);
        }

        /// <summary>
        /// RequireOwnership is false, so any client can make the request. A hash already in the
        /// list returns early, so repeated unlocks add no duplicate entry and show no second popup.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        void UnlockGroupGloballyServerRpc(int groupHash, bool forceDisplayImmediate, bool showPopup)
        {
            if (!NetworkManager.IsListening)
            {
                return;
            }

            if (_unlockedGroups.Contains(groupHash))
            {
                return;
            }
            
            _unlockedGroups.Add(groupHash);
            
            if (showPopup)
                UnlockGroupGloballyClientRpc(groupHash, forceDisplayImmediate);
        }

        [ClientRpc]
        void UnlockGroupGloballyClientRpc(int groupHash, bool forceDisplayImmediate)
        {
            if (!NetworkManager.IsListening)
            {
                return;
            }

            // Runs on every client. The hash is turned back into a group through GroupsHandler
            // before the popup is shown.
            Managers.GetManager<PopupsHandler>().PopNewUnlockable(GroupsHandler.GetGroupFromHash(groupHash), forceDisplayImmediate);
        }

        public bool IsGloballyUnlocked(Group group)
        {
            return _unlockedGroups.Contains(group.stableHashCode);
        }
        
        public List<Group> GetUnlockedGroups()
        {
            List<Group> unlockedGroups = new List<Group>();
            
            foreach (var hash in _unlockedGroups)
            {
                unlockedGroups.Add(GroupsHandler.GetGroupFromHash(hash));
            }
            
            return unlockedGroups;
        }
        
        /// <summary>
        /// Only the world object id crosses the network, and the server resolves it back to the
        /// chip.
        /// </summary>
        public void DecodeBlueprint(WorldObject chip)
        {
            int woId = chip.GetId();
            DecodeBlueprintServerRpc(woId);
        }
        
        [ServerRpc(RequireOwnership = false)]
        public void DecodeBlueprintServerRpc(int woId, ServerRpcParams serverRpcParams = default)
        {
            // Every successful branch returns right after UnlocksChip, so at most one group is
            // unlocked per chip. Only when all three lookups fail does the requesting client alone
            // get the warning.
            WorldObject wo = WorldObjectsHandler.Instance.GetWorldObjectViaId(woId);

            // unlock the first linked group
            if (wo.GetLinkedGroups() != null && wo.GetLinkedGroups().Count > 0)
            {
                UnlocksChip(wo, wo.GetLinkedGroups()[0], serverRpcParams);
                return;
            }

            // otherwise unlock the group on the item
            if (wo.GetGroup() is GroupItem { } groupItem && groupItem.GetUnlocksGroup() != null)
            {
                UnlocksChip(wo, groupItem.GetUnlocksGroup(), serverRpcParams);
                return;
            }
            
            // otherwise unlock a group not yet unlocked
            
            var groupRandom = Managers.GetManager<UnlockingHandler>().GetUnlockableGroup();
            if (groupRandom != null)
            {
                UnlocksChip(wo, groupRandom, serverRpcParams);
                return;
            }
                
            NoMoreChipToUnlockClientRpc(NetworkUtils.GetSenderClientParams(serverRpcParams));
            
        }

        /// <summary>
        /// The sound goes only to the requester, and the chip is always destroyed. The unlock goes
        /// through the server RPC with popup and immediate display on. If the group was already
        /// unlocked, the chip is still used up but no popup appears.
        /// </summary>
        void UnlocksChip(WorldObject chipToDestroy, Group groupToUnlock, ServerRpcParams serverRpcParams)
        {
            
            PlayAudioOnDecodeClientRpc(NetworkUtils.GetSenderClientParams(serverRpcParams));
            WorldObjectsHandler.Instance.DestroyWorldObject(chipToDestroy);
            UnlockGroupGlobally(groupToUnlock);
        }
        
        [ClientRpc]
        void PlayAudioOnDecodeClientRpc(ClientRpcParams clientRpcParams = default)
        {
            Managers.GetManager<UnlockingHandler>().PlayAudioOnDecode();
        }
        
        [ClientRpc]        
        void NoMoreChipToUnlockClientRpc(ClientRpcParams clientRpcParams = default)
        {
            Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_warn_no_more_chip_to_unlock");
        }
    }
}
