using GameOptionsUtility;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The options' controls, as both the main menu's options page and the game's options window hold them: the sliders
    // (mouse and gamepad sensitivity, field of view, screen shake, brightness), the toggles (inverted axes, auto-run,
    // emotes off, gamepad off) and the language drop-down. Each control reads and writes its PlayerPrefs key once enabled.
    public static class OptionsBuilder
    {
        public static void Build(GameObject parent)
        {
            Slider<SliderMouseSensitivity>("MouseSensitivity", parent, new Vector2(0.005f, 0.1f));
            Slider<SliderGamepadSensitivity>("GamepadSensitivity", parent, new Vector2(1f, 20f));
            Slider<SliderFov>("Fov", parent, new Vector2(40f, 100f));
            Slider<SliderScreenShake>("ScreenShake", parent, new Vector2(0f, 2f));
            Slider<SliderBrightness>("Brightness", parent, new Vector2(0f, 1f));
            Ui.Node("InvertMouseX", parent).AddComponent<ToggleMouseAxis>().isXaxis = true;
            Ui.Node("InvertMouseY", parent).AddComponent<ToggleMouseAxis>();
            Ui.Node("AutoRun", parent).AddComponent<ToggleAutoRun>();
            Ui.Node("EmotesDisabled", parent).AddComponent<ToggleEmotes>();
            Ui.Node("GamepadDisabled", parent).AddComponent<ToggleGamepadControls>();
            Ui.Node("Language", parent).AddComponent<DropDownLanguage>();
        }

        // A slider of 0 to 1 whose ends stand for the parameter's range.
        private static void Slider<T>(string name, GameObject parent, Vector2 parameterRange) where T : MonoBehaviour
        {
            T option = Ui.Slider(name, parent).gameObject.AddComponent<T>();
            Serialized.Set(option, "MinMaxParameterValue", parameterRange);
        }
    }
}
