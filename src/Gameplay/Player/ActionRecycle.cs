/*
 * Recycles whatever sits inside the craft spawn area of the parent constructible and briefly shows
 * a cage object while doing so. A recycle prompt is shown while hovered. The cage is hidden at
 * start and hidden again by a delayed call 1.5 seconds after each use.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ActionRecycle : Actionnable
    {
        public Collider craftSpawn;
        public GameObject tempCage;

        private void Start()
        {
            DisableCage();
            base.Start();
        }

        public override void OnAction()
        {
            tempCage.SetActive(true);
            // Invoked by method name, so renaming DisableCage silently stops the cage from hiding.
            Invoke("DisableCage", 1.5f);

            base.OnAction();

            // Only the world-space bounds of craftSpawn are passed, so the recycled area is
            // whatever that collider covers.
            GetComponentInParent<ConstructibleProxy>().RecycleContent(craftSpawn.bounds);
        }

        public override void OnHover()
        {
            if(!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText("UI_action_recycle");
            }
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Recycle", true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode("UI_action_recycle");
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Recycle", false);
            }
        }

        private void DisableCage()
        {
            tempCage.SetActive(false);
        }
    }
}
