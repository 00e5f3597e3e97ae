/*
 * Builds the base environment layer. It blends the planet's start and end settings by how close
 * the Terraformation unit is to the blue-sky stage, then blends that toward the night settings by
 * the day/night value, and submits the result to EnvironmentUpdater. InitEnvironmentGlobalValues
 * must run first, because it starts the polling coroutine.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class EnvironmentGlobalValues : MonoBehaviour
    {
        [Tooltip("Global environment get update every X seconds")]
        public float updateTimer;
        public TerraformStage blueSkyTerraformStage;

        EnvironmentVolumeVariables envDataStart;
        EnvironmentVolumeVariables envDataEnd;
        EnvironmentVolumeVariables envDataNight;
        EnvironmentVolumeVariables envDataFinalGlobal;
        EnvironmentUpdater environmentUpdater;
        EnvironmentDayNightCycle environmentDayNightCycle;
        WorldUnitsHandler worldUnitsHandler;

        /// <summary>
        /// No real reading can equal these values, so the first ready pass always submits.
        /// </summary>
        float previousTerraformationIndex = 999;
        float previousDayNightLerpValue = 999;

        public void InitEnvironmentGlobalValues(PlanetData planetData)
        {
            envDataStart = planetData.GetEnvDataStart();
            envDataEnd = planetData.GetEnvDataEnd();
            envDataNight = planetData.GetEnvDataNight();
            envDataFinalGlobal = ScriptableObject.CreateInstance<EnvironmentVolumeVariables>();
            // Priority -1 sorts this layer ahead of any priority 0 or higher in the updater's
            // ascending stack, where index 0 is the base.
            envDataFinalGlobal.priority = -1;
            environmentUpdater = Managers.GetManager<EnvironmentUpdater>();
            
            StartCoroutine(UpdateEnvironmentBaseValues());
        }

        IEnumerator UpdateEnvironmentBaseValues()
        {
            WaitForSeconds wait = new WaitForSeconds(updateTimer);

            while (true)
            {
                if (worldUnitsHandler == null)
                {
                    worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                }
                if (environmentDayNightCycle == null)
                {
                    environmentDayNightCycle = Managers.GetManager<EnvironmentDayNightCycle>();
                }
                // Waits until the cycle is spawned before reading its networked value.
                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited() && environmentDayNightCycle != null && environmentDayNightCycle.IsSpawned)
                {
                    // Example: a blue-sky start value of 1000 and Terraformation at 250 give 0.25,
                    // clamped to 0–1.
                    float terraformationIndex = Mathf.InverseLerp(0, blueSkyTerraformStage.GetStageStartValue(), worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Terraformation).GetValue());
                    float dayNightLerpValue = environmentDayNightCycle.GetDayNightLerpValue();
                    if (terraformationIndex != previousTerraformationIndex || dayNightLerpValue != previousDayNightLerpValue)
                    {
                        EnvironmentVolumeLerper.LerpEnvironmentVariables(envDataFinalGlobal, envDataStart, envDataEnd, terraformationIndex);
                        // The day/night value from 0 to 100 is scaled to 0–1 for the night blend.
                        EnvironmentVolumeLerper.LerpEnvironmentVariables(envDataFinalGlobal, envDataFinalGlobal, envDataNight, dayNightLerpValue/100);
                        // A fixed id makes the updater replace this entry each time instead of
                        // adding another.
                        envDataFinalGlobal.id = "BaseValues";
                        environmentUpdater.SetVolumeData(envDataFinalGlobal);
                        previousTerraformationIndex = terraformationIndex;
                        previousDayNightLerpValue = dayNightLerpValue;
                    }
                }
                yield return wait;
            }
        }

    }
}
