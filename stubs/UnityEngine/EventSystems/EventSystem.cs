// Stand-in for UnityEngine.EventSystems.EventSystem (Unity uGUI): the current event system and the selected UI object.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _eventSystems = new List<EventSystem>();

        [NonSerialized] private GameObject _currentSelected;

        public static EventSystem current
        {
            get
            {
                // Destroyed ones (== null) drop out, should their OnDisable not have run.
                _eventSystems.RemoveAll(eventSystem => eventSystem == null);
                return _eventSystems.Count > 0 ? _eventSystems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return _currentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            _currentSelected = selected;
        }

        // The first enabled event system is the current one, as in Unity.
        private void OnEnable()
        {
            if (!_eventSystems.Contains(this))
            {
                _eventSystems.Add(this);
            }
        }

        private void OnDisable()
        {
            _eventSystems.Remove(this);
        }
    }
}
