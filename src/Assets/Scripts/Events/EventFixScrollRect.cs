/*
 * Relays drag and scroll events received by this object to the nearest ScrollRect on it or its
 * parents, so content that handles these events itself still lets the enclosing list scroll. The
 * target is looked up once in Start.
 */
namespace SpaceCraft
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class EventFixScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        ScrollRect MainScroll;

        void Start()
        {
            MainScroll = GetComponentInParent<ScrollRect>();
        }

        public void OnBeginDrag (PointerEventData eventData)
        {
            MainScroll.OnBeginDrag (eventData);
        }

        public void OnDrag (PointerEventData eventData)
        {
            MainScroll.OnDrag (eventData);
        }

        public void OnEndDrag (PointerEventData eventData)
        {
            MainScroll.OnEndDrag (eventData);
        }

        public void OnScroll (PointerEventData data)
        {
            MainScroll.OnScroll (data);
        }
    }
}
