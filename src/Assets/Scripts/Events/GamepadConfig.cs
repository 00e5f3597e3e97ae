/*
 * Tracks whether the player is using a controller or keyboard and mouse, and keeps selection,
 * cursor and input devices consistent with that mode. Every performed input action passes through
 * InputActionChangeCallback, which sets the static mode flag, shows or hides the cursor and
 * selects the current default element on switching to a controller. Screens register a start
 * selectable and an optional back handler on two parallel stacks, and only the top back handler is
 * subscribed to the back action. Submit on a selected TMP input field opens Steam's gamepad
 * keyboard, and its dismissal callback writes the text back and re-enables input. Instance is set
 * in Awake, and the subscriptions made in Start are removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using TMPro;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    using UnityEngine;
    using UnityEngine.InputSystem;
    using UnityEngine.InputSystem.Utilities;
    using UnityEngine.UI;

    public class GamepadConfig : MonoBehaviour
    {
        public static GamepadConfig Instance;
        [SerializeField] InputActionReference _navigate;
        [SerializeField] InputActionReference _submit;
        [SerializeField] InputActionReference _click;
        [SerializeField] InputActionReference _back;
        [SerializeField] GameObject _backGamepadButton;
        [SerializeField] GameObject _buttonsContainer;
        /// <summary>
        /// Static, so the mode is shared by every reader and outlives a replaced singleton
        /// component.
        /// </summary>
        static bool _isUsingController;

        /// <summary>
        /// True while an input field is selected that was not reached by a navigate input in the
        /// same frame. Only then do OnNavigate and OnSubmit treat the selection as an input field.
        /// </summary>
        bool _customNavigateActive;
        /// <summary>
        /// Navigation of the field being edited with the Steam keyboard, saved so it can be
        /// restored when the keyboard closes.
        /// </summary>
        UnityEngine.UI.Navigation _inputNavigation;
        TMP_InputField _blockedInput;
        Callback<GamepadTextInputDismissed_t> _gamepadTextInputDismissed;
        /// <summary>
        /// True while the Steam gamepad keyboard is open. Submit and performed-action handling are
        /// skipped during that time.
        /// </summary>
        bool _inputKeyboardEnabled;
        bool _gamepadDisabled;
        GameOptionsUtility.ControlOption _controlOptions;
        /// <summary>
        /// Parallel stacks: each push adds one start selectable and one back handler, which may be
        /// null, so the top entries belong to the same screen.
        /// </summary>
        Stack<Selectable> _startNavigationButtons = new Stack<Selectable>();
        Stack<Action<InputAction.CallbackContext>> _backActions = new Stack<Action<InputAction.CallbackContext>>();
        /// <summary>
        /// Gamepad count from the previous frame, used to notice the last gamepad being unplugged.
        /// </summary>
        int _gamepadCount;
        
        public void SetIsUsingController(bool isUsingController)
        {
            _isUsingController = isUsingController;
        }
        
        public bool GetIsUsingController()
        {
            return _isUsingController;
        }

        void Awake()
        {
            if (Instance != null)
            {
                // Only the duplicate component is destroyed; its GameObject stays.
                Destroy(this);
                return;
            }

            Instance = this;
        }

        void Start()
        {
            _controlOptions = GameOptionsUtility.GameOption.Get<GameOptionsUtility.ControlOption>();
            InputSystem.onActionChange += InputActionChangeCallback;
            _navigate.action.performed += OnNavigate;
            _submit.action.performed += OnSubmit;
            // Kept in a field so it can be disposed in OnDestroy to unregister from Steam.
            _gamepadTextInputDismissed = Callback<GamepadTextInputDismissed_t>.Create(OnGamepadTextInputDismissed);
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                InputSystem.onActionChange -= InputActionChangeCallback;
                _navigate.action.performed -= OnNavigate;
                _submit.action.performed -= OnSubmit;
                // Only the top back handler is ever subscribed, so only it needs removing.
                if (_backActions.Count > 0 && _backActions.Peek() != null)
                    _back.action.performed -= _backActions.Peek();
                _gamepadTextInputDismissed.Dispose();
                Instance = null;
            }
        }

        /// <summary>
        /// Called by Steam when its gamepad keyboard closes. Submit and back, disabled while the
        /// keyboard was open, are enabled again, and the field's navigation is restored before
        /// checking whether any text was submitted.
        /// </summary>
        void OnGamepadTextInputDismissed( GamepadTextInputDismissed_t pCallback )
        {
            _submit.action.Enable();
            _back.action.Enable();
            _inputKeyboardEnabled = false;
            if (_blockedInput != null)
            {
                _blockedInput.navigation = _inputNavigation;
                if (!pCallback.m_bSubmitted)
                    return;
                // A cancelled input or a failed read leaves the field's text unchanged.
                bool bFinished = SteamUtils.GetEnteredGamepadTextInput( out string text, SteamUtils.GetEnteredGamepadTextLength());
                if (!bFinished)
                    return;
                _blockedInput.text = text;
            }
        }

        void OnNavigate(InputAction.CallbackContext context)
        {
            // Acts only when an input field is selected. Up or down then moves to the field's
            // explicit navigation target if that target is active, once navigate stops being
            // performed in the current frame.
            TMP_InputField currentInputField = GetCurrentInputField();
            if (currentInputField != null)
            {
                Vector2 vector2 = context.action.ReadValue<Vector2>();
                if (vector2.y < 0)
                {
                    if (currentInputField.navigation.selectOnDown != null)
                        if (currentInputField.navigation.selectOnDown.gameObject.activeInHierarchy)
                        {
                            SelectWhenActionIsNotPerformed(currentInputField.navigation.selectOnDown, context.action);
                            return;
                        }
                }

                if (vector2.y > 0)
                {
                    if (currentInputField.navigation.selectOnUp != null)
                        if (currentInputField.navigation.selectOnUp.gameObject.activeInHierarchy)
                            SelectWhenActionIsNotPerformed(currentInputField.navigation.selectOnUp, context.action);
                }
            }
        }

        void OnSubmit(InputAction.CallbackContext context)
        {
            if (_inputKeyboardEnabled)
                return;
            TMP_InputField currentInputField = GetCurrentInputField();
            if (currentInputField != null && GetIsUsingController())
            {
                // A characterLimit of 0, which TMP treats as no limit, is passed to Steam as 1024;
                // for example, limit 0 gives 1024 and limit 20 gives 20. The field's current text
                // pre-fills the keyboard.
                _inputKeyboardEnabled = SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal, EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, "Text", (uint)(currentInputField.characterLimit == 0 ? 1024 : currentInputField.characterLimit), currentInputField.text );
                if (_inputKeyboardEnabled)
                {
                    _blockedInput = currentInputField;
                    _inputNavigation = _blockedInput.navigation;
                    // While the keyboard is open, the field gets no navigation and submit and back
                    // are disabled. Controller input therefore cannot move the selection or run
                    // back handlers until OnGamepadTextInputDismissed undoes this.
                    _blockedInput.navigation = new UnityEngine.UI.Navigation() { mode = UnityEngine.UI.Navigation.Mode.None };
                    _submit.action.Disable();
                    _back.action.Disable();
                }
            }
        }

        void Update()
        {
            // Devices are enabled or disabled only when the gamepad option changes. The cached
            // value starts false, so an option already set to disabled is applied on the first
            // frame.
            if (_gamepadDisabled != _controlOptions.gamepadDisabled)
            {
                _gamepadDisabled = _controlOptions.gamepadDisabled;
                AnalyzeDevices(Gamepad.all);
                AnalyzeDevices(Joystick.all);
            }

            if (GetIsUsingController())
            {
                // A drop from some gamepads to none while in controller mode closes all windows
                // and opens the pause screen. This happens once per disconnect, because
                // _gamepadCount is refreshed every frame.
                if (Gamepad.all.Count == 0 && _gamepadCount > 0)
                {
                    WindowsHandler _windowsHandler = Managers.GetManager<WindowsHandler>();
                    if (_windowsHandler != null)
                    {
                        _windowsHandler.CloseAllWindows();
                        _windowsHandler.OpenAndReturnUi(DataConfig.UiType.Pause);
                    }
                }
            }
            _gamepadCount = Gamepad.all.Count;
            
            GameObject curSelected = EventSystem.current.currentSelectedGameObject;
            // An input field selected by navigation in this frame does not turn custom navigation
            // on. It turns on from the next frame while the field stays selected, and turns off as
            // soon as the selection is no longer an input field.
            if (_customNavigateActive == false && curSelected != null && curSelected.GetComponent<TMP_InputField>() != null && !_navigate.action.WasPerformedThisFrame())
                _customNavigateActive = true;
            else if (_customNavigateActive)
            {
                if (curSelected == null || curSelected.GetComponent<TMP_InputField>() == null)
                    _customNavigateActive = false;
            }
                

            // In controller mode a lost selection is replaced by the top start selectable, so
            // navigation always has a starting point.
            if (GetIsUsingController() && curSelected == null)
                SelectCurrentDefault();
        }

        TMP_InputField GetCurrentInputField()
        {
            if (_customNavigateActive && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.GetComponent<TMP_InputField>() != null)
                return EventSystem.current.currentSelectedGameObject.GetComponent<TMP_InputField>();
            return null;
        }

        /// <summary>
        /// Enables or disables each device of the given kind according to _gamepadDisabled.
        /// </summary>
        void AnalyzeDevices<T>(ReadOnlyArray<T> devices) where T : InputDevice
        {
            for (int i = 0; i < devices.Count; i++)
            {
                if (_gamepadDisabled)
                    InputSystem.DisableDevice(devices[i], false);
                else
                    InputSystem.EnableDevice(devices[i]);
            }
        }

        void InputActionChangeCallback(object obj, InputActionChange change)
        {
            // Runs for every performed action on any device, which is how the input mode is
            // detected. It is ignored while the Steam keyboard is open.
            if (change == InputActionChange.ActionPerformed)
            {
                if (!_inputKeyboardEnabled)
                {
                    // With gamepads disabled in the options, the mode is forced to keyboard and
                    // mouse, and the cursor shows unless it is locked.
                    if (_controlOptions.gamepadDisabled)
                    {
                        SetIsUsingController(false);
                        UnityEngine.Cursor.visible = Cursor.lockState != CursorLockMode.Locked;
                    }
                    else
                    {
                        InputDevice inputDevice = ((InputAction)obj).activeControl.device;
                        // Devices are told apart by name, so any device other than the keyboard or
                        // the mouse counts as a controller.
                        bool _usingKeyboardAndMouse = String.CompareOrdinal(inputDevice.name, "Keyboard") == 0 || String.CompareOrdinal(inputDevice.name, "Mouse") == 0;
                        // In controller mode, mouse input switches back only if it is a click in
                        // this frame, so mouse movement alone keeps controller mode.
                        if (GetIsUsingController() && String.CompareOrdinal(inputDevice.name, "Mouse") == 0)
                        {
                            bool mouseClicked = _click.action.WasPerformedThisFrame();
                            if (!mouseClicked)
                                _usingKeyboardAndMouse = false;
                        }

                        // Switching into controller mode selects the current default, so the
                        // controller has something to navigate from.
                        if (!GetIsUsingController() && !_usingKeyboardAndMouse)
                            SelectCurrentDefault();
                        SetIsUsingController(!_usingKeyboardAndMouse);
                        // The cursor shows only in keyboard and mouse mode, and only when it is
                        // not locked.
                        UnityEngine.Cursor.visible = !GetIsUsingController() && Cursor.lockState != CursorLockMode.Locked;
                        if (Cursor.visible == false)
                        {
                            // In controller mode with the window focused, a hidden pointer inside
                            // the screen is moved to (5,5) in screen coordinates.
                            if (GetIsUsingController() && Application.isFocused)
                            {
                                Rect bounds = new Rect(Vector2.zero, new Vector2(Screen.width, Screen.height));
                                if (bounds.Contains(Mouse.current.position.ReadValue()))
                                {
                                    Mouse.current.WarpCursorPosition(new Vector2(5, 5));
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts a new navigation context. Both stacks are reset to one entry, the previous top
        /// back handler is unsubscribed and the new one subscribed, and the back hint shows only if
        /// a handler was given.
        /// </summary>
        public void SetCurrentStartOnInputChange(Selectable start, Action<InputAction.CallbackContext> backAction = null)
        {
            _startNavigationButtons.Clear();
            _startNavigationButtons.Push(start);
            if (_backActions.Count > 0 && _backActions.Peek() != null)
                _back.action.performed -= _backActions.Peek();
            _backActions.Clear();
            _backActions.Push(backAction);
            if (backAction != null)
                _back.action.performed += backAction;
            if (_backGamepadButton != null)
                _backGamepadButton.SetActive(backAction != null);
        }
        
        /// <summary>
        /// Pushes a nested context, for example a dialog over a screen. The previous back handler
        /// stays on the stack but is unsubscribed until PopCurrentStartOnInputChange restores it.
        /// </summary>
        public void AddCurrentStartOnInputChange(Selectable start, Action<InputAction.CallbackContext> backAction = null)
        {
            _startNavigationButtons.Push(start);
            if (_backActions.Count > 0 && _backActions.Peek() != null)
                _back.action.performed -= _backActions.Peek();
            _backActions.Push(backAction);
            if (backAction != null)
                _back.action.performed += backAction;
            if (_backGamepadButton != null)
                _backGamepadButton.SetActive(backAction != null);
        }

        /// <summary>
        /// Leaves the top context. Its back handler is unsubscribed, the one below is subscribed
        /// again, and the back hint follows it; empty stacks are left as they are.
        /// </summary>
        public void PopCurrentStartOnInputChange()
        {
            if (_startNavigationButtons.Count > 0)
                _startNavigationButtons.Pop();
            if (_backActions.Count > 0 && _backActions.Peek() != null)
                _back.action.performed -= _backActions.Peek();
            if (_backActions.Count > 0)
                _backActions.Pop();
            if (_backActions.Count > 0 && _backActions.Peek() != null)
                _back.action.performed += _backActions.Peek();
            if (_backGamepadButton != null)
                _backGamepadButton.SetActive(_backActions.Count > 0 && _backActions.Peek() != null);
        }

        /// <summary>
        /// Selects the top start selectable, if there is one, once submit is no longer performed in
        /// the current frame.
        /// </summary>
        public void SelectCurrentDefault()
        {
            if (_startNavigationButtons.Count > 0 && _startNavigationButtons.Peek() != null)
                StartCoroutine(SelectCurrentDefaultWhenSubmitIsNotPerformed(_startNavigationButtons.Peek(), _submit.action));
        }

        /// <summary>
        /// Targets that are not interactable are ignored. Without an action given, the wait is on
        /// submit.
        /// </summary>
        public void SelectWhenActionIsNotPerformed(Selectable toSelect, InputAction action = null)
        {
            if (toSelect.IsInteractable())
                StartCoroutine(SelectCurrentDefaultWhenSubmitIsNotPerformed(toSelect, action ?? _submit.action));
        }

        /// <summary>
        /// Waits frame by frame while the action fires, so the selection happens on a frame in
        /// which that action did not fire.
        /// </summary>
        System.Collections.IEnumerator SelectCurrentDefaultWhenSubmitIsNotPerformed(Selectable toSelect, InputAction action)
        {
            while (action.WasPerformedThisFrame())
                yield return null;
            toSelect.Select();
        }

        /// <summary>
        /// Shows or hides the child of _buttonsContainer with the given name. Transform.Find with a
        /// plain name searches only direct children, and empty or unknown names do nothing.
        /// </summary>
        public void SetGamepadHintButtonVisible(string name, bool visible)
        {
            if (string.IsNullOrEmpty(name))
                return;
            Transform transform = _buttonsContainer.transform.Find(name);
            if (transform != null)
                transform.gameObject.SetActive(visible);
        }
    }
}
