// Stand-in for UnityEngine.EventSystems.EventSystem (Unity uGUI): the current event system and the selected UI object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _eventSystems = new List<EventSystem>();

        private GameObject _currentSelected;

        public static EventSystem current
        {
            get { return _eventSystems.Count > 0 ? _eventSystems[0] : null; }
            set
            {
                int index = _eventSystems.IndexOf(value);
                if (index > 0)
                {
                    _eventSystems.RemoveAt(index);
                    _eventSystems.Insert(0, value);
                }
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

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!_eventSystems.Contains(this))
            {
                _eventSystems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            _eventSystems.Remove(this);
            base.OnDisable();
        }
    }
}
