/*
 * Derives biomass rates from the plants, insects and animals units instead of from world objects.
 * Init must receive all three units before DefineFinalValuePerSec runs. Each call sums their
 * current increase and decrease rates, so the result reflects whatever those units hold at that
 * moment.
 */
using static SpaceCraft.DataConfig;
using System.Collections.Generic;

namespace SpaceCraft
{
    public class WorldUnitBiomass : WorldUnit
    {
        WorldUnit _unitPlants;
        WorldUnit _unitInsects;
        WorldUnit _unitAnimals;

        public WorldUnitBiomass(List<string> unitLabels, WorldUnitType worldUnitType) : base(unitLabels, worldUnitType) { }

        public void Init(float startingValue, WorldUnit unitPlants, WorldUnit unitInsects, WorldUnit unitAnimals)
        {
            _unitPlants = unitPlants;
            _unitInsects = unitInsects;
            _unitAnimals = unitAnimals;
            base.Init(startingValue);
        }

        public override void DefineFinalValuePerSec()
        {
            // Example: plant, insect and animal increases of 2, 1 and 0.5 give a biomass increase
            // of 3.5.
            _increaseValuePerSec = _unitPlants.GetIncreaseValuePersSec() + _unitInsects.GetIncreaseValuePersSec() + _unitAnimals.GetIncreaseValuePersSec();
            _decreaseValuePerSec = _unitPlants.GetDecreaseValuePersSec() + _unitInsects.GetDecreaseValuePersSec() + _unitAnimals.GetDecreaseValuePersSec();
            base.DefineFinalValuePerSec();
        }
    }
}
