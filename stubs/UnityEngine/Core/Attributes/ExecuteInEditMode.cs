// Stand-in for UnityEngine.ExecuteInEditMode (Unity engine): editor-only behaviour, no effect in a running game.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
