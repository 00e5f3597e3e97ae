/*
 * Lets a gamepad action or two buttons switch between the blueprints and biodome windows. The
 * action is subscribed while enabled and removed when disabled, and the gamepad button is shown
 * for the same span.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SpaceCraft
{
    public class ButtonsSwitchBlueprints : MonoBehaviour
    {
        [SerializeField]
        private GameObject _gamepadSwitchButton;
        [SerializeField]
        private InputActionReference _inputSwitch;
        private void OnEnable()
        {
            _gamepadSwitchButton.SetActive(true);
            // Subscription waits until the action is no longer performed in the current frame, so
            // a press made in the enabling frame is not handled as a switch.
            StartCoroutine(RegisterWhenIsNotPerformed());
        }
        private void OnDisable()
        {
            _gamepadSwitchButton.SetActive(false);
            _inputSwitch.action.performed -= OnSwitch;
        }

        private IEnumerator RegisterWhenIsNotPerformed()
        {
            while (_inputSwitch.action.WasPerformedThisFrame())
            {
                yield return null;
            }
            _inputSwitch.action.performed += OnSwitch;
        }
        private void OnSwitch(InputAction.CallbackContext context)
        {
            // Any opened window other than blueprints leads to blueprints.
            if (Managers.GetManager<WindowsHandler>().GetOpenedUi() == DataConfig.UiType.Blueprints)
            {
                Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.Biodome);
            }
            else
            {
                Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.Blueprints);
            }
        }

        public void DisplayBiomass()
        {
            Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.Biodome);
        }

        public void DisplayTerraformation()
        {
            Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.Blueprints);
        }
    }
}
