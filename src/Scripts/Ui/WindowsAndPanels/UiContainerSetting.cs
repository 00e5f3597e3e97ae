using System;
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Base class for a labelled setting row: Start fills the label from a localization id, and
    /// SetUiSettingWorldObject stores a callback taking an int before letting a subclass set up its
    /// control with the initial value; subclasses report changes through that callback.
    /// </summary>
    public class UiContainerSetting : MonoBehaviour
    {
        public DataConfig.UiSettingType settingType;
        protected Action<int> _callback;
        public string localisationLabelIdentifier;
        public TextMeshProUGUI localisationLabelText;

        public DataConfig.UiSettingType GetSettingType()
        {
            return settingType;
        }

        private void Start()
        {
            localisationLabelText.text = Localization.GetLocalizedString(localisationLabelIdentifier);
        }

        public void SetUiSettingWorldObject(Action<int> callback, int initialValue)
        {
            _callback = callback;
            SetUiSettingWorldObjectImplementation(initialValue);
        }

        /// <summary>
        /// Does nothing here; the callback is already stored when it runs, so overrides may use it.
        /// </summary>
        protected virtual void SetUiSettingWorldObjectImplementation(int initialValue) { }

    }
}
