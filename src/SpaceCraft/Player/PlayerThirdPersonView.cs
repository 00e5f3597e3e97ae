/*
 * Plays emotes in a temporary third-person camera and restores the first-person setup afterwards.
 * PlayEmote saves the camera transform, field of view, orbits and player pose, enables the
 * Cinemachine brain, disables the listed inputs, hides hand, names and optionally the UI, and
 * starts coroutines that can end the emote. StopEmote reverses each step from the saved values. An
 * enabled brain means an emote is running, so PlayEmote stops the current one first and StopEmote
 * returns at once when none runs. Emote shortcuts stay bound for the component's lifetime and
 * start looping emotes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SpaceCraft
{
    public class PlayerThirdPersonView : MonoBehaviour
    {
        [SerializeField] private PlayerShareState _playerShareState;
        [SerializeField] private PlayerCanAct _playerCanAct;
        [SerializeField] private PlayerGaugesHandler _playerGaugeHandler;
        [SerializeField] private CinemachineBrain _cinemachineBrain;
        [SerializeField] InputActionReference[] _emotesShortcuts;
        [SerializeField] InputActionReference[] _actionsToDisable;
        [SerializeField] InputActionReference _backAction;
        [SerializeField] private GameObject _fullModel;

        [SerializeField] private Animator _localAnimator;

        /// <summary>
        /// Camera and player pose captured by PlayEmote and written back by StopEmote.
        /// </summary>
        private Vector3 _savedCameraPosition;
        private Quaternion _savedCameraRotation;
        private float _savedCameraFOV;
        /// <summary>
        /// Holds the absolute player position, or, when a target is given, the offset from player
        /// to target.
        /// </summary>
        private Vector3 _savedPlayerPosition;
        private Quaternion _savedPlayerRotation;
        /// <summary>
        /// Copy of the free-look orbits taken before scaling, restored index by index.
        /// </summary>
        private List<CinemachineFreeLook.Orbit> _savedOrbits;
        /// <summary>
        /// Colliders turned off for the emote and turned back on by StopEmote.
        /// </summary>
        private Collider[] _collidersToDisable;
        /// <summary>
        /// Yaw and pitch values that FacePlayer applies to the free-look axes.
        /// </summary>
        private float _targetViewAngle;
        private float _targetViewAngleY;
        private Transform _targetPosition;
        /// <summary>
        /// Whether the UI was hidden for this emote; it decides how window events are handled.
        /// </summary>
        private bool _uiHidden;
        /// <summary>
        /// True only if visuals were shown when the emote started, so StopEmote toggles them back
        /// only in that case.
        /// </summary>
        private bool _visualsToggled;
        private Action _emoteFinishedCallback;
        /// <summary>
        /// While set, PlayEmote refuses new emotes until StopEmote clears it.
        /// </summary>
        private bool _blockOtherEmotes;

        public bool GetIsActive() {
            return _cinemachineBrain != null && _cinemachineBrain.enabled;
        }

        public void Start()
        {
            foreach (var emote in _emotesShortcuts)
            {
                emote.action.performed += ShortcutEmote;
            }
        }

        public void OnDestroy()
        {
            foreach (var emote in _emotesShortcuts)
            {
                emote.action.performed -= ShortcutEmote;
            }
        }
        
        public CinemachineInputProvider GetInputProvider()
        {
            return GetComponentInChildren<CinemachineInputProvider>();
        }
        
        public CinemachineFreeLook GetFreeLook()
        {
            return GetComponentInChildren<CinemachineFreeLook>();
        }
        
        public bool PlayEmote(int emoteIndex, bool loop = false, Transform targetPosition = null, Collider[] colliders = null, float targetViewAngle = 0, float targetViewAngleY = 0, float orbitRadiusFactor = 1, bool moveWithTarget = false, bool disableCinemachineCollider = false, bool disableCinemachineInput = false, bool hideUI = true, bool blockOtherEmotes = false, Action emoteFinishedCallback = null)
        {
            // Checked before stopping, so a blocking emote cannot be replaced.
            if (_blockOtherEmotes)
            {
                return false;
            }

            if (GetIsActive())
                StopEmote();

            // Checked after the stop, so a dying player loses the current emote and gets no new
            // one.
            if (_playerGaugeHandler != null && _playerGaugeHandler.GetPlayerIsDying())
            {
                return false;
            }

            if (colliders != null)
            {
                foreach (var collider in colliders)
                {
                    collider.enabled = false;
                }

                _collidersToDisable = colliders;
            }

            _targetViewAngle = targetViewAngle;
            _targetViewAngleY = targetViewAngleY;

           var visualsToggler = Managers.GetManager<VisualsToggler>();

            _savedCameraPosition = _cinemachineBrain.transform.localPosition;
            _savedCameraRotation = _cinemachineBrain.transform.localRotation;
            _savedCameraFOV = Camera.main.fieldOfView;
            _savedPlayerPosition = transform.position;
            _savedPlayerRotation = transform.rotation;

            // Narrows the free-look lens to 85% of the main camera's view, e.g. 60 becomes 51.
            GetComponentInChildren<CinemachineFreeLook>().m_Lens.FieldOfView = _savedCameraFOV * 0.85f;

            // Save camera orbits
            var orbits = GetComponentInChildren<CinemachineFreeLook>().m_Orbits;
            // Copied before the scaling below, which writes into the component's own array.
            _savedOrbits = new List<CinemachineFreeLook.Orbit>(orbits);
            if (orbitRadiusFactor != 1) {
                for (var i = 0; i < orbits.Length; ++i) {
                    // Only the radius scales: radius 4 with factor 1.5 becomes 6, and the height
                    // is unchanged.
                    orbits[i] = new CinemachineFreeLook.Orbit(
                        orbits[i].m_Height, 
                        orbits[i].m_Radius * orbitRadiusFactor
                    );
                }
            }

            _targetPosition = targetPosition;

            if (_targetPosition != null)
            {
                // With the player at (0,0,0) and the target at (2,0,0) the offset is (2,0,0);
                // StopEmote subtracts it from the target's position at that time, so a moved
                // target carries the player along.
                _savedPlayerPosition = _targetPosition.position - transform.position;
                transform.SetPositionAndRotation(_targetPosition.position, _targetPosition.rotation);
                // Pushes the new transform to physics right away instead of at the next simulation
                // step.
                Physics.SyncTransforms();
            }

            _cinemachineBrain.enabled = true;
            _playerCanAct.SetCameraBlocked(true);

            InitInputs();

            _uiHidden = hideUI;
            _visualsToggled = !visualsToggler.IsHidden();

            if (!visualsToggler.IsHidden())
            {
                visualsToggler.ToggleHand();
                visualsToggler.TogglePlayerNames();
                if (hideUI) {
                    visualsToggler.ToggleUi();
                }
            }

            _fullModel.SetActive(true);

            _localAnimator.SetInteger("Emote", emoteIndex);
            _playerShareState.SetEmote(emoteIndex);

            _emoteFinishedCallback = emoteFinishedCallback;

            GetComponentInChildren<CinemachineCollider>().enabled = !disableCinemachineCollider;
            GetComponentInChildren<CinemachineInputProvider>().enabled = !disableCinemachineInput;
            
            // Cancels the coroutines of a previous emote before the new ones start.
            StopAllCoroutines();

            if (!loop)
            {
                // Looping emotes get no end watcher and last until the back input, a window, dying
                // or another emote stops them.
                StartCoroutine(StopEmoteWhenFinished());
            }

            StartCoroutine(FacePlayer());
            StartCoroutine(CheckDying());

            if (moveWithTarget)
            {
                StartCoroutine(PlayerFollowTarget(targetPosition));
            }

            // Subscribed per emote and removed in StopEmote, so Back cancels only a running emote.
            _backAction.action.performed += CancelCurrentEmote;
            Managers.GetManager<WindowsHandler>().onUiWindowEvent += OnUiWindowEvent;
            
            _blockOtherEmotes = blockOtherEmotes;
            
            return true;
        }

        private void CancelCurrentEmote(InputAction.CallbackContext context)
        {
            StopEmote();
        }

        private void ShortcutEmote(InputAction.CallbackContext context)
        {
            if (GetComponent<PlayerInputDispatcher>().IsPressingDevKey() || GameOptionsUtility.GameOption.Get<GameOptionsUtility.ControlOption>().emotesDisabled)
            {
                return;
            }
            // The emote index is the shortcut's value rounded, e.g. 3.0 plays emote 3, always
            // looping.
            PlayEmote(
                (int)math.round(context.action.ReadValue<float>())
            , true
            );
        }

        private IEnumerator StopEmoteWhenFinished()
        {
            // Waits while the layer 2 state length is exactly 1, then until its normalized time is
            // within 0.01 of 1, e.g. 0.995 ends the emote.
            while (_localAnimator.GetCurrentAnimatorStateInfo(2).length == 1)
            {
                yield return null;
            }

            while (math.abs(_localAnimator.GetCurrentAnimatorStateInfo(2).normalizedTime - 1) > 0.01f)
            {
                yield return null;
            }

            StopEmote();
        }

        private IEnumerator FacePlayer()
        {
            // A yaw of zero counts as the camera not being synced yet, so this polls each frame
            // until it changes.
            while (Camera.main.transform.localEulerAngles.y < float.Epsilon) // Wait 1 frame for initial camera sync
            {
                yield return null;
            }

            // Turns the free-look so the view lands at the target angle, e.g. target 180 with
            // camera yaw 30 gives an axis value of 150.
            GetComponentInChildren<CinemachineFreeLook>().m_XAxis.Value = _targetViewAngle - Camera.main.transform.localEulerAngles.y;
            GetComponentInChildren<CinemachineFreeLook>().m_YAxis.Value = _targetViewAngleY;
        }

        /// <summary>
        /// Polls every frame and stops the emote once the gauges report dying.
        /// </summary>
        private IEnumerator CheckDying()
        {
            while (true)
            {
                if (_playerGaugeHandler != null && _playerGaugeHandler.GetPlayerIsDying())
                {
                    StopEmote();
                    break;
                }

                yield return null;
            }
            
        }
        
        private IEnumerator PlayerFollowTarget(Transform target)
        {
            while (true)
            {
                // Yields first, then copies the target's pose each frame; only StopAllCoroutines
                // ends the loop.
                yield return null;
                transform.SetPositionAndRotation(target.position, target.rotation);
                Physics.SyncTransforms();
            }
        }

        public void InitInputs() 
        {
            foreach (var action in _actionsToDisable)
            {
                action.action.Disable();
            }
        }

        public void StopEmote()
        {
            // Failsafe
            if (!GetIsActive())
            {
                // Returns when no emote runs, so repeated calls do nothing.
                return;
            }

            if (_collidersToDisable != null)
            {
                foreach (var collider in _collidersToDisable)
                {
                    collider.enabled = true;
                }

                _collidersToDisable = null;
            }

            var visualsToggler = Managers.GetManager<VisualsToggler>();

            // Stopped first so the follow coroutine cannot move the player after the pose restore
            // below.
            StopAllCoroutines();
            _playerCanAct.SetCameraBlocked(false);
            _cinemachineBrain.enabled = false;

            _cinemachineBrain.transform.localPosition = _savedCameraPosition;
            _cinemachineBrain.transform.localRotation = _savedCameraRotation;
            // With a target, the player returns at the same offset from the target's current
            // position, not at the spot saved at start.
            if (_targetPosition != null) {
                transform.SetPositionAndRotation(
                    _targetPosition.position - _savedPlayerPosition, 
                    _savedPlayerRotation
                );
            } else {
                transform.SetPositionAndRotation(
                    _savedPlayerPosition, 
                    _savedPlayerRotation
                );
            }
            Camera.main.fieldOfView = _savedCameraFOV;

            foreach (var action in _actionsToDisable)
            {
                action.action.Enable();
            }

            if (_visualsToggled)
            {
                // The UI is toggled back only if it is still hidden, since hideUI may have left it
                // shown.
                if (visualsToggler.IsHidden())
                {
                    visualsToggler.ToggleUi();
                }

                visualsToggler.TogglePlayerNames();
                visualsToggler.ToggleHand();
            }
            _fullModel.SetActive(false);

            // Restore camera orbits
            var orbits = GetComponentInChildren<CinemachineFreeLook>().m_Orbits;
            for (var i = 0; i < orbits.Length; ++i) {
                // Writes the saved entries back into the component's array; the early return above
                // ensures PlayEmote filled _savedOrbits first.
                orbits[i] = _savedOrbits[i];
            }
            _savedOrbits.Clear();

            _localAnimator.SetInteger("Emote", 0);
            _playerShareState.SetEmote(0);

            _backAction.action.performed -= CancelCurrentEmote;
            Managers.GetManager<WindowsHandler>().onUiWindowEvent -= OnUiWindowEvent;
            
            _blockOtherEmotes = false;

            _emoteFinishedCallback?.Invoke();
        }

        private void OnUiWindowEvent(bool isOpen, UiWindow uiWindow)
        {
            // With the UI hidden, opening any window closes all windows and ends the emote;
            // otherwise every window event disables the listed inputs again.
            if (_uiHidden)
            {
                if (isOpen)
                {
                    Managers.GetManager<WindowsHandler>().CloseAllWindows();
                    StopEmote();
                    return;
                }
            }
            else 
            {
                InitInputs();
            }
        }

    }
}
