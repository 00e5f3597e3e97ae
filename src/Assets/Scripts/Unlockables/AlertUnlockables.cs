/*
 * Announces groups that become unlocked as world units rise. Start waits one second before
 * launching a coroutine. The coroutine waits for game settings, then stops outside the editor when
 * everything is unlocked or crafting is free. Otherwise, every two seconds it asks
 * UnlockingHandler for the groups already unlocked under eight unit types. The first pass only
 * records what is unlocked at load, and later passes pop up each group not seen before.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class AlertUnlockables : MonoBehaviour
    {
        private float checkEvery = 2;
        /// <summary>
        /// This list only grows, so a recorded group is never announced again.
        /// </summary>
        private List<Group> previouslyKnowUnlockedGroups = new List<Group>();
        private List<WorldUnitType> worldUnitsToCheck;
        private bool hasInited = false;
        private UnlockingHandler unlockingHandler;

        private void Start()
        {
            this.unlockingHandler = Managers.GetManager<UnlockingHandler>();
            // The method is invoked by its name, so renaming LaunchAlertCheck means the check is
            // never launched.
            base.Invoke("LaunchAlertCheck", 1);
        }

        private void LaunchAlertCheck()
        {
            this.worldUnitsToCheck = new List<WorldUnitType>
            {
                WorldUnitType.Heat,
                WorldUnitType.Oxygen,
                WorldUnitType.Pressure,
                WorldUnitType.Plants,
                WorldUnitType.Insects,
                WorldUnitType.Animals,
                WorldUnitType.Biomass,
                WorldUnitType.Terraformation
            };

            base.StartCoroutine(this.CheckIfNewUnlockableUnlocked(this.checkEvery));
        }

        private IEnumerator CheckIfNewUnlockableUnlocked(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            // wait a little so gamesettings are properly initied
            while (Managers.GetManager<GameSettingsHandler>() == null || Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings() == null)
            {
                // Waits one frame at a time instead of the two-second wait, so checking starts as
                // soon as settings exist.
                yield return null;
            }

            if (!Application.isEditor && Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetEverythingUnlocked())
            {
                yield break;
            }

            if (!Application.isEditor && Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft())
            {
                yield break;
            }

            while (true)
            {
                foreach (WorldUnitType worldUnitType in this.worldUnitsToCheck)
                {
                    // Returns the groups whose unlock threshold this unit has already reached,
                    // sorted by threshold.
                    List<Group> unlockableUnderThisWorldType = this.unlockingHandler.GetUnlockableGroupsUnderUnit(worldUnitType);
                    foreach (Group unlockableGroup in unlockableUnderThisWorldType)
                    {
                        if (this.previouslyKnowUnlockedGroups.Contains(unlockableGroup))
                        {
                            continue;
                        }
                        // False on the first pass, so groups unlocked before the game loaded are
                        // recorded without popups.
                        if (this.hasInited)
                        {
                            Managers.GetManager<PopupsHandler>().PopNewUnlockable(unlockableGroup);
                        }
                        this.previouslyKnowUnlockedGroups.Add(unlockableGroup);
                    }
                }
                this.hasInited = true;
                yield return wait;
            }
        }

        public void TotallyStopAlerts()
        {
            base.StopAllCoroutines();
        }
    }
}
