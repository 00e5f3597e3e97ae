/*
 * Periodically shows a three-second low-energy cursor message. One second after Start, it fetches
 * the energy handler and starts an endless coroutine. The coroutine warns only when energy is
 * short and more than one constructed object exists, then waits checkEvery seconds.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class AlertNoEnergy : MonoBehaviour
    {
        private float checkEvery = 40;
        public Sprite noEnergyIcon;
        private RequireEnergyHandler requireEnergyHandler;
        private int onlyCheckIfLessThanObjects = 25;
        
        private void Start()
        {
            Invoke("LaunchAlertCheck", 1);
        }

        private void LaunchAlertCheck()
        {
            requireEnergyHandler = Managers.GetManager<RequireEnergyHandler>();
            StartCoroutine(CheckIfNoEnergy());
        }

        private IEnumerator CheckIfNoEnergy()
        {
            while (true)
            {
                if (!requireEnergyHandler.HasEnoughEnergy() && WorldObjectsHandler.Instance != null && WorldObjectsHandler.Instance.GetConstructedWorldObjects().Count > 1)
                {
                    Managers.GetManager<BaseHudHandler>().DisplayCursorText("Energy_Lack", 3f, "", "");
                    // Once constructed objects exceed 25, the interval rises from 40 to 60 seconds
                    // and is never lowered again.
                    if (WorldObjectsHandler.Instance.GetConstructedWorldObjects().Count>onlyCheckIfLessThanObjects){
                        checkEvery = 60;
                    }
                }
                yield return new WaitForSeconds(checkEvery);
            }
        }
    }
}
