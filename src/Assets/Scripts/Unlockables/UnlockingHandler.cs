/*
 * Answers unlock questions for groups. Blueprint unlocks come from UnlockingData's tiers: a random
 * group that is still locked is drawn from tier 1, falling back tier by tier to tier 10. Threshold
 * unlocks come from each group's UnlockingInfos: the groups tied to one world unit are split into
 * those already reached and those still ahead, sorted by threshold. The class also plays the
 * decode sound and exposes the blueprint chip group.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class UnlockingHandler : MonoBehaviour
    {
        public AudioSource audioOnDecode;
        public UnlockingData unlockingData;
        public GroupData bluePrintChipGroupData;
        private List<Group> allGroups;
        /// <summary>
        /// Sorted thresholds per unit, cached on first request and never refreshed. They are only
        /// used to return early when a unit has no groups.
        /// </summary>
        private Dictionary<WorldUnitType, List<float>> orderedUnlockablesValuesByUnits = new Dictionary<WorldUnitType, List<float>>();

        /// <summary>
        /// Returns null when every tier is empty, fully unlocked, or missed by the random draws.
        /// </summary>
        public Group GetUnlockableGroup()
        {
            // first of all try to prioritize tier1, tier2, etc such that player value is getting better overtime
            Group group = GetUnlockableGroup(this.unlockingData.tier1GroupToUnlock);

            if (group == null)
            {
                group = GetUnlockableGroup(this.unlockingData.tier2GroupToUnlock);
            }
            if (group == null)
            {
                group = GetUnlockableGroup(this.unlockingData.tier3GroupToUnlock);
            }
            if (group == null)
            {
                group = GetUnlockableGroup(this.unlockingData.tier4GroupToUnlock);
            }
            if (group == null)
            {
                group = GetUnlockableGroup(this.unlockingData.tier5GroupToUnlock);
            }
            if (group == null)
            {
                group = GetUnlockableGroup(this.unlockingData.tier6GroupToUnlock);
            }
            if (group == null)
            {
                group = GetUnlockableGroup(this.unlockingData.tier7GroupToUnlock);
            }
            if (group == null)
            {
                group = GetUnlockableGroup(this.unlockingData.tier8GroupToUnlock);
            }
            if (group == null)
            {
                group = GetUnlockableGroup(this.unlockingData.tier9GroupToUnlock);
            }
            if (group == null)
            {
                group = GetUnlockableGroup(this.unlockingData.tier10GroupToUnlock);
            }
            return group;
        }

        private Group GetUnlockableGroup(List<GroupData> _referenceList)
        {
            // Draws with replacement up to 500 times, and null entries use up attempts. For a
            // 10-entry list with one locked group, every draw misses with chance 0.9^500. A null
            // result is therefore very unlikely while a locked group remains, but possible.
            const int maxAttempts = 500;

            for (int attemptNumber = 0; attemptNumber < maxAttempts; attemptNumber++)
            {
                // An empty list ends the search at once.
                if (_referenceList.Count < 1)
                {
                    return null;
                }
                GroupData randomGroupData = _referenceList[UnityEngine.Random.Range(0, _referenceList.Count)];
                if (randomGroupData == null)
                {
                    continue;
                }
                Group randomGroup = GroupsHandler.GetGroupViaId(randomGroupData.id);
                // Uses the global unlock state, not the per-unit thresholds used elsewhere in this
                // class.
                if (!UnlockedGroupsHandler.Instance.IsGloballyUnlocked(randomGroup))
                {
                    return randomGroup;
                }
            }
            return null;
        }

        public void PlayAudioOnDecode()
        {
            this.audioOnDecode.Play();
        }

        public GroupData GetBlueprintGroupData()
        {
            return this.bluePrintChipGroupData;
        }

        public List<Group> GetUnlockableGroupsUnderUnit(WorldUnitType _unitType)
        {
            return this.GetUnitUnlockablesGroupSegment(_unitType, false);
        }

        public List<Group> GetUnlockableGroupsOverUnit(WorldUnitType _unitType)
        {
            return this.GetUnitUnlockablesGroupSegment(_unitType, true);
        }

        /// <summary>
        /// allGroups must be refreshed first, because GetAllUnlockingValuesForUnit builds its cache
        /// from that field on its first call.
        /// </summary>
        private List<Group> GetUnitUnlockablesGroupSegment(WorldUnitType _unitType, bool _groupsOverUnitValue = true)
        {
            this.allGroups = GroupsHandler.GetAllGroups(true);
            if (this.GetAllUnlockingValuesForUnit(_unitType).Count == 0)
            {
                return new List<Group>();
            }

            List<Group> groups = new List<Group>();
            foreach (Group group in this.allGroups)
            {
                UnlockingInfos unlockingInfos = group.GetUnlockingInfos();
                // A zero threshold means the group is not unlocked by a unit, so it is left out of
                // both segments.
                if (unlockingInfos.GetUnlockingValue() == 0)
                {
                    continue;
                }
                if (unlockingInfos.GetWorldUnit() != _unitType)
                {
                    continue;
                }
                // "Under" collects reached thresholds and "over" collects those not yet reached.
                // With thresholds 5 and 20 and the unit at 10, the 5 group is under and the 20
                // group is over.
                if (!_groupsOverUnitValue && unlockingInfos.GetIsUnlocked())
                {
                    groups.Add(group);
                    continue;
                }
                if (_groupsOverUnitValue && !unlockingInfos.GetIsUnlocked())
                {
                    groups.Add(group);
                }
            }
            // Ascending threshold order puts the nearest unlocks first.
            return groups.OrderBy(o => o.GetUnlockingInfos().GetUnlockingValue()).ToList();
        }

        private List<float> GetAllUnlockingValuesForUnit(WorldUnitType _unitType)
        {
            if (this.orderedUnlockablesValuesByUnits.ContainsKey(_unitType))
            {
                return this.orderedUnlockablesValuesByUnits[_unitType];
            }

            List<float> floats = new List<float>();
            foreach (Group group in this.allGroups)
            {
                UnlockingInfos unlockingInfos = group.GetUnlockingInfos();
                if (unlockingInfos.GetWorldUnit() == _unitType)
                {
                    floats.Add(unlockingInfos.GetUnlockingValue());
                }
            }
            // Zero thresholds are kept here, so a unit with only zero-threshold groups has a
            // non-empty cache but still yields empty segments.
            floats.Sort();
            this.orderedUnlockablesValuesByUnits[_unitType] = floats;
            return this.orderedUnlockablesValuesByUnits[_unitType];
        }

        /// <summary>
        /// True when the group asset appears in any tier list, found with List.Contains on the
        /// references. The result does not depend on whether the group is already unlocked.
        /// </summary>
        public bool GetHasToBeUnlockedViaBlueplrint(GroupData _groupData)
        {
            if (this.unlockingData.tier1GroupToUnlock.Contains(_groupData))
            {
                return true;
            }
            if (this.unlockingData.tier2GroupToUnlock.Contains(_groupData))
            {
                return true;
            }
            if (this.unlockingData.tier3GroupToUnlock.Contains(_groupData))
            {
                return true;
            }
            if (this.unlockingData.tier4GroupToUnlock.Contains(_groupData))
            {
                return true;
            }
            if (this.unlockingData.tier5GroupToUnlock.Contains(_groupData))
            {
                return true;
            }
            if (this.unlockingData.tier6GroupToUnlock.Contains(_groupData))
            {
                return true;
            }
            if (this.unlockingData.tier7GroupToUnlock.Contains(_groupData))
            {
                return true;
            }
            if (this.unlockingData.tier8GroupToUnlock.Contains(_groupData))
            {
                return true;
            }
            if (this.unlockingData.tier9GroupToUnlock.Contains(_groupData))
            {
                return true;
            }
            if (this.unlockingData.tier10GroupToUnlock.Contains(_groupData))
            {
                return true;
            }
            return false;
        }
    }
}
