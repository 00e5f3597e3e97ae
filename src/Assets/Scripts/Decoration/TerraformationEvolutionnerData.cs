/*
 * Base asset for visuals that change with terraformation; subclasses apply a lerp value from 0 to
 * 1 and can save and restore what they change.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class TerraformationEvolutionnerData : ScriptableObject
    {
        [Tooltip("Change will start after TerraformStage startvalue")]
        public TerraformStage startTerraformStage;
        [Tooltip("Change will stop after TerraformStage stopvalue")]
        public TerraformStage stopTerraformStage;
        protected float previousLerpValue;
        /// <summary>
        /// Makes the first value after InitEvolutionner apply even when it equals the stored one,
        /// because the asset keeps its fields between uses.
        /// </summary>
        protected bool isFirstCheck;

        public void InitEvolutionner()
        {
            isFirstCheck = true;
        }
        protected bool IsLerpValueTheSameAsBefore(float lerpValue)
        {
            if (isFirstCheck)
            {
                isFirstCheck = false;
                return false;
            }
            return previousLerpValue == lerpValue;
        }

        /// <summary>
        /// Overrides call this after applying, so the next duplicate check compares against the
        /// value that was applied.
        /// </summary>
        public virtual void SetEvolutionnerLerpValue(float lerpValue)
        {
            previousLerpValue = lerpValue;
        }

        public virtual void SetOriginalValues()
        {

        }

        public virtual void ResetToOriginalValues()
        {

        }

        public TerraformStage GetStartTerraStage()
        {
            return startTerraformStage;
        }

        public TerraformStage GetStopTerraStage()
        {
            return stopTerraformStage;
        }
    }
}
