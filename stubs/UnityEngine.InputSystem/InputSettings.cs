// Stand-in for UnityEngine.InputSystem.InputSettings (Unity Input System): named by a `using static`, no member used.
namespace UnityEngine.InputSystem
{
    public class InputSettings : ScriptableObject
    {
    }
}
