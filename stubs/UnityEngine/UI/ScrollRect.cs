// Stand-in for UnityEngine.UI.ScrollRect (Unity uGUI): holds the scroll position (0..1 on each axis); the wheel moves it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        // Part of the list moved by one step of the wheel: no layout here to measure it in pixels.
        private const float WheelStep = 0.1f;

        private Vector2 _normalizedPosition;

        public Vector2 normalizedPosition
        {
            get { return _normalizedPosition; }
            set { _normalizedPosition = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y)); }
        }

        // No layout: a drag has no content size to move against, so it moves nothing.
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (data == null || !IsActive())
            {
                return;
            }
            normalizedPosition = normalizedPosition + data.scrollDelta * WheelStep;
        }
    }
}
