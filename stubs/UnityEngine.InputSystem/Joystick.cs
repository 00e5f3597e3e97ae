// Stand-in for UnityEngine.InputSystem.Joystick (Unity Input System): joysticks exist only once added with InputSystem.AddDevice.
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class Joystick : InputDevice
    {
        public static ReadOnlyArray<Joystick> all => InputSystem.GetAll<Joystick>();
    }
}
