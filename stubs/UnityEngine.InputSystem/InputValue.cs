// Stand-in for UnityEngine.InputSystem.InputValue (Unity Input System): the value PlayerInput sends with an OnXxx message.
namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        private readonly object _value;

        internal InputValue(object value)
        {
            _value = value;
        }

        public TValue Get<TValue>()
        {
            return InputAction.ConvertValue<TValue>(_value);
        }
    }
}
