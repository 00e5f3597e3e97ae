/*
 * Builds three hidden windows under the given root: a sign's text input, a colour picker and a
 * teleporter destination list. The text input and the shared ClickList helper are static and need
 * no assets. The colour picker reads its input actions from the controls asset, and the teleporter
 * reads its group from the groups table. Many private fields are written by name through
 * Serialized.Set, so those strings follow the target components' field names.
 */
using HSVPicker;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The windows of signs, colours and teleporters, hidden until opened: the sign's text input, the colour picker
    // (HSVPicker with its copy and paste buttons) and the teleporter's list of destinations.
    public class SignalWindowsBuilder
    {
        private readonly GameAssets _assets;

        public SignalWindowsBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public void Build(GameObject windows)
        {
            BuildTextInput(windows);
            BuildColorPicker(windows);
            BuildTeleporter(windows);
        }

        // A list of lines to click (UiClickList): a grid and the hidden line it copies, a text inside.
        public static UiClickList ClickList(GameObject window)
        {
            UiClickList list = Ui.Node("ClickList", window).AddComponent<UiClickList>();
            // The grid and the hidden line template are both children of the list's own object,
            // and the template carries a Label text.
            list.grid = Ui.Node("Grid", list.gameObject);
            list.itemTemplate = Ui.Node("Line", list.gameObject, false);
            Ui.Text("Label", list.itemTemplate);
            return list;
        }

        // The typed text goes to the sign as it changes; Enter closes the window (PlayerInputDispatcher).
        private static void BuildTextInput(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowTextInput", windows, false);
            UiWindowTextInput textInput = window.AddComponent<UiWindowTextInput>();
            textInput.title = Ui.Text("Title", window, "Text");
            textInput.inputField = Ui.Node("InputField", window).AddComponent<TMP_InputField>();
            // The field accepts at most 60 characters; TMP treats 0 as no limit.
            textInput.inputField.characterLimit = 60;
            // The new string is discarded, and OnChangeText is called with no arguments on each
            // change.
            PersistentCalls.Add(textInput.inputField.onValueChanged, _ => textInput.OnChangeText());
        }

        // The hue slider and the saturation/value box pick the colour; the gamepad moves them (navigate, hue).
        private void BuildColorPicker(GameObject windows)
        {
            PlayerControls controls = _assets.Controls;
            GameObject window = Ui.Node("UiWindowColorPicker", windows, false);
            UiWindowColorPicker colorWindow = window.AddComponent<UiWindowColorPicker>();
            colorWindow.title = Ui.Text("Title", window, "Color");
            GameObject pickerObject = Ui.Node("ColorPicker", window);
            ColorPicker picker = pickerObject.AddComponent<ColorPicker>();
            picker.hueSlider = Ui.Slider("Hue", pickerObject);
            picker.svSlider = Ui.Node("SaturationValue", pickerObject).AddComponent<BoxSlider>();
            // The saturation/value box starts at 1 on both of its axes.
            picker.svSlider.value = 1;
            picker.svSlider.valueY = 1;
            // The window gets the very slider objects the picker uses, so both work on the same
            // controls.
            Serialized.Set(colorWindow, "_colorSlider", picker.svSlider);
            Serialized.Set(colorWindow, "_hueSlider", picker.hueSlider);
            Serialized.Set(colorWindow, "_inputNavigate", controls.Reference("Navigate"));
            Serialized.Set(colorWindow, "_inputHue", controls.Reference("Hue"));
            Serialized.Set(colorWindow, "_gamepadChangeColorButton", Ui.Node("GamepadChangeColor", window, false));

            // The copy and paste helper sits on the window object beside UiWindowColorPicker.
            ColorPickerCopyColor copyColor = window.AddComponent<ColorPickerCopyColor>();
            Serialized.Set(copyColor, "_inputGamepadCopy", controls.Reference("CopyColor"));
            Serialized.Set(copyColor, "_inputGamepadPaste", controls.Reference("PasteColor"));
            // Each button is bound to its handler before only its GameObject is stored.
            Serialized.Set(copyColor, "_buttonCopy", Ui.Button("CopyColor", window, copyColor.OnCopyColor, "Copy").gameObject);
            Serialized.Set(copyColor, "_buttonPaste", Ui.Button("PasteColor", window, copyColor.OnPasteColor, "Paste").gameObject);
        }

        private void BuildTeleporter(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowTeleporter", windows, false);
            UiWindowTeleporter teleporter = window.AddComponent<UiWindowTeleporter>();
            teleporter.title = Ui.Text("Title", window, "Teleporter");
            teleporter.teleporterGroup = _assets.Groups["Teleporter1"];
            teleporter.uiClickList = ClickList(window);
            // The no-fuel alert is switched off right away, while the no-other-teleporter alert
            // keeps the active state it was built with.
            teleporter.alertNoFuel = Ui.Text("AlertNoFuel", window, "No fuel").gameObject;
            teleporter.alertNoFuel.SetActive(false);
            teleporter.alertNoTeleporter = Ui.Text("AlertNoTeleporter", window, "No other teleporter").gameObject;
        }
    }
}
