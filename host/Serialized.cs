using System;
using System.Reflection;

namespace SpaceCraft.Host
{
    // Sets a saved field by name, as the Unity editor does for the fields a scene or asset file holds
    // (also the private [SerializeField] ones, which the game's code gives no setter for).
    public static class Serialized
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static T Set<T>(T target, string fieldName, object value)
        {
            FieldInfo field = Find(target.GetType(), fieldName);
            field.SetValue(target, value);
            return target;
        }

        public static object Get(object target, string fieldName)
        {
            return Find(target.GetType(), fieldName).GetValue(target);
        }

        private static FieldInfo Find(Type type, string fieldName)
        {
            for (Type current = type; current != null; current = current.BaseType)
            {
                FieldInfo field = current.GetField(fieldName, InstanceFields);
                if (field != null)
                {
                    return field;
                }
            }
            throw new MissingFieldException(type.Name, fieldName);
        }
    }
}
