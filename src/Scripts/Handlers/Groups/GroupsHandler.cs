/*
 * Keeps a static registry of all groups. SetAllGroups stores the full list and indexes it by
 * stableHashCode, then SetPlanetGroups narrows it to the current planet and splits that subset
 * into item and constructible lists. Hash lookups go through the dictionary, while lookups by id,
 * by prefab or from a comma-separated id string scan the full list. Init clears everything when
 * Unity registers subsystems, so static state does not carry over between play sessions.
 */
using System.Collections.Generic;
using static SpaceCraft.DataConfig;
using UnityEngine;

namespace SpaceCraft
{
    public static class GroupsHandler
    {
        static List<GroupItem> _groupsItem;
        static List<GroupConstructible> _groupsConstructible;

        private static List<Group> _allGroups;

        private static List<Group> _planetsGroups;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        public static void Init()
        {
            _groupsItem = null;
            _groupsConstructible = null;
            _allGroups = null;
            _planetsGroups = null;
            // The dictionary is recreated rather than set to null, so hash lookups made before
            // SetAllGroups return null instead of failing.
            _allGroupsByHash = new Dictionary<int, Group>();
        }

        private static Dictionary<int, Group> _allGroupsByHash = new Dictionary<int, Group>();
        
        /// <summary>
        /// Adds entries on top of any already present. If two groups share a hash, only the later
        /// one is kept.
        /// </summary>
        public static void SetAllGroups(List<Group> groups)
        {
            _allGroups = groups;
            foreach (var g in groups)
            {
                _allGroupsByHash[g.stableHashCode] = g;
            }
        }

        /// <summary>
        /// Must follow SetAllGroups, since it walks _allGroups. The split lists keep the order of
        /// that full list, and a planet group that is neither item nor constructible goes into
        /// neither list.
        /// </summary>
        public static void SetPlanetGroups(List<Group> planetsGroups)
        {
            _planetsGroups = planetsGroups;
            _groupsItem = new List<GroupItem>();
            _groupsConstructible = new List<GroupConstructible>();
            foreach (var group in _allGroups)
            {
                if (_planetsGroups.Contains(group))
                {
                    if (group is GroupItem)
                    {
                        _groupsItem.Add((GroupItem)group);
                    }
                    else if (group is GroupConstructible)
                    {
                        _groupsConstructible.Add((GroupConstructible)group);
                    }
                }
            }
        }

        public static Group GetGroupFromHash(int hash)
        {
            if (_allGroupsByHash.TryGetValue(hash, out var group))
                return group;
            return null;
        }

        public static List<GroupConstructible> GetGroupsConstructible()
        {
            return _groupsConstructible;
        }
        
        public static List<GroupItem> GetGroupsItem()
        {
            return _groupsItem;
        }
        
        /// <summary>
        /// Defaults to the planet subset, which is null until SetPlanetGroups has run.
        /// </summary>
        public static List<Group> GetAllGroups(bool onlyPlanetGroups = true)
        {
            return onlyPlanetGroups ? _planetsGroups : _allGroups;
        }

        /// <summary>
        /// Compares ids ordinally, so case must match exactly. An unknown id raises a critical
        /// error and then returns null.
        /// </summary>
        public static Group GetGroupViaId(string askedGroupId)
        {
            foreach (var group in _allGroups)
            {
                if (string.CompareOrdinal(askedGroupId, group.id) == 0)
                    return group;
            }
            ErrorsHandler.CriticalError(
                "Le groupe " + askedGroupId + " présent dans la SavedDb n'existe pas dans les scriptables objects (groupData)");
            return null;
        }

        /// <summary>
        /// Reverses GetGroupsStringIds: "a, b,,c" splits into three entries, each trimmed and
        /// looked up, and ids with no group are skipped. Results are appended to the given
        /// collection when one is passed.
        /// </summary>
        public static ICollection<Group> GetGroupsViaString(string groupsIdString, ICollection<Group> groups = null)
        {
            if (groups == null)
                groups = new List<Group>();
            if (groupsIdString == null)
                return groups;
            var groupsId = groupsIdString.Split(
                new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var groupId in groupsId)
            {
                if (GetGroupViaId(groupId.Trim()) != null)
                    groups.Add(GetGroupViaId(groupId.Trim()));
            }

            return groups;
        }

        /// <summary>
        /// A null or empty collection gives an empty string.
        /// </summary>
        public static string GetGroupsStringIds(ICollection<Group> _groups)
        {
            List<string> _groupsId = new List<string>();
            if (_groups != null)
                foreach (var group in _groups)
                {
                    _groupsId.Add(group.GetId());
                }

            return string.Join(",", _groupsId.ToArray());
        }

        public static Group GetGroupsViaGameObject(GameObject prefab)
        {
            foreach (var group in _allGroups)
            {
                if (group.GetAssociatedGameObject() == prefab)
                    return group;
            }

            return null;
        }
        
        /// <summary>
        /// Prefers a planet-specific pod by appending planetId to the base id, so base id P and
        /// planet X give PX. If no group has that hash, it falls back to the base id.
        /// </summary>
        public static Group GetStartingPodGroup(string planetId)
        {
            
            string groupId  = GameConfig.groupIdForEscapePod + planetId;
            if(GetGroupFromHash(groupId.GetStableHashCode()) == null)
            {
                groupId = GameConfig.groupIdForEscapePod;
            }
            return GetGroupViaId(groupId);
        }
    }
}
