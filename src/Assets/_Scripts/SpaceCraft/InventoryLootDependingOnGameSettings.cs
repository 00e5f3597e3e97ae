/*
 * Holds inspector-set values for loot that depends on game settings: a flag tied to ore
 * randomization, a size increase, a list of groups to add randomly and a per-group chance, each
 * returned unchanged by its own getter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class InventoryLootDependingOnGameSettings : MonoBehaviour
    {
        public bool activateOnRandomizeOres;
        public int increaseSize;
        public List<GroupData> groupsToAddRandomly;
        public int chanceForEachGroup;

        public int GetIncreaseSize()
        {
            return increaseSize;
        }

        public List<GroupData> GetAddedGroups()
        {
            return groupsToAddRandomly;
        }

        public int GetChanceForEachTimeGroup()
        {
            return chanceForEachGroup;
        }

        public bool GetActivateOnRandomizeOres()
        {
            return activateOnRandomizeOres;
        }
    }
}
