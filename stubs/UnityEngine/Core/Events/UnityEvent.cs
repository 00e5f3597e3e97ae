// Stand-in for UnityEngine.Events.UnityEvent (Unity engine): an event without argument.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddRuntimeCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveRuntimeCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in CallsSnapshot())
            {
                ((UnityAction)call)();
            }
        }
    }
}
