/*
 * Plays a one-shot scene event tied to a story event. While eventState runs from 0 to 1 it plays
 * sounds and particles, enables objects and shakes the player camera, then stops. Start resets the
 * state, disables the component so Update sleeps, and polls the StoryEventsHandler until it is
 * ready. It then registers with the handler and jumps straight to the end state if the story event
 * already fired. When the handler later reports the linked story event through
 * AnEventHasBeenTriggered, the component is enabled and Update advances the state each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class GameEvent : MonoBehaviour
    {
        public float eventSpeed;
        [Range(0f, 1f)] public float eventState;
        public float screenShake;
        public List<ParticleSystem> particlesOnEvent;
        public List<AudioSource> soundsOnEvent;
        public List<GameObject> enableOnEvent;
        public StoryEventData linkedStoryEvent;

        /// <summary>
        /// Static, so shared by every GameEvent. The handler is looked up once, and the camera
        /// shake is reassigned by each registered callback.
        /// </summary>
        private static StoryEventsHandler storyEventsHandler;
        private static PlayerCameraShake playerCameraShake;
        private IEnumerator checkIfAlreadyTriggered;

        public void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(
                () =>
                {
                    playerCameraShake = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerCameraShake();
                });
            eventState = 0;
            UpdateEvent();
            // Keeps Update from running until the linked story event triggers.
            this.enabled = false;
            if (linkedStoryEvent != null)
            {
                checkIfAlreadyTriggered = CheckIfAlreadyTriggered(0.1f);
                StartCoroutine(checkIfAlreadyTriggered);
            }
        }
        
        private IEnumerator CheckIfAlreadyTriggered(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                // Polls every timeRepeat seconds, because the handler may not exist or be ready
                // when Start runs.
                if (storyEventsHandler == null)
                {
                    storyEventsHandler = Managers.GetManager<StoryEventsHandler>();
                } 
                if (storyEventsHandler != null && storyEventsHandler.GetHasInitedStoryEvent())
                {
                    storyEventsHandler.RegisterGameEvent(this);
                    if (storyEventsHandler.EventHasBeenTriggered(linkedStoryEvent))
                    {
                        // A story event triggered earlier applies the end state at once, without
                        // playing the transition.
                        eventState = 1f;
                        UpdateEvent();
                    }

                    this.enabled = false;
                    StopCoroutine(checkIfAlreadyTriggered);
                }

                yield return wait;
            }
        }

        private void Update()
        {
            // Nothing happens, not even advancing, until the local player's camera shake is known.
            if (playerCameraShake == null)
            {
                return;
            }

            // Example: an eventSpeed of 0.5 takes about two seconds from 0 to 1. The value can
            // pass 1 on the last frame.
            eventState += eventSpeed * Time.deltaTime;

            if(screenShake > 0 && eventState < 0.1f)
            {
                // Shaking is requested every frame during the first tenth of the event.
                playerCameraShake.SetShaking(true, screenShake, 0f);
            }
            if(eventState >= 0.95f)
            {
                foreach (var sound in soundsOnEvent)
                {
                    if (sound != null)
                    {
                        // From 0.95 on, each sound loses Time.deltaTime of volume per frame,
                        // fading out over the last stretch.
                        sound.volume -= Time.deltaTime;
                    }
                }
                playerCameraShake.SetShaking(false);
            }
            if (eventState >= 1f)
            {
                StopEvent();
                this.enabled = false;
            }

            UpdateEvent();
        }

        public virtual void AnEventHasBeenTriggered(StoryEventData storyEvent)
        {
            if (storyEvent == linkedStoryEvent)
            {
                this.enabled = true;
            }
        }

        /// <summary>
        /// Does nothing until the polling coroutine has found the handler.
        /// </summary>
        public void StartEvent()
        {
            if (storyEventsHandler != null)
            {
                storyEventsHandler.LaunchSpecificStoryEventEvent(linkedStoryEvent);
            }
        }

        /// <summary>
        /// Can run every frame, because each effect starts only if it is not already running.
        /// Entries of particlesOnEvent and enableOnEvent are not null-checked, so those lists must
        /// not hold empty slots.
        /// </summary>
        public virtual void OnEventUpdating()
        {
            foreach (var sound in soundsOnEvent)
            {
                if (sound != null && sound.isPlaying == false)
                {
                    sound.Play();
                }
            }
            foreach (var particle in particlesOnEvent)
            {
                if (particle.isPlaying == false)
                {
                    particle.Play();
                }
            }
            foreach (var obj in enableOnEvent)
            {
                if (obj.activeInHierarchy == false)
                {
                    obj.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Objects in enableOnEvent stay active after the event ends.
        /// </summary>
        private void StopEvent()
        {
            foreach (var sound in soundsOnEvent)
            {
                if (sound != null)
                {
                    sound.Stop();
                }
            }
            foreach (var particle in particlesOnEvent)
            {
                particle.Stop();
            }
        }

        public virtual void UpdateEvent()
        {
            // Effects run only strictly between 0 and 1, so the reset in Start and a jump to
            // exactly 1 trigger none of them.
            if (eventState > 0 && eventState < 1)
            {
                OnEventUpdating();
            }
        }

        private void OnDestroy()
        {
            if (storyEventsHandler != null)
            {
                storyEventsHandler.UnRegisterGameEvent(this);
            }
        }
    }
}
