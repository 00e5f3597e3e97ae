using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    // Access point to the managers of the loaded scenes (components such as PlayersManager, WindowsHandler...).
    // A manager is looked up among the loaded objects the first time it is asked for, then kept until it is destroyed.
    public static class Managers
    {
        private static readonly Dictionary<Type, UnityEngine.Object> _managers = new Dictionary<Type, UnityEngine.Object>();

        public static T GetManager<T>() where T : UnityEngine.Object
        {
            if (_managers.TryGetValue(typeof(T), out UnityEngine.Object manager))
            {
                if (manager != null)
                {
                    return (T)manager;
                }
                _managers.Remove(typeof(T));
            }

            T found = UnityEngine.Object.FindFirstObjectByType<T>();
            if (found != null)
            {
                _managers[typeof(T)] = found;
            }
            return found;
        }

        // Drops the managers that were destroyed; with clearAll, forgets every manager so that each is looked up again.
        public static void UpdateManagers(bool clearAll)
        {
            List<Type> toRemove = new List<Type>();
            foreach (KeyValuePair<Type, UnityEngine.Object> pair in _managers)
            {
                if (clearAll || pair.Value == null)
                {
                    toRemove.Add(pair.Key);
                }
            }
            foreach (Type type in toRemove)
            {
                _managers.Remove(type);
            }
        }
    }
}
