/*
 * Opens a reader window for the attached message when the player acts on this object, and shows
 * the "Read" cursor text and gamepad hint while it is hovered. Hover-out and destruction share one
 * cleanup, so the prompt is removed whether the pointer leaves or the object goes away.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ActionReadble : Actionnable
    {
        public MessageData messageData;

        public override void OnAction()
        {
            // Acting does nothing while the component is disabled.
            if (enabled)
            {
                UiWindowReader reader = Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.Reader) as UiWindowReader;
                reader.SetMessageLocalizationId(messageData);

                // Only messages flagged to display once read are added to the received messages.
                if(messageData.GetDisplayOnceRead())
                {
                    Managers.GetManager<MessagesHandler>().AddNewReceivedMessage(messageData,false);
                }
            }
        }

        public override void OnHover()
        {
            if(!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText("UI_message_read");
            }
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Read", true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode("UI_message_read");
            // Guarded because this cleanup also runs from OnDestroy during teardown, where the
            // gamepad config may no longer exist.
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Read", false);
            }
        }
    }
}
