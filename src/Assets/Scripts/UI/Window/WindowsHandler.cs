/*
 * Owns every UiWindow under this object, inactive ones included. OpenAndReturnUi closes all
 * windows first, so opening through it leaves one window open. Opening records the window type,
 * unlocks a locked cursor, shows the HUD if it was hidden, hides the toHideWhenInWindow objects
 * and raises onUiWindowEvent(true). CloseAllWindows raises onUiWindowEvent(false) for each window
 * it actually closes and undoes the cursor and HUD changes only if opening made them. Opens are
 * limited by a 0.2 second debounce on unscaled time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace SpaceCraft
{
    public class WindowsHandler : MonoBehaviour
    {
        public GameObject postProcessMenusVolume;
        public List<GameObject> toHideWhenInWindow;
        /// <summary>
        /// Measured in unscaled seconds, so the debounce still works when Time.timeScale is 0.
        /// </summary>
        private float _actionDelay = 0.2f;
        private float _nextTimeAction;
        private List<UiWindow> _allUiWindows;
        private DataConfig.UiType _openedUi;
        /// <summary>
        /// True only when opening found the cursor locked; closing then locks it again.
        /// </summary>
        private bool _restoreCursor;
        private bool _restoreUI;
        /// <summary>
        /// Starts as an empty delegate, so it can be invoked without a null check.
        /// </summary>
        public Action<bool, UiWindow> onUiWindowEvent = (_, _) => { };

        void Start()
        {
            // Starting at the current time lets the first open succeed on any later frame.
            _nextTimeAction = Time.unscaledTime;
            // Passing true includes inactive windows, which is the normal state of a closed
            // window.
            _allUiWindows = new List<UiWindow>(GetComponentsInChildren<UiWindow>(true));
            CloseAllWindows();
            if (GameConfig.IsDevBranch)
            {
                Invoke(nameof(OpenDevBranch), 1);
            }
        }

        private void OpenDevBranch()
        {
            OpenAndReturnUi(DataConfig.UiType.DevBranch);
        }

        public bool GetHasUiOpen()
        {
            return _openedUi != DataConfig.UiType.Null;
        }

        public DataConfig.UiType GetOpenedUi()
        {
            return _openedUi;
        }

        private bool CanAct()
        {
            // For example, an open at t=10.00 blocks opens until after t=10.20. A call at t=10.15
            // returns false and does not extend the wait.
            if (Time.unscaledTime > _nextTimeAction)
            {
                _nextTimeAction = Time.unscaledTime + _actionDelay;
                return true;
            }

            return false;
        }
        
        public void ToggleUi(DataConfig.UiType uiId)
        {
            // uiId must match a registered window; otherwise the lookup returns null and the next
            // line throws.
            UiWindow uiWindow = GetWindowViaUiId(uiId);
            if (!uiWindow.gameObject.activeSelf)
            {
                OpenAndReturnUi(uiId);
            }
            else if (uiWindow.gameObject.activeSelf)
            {
                // Closing is not debounced, only opening.
                CloseAllWindows();
            }
        }

        public UiWindow OpenAndReturnUi(DataConfig.UiType uiId)
        {
            // Callers get null while the debounce is active and must handle it.
            if (!CanAct())
            {
                return null;
            }
            CloseAllWindows();
            _openedUi = uiId;
            UiWindow uiWindow = GetWindowViaUiId(uiId);
            uiWindow.gameObject.SetActive(true);
            uiWindow.OnOpen();

            // Only some windows switch on the post-process volume; every actual window close
            // switches it off.
            if (uiWindow.GetShouldDisplayPostProcessLayer())
            {
                postProcessMenusVolume.SetActive(true);
            }

            _restoreCursor = Cursor.lockState == CursorLockMode.Locked;
            if (_restoreCursor)
            {
                CursorStateManager.SetLockCursorStatus(false);
            }
            // A hidden HUD is toggled once here and toggled back once on close.
            _restoreUI = Managers.GetManager<VisualsToggler>().IsHidden();
            if (_restoreUI)
            {
                Managers.GetManager<VisualsToggler>().ToggleUi();
            }

            foreach (var toHide in toHideWhenInWindow)
            {
                if (toHide != null)
                {
                    toHide.SetActive(false);
                }
            }

            // Raised after OnOpen has run, so listeners see the window already active and set up.
            onUiWindowEvent(true, uiWindow);

            return uiWindow;
        }

        public void CloseAllWindows()
        {
            foreach (UiWindow uiWindow in _allUiWindows)
            {
                CloseWindow(uiWindow.GetUiIdentifier());
            }
            
            foreach (var toHide in toHideWhenInWindow)
            {
                if (toHide != null)
                {
                    toHide.SetActive(true);
                }
            }
            // The restore flags are cleared, so calling this again with nothing open does not
            // relock the cursor or toggle the HUD a second time.
            _openedUi = DataConfig.UiType.Null;
            if (_restoreCursor)
            {
                CursorStateManager.SetLockCursorStatus(true);
            }

            _restoreCursor = false;

            if (_restoreUI)
            {
                Managers.GetManager<VisualsToggler>().ToggleUi();
            }

            _restoreUI = false;
        }

        private void CloseWindow(DataConfig.UiType _uiId)
        {
            UiWindow uiWindow = GetWindowViaUiId(_uiId);
            // Already inactive windows are skipped, so they raise no close event and receive no
            // OnClose.
            if (!uiWindow.gameObject.activeSelf)
            {
                return;
            }
            
            uiWindow.OnClose();
            uiWindow.gameObject.SetActive(false);
            onUiWindowEvent(false, uiWindow);
            postProcessMenusVolume.SetActive(false);
        }

        /// <summary>
        /// A linear search that returns the first window whose identifier matches, or null when
        /// none matches.
        /// </summary>
        public UiWindow GetWindowViaUiId(DataConfig.UiType uiId)
        {
            foreach (UiWindow uiWindow in _allUiWindows)
            {
                if (uiWindow.GetUiIdentifier() == uiId)
                {
                    return uiWindow;
                }
            }

            return null;
        }

        public GameObject GetUiWindowGameObject(DataConfig.UiType uiId)
        {
            // Throws when no window has this identifier.
            return GetWindowViaUiId(uiId).gameObject;
        }
    }
}
