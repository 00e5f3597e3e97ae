/*
 * Sends the trade rocket of the parent MachineTradePlatform when acted on. The launch prompt is
 * shown while hovered and cleared on hover-out or destruction.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ActionSendTradeRocket : Actionnable
    {
        public MachineTradePlatform machineTradePlatform;

        public override void OnAction()
        {
            // The public field is replaced with the parent platform on every action, so any value
            // assigned in the editor is overwritten. If there is no parent platform, the next line
            // throws.
            machineTradePlatform = GetComponentInParent<MachineTradePlatform>();
            machineTradePlatform.SendTradeRocket();
            base.OnAction();
        }

        public override void OnHover()
        {
            if(!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText("UI_launch_in_space");
            }
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Launch", true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode("UI_launch_in_space");
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Launch", false);
            }
        }
    }
}
