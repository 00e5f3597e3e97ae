// Stand-in helper for UnityEngine.Object.Instantiate (Unity engine): deep-clones a GameObject hierarchy or an asset, pointing references inside it at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private const int MaxDepth = 32;

        private static readonly Dictionary<Type, bool> _hasReferenceFields = new Dictionary<Type, bool>();

        public static Object Instantiate(Object original, Transform parent, bool parentGiven, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject gameObject)
            {
                return CloneHierarchy(gameObject, parentGiven ? parent : null, position, rotation, map);
            }
            if (original is Component component)
            {
                CloneHierarchy(component.gameObject, parentGiven ? parent : null, position, rotation, map);
                return (Object)map[component];
            }
            Object clone = (Object)SerializationRules.CreateInstance(original.GetType());
            map[original] = clone;
            CopyFields(original, clone, map, 0);
            clone.name = original.name + "(Clone)";
            if (clone is ScriptableObject asset)
            {
                asset.SendCreationMessages();
            }
            return clone;
        }

        private static GameObject CloneHierarchy(GameObject original, Transform parent, Vector3? position, Quaternion? rotation, Dictionary<object, object> map)
        {
            Objects.BeginBatch();
            try
            {
                List<(object from, object to)> pairs = new List<(object from, object to)>();
                GameObject clone = CreateShell(original, map, pairs);
                foreach ((object from, object to) pair in pairs)
                {
                    CopyFields(pair.from, pair.to, map, 0);
                }
                clone.name = original.name + "(Clone)";
                Transform cloneTransform = clone.transform;
                if (parent != null)
                {
                    cloneTransform.SetParent(parent, false);
                }
                else
                {
                    cloneTransform.SetSceneHandle(SceneManager.CreationTargetHandle());
                    SceneManager.AddRoot(clone);
                    cloneTransform.position = original.transform.position;
                    cloneTransform.rotation = original.transform.rotation;
                }
                if (position.HasValue)
                {
                    cloneTransform.position = position.Value;
                    cloneTransform.rotation = rotation.Value;
                }
                return clone;
            }
            finally
            {
                Objects.EndBatch();
            }
        }

        private static GameObject CreateShell(GameObject original, Dictionary<object, object> map, List<(object from, object to)> pairs)
        {
            GameObject clone = new GameObject(original.name, original.transform.GetType(), 0, false);
            clone.ActiveSelfRaw = original.activeSelf;
            clone.layer = original.layer;
            map[original] = clone;
            map[original.transform] = clone.transform;
            pairs.Add((original.transform, clone.transform));
            foreach (Component component in original.Components)
            {
                if (component is Transform || component._destroyed)
                {
                    continue;
                }
                Component copy = clone.AttachNewComponent(component.GetType());
                map[component] = copy;
                pairs.Add((component, copy));
            }
            foreach (Transform child in original.transform.Children)
            {
                GameObject childClone = CreateShell(child.gameObject, map, pairs);
                childClone.transform.AttachRaw(clone.transform);
            }
            return clone;
        }

        private static bool ShouldCopy(FieldInfo field)
        {
            if (field.IsStatic || field.IsLiteral || SerializationRules.IsNotSerialized(field))
            {
                return false;
            }
            if (SerializationRules.IsEngineType(field.DeclaringType))
            {
                return !typeof(Delegate).IsAssignableFrom(field.FieldType);
            }
            return SerializationRules.IsSerializedField(field);
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo field in SerializationRules.InstanceFields(from.GetType()))
            {
                if (ShouldCopy(field))
                {
                    field.SetValue(to, CloneValue(field.GetValue(from), map, depth + 1));
                }
            }
        }

        private static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (value is Delegate callback)
            {
                return Rebind(callback, map);
            }
            // Past this depth the value is shared with the original instead of copied; Unity
            // instead stops serializing nested serializable classes after 10 levels.
            if (depth > MaxDepth)
            {
                return value;
            }
            if (type.IsValueType)
            {
                if (!HasReferenceFields(type))
                {
                    return value;
                }
                CopyFields(value, value, map, depth);
                return value;
            }
            if (value is Array array)
            {
                // A multidimensional array is handed to the clone as the same array here; Unity
                // does not serialize such arrays, so it does not copy them.
                if (array.Rank != 1)
                {
                    return value;
                }
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return arrayCopy;
            }
            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                if (definition == typeof(List<>))
                {
                    IList listCopy = (IList)Activator.CreateInstance(type);
                    map[value] = listCopy;
                    foreach (object item in (IList)value)
                    {
                        listCopy.Add(CloneValue(item, map, depth + 1));
                    }
                    return listCopy;
                }
                if (definition == typeof(Dictionary<,>))
                {
                    IDictionary dictionaryCopy = (IDictionary)Activator.CreateInstance(type);
                    map[value] = dictionaryCopy;
                    foreach (DictionaryEntry entry in (IDictionary)value)
                    {
                        dictionaryCopy[CloneValue(entry.Key, map, depth + 1)] = CloneValue(entry.Value, map, depth + 1);
                    }
                    return dictionaryCopy;
                }
                if (definition == typeof(HashSet<>))
                {
                    object setCopy = Activator.CreateInstance(type);
                    map[value] = setCopy;
                    MethodInfo add = type.GetMethod("Add");
                    foreach (object item in (IEnumerable)value)
                    {
                        add.Invoke(setCopy, new[] { CloneValue(item, map, depth + 1) });
                    }
                    return setCopy;
                }
            }
            bool engineType = SerializationRules.IsEngineType(type);
            bool systemType = type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal);
            if (engineType || (!systemType && SerializationRules.IsMarkedSerializable(type)))
            {
                object copy = SerializationRules.CreateInstance(type);
                if (copy == null)
                {
                    return value;
                }
                map[value] = copy;
                CopyFields(value, copy, map, depth);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Calls bound to an object of the hierarchy are bound to its clone; calls bound to an object outside
        /// stay; calls of a closure (runtime listeners, not saved by Unity) are dropped.
        /// </summary>
        private static Delegate Rebind(Delegate callback, Dictionary<object, object> map)
        {
            List<Delegate> kept = new List<Delegate>();
            foreach (Delegate part in callback.GetInvocationList())
            {
                object target = part.Target;
                if (target == null)
                {
                    kept.Add(part);
                }
                else if (target is Object)
                {
                    kept.Add(map.TryGetValue(target, out object cloneTarget)
                        ? Delegate.CreateDelegate(part.GetType(), cloneTarget, part.Method)
                        : part);
                }
                else if (target is StandIn.PersistentCalls.IArgumentCall withArgument)
                {
                    kept.Add(withArgument.With(Rebind(withArgument.Call, map), map));
                }
            }
            return Delegate.Combine(kept.ToArray());
        }

        private static bool HasReferenceFields(Type type)
        {
            lock (_hasReferenceFields)
            {
                if (_hasReferenceFields.TryGetValue(type, out bool known))
                {
                    return known;
                }
            }
            bool result = false;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type fieldType = field.FieldType;
                if (fieldType == typeof(string) || fieldType.IsPrimitive || fieldType.IsEnum || fieldType.IsPointer)
                {
                    continue;
                }
                if (!fieldType.IsValueType || (fieldType != type && HasReferenceFields(fieldType)))
                {
                    result = true;
                    break;
                }
            }
            lock (_hasReferenceFields)
            {
                _hasReferenceFields[type] = result;
            }
            return result;
        }
    }
}
