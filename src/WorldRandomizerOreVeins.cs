/*
 * Replaces each group of an ore vein with its mapped group and writes the result back to the vein.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldRandomizerOreVeins : MonoBehaviour
    {
        private WorldRandomizer worldRandomizer;

        public void SetWorldRandomizer(WorldRandomizer _worldRandomizer)
        {
            worldRandomizer = _worldRandomizer;
        }

        public void ReplaceOreVein(MachineGenerationGroupVein _machineGenerationGroupVein)
        {
            // A new list keeps the vein's order and count, and groups with no mapping stay as they
            // were.
            List<GroupData> groupDataTemp = new List<GroupData>();
            foreach (var groupData in _machineGenerationGroupVein.GetGroups())
            {
                var groupReplacement = worldRandomizer.GetReplacementForGroup(groupData);
                if (groupReplacement != null)
                {
                    groupDataTemp.Add(groupReplacement);
                }
                else
                {
                    groupDataTemp.Add(groupData);
                }
            }
            // The vein's groups are replaced with this rebuilt list, which the vein receives in
            // place of the old one.
            _machineGenerationGroupVein.SetGroups(groupDataTemp);
        }
    }
}
