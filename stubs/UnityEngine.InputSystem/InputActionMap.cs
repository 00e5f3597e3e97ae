// Stand-in for UnityEngine.InputSystem.InputActionMap (Unity Input System): a named set of actions enabled and disabled together.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap
    {
        private readonly string _name;
        private readonly List<InputAction> _actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            _name = name;
        }

        public string name => _name;

        public InputActionAsset asset { get; internal set; }

        internal List<InputAction> actionList => _actions;

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            InputAction action = new InputAction(name, type, binding);
            action.SetActionMap(this);
            _actions.Add(action);
            return action;
        }

        /// <summary>
        /// Only action names are matched here, ignoring case. In the Input System, the argument may
        /// also be an action's ID.
        /// </summary>
        public InputAction FindAction(string actionName)
        {
            return _actions.Find(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase));
        }

        public void Enable()
        {
            foreach (InputAction action in _actions)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in _actions)
            {
                action.Disable();
            }
        }
    }
}
