/*
 * Opens the portal generator window when acted on and shows a teleporter prompt while hovered.
 * Destruction clears that prompt through the same hover-out path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    public class ActionUsePortalGenerator : Actionnable
    {
        public override void Start()
        {
            base.Start();
        }

        public override void OnAction()
        {
            UiWindowPortalGenerator uiWindowPortalGenerator = Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.PortalGenerator) as UiWindowPortalGenerator;
        }

        public override void OnHover()
        {
            if(!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText("Teleporter_use");
            }
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Teleporter", true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            _hudHandler.CleanCursorTextIfCode("Teleporter_use");
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Teleporter", false);
            }
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            // The cleanup runs only while the scene is still loaded, so nothing touches the HUD
            // during a scene unload.
            Scene scene = gameObject.scene;
            if(scene.isLoaded)
            {
                OnHoverOut();
            }
        }
    }
}
