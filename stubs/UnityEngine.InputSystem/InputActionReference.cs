// Stand-in for UnityEngine.InputSystem.InputActionReference (Unity Input System): an asset that points at one action.
namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        private InputAction _action;

        public InputAction action => _action;

        public static InputActionReference Create(InputAction action)
        {
            if (action == null)
            {
                return null;
            }
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference._action = action;
            return reference;
        }
    }
}
