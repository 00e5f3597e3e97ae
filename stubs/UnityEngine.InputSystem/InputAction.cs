// Stand-in for UnityEngine.InputSystem.InputAction (Unity Input System): an action that reads, and calls back on, the value of its control.
// Stand-in only: Press(), Release() and SetValue() act as the player working the action's control.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        // Actuation from which a button counts as pressed (the Input System's default press point).
        private const float PressPoint = 0.5f;

        private readonly string _name;
        private readonly InputActionType _type;
        private readonly List<InputBinding> _bindings = new List<InputBinding>();
        private InputActionMap _actionMap;
        private bool _enabled;
        private object _value;
        private bool _inProgress;
        private bool _pressed;
        private InputControl _activeControl;
        private object _controlValue;
        private InputControl _control;
        private int _pressedFrame = -1;
        private int _performedFrame = -1;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            _name = name;
            _type = type;
            if (binding != null)
            {
                AddBinding(binding);
            }
        }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public string name => _name;

        public InputActionType type => _type;

        public bool enabled => _enabled;

        public InputActionMap actionMap => _actionMap;

        public InputControl activeControl => _activeControl;

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(_bindings.ToArray());

        internal List<InputBinding> bindingList => _bindings;

        public void AddBinding(string path)
        {
            _bindings.Add(new InputBinding(path));
        }

        public void Enable()
        {
            _enabled = true;
            // The initial state check of a value action: a control still held acts at once.
            if (_type == InputActionType.Value && Magnitude(_controlValue) > 0f)
            {
                SetValue(_controlValue, _control);
            }
        }

        public void Disable()
        {
            if (!_enabled)
            {
                return;
            }
            // Disabling an action that is in progress cancels it.
            bool wasInProgress = _inProgress;
            ResetState();
            if (wasInProgress)
            {
                Raise(canceled, null);
                PlayerInput.OnActionTriggered(this, null, true);
            }
            _enabled = false;
        }

        public TValue ReadValue<TValue>()
        {
            return ConvertValue<TValue>(_value);
        }

        public bool IsPressed()
        {
            return _pressed;
        }

        public bool WasPressedThisFrame()
        {
            return _pressedFrame == InputSystem.frame;
        }

        public bool WasPerformedThisFrame()
        {
            return _performedFrame == InputSystem.frame;
        }

        // Stand-in: pushes the control fully (a key or button held down), by default on the keyboard.
        public void Press(InputControl control = null)
        {
            SetValue(1f, control);
        }

        // Stand-in: lets the control go back to rest.
        public void Release()
        {
            SetValue(null, _activeControl);
        }

        // Stand-in: moves the control to a value (float for buttons and axes, Vector2 for sticks and the mouse delta;
        // null or zero is rest). Ignored while the action or the control's device is disabled.
        public void SetValue(object value, InputControl control = null)
        {
            if (control == null)
            {
                control = Keyboard.current;
            }
            _controlValue = value;
            _control = control;
            if (!_enabled || (control != null && !control.device.enabled))
            {
                return;
            }

            float magnitude = Magnitude(value);
            object previous = _value;
            bool wasInProgress = _inProgress;
            bool wasPressed = _pressed;
            int frame = InputSystem.frame;

            _value = magnitude > 0f ? value : null;
            _pressed = magnitude >= PressPoint;
            _inProgress = _type == InputActionType.Button ? _pressed : magnitude > 0f;
            _activeControl = _inProgress ? control : null;
            if (_pressed && !wasPressed)
            {
                _pressedFrame = frame;
            }

            if (_inProgress && !wasInProgress)
            {
                Raise(started, _value);
                Perform(frame);
            }
            else if (_inProgress && _type == InputActionType.Value && !Equals(previous, _value))
            {
                Perform(frame);
            }
            else if (!_inProgress && wasInProgress)
            {
                Raise(canceled, null);
                PlayerInput.OnActionTriggered(this, null, true);
            }
        }

        internal void SetActionMap(InputActionMap map)
        {
            _actionMap = map;
        }

        internal static float Magnitude(object value)
        {
            switch (value)
            {
                case null:
                    return 0f;
                case bool b:
                    return b ? 1f : 0f;
                case Vector2 v:
                    return v.magnitude;
                case IConvertible number:
                    return Math.Abs(Convert.ToSingle(number));
                default:
                    return 1f;
            }
        }

        internal static TValue ConvertValue<TValue>(object value)
        {
            if (value == null)
            {
                return default(TValue);
            }
            if (value is TValue typed)
            {
                return typed;
            }
            if (typeof(TValue) == typeof(float) && value is bool b)
            {
                return (TValue)(object)(b ? 1f : 0f);
            }
            if (typeof(TValue) == typeof(float) && value is IConvertible number)
            {
                return (TValue)(object)Convert.ToSingle(number);
            }
            if (typeof(TValue) == typeof(bool) && !(value is Vector2))
            {
                return (TValue)(object)(Magnitude(value) >= PressPoint);
            }
            throw new InvalidOperationException("Cannot read value of type " + typeof(TValue).Name
                + " from a control of type " + value.GetType().Name);
        }

        // As in the Input System, the global onActionChange goes first, then the action's listeners, then PlayerInput.
        private void Perform(int frame)
        {
            _performedFrame = frame;
            InputSystem.NotifyActionChange(this, InputActionChange.ActionPerformed);
            Raise(performed, _value);
            PlayerInput.OnActionTriggered(this, _value, false);
        }

        private void ResetState()
        {
            _value = null;
            _inProgress = false;
            _pressed = false;
            _activeControl = null;
        }

        private void Raise(Action<CallbackContext> handlers, object value)
        {
            if (handlers == null)
            {
                return;
            }
            CallbackContext context = new CallbackContext(this, value);
            // Like the Input System, a failing callback is logged and the others still run.
            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(context);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public struct CallbackContext
        {
            private readonly InputAction _action;
            private readonly object _value;

            internal CallbackContext(InputAction action, object value)
            {
                _action = action;
                _value = value;
            }

            public InputAction action => _action;

            public TValue ReadValue<TValue>()
            {
                return ConvertValue<TValue>(_value);
            }
        }
    }
}
