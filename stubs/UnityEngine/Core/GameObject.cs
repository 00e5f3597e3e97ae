// Stand-in for UnityEngine.GameObject (Unity engine): holds its components and Transform, its active state, layer and scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] private readonly List<Component> _components = new List<Component>();
        [NonSerialized] private Transform _transform;
        [NonSerialized] private bool _activeSelf = true;
        [NonSerialized] private int _layer;
        [NonSerialized] private bool _isStatic;
        [NonSerialized] internal int _sceneHandle;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, typeof(Transform), SceneManager.CreationTargetHandle(), true)
        {
        }

        internal GameObject(string name, Type transformType, int sceneHandle, bool addAsRoot)
        {
            SetName(name);
            Objects.BeginBatch();
            try
            {
                _sceneHandle = sceneHandle;
                _transform = (Transform)AttachNewComponent(transformType);
                if (addAsRoot)
                {
                    SceneManager.AddRoot(this);
                }
            }
            finally
            {
                Objects.EndBatch();
            }
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t.parent)
                {
                    if (!t.gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public int layer
        {
            get => _layer;
            // Any value is stored here, unlike Unity, which rejects a layer outside 0 to 31 with
            // an error.
            set => _layer = value;
        }

        public bool isStatic
        {
            get => _isStatic;
            set => _isStatic = value;
        }

        public Scene scene => new Scene(_sceneHandle);

        internal IReadOnlyList<Component> Components => _components;

        internal bool ActiveSelfRaw
        {
            get => _activeSelf;
            set => _activeSelf = value;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            List<GameObject> subtree = Objects.CollectSubtree(this);
            bool[] before = Objects.ActiveStates(subtree);
            _activeSelf = value;
            Objects.NotifyActiveChanges(subtree, before);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in _components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component component in _components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> results = new List<T>();
            GetComponents(results);
            return results.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component component in _components)
            {
                if (component is T found)
                {
                    results.Add(found);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject gameObject in Objects.CollectSubtree(this, includeInactive))
            {
                T found = gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> results = new List<T>();
            GetComponentsInChildren(includeInactive, results);
            return results.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        internal void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (GameObject gameObject in Objects.CollectSubtree(this, includeInactive))
            {
                foreach (Component component in gameObject._components)
                {
                    if (component is T found)
                    {
                        results.Add(found);
                    }
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = _transform; t != null; t = t.parent)
            {
                GameObject gameObject = t.gameObject;
                if (!includeInactive && !gameObject.activeInHierarchy)
                {
                    continue;
                }
                T found = gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> results = new List<T>();
            for (Transform t = _transform; t != null; t = t.parent)
            {
                GameObject gameObject = t.gameObject;
                if (!includeInactive && !gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in gameObject._components)
                {
                    if (component is T found)
                    {
                        results.Add(found);
                    }
                }
            }
            return results.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    ReplaceTransformWithRectTransform();
                    return _transform;
                }
                Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            if (componentType.IsAbstract || componentType.IsInterface || componentType.ContainsGenericParameters)
            {
                Debug.LogError("Cannot add component of type '" + componentType.Name + "': it is abstract.");
                return null;
            }
            Type disallowing = FindDisallowMultipleType(componentType);
            if (disallowing != null && GetComponent(disallowing) != null)
            {
                Debug.LogError("Can't add '" + componentType.Name + "' to " + name + " because a '" + disallowing.Name + "' is already added to the game object!");
                return null;
            }
            Objects.BeginBatch();
            try
            {
                AddRequiredComponents(componentType);
                Component component = AttachNewComponent(componentType);
                SerializationRules.FillNullSerializedFields(component);
                return component;
            }
            finally
            {
                Objects.EndBatch();
            }
        }

        public static GameObject Find(string name)
        {
            return Objects.FindGameObject(name);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Every primitive type gets a MeshRenderer and a BoxCollider here and no MeshFilter;
            // Unity adds a MeshFilter and a collider shaped for the type, such as a SphereCollider
            // for a sphere.
            GameObject primitive = new GameObject(type.ToString());
            primitive.AddComponent<MeshRenderer>();
            primitive.AddComponent<BoxCollider>();
            return primitive;
        }

        internal Component AttachNewComponent(Type componentType)
        {
            Component component = Component.Create(componentType, this);
            _components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Objects.RegisterBehaviour(behaviour);
            }
            Objects.NoteCreated(component);
            return component;
        }

        internal void RemoveComponentRaw(Component component)
        {
            _components.Remove(component);
        }

        internal void ClearComponentsRaw()
        {
            _components.Clear();
        }

        private void AddRequiredComponents(Type componentType)
        {
            foreach (RequireComponent requirement in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { requirement.m_Type0, requirement.m_Type1, requirement.m_Type2 })
                {
                    if (required == null || GetComponent(required) != null || required.IsAbstract || required.IsInterface)
                    {
                        continue;
                    }
                    AddComponent(required);
                }
            }
        }

        private static Type FindDisallowMultipleType(Type componentType)
        {
            for (Type t = componentType; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                if (t.IsDefined(typeof(DisallowMultipleComponent), false))
                {
                    return t;
                }
            }
            return null;
        }

        private void ReplaceTransformWithRectTransform()
        {
            Objects.BeginBatch();
            try
            {
                Transform old = _transform;
                RectTransform replacement = (RectTransform)Component.Create(typeof(RectTransform), this);
                old.MoveHierarchyTo(replacement);
                _components[0] = replacement;
                _transform = replacement;
                old._destroyed = true;
                Objects.NoteCreated(replacement);
            }
            finally
            {
                Objects.EndBatch();
            }
        }
    }
}
