/*
 * Rebuilds the energy rates from constructed world objects and refreshes the final rate only when
 * a rebuild ran. Heat, oxygen and pressure read IsIncreasing on this unit.
 */
using static SpaceCraft.DataConfig;
using System.Collections.Generic;

namespace SpaceCraft 
{
    public class WorldUnitEnergy : WorldUnit
    {
        public WorldUnitEnergy(List<string> unitLabels, WorldUnitType worldUnitType) : base(unitLabels, worldUnitType) { }

        public override void DefineFinalValuePerSec()
        {
            if (SetIncreaseAndDecreaseForWorldObjects())
            {
                base.DefineFinalValuePerSec();
            }
        }
    }
}
