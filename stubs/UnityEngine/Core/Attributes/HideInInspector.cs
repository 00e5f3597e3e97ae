// Stand-in for UnityEngine.HideInInspector (Unity engine): hides a field in the editor; the field is still saved.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
