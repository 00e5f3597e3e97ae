/*
 * Teleports the active player to the destination object's position, keeping the player's current
 * rotation, and shows a cursor text and climb hint while hovered.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ActionMovePlayer : Actionnable
    {
        public GameObject destination;
        public string uiLocalizationCode;

        public override void OnAction()
        {
            // A missing destination removes only this component, so the object can no longer move
            // the player.
            if (destination == null)
            {
                Destroy(this);
                return;
            }

            PlayerMainController player = Managers.GetManager<PlayersManager>().GetActivePlayerController();

            // Teleporte le joueur sur la destination
            player.SetPlayerPlacement(destination.transform.position, player.transform.rotation, false);

            base.OnAction();
        }

        public override void OnHover()
        {
            if (!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText(uiLocalizationCode);
            }

            GamepadConfig.Instance.SetGamepadHintButtonVisible("Climb", true);

            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            // Shared by OnHoverOut and Unity's destroy callback so both clear the same text and
            // climb hint.
            _hudHandler.CleanCursorTextIfCode(uiLocalizationCode);

            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Climb", false);
            }
        }
    }
}
