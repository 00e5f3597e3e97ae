/*
 * Flips a global beacon-hiding flag when the object is activated. On hover it shows a toggle hint,
 * as cursor text with mouse and keyboard and as the Trigger button hint on a gamepad.
 */
using UnityEngine;

namespace SpaceCraft {
public class ActionBeacons : Actionnable {
    public override void OnAction() {
        // HideBeacons is static, so one press changes the value read by every user of
        // MachineBeaconUpdater, and a second press restores it.
        MachineBeaconUpdater.HideBeacons = !MachineBeaconUpdater.HideBeacons;
        base.OnAction();
    }

    public override void OnHover() {
        if (!GamepadConfig.Instance.GetIsUsingController()) {
            _hudHandler.DisplayCursorText("Ui_Action_ToggleAllBeacons", 0, "", "");
        }
        GamepadConfig.Instance.SetGamepadHintButtonVisible("Trigger", true);
        base.OnHover();
    }

    public override void OnHoverOut() {
        OnDestroy();
        base.OnHoverOut();
    }

    /// <summary>
    /// Hover-out calls this as well, so the same cleanup runs when the pointer leaves and when the
    /// object is destroyed. The null check handles the case where no GamepadConfig instance exists.
    /// </summary>
    private void OnDestroy() {
        _hudHandler.CleanCursorTextIfCode("Ui_Action_ToggleAllBeacons");
        if (GamepadConfig.Instance != null) {
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Trigger", false);
        }
    }
}
}
