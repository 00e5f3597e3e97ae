/*
 * While enabled, refreshes each text field at a fixed interval with the current value of the world
 * unit at the same index in correspondingUnit. The handler is looked up lazily and fields are
 * skipped until its units are initialised. OnDisable stops the coroutine, so re-enabling starts
 * exactly one new one.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class WorldUnitsDisplayer : MonoBehaviour
    {
        public float updateInterval;
        public List<TextMeshProUGUI> textFields;
        public List<DataConfig.WorldUnitType> correspondingUnit;
        private WorldUnitsHandler worldUnitsHandler;

        void OnEnable()
        {
            // An unset interval of 0 becomes 0.1 s and keeps that value for later enables.
            if (updateInterval == 0) updateInterval = 0.1f;
            StartCoroutine(RefreshDisplay(updateInterval));
        }

        IEnumerator RefreshDisplay(float timeRepeat)
        {
            // One WaitForSeconds is created and reused on every pass.
            var wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                if (worldUnitsHandler == null)
                    worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();

                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited())
                {
                    for (int i = 0; i < textFields.Count; i++)
                    {
                        // Fields and units are paired by index, so correspondingUnit needs at
                        // least as many entries as textFields.
                        WorldUnit worldUnit = worldUnitsHandler.GetUnit(correspondingUnit[i]);
                        if (worldUnit != null)
                            textFields[i].text = worldUnit.GetValueString();
                    }
                }
                yield return wait;
            }
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }
    }
}
