/*
 * Shows a feedback form, giving it the player controller count and the objects to hide on
 * screenshots. After a validated submission it opens the pause window.
 */
using UnityEngine;
using System.Collections.Generic;
using static SpaceCraft.DataConfig;
using TMPro;

namespace SpaceCraft
{
    public class UiWindowFeedback : UiWindow
    {
        public List<GameObject> toHideOnScreenshot;
        public TMP_Dropdown dropDown;

        public override UiType GetUiIdentifier()
        {
            _uiIdentifier = UiType.Feedback;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            int activeControllerCount = Managers.GetManager<PlayersManager>().playersControllers.Count;
            GetComponentInChildren<TrelloForm>().ShowForm(true, activeControllerCount, FeedbackValidated, toHideOnScreenshot);
            base.OnOpen();

            StartCoroutine(CheckTimeScale(0.1f));
        }

        public override void OnClose()
        {
            // Stops the CheckTimeScale coroutine and resets Time.timeScale to 1, so time runs at
            // normal speed after closing.
            StopAllCoroutines();
            Time.timeScale = 1f;
            base.OnClose();
        }

        public void FeedbackValidated()
        {
            // Continues only when the dropdown has exactly three children, and then only if this
            // window is still open.
            if (dropDown.transform.childCount != 3)
            {
                return;
            }

            if (IsOpen)
            {
                Managers.GetManager<WindowsHandler>().OpenAndReturnUi(UiType.Pause);
            }
        }
    }
}
