// Stand-in for UnityEngine.RectTransform (Unity engine): a UI Transform with anchors, pivot and size; its rect follows the parent's rect.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Anchors and pivot stay at the centre, since there are no setters here; Unity lets
        /// anchorMin, anchorMax and pivot be set.
        /// </summary>
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => _sizeDelta = value;
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                Vector3 local = localPosition;
                return new Vector2(local.x - reference.x, local.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        public Vector2 offsetMin
        {
            get
            {
                Vector2 anchored = anchoredPosition;
                return new Vector2(anchored.x - _sizeDelta.x * _pivot.x, anchored.y - _sizeDelta.y * _pivot.y);
            }
            set
            {
                Vector2 current = offsetMin;
                Vector2 offset = new Vector2(value.x - current.x, value.y - current.y);
                Vector2 anchored = anchoredPosition;
                _sizeDelta = new Vector2(_sizeDelta.x - offset.x, _sizeDelta.y - offset.y);
                anchoredPosition = new Vector2(anchored.x + offset.x * (1f - _pivot.x), anchored.y + offset.y * (1f - _pivot.y));
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 min = RectMin();
                Vector2 size = RectSize();
                return new Rect(min.x, min.y, size.x, size.y);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Vector2 min = RectMin();
            Vector2 size = RectSize();
            fourCornersArray[0] = TransformPointInternal(new Vector3(min.x, min.y, 0f));
            fourCornersArray[1] = TransformPointInternal(new Vector3(min.x, min.y + size.y, 0f));
            fourCornersArray[2] = TransformPointInternal(new Vector3(min.x + size.x, min.y + size.y, 0f));
            fourCornersArray[3] = TransformPointInternal(new Vector3(min.x + size.x, min.y, 0f));
        }

        // Size of the rect: the part of the parent's rect between the anchors, grown by sizeDelta.
        private Vector2 RectSize()
        {
            Vector2 parentSize = parent is RectTransform parentRect ? parentRect.RectSize() : new Vector2(0f, 0f);
            return new Vector2(
                parentSize.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x,
                parentSize.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
        }

        // Lower-left corner of the rect, in local space (the pivot is the origin).
        private Vector2 RectMin()
        {
            Vector2 size = RectSize();
            return new Vector2(-_pivot.x * size.x, -_pivot.y * size.y);
        }

        // Where the pivot sits in the parent's space when anchoredPosition is zero.
        private Vector2 AnchorReference()
        {
            if (!(parent is RectTransform parentRect))
            {
                return new Vector2(0f, 0f);
            }
            Vector2 parentMin = parentRect.RectMin();
            Vector2 parentSize = parentRect.RectSize();
            float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
            float ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
            return new Vector2(parentMin.x + parentSize.x * ax, parentMin.y + parentSize.y * ay);
        }
    }
}
