/*
 * Adds UI sounds to an element. Each setup registers a pointer-enter trigger that plays either the
 * hover sound or the move sound through GlobalAudioHandler, and calling a setup twice registers
 * the sound twice.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public class EventAudio : MonoBehaviour
    {
        public void SetUiHoverAudio()
        {
            EventsHelpers.AddTriggerEvent(gameObject, EventTriggerType.PointerEnter, OnUiHovered, null);
        }

        public void SetUiMoveAudio()
        {
            EventsHelpers.AddTriggerEvent(gameObject, EventTriggerType.PointerEnter, OnUiMove, null);
        }

        void OnUiHovered(EventTriggerCallbackData eventTriggerCallbackData)
        {
            Managers.GetManager<GlobalAudioHandler>().PlayUiHover();
        }

        void OnUiMove(EventTriggerCallbackData eventTriggerCallbackData)
        {
            Managers.GetManager<GlobalAudioHandler>().PlayUiMove();
        }
    }
}
