// Stand-in helper for Unity's serialization rules (Unity engine): which fields Instantiate, JsonUtility and a new component treat as saved.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializationRules
    {
        /// <summary>
        /// Null filling descends at most to depth 7 (the target plus seven nested levels), whereas
        /// Unity's serializer stops nesting at a depth limit of 10.
        /// </summary>
        private const int MaxDepth = 7;
        private const BindingFlags DeclaredInstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Assembly _engineAssembly = typeof(Object).Assembly;

        /// <summary>True for types of the stand-in itself (engine types: vectors, colors, events, components...).</summary>
        public static bool IsEngineType(Type type)
        {
            return type.Assembly == _engineAssembly;
        }

        /// <summary>Unity's rule for a field of the game's code: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.</summary>
        public static bool IsSerializedField(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || IsNotSerialized(field))
            {
                return false;
            }
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializableType(field.FieldType, true);
        }

        public static bool IsSerializableType(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsPointer || type.IsInterface || type.IsAbstract)
            {
                return false;
            }
            if (type.IsArray)
            {
                return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializableType(type.GetGenericArguments()[0], false);
            }
            if (IsEngineType(type))
            {
                return true;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal))
            {
                return false;
            }
            return IsMarkedSerializable(type);
        }

        /// <summary>[NonSerialized] on the field.</summary>
        public static bool IsNotSerialized(FieldInfo field)
        {
            return field.IsDefined(typeof(NonSerializedAttribute), false);
        }

        /// <summary>[Serializable] on the type.</summary>
        public static bool IsMarkedSerializable(Type type)
        {
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>All instance fields of a type and its bases, up to (not including) UnityEngine.Object.</summary>
        public static IEnumerable<FieldInfo> InstanceFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(DeclaredInstanceFields))
                {
                    yield return field;
                }
            }
        }

        /// <summary>
        /// Unity never leaves a saved field of the game's code null: strings become "", arrays and lists empty,
        /// serializable classes a new instance. Done when a component or ScriptableObject is created.
        /// </summary>
        public static void FillNullSerializedFields(object target)
        {
            FillNullSerializedFields(target, 0);
        }

        private static void FillNullSerializedFields(object target, int depth)
        {
            if (target == null || depth > MaxDepth)
            {
                return;
            }
            foreach (FieldInfo field in InstanceFields(target.GetType()))
            {
                if (IsEngineType(field.DeclaringType) || !IsSerializedField(field))
                {
                    continue;
                }
                Type type = field.FieldType;
                if (typeof(Object).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum)
                {
                    continue;
                }
                object value = field.GetValue(target);
                if (value == null)
                {
                    value = CreateDefault(type);
                    if (value == null)
                    {
                        continue;
                    }
                    if (!IsEngineType(type) && !(value is string) && !(value is Array) && !(value is System.Collections.IList))
                    {
                        FillNullSerializedFields(value, depth + 1);
                    }
                    field.SetValue(target, value);
                }
                else if (type.IsValueType && !IsEngineType(type))
                {
                    FillNullSerializedFields(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        private static object CreateDefault(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            return CreateInstance(type);
        }

        public static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }
    }
}
