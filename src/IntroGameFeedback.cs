/*
 * Gives title-screen buttons a hover sound and a hover scale effect. In Start it finds every
 * Button, active or not, and attaches a pointer-enter trigger and an EventHoverIncrease component
 * to each one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class IntroGameFeedback : MonoBehaviour
    {
        public AudioSource soundContainer;
        public AudioClip uiHoverSound;

        private void Start()
        {
            // Only buttons that exist when Start runs get the effects; buttons created later get
            // none.
            var buttons = FindObjectsByType<Button>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            foreach (var b in buttons)
            {
                b.gameObject.AddTriggerEvent(EventTriggerType.PointerEnter, PlayIntroButtonHover);
                // Each button gets a new EventHoverIncrease with a 0.05 step on every axis, added
                // on top of any components it already has.
                b.gameObject.AddComponent<EventHoverIncrease>().SetHoverGroupEvent(new Vector3(0.05f, 0.05f, 0.05f));
            }
        }

        /// <summary>
        /// The parameter is optional so the method can be used as a trigger callback and also
        /// called with no arguments.
        /// </summary>
        public void PlayIntroButtonHover(EventTriggerCallbackData eventTriggerCallbackData = null)
        {
            soundContainer.PlayOneShot(uiHoverSound);
        }
    }
}
