/*
 * Marks an ore vein that mining generators detect by raycast, holding the groups it yields and its
 * identifier. Start waits frame by frame until game settings and world units are ready. It then
 * lets the WorldRandomizer, if present, rework the vein, and optionally adds a map marker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class MachineGenerationGroupVein : MonoBehaviour
    {
        public List<GroupData> groups;
        public DataConfig.OreVeinIdentifer oreVeinIdentifer;
        public bool showOnMap;
        
        /// <summary>
        /// Looked up once and shared by all veins.
        /// </summary>
        private static WorldRandomizer worldRandomizer = null;
        
        private IEnumerator Start()
        {
            while (Managers.GetManager<GameSettingsHandler>() == null ||
                   Managers.GetManager<WorldUnitsHandler>() == null || Managers.GetManager<WorldUnitsHandler>().AreUnitsInited() == false)
                yield return null;

            if(worldRandomizer == null)
                worldRandomizer = Managers.GetManager<WorldRandomizer>();

            if (worldRandomizer != null)
            {
                worldRandomizer.ReplaceOreVein(this);
            }

            if (showOnMap)
            {
                // The marker takes the first group's icon, so groups must not be empty here.
                Managers.GetManager<MapDisplayerHandler>().AddMarker(transform.position, groups[0].icon);
            }

        }

        public List<GroupData> GetGroups()
        {
            return groups;
        }

        public void SetGroups(List<GroupData> _groups)
        {
            groups = _groups;
        }
        
        public DataConfig.OreVeinIdentifer GetOreVeinIdentifer()
        {
            return oreVeinIdentifer;
        }
    }
}
