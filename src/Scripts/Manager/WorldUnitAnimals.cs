/*
 * Rebuilds the animals rates from constructed world objects and refreshes the final per-second
 * rate only when that rebuild actually ran; otherwise the previous rate stays.
 */
using static SpaceCraft.DataConfig;
using System.Collections.Generic;

namespace SpaceCraft
{
    public class WorldUnitAnimals : WorldUnit
    {
        public WorldUnitAnimals(List<string> unitLabels, WorldUnitType worldUnitType) : base(unitLabels, worldUnitType) { }

        public override void DefineFinalValuePerSec()
        {
            if (SetIncreaseAndDecreaseForWorldObjects())
            {
                base.DefineFinalValuePerSec();
            }
        }
    }
}
