// Stand-in for UnityEngine.InputSystem.UI.InputSystemUIInputModule (Unity's Input System): beside the event system, it
// hands the UI actions to the selected object: a push of the move action (the pad's stick) moves the selection to the
// neighbour that way (Selectable's navigation), the submit action presses the selected button; while enabled, it keeps
// the actions it uses (move, submit, cancel) enabled.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : UIBehaviour
    {
        private InputActionReference _move;
        private InputActionReference _submit;
        private InputActionReference _cancel;
        private readonly System.Collections.Generic.List<InputAction> _enabledActions = new System.Collections.Generic.List<InputAction>();

        public InputActionReference move
        {
            get { return _move; }
            set
            {
                Hook(_move, value, OnMove);
                _move = value;
            }
        }

        public InputActionReference submit
        {
            get { return _submit; }
            set
            {
                Hook(_submit, value, OnSubmit);
                _submit = value;
            }
        }

        // Held only (the selected object gets no cancel event here); enabled with the others.
        public InputActionReference cancel
        {
            get { return _cancel; }
            set
            {
                _cancel = value;
                EnableActions();
            }
        }

        // Like the module, the actions it uses are enabled while it is (those it found off go off with it).
        private void OnEnable()
        {
            EnableActions();
        }

        private void OnDisable()
        {
            foreach (InputAction action in _enabledActions)
            {
                action.Disable();
            }
            _enabledActions.Clear();
        }

        private void EnableActions()
        {
            foreach (InputActionReference reference in new[] { _move, _submit, _cancel })
            {
                if (isActiveAndEnabled && reference != null && !reference.action.enabled)
                {
                    reference.action.Enable();
                    _enabledActions.Add(reference.action);
                }
            }
        }

        private void Hook(InputActionReference previous, InputActionReference next, System.Action<InputAction.CallbackContext> handler)
        {
            if (previous != null)
            {
                previous.action.performed -= handler;
            }
            if (next != null)
            {
                next.action.performed += handler;
            }
            EnableActions();
        }

        private void OnDestroy()
        {
            move = null;
            submit = null;
            cancel = null;
        }

        private static Selectable Selected()
        {
            EventSystem eventSystem = EventSystem.current;
            GameObject selected = eventSystem != null ? eventSystem.currentSelectedGameObject : null;
            return selected != null && selected.activeInHierarchy ? selected.GetComponent<Selectable>() : null;
        }

        private void OnMove(InputAction.CallbackContext context)
        {
            Vector2 direction = context.ReadValue<Vector2>();
            Selectable selected = Selected();
            if (!isActiveAndEnabled || selected == null || direction.sqrMagnitude <= 0f)
            {
                return;
            }
            Selectable next = Mathf.Abs(direction.x) > Mathf.Abs(direction.y)
                ? (direction.x > 0f ? selected.FindSelectableOnRight() : selected.FindSelectableOnLeft())
                : (direction.y > 0f ? selected.FindSelectableOnUp() : selected.FindSelectableOnDown());
            if (next != null)
            {
                next.Select();
            }
        }

        private void OnSubmit(InputAction.CallbackContext context)
        {
            Button button = isActiveAndEnabled && Selected() != null ? Selected().GetComponent<Button>() : null;
            if (button != null)
            {
                button.OnSubmit(null);
            }
        }
    }
}
