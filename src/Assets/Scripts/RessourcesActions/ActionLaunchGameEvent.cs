/*
 * Starts a GameEvent a set number of whole seconds after the player acts on this object. When no
 * event is assigned, the first hover searches the scene for the nearest one and keeps it. Hovering
 * shows the trigger text and gamepad hint, and hover-out or destruction clears them.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Giving a reference to a GameEvent
    /// When action is triggered, will wait delayInSec
    /// Then will launch the GameEvent
    /// </summary>
    public class ActionLaunchGameEvent : Actionnable
    {
        [Tooltip("If not set, will search for the closest game event in world")]
        public GameEvent gameEvent;
        public int delayInSec;

        private void Init()
        {
            // Only OnHover calls Init, so an unassigned event is found during a hover before
            // OnAction needs it; once found it is kept and the scene is not searched again.
            if(gameEvent == null)
            {
                // On prend l'evenement le plus proche
                GameEvent[] events = FindObjectsByType<GameEvent>(FindObjectsSortMode.None);
                // Events farther than this starting distance are never chosen, and with no events
                // in the scene gameEvent stays null.
                float minDist = 1000000000;

                foreach(GameEvent e in events)
                {
                    float dist = Vector3.Distance(gameObject.transform.position, e.gameObject.transform.position);
                    if (dist < minDist)
                    {
                        minDist = dist;
                        gameEvent = e;
                    }
                }

            }
        }

        public override void OnAction()
        {
            // Each action starts its own coroutine, so two actions within the delay launch the
            // event twice; base.OnAction runs right away, before the delay ends.
            StartCoroutine(WaitAndLaunchEvent());

            base.OnAction();
        }

        private IEnumerator WaitAndLaunchEvent()
        {
            yield return new WaitForSeconds(delayInSec);

            LaunchGameEvent();
        }

        private void LaunchGameEvent()
        {
            gameEvent.StartEvent();
        }

        public override void OnHover()
        {
            Init();

            if (!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText("UI_Trigger");
            }

            GamepadConfig.Instance.SetGamepadHintButtonVisible("Trigger", true);

            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode("UI_Trigger");

            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Trigger", false);
            }
        }
    }
}
