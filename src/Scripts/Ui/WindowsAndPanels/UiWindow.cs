/*
 * Base window that tracks IsOpen, plays open and close sounds, hides the group info displayer on
 * close and can close all windows through WindowsHandler. Subclasses supply the identifier and
 * post-process flag. CheckTimeScale is a coroutine subclasses can start to keep game time paused
 * unless more than one player controller exists.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    public class UiWindow : MonoBehaviour
    {
        public TextMeshProUGUI title;
        public bool IsOpen { get; protected set; } = false;
        protected DataConfig.UiType _uiIdentifier;
        protected bool _shouldDisplayPostProcessLayer = true;

        public virtual DataConfig.UiType GetUiIdentifier()
        {
            return _uiIdentifier;
        }
        public bool GetShouldDisplayPostProcessLayer()
        {
            return _shouldDisplayPostProcessLayer;
        }

        public virtual void OnOpen()
        {
            Managers.GetManager<GlobalAudioHandler>().PlayUiOpen();
            IsOpen = true;
        }

        public virtual void OnClose()
        {
            Managers.GetManager<DisplayersHandler>().GetGroupInfosDisplayer().Hide();
            Managers.GetManager<GlobalAudioHandler>().PlayUiClose();
            IsOpen = false;
        }

        public virtual void CloseAll()
        {
            // The null check lets CloseAll be called when no WindowsHandler is registered.
            if (Managers.GetManager<WindowsHandler>() != null)
            {
                Managers.GetManager<WindowsHandler>().CloseAllWindows();
            }
        }

        public void ChangeTitle(string textForTitle)
        {
            if (title == null)
            {
                return;
            }
            // Null or empty text leaves the current title unchanged.
            if (string.IsNullOrEmpty(textForTitle))
            {
                return;
            }

            title.text = textForTitle;
        }

        protected IEnumerator CheckTimeScale(float timeRepeat)
        {
            // A realtime wait keeps this loop running while Time.timeScale is 0. Example: one
            // player controller sets scale 0, two set it back to 1 on the next check.
            WaitForSecondsRealtime wait = new WaitForSecondsRealtime(timeRepeat);
            while (true)
            {
                Time.timeScale = Managers.GetManager<PlayersManager>().playersControllers.Count > 1 ? 1f : 0f;
                yield return wait;
            }
        }
    }
}
