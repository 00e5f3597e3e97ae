/*
 * Asset type for buildable groups, adding per-second world unit generation, a next tier link,
 * placement and UI category, and a multiplied world unit type.
 */
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "GroupDataConstructible", menuName = "Planet Crafter/GroupDataConstructible", order = 0)]
    public class GroupDataConstructible : GroupData
    {

        [Header("Generation per second")]
        public float unitGenerationOxygen;
        public float unitGenerationPressure;
        public float unitGenerationHeat;
        public float unitGenerationEnergy;
        public float unitGenerationPlants;
        public float unitGenerationInsects;
        public float unitGenerationAnimals;

        [Header("Construction")]
        public GroupData nextTierGroup;
        [Header("Construction")]
        public bool rotationFixed;
        [Header("Construction Ui")]
        public DataConfig.GroupCategory groupCategory;

        [Header("Multipliers Data")]
        public DataConfig.WorldUnitType worlUnitMultiplied;
    }
}
