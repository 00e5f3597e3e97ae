/*
 * Lets the local player drive a vehicle. After the parent OwnershipSwitcher grants ownership, a
 * seated emote is played and the component enables itself. From then on it turns keyboard or
 * gamepad input into steer, throttle and brake values on the parent VehicleController at each
 * physics step. While driving it swaps input actions, shrinks and lifts the player's
 * CharacterController, toggles configured objects, shows drive hints and offers a first-person
 * camera. The emote's finish callback undoes all of this, releases ownership and runs a short
 * coroutine that holds the vehicle still while the player is unstuck. Update, LateUpdate and
 * FixedUpdate only run while the component is enabled, which is the driving period.
 */
using Cinemachine;
using EVP;
using System.Collections;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    public class ActionTakeControl : Actionnable
    {
        [SerializeField] private int _emoteIndex;
        [SerializeField] private Transform _targetPosition;
        [SerializeField] private float _orbitRadiusFactor = 2f;
        [SerializeField] private float _targetViewAngleY = 0.2f;
        [SerializeField] private Collider[] _collidersToDisable;

        [SerializeField] private InputActionReference[] _actionsToDisable;
        [SerializeField] private InputActionReference[] _actionsToEnable;

        [SerializeField] private InputActionReference _move;
        [SerializeField] private InputActionReference _gamepadThrottle;
        [SerializeField] private InputActionReference _gamepadBrake;
        [SerializeField] private InputActionReference _resetVehicle;
        [SerializeField] private InputActionReference _cameraMove;
        [SerializeField] private InputActionReference _switchView;
        [SerializeField] private InputActionReference _switchLights;
        [SerializeField] private float _fpsMoveSpeed = 100f;
        [SerializeField] private Vector2 _fpsYAngleLimits = new Vector2(-160,160);
        [SerializeField] private Vector2 _fpsXAngleLimits = new Vector2(-40,20);
        [SerializeField] private Transform _fps;

        [SerializeField] private GameObject[] _toActivateWhenUsing;
        [SerializeField] private GameObject[] _toDesactivateWhenUsing;

        [SerializeField] private VehicleShareData _vehicleShareData;
        [SerializeField] private VehicleEquipment _vehicleEquipment;

        /// <summary>
        /// Static, so every instance shares the active player's third-person view. It is filled on
        /// the first hover, and OnAction relies on a hover having happened before it.
        /// </summary>
        private static PlayerThirdPersonView _playerEmotes;

        private EVP.VehicleController _target;

        /// <summary>
        /// State saved when driving starts and restored when the emote finishes: the camera axis
        /// action that was replaced, and the CharacterController shape before it is shrunk.
        /// </summary>
        private InputActionReference _cameraMoveSave;
        private float _characterRadiusSave;
        private float _characterHeightSave;
        private Vector3 _characterCenterSave;

        /// <summary>
        /// Pose of the free-look camera, saved when switching to first person and put back when
        /// switching back.
        /// </summary>
        private Vector3 _freeLookPositionSave;
        private Quaternion _freeLookRotationSave;

        private void Awake()
        {
            // Starts disabled so the driving updates stay off until control is granted.
            enabled = false;
            _target = GetComponentInParent<VehicleController>();
        }

        private void InitIfNeeded()
        {
            if (_playerEmotes == null)
            {
                _playerEmotes = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerThirdPersonView();
            }
        }

        public override void OnAction()
        {

            // Acting on the vehicle while the multitool is in deconstruct mode does not seat the
            // player.
            if (Managers.GetManager<PlayersManager>().GetActivePlayerController().GetMultitool().GetState() == DataConfig.MultiToolState.Deconstruct)
            {
                return;
            }

            // Take the ownership of the target
            GetComponentInParent<OwnershipSwitcher>().AskForOwnership((bool result) =>
            {
                // The ownership answer arrives through this callback, and nothing changes if
                // ownership is refused.
                if (result)
                {
                    // Activate and Change states
                    PlayerMainController playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                    // Driving state is set up only if the emote actually starts.
                    // EmoteFinishedCallback is the one place where it is torn down.
                    if (_playerEmotes.PlayEmote(
                        _emoteIndex,
                        true,
                        _targetPosition,
                        _collidersToDisable,
                        0,
                        _targetViewAngleY,
                        _orbitRadiusFactor,
                        true,
                        true,
                        true,
                        false,
                        true,
                        EmoteFinishedCallback))
                    {
                        // The hover prompt is cleared before enabling, so the drive text and hint
                        // do not stay on screen while driving.
                        CleanState();
                        enabled = true;
                        _target.GetComponent<UpdateNetworkRigidBodyState>().SetVehicleControllerEnabled(true);
                        InitInputs();
                        // Lock player position
                        if (_targetPosition.TryGetComponent(out LockNetworkPlayerPosition lockNetworkPlayerPosition))
                        {
                            lockNetworkPlayerPosition.SetPlayerLocked(true, playerMainController.OwnerClientId);
                        }

                        // Enable free look input provider
                        _cameraMoveSave = _playerEmotes.GetInputProvider().XYAxis;
                        // The previous axis action was saved just above, and EmoteFinishedCallback
                        // puts it back.
                        _playerEmotes.GetInputProvider().XYAxis = _cameraMove;
                        _playerEmotes.GetInputProvider().enabled = true;

                        playerMainController.GetMultitool().SwitchOffLight();
                        playerMainController.GetComponent<PlayerFallDamage>().enabled = false;
                        CharacterController controller = playerMainController.GetComponent<CharacterController>();
                        // The shape must be saved before SetCharacterControllerOnTop(true) shrinks
                        // it. Otherwise the later restore would bring back the shrunken values.
                        _characterRadiusSave = controller.radius;
                        _characterHeightSave = controller.height;
                        _characterCenterSave = controller.center;
                        SetCharacterControllerOnTop(true);

                        foreach (GameObject go in _toActivateWhenUsing)
                        {
                            go.SetActive(true);
                        }
                        foreach (GameObject go in _toDesactivateWhenUsing)
                        {
                            go.SetActive(false);
                        }

                        // Set listner on window
                        Managers.GetManager<WindowsHandler>().onUiWindowEvent += OnUiWindowEvent;

                        // Display hints
                        GameObject inputHints = Managers.GetManager<BaseHudHandler>().GetDriveInputHints();
                        // Light hint entries are shown only when the vehicle carries a light. Hint
                        // children that are not found are skipped.
                        bool hasLight = _vehicleEquipment.GetHasEquipment(DataConfig.EquipableType.MultiToolLight);
                        Transform lightGamepad = inputHints.transform.Find("Gamepad/Light");
                        Transform lightKb = inputHints.transform.Find("Keyboard/Light");
                        inputHints.SetActive(true);
                        if(lightGamepad != null)
                        {
                            lightGamepad.gameObject.SetActive(hasLight);
                        }
                        if(lightKb != null)
                        {
                            lightKb.gameObject.SetActive(hasLight);
                        }
                    }
                }
            });
        }

        public override void OnHover()
        {
            InitIfNeeded();

            GamepadConfig.Instance.SetGamepadHintButtonVisible("Drive", true);
            if(!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText("UI_Drive");
            }
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            // Hover-out only clears the prompt and never ends driving.
            CleanState();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            CleanState();
            // The component is enabled only while driving. The emote is stopped only if the scene
            // is still loaded, not while it is being unloaded.
            if (enabled)
            {
                Scene scene = gameObject.scene;
                if (scene.isLoaded)
                {
                    _playerEmotes.StopEmote();
                }
            }
        }

        private void CleanState()
        {
            // Clearing the drive prompt and calling the base hover-out happen only when a hover is
            // in progress, so OnAction, hover-out and destruction can all call this.
            if (_hovering)
            {
                _hudHandler.CleanCursorTextIfCode(string.Empty);
                if (GamepadConfig.Instance != null)
                {
                    GamepadConfig.Instance.SetGamepadHintButtonVisible("Drive", false);
                }
                base.OnHoverOut();
            }
        }

        /// <summary>
        /// Drive hints are hidden while any window is open. When it closes, the driving input set
        /// is re-applied so those actions are enabled again.
        /// </summary>
        private void OnUiWindowEvent(bool isOpen, UiWindow uiWindow)
        {
            Managers.GetManager<BaseHudHandler>().GetDriveInputHints().SetActive(!isOpen);
            if (!isOpen)
            {
                InitInputs();
            }
        }

        /// <summary>
        /// Disables the listed on-foot actions and enables the driving ones. Move, reset and lights
        /// are always enabled here because FixedUpdate, Update and LateUpdate read them.
        /// </summary>
        private void InitInputs()
        {
            foreach (InputActionReference action in _actionsToDisable)
            {
                action.action.Disable();
            }
            foreach (InputActionReference action in _actionsToEnable)
            {
                action.action.Enable();
            }
            _move.action.Enable();
            _resetVehicle.action.Enable();
            _switchLights.action.Enable();
        }

        /// <summary>
        /// Reverses OnAction: it releases ownership, restores inputs, zeroes every vehicle input,
        /// unlocks the seat, restores the camera and fall damage, returns the toggled objects and
        /// stops listening to window events.
        /// </summary>
        private void EmoteFinishedCallback()
        {
            // Free ownership of the target
            OwnershipSwitcher ownershipSwitcher = GetComponentInParent<OwnershipSwitcher>();
            if (ownershipSwitcher != null)
            {
                ownershipSwitcher.ResetOwnership();
            }

            // Reset states
            foreach (InputActionReference action in _actionsToDisable)
            {
                // Only the actions that were disabled for driving are re-enabled here.
                action.action.Enable();
            }
            // Disabling stops FixedUpdate from writing inputs, so the zeroes set below stay in
            // place.
            enabled = false;
            _target.steerInput = 0;
            _target.throttleInput = 0;
            _target.brakeInput = 0;
            _target.handbrakeInput = 0;

            // Unlock player position
            if (_targetPosition.TryGetComponent(out LockNetworkPlayerPosition lockNetworkPlayerPosition))
            {
                lockNetworkPlayerPosition.SetPlayerLocked(false, 0);
            }

            // Reset free look input provider
            _playerEmotes.GetFreeLook().enabled = true;
            SetPlayerControllersEnabled(true);
            _playerEmotes.GetInputProvider().XYAxis = _cameraMoveSave;

            Managers.GetManager<PlayersManager>().GetActivePlayerController().GetComponent<PlayerFallDamage>().enabled = true;
            Managers.GetManager<PlayersManager>().GetActivePlayerController().GetComponent<PlayerFallDamage>().ResetLastGroundPlace();

            // The CharacterController shape is restored inside this coroutine, not here, once the
            // vehicle has been frozen.
            StartCoroutine(GetOut(true));

            foreach (GameObject go in _toActivateWhenUsing)
            {
                go.SetActive(false);
            }
            foreach (GameObject go in _toDesactivateWhenUsing)
            {
                go.SetActive(true);
            }
            Managers.GetManager<WindowsHandler>().onUiWindowEvent -= OnUiWindowEvent;
            Managers.GetManager<BaseHudHandler>().GetDriveInputHints().SetActive(false);
        }

        /// <summary>
        /// With unstuck set, the vehicle is frozen (kinematic, controller off) for 0.1 s while the
        /// player is pushed out. Then the player's saved shape is restored, and 0.5 s later the
        /// vehicle's physics and controller resume. That makes 0.6 s in total, or 0.5 s without
        /// unstuck.
        /// </summary>
        private IEnumerator GetOut(bool unstuck)
        {
            if (unstuck)
            {
                _target.GetComponent<Rigidbody>().isKinematic = true;
                _target.GetComponent<UpdateNetworkRigidBodyState>().SetVehicleControllerEnabled(false);
                yield return new WaitForSeconds(0.1f);
                // Unstuck of the player
                PlayerMainController playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                playerMainController.GetPlayerMovable().InputOnUnstuck();
                playerMainController.GetPlayerMovable().InputOnUnstuck();
            }
            SetCharacterControllerOnTop(false);
            yield return new WaitForSeconds(0.5f);
            _target.GetComponent<Rigidbody>().isKinematic = false;
            _target.GetComponent<UpdateNetworkRigidBodyState>().SetVehicleControllerEnabled(true);
        }

        /// <summary>
        /// Runs every frame while driving. Player CharacterControllers are re-enabled and the
        /// vehicle made non-kinematic again, so a reset from the previous frame holds the vehicle
        /// frozen for only one frame.
        /// </summary>
        private void Update()
        {
            if (_target == null)
            {
                return;
            }
            
            SetPlayerControllersEnabled(true);
            _target.GetComponent<Rigidbody>().isKinematic = false;

            if (_resetVehicle.action.WasPerformedThisFrame())
            {
                ResetVehicle();
            }
        }

        private void LateUpdate()
        {
            // Lights toggle only when the vehicle has shared data, and the player's multitool
            // light is switched off each time.
            if (_switchLights.action.WasPerformedThisFrame() && _vehicleShareData != null)
            {
                _vehicleShareData.SwitchLights();
                Managers.GetManager<PlayersManager>().GetActivePlayerController().GetMultitool().SwitchOffLight();
            }
            if(_switchView.action.WasPerformedThisFrame())
            {
                // Switch view alternates between the free-look rig and a manual first-person
                // camera placed at the _fps anchor.
                CinemachineFreeLook freeLook = _playerEmotes.GetFreeLook();
                if (freeLook.enabled)
                {
                    freeLook.enabled = false;
                    _freeLookPositionSave = Camera.main.transform.position;
                    _freeLookRotationSave = Camera.main.transform.rotation;
                    Camera.main.transform.SetPositionAndRotation(_fps.position, _fps.rotation);
                }
                else
                {
                    freeLook.enabled = true;
                    Camera.main.transform.SetPositionAndRotation(_freeLookPositionSave, _freeLookRotationSave);
                }
            }

            // First-person look is applied by hand only while free-look is off.
            if(!_playerEmotes.GetFreeLook().enabled)
            {
                PlayerLookable look = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerLookable();
                Vector2 input = _cameraMove.action.ReadValue<Vector2>() * (GamepadConfig.Instance.GetIsUsingController() ? 0.01f : 1); // Stupid, this input doesn't act the same with gamepad and mouse
                Transform cameraTransform = Camera.main.transform;
                // With a mouse sensitivity of 0.02 the factor is 1. A gamepad sensitivity of 7.5
                // also gives 1, applied to input already scaled by 0.01.
                float lookSensitivity = GamepadConfig.Instance.GetIsUsingController() ? look.GetGamepadSensitivity() / 7.5f : look.GetMouseSensitivity() / 0.02f;
                input = new Vector2(input.x * lookSensitivity * (look.GetInvertMouseAxisX() ? -1 : 1), input.y * lookSensitivity * (look.GetInvertMouseAxisY() ? -1 : 1));
                // Yaw turns around the anchor's up axis and pitch around the camera's own right
                // axis, both scaled by _fpsMoveSpeed and frame time. For example, a mouse delta x
                // of 2 at factor 1, speed 100 and a 0.016 s frame turns 3.2 degrees, negated.
                cameraTransform.Rotate(_fps.up, _fpsMoveSpeed * -input.x * Time.deltaTime, Space.World);
                cameraTransform.Rotate(cameraTransform.right, _fpsMoveSpeed * input.y * Time.deltaTime, Space.World);
                // The resulting local angles go through MathHelper.ClampAngle with the configured
                // limits. Roll is zeroed so rotating around two different axes cannot leave the
                // camera tilted.
                Vector3 angles = cameraTransform.localEulerAngles;
                angles.y = MathHelper.ClampAngle(angles.y, _fpsYAngleLimits.x, _fpsYAngleLimits.y);
                angles.x = MathHelper.ClampAngle(angles.x, _fpsXAngleLimits.x, _fpsXAngleLimits.y);
                angles.z = 0;
                cameraTransform.localRotation = Quaternion.Euler(angles);
            }
        }

        private void FixedUpdate()
        {
            if(_target == null)
            {
                return;
            }

            // The keyboard uses the vertical move axis for both values: the positive half is
            // throttle and the negative half is brake. The gamepad reads separate actions. Both
            // results are clamped to 0..1.
            float throttle = math.clamp(GamepadConfig.Instance.GetIsUsingController() ? _gamepadThrottle.action.ReadValue<float>() : _move.action.ReadValue<Vector2>().y, 0, 1);
            float brake = math.clamp(GamepadConfig.Instance.GetIsUsingController() ? _gamepadBrake.action.ReadValue<float>() :-_move.action.ReadValue<Vector2>().y, 0, 1);

            float forwardForce = 0.1f;
            float reverseForce = 0.1f;
            float finalThrottle = 0;
            float finalBrake = 0;
            // Moving forward faster than 0.1: both inputs pass through unchanged.
            if (_target.speed > forwardForce)
            {
                finalThrottle = throttle;
                finalBrake = brake;
            }
            else if (brake > reverseForce)
            {
                // Slow or backing with brake held: the brake becomes negative throttle, which
                // reverses. For example, speed 0.05 with stick y -0.8 gives throttle -0.8 and
                // brake 0.
                finalThrottle = -brake;
                finalBrake = 0;
            }
            else if (throttle > reverseForce)
            {
                // Throttle while reversing faster than 0.1 brakes instead. For example, speed -3
                // with stick y 0.6 gives throttle 0 and brake 0.6. If neither input exceeds 0.1
                // and the vehicle is not moving forward, both stay 0.
                if (_target.speed < -forwardForce)
                {
                    finalThrottle = 0;
                    finalBrake = throttle;
                }
                else
                {
                    finalThrottle = throttle;
                    finalBrake = 0;
                }
            }

            // Steering always comes from the move action's x axis, for gamepad as well.
            _target.steerInput = _move.action.ReadValue<Vector2>().x;
            _target.throttleInput = finalThrottle;
            _target.brakeInput = finalBrake;
        }

        /// <summary>
        /// Lifts the vehicle 2.5 up and 2 back along its own forward, keeps only its yaw so it
        /// stands upright, and freezes it. The next Update makes it non-kinematic again.
        /// </summary>
        private void ResetVehicle()
        {
            Rigidbody rigidbody = _target.GetComponent<Rigidbody>();
            Transform vehicleTransform = _target.cachedTransform;
            Vector3 eulers = vehicleTransform.localEulerAngles;
            rigidbody.isKinematic = true;
            vehicleTransform.SetPositionAndRotation(vehicleTransform.position + Vector3.up * 2.5f + vehicleTransform.forward * -2f, Quaternion.Euler(0, eulers.y, 0));
            SetPlayerControllersEnabled(false);
        }

        /// <summary>
        /// The shape is restored before the toggle and shrunk again afterwards. Because the shrunk
        /// shape adds 2 to the current center, restoring first keeps that offset from piling up
        /// across repeated calls.
        /// </summary>
        private void SetPlayerControllersEnabled(bool enabled)
        {
            SetCharacterControllerOnTop(false);
            foreach (var player in Managers.GetManager<PlayersManager>().playersControllers)
            {
                if(player != null)
                {
                    player.GetComponent<CharacterController>().enabled = enabled;
                }
            }
            SetCharacterControllerOnTop(true);
        }

        /// <summary>
        /// Enabling sets radius and height to 0.01 and raises the center by 2 from its current
        /// value. Disabling brings back the saved values, so calling this with true twice in a row
        /// would raise the center by 4.
        /// </summary>
        private void SetCharacterControllerOnTop(bool enabled)
        {
            CharacterController controller = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetComponent<CharacterController>();
            if (enabled)
            {
                controller.radius = 0.01f;
                controller.height = 0.01f;
                controller.center += new Vector3(0, 2, 0);
            }
            else
            {
                controller.radius = _characterRadiusSave;
                controller.height = _characterHeightSave;
                controller.center = _characterCenterSave;
            }
        }
    }
}
