/*
 * Connects gamepad input to the window system. Opening a window switches off input action map 0,
 * re-enables the listed gameplay actions and switches on map 1. Closing reverses this and hides
 * every button hint. While a controller is in use and a window is open, Update turns the
 * EventSystem selection into hover enter and exit calls. When the selection changes, Update also
 * picks which hints to show from the selected object's EventGamepadAction. Controller presses
 * reach that component through PressButton, and sort, move-all and logistic act on whatever owns
 * the selected object. _previousSelected is the state that links Update to every input handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class WindowsGamepadHandler : MonoBehaviour
    {
        /// <summary>
        /// Gameplay actions that stay enabled while a window is open, even though map 0 is switched
        /// off.
        /// </summary>
        [SerializeField] private InputActionReference[] _gameplayInputsActiveInUI;
        /// <summary>
        /// Map 0 is active outside windows and map 1 inside them.
        /// </summary>
        [SerializeField] private InputActionAsset _inputMap;
        [SerializeField] private InputActionReference _inputUISubmit;
        [SerializeField] private InputActionReference _inputUIPin;
        [SerializeField] private InputActionReference _inputUIDrop;
        [SerializeField] private InputActionReference _inputUIConsume;
        [SerializeField] private InputActionReference _inputUISort;
        [SerializeField] private InputActionReference _inputUIMoveAll;
        [SerializeField] private InputActionReference _inputLogistic;

        [SerializeField] private GameObject _gamepadSelectButton;

        [SerializeField] private GameObject _gamepadPinButton;

        [SerializeField] private GameObject _gamepadDropButton;

        [SerializeField] private GameObject _gamepadUseButton;

        [SerializeField] private GameObject _gamepadConsumeButton;

        [SerializeField] private GameObject _gamepadSortButton;

        [SerializeField] private GameObject _gamepadMoveAllButton;
        [SerializeField] private GameObject _gamepadLogisticButton;
        /// <summary>
        /// The last selection Update accepted. It is the target of every controller action and is
        /// cleared when a window opens.
        /// </summary>
        private GameObject _previousSelected;
        /// <summary>
        /// Set once SelectForController has selected a Selectable and registered it with
        /// GamepadConfig. It blocks later first-item selections and the scrollbar redirect depends
        /// on it. It is reset on close.
        /// </summary>
        private bool _hasSelectedFirstItem;
        private WindowsHandler _windowsHandler;
        /// <summary>
        /// Only non-null while a window is open; OnOpenLogistic reads components from it.
        /// </summary>
        private GameObject _currentWindow;
        /// <summary>
        /// While true, SetContainerButtonsEnabled can only hide the container buttons.
        /// </summary>
        private bool _logisticOpened;
        /// <summary>
        /// Remembered state of the select hint; Update restores it each time the selection changes.
        /// </summary>
        private bool _currentSelectActive;

        void Start()
        {
            _windowsHandler = Managers.GetManager<WindowsHandler>();
            _windowsHandler.onUiWindowEvent += OnUiWindowEvent;
            _inputUISubmit.action.performed += OnSelectedViaController;
            _inputUIPin.action.Enable();
            _inputUIPin.action.performed += OnPinnedViaController;
            _inputUIDrop.action.Enable();
            _inputUIDrop.action.performed += OnDropViaController;
            _inputUIConsume.action.Enable();
            _inputUIConsume.action.performed += OnConsumeViaController;
            _inputUISort.action.Enable();
            _inputUISort.action.performed += OnSortViaController;
            _inputUIMoveAll.action.Enable();
            _inputUIMoveAll.action.performed += OnMoveAllViaController;
            _inputLogistic.action.Enable();
            _inputLogistic.action.performed += OnOpenLogistic;
            // Map 1 starts disabled and is only switched on while a window is open.
            _inputMap.actionMaps[1].Disable();
        }

        private void OnDestroy()
        {
            _inputUISubmit.action.performed -= OnSelectedViaController;
            _inputUIPin.action.performed -= OnPinnedViaController;
            _inputUIDrop.action.performed -= OnDropViaController;
            _inputUIConsume.action.performed -= OnConsumeViaController;
            _inputUISort.action.performed -= OnSortViaController;
            _inputUIMoveAll.action.performed -= OnMoveAllViaController;
            _inputLogistic.action.performed -= OnOpenLogistic;
        }

        void Update()
        {
            // Mouse and keyboard users, and frames without an open window, get no hover emulation
            // or hint changes.
            if (!GamepadConfig.Instance.GetIsUsingController() || _windowsHandler.GetOpenedUi() == DataConfig.UiType.Null)
            {
                return;
            }

            GameObject currentSelectedGo = EventSystem.current.currentSelectedGameObject;
            // A selection at the world origin or inactive in the hierarchy is ignored.
            // _previousSelected then keeps its old value for this frame.
            if (currentSelectedGo == null || Unity.Mathematics.math.lengthsq(currentSelectedGo.transform.position) < Unity.Mathematics.math.EPSILON 
                                          || !currentSelectedGo.activeInHierarchy)
            {
                return;
            }

            // After the first item has been selected, landing on a Scrollbar sends the selection
            // back to the previous object. The rest of this frame still works on the scrollbar.
            if (_hasSelectedFirstItem && currentSelectedGo.GetComponent<Scrollbar>() != null)
            {
                EventSystem.current.SetSelectedGameObject(_previousSelected);
            }

            // This runs every frame, before the equality check below, so an unchanged selection
            // receives a hover exit followed by a hover enter on each frame.
            if (_previousSelected != null && _previousSelected.GetComponent<EventHoverShowGroup>()!= null)
            {
                _previousSelected.GetComponent<EventHoverShowGroup>().OnImageHoveredOut(null);
            }
            else if (_previousSelected!= null && _previousSelected.GetComponent<EventTrigger>()!=null 
                                              && _previousSelected.GetComponents<EventTrigger>().Length>1)
            {
                // The exit goes to the second EventTrigger on the object, and only when it has
                // more than one. The enter below goes to the first.
                _previousSelected.GetComponents<EventTrigger>()[1].OnPointerExit(null);
            }
            
            if (currentSelectedGo.GetComponent<EventHoverShowGroup>()!= null)
            {
                currentSelectedGo.GetComponent<EventHoverShowGroup>().OnImageHovered(null);
            }
            else if (currentSelectedGo.GetComponent<EventTrigger>()!= null)
            {
                currentSelectedGo.GetComponent<EventTrigger>().OnPointerEnter(null);
            }

            // Everything below runs only when the selection has changed.
            if (_previousSelected == currentSelectedGo)
            {
                return;
            }
            
            if (currentSelectedGo.GetComponent<EventGamepadHover>() != null)
            {
                currentSelectedGo.GetComponent<EventGamepadHover>().OnControllerHover();
            }
            
            EventGamepadAction eventGamepadAction = currentSelectedGo.GetComponent<EventGamepadAction>();
            // Item hints are reset first. The select hint falls back to its remembered state
            // unless an EventGamepadAction overrides it below.
            _gamepadConsumeButton.SetActive(false);
            _gamepadUseButton.SetActive(false);
            _gamepadDropButton.SetActive(false);
            _gamepadSelectButton.SetActive(_currentSelectActive);
            // Craft, Construction and DeparturePlatform windows keep their hints as set above,
            // whatever the selected object offers.
            if (_windowsHandler.GetOpenedUi() != DataConfig.UiType.Craft && _windowsHandler.GetOpenedUi() != DataConfig.UiType.Construction
                                                      && _windowsHandler.GetOpenedUi() != DataConfig.UiType.DeparturePlatform && eventGamepadAction != null)
            {
                // Only false unless the group is a GroupItem whose usable type is Buildable; any
                // other group type, or null, gives false.
                bool isConstructible = (eventGamepadAction.GetGroup() as GroupItem)?.GetUsableType() == DataConfig.UsableType.Buildable;

                // At most one of use and consume is shown. A GroupConstructible shows use, a
                // consumable group shows consume, and a usable or buildable group shows use.
                if (eventGamepadAction.GetGroup() != null && eventGamepadAction.GetCanConsume())
                {
                    if (eventGamepadAction.GetGroup() is GroupConstructible)
                    {
                        _gamepadUseButton.SetActive(true);
                    }
                    else if (eventGamepadAction.GetGroup().GetCanConsume())
                    {
                        _gamepadConsumeButton.SetActive(true);
                    }
                    else if (eventGamepadAction.GetGroup().GetCanUse() || isConstructible)
                    {
                        _gamepadUseButton.SetActive(true);
                    }
                }

                
                // Buildable items never show the drop hint, even when dropping is allowed.
                if (eventGamepadAction.GetCanDrop() && !isConstructible)
                {
                    _gamepadDropButton.SetActive(true);
                }
                // For this selection, the select hint follows the action component rather than the
                // remembered state.
                _gamepadSelectButton.SetActive(eventGamepadAction.GetCanAction());
            }

            // The Equipment window hides the move-all hint again on every selection change.
            if (_windowsHandler.GetOpenedUi() == DataConfig.UiType.Equipment)
            {
                _gamepadMoveAllButton.SetActive(false);
            }
            _previousSelected = currentSelectedGo;
        }

        private void OnSelectedViaController(InputAction.CallbackContext context)
        {
            PressButton(DataConfig.ControllerActions.Action);
        }

        private void OnPinnedViaController(InputAction.CallbackContext context)
        {
            PressButton(DataConfig.ControllerActions.Pin);
        }

        private void OnConsumeViaController(InputAction.CallbackContext context)
        {
            PressButton(DataConfig.ControllerActions.Consume);
        }

        private void OnDropViaController(InputAction.CallbackContext context)
        {
            PressButton(DataConfig.ControllerActions.Drop);
        }
        
        private void OnSortViaController(InputAction.CallbackContext context)
        {
            // The hint's own activeSelf, set by SelectForController, gates the sort. The sort goes
            // to the nearest InventoryDisplayer on or above the selected object.
            if (_previousSelected != null &&_gamepadSortButton.activeSelf)
            {
                InventoryDisplayer inventoryDisplayer = _previousSelected.GetComponentInParent<InventoryDisplayer>();
                if (inventoryDisplayer != null)
                {
                    inventoryDisplayer.OnSortInventory();
                }
            }
        }
        
        private void OnMoveAllViaController(InputAction.CallbackContext context)
        {
            // Gated like sorting, but by the move-all hint.
            if (_previousSelected != null && _gamepadMoveAllButton.activeSelf)
            {
                InventoryDisplayer inventoryDisplayer = _previousSelected.GetComponentInParent<InventoryDisplayer>();
                if (inventoryDisplayer != null)
                {
                    inventoryDisplayer.OnMoveAll();
                }
            }
        }

        private void OnOpenLogistic(InputAction.CallbackContext context)
        {
            // Only these window types can open the logistic selector.
            if (_windowsHandler.GetOpenedUi() != DataConfig.UiType.Container
                && _windowsHandler.GetOpenedUi() != DataConfig.UiType.GroupSelector
                && _windowsHandler.GetOpenedUi() != DataConfig.UiType.Genetics
                && _windowsHandler.GetOpenedUi() != DataConfig.UiType.DNAExtractor)
            {
                return;
            }

            // SetLogisticEnabled controls this hint; while it is hidden, the press is ignored.
            if (!_gamepadLogisticButton.activeInHierarchy)
            {
                return;
            }
            
            // The open window must carry SelectableEnabler and UiWindowContainer components. Its
            // selectables are disabled while the selector is open.
            SelectableEnabler selectableEnabler = _currentWindow.GetComponent<SelectableEnabler>();
            selectableEnabler.SetSelectableEnabled(false);
            _currentWindow.GetComponent<UiWindowContainer>().GetContainerInventory().GetComponentInChildren<LogisticSelector>().OpenLogisticSelector(() =>
            {
                // The flag is cleared before the call below, because while it is true that call
                // would force the buttons hidden.
                _logisticOpened = false;
                selectableEnabler.SetSelectableEnabled(true);
                SetContainerButtonsEnabled(true);
            });
            _gamepadConsumeButton.SetActive(false);
            _gamepadUseButton.SetActive(false);
            _gamepadDropButton.SetActive(false);
            SetContainerButtonsEnabled(false);
            // Set last, so that until the close callback runs, every later request to show the
            // container buttons is turned into a hide.
            _logisticOpened = true;
        }

        private void PressButton(DataConfig.ControllerActions action)
        {
            // With no window open, presses do nothing even if an old selection remains.
            if (_windowsHandler.GetOpenedUi() == DataConfig.UiType.Null)
            {
                return;
            }

            if (_previousSelected != null && _previousSelected.GetComponent<EventGamepadAction>() != null)
            {
                _previousSelected.GetComponent<EventGamepadAction>().OnControllerAction(action);
            }
        }

        public void SetContainerButtonsEnabled(bool enabled)
        {
            if (_logisticOpened)
            {
                enabled = false;
            }

            // The parent of the sort hint is toggled, so everything under that parent shows or
            // hides together.
            _gamepadSortButton.transform.parent.gameObject.SetActive(enabled);
        }

        /// <summary>
        /// After the first successful selection in a window, later calls are ignored unless
        /// ignoreFirstItemSelectedCheck is true. The hint flags are applied even when the object
        /// has no Selectable, as long as the call gets past that check.
        /// </summary>
        public void SelectForController(GameObject gameObjectToSelect, bool ignoreFirstItemSelectedCheck = false, 
            bool activatePin = false, bool activateSort = false, bool activateMoveAll = false, bool activateSelect = true)
        {
            if (!_hasSelectedFirstItem || ignoreFirstItemSelectedCheck)
            {
                Selectable selectable = gameObjectToSelect.GetComponent<Selectable>();
                if (selectable != null)
                {
                    _hasSelectedFirstItem = true;
                    // Registers the selectable and the close callback with GamepadConfig. Closing
                    // a window pops this entry only when the flag was set here.
                    GamepadConfig.Instance.SetCurrentStartOnInputChange(selectable, CloseCurrentWindow);
                    if (GamepadConfig.Instance.GetIsUsingController())
                    {
                        // The object is only selected when a controller is in use, so mouse users
                        // do not get a forced selection.
                        selectable.Select();
                    }
                }

                _currentSelectActive = activateSelect;
                _gamepadSelectButton.SetActive(activateSelect);
                _gamepadPinButton.SetActive(activatePin);
                _gamepadSortButton.SetActive(activateSort);
                _gamepadMoveAllButton.SetActive(activateMoveAll);
            }
        }
        public void SetSelectButtonActive(bool active)
        {
            // Storing the value makes Update restore it on the next selection change.
            _currentSelectActive = active;
            _gamepadSelectButton.SetActive(_currentSelectActive);
        }

        public void SetLogisticEnabled(bool enabled)
        {
            _gamepadLogisticButton.SetActive(enabled);
        }

        public void CloseCurrentWindow(InputAction.CallbackContext context)
        {
            // Only closes when a controller is in use.
            if(GamepadConfig.Instance.GetIsUsingController())
                _windowsHandler.CloseAllWindows();
        }

        private void OnNewlyOpenedUi()
        {
            // With no previous selection, the next accepted selection counts as new and the hints
            // are recomputed for the new window.
            _previousSelected = null;
        }

        /// <summary>
        /// When a window opens, WindowsHandler first closes all windows, raising a close event for
        /// each, and then raises the open event. This method therefore sees the closes before the
        /// open.
        /// </summary>
        private void OnUiWindowEvent(bool isOpen, UiWindow uiWindow)
        {
            if (isOpen)
            {
                _currentWindow = uiWindow.gameObject;
                OnNewlyOpenedUi();
                _inputMap.actionMaps[0].Disable();
                
                // These are enabled after map 0 is disabled, so they stay active even if they
                // belong to that map.
                foreach (InputActionReference input in _gameplayInputsActiveInUI)
                {
                    input.action.Enable();
                }
                _inputMap.actionMaps[1].Enable();
            }
            else
            {
                _currentWindow = null;
                _inputMap.actionMaps[1].Disable();
                _inputMap.actionMaps[0].Enable();
                _currentSelectActive = false;
                _gamepadSelectButton.SetActive(false);
                _gamepadPinButton.SetActive(false);
                _gamepadSortButton.SetActive(false);
                _gamepadMoveAllButton.SetActive(false);
                _gamepadConsumeButton.SetActive(false);
                _gamepadUseButton.SetActive(false);
                _gamepadDropButton.SetActive(false);
                _gamepadLogisticButton.SetActive(false);
                // Pops only the entry that SelectForController pushed when it set this flag.
                if (_hasSelectedFirstItem)
                {
                    GamepadConfig.Instance.PopCurrentStartOnInputChange();
                }
                _hasSelectedFirstItem = false;
                // Clears the selection so that a stale object never drives hover calls in the next
                // window.
                EventSystem.current.SetSelectedGameObject(null);
                if (Managers.GetManager<DisplayersHandler>().GetGroupInfosDisplayer() != null)
                {
                    Managers.GetManager<DisplayersHandler>().GetGroupInfosDisplayer().Hide();
                }
            }
        }
    }
}
