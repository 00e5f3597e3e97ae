// Stand-in for UnityEngine.SerializeField (Unity engine): marks a private field as saved and copied by Instantiate and JsonUtility.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
