using UnityEngine;

namespace SpaceCraft.Host
{
    // The game's GamepadConfig, one in each scene (the menus and the HUD read GamepadConfig.Instance): the UI actions it
    // listens to and its bar of gamepad button hints.
    public static class GamepadConfigBuilder
    {
        public static GamepadConfig Build(GameObject parent, PlayerControls controls)
        {
            GameObject hints = Ui.Node("GamepadHints", parent);
            GamepadConfig config = hints.AddComponent<GamepadConfig>();
            Serialized.Set(config, "_navigate", controls.Reference("Navigate"));
            Serialized.Set(config, "_submit", controls.Reference("Submit"));
            Serialized.Set(config, "_click", controls.Reference("Click"));
            Serialized.Set(config, "_back", controls.Reference("Back"));
            Serialized.Set(config, "_backGamepadButton", Ui.Node("Back", hints, false));
            Serialized.Set(config, "_buttonsContainer", hints);
            return config;
        }
    }
}
