/*
 * Activates a list of objects while the pointer is over this element and deactivates them when it
 * leaves.
 */
namespace SpaceCraft
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class EventHoverShowHide : MonoBehaviour
    {
        List<GameObject> toShowOnHover;

        public void SetHoverShowHide(List<GameObject> _toShowOnHover)
        {
            // The list is kept by reference, so later changes the caller makes to it apply on the
            // next enter or exit.
            toShowOnHover = _toShowOnHover;
            EventsHelpers.AddTriggerEvent(gameObject, EventTriggerType.PointerEnter, OnHovered);
            EventsHelpers.AddTriggerEvent(gameObject, EventTriggerType.PointerExit, OnHoveredOut);
        }

        void OnHovered(EventTriggerCallbackData eventTriggerCallbackData)
        {
            SetDisplays(true);
        }

        void OnHoveredOut(EventTriggerCallbackData eventTriggerCallbackData)
        {
            SetDisplays(false);
        }

        void SetDisplays(bool _display)
        {
            foreach (GameObject item in toShowOnHover)
            {
                item.SetActive(_display);
            }
        }
    }
}
