// Stand-in for UnityEngine.InputSystem.XR.XRController (Unity Input System): gives the XR namespace that src names in a using.
namespace UnityEngine.InputSystem.XR
{
    public class XRController : InputDevice
    {
    }
}
