// Stand-in for UnityEngine.InputSystem.Keyboard (Unity Input System): the keyboard, present from the start.
namespace UnityEngine.InputSystem
{
    public class Keyboard : InputDevice
    {
        public static Keyboard current => InputSystem.GetCurrent<Keyboard>();
    }
}
