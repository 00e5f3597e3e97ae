using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// Provides a way to keep selectable elements within the same object enabled and disabled together
    /// </summary>
    public class SelectableEnabler : MonoBehaviour
    {
        private Selectable _lastSelected = null;
        /// <summary>
        /// Logic related external to this functionality might depend on the state of selectableEnabled so it is defined as a seperate public property to retain functionality
        /// </summary>
        public bool SelectablesEnabled { get; private set; }

        void Awake()
        {
            // Selectables are enabled by default so selectableEnabled is initialized appropriately
            SelectablesEnabled = true;
        }

        /// <summary>
        /// Handles and synchronizes properties between Unity Selectables of all child components.
        /// </summary>
        public void SetSelectableEnabled(bool enabled)
        {
            // If the selected object has no Selectable, currentSelected is null and no element is
            // remembered on disable.
            Selectable currentSelected = EventSystem.current.currentSelectedGameObject != null ?
                EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>() : null;
            Selectable[] selectables = GetComponentsInChildren<Selectable>();
            bool shouldSelectAtReEnabled = false;

            // When toggling UI elements back and forth (for example, movement via keyboard and then mouse), we must store the last selected element 
            // and re-select it when toggling to ensure that gamepad movement doesn't display a first element as selected by default
            if (!enabled)
            {
                // Each disable forgets the earlier element, so a later enable restores only the
                // element that was selected at the most recent disable.
                _lastSelected = null;
            }

            for (int i = 0; i < selectables.Length; i++)
            {
                // If the selectables are being disabled we need to deselect specifically (selectables can still be interacted with)
                if (!enabled && currentSelected == selectables[i])
                {
                    _lastSelected = selectables[i];
                }

                // Track if the last element has been disabled if code has reached this far
                if (enabled && selectables[i] == _lastSelected)
                {
                    // Selection is restored only if the remembered element is still among the
                    // children found now. If it was removed in between, nothing is reselected.
                    shouldSelectAtReEnabled = true;
                }

                // Only interactable changes. The components stay enabled.
                selectables[i].interactable = enabled;
            }


            if (enabled && _lastSelected != null && shouldSelectAtReEnabled)
            {
                if (GamepadConfig.Instance.GetIsUsingController())
                {
                    GamepadConfig.Instance.SelectWhenActionIsNotPerformed(_lastSelected, null);
                }
                // The remembered element is cleared after one enable, even when no controller is
                // in use, so it is restored at most once.
                _lastSelected = null;
            }
            SelectablesEnabled = enabled;
        }
    }
}
