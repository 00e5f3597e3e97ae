/*
 * A GameEvent variant that switches objects on or off according to whether its story event has
 * fired, optionally destroying its own GameObject once it has.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class GameEventShowDependingOnStoryEvent : GameEvent
    {
        public List<GameObject> toShowWhenStoryEventIsSet;
        public List<GameObject> toHideWhenStoryEventIsSet;
        public bool completlyDestroyInsteadOfHiding;
        
        public override void UpdateEvent()
        {
            foreach(GameObject obj in toShowWhenStoryEventIsSet)
            {
                // Only an eventState of exactly 1 counts as fired. At Start's value of 0, the show
                // list is hidden and the hide list shown.
                obj.SetActive(eventState == 1);
            } 
            foreach(GameObject obj in toHideWhenStoryEventIsSet)
            {
                obj.SetActive(eventState != 1);
            }

            // Every call disables the component, so Update stops.
            this.enabled = false;
            if (completlyDestroyInsteadOfHiding && eventState == 1)
            {
                Destroy(gameObject);
            }
        }
        
        public override void AnEventHasBeenTriggered(StoryEventData _storyEvent)
        {
            if (_storyEvent == linkedStoryEvent)
            {
                // Sets the state to 1 before the base call enables the component.
                eventState = 1;
            }
            base.AnEventHasBeenTriggered(_storyEvent);
        }
    }
}
