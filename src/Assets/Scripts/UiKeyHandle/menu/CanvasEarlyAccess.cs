/*
 * Schedules the feedback popup at 25 and at 30 seconds after start, unless a controller is in use
 * or the build is a prologue or trailer build. PopFeedback only starts the popup's animation.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class CanvasEarlyAccess : MonoBehaviour
    {
        public AnimatedPopup feedbackPopup;
        public void Start()
        {
            if(GamepadConfig.Instance.GetIsUsingController())
            {
                return;
            }

            if (!GameConfig.IsPrologue && !GameConfig.IsTrailerBuild)
            {
                Invoke("PopFeedback", 25f);
            }
            if (!GameConfig.IsPrologue && !GameConfig.IsTrailerBuild)
            {
                Invoke("PopFeedback", 30f);
            }
        }

        private void PopFeedback()
        {
            feedbackPopup.StartAnimation();
        }
    }
}
