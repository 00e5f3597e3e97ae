/*
 * Asset describing one story event. It holds the start message, whether the event may repeat, its
 * chance to be picked, the terraform stages bounding it, prerequisite events and constructed
 * groups, an optional weather event and a group to unlock. Getters expose these to
 * StoryEventsHandler, and the last two methods find that handler in the loaded scene to look up or
 * launch this event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "StoryEventData", menuName = "Planet Crafter/StoryEventData", order = 0)]
    public class StoryEventData : ScriptableObject
    {
        public string id;
        public MessageData messageDataStart;

        [Tooltip("This event can only happen once")]
        public bool canOnlyBeTriggerdOnce;
        
        /// <summary>
        /// The value is compared against a roll from 0 to 99, so 100 always passes.
        /// </summary>
        [Range(0,100), Tooltip("If chance to appear is less than 100, when this event will be tried to be picked, it will have chanceToAppear to be picked")]
        public int chanceToAppear = 100;

        
        [Tooltip("Event can start after TerraformStage startvalue")]
        public TerraformStage startTerraformStage;

        [Tooltip("Event wont start after TerraformStage startvalue")]
        public TerraformStage stopTerraformStage;
        
        
        [Tooltip("The event can only launch if all events have already been triggered")]
        public List<StoryEventData> onlyIfAllEventsHaveTriggered;
        
        [Tooltip("The event can only launch if all groups have been constructed")]
        public List<GroupDataConstructible> onlyIfGroupsConstructed;

        public MeteoEventData meteoDataEvent;

        public GroupData unlockGroupOnReceive;

        public bool available;

        public TerraformStage GetStoryEventStartTerraformStage()
        {
            return startTerraformStage;
        }

        public TerraformStage GetStoryEventStopTerraformStage()
        {
            return stopTerraformStage;
        }

        public MessageData GetStoryEventMessageDataStart()
        {
            return messageDataStart;
        }

        public MeteoEventData GetStoryMeteoEvent()
        {
            return meteoDataEvent;
        }

        public int GetChanceToAppear()
        {
            return chanceToAppear;
        }

        /// <summary>
        /// Inverts the inspector flag, so false there means the event may repeat.
        /// </summary>
        public bool CanBeTriggeredMultipleTimes()
        {
            return !canOnlyBeTriggerdOnce;
        }

        public List<GroupDataConstructible> GetOnlyIfGroupsConstructed()
        {
            return onlyIfGroupsConstructed;
        }

        public List<StoryEventData> GetOnlyIfAllHaveTriggered()
        {
            return onlyIfAllEventsHaveTriggered;
        }

        public GroupData GetUnlockGroupOnReceive()
        {
            return unlockGroupOnReceive;
        }

        public void AvailabilityCheck()
        {
            // True when the handler finds an event with this id in its automatic or manual lists;
            // those lists must already be set.
            available = (bool) FindFirstObjectByType<StoryEventsHandler>().GetStoryEventDataViaId(id);
        }

        public void ActivateEvent()
        {
            // Goes through the handler, so a call made on a client is forwarded to the server.
            FindFirstObjectByType<StoryEventsHandler>().LaunchSpecificStoryEventEvent(this);
        }
    }
}
