/*
 * Gives per-second change rates for oxygen, health and thirst by scaling fixed base rates by the
 * current gauge drain modifier from the game settings.
 */
using UnityEngine;

namespace SpaceCraft
{
    public static class GaugesConsumptionHandler
    {
        /// <summary>
        /// Negative base values make the gauges fall. A drain modifier of 2 turns oxygen's -1.9
        /// into -3.8, and a modifier of 0, as set in creative mode, stops all three.
        /// </summary>
        private static float baseHealthChangeValuePerSec = -0.06f;
        private static float baseThirstChangeValuePerSec = -0.13f;
        private static float baseOxygenChangeValuePerSec = -1.9f;

        public static float GetOxygenConsumptionRate()
        {
            return baseOxygenChangeValuePerSec * Managers.GetManager<GameSettingsHandler>()
                .GetCurrentGameSettings().GetModifierGaugeDrain();
        }
        
        public static float GetHealthConsumptionRate()
        {
            return baseHealthChangeValuePerSec * Managers.GetManager<GameSettingsHandler>()
                .GetCurrentGameSettings().GetModifierGaugeDrain();
        }
        
        public static float GetThirstConsumptionRate()
        {
            return baseThirstChangeValuePerSec * Managers.GetManager<GameSettingsHandler>()
                .GetCurrentGameSettings().GetModifierGaugeDrain();
        }
    }
}
