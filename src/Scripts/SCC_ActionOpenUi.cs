/*
 * Opens the UI window chosen by uiType when the player acts on the object, hands that window the
 * context it needs from this object, and shows the open prompt while hovered. OnHoverOut and
 * OnDestroy share one cleanup path.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Class that trigger a display of a ui 
    /// </summary>
    public class ActionOpenUi : Actionnable
    {

        //===============================  VARIABLES =======================
        [SerializeField] private DataConfig.UiType uiType;


        //===============================  METHODS =========================

        public override void OnAction()
        {
            // A disabled component ignores the action.
            if (!enabled)
            {
                return;
            }
            // The returned window's type decides which setup applies; each check below is
            // independent, and a window matching none of them opens with no extra data.
            UiWindow uiOpened = Managers.GetManager<WindowsHandler>().OpenAndReturnUi(uiType);

            if (uiOpened is UiWindowTrade uiWindowTrade)
            {
                uiWindowTrade.SetTradePlatform(GetComponentInParent<MachineTradePlatform>());
            }

            if (uiOpened is UiWindowMessages uiWindowMessages)
            {
                uiWindowMessages.DetectAntennaRange(gameObject);
            }

            if (uiOpened is UiWindowDeparturePlatform uiWindowDeparturePlatform)
            {
                uiWindowDeparturePlatform.SetInventoryDeparturePlatform(GetComponentInParent<InventoryAssociated>(), GetComponentInParent<MachineDeparturePlatform>());
            }

            if (uiOpened is UiWindowTeleporter uiWindowTeleporter)
            {
                // The teleporter window receives the live GameObjects of every constructed world
                // object in its teleporterGroup; world objects without a GameObject are left out.
                uiWindowTeleporter.SetTeleporter(GetComponent<ActionnableInteractive>(), new HashSet<GameObject>(WorldObjectsHandler.Instance.GetConstructedWorldObjects()
                    .Where(wo => wo.GetGroup().GetId() == uiWindowTeleporter.teleporterGroup.id && wo.GetGameObject() != null).Select(wo => wo.GetGameObject())));
            }

            if (uiOpened is UiWindowVehicleBackToGarage uiWindowVehicleBackToGarage)
            {
                uiWindowVehicleBackToGarage.SetSpawnPositionAndGarage(GetComponentInParent<VehicleBackToGarage>().transform, gameObject);
            }


        }

        public override void OnHover()
        {
            // The cursor text only appears for mouse and keyboard; the gamepad hint is shown in
            // every case.
            if (!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText("UI_open_ui_interface", 0f, "");
            }
            
            GamepadConfig.Instance.SetGamepadHintButtonVisible("ShowUI", true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            // OnHoverOut reuses OnDestroy for cleanup; the null check on GamepadConfig.Instance
            // covers the destruction path.
            OnDestroy();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode("UI_open_ui_interface");
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("ShowUI", false);
            }
        }

    }
}
