/*
 * Shows and edits one inverted-mouse-axis setting with a toggle; ControlOption.Apply passes both
 * axes to the player's look component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameOptionsUtility
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleMouseAxis : MonoBehaviour
    {
        /// <summary>
        /// Picks which stored axis this toggle edits: true for X, false (the default) for Y, so
        /// covering both takes two toggles.
        /// </summary>
        public bool isXaxis = false;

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
            if(isXaxis)
            {
                GetComponent<Toggle>().isOn = GameOption.Get<ControlOption>().mouseAxisX;
            }
            else
            {
                GetComponent<Toggle>().isOn = GameOption.Get<ControlOption>().mouseAxisY;
            }
        }

        void UpdateOptions(bool value)
        {
            if(isXaxis)
            {
                GameOption.Get<ControlOption>().mouseAxisX = value;
            }
            else
            {
                GameOption.Get<ControlOption>().mouseAxisY = value;
            }
        }
    }
}
