// Stand-in for UnityEngine.InputSystem.InputActionAsset (Unity Input System): the action maps of the game, made in code by the host.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _actionMaps = new List<InputActionMap>();

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(_actionMaps.ToArray());

        public InputActionMap AddActionMap(string name)
        {
            InputActionMap map = new InputActionMap(name);
            map.asset = this;
            _actionMaps.Add(map);
            return map;
        }

        // "Map/Action" names the action in that map; a bare name is looked up in every map, first map first.
        public InputAction FindAction(string actionName)
        {
            int slash = actionName.IndexOf('/');
            if (slash >= 0)
            {
                string mapName = actionName.Substring(0, slash);
                InputActionMap map = _actionMaps.Find(m => string.Equals(m.name, mapName, StringComparison.OrdinalIgnoreCase));
                return map == null ? null : map.FindAction(actionName.Substring(slash + 1));
            }
            foreach (InputActionMap map in _actionMaps)
            {
                InputAction action = map.FindAction(actionName);
                if (action != null)
                {
                    return action;
                }
            }
            return null;
        }

        public void Enable()
        {
            foreach (InputActionMap map in _actionMaps)
            {
                map.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputActionMap map in _actionMaps)
            {
                map.Disable();
            }
        }
    }
}
