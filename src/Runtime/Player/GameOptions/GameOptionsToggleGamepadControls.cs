/*
 * Shows and edits the gamepad-disabled setting with a toggle; a checked toggle means gamepad
 * controls are off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameOptionsUtility
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleGamepadControls : MonoBehaviour
    {
        void OnEnable()
        {
            // isOn is set before the listener is added, so showing the stored value does not write
            // it back.
            InitializeEntries();

            GetComponent<Toggle>().onValueChanged.AddListener(UpdateOptions);
        }

        void OnDisable()
        {
            GetComponent<Toggle>().onValueChanged.RemoveListener(UpdateOptions);
        }

        public void InitializeEntries()
        {
            GetComponent<Toggle>().isOn = GameOption.Get<ControlOption>().gamepadDisabled;
        }

        void UpdateOptions(bool value)
        {
            GameOption.Get<ControlOption>().gamepadDisabled = value;

            // Turning gamepad controls off clears the EventSystem selection, so no UI element
            // stays selected.
            if (value)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
    }
}
