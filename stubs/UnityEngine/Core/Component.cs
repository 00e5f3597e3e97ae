// Stand-in for UnityEngine.Component (Unity engine): a part of a GameObject; forwards the component queries to it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] private static GameObject _constructingFor;

        [NonSerialized] private GameObject _gameObject;

        /// <summary>
        /// A MonoBehaviour made with new rather than through Create gets a null gameObject here and
        /// no message, while Unity logs a warning that MonoBehaviours must not be created with new.
        /// </summary>
        public Component()
        {
            _gameObject = _constructingFor;
        }

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject == null ? null : _gameObject.transform;

        internal override string GetName()
        {
            return _gameObject == null ? base.GetName() : _gameObject.name;
        }

        internal override void SetName(string value)
        {
            if (_gameObject == null)
            {
                base.SetName(value);
            }
            else
            {
                _gameObject.name = value;
            }
        }

        internal static Component Create(Type componentType, GameObject owner)
        {
            GameObject previous = _constructingFor;
            _constructingFor = owner;
            try
            {
                Component component = (Component)Activator.CreateInstance(componentType, true);
                component._gameObject = owner;
                return component;
            }
            finally
            {
                _constructingFor = previous;
            }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public bool TryGetComponent<T>(out T component)
        {
            return _gameObject.TryGetComponent(out component);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public void GetComponents<T>(List<T> results)
        {
            _gameObject.GetComponents(results);
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            _gameObject.GetComponentsInChildren(false, results);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInParent<T>(includeInactive);
        }
    }
}
