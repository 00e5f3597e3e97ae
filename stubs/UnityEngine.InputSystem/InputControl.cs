// Stand-in for UnityEngine.InputSystem.InputControl (Unity Input System): a named control that belongs to a device.
namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        private readonly InputDevice _device;

        protected InputControl(string name, InputDevice device)
        {
            this.name = name;
            _device = device;
        }

        public string name { get; internal set; }

        public InputDevice device => _device ?? this as InputDevice;
    }
}
