/*
 * Enlarges an object while the pointer is over it by adding a fixed amount to its local scale on
 * enter and removing it on exit.
 */
namespace SpaceCraft
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class EventHoverIncrease : MonoBehaviour
    {
        Vector3 defaultIncreaseFactor = new Vector3(.1f, .1f, .1f);
        Vector3 increaseFactor;
        Vector3 originalSize;
        bool hovered;
        
        public void SetHoverGroupEvent(Vector3 _increaseFactor = default)
        {
            // A zero vector, whether passed or defaulted, means 0.1 per axis. For example, scale
            // (1,1,1) becomes (1.1,1.1,1.1) while hovered.
            if (_increaseFactor == default)
                _increaseFactor = defaultIncreaseFactor;
            increaseFactor = _increaseFactor;
            originalSize = gameObject.transform.localScale;
            EventsHelpers.AddTriggerEvent (gameObject, EventTriggerType.PointerEnter, OnImageHovered);
            EventsHelpers.AddTriggerEvent (gameObject, EventTriggerType.PointerExit, OnImageHoveredOut);
        }

        void OnImageHovered(EventTriggerCallbackData eventTriggerCallbackData)
        {
            gameObject.transform.localScale += increaseFactor;
            hovered = true;
        }

        void OnImageHoveredOut(EventTriggerCallbackData eventTriggerCallbackData)
        {
            gameObject.transform.localScale -= increaseFactor;
            hovered = false;
        }

        /// <summary>
        /// A disabled object gets no exit event, so the scale recorded at setup is put back.
        /// </summary>
        private void OnDisable()
        {
            if (hovered)
                gameObject.transform.localScale = originalSize;
        }
    }
}
