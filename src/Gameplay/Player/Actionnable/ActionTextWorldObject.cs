/*
 * Opens a text input window bound to the attached WorldObjectText when acted on, and shows a
 * change-text prompt while hovered. Nothing happens if no text object is assigned.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ActionTextWorldObject : Actionnable
    {
        public WorldObjectText worldObjectText;
        /// <summary>
        /// One localization code is used for both display and cleanup, so the same code is always
        /// passed to the HUD.
        /// </summary>
        private string hoverId = "UI_change_text";

        public override void OnAction()
        {
            if(worldObjectText == null)
            {
                return;
            }

            UiWindowTextInput uiWindowTextInput = Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.TextInput) as UiWindowTextInput;

            uiWindowTextInput.SetTextWorldObject(worldObjectText);
        }

        public override void OnHover()
        {
            if (!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText(hoverId);
            }
            GamepadConfig.Instance.SetGamepadHintButtonVisible("ChangeText", true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            // Hover-out reuses the destroy cleanup, so the text and hint are cleared the same way
            // in both cases.
            OnDestroy();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode(hoverId);
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("ChangeText", false);
            }
        }
    }
}
