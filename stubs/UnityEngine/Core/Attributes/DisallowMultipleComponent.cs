// Stand-in for UnityEngine.DisallowMultipleComponent (Unity engine): AddComponent refuses a second one on a GameObject.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
