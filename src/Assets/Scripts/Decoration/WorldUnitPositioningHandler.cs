/*
 * Keeps the registered WorldUnitPositioning components and, once world units are initialized,
 * calls UpdateEvolutionPositioning on each at a fixed interval.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldUnitPositioningHandler : MonoBehaviour
    {
        float updateEveryPositioningsEvery = 2;
        List<WorldUnitPositioning> allWorldUnitPositionings = new List<WorldUnitPositioning>();

        private void Start()
        {
            // The 2-second default is adjusted by the performance level before the coroutine
            // starts, and later changes to the field have no effect.
            updateEveryPositioningsEvery = Performances.ReduceFloatAccordingToLevel(updateEveryPositioningsEvery, Performances.ReduceRatio.High);
            StartCoroutine(UpdateAllPositionings(updateEveryPositioningsEvery));
        }

        public void AddToPositionings(WorldUnitPositioning _worldUnitPositioning)
        {
            allWorldUnitPositionings.Add(_worldUnitPositioning);
        }

        public void RemoveFromPositionings(WorldUnitPositioning _worldUnitPositioning)
        {
            allWorldUnitPositionings.Remove(_worldUnitPositioning);
        }

        IEnumerator UpdateAllPositionings(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            WorldUnitsHandler manager = Managers.GetManager<WorldUnitsHandler>();
            // Polls every frame until the units manager exists and is initialized, so positionings
            // are not updated before their data is ready.
            while (manager == null || !manager.AreUnitsInited())
            {
                manager = Managers.GetManager<WorldUnitsHandler>();
                yield return null;
            }

            while (true)
            {
                // Registration order is update order, and a component is updated for as long as it
                // stays in the list.
                foreach (WorldUnitPositioning worldUnitPositioning in allWorldUnitPositionings)
                {
                    worldUnitPositioning.UpdateEvolutionPositioning();
                }
                yield return wait;
            }
        }
    }
}
