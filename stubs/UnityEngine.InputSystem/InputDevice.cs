// Stand-in for UnityEngine.InputSystem.InputDevice (Unity Input System): a device known to InputSystem, enabled or not.
namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        public InputDevice() : base(null, null)
        {
            enabled = true;
        }

        public bool enabled { get; internal set; }
    }
}
