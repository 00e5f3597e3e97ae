using UnityEngine;

namespace SpaceCraft
{
    public static class CursorStateManager
    {
        // Locked: the cursor is held in the window and hidden (playing); otherwise it is free and shown,
        // unless a gamepad is in use.
        public static void SetLockCursorStatus(bool locked)
        {
            Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
            bool usingController = GamepadConfig.Instance != null && GamepadConfig.Instance.GetIsUsingController();
            Cursor.visible = !locked && !usingController;
        }
    }
}
