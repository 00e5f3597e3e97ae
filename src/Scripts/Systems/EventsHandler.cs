/*
 * Registers pointer event callbacks on UI objects. Each callback receives the group, world object
 * and integer bound at registration, bundled with the pointer data.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public class EventTriggerCallbackData
    {
        public PointerEventData pointerEventData = null;
        public Group group = null;
        public WorldObject worldObject = null;
        public int intValue = 0;

        public EventTriggerCallbackData(PointerEventData _pointerEventData, Group _group, WorldObject _worldObject, int _intValue)
        {
            pointerEventData = _pointerEventData;
            group = _group;
            worldObject = _worldObject;
            intValue = _intValue;
        }
    }
    public static class EventsHelpers
    {
        public static void AddTriggerEvent(this GameObject _gameObject, EventTriggerType _triggerType, Action<EventTriggerCallbackData> _callBack, Group _group = null, WorldObject _worldObject = null, int _intValue = 0)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = _triggerType;
            // The bound values are captured per entry. Event data that is not pointer data arrives
            // as a null pointerEventData.
            entry.callback.AddListener((eventData) => { _callBack(new EventTriggerCallbackData(eventData as PointerEventData, _group, _worldObject, _intValue)); });
            // Every call adds its own EventTrigger component instead of reusing an existing one.
            _gameObject.AddComponent<EventTrigger>().triggers.Add (entry);
        }

        public static void CleanTriggerEvents(GameObject _gameObject)
        {
            // Removes every registration made through AddTriggerEvent by destroying all
            // EventTrigger components. Unity destroys them at the end of the frame.
            foreach (EventTrigger eventTrigger in _gameObject.GetComponents<EventTrigger>())
            {
                UnityEngine.Object.Destroy(eventTrigger);
            }
        }
    }
}
