/*
 * Shows and edits the emotes-disabled setting with a toggle, so a checked toggle means emotes are
 * off. ControlOption.Apply does not push this value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameOptionsUtility
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleEmotes : MonoBehaviour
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
            GetComponent<Toggle>().isOn = GameOption.Get<ControlOption>().emotesDisabled;
        }

        void UpdateOptions(bool value)
        {
            GameOption.Get<ControlOption>().emotesDisabled = value;
        }
    }
}
