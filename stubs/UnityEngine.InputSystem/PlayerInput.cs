// Stand-in for UnityEngine.InputSystem.PlayerInput (Unity Input System): its "Send Messages" behaviour, OnXxx messages for the actions Xxx.
// For each performed action Xxx of its asset it calls OnXxx() or OnXxx(InputValue) on the components of its GameObject;
// a Value action (a stick) sends again with a zero value when it comes back to rest.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        // Kept outside the instances so that cloning a PlayerInput never carries a hooked state.
        private static readonly List<PlayerInput> _enabledInstances = new List<PlayerInput>();

        [SerializeField] private InputActionAsset _actions;
        [SerializeField] private string _defaultActionMap;

        public InputActionAsset actions
        {
            get => _actions;
            set
            {
                _actions = value;
                if (_enabledInstances.Contains(this))
                {
                    ActivateInput();
                }
            }
        }

        public string defaultActionMap
        {
            get => _defaultActionMap;
            set => _defaultActionMap = value;
        }

        private void OnEnable()
        {
            if (!_enabledInstances.Contains(this))
            {
                _enabledInstances.Add(this);
            }
            ActivateInput();
        }

        private void OnDisable()
        {
            _enabledInstances.Remove(this);
            // Unity gives each further player's PlayerInput its own copy of the actions: those in use by another stay on.
            if (_actions != null && !_enabledInstances.Exists(other => other != null && other._actions == _actions))
            {
                _actions.Disable();
            }
        }

        // Enables the default action map, or the whole asset when none is named.
        private void ActivateInput()
        {
            if (_actions == null)
            {
                return;
            }
            InputActionMap map = null;
            if (!string.IsNullOrEmpty(_defaultActionMap))
            {
                foreach (InputActionMap candidate in _actions.actionMaps)
                {
                    if (string.Equals(candidate.name, _defaultActionMap, StringComparison.OrdinalIgnoreCase))
                    {
                        map = candidate;
                    }
                }
            }
            if (map != null)
            {
                map.Enable();
            }
            else
            {
                _actions.Enable();
            }
        }

        internal static void OnActionTriggered(InputAction action, object value, bool canceled)
        {
            if (canceled && action.type != InputActionType.Value)
            {
                return;
            }
            if (action.actionMap == null || action.actionMap.asset == null || _enabledInstances.Count == 0)
            {
                return;
            }
            // Destroyed ones read as null: drop them.
            _enabledInstances.RemoveAll(p => p == null);
            string methodName = "On" + MakeMethodName(action.name);
            // Every enabled PlayerInput on the same asset gets the message, whichever device
            // acted. The library pairs devices to each player and gives each further player its
            // own copy of the actions.
            foreach (PlayerInput playerInput in _enabledInstances.ToArray())
            {
                if (playerInput != null && playerInput._actions == action.actionMap.asset)
                {
                    playerInput.SendToComponents(methodName, new InputValue(value));
                }
            }
        }

        // Like SendMessage: the first method of that name on each component, taking nothing or the InputValue.
        private void SendToComponents(string methodName, InputValue value)
        {
            foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
            {
                if (component == null)
                {
                    continue;
                }
                MethodInfo method = FindMessageMethod(component.GetType(), methodName);
                if (method == null)
                {
                    continue;
                }
                try
                {
                    method.Invoke(component, method.GetParameters().Length == 0 ? null : new object[] { value });
                }
                catch (TargetInvocationException e)
                {
                    // Like the engine, a failing receiver is logged and the others still get the message.
                    Debug.LogException(e.InnerException);
                }
            }
        }

        private static MethodInfo FindMessageMethod(Type type, string methodName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type current = type; current != null && current != typeof(MonoBehaviour); current = current.BaseType)
            {
                foreach (MethodInfo method in current.GetMethods(flags))
                {
                    if (method.Name != methodName)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length == 0 || (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(typeof(InputValue))))
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        // "rotate object" -> "RotateObject": the action name as a C# identifier.
        private static string MakeMethodName(string actionName)
        {
            StringBuilder name = new StringBuilder();
            bool upperNext = true;
            foreach (char c in actionName ?? string.Empty)
            {
                if (!char.IsLetterOrDigit(c))
                {
                    upperNext = true;
                    continue;
                }
                name.Append(upperNext ? char.ToUpperInvariant(c) : c);
                upperNext = false;
            }
            return name.ToString();
        }
    }
}
