/*
 * Slides a UI element from its laid-out anchored position to targetPosition, holds it there for
 * stayTime seconds, then slides it back and goes idle. The component switches itself off in Start
 * and runs Update only after StartAnimation re-enables it. Update then acts as a three-state
 * machine driven by the current position and isGoingToOrigin.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class AnimatedPopup : MonoBehaviour
    {
        public Vector2 targetPosition;
        public float animationSpeed;
        public float stayTime;
        private Vector2 originalPosition;
        private bool isGoingToOrigin = false;
        /// <summary>
        /// Zero means the arrival time has not been recorded yet, so the first frame at the target
        /// stores Time.time here.
        /// </summary>
        float timeReachedTargetPosition = 0;
        RectTransform rectTransform;



        void Start()
        {
            rectTransform = GetComponent<RectTransform>();
            originalPosition = rectTransform.anchoredPosition;
            enabled = false;
        }

        void Update()
        {
            if (rectTransform.anchoredPosition == targetPosition && !isGoingToOrigin)
            {
                if (timeReachedTargetPosition == 0)
                    timeReachedTargetPosition = Time.time;
                if (Time.time > timeReachedTargetPosition + stayTime)
                    isGoingToOrigin = true;
            }
            else if (rectTransform.anchoredPosition == originalPosition && isGoingToOrigin)
            {
                enabled = false;
                isGoingToOrigin = false;
                timeReachedTargetPosition = 0;
            }
            else
            {
                // The step is in units per second, so with animationSpeed 100 a 50-unit slide
                // takes about half a second; MoveTowards lands exactly on the target, which is
                // what makes the equality checks above succeed.
                float step = animationSpeed * Time.deltaTime;
                Vector2 target = isGoingToOrigin ? originalPosition : targetPosition;
                rectTransform.anchoredPosition = Vector3.MoveTowards(rectTransform.anchoredPosition, target, step);
            }
        }

        public void StartAnimation()
        {
            timeReachedTargetPosition = 0;
            isGoingToOrigin = false;
            enabled = true;
        }
    }

}
