/*
 * Derives terraformation rates by summing the oxygen, heat, pressure and biomass units instead of
 * reading world objects. Init must receive all four units before DefineFinalValuePerSec runs. Each
 * call reads the rates those units hold at that moment.
 */
using static SpaceCraft.DataConfig;
using System.Collections.Generic;

namespace SpaceCraft
{
    public class WorldUnitTerraformation : WorldUnit
    {
        WorldUnit _unitOxygen;
        WorldUnit _unitHeat;
        WorldUnit _unitPressure;
        WorldUnit _unitBiomass;

        public WorldUnitTerraformation(List<string> unitLabels, WorldUnitType worldUnitType) : base(unitLabels, worldUnitType) { }

        public void Init(float startingValue, WorldUnit unitOxygen, WorldUnit unitHeat, WorldUnit unitPressure, WorldUnit unitBiomass)
        {
            _unitOxygen = unitOxygen;
            _unitHeat = unitHeat;
            _unitPressure = unitPressure;
            _unitBiomass = unitBiomass;
            base.Init(startingValue);
        }

        public override void DefineFinalValuePerSec()
        {
            // Example: oxygen 2, heat 1, pressure 0.5 and biomass 3 give an increase of 6.5.
            _increaseValuePerSec = _unitOxygen.GetIncreaseValuePersSec()
                + _unitHeat.GetIncreaseValuePersSec()
                + _unitPressure.GetIncreaseValuePersSec()
                + _unitBiomass.GetIncreaseValuePersSec();

            // The decreases sum the same way and stay zero or negative when each source's decrease
            // is.
            _decreaseValuePerSec = _unitOxygen.GetDecreaseValuePersSec()
                + _unitHeat.GetDecreaseValuePersSec()
                + _unitPressure.GetDecreaseValuePersSec()
                + _unitBiomass.GetDecreaseValuePersSec();
            // Runs on every call, so the final rate follows the sources even when no world object
            // changed.
            base.DefineFinalValuePerSec();
        }
    }
}
