/*
 * Shows and edits the stored auto-run setting with a toggle; ControlOption.Apply passes it to the
 * player's movement.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameOptionsUtility
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleAutoRun : MonoBehaviour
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
            GetComponent<Toggle>().isOn = GameOption.Get<ControlOption>().autoRun;
        }

        void UpdateOptions(bool value)
        {
            GameOption.Get<ControlOption>().autoRun = value;
        }
    }
}
