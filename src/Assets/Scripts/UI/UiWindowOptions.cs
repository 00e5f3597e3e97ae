/*
 * Options window that runs CheckTimeScale while open, as the pause window does, and resets
 * Time.timeScale to 1 on close; applying settings toggles the pause window.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class UiWindowOptions : UiWindow
    {
        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Options;
            return _uiIdentifier;
        }
        
        public override void OnOpen()
        {
            base.OnOpen();
            StartCoroutine(CheckTimeScale(.1f));
        }

        public override void OnClose()
        {
            StopAllCoroutines();
            Time.timeScale = 1f;
            base.OnClose();
        }

        public void OnApplySettings()
        {
            Managers.GetManager<WindowsHandler>().ToggleUi(DataConfig.UiType.Pause);
        }
    }
}
