/*
 * Extends a group with the data of an inventory item: how it is used or equipped, its category,
 * which crafting stations can make it, per-unit multipliers for seven world-unit types, its spawn
 * chance, its logistics display, and flags for destruction, recycling and drone pickup. Linked
 * groups, such as the growable group or the unlocked group, are kept as GroupData and looked up by
 * id through GroupsHandler on every call. The consume and use overrides depend on the usable type
 * alone.
 */
using System.Collections.Generic;
using static SpaceCraft.DataConfig;
using UnityEngine;

namespace SpaceCraft
{
    public class GroupItem : Group
    {
        private UsableType                                    usableType;
        private EquipableType                                 equipableType;
        private ItemCategory                                  itemCategory;
        private ItemSubCategory                               itemSubCategory;
        private List<CraftableIn>                             craftableInList;
        /// <summary>
        /// Filled in the constructor for seven world-unit types. Any other type reads as 0.
        /// </summary>
        private Dictionary<WorldUnitType, float>              unitsMultipliers = new Dictionary<WorldUnitType, float>();
        private GroupDataItem                                 growableGroup;
        private GroupData                                     unlocksGroup;
        private EffectOnPlayer                                effectOnPlayer;
        /// <summary>
        /// The item's own value, separate from the base trade value. GetGroupValue returns this
        /// field.
        /// </summary>
        public  int                                           value;
        private float                                         chanceToSpawn;
        private bool                                          cantBeDestroyed;
        private bool                                          cantBeRecycled;
        private bool                                          craftedInWorld;
        private bool                                          canBePickedUpFromWorldByDrones;
        private LogisticDisplayType                           displayInLogisticType;
        
        /// <summary>
        /// Copies every setting from the item data. The craftable-in list is assigned by reference,
        /// so later edits to that list are seen here.
        /// </summary>
        public GroupItem(GroupDataItem _groupItemData) : base(_groupItemData)
        {
            craftableInList                = _groupItemData.craftableInList;
            equipableType                  = _groupItemData.equipableType;
            usableType                     = _groupItemData.usableType;
            itemCategory                   = _groupItemData.itemCategory;
            itemSubCategory                = _groupItemData.itemSubCategory;
            value                          = _groupItemData.value;
            growableGroup                  = _groupItemData.growableGroup;
            unlocksGroup                   = _groupItemData.unlocksGroup;
            effectOnPlayer                 = _groupItemData.effectOnPlayer;
            chanceToSpawn                  = _groupItemData.chanceToSpawn;
            cantBeDestroyed                = _groupItemData.cantBeDestroyed;
            cantBeRecycled                 = _groupItemData.cantBeRecycled;
            craftedInWorld                 = _groupItemData.craftedInWorld;
            displayInLogisticType          = _groupItemData.displayInLogisticType;
            canBePickedUpFromWorldByDrones = _groupItemData.canBePickedUpFromWorldByDrones;
            
            unitsMultipliers[WorldUnitType.Oxygen]     = _groupItemData.unitMultiplierOxygen;
            unitsMultipliers[WorldUnitType.Pressure]   = _groupItemData.unitMultiplierPressure;
            unitsMultipliers[WorldUnitType.Heat]       = _groupItemData.unitMultiplierHeat;
            unitsMultipliers[WorldUnitType.Energy]     = _groupItemData.unitMultiplierEnergy;
            unitsMultipliers[WorldUnitType.Plants]     = _groupItemData.unitMultiplierPlants;
            unitsMultipliers[WorldUnitType.Insects]    = _groupItemData.unitMultiplierInsects;
            unitsMultipliers[WorldUnitType.Animals]    = _groupItemData.unitMultiplierAnimals;
        }
        
        
        public int GetGroupValue()
        {
            return value;
        }

        public EquipableType GetEquipableType()
        {
            return equipableType;
        }

        public UsableType GetUsableType()
        {
            return usableType;
        }

        public ItemCategory GetItemCategory()
        {
            return itemCategory;
        }

        public ItemSubCategory GetItemSubCategory()
        {
            return itemSubCategory;
        }

        /// <summary>
        /// Tests for exact membership in the configured list of stations.
        /// </summary>
        public bool CanBeCraftedIn(CraftableIn _craftableIdentifier)
        {
            return craftableInList.Contains(_craftableIdentifier);
        } 

        public float GetGroupUnitMultiplier(WorldUnitType _unitId)
        {
            if(!unitsMultipliers.ContainsKey(_unitId))
                return 0f;
            return unitsMultipliers[_unitId];
        }

        /// <summary>
        /// The id must name a GroupItem. A group of another kind found by id makes the cast throw,
        /// while a missing group yields null after GroupsHandler reports the error.
        /// </summary>
        public GroupItem GetGrowableGroup()
        {
            if (growableGroup == null) 
                return null;
            return (GroupItem) GroupsHandler.GetGroupViaId(growableGroup.id);
        }

        /// <summary>
        /// Not cached, so each call scans all groups again. UnlockedGroupsHandler uses the result
        /// when a decoded chip carries its own unlock target.
        /// </summary>
        public Group GetUnlocksGroup()
        {
            if (unlocksGroup == null) 
                return null;
            return GroupsHandler.GetGroupViaId(unlocksGroup.id);
        }

        public EffectOnPlayer GetEffectOnPlayer()
        {
            return effectOnPlayer;
        }

        public float GetChanceToSpawn()
        {
            return chanceToSpawn;
        }

        public bool GetCantBeDestroyed()
        {
            return cantBeDestroyed;
        }

        public bool GetCantBeRecycled()
        {
            return cantBeRecycled;
        }

        public bool GetCraftedInWorld()
        {
            return craftedInWorld;
        }

        public bool GetCanBePickedUpFromWorldByDrones()
        {
            return canBePickedUpFromWorldByDrones;
        }

        public LogisticDisplayType GetLogisticDisplayType()
        {
            return displayInLogisticType;
        }

        /// <summary>
        /// True only for four usable types: drinkable, breathable, eatable and token-acquiring.
        /// Every other type, including ConsumeByDroping, returns false.
        /// </summary>
        public override bool GetCanConsume()
        {
            return usableType is UsableType.Drinkable 
                or UsableType.Breathable 
                or UsableType.Eatable 
                or UsableType.AquireTokens;   
        }

        /// <summary>
        /// Items consumed by dropping are the only ones that count as usable, so no item is both
        /// consumable and usable.
        /// </summary>
        public override bool GetCanUse()
        {
            return usableType == UsableType.ConsumeByDroping;
        }
    }
}
