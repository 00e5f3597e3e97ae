/*
 * Receives the evolution assets, initializes each one and saves its original values, then every 30
 * seconds tells each how far the world has moved between its start and stop stages, and restores
 * the originals when destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class TerraformationEvolutionnersHandler : NetworkBehaviour
    {
        float _evolveCheckEvery = 30;
        List<TerraformationEvolutionnerData> _allEvolutionners;
        WorldUnitsHandler _worldUnitsHandler;

        public void AddTerraformationEvolutionners(List<TerraformationEvolutionnerData> evolutionners)
        {
            _allEvolutionners = evolutionners;
            _worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            foreach (TerraformationEvolutionnerData evolutionner in _allEvolutionners)
            {
                evolutionner.InitEvolutionner();
                evolutionner.SetOriginalValues();
            }

            // The first pass runs at once, and later passes follow every _evolveCheckEvery
            // seconds.
            StartCoroutine(ComputeEvolutionners(_evolveCheckEvery));
        }

        IEnumerator ComputeEvolutionners(float timeRepeat)
        {
            while (true)
            {
                foreach (TerraformationEvolutionnerData evolutionner in _allEvolutionners)
                {
                    DataConfig.WorldUnitType worldUnitType = evolutionner.GetStartTerraStage().GetWorldUnitType();
                    // InverseLerp clamps to 0–1 and uses the start stage's unit type for both
                    // bounds; for example, bounds 100 and 300 with a value of 200 give 0.5.
                    float lerpValue = Mathf.InverseLerp(evolutionner.GetStartTerraStage().GetStageStartValue(), evolutionner.GetStopTerraStage().GetStageStartValue(), _worldUnitsHandler.GetUnit(worldUnitType).GetValue());
                    evolutionner.SetEvolutionnerLerpValue(lerpValue);
                }
                yield return new WaitForSeconds(timeRepeat);  
            }
        }

        public override void OnDestroy()
        {
            // Nothing needs restoring if no evolutionners were ever added.
            if (_allEvolutionners == null)
            {
                return;
            }
            foreach (TerraformationEvolutionnerData evolutionner in _allEvolutionners)
            {
                // Puts back what SetOriginalValues saved.
                evolutionner.ResetToOriginalValues();
            }
            base.OnDestroy();
        }
    }
}
