// Stand-in for UnityEngine.Serialization.FormerlySerializedAsAttribute (Unity engine): an old field name for saved data; the game only imports its namespace.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
