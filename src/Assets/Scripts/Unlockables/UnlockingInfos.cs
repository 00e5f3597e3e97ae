/*
 * Holds the world unit and threshold that unlock one group, built from explicit values or from a
 * terraform stage's start value. GetIsUnlocked compares the threshold with the unit's current
 * value through a WorldUnitsHandler that all instances share statically. The blueprint flag is
 * stored separately and does not affect that result.
 */
using UnityEngine;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class UnlockingInfos
    {
        private WorldUnitType worldUnitType;
        private float unlockingValue;
        /// <summary>
        /// Fetched lazily and retried on every unlock check, because the manager may not exist yet
        /// when instances are built.
        /// </summary>
        private static WorldUnitsHandler worldUnitsHandler;
        private bool isUnlockedViaBlueprint;

        public UnlockingInfos(WorldUnitType _worldUnitType, float _unlockingValue)
        {
            worldUnitType = _worldUnitType;
            unlockingValue = _unlockingValue;
            SetWorldUnitHandler();
        }

        public UnlockingInfos(TerraformStage _terraformStage)
        {
            worldUnitType = _terraformStage.GetWorldUnitType();
            unlockingValue = _terraformStage.GetStageStartValue();
            SetWorldUnitHandler();
        }

        public WorldUnitType GetWorldUnit()
        {
            return worldUnitType;
        }

        public float GetUnlockingValue()
        {
            return unlockingValue;
        }

        public bool GetIsUnlocked()
        {
            SetWorldUnitHandler();
            if (worldUnitType == WorldUnitType.Null)
            {
                return false;
            }

            // The threshold counts as reached when it is at most the current value, so threshold
            // 100 with value 100 is unlocked. The result is false while the handler is missing or
            // the units are not ready.
            return (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited() && unlockingValue <= worldUnitsHandler.GetUnit(worldUnitType).GetValue());
        }

        private void SetWorldUnitHandler()
        {
            if (worldUnitsHandler == null)
            {
                worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            }
        }

        public void SetIsUnlockedViaBlueprint(bool _isUnlockedViaBlueprint)
        {
            this.isUnlockedViaBlueprint = _isUnlockedViaBlueprint;
        }

        public bool GetIsUnlockedViaBlueprint()
        {
            return this.isUnlockedViaBlueprint;
        }
    }
}
