/*
 * Asset describing one tutorial step: what kind of step it is, the groups whose presence completes
 * it, and a door id used by panel steps. The three getters only return those fields, and the first
 * listed group is the one shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "TutorialStep", menuName = "Planet Crafter/TutorialStep", order = 0)]
    public class TutorialStep : ScriptableObject
    {
        public DataConfig.TutorialStepType tutorialStepType;
        [Tooltip("First group is the one displayed, but all of those groups can validate this tutorial step")]
        public List<GroupData> groupsData;
        public int doorId;

        public DataConfig.TutorialStepType GetTutorialStepType()
        {
            return this.tutorialStepType;
        }

        public List<GroupData> GetTutorialStepGroupsData()
        {
            return this.groupsData;
        }

        public int GetTutorialStepDoorId()
        {
            return this.doorId;
        }
    }
}
