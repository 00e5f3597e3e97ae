// Stand-in for UnityEngine.InputSystem.Gamepad (Unity Input System): pads exist only once added with InputSystem.AddDevice.
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class Gamepad : InputDevice
    {
        public static Gamepad current => InputSystem.GetCurrent<Gamepad>();

        public static ReadOnlyArray<Gamepad> all => InputSystem.GetAll<Gamepad>();
    }
}
