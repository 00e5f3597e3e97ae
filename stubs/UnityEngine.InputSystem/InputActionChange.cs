// Stand-in for UnityEngine.InputSystem.InputActionChange (Unity Input System): what InputSystem.onActionChange reports.
namespace UnityEngine.InputSystem
{
    public enum InputActionChange
    {
        ActionPerformed
    }
}
