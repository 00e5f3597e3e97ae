/*
 * Polls the base's energy world unit and pushes the result to every registered RequireEnergy. Once
 * the local player has started, a coroutine calls UpdateAllEnergyRequester every two seconds, and
 * energy counts as sufficient when the unit's value is increasing. Each requester registers itself
 * and is checked at once with the last known result. A HUD message and a sound play when the
 * result flips.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class RequireEnergyHandler : MonoBehaviour
    {
        private List<RequireEnergy> energyRequesters = new List<RequireEnergy>();
        private WorldUnit worldUnitEnergy;
        private BaseHudHandler hudHandler;
        /// <summary>
        /// Seconds between polling passes.
        /// </summary>
        private float autoCheckEvery = 2f;
        /// <summary>
        /// Lets the first alerting pass only record the state, so no message plays at startup.
        /// </summary>
        private bool first = true;
        /// <summary>
        /// Starts false, so requesters that register before the first pass are told there is no
        /// energy.
        /// </summary>
        private bool hasEnoughEnergy = false;

        void Start()
        {
            // Polling waits for the local player because each requester returns early while no
            // player exists.
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                StartCoroutine(CheckAndUpdateAllRequester(autoCheckEvery));
            });
            hudHandler = Managers.GetManager<BaseHudHandler>();
        }

        IEnumerator CheckAndUpdateAllRequester(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                UpdateAllEnergyRequester();
                yield return wait;
            }
        }

        public void UpdateAllEnergyRequester(bool alert = true)
        {
            // The energy unit is looked up only once units are initialised; until then a pass does
            // nothing.
            if (worldUnitEnergy == null && Managers.GetManager<WorldUnitsHandler>() != null && Managers.GetManager<WorldUnitsHandler>().AreUnitsInited())
                worldUnitEnergy = Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Energy);
            if (WorldObjectsHandler.Instance != null && worldUnitEnergy != null)
            {
                // Recomputes the per-second value before asking whether it is increasing.
                worldUnitEnergy.DefineFinalValuePerSec();
                bool _energyIsIncreasing = worldUnitEnergy.IsIncreasing();
                if (alert)
                {
                    // Must run before hasEnoughEnergy is overwritten, since it compares the old
                    // value with the new one.
                    AlertDependingOnEnergy(_energyIsIncreasing);
                }

                hasEnoughEnergy = _energyIsIncreasing;
                foreach (RequireEnergy requireEnergy in energyRequesters)
                {
                    // Destroyed requesters compare equal to null in Unity and are skipped, but
                    // they stay in the list.
                    if (requireEnergy != null)
                    {
                        requireEnergy.CheckEnergyStatus(hasEnoughEnergy);
                    }
                }
            }
        }

        public void AddToRequester(RequireEnergy _requireEnergy)
        {
            // Duplicate registrations are ignored, so each requester is checked once per pass.
            if (!energyRequesters.Contains(_requireEnergy))
            {
                energyRequesters.Add(_requireEnergy);
                _requireEnergy.CheckEnergyStatus(hasEnoughEnergy);
            }
        }

        /// <summary>
        /// Example: old false and new true plays the restored alert, while old true and new true
        /// plays nothing. Passes with alert false neither alert nor clear the first flag.
        /// </summary>
        private void AlertDependingOnEnergy(bool _energyIsIncreasing)
        {
            if (first)
            {
                first = false;
                return;
            }
            if (hasEnoughEnergy != _energyIsIncreasing)
            {
                if (_energyIsIncreasing)
                {
                    AlertEnergyRestored();
                }
                else
                {
                    AlertEnergyMissing();
                }
            }
        }

        private void AlertEnergyRestored()
        {
            hudHandler.DisplayCursorText("Energy_Restored", 3, "", "");
            Managers.GetManager<GlobalAudioHandler>().PlayEnergyRestored();
        }

        private void AlertEnergyMissing()
        {
            hudHandler.DisplayCursorText("Energy_Lack", 3, "", "");
            Managers.GetManager<GlobalAudioHandler>().PlayEnergyLack();
        }

        public bool HasEnoughEnergy()
        {
            return hasEnoughEnergy;
        }
    }
}
