/*
 * Unlocks the cursor while the object is hovered and locks it again on hover-out. Neither handler
 * calls the base hover handlers.
 */
using UnityEngine;

namespace SpaceCraft {
public class ActionFreeCursor : Actionnable {
    public override void OnHover() {
        CursorStateManager.SetLockCursorStatus(false);
    }

    public override void OnHoverOut() {
        CursorStateManager.SetLockCursorStatus(true);
    }
}
}
