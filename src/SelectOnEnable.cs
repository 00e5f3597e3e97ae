/*
 * On enable, registers a selectable with GamepadConfig as the start point for input changes,
 * replacing the current one or, with _additive, pushing onto it. The selectable is selected at
 * once when a controller is in use. _added prevents double registration, and OnDisable pops an
 * additive registration.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class SelectOnEnable : MonoBehaviour
    {
        [SerializeField] Selectable _toSelectOnEnable;
        [SerializeField] UnityEvent _backEvent;
        [SerializeField] bool _additive;
        [SerializeField] bool _selectFirstSelectable;
        bool _added;

        void Start()
        {
            // Retries registration in case GamepadConfig.Instance was still null when OnEnable
            // ran.
            OnEnable();
        }

        void OnEnable()
        {
            if (GamepadConfig.Instance == null || _added) return;
            var toSelect = _toSelectOnEnable;
            if (_selectFirstSelectable)
                toSelect = GetComponentInChildren<Selectable>();
            if(_additive)
                GamepadConfig.Instance.AddCurrentStartOnInputChange(toSelect, _backEvent.GetPersistentEventCount() > 0 ? Back : null);
            else
                GamepadConfig.Instance.SetCurrentStartOnInputChange(toSelect, _backEvent.GetPersistentEventCount() > 0 ? Back : null);
            if (GamepadConfig.Instance.GetIsUsingController() && toSelect != null)
                toSelect.Select();
            _added = true;
        }

        void OnDisable()
        {
            if(_additive && _added && GamepadConfig.Instance != null)
                GamepadConfig.Instance.PopCurrentStartOnInputChange();
            _added = false;
        }

        void Back(InputAction.CallbackContext a)
        {
            _backEvent?.Invoke();
        }
    }
}
