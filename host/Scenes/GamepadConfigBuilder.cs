using UnityEngine;
using UnityEngine.InputSystem.UI;

namespace SpaceCraft.Host
{
    // The game's GamepadConfig, one in each scene (the menus and the HUD read GamepadConfig.Instance): the UI actions it
    // listens to and its bar of gamepad button hints; the scenes' event system.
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

        // The scene's event system, with the input module that moves the selection and presses buttons by the pad.
        public static void EventSystem(PlayerControls controls)
        {
            GameObject eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<UnityEngine.EventSystems.EventSystem>();
            InputSystemUIInputModule module = eventSystem.AddComponent<InputSystemUIInputModule>();
            module.move = controls.Reference("Navigate");
            module.submit = controls.Reference("Submit");
            module.cancel = controls.Reference("Back");
        }
    }
}
