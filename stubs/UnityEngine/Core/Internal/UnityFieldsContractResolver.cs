// Stand-in helper for UnityEngine.JsonUtility (Unity engine): tells Newtonsoft.Json to read and write fields by Unity's rules, and UnityEngine.Object references as instance ids.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal sealed class UnityFieldsContractResolver : DefaultContractResolver
    {
        private static readonly ObjectReferenceJsonConverter _referenceConverter = new ObjectReferenceJsonConverter();

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<Type> chain = new List<Type>();
            for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            List<MemberInfo> members = new List<MemberInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (SerializationRules.IsSerializedField(field))
                    {
                        members.Add(field);
                    }
                }
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            Type type = ((FieldInfo)member).FieldType;
            if (typeof(Object).IsAssignableFrom(type))
            {
                property.Converter = _referenceConverter;
            }
            else if (ElementType(type) is Type element && typeof(Object).IsAssignableFrom(element))
            {
                property.ItemConverter = _referenceConverter;
            }
            return property;
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }
    }
}
