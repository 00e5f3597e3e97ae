/*
 * Turns look input into camera pitch and body yaw. InputOnLookDirection stores the latest delta
 * after gamepad scaling and axis inversion, and rotates at once when smoothing is off. When
 * smoothing is on, the component is enabled so Update rotates every frame, easing toward the
 * stored delta. Start loads sensitivity, inversion and field of view from the saved control
 * options, then disables the component until ToggleCameraSmoothing enables it.
 */
using GameOptionsUtility;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Manage the look of the player and the camera.
    /// </summary>
    public class PlayerLookable : MonoBehaviour
    {
        [Header("Objects")]
        public Transform m_Camera;

        [Header("Look")]
        public Vector2 sensitivity;
        public float gamePadLookSensitivity;
        public float PitchSpeed;
        public float TurnSpeed;
        public float MaxPitch;
        public bool isIntro = false;

        /// <summary>
        /// Accumulated camera pitch in degrees, kept within plus or minus MaxPitch.
        /// </summary>
        private float _pitch;
        private Vector2 _mouseDelta;
        /// <summary>
        /// Delta actually applied; with smoothing on, it trails the input.
        /// </summary>
        private Vector2 _smoothMouse;
        private Camera _camera;
        private PlayerCanAct _playerCanAct;
        private bool _invertMouseAxisX = false;
        private bool _invertMouseAxisY = false;
        private bool _cameraSmoothingActivated = false;
        /// <summary>
        /// Lerp factor before dividing by 3: 1 when smoothing is off, 0.075 when it is on.
        /// </summary>
        private float _smoothingValue = 1f;

        public void Start()
        {
            _smoothMouse = new Vector2(_mouseDelta.x, _mouseDelta.y);

            _playerCanAct = GetComponent<PlayerCanAct>();
            _camera = m_Camera.gameObject.GetComponent<Camera>();

            // Disable until activation.
            enabled = false;

            // Default settings.
            SetSensitivity(GameOption.Get<ControlOption>().mouseSensitivity);
            // Gamepad sensitivity also starts from the mouse sensitivity option.
            SetGamepadSensitivity(GameOption.Get<ControlOption>().mouseSensitivity);
            SetInvertMouseAxis(GameOption.Get<ControlOption>().mouseAxisX, GameOption.Get<ControlOption>().mouseAxisY);
            SetFov(GameOption.Get<ControlOption>().fov);
        }

        public void OnValidate()
        {
            // Default camera height, as if editor changes it after script is initialized.
            if (m_Camera != null)
            {
                // Places the camera at the player height taken from PlayerMovable.
                m_Camera.transform.localPosition = new Vector3(0, GetComponent<PlayerMovable>().PlayerHeight, 0);
            }
        }

        public void UpdateRotation()
        {
            // Sensitivity is tripled on both axes before smoothing.
            Vector2 scaledDelta = Vector2.Scale(_mouseDelta, new Vector2(sensitivity.x * 3f, sensitivity.y * 3f));

            if (_cameraSmoothingActivated)
            {
                // With smoothing on, each frame covers 0.025 of the gap to the target (0.075 / 3).
                _smoothMouse.x = Mathf.Lerp(_smoothMouse.x, scaledDelta.x, _smoothingValue / 3f);
                _smoothMouse.y = Mathf.Lerp(_smoothMouse.y, scaledDelta.y, _smoothingValue / 3f);
            }
            else
            {
                _smoothMouse = scaledDelta;
            }

            // Pitch changes by 0.02 × PitchSpeed × vertical delta; e.g. PitchSpeed 100 and delta 5
            // subtract 10 degrees before clamping.
            _pitch = Mathf.Clamp(_pitch - 0.02f * PitchSpeed * _smoothMouse.y, -MaxPitch, MaxPitch);
            m_Camera.transform.localEulerAngles = new Vector3(_pitch, 0, 0);

            // Intro idle for menu.
            // Make sure we don't see behind the player
            if (isIntro == false)
            {
                transform.Rotate(transform.up, 0.02f * TurnSpeed * _smoothMouse.x);
            }
            else
            {
                // In the intro, yaw between 180 and 350 turns at the 0.02 rate and elsewhere at
                // 0.003, which slows turning outside that arc.
                if (transform.eulerAngles.y > 180 && transform.eulerAngles.y < 350)
                {
                    transform.Rotate(transform.up, 0.02f * TurnSpeed * _smoothMouse.x);
                }
                else
                {
                    // Rotate even more slowly.
                    transform.Rotate(transform.up, 0.003f * TurnSpeed * _smoothMouse.x);
                }
            }
        }

        private void Update()
        {
            UpdateRotation();
        }

        public void InputOnLookDirection(Vector2 value, bool isController = false)
        {
            // Warning if touching the same value, it will be called even if not changed as it works with Vector2 rather than only delta.
            // Note, we should have different method for controller or mouse.

            if (isController)
            {
                // Gamepad values are scaled by sensitivity and frame time; mouse deltas are used
                // as they are.
                value = value * gamePadLookSensitivity * Time.deltaTime;
            }

            // The delta is stored before the checks below, so while smoothing is on, Update still
            // applies it even when movement is blocked.
            _mouseDelta.x = _invertMouseAxisX ? value.x * -1f : value.x;
            _mouseDelta.y = _invertMouseAxisY ? value.y * -1f : value.y;

            // Can't move
            if (!_playerCanAct.GetCanMove())
            {
                return;
            }
            // Object named camera not attached.
            if (m_Camera == null)
            {
                return;
            }

            if (_cameraSmoothingActivated == false)
            {
                // With smoothing on, Update applies the rotation instead.
                UpdateRotation();
            }
        }

        public void ToggleCameraSmoothing()
        {
            _cameraSmoothingActivated = !_cameraSmoothingActivated;
            // Update only runs while smoothing is active.
            enabled = _cameraSmoothingActivated;
            _smoothingValue = _cameraSmoothingActivated ? 0.075f : 1;
        }

        public void SetSensitivity(float sensitivity)
        {
            this.sensitivity = new Vector2(sensitivity, sensitivity);
        }
        public void SetGamepadSensitivity(float sensitivity)
        {
            gamePadLookSensitivity = sensitivity;
        }
        public void SetInvertMouseAxis(bool invertAxisX, bool invertAxisY)
        {
            _invertMouseAxisX = invertAxisX;
            _invertMouseAxisY = invertAxisY;
        }

        public bool GetInvertMouseAxisX() { return _invertMouseAxisX; }
        public bool GetInvertMouseAxisY() { return _invertMouseAxisY; }
        public float GetGamepadSensitivity() { return gamePadLookSensitivity; }
        public float GetMouseSensitivity() { return sensitivity.x; }

        public void SetFov(float fov)
        {
            // _camera is null until Start runs, so earlier calls have no effect.
            if (_camera != null)
            {
                _camera.fieldOfView = fov;
            }
        }
    }
}
