/*
 * Opens the color picker for the linked WorldObjectColor when the player acts on it. It does
 * nothing while the multitool is in deconstruct mode or when no color target is set. Hovering
 * shows a change-color hint.
 */
using UnityEngine;

namespace SpaceCraft {
public class ActionColorWorldObject : Actionnable {
    public WorldObjectColor worldObjectColor;

    /// <summary>
    /// The field is static, so every instance shares the same cache. It is filled from the active
    /// player on the first action and reused after that.
    /// </summary>
    private static PlayerMultitool playerMultitool;

    public override void OnAction() {
        playerMultitool = playerMultitool != null ? playerMultitool : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetMultitool();
        if (playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct) {
            return;
        }

        if (worldObjectColor == null) {
            return;
        }

        // The generic window returned by OpenAndReturnUi is cast to the color picker type, and the
        // picker is then handed the object to recolor.
        UiWindowColorPicker window = (UiWindowColorPicker)Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.ColorPicker);
        window.SetColorWorldObject(worldObjectColor);
    }

    public override void OnHover() {
        if (!GamepadConfig.Instance.GetIsUsingController()) {
            _hudHandler.DisplayCursorText("UI_change_color", 0, "", "");
        }
        GamepadConfig.Instance.SetGamepadHintButtonVisible("ChangeColor", true);
        base.OnHover();
    }

    public override void OnHoverOut() {
        OnDestroy();
        base.OnHoverOut();
    }

    private void OnDestroy() {
        _hudHandler.CleanCursorTextIfCode("UI_change_color");
        if (GamepadConfig.Instance != null) {
            GamepadConfig.Instance.SetGamepadHintButtonVisible("ChangeColor", false);
        }
    }
}
}
