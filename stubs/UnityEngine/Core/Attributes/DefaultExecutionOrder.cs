// Stand-in for UnityEngine.DefaultExecutionOrder (Unity engine): the order in which the frame loop calls a script's type.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        public int order { get; }
    }
}
