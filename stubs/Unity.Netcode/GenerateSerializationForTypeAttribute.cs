// Stand-in for Unity.Netcode.GenerateSerializationForTypeAttribute (Netcode for GameObjects): names a type whose serialization the game supplies.
using System;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method, AllowMultiple = true)]
    public class GenerateSerializationForTypeAttribute : Attribute
    {
        public Type Type;

        public GenerateSerializationForTypeAttribute(Type type)
        {
            Type = type;
        }
    }
}
