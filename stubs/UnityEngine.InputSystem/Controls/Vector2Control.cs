// Stand-in for UnityEngine.InputSystem.Controls.Vector2Control (Unity Input System): a two-axis control such as the mouse position.
namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control : InputControl
    {
        private Vector2 _value;

        internal Vector2Control(string name, InputDevice device) : base(name, device)
        {
        }

        /// <summary>
        /// Returns only what SetValue last stored, where the library reads the device's current
        /// state.
        /// </summary>
        public Vector2 ReadValue()
        {
            return _value;
        }

        internal void SetValue(Vector2 value)
        {
            _value = value;
        }
    }
}
