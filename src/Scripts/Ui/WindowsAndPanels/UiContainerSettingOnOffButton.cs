/*
 * Maps an on/off button pair to the base class's int setting: any nonzero initial value shows
 * "on", and clicks report 1 for on and 0 for off through the stored callback.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class UiContainerSettingOnOffButton : UiContainerSetting
    {
        public UiOnOffButtons uiOnOffButtons;

        protected override void SetUiSettingWorldObjectImplementation(int initialValue)
        {
            uiOnOffButtons.uiOnOffButtonsClick += OnClickOnOffButtons;
            uiOnOffButtons.SetStatusOfOnOffButtons(initialValue == 0 ? false : true);
        }

        private void OnClickOnOffButtons(bool isOn)
        {
            _callback?.Invoke(isOn ? 1 : 0);
        }
    }
}
