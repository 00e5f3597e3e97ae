/*
 * Adds copy and paste of a color to a child ColorPicker, either through buttons that call the
 * public methods or through two gamepad actions. The copied color is kept in a private field. The
 * action subscriptions and both buttons exist only while the component is enabled.
 */
using HSVPicker;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using Image = UnityEngine.UI.Image;
using Toggle = UnityEngine.UI.Toggle;

namespace SpaceCraft
{
    public class ColorPickerCopyColor : MonoBehaviour
    {
        private ColorPicker _colorPicker;
        /// <summary>
        /// Until a copy happens, this holds the default Color value, which a paste would apply.
        /// </summary>
        private Color _colorCopied;

        [SerializeField]
        private InputActionReference _inputGamepadCopy;
        [SerializeField]
        private InputActionReference _inputGamepadPaste;
        [SerializeField]
        private GameObject _buttonCopy;
        [SerializeField]
        private GameObject _buttonPaste;

        void Start()
        {
            // Start runs after the first OnEnable, so presses before it find no picker and do
            // nothing because of the null checks below.
            _colorPicker = gameObject.GetComponentInChildren<ColorPicker>();
        }

        void OnEnable()
        {
            _buttonCopy.SetActive(true);
            _buttonPaste.SetActive(true);
            _inputGamepadCopy.action.performed += OnCopyColorGamepad;
            _inputGamepadPaste.action.performed += OnPasteColorGamepad;

        }

        void OnDisable()
        {
            _buttonCopy.SetActive(false);
            _buttonPaste.SetActive(false);
            _inputGamepadCopy.action.performed -= OnCopyColorGamepad;
            _inputGamepadPaste.action.performed -= OnPasteColorGamepad;
        }

        private void OnCopyColorGamepad(InputAction.CallbackContext context)
        {
            OnCopyColor();
        }
        private void OnPasteColorGamepad(InputAction.CallbackContext context)
        {
            OnPasteColor();
        }

        public void OnCopyColor()
        {
            if (_colorPicker != null)
            {
                _colorCopied = _colorPicker.CurrentColor;
            }
        }

        public void OnPasteColor()
        {
            if (_colorPicker != null)
            {
                _colorPicker.CurrentColor = _colorCopied;
            }
        }
    }
}
