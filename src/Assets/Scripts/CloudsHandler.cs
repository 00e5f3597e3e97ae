/*
 * Drives cloud particle emission from a world unit's value. Once a second it reads the unit tied
 * to startCloudsTerraStage, and above 70% of fullCloudsTerraStage's start value it scales the rate
 * of every listed particle system from 0 to 5. Polling stops once the full value is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class CloudsHandler : MonoBehaviour
    {
        public TerraformStage startCloudsTerraStage;
        public TerraformStage fullCloudsTerraStage;
        public List<ParticleSystem> cloudsParticles;
        
        
        private float checkEvery = 1f;
        private WorldUnitsHandler worldUnitsHandler;
        private float maxEmissionClouds = 5f;
        
        private void Start()
        {
            // Clouds stay hidden until the coroutine sets a rate.
            SetCloudsRate(0);
            StartCoroutine(UpdateCloudsEmissionRate(checkEvery));
        }

        private IEnumerator UpdateCloudsEmissionRate(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);


            while (true)
            {
                // Retried on each tick until the manager is available.
                if (worldUnitsHandler == null)
                    worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();

                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited())
                {
                    float oxygenValue = worldUnitsHandler.GetUnit(startCloudsTerraStage.GetWorldUnitType()).GetValue();

                    float fullCloudsOxygenValue = fullCloudsTerraStage.GetStageStartValue();

                    // A full start value of 1000 gives a floor of 700, and a unit value of 850
                    // maps to 0.5 and a rate of 2.5. Below the floor, the rate keeps its last set
                    // value.
                    float minClouds = fullCloudsOxygenValue * 0.7f;
                    
                    if (oxygenValue > minClouds)
                    {
                        float oxygenValueLerp = Mathf.InverseLerp(minClouds, fullCloudsOxygenValue, oxygenValue);
                        float valueToSet = Mathf.Lerp(0, maxEmissionClouds, oxygenValueLerp);
                        SetCloudsRate(valueToSet);

                        if (oxygenValueLerp >= 1)
                        {
                            // InverseLerp clamps, so this triggers at or above the full value; it
                            // stops every coroutine on this component, and the rate stays at 5.
                            StopAllCoroutines();
                        }
                    }
                }
                
                yield return wait;
            }
        }

        private void SetCloudsRate(float _rate)
        {
            foreach (ParticleSystem particles in cloudsParticles)
            {
                var emission = particles.emission;
                emission.rateOverTime = _rate;
            }
        }
    }
}
