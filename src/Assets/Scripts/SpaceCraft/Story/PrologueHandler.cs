/*
 * In the prologue, shows an alert HUD while a chosen world unit is above a terraform stage's start
 * value, checking once per second; outside the prologue the HUD is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using SpaceCraft;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class PrologueHandler : MonoBehaviour
    {
        public TerraformStage prologueTerraformStage;
        public GameObject alertHud;
        
        /// <summary>
        /// Static, so the handler fetched in Start is shared by all instances.
        /// </summary>
        private static WorldUnitsHandler worldUnitsHandler;


        // Start is called before the first frame update
        void Start()
        {
            if (worldUnitsHandler == null) worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();

            if (GameConfig.IsPrologue)
            {
                StartCoroutine(SetAlertDisplay(1f));
            }
            else
            {
                Destroy(alertHud);
            }
        }

        private IEnumerator SetAlertDisplay(float timeRepeat)
        {
            while (true)
            {
                yield return new WaitForSeconds(timeRepeat);

                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited())
                {
                    // The comparison is strictly greater: with a start value of 1000 the alert
                    // stays hidden at 1000 and shows at 1000.5.
                    var arePlanetValueOkay = worldUnitsHandler.GetUnit(prologueTerraformStage.GetWorldUnitType()).GetValue() > prologueTerraformStage.GetStageStartValue();

                    alertHud.SetActive(arePlanetValueOkay);
                }
            }
        }
    }
}
