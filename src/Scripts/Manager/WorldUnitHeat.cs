/*
 * Drives the heat rate from world objects, but only while the energy unit passed to Init is
 * increasing. When energy is not increasing, the increase and decrease are cleared and the final
 * rate is recomputed, which brings it to zero. Otherwise the final rate changes only when a
 * world-object rebuild runs.
 */
using static SpaceCraft.DataConfig;
using System.Collections.Generic;

namespace SpaceCraft
{
    public class WorldUnitHeat : WorldUnit
    {
        WorldUnit _worldUnitEnergy;

        public WorldUnitHeat(List<string> unitLabels, WorldUnitType worldUnitType) : base(unitLabels, worldUnitType) { }

        public void Init(float startingValue, WorldUnit worldUnitEnergy)
        {
            _worldUnitEnergy = worldUnitEnergy;
            base.Init(startingValue);
        }

        public override void DefineFinalValuePerSec()
        {
            if (!_worldUnitEnergy.IsIncreasing())
            {
                ResetValuesPerSec();
                base.DefineFinalValuePerSec();
                return;
            }

            if (SetIncreaseAndDecreaseForWorldObjects())
            {
                base.DefineFinalValuePerSec();
            }
        }
    }
}
