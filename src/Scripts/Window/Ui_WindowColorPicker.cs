/*
 * Edits the colour of one world object with an HSV picker that a gamepad can also drive. Each
 * frame, the navigate stick moves the two-axis box slider and a separate axis moves the hue
 * slider, both scaled by frame time. OnOpen must run before SetColorWorldObject, because it looks
 * up the ColorPicker that method uses.
 */
using HSVPicker;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class UiWindowColorPicker : UiWindow
    {
        [SerializeField] private BoxSlider _colorSlider;
        [SerializeField] private Slider _hueSlider;
        [SerializeField] private InputActionReference _inputNavigate;
        [SerializeField] private InputActionReference _inputHue;
        [SerializeField] private GameObject _gamepadChangeColorButton;
        private ColorPicker _colorPicker;

        private void Update()
        {
            var valueXY = _inputNavigate.action.ReadValue<Vector2>();
            var hue = _inputHue.action.ReadValue<float>();
            if (valueXY.x != 0 || valueXY.y != 0)
            {
                // At full deflection each axis moves one unit per second.
                _colorSlider.value += valueXY.x * Time.deltaTime;
                _colorSlider.valueY += valueXY.y * Time.deltaTime;
            }
            
            if (hue != 0)
            {
                // Hue moves ten times slower than the box: 0.1 units per second at full
                // deflection.
                _hueSlider.value += hue * Time.deltaTime * 0.1f;
            }
        }

        public override DataConfig.UiType GetUiIdentifier()
        {
            _shouldDisplayPostProcessLayer = false;
            _uiIdentifier = DataConfig.UiType.ColorPicker;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            if (_colorPicker == null)
            {
                _colorPicker = gameObject.GetComponentInChildren<ColorPicker>();
            }

            base.OnOpen();
            _gamepadChangeColorButton.SetActive(true);
        }

        public void SetColorWorldObject(WorldObjectColor worldObjectColor)
        {
            // Removing old listeners first stops a previously edited object from following the
            // picker too; the current colour is loaded before the new listener is attached.
            _colorPicker.onValueChanged.RemoveAllListeners();
            _colorPicker.CurrentColor = worldObjectColor.GetColor();
            _colorPicker.onValueChanged.AddListener((color) =>
            {
                // Alpha is forced to 1, whatever alpha the picker reports.
                color.a = 1f;
                worldObjectColor.SetColor(color);
            });
        }

        public override void OnClose()
        {
            _gamepadChangeColorButton.SetActive(false);
            base.OnClose();
        }
    }
}
