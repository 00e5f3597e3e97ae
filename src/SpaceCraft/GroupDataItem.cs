/*
 * Asset type for item groups, adding one multipurpose value, where the item can be crafted, how it
 * is equipped or used, catalogue categories, growth and blueprint links, spawn chance, destroy,
 * recycle and drone rules, logistics visibility, and percentage multipliers on machine production.
 * Each is a serialized field read elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "GroupDataItem", menuName = "Planet Crafter/GroupDataItem", order = 0)]
    public class GroupDataItem : GroupData
    {
        [Tooltip("Consumables : number added to gauge value | tokens : tokens value | Mine speed : X% | Jetpack : speed multiplier (/100) | Multitool light: Tier (1 or 2) | Fuse Production & Trade rocket multiplier (/100) | PinChip : number of list authorized")]
        public int value;
        public List<DataConfig.CraftableIn> craftableInList;
        public DataConfig.EquipableType equipableType;
        public DataConfig.UsableType usableType;
        public DataConfig.ItemCategory itemCategory;
        public DataConfig.ItemSubCategory itemSubCategory;
        public GroupDataItem growableGroup;
        [Tooltip("This will unlock a recipe via blueprints screen")]
        public GroupData unlocksGroup;
        public EffectOnPlayer effectOnPlayer;
        [Tooltip("Percentage chance to spawn (X on 100) (/!\\ 0 = 100% chances)")]
        public float chanceToSpawn;
        [Tooltip("Those items cant be dropped / deleted")]
        public bool cantBeDestroyed;
        [Tooltip("Those items cant be recylced")]
        public bool cantBeRecycled;
        [Tooltip("Those items will be crafted in world when crafted")]
        public bool craftedInWorld;
        [Tooltip("Those items can be harvested by drones if present in world (not inventories)")]
        public bool canBePickedUpFromWorldByDrones;
        [Tooltip("Group visibility in logistics")]
        public DataConfig.LogisticDisplayType displayInLogisticType;

        [Header("Multipliers")]
        [Tooltip("X% for modifications of machine production")]
        public float unitMultiplierOxygen;
        [Tooltip("X% for modifications of machine production")]
        public float unitMultiplierPressure;
        [Tooltip("X% for modifications of machine production")]
        public float unitMultiplierHeat;
        [Tooltip("X% for modifications of machine production")]
        public float unitMultiplierEnergy;
        [Tooltip("X% for modifications of machine production")]
        public float unitMultiplierPlants;
        [Tooltip("X% for modifications of machine production")]
        public float unitMultiplierInsects;
        [Tooltip("X% for modifications of machine production")]
        public float unitMultiplierAnimals;
    }

}
