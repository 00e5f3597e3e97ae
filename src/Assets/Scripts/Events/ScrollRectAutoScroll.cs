using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpaceCraft
{
    // Keeps the selected element of a scroll list in view when moving through it (with a gamepad or the keyboard).
    public class ScrollRectAutoScroll : MonoBehaviour
    {
        private ScrollRect _scrollRect;
        private readonly List<GameObject> _selectables = new List<GameObject>();
        private GameObject _lastSelected;

        // Collects the elements now in the list (to call when its content changed).
        public void Refresh()
        {
            _selectables.Clear();
            _scrollRect = GetComponentInParent<ScrollRect>();
            Component root = _scrollRect != null ? (Component)_scrollRect : this;
            foreach (Selectable selectable in root.GetComponentsInChildren<Selectable>())
            {
                _selectables.Add(selectable.gameObject);
            }
            _lastSelected = null;
        }

        private void Update()
        {
            if (EventSystem.current == null || _scrollRect == null)
            {
                return;
            }
            GameObject selected = EventSystem.current.currentSelectedGameObject;
            if (selected == null || selected == _lastSelected)
            {
                return;
            }
            _lastSelected = selected;

            int index = _selectables.IndexOf(selected);
            if (index < 0)
            {
                return;
            }
            float position = _selectables.Count > 1 ? 1f - index / (float)(_selectables.Count - 1) : 1f;
            _scrollRect.normalizedPosition = new Vector2(0f, position);
        }
    }
}
