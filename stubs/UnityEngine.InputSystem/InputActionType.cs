// Stand-in for UnityEngine.InputSystem.InputActionType (Unity Input System): how an action reacts to its control.
namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button
    }
}
