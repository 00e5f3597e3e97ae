/*
 * Periodically works out which global terraform stage the terraformation value has reached, which
 * stage comes next, and how far the value has progressed toward it. A coroutine polls every
 * updateInterval seconds, at least 0.1, and recomputes once the world units exist; the getters
 * return the latest results.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class TerraformStagesHandler : MonoBehaviour
    {
        public float updateInterval;

        public List<TerraformStage> allGlobalTerraStage;

        private WorldUnitsHandler worldUnitsHandler;

        private TerraformStage currentGlobalStage;
        private TerraformStage nextGlobalStage;
        /// <summary>
        /// Percentage of the way from the current stage's start to the next stage's start.
        /// </summary>
        private float nextStageCompletion;


        // Start is called before the first frame update
        void Start()
        {
            if (updateInterval <= 0.1f) updateInterval = 0.1f;

            StartCoroutine(ComputeGlobalStages(updateInterval));
        }

        private IEnumerator ComputeGlobalStages(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                if (worldUnitsHandler == null) worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();

                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited())
                {
                    SetCurrentAndNextGlobalStages();
                }

                yield return wait;
            }
        }

        /// <summary>
        /// The current stage is the one with the highest start value not above the terraformation
        /// value, and the next is the one with the lowest start above it; on equal start values the
        /// later entry wins for current and the earlier for next. With stages at 0, 1000 and 5000
        /// and a value of 2000, current is 1000, next is 5000, and completion is (2000 - 1000) /
        /// (5000 - 1000) * 100 = 25.
        /// </summary>
        private void SetCurrentAndNextGlobalStages()
        {
            var worldValue = worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Terraformation);

            if (worldValue == null) return;

            var currentValue = worldValue.GetValue();

            var currentStageStartValue = 0f;
            var nextStageStartValue = float.MaxValue;
            nextGlobalStage = null;

            foreach (var stage in allGlobalTerraStage)
            {
                if (currentValue >= stage.GetStageStartValue() && stage.GetStageStartValue() >= currentStageStartValue)
                {
                    currentGlobalStage = stage;
                    currentStageStartValue = stage.GetStageStartValue();
                }

                if (currentValue < stage.GetStageStartValue() && stage.GetStageStartValue() < nextStageStartValue)
                {
                    nextGlobalStage = stage;
                    nextStageStartValue = stage.GetStageStartValue();
                }
            }

            // Past the last stage, next is null and completion keeps its previous value.
            if (nextGlobalStage == null) return; //end of story

            nextStageCompletion = (currentValue - currentGlobalStage.GetStageStartValue()) /
                                  (nextGlobalStage.GetStageStartValue() - currentGlobalStage.GetStageStartValue()) *
                                  100;
        }

        public TerraformStage GetCurrentGlobalStage()
        {
            return currentGlobalStage;
        }

        public TerraformStage GetNextGlobalStage()
        {
            return nextGlobalStage;
        }

        public float GetNextGlobalStageCompletion()
        {
            return nextStageCompletion;
        }

        public List<TerraformStage> GetAllTerraGlobalStages()
        {
            return allGlobalTerraStage;
        }
    }
}
