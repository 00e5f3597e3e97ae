/*
 * Receives input from the Input System in two ways: action references polled each frame, and
 * InputValue message methods. It forwards that input to the player components cached in Start.
 * Each message method calls a public Dispatcher twin, so other code can trigger the same action.
 * Update handles continuous values: look input is rate-limited toward the stick value on a gamepad
 * and passed straight through for a mouse, while run and jump are read every frame. Several
 * actions are ignored while a typing window is open. Holding the dev key turns some bindings into
 * editor or debug shortcuts.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Unity.Mathematics;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    /// <summary>
    /// This class will be there to dispatch any input coming into the game.
    /// This will allow to be agnostic for the device type and device prefer inputs.
    /// They can change anytime.
    /// </summary>
    /// <see cref="Input.cs">
    /// https://docs.unity3d.com/ScriptReference/Input-anyKey.html
    /// https://docs.unity3d.com/ScriptReference/Input-GetButton.html
    /// </see>
    public class PlayerInputDispatcher : MonoBehaviour
    {

        /// <summary>
        /// This action's map is also the target for loading saved binding overrides for the whole
        /// map.
        /// </summary>
        [SerializeField]
        public InputActionReference lookAction;
        [SerializeField]
        public InputActionReference runAction;
        [SerializeField]
        public InputActionReference jumpAction;
        /// <summary>
        /// Held as a modifier; IsPressingDevKey counts it as pressed only when its value reads
        /// exactly 1.
        /// </summary>
        [SerializeField]
        public InputActionReference devSecretKey;
        /// <summary>
        /// Modifier that is passed to builder input and gates some controller shortcuts.
        /// </summary>
        [SerializeField]
        public InputActionReference accessibilityKey;

        /// <summary>
        /// Gamepad look value after step limiting; reset to zero whenever look input stops.
        /// </summary>
        private Vector2 _currentLook = Vector2.zero;
        private PlayerActionController _playerActionController;
        private PlayerLookable _playerLookable;
        private PlayerMovable _playerMovable;
        private PlayerBuilder _playerBuilder;
        private PlayerMultitool _playerMultitool;
        private PlayerEquipment _playerEquipment;
        private PlayerAudio _playerAudio;
        private PlayerShareState _playerShareState;

        private void Start()
        {
            // Load bindings if any saved.
            string rememberDataRebinds = PlayerPrefs.GetString("rebinds");
            // Overrides were saved as JSON under the rebinds key; an empty or missing entry keeps
            // the default bindings.
            if (!string.IsNullOrEmpty(rememberDataRebinds))
            {
                // For the moment this also store gamepad by being "all"
                lookAction.action.actionMap.LoadBindingOverridesFromJson(rememberDataRebinds);
            }

            // Cache info.
            _playerActionController = GetComponent<PlayerActionController>();
            // Components are fetched once from this GameObject. Only the move dispatcher
            // null-checks them; the other handlers call them directly.
            _playerLookable = GetComponent<PlayerLookable>();
            _playerMovable = GetComponent<PlayerMovable>();
            _playerBuilder = GetComponent<PlayerBuilder>();
            _playerMultitool = GetComponent<PlayerMultitool>();
            _playerEquipment = GetComponent<PlayerEquipment>();
            _playerAudio = GetComponent<PlayerAudio>();
            _playerShareState = GetComponent<PlayerShareState>();
        }

        // Update is for all keys presses. While "OnXYZ" are for key pressed.
        private void Update()
        {
            // Look action
            Vector2 newLookValue = lookAction.action.ReadValue<Vector2>();
            // Note, we need to be sure we aren't able to pool the same value again and again
            // as if there's any light placed, it would continue moving automatically.
            if (math.lengthsq(newLookValue) > 0)
            {
                // Controller.
                if (GamepadConfig.Instance.GetIsUsingController())
                {
                    // Determine the limit value for both axes.
                    float speed = 1500f * Time.deltaTime;

                    // Calculate the new look on both axes.
                    if (math.abs(newLookValue.x) > 0)
                    {
                        // Each axis moves toward the stick value by at most speed per frame and
                        // never overshoots it. E.g. at 60 fps speed is 25, so going from 0 toward
                        // 0.8 gives min(0.8, 25) = 0.8.
                        if (newLookValue.x > 0)
                        {
                            _currentLook.x = math.min(newLookValue.x, _currentLook.x + speed);
                        }
                        else
                        {
                            _currentLook.x = math.max(newLookValue.x, _currentLook.x - speed);
                        }
                    }
                    else
                    {
                        // A released axis drops to zero at once instead of stepping down.
                        _currentLook.x = 0;
                    }
                    // + Y axis
                    if (math.abs(newLookValue.y) > 0)
                    {
                        if (newLookValue.y > 0)
                        {
                            _currentLook.y = math.min(newLookValue.y, _currentLook.y + speed);
                        }
                        else
                        {
                            _currentLook.y = math.max(newLookValue.y, _currentLook.y - speed);
                        }
                    }
                    else
                    {
                        _currentLook.y = 0;
                    }
                }
                // Mouse.
                else
                {
                    // Mouse deltas are forwarded unchanged.
                    _currentLook = newLookValue;
                }

                // The controller flag tells PlayerLookable to scale the value by gamepad
                // sensitivity and frame time.
                _playerLookable.InputOnLookDirection(_currentLook, GamepadConfig.Instance.GetIsUsingController());
            }
            else
            {
                // Clearing here makes the gamepad step limit start from zero the next time the
                // stick moves.
                _currentLook = Vector2.zero;
            }

            // Run action.
            float runValue = runAction.action.ReadValue<float>();
            // Run and jump are polled every frame, so receivers also see 0 after release, not only
            // presses.
            _playerMovable.InputOnRun(runValue);
            _playerAudio.InputOnRun(runValue);
            // Jump action.
            float jumpValue = jumpAction.action.ReadValue<float>();
            _playerMovable.InputOnJump(jumpValue);
            _playerAudio.InputOnJump(jumpValue);
            _playerShareState.InputOnJump(jumpValue);
        }

        /// <summary>
        /// The named action invokes this with an InputValue; the dispatcher twin can be called
        /// directly with a vector.
        /// </summary>
        private void OnMove(InputValue value)
        {
            OnMoveDispatcher(value.Get<Vector2>());
        }
        public void OnMoveDispatcher(Vector2 moveValue)
        {
            // Unlike most dispatchers, this one tolerates missing movement or audio components.
            if (_playerMovable != null)
            {
                _playerMovable.InputOnMove(moveValue);
            }
            if (_playerAudio != null)
            {
                _playerAudio.InputOnMove(moveValue);
            }
        }

        private void OnAction()
        {
            OnActionDispatcher();
        }
        public void OnActionDispatcher()
        {
            _playerActionController.InputOnAction();
            // The builder also receives whether the accessibility modifier is held at the moment
            // of the action.
            _playerBuilder.InputOnAction(IsPressingAccessibilityKey());
        }

        private void OnCancelAction()
        {
            OnCancelActionDispatcher();
        }
        public void OnCancelActionDispatcher()
        {
            _playerBuilder.InputOnCancelAction();
        }

        private void OnOpenInventory()
        {
            OnOpenInventoryDispatcher();
        }
        public void OnOpenInventoryDispatcher()
        {
            // Ignored while a feedback, text input or chat window is open.
            if (IsTyping())
            {
                return;
            }

            WindowsHandler windowsHandler = Managers.GetManager<WindowsHandler>();

            // We want to create some dev null items if pressing a dev key in editor.
            if (IsPressingDevKey() && Application.isEditor)
            {
                // Editor-only shortcut: the dev key with this binding sets every world unit to
                // zero instead of opening a window.
                Managers.GetManager<WorldUnitsHandler>().SetAllWorldUnitsTo(0f);
                return;
            }

            // If we have an UI open, close it.
            if (windowsHandler.GetHasUiOpen())
            {
                // With a controller, an open window is left open, so on a gamepad this binding
                // only opens the inventory.
                if (!GamepadConfig.Instance.GetIsUsingController())
                {
                    windowsHandler.CloseAllWindows();
                }
            }
            // Else, we display our inventory.
            else
            {
                // Reached only when no window is open, so the toggle opens the equipment screen.
                windowsHandler.ToggleUi(UiType.Equipment);
            }
        }

        private void OnOpenConstruction()
        {
            OnOpenConstructionDispatcher();
        }
        public void OnOpenConstructionDispatcher()
        {
            if (IsTyping())
            {
                return;
            }

            // We want to create some dev null items if pressing a dev key in editor.
            if (IsPressingDevKey() && Application.isEditor)
            {
                // Counterpart of the inventory shortcut: sets every world unit to a very large
                // value.
                Managers.GetManager<WorldUnitsHandler>().SetAllWorldUnitsTo(10000000000000000f);
                return;
            }

            // Can display constructions?
            if (_playerMultitool.HasEnabledState(MultiToolState.Build) || Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft())
            {
                // If not playing with a controller we can toggle it as we want.
                if (!GamepadConfig.Instance.GetIsUsingController())
                {
                    // With mouse and keyboard, this binding opens or closes the construction
                    // window.
                    Managers.GetManager<WindowsHandler>().ToggleUi(UiType.Construction);

                    // Turn off anything that is build related on the player multitool.
                    // We use a multitool state so that the mechanism to re-display the last build item is used.
                    _playerMultitool.SetState(MultiToolState.Null); // Reset to force everything concerned by this state to reset.
                    _playerMultitool.SetState(MultiToolState.Build);
                }
                // Otherwise it acts like a OneWay switch.
                else
                {
                    // With a controller it only opens, and only when no other window is open.
                    if (!Managers.GetManager<WindowsHandler>().GetHasUiOpen())
                    {
                        Managers.GetManager<WindowsHandler>().OpenAndReturnUi(UiType.Construction);

                        // Turn off anything that is build related on the player multitool.
                        // We use a multitool state so that the mechanism to re-display the last build item is used.
                        _playerMultitool.SetState(MultiToolState.Null); // Reset to force everything concerned by this state to reset.
                        _playerMultitool.SetState(MultiToolState.Build);
                    }
                }
            }
            // Simple cursor display if it can't act as such for the sake of showing something.
            else
            {
                // Shown for 2 seconds when the multitool lacks the build state and free craft is
                // off.
                Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_warn_no_constr_chip", 2f);
            }
        }

        private void OnOpenChatWindow()
        {
            // On a controller, holding the accessibility modifier stops chat from opening; photo
            // mode and unstuck require the opposite.
            if (GamepadConfig.Instance.GetIsUsingController() && accessibilityKey.action.IsPressed())
            {
                return;
            }

            Managers.GetManager<WindowsHandler>().OpenAndReturnUi(UiType.Chat);
        }

        private void OnEscape()
        {
            OnEscapeDispatcher();
        }
        public void OnEscapeDispatcher()
        {
            // Escape closes all open windows first; only when none is open does it toggle the
            // pause menu.
            if (Managers.GetManager<WindowsHandler>().GetHasUiOpen())
            {
                Managers.GetManager<WindowsHandler>().CloseAllWindows();
            }
            else
            {
                Managers.GetManager<WindowsHandler>().ToggleUi(UiType.Pause);
            }
        }

        private void OnRotateObject(InputValue value)
        {
            OnRotateObjectDispatcher(value.Get<Vector2>());
        }
        private void OnRotateObjectKey()
        {
            // The rotate keys reuse the scroll path with a fixed vertical value of plus or minus
            // 360.
            OnRotateObjectDispatcher(new Vector2(0, 360));
        }
        private void OnRotateObjectKey2()
        {
            OnRotateObjectDispatcher(new Vector2(0, -360));
        }
        public void OnRotateObjectDispatcher(Vector2 mouseScroll)
        {
            // Builder and multitool both receive the same rotate input.
            _playerBuilder.InputOnRotateObject(mouseScroll, IsPressingAccessibilityKey());
            _playerMultitool.InputOnRotateObject(mouseScroll);
        }

        private void OnToggleLight()
        {
            // The typing check is only in the message method, so a direct dispatcher call toggles
            // the light even while typing.
            if (IsTyping())
            {
                return;
            }
            OnToggleLightDispatcher();
        }
        public void OnToggleLightDispatcher()
        {
            _playerMultitool.ToggleLight();
        }

        private void OnPressEnter()
        {
            OnPressEnterDispatcher();
        }
        public void OnPressEnterDispatcher()
        {
            // Enter only closes windows when the opened UI is text input; otherwise it does
            // nothing here.
            if (Managers.GetManager<WindowsHandler>().GetOpenedUi() == UiType.TextInput)
            {
                Managers.GetManager<WindowsHandler>().CloseAllWindows();
            }
        }

        private void OnShowFeedback()
        {
            OnShowFeedbackDispatcher();
        }
        public void OnShowFeedbackDispatcher()
        {
            Managers.GetManager<WindowsHandler>().ToggleUi(UiType.Feedback);
        }

        private void OnShowMap()
        {
            OnShowMapDispatcher();
        }
        public void OnShowMapDispatcher()
        {
            if (IsTyping())
            {
                return;
            }

            // Without the map chip, nothing opens.
            if (_playerEquipment.GetHasMapChip())
            {
                // Inside a procedural instance, the same key opens the portal generator instead of
                // the map. A missing handler instance counts as being outside.
                if (ProceduralInstancesHandler.Instance != null && ProceduralInstancesHandler.Instance.IsInsideAnInstance(transform.position))
                {
                    Managers.GetManager<WindowsHandler>().ToggleUi(UiType.PortalGenerator);
                }
                else
                {
                    Managers.GetManager<WindowsHandler>().ToggleUi(UiType.Map);
                }
            }
        }

        private void OnPhotoMode()
        {
            OnPhotoModeDispatcher();
        }
        public void OnPhotoModeDispatcher()
        {
            // On a controller, photo mode needs the accessibility modifier held.
            if (GamepadConfig.Instance.GetIsUsingController() && !accessibilityKey.action.IsPressed())
            {
                return;
            }
            Managers.GetManager<VisualsToggler>().ToggleUi();
            // The hand and player names are toggled together with the UI only when the third
            // person view reports inactive.
            if (!GetComponent<PlayerThirdPersonView>().GetIsActive())
            {
                Managers.GetManager<VisualsToggler>().ToggleHand();
                Managers.GetManager<VisualsToggler>().TogglePlayerNames();
            }
        }

        private void OnUnstuck()
        {
            OnUnstuckDispatcher();
        }
        public void OnUnstuckDispatcher()
        {
            // Same controller gate as photo mode.
            if (GamepadConfig.Instance.GetIsUsingController() && !accessibilityKey.action.IsPressed())
            {
                return;
            }
            _playerMovable.InputOnUnstuck();
        }

        private void OnCloseUi()
        {
            OnCloseUiDispatcher();
        }
        public void OnCloseUiDispatcher()
        {
            Managers.GetManager<WindowsHandler>().CloseAllWindows();
        }

        private bool IsTyping()
        {
            // Without a windows handler, nothing counts as typing.
            if (Managers.GetManager<WindowsHandler>() == null)
            {
                return false;
            }

            // These three opened UI types count as typing.
            if (Managers.GetManager<WindowsHandler>().GetOpenedUi() == UiType.Feedback) { return true; }
            if (Managers.GetManager<WindowsHandler>().GetOpenedUi() == UiType.TextInput) { return true; }
            if (Managers.GetManager<WindowsHandler>().GetOpenedUi() == UiType.Chat) { return true; }

            return false;
        }

        public bool IsPressingAccessibilityKey()
        {
            // Exact comparison with 1, so a partly pressed analog value counts as not pressed.
            return accessibilityKey.action.ReadValue<float>() == 1f;
        }

        private void OnBlockView()
        {
            OnBlockViewDispatcher();
        }
        public void OnBlockViewDispatcher()
        {
            // The dev view block works only in the editor, and not while typing.
            if (!Application.isEditor)
            {
                return;
            }

            if (IsTyping())
            {
                return;
            }

            GetComponent<PlayerCanAct>().SetDevBlockView();
        }

        private void OnSwitchFlyMode()
        {
            // Without the dev key, this advances the trailer build, and only in trailer builds;
            // with the dev key, fly mode toggles.
            if (IsPressingDevKey() == false)
            {
                // Switch to the next floor of the build.
                if (GameConfig.IsTrailerBuild)
                {
                    FindFirstObjectByType<TrailerEvolution>().ToggleBuild();
                }
            }
            else
            {
                _playerMovable.ToggleFlyMode();
            }
        }

        public void OnTogglePlayMode()
        {
            // This and the following toggles do nothing unless the dev key is held.
            if (IsPressingDevKey() == false)
            {
                return;
            }

            Managers.GetManager<GameSettingsHandler>().TogglePlayMode();
        }

        public void OnToggleUi()
        {
            if (IsPressingDevKey() == false)
            {
                return;
            }

            Managers.GetManager<VisualsToggler>().ToggleUi();
        }

        public void OnToggleHand()
        {
            if (IsPressingDevKey() == false)
            {
                return;
            }

            Managers.GetManager<VisualsToggler>().ToggleHand();
        }

        public void OnTogglePlayerNames()
        {
            if (IsPressingDevKey() == false)
            {
                // Without the dev key, this binding forces a music change instead.
                Managers.GetManager<MusicsHandler>().ForceChangeMusic();
                return;
            }

            Managers.GetManager<VisualsToggler>().TogglePlayerNames();
        }

        public void OnToggleBalancing()
        {
            if (IsPressingDevKey() == false)
            {
                return;
            }

            Managers.GetManager<WindowsHandler>().ToggleUi(UiType.Balancing);
        }

        public void OnToggleTerrainPerf()
        {
            if (IsPressingDevKey() == false)
            {
                return;
            }

            Managers.GetManager<TerrainPerformanceHandler>().ToogleAllPerfs();
        }

        public void OnToggleCameraSmoothing()
        {
            if (IsPressingDevKey() == false)
            {
                return;
            }

            _playerLookable.ToggleCameraSmoothing();
        }

        public bool IsPressingDevKey()
        {
            return devSecretKey.action.ReadValue<float>() == 1f;
        }

        private void OnPressWishlist()
        {
            // Opens the store page address from GameConfig outside the game.
            Application.OpenURL(GameConfig.SteamStorePageUrl);
        }
    }
}
