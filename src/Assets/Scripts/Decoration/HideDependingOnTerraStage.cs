/*
 * Decides once, after world units are initialized, whether a decoration is hidden, by comparing
 * the value of a terraform stage's unit with that stage's start value.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class HideDependingOnTerraStage : MonoBehaviour
    {
        public bool hideIfGreater;
        public bool hideIfLesser;
        public TerraformStage terraformStage;

        /// <summary>
        /// Shared by every instance and looked up lazily, because the manager may not exist yet.
        /// </summary>
        static WorldUnitsHandler worldUnitsHandler;

        void Awake()
        {
            if (hideIfLesser)
            {
                // Starts hidden and is shown again only if neither value check below hides it.
                gameObject.SetActive(false);
            }
            // The coroutine runs on the positioning manager because a deactivated GameObject
            // cannot run its own coroutines.
            Managers.GetManager<WorldUnitPositioningHandler>().StartCoroutine(TryToHide(.1f));
        }

        public IEnumerator TryToHide(float timeRepeat, bool showIfNotHidden = false)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                if (worldUnitsHandler == null)
                {
                    worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                }
                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited())
                {
                    // The comparisons are strict, so a value exactly equal to the stage start
                    // hides in neither direction.
                    if (hideIfGreater && worldUnitsHandler.GetUnit(terraformStage.GetWorldUnitType()).GetValue() > terraformStage.GetStageStartValue())
                    {
                        gameObject.SetActive(false);
                        break;
                    }
                    if (hideIfLesser && worldUnitsHandler.GetUnit(terraformStage.GetWorldUnitType()).GetValue() < terraformStage.GetStageStartValue())
                    {
                        gameObject.SetActive(false);
                        break;
                    }
                    
                    // Without hideIfLesser or showIfNotHidden, the active state is left as it was.
                    if (!showIfNotHidden && !hideIfLesser)
                    {
                        break;
                    }
                    gameObject.SetActive(true);
                    break;
                }
                yield return wait;
            }
        }
    }
}
