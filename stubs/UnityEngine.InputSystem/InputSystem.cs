// Stand-in for UnityEngine.InputSystem.InputSystem (Unity Input System): the device list, device enabling and the action-change event.
// Stand-in only: EndFrame(), called by the frame loop once at the end of every frame, so "this frame" moves on.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly List<InputDevice> _devices = new List<InputDevice>();
        private static int _frame;

        static InputSystem()
        {
            AddDevice<Keyboard>();
            AddDevice<Mouse>();
        }

        public static event Action<object, InputActionChange> onActionChange;

        // The input frame that presses and releases are counted in; presses made between two frames count in the next one.
        internal static int frame => _frame;

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice
        {
            TDevice device = Activator.CreateInstance<TDevice>();
            string baseName = string.IsNullOrEmpty(name) ? typeof(TDevice).Name : name;
            string uniqueName = baseName;
            for (int suffix = 1; _devices.Exists(d => d.name == uniqueName); suffix++)
            {
                uniqueName = baseName + suffix;
            }
            device.name = uniqueName;
            _devices.Add(device);
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            _devices.Remove(device);
        }

        public static void EnableDevice(InputDevice device)
        {
            device.enabled = true;
        }

        public static void DisableDevice(InputDevice device, bool keepSendingNoiseOrCommands = false)
        {
            device.enabled = false;
        }

        // Stand-in hook: the frame loop calls this after all scripts of a frame ran (WasPressedThisFrame & co. then turn false).
        public static void EndFrame()
        {
            _frame++;
        }

        internal static TDevice GetCurrent<TDevice>() where TDevice : InputDevice
        {
            for (int i = _devices.Count - 1; i >= 0; i--)
            {
                if (_devices[i] is TDevice device)
                {
                    return device;
                }
            }
            return null;
        }

        internal static ReadOnlyArray<TDevice> GetAll<TDevice>() where TDevice : InputDevice
        {
            List<TDevice> found = new List<TDevice>();
            foreach (InputDevice device in _devices)
            {
                if (device is TDevice typed)
                {
                    found.Add(typed);
                }
            }
            return new ReadOnlyArray<TDevice>(found.ToArray());
        }

        internal static void NotifyActionChange(InputAction action, InputActionChange change)
        {
            Action<object, InputActionChange> handlers = onActionChange;
            if (handlers == null)
            {
                return;
            }
            foreach (Action<object, InputActionChange> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(action, change);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
