/*
 * Maps input actions to UnityEvents. On enable each action is enabled and its performed callback
 * routed to Process, which invokes the matching event and then ignores all input for _coolDown
 * real-time seconds. Handlers are removed on disable, so re-enabling does not stack subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace SpaceCraft
{
    public class GamepadEvents : MonoBehaviour
    {
        [SerializeField] private List<Event> _gamepadEvents = new List<Event>();
        [SerializeField] private float _coolDown = 0.1f;
        private bool _blocked;

        private void OnEnable()
        {
            _blocked = false;
            foreach (var gamepadEvent in _gamepadEvents)
            {
                gamepadEvent.input.action.Enable();
                gamepadEvent.input.action.performed += Process;
            }
        }

        private void Process(InputAction.CallbackContext context)
        {
            // Input is dropped during the cooldown or when the gamepad option is turned off.
            if (_blocked || GameOptionsUtility.GameOption.Get<GameOptionsUtility.ControlOption>().gamepadDisabled)
                return;

            foreach (var gamepadEvent in _gamepadEvents)
            {
                // Only the first entry for the action fires.
                if (gamepadEvent.input.action == context.action)
                {
                    gamepadEvent.inputEvent.Invoke();
                    _blocked = true;
                    // Coroutines can't start on an inactive object, so if the event deactivated
                    // this object the loop exits and _blocked stays set until OnEnable clears it.
                    if (!gameObject.activeInHierarchy)
                        break;
                    StartCoroutine(WaitForCooldown());
                    return;
                }
            }
        }

        private IEnumerator WaitForCooldown()
        {
            // Real-time wait, so the cooldown still ends while Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(_coolDown);
            _blocked = false;
        }

        private void OnDisable()
        {
            StopAllCoroutines();
            OnDestroy();
        }

        private void OnDestroy()
        {
            foreach (var gamepadEvent in _gamepadEvents)
                gamepadEvent.input.action.performed -= Process;
        }

        [System.Serializable]
        private struct Event
        {
            public InputActionReference input;
            public UnityEvent inputEvent;
        }
    }
}
