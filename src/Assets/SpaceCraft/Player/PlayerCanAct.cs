/*
 * Decides each frame whether the player may act, and mirrors that decision onto the cursor lock.
 * Update merges five reasons into one flag: an open UI window, a developer view toggle, dying, a
 * start-up delay and a camera block. It touches the cursor only when that flag changes. Until
 * LiberateAfterPlanetLoading has run and its delay has passed, the start-up reason keeps the
 * player blocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerCanAct : MonoBehaviour
    {
        /// <summary>
        /// Starts true, which matches the blocked start-up state, so no cursor call happens until
        /// acting first becomes allowed.
        /// </summary>
        bool _hasToBeBlocked = true;
        WindowsHandler _windowsHandler;
        bool _devBlockView;
        float _timeCantMoveAfterStart = 1f;

        bool _isDying;
        bool _cameraBlock;
        bool _canMoveAfterStart;

        void Start()
        {
            _windowsHandler = Managers.GetManager<WindowsHandler>();
        }

        public void LiberateAfterPlanetLoading()
        {
            StartCoroutine(LiberateAfterPlanetAndInstancesLoaded());
        }

        private IEnumerator LiberateAfterPlanetAndInstancesLoaded()
        {
            // Polls once per frame until the procedural instances handler exists and reports
            // ready.
            while (ProceduralInstancesHandler.Instance == null || 
                    !ProceduralInstancesHandler.Instance.IsReady)
            {
                yield return null; 
            }

            CursorStateManager.SetLockCursorStatus(true);
            // The delay is in seconds, so with the default of 1 the player is released one second
            // after the world is ready. In the editor, the flag is set at once below.
            Invoke(nameof(LiberateAfterStart), _timeCantMoveAfterStart);
            if (Application.isEditor)
            {
                _canMoveAfterStart = true;
            }
        }

        void LiberateAfterStart()
        {
            _canMoveAfterStart = true;
        }

        void Update()
        {
            bool canNotAct = false;

            if (_windowsHandler != null)
            {
                canNotAct = _windowsHandler.GetHasUiOpen();
            }

            if (_devBlockView)
            {
                canNotAct = true;
            }
            else
            if (_isDying)
            {
                canNotAct = true;
            }
            else
            if (!_canMoveAfterStart)
            {
                canNotAct = true;
            }
            else
            if (_cameraBlock)
            {
                canNotAct = true;
            }

            // Reacting only to transitions keeps the cursor from being set on every frame.
            if (_hasToBeBlocked != canNotAct)
            {
                _hasToBeBlocked = canNotAct;
                // With only _cameraBlock set, canNotAct is true but BlockCharacter receives false,
                // so acting stops while the cursor stays locked.
                BlockCharacter(_hasToBeBlocked && !_cameraBlock);
            }

        }

        public bool GetCanMove()
        {
            return !_hasToBeBlocked;
        }

        public bool GetCanMoveAfterStart()
        {
            return _canMoveAfterStart;
        }

        void BlockCharacter(bool isBlocked)
        {
            CursorStateManager.SetLockCursorStatus(!isBlocked);
        }

        public void SetIsDying(bool isDying)
        {
            _isDying = isDying;
        }

        public void SetCameraBlocked(bool blocked)
        {
            _cameraBlock = blocked;
        }

        /// <summary>
        /// Each call flips the flag, so two calls restore the earlier state.
        /// </summary>
        public void SetDevBlockView()
        {
            _devBlockView = !_devBlockView;
        }
    }
}
