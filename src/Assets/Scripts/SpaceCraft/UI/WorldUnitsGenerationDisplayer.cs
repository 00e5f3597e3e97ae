/*
 * Shows, at a fixed interval, each world unit's current rate per second in the text field at the
 * same index, with "/s" appended. The interval is 1 s by default. Fields stay unchanged until the
 * handler exists and its units are initialised.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace SpaceCraft
{
    public class WorldUnitsGenerationDisplayer : MonoBehaviour
    {
        public float updateInterval;
        public List<TextMeshProUGUI> textFields;
        public List<DataConfig.WorldUnitType> correspondingUnit;
        private WorldUnitsHandler worldUnitsHandler;

        void OnEnable()
        {
            if (updateInterval == 0) updateInterval = 1f;
            StartCoroutine(RefreshDisplay(updateInterval));
        }

        IEnumerator RefreshDisplay(float timeRepeat)
        {
            while (true)
            {
                // The handler is fetched again on each pass until it is found, then kept.
                if (worldUnitsHandler == null)
                    worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();

                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited())
                {
                    for (int i = 0; i < textFields.Count; i++)
                    {
                        WorldUnit worldUnit = worldUnitsHandler.GetUnit(correspondingUnit[i]);
                        if (worldUnit != null)
                            textFields[i].text = worldUnit.GetDisplayStringForValue(worldUnit.GetCurrentValuePersSec()) + "/s";
                    }
                }

                // A new WaitForSeconds is created on every pass.
                yield return new WaitForSeconds(timeRepeat);
            }
        }
    }
}
