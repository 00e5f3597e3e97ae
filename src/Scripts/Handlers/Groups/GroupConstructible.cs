/*
 * Extends a group with what a buildable structure contributes to the world. It stores a generation
 * rate for each of seven world-unit types, its category, whether its rotation is fixed and which
 * unit it multiplies. It also holds an optional next-tier group, which is kept as data and
 * resolved by id on first use.
 */
using System.Collections.Generic;
using static SpaceCraft.DataConfig;
using UnityEngine;

namespace SpaceCraft
{
    public class GroupConstructible : Group
    {
        /// <summary>
        /// Holds only the seven unit types filled in the constructor. Any other type reads as 0 and
        /// cannot be multiplied.
        /// </summary>
        private Dictionary<WorldUnitType, float> unitsGenerations = new Dictionary<WorldUnitType, float>();
        private bool               rotationFixed;
        private GroupCategory      groupCategory;
        private WorldUnitType      worldUnitMultiplied;
        private GroupData          nextTierGroupData;
        private Group              nextTierGroup;
        public GroupConstructible(GroupDataConstructible _groupConstructibleData) 
        : base(_groupConstructibleData)
        {
            unitsGenerations[WorldUnitType.Oxygen]  = _groupConstructibleData.unitGenerationOxygen;
            unitsGenerations[WorldUnitType.Pressure]= _groupConstructibleData.unitGenerationPressure;
            unitsGenerations[WorldUnitType.Heat]    = _groupConstructibleData.unitGenerationHeat;
            unitsGenerations[WorldUnitType.Energy]  = _groupConstructibleData.unitGenerationEnergy;
            unitsGenerations[WorldUnitType.Plants]  = _groupConstructibleData.unitGenerationPlants;
            unitsGenerations[WorldUnitType.Insects] = _groupConstructibleData.unitGenerationInsects;
            unitsGenerations[WorldUnitType.Animals] = _groupConstructibleData.unitGenerationAnimals;
            groupCategory                           = _groupConstructibleData.groupCategory;
            rotationFixed                           = _groupConstructibleData.rotationFixed;
            worldUnitMultiplied                     = _groupConstructibleData.worlUnitMultiplied;
            nextTierGroupData                       = _groupConstructibleData.nextTierGroup;
        }

        public float GetGroupUnitGeneration(WorldUnitType _unitId)
        {
            if (!unitsGenerations.ContainsKey(_unitId))
                return 0f;
            return unitsGenerations[_unitId];
        }

        /// <summary>
        /// Multiplies the stored rate in place, so calls compound: an oxygen rate of 2 multiplied
        /// by 1.5 twice becomes 4.5. The change is seen by every holder of this group object.
        /// </summary>
        public void AddMultiplierToGroupUnitGeneration(WorldUnitType _unitId, float _newUnitGeneration)
        {
            if (unitsGenerations.ContainsKey(_unitId))
                unitsGenerations[_unitId] *= _newUnitGeneration;
        }

        public bool GetRotationFixed()
        {
            return rotationFixed;
        }

        public GroupCategory GetGroupCategory()
        {
            return groupCategory;
        }

        public WorldUnitType GetWorldUnitMultiplied()
        {
            return worldUnitMultiplied;
        }

        /// <summary>
        /// Resolves the next tier by id on first use and caches it. If the lookup returns null, the
        /// cache stays empty and the next call searches again.
        /// </summary>
        public Group GetNextTierGroup()
        {
            if (nextTierGroupData == null)
                return null;
            nextTierGroup = (nextTierGroup == null) ? GroupsHandler.GetGroupViaId(nextTierGroupData.id) : nextTierGroup;
            return nextTierGroup;
        }

        /// <summary>
        /// Constructibles always report that they can be consumed, whereas the base class returns
        /// false.
        /// </summary>
        public override bool GetCanConsume()
        {
            return true;
        }
    }
}
