/*
 * Maps item groups to weather events by position: the event at the same index as the matching
 * entry in groupsData is returned. The first match wins, and null is returned if nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class MeteoSendInSpace : MonoBehaviour
    {
        public List<GroupData> groupsData;
        public List<MeteoEventData> meteoEvents;

        public MeteoEventData GetCorrespondingMeteoEvent(Group _group)
        {
            foreach (var groupData in groupsData)
            {
                // Resolves the passed group by id through GroupsHandler before its id is compared.
                var group = GroupsHandler.GetGroupViaId(_group.id);
                if (groupData.id == group.GetId())
                {
                    return meteoEvents[groupsData.IndexOf(groupData)];
                }
            }

            return null;
        }
    }
}
