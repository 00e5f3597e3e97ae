// Stand-in for UnityEngine.InputSystem.DualShock.DualShockGamepad (Unity Input System): a PlayStation pad, added by InputSystem.AddDevice.
namespace UnityEngine.InputSystem.DualShock
{
    public class DualShockGamepad : Gamepad
    {
    }
}
