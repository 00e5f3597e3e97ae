// Stand-in for UnityEngine.Object (Unity engine): names, instance ids, Instantiate, Destroy and the "destroyed reads as null" comparison.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        private static int _lastInstanceId;
        private static readonly Dictionary<int, WeakReference<Object>> _byInstanceId = new Dictionary<int, WeakReference<Object>>();

        [NonSerialized] private readonly int _instanceId;
        [NonSerialized] private string _name;
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] internal bool _destroyRequested;
        [NonSerialized] internal bool _destroying;

        public Object()
        {
            lock (_byInstanceId)
            {
                _instanceId = ++_lastInstanceId;
                if (_instanceId % 4096 == 0)
                {
                    PurgeDeadIds();
                }
                _byInstanceId[_instanceId] = new WeakReference<Object>(this);
            }
        }

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        internal virtual string GetName()
        {
            return _name ?? string.Empty;
        }

        internal virtual void SetName(string value)
        {
            _name = value;
        }

        internal static Object FindByInstanceId(int id)
        {
            lock (_byInstanceId)
            {
                if (_byInstanceId.TryGetValue(id, out WeakReference<Object> reference) && reference.TryGetTarget(out Object found) && !found._destroyed)
                {
                    return found;
                }
            }
            return null;
        }

        private static void PurgeDeadIds()
        {
            List<int> dead = new List<int>();
            foreach (KeyValuePair<int, WeakReference<Object>> pair in _byInstanceId)
            {
                if (!pair.Value.TryGetTarget(out Object target) || target._destroyed)
                {
                    dead.Add(pair.Key);
                }
            }
            foreach (int id in dead)
            {
                _byInstanceId.Remove(id);
            }
        }

        internal static bool IsNullOrDestroyed(Object o)
        {
            return ReferenceEquals(o, null) || o._destroyed;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNullOrDestroyed(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x);
            bool yNull = IsNullOrDestroyed(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Instantiate(original, parent, true, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)ObjectCloner.Instantiate(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Instantiate(original, parent, true, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Objects.RequestDestroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Objects.RequestDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Objects.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject;
            if (gameObject == null && target is Component component)
            {
                gameObject = component.gameObject;
            }
            if (gameObject == null)
            {
                return;
            }
            if (gameObject.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SceneManager.MoveToDontDestroyOnLoad(gameObject);
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            return FindFirstObjectByType<T>(FindObjectsInactive.Exclude);
        }

        public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object
        {
            foreach (T found in Objects.FindLive<T>(findObjectsInactive == FindObjectsInactive.Include))
            {
                return found;
            }
            return null;
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            return FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);
        }

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            // sortMode is ignored, so results keep the order Objects.FindLive yields even for
            // FindObjectsSortMode.InstanceID, which in Unity sorts them by instance ID.
            return new List<T>(Objects.FindLive<T>(findObjectsInactive == FindObjectsInactive.Include)).ToArray();
        }
    }
}
